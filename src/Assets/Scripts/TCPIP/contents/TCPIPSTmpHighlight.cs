/*
 * Builds a "highlight" message carrying fromPoint, the field that TCPIPRTmpHighlight reads back.
 */
using UnityEngine;

public class TCPIPSTmpHighlight : TCPIPSend 
{
	public TCPIPSTmpHighlight(Backgammon backgammon, int fromPoint) {
		json.AddField("cmd", "highlight");
		json.AddField("fromPoint", fromPoint);
	}
}
