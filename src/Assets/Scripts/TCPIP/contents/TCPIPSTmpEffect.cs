/*
 * Covers both directions of the "tmpeffect" message. Each sender constructor builds a fresh object
 * and replaces json: one sets "on" true with the source point, the other sets "on" false with -1.
 * The receiver reads those two fields back from incoming JSON.
 */
using UnityEngine;


public class TCPIPSTmpEffect : TCPIPSend
{
	public TCPIPSTmpEffect( int fromPoint )
	{
		JSONObject j = JSONObject.obj;
		j.AddField( "cmd", "tmpeffect" );
		j.AddField( "on", true );
		j.AddField( "from", fromPoint );
		
		json = j;
	}

	public TCPIPSTmpEffect( bool dismiss )
	{
		JSONObject j = JSONObject.obj;
		j.AddField( "cmd", "tmpeffect" );
		j.AddField( "on", false );
		j.AddField( "from", -1 );
		
		json = j;
	}
}

public class TCPIPRTmpEffect : TCPIPRecv
{
	public TCPIPRTmpEffect( JSONObject js ) : base( js )
	{
	}

	public bool on {
		get { return json["on"].b; }
	}
	
	public int fromPoint {
		get { return (int)json["from"].n; }
	}

	public static bool IsYourJson( JSONObject json )
	{
		return TCPIPCommand.Cmd( json ) == "tmpeffect";
	}
}
