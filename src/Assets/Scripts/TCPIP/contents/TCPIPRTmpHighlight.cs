/*
 * Wraps a received "highlight" message, reading its origin point once at construction and its time
 * value on each access.
 */
using UnityEngine;

public class TCPIPRTmpHighlight : TCPIPRecv
{
	public int FromPoint;

	public TCPIPRTmpHighlight(JSONObject j) : base(j) 
	{
		FromPoint = (int) json ["fromPoint"].n;
	}

	public float time 
	{
		get { return (float) json ["time"].n; }
	}

	public static bool IsYourJson( JSONObject json )
	{
		return TCPIPCommand.Cmd( json ) == "highlight";
	}
}
