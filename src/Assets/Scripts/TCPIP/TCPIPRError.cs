/// <summary>
/// Parsed "error" message; TCPIPRecvFromJson returns null for this command, so it is built
/// directly, and CallbackUrl is never set here.
/// </summary>
public class TCPIPRError : TCPIPRecv {
    public Reason reason;
    public string CallbackUrl;
    public JSONObject ProductInfo;

    public static bool IsYourJson(JSONObject json){
		return TCPIPCommand.Cmd(json) == "error";
	}

    public enum Reason {
        NO_MONEY,
        NO_REGISTER,
        UNKNOWN,
        NO_RECONNECT
    }

    /// <summary>
    /// no_money also keeps product_info; no_register and no_reconnect_game map directly; any other
    /// or missing reason becomes UNKNOWN.
    /// </summary>
    public TCPIPRError(JSONObject j) : base(j) {
        string str = j["reason"].str;
        switch(str) {
            case "no_money":
                reason = Reason.NO_MONEY;
                ProductInfo = j["product_info"];
                break;
            case "no_register":
                reason = Reason.NO_REGISTER;
                break;
            case "no_reconnect_game":
                reason = Reason.NO_RECONNECT;
                break;
            default:
                reason = Reason.UNKNOWN;
                break;
        }
    }
}
