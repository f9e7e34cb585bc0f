/*
 * Builds a "tmpundo" message that holds only the command name.
 */
using UnityEngine;



public class TCPIPSTmpUndo : TCPIPSend
{
	public TCPIPSTmpUndo( int frommove, int tomove, int time, Backgammon backgammon )
	{
		JSONObject j = JSONObject.obj;
		j.AddField( "cmd", "tmpundo" );
		
		json = j;
	}
}
