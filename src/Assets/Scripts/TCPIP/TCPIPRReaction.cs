/// <summary>
/// A timed "reaction" message; IsTake is true only when "action" is exactly "take".
/// </summary>
public class TCPIPRReaction : TCPIPRecvWithTime
{
	public TCPIPRReaction(JSONObject j) : base(j) { }

	public static bool IsYourJson(JSONObject json){
		return TCPIPCommand.Cmd(json) == "reaction";
	}

	public bool IsTake(){
		return json["action"].str == "take";
	}
}
