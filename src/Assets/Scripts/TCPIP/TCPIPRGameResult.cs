/// <summary>
/// Parses a "game_result" message for one side: winner, win or lose, points, reason, kind, and each
/// side's start and end money, rating and level from "data" keyed by user id, plus optional overall
/// error figures. Fields left at -1 were not set.
/// </summary>
public class TCPIPRGameResult : TCPIPRecv
{
    public Backgammon.ResultReason Reason;
    public Backgammon.ResultKind Kind;
    public Backgammon.GameResult Result;
    public string WinnerID;

    public int FinalRate = -1;
    public int PlayerStartMoney = -1;
    public int PlayerEndMoney = -1;
    public int OpponentStartMoney = -1;
    public int OpponentEndMoney = -1;
    public int PlayerStartRating = -1;
    public int PlayerEndRating = -1;
    public int OpponentStartRating = -1;
    public int OpponentEndRating = -1;
    public double PlayerStartLevel = -1;
    public double PlayerEndLevel = -1;
    public double OpponentStartLevel = -1;
    public double OpponentEndLevel = -1;

    public float PlayerTotalErrorRate = -1;
    public float OpponentTotalErrorRate = -1;

    /// <summary>
    /// Without ids, the first key of "data" is taken as the player and the second as the opponent,
    /// so the result depends on key order.
    /// </summary>
    public TCPIPRGameResult(JSONObject j) : base (j)
    {
        SetData(Data.keys[0], Data.keys[1]);
    }

    public TCPIPRGameResult(JSONObject j, string myID, string hisID) : base(j)
    {
        SetData(myID, hisID);
    }

    JSONObject Data{
        get {
            return json["data"];
        }
    }

    public JSONObject Alert()
    {
        return json.HasField("alert") ? json["alert"] : null;
    }

    void SetData(string myID, string hisID)
    {
        var player = Data[myID];
        var opponent = Data[hisID];
        var win_Id = json["winner_id"].str;
        this.WinnerID = win_Id;
        // Anything other than an exact match with myID, an empty winner included, counts as
        // PlayerLose.
        Result = (win_Id == myID) ? Backgammon.GameResult.PlayerWin : Backgammon.GameResult.PlayerLose;
        FinalRate = (int)json["points"].n;
        Reason = Backgammon.GetReason(json["reason"].str);
        Kind = Backgammon.GetKind(json["kind"].str);

        PlayerStartMoney = (int)player["start_money"].n;
        PlayerEndMoney = (int)player["end_money"].n;
        PlayerStartRating = (int)player["start_rating"].n;
        PlayerEndRating = (int)player["end_rating"].n;
        PlayerStartLevel = player["old_level"].n;
        PlayerEndLevel = player["new_level"].n;

        OpponentStartMoney = (int)opponent["start_money"].n;
        OpponentEndMoney = (int)opponent["end_money"].n;
        OpponentStartRating = (int)opponent["start_rating"].n;
        OpponentEndRating = (int)opponent["end_rating"].n;
        OpponentStartLevel = opponent["old_level"].n;
        OpponentEndLevel = opponent["new_level"].n;
        if (json.HasField("total_error_rates")) {
            this.PlayerTotalErrorRate = (float)json["total_error_rates"][myID].n;
            this.OpponentTotalErrorRate = (float)json["total_error_rates"][hisID].n;
        }
        // When both fields exist, performance ratings overwrite the error rates because they are
        // read second.
        if (json.HasField ("total_performance_ratings")) {
            this.PlayerTotalErrorRate = (float)json ["total_performance_ratings"][myID].n;
            this.OpponentTotalErrorRate = (float)json ["total_performance_ratings"][hisID].n;
        }
    }

    public static bool IsYourJson(JSONObject json){
        return TCPIPCommand.Cmd(json) == "game_result";
    }

    public override string ToString()
    {
        return "player money from " + PlayerStartMoney + " to " + PlayerEndMoney;
    }
}
