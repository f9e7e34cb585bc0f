/// <summary>
/// Wraps a "game_info" message; Running reads the "running" boolean on every access.
/// </summary>
public class TCPIPRGameInfo : TCPIPRecv {
    public TCPIPRGameInfo(JSONObject j) : base(j) { }

    public bool Running {
        get { return json["running"].b; }
    }

    public static bool IsYourJson(JSONObject json) {
        return TCPIPCommand.Cmd(json) == "game_info";
    }
}
