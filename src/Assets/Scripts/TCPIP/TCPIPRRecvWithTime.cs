/// <summary>
/// Base for messages carrying "timelimit", which is truncated to int on each read.
/// </summary>
public class TCPIPRecvWithTime : TCPIPRecv {
    public TCPIPRecvWithTime (JSONObject j) : base(j) {
    }

    public int TimeLimit
    {
        get {
            return (int)json["timelimit"].n;
        }
    }
}
