/*
 * Builds an outgoing "auto" command that has no other fields.
 */
using UnityEngine;

public class TCPIPSAuto : TCPIPSend
{
	public TCPIPSAuto()
	{
		json.AddField("cmd","auto");
	}
}
