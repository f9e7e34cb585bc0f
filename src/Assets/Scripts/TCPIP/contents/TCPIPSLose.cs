/*
 * Builds a "lose" message with the player's time limit and a reason of "resign" or "timeout",
 * chosen from the given kind.
 */
using UnityEngine;

public class TCPIPSLose : TCPIPSend
{
	public enum Kind
	{
		Timeout,Resign
	}

	public TCPIPSLose(Backgammon backgammon,float time,Kind kind)
	{
		// メッセージの作成
		json.AddField("cmd","lose");
		json.AddField("timelimit",backgammon.PlayerTime);
		string reason = string.Empty;
		if(kind == Kind.Resign)
		{
			reason += "resign";
		}
		else if(kind == Kind.Timeout)
		{
			reason += "timeout";
		}
		json.AddField("reason",reason);
	}
}
