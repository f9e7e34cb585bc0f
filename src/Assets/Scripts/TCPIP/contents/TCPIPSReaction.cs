/*
 * Builds a "reaction" message that answers "take" or "pass" and adds the player's time limit.
 */
using UnityEngine;

public class TCPIPSReaction : TCPIPSend
{
	public TCPIPSReaction( Backgammon backgammon, bool isTake )
	{
		json.AddField("cmd", "reaction");
		json.AddField("action", isTake ? "take" : "pass");
		json.AddField("timelimit",backgammon.PlayerTime);
	}
}
