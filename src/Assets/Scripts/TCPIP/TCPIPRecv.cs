/// <summary>
/// Base for messages from the server; TCPIPRecvFromJson picks the concrete type from the "cmd"
/// field.
/// </summary>
public class TCPIPRecv : TCPIPCommand
{

    public TCPIPRecv(JSONObject j) : base(j) {

    }

    /// <summary>
    /// The first matching branch wins; "cmd" "dice" gives TCPIPRDice. "error", unknown commands and
    /// ones without a branch, such as alert or nonce, give null, which callers must handle.
    /// </summary>
    public static TCPIPRecv TCPIPRecvFromJson(JSONObject json)
    {
        TCPIPRecv recv = null;
        if (TCPIPRGameStart.IsYourJson(json))
        {
            recv = new TCPIPRGameStart(json);
        }
        else if (TCPIPRTmpMove.IsYourJson(json))
        {
            recv = new TCPIPRTmpMove(json);
        }
        else if (TCPIPRChangeTurn.IsYourJson(json))
        {
            recv = new TCPIPRChangeTurn(json);
        }
        else if (TCPIPRAction.IsYourJson(json))
        {
            recv = new TCPIPRAction(json);
        }
        else if (TCPIPRReaction.IsYourJson(json))
        {
            recv = new TCPIPRReaction(json);
        }
        else if (TCPIPRDice.IsYourJson(json))
        {
            recv = new TCPIPRDice(json);
        }
        else if (TCPIPRBestAction.IsYourJson(json))
        {
            recv = new TCPIPRBestAction(json);
        }
        else if (TCPIPRGameResult.IsYourJson(json))
        {
            recv = new TCPIPRGameResult(json);
        }
        else if (TCPIPRTmpHighlight.IsYourJson(json))
        {
            recv = new TCPIPRTmpHighlight(json);
        }
        else if (TCPIPRCommonEffect.IsYourJson(json))
        {
            recv = new TCPIPRCommonEffect(json);
        }
        else if (TCPIPRecord.IsYourJson(json))
        {
            // Nested records call back into this method for each entry.
            recv = new TCPIPRecord(json);
        }
        else if (TCPIPRHello.IsYourJson(json))
        {
            recv = new TCPIPRHello(json);
        }
        else if (TCPIPRError.IsYourJson(json))
        {
            recv = null;
        }
        else
        {
            recv = null;
        }
        return recv;
    }
}
