/*
 * Parses a "best_action" message into action id, user id, best action and position, plus optional
 * per-player probabilities and graded candidate moves.
 */
using System.Collections.Generic;

public class TCPIPRBestAction : TCPIPRecv
{
    public Backgammon.MoveInfo moveInfo;
    public string UserId;
    public string BestAction;
    public List<BestMove> BestMoves = null;
    public int ActionId;
    public string PositionID;

    /// <summary>
    /// Null ids leave both probabilities at -1, even when "probability" is present.
    /// </summary>
    public TCPIPRBestAction(JSONObject js) : this(js, null, null) {
    }

    /// <summary>
    /// -1 means not supplied; HasProbabilityData checks only the white value.
    /// </summary>
    public float WhiteProbability = -1;
    public float BlackProbability = -1;
    public TCPIPRBestAction(JSONObject js, string whiteID, string blackID) : base(js)
    {
		ActionId = (int)json ["action_id"].n;
        UserId = json["id"].str;
        BestAction = json["best_action"].str;
        PositionID = json["position_state"].str;
        if (json.HasField("probability")) {
            // Probabilities are looked up under the ids given, so they must match keys in
            // "probability".
            this.WhiteProbability = whiteID == null ? -1 : (float)json ["probability"][whiteID].n;
            this.BlackProbability = blackID == null ? -1 : (float)json ["probability"][blackID].n;
        }
        if (json.HasField("best_moves")) {
            // BestMoves stays null, not empty, when "best_moves" is absent.
            BestMoves = new List<BestMove> ();
            foreach(JSONObject j in json["best_moves"].list) {
                BestMoves.Add (new BestMove (j));
            }
        }
    }

    public bool HasProbabilityData () {
        return WhiteProbability >= 0;
    }

    public static bool IsYourJson(JSONObject json){
        return TCPIPCommand.Cmd(json) == "best_action";
    }

    /// <summary>
    /// One candidate move; the one-letter grade "c" maps e, g and b to EXCELLENT, GOOD and BLUNDER,
    /// and any other or missing code to NO_DATA.
    /// </summary>
    public class BestMove {
        public Backgammon.BestActionResult result;
        public double errorRate;
        public string move;
		public BestMove(JSONObject json) {
            if (json.HasField("c")) {
                switch(json["c"].str) {
                    case "e":
                        this.result = Backgammon.BestActionResult.EXCELLENT;
                        break;
                    case "g":
                        this.result = Backgammon.BestActionResult.GOOD;
                        break;
                    case "b":
                        this.result = Backgammon.BestActionResult.BLUNDER;
                        break;
                    default:
                        this.result = Backgammon.BestActionResult.NO_DATA;
                        break;
                }
            } else {
                this.result = Backgammon.BestActionResult.NO_DATA;
            }
            // "m" and "e" are read whether or not "c" exists.
            this.move = json["m"].str;
            this.errorRate = json["e"].n;
        }
    }
}
