/// <summary>
/// Received "action" message: the action string is read once, Roll and Double test it, and time
/// always returns 0 regardless of the JSON.
/// </summary>
public class TCPIPRAction : TCPIPRecvWithTime
{
    string action;

    public TCPIPRAction(JSONObject json) : base(json) {
		action = json["action"].str;
    }

	public float time
	{
		get { 
			return 0f;
		}
	}

    public static bool IsYourJson(JSONObject json){
		return TCPIPCommand.Cmd(json) == "action";
    }

    public bool Roll() {
        return action == "roll";
    }

    public bool Double() {
        return action == "double";
    }
}
