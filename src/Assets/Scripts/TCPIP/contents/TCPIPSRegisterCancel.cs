/*
 * Builds an outgoing "register_cancel" command that has no other fields.
 */
using UnityEngine;

public class TCPIPSRegisterCancel : TCPIPSend
{
	public  TCPIPSRegisterCancel()
	{
		json.AddField("cmd","register_cancel");
	}
}
