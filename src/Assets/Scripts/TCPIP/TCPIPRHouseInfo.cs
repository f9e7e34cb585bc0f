/// <summary>
/// Wraps a "house_info" message: numeric properties read and truncate the JSON on each access,
/// while skin and message are copied once in the constructor and default to empty.
/// </summary>
public class TCPIPRHouseInfo : TCPIPRecv
{
    public int Terasen {
        get {
            return (int)json["terasen"].n;
        }
    }
    public int Bet {
        get {
            return (int)json["bet"].n;
        }
    }

    public int PlayerMoney {
        get {
            return (int)json["money"].n;
        }
    }

    public int PlayerAce {
        get {
            return (int)json["ace"].n;
        }
    }

    public int MoveAceCost {
        get {
            return (int)json["move_ace_cost"].n;
        }
    }
    public int ActionAceCost {
        get {
            return (int)json["action_ace_cost"].n;
        }
    }
    public int ReactionAceCost {
        get {
            return (int)json["reaction_ace_cost"].n;
        }
    }
    
    public string SkinId = string.Empty;
    public string Message = string.Empty;
    public TCPIPRHouseInfo(JSONObject j) : base(j)
    {
        if (j.HasField("skin")) {
            SkinId = j["skin"].str;
        }
        if (j.HasField("message")) {
            Message = j["message"].str;
        }
    }

    /// <summary>
    /// An explicit empty "skin" string counts as no skin, the same as a missing field.
    /// </summary>
    public bool HasSkin()
    {
        return SkinId.Length != 0;
    }

    public static bool IsYourJson(JSONObject json){
        return TCPIPCommand.Cmd(json) == "house_info";
    }
}
