using UnityEngine;



/// <summary>
/// Base for outgoing messages; each subclass fills the inherited json with a "cmd" field and its
/// payload.
/// </summary>
public class TCPIPSend : TCPIPCommand
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	
}
