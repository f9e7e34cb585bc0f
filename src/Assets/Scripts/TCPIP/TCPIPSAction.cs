/// <summary>
/// Builds an "action" message: "double" or "roll", plus the game's current best move id and player
/// time as the time limit.
/// </summary>
public class TCPIPSAction : TCPIPSend {

    public TCPIPSAction(Backgammon backgammon, bool isDouble) {
		json.AddField("cmd", "action");
		json.AddField("action",isDouble?"double":"roll");
        json.AddField("best_move_id",backgammon.CurrentBestMoveID);
        json.AddField("timelimit", backgammon.PlayerTime);
    }
}
