/// <summary>
/// Marks a "register_cancel_ok" message; nothing beyond the command is read.
/// </summary>
public class TCPIPRRegisterCancelOK : TCPIPRecv {
    public TCPIPRRegisterCancelOK(JSONObject j) : base(j) {
    }

    public static bool IsYourJson(JSONObject json){
        return TCPIPCommand.Cmd(json) == "register_cancel_ok";
    }
}
