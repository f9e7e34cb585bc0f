/// <summary>
/// Holds the "nonce" string of a "nonce" message, read once in the constructor.
/// </summary>
public class TCPIPRNonce : TCPIPRecv
{
    public string nonce;
    public TCPIPRNonce(JSONObject j) : base(j) {
        nonce = j["nonce"].str;
    }
    public static bool IsYourJson(JSONObject json){
        return TCPIPCommand.Cmd(json) == "nonce";
    }
}
