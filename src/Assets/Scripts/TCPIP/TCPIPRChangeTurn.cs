/*
 * Marks a "change_turn" message; its time limit comes from the TCPIPRecvWithTime base.
 */
using UnityEngine;
public class TCPIPRChangeTurn : TCPIPRecvWithTime
{
	public TCPIPRChangeTurn (JSONObject j) : base(j) { }

	public static bool IsYourJson(JSONObject json){
		return TCPIPCommand.Cmd(json) == "change_turn";
	}
}
