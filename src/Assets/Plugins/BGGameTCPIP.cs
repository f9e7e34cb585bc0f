/*
 * Adapts GameTCPIP to JSON messages. The hello is an object whose cmd is "hello". Outgoing raw
 * text gains a numeric reconnect_id field. A reply's reconnect_id is rounded to an int, or -1 when
 * the field is absent.
 */
using System;

public class BGGameTCPIP : GameTCPIP
{
	public BGGameTCPIP()
	{

	}
	
	public void Send(TCPIPSend send, bool add_list = true)
	{
		Send(send.json.ToString(), add_list);
	}

	protected override string SendHelloString()
	{
		var json = JSONObject.obj;
		json.AddField( "cmd", "hello");
		
		return json.ToString();
	}
	
	protected override int ReconnectID(string s)
	{
		JSONObject json= new JSONObject(s);
		
		if(json.HasField("reconnect_id"))
			return (int)Math.Round(json["reconnect_id"].n);
		else
			return -1;
	}
	
	protected override string ConvertRawToSend(string s, int count)
	{
		JSONObject json= new JSONObject(s);
		
		var cmd = json["cmd"].str;
		
		json.AddField("reconnect_id", count);
		return json.ToString();
	}
}
