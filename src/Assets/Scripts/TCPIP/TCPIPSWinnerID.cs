/// <summary>
/// Builds a "winner_id" message carrying the given winner id.
/// </summary>
public class TCPIPSWinnerID : TCPIPSend {
    public TCPIPSWinnerID(string winner_id) : base() {
        json.AddField("cmd", "winner_id");
        json.AddField("winner_id", winner_id);
    }

}
