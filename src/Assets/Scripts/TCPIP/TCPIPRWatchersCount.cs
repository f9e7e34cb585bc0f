/// <summary>
/// Parses "watchers_count": the total watcher count, and each side's number of bettors from "data"
/// keyed by id only when both ids are given; otherwise the ids stay null and the bet counts 0.
/// </summary>
public class TCPIPRWatchersCount : TCPIPRecv {
    public int    Count;
    public string WhiteUserID;
    public string BlackUserID;
    public int    NumberOfWhiteBet; 
    public int    NumberOfBlackBet;

    public TCPIPRWatchersCount(JSONObject j, string wid, string bid) : base(j) {
        this.Count = (int)j["watchers_count"].n;
        if (wid == null || bid == null) {
            return;
        }
        this.WhiteUserID     = wid;
        this.BlackUserID     = bid;
        this.NumberOfWhiteBet = (int)j["data"][wid]["gambling_people"].n;
        this.NumberOfBlackBet = (int)j["data"][bid]["gambling_people"].n;
    }

    public static bool IsYourJson(JSONObject json){
        return TCPIPCommand.Cmd(json) == "watchers_count";
    }
}
