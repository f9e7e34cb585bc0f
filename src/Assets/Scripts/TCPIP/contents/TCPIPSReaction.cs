using UnityEngine;

public class TCPIPSReaction : TCPIPSend
{
	public TCPIPSReaction( Backgammon backgaammon, bool isTake )
	{
		json.AddField("cmd", "reaction");
		json.AddField("action", isTake ? "take" : "pass");
		json.AddField("timelimit",backgaammon.PlayerTime);
	}
}
