/// <summary>
/// Received "alert" message whose whole JSON is passed to GeneralAlert.Show.
/// </summary>
public class TCPIPRAlert : TCPIPRecv
{
	public TCPIPRAlert(JSONObject j) : base(j) { }

    public void ShowAlert()
    {
        GeneralAlert.Show(json);
    }

	public static bool IsYourJson(JSONObject json){
		return TCPIPCommand.Cmd(json) == "alert";
	}
}
