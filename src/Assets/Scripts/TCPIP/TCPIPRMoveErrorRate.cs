/*
 * Wraps a "move_error_rate" message whose properties read the JSON on each access; the three Is
 * checks compare comment with exact lowercase words, so any other comment makes all three false.
 */
using UnityEngine;

public class TCPIPRMoveErrorRate : TCPIPRecv {

    public TCPIPRMoveErrorRate(JSONObject j) : base(j)
    {
    }

    public static bool IsYourJson(JSONObject json)
    {
        return TCPIPCommand.Cmd(json) == "move_error_rate";
    }

    public string turnID
    {
        get { return json["turn"].str; }
    }

    public int actionId
    {
        get { return (int)json["action_id"].n; }
    }

    public double errorRate
    {
        get { return json["error_rate"].n; }
    }

    public string formatErrorRate
    {
        get { return json["format_error_rate"].str; }
    }

    public string comment
    {
        get { return json["comment"].str; }
    }

    public bool IsExcellent()
    {
        return comment == "excellent";
    }

    public bool IsGood()
    {
        return comment == "good";
    }

    public bool IsBlunder()
    {
        return comment == "blunder";
    }
}
