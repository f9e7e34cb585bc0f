/// <summary>
/// Parses a "connection_state" message: "reconnect" and "tmp_unbind" map to their State values; any
/// other string leaves state at the enum default, RECONNECT.
/// </summary>
public class TCPIPRConnectionState : TCPIPRecv
{
    public State state;

    public enum State
    {
        RECONNECT,
        TMP_UNBIND,
    }
    public TCPIPRConnectionState(JSONObject j) : base(j) {
        string str = j["state"].str;
        switch (str)
        {
            case "reconnect":
                this.state = State.RECONNECT;
                break;
            case "tmp_unbind":
                this.state = State.TMP_UNBIND;
                break;
        }
    }

    public static bool IsYourJson(JSONObject json){
        return TCPIPCommand.Cmd(json) == "connection_state";
    }
}
