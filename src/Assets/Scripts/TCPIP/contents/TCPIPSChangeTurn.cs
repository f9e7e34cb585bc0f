/*
 * Builds a "change_turn" message from the game's current move string and player time, and
 * recognises that command in incoming JSON.
 */
using UnityEngine;





public class TCPIPSChangeTurn : TCPIPSend
{
	public TCPIPSChangeTurn( Backgammon backgammon )
	{
		var j = JSONObject.obj;
		j.AddField( "cmd","change_turn" );

		string move = backgammon.CurrentMoveString();
		j.AddField( "move",move );
		j.AddField( "timelimit",backgammon.PlayerTime );
		
		json = j;
	}

	public static bool IsYourJson( JSONObject json )
	{
		return TCPIPCommand.Cmd( json ) == "change_turn";
	}
}
