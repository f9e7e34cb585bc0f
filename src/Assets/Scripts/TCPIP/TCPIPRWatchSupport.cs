/// <summary>
/// Marks a "watch_support" message; nothing beyond the command is read.
/// </summary>
public class TCPIPRWatchSupport : TCPIPRecv {
    public TCPIPRWatchSupport(JSONObject j) : base(j) {

    }

    public static bool IsYourJson(JSONObject json){
        return TCPIPCommand.Cmd(json) == "watch_support";
    }
}
