/// <summary>
/// Wraps a "hello" message; HasRemainTime tells whether "time" exists, and RemainTime truncates it
/// to int.
/// </summary>
public class TCPIPRHello : TCPIPRecv
{
	public TCPIPRHello(JSONObject j) : base(j) { }

	public bool HasRemainTime{
		get {
			return json.HasField("time");
		}
	}

	public int RemainTime{
		get {
			return (int)json["time"].n;
		}
	}

	public static bool IsYourJson(JSONObject json){
		return TCPIPCommand.Cmd(json) == "hello";
	}
}
