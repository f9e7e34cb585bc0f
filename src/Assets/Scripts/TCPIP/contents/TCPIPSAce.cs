/*
 * Builds an outgoing "ace" command that carries the given type string.
 */
using UnityEngine;

public class TCPIPSAce : TCPIPSend
{
	public TCPIPSAce(string type)
	{
		// メッセージの作成
		json.AddField("cmd","ace");
		json.AddField("type",type);
	}
}
