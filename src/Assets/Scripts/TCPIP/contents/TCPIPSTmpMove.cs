/*
 * Builds a "tmpmove" message whose move field is the move info's game-string form.
 */
using UnityEngine;

public class TCPIPSTmpMove : TCPIPSend
{
	public TCPIPSTmpMove( Backgammon.MoveInfo info, int time, Backgammon backgammon )
	{
		JSONObject j = JSONObject.obj;
		j.AddField( "cmd", "tmpmove" );
		j.AddField( "move", info.ToGameString() );
		json = j;
	}
}
