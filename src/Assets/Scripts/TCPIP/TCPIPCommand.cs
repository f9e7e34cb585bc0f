/// <summary>
/// Wraps a JSON message whose "cmd" field names its kind; the parameterless constructor starts from
/// an empty JSON object, and ToString prints the JSON.
/// </summary>
public class TCPIPCommand
{
    public JSONObject json;

    public TCPIPCommand ()
    {
        json = JSONObject.obj;
    }

    public TCPIPCommand (JSONObject json)
    {
        this.json = json;
    }

    public string cmd {
        get { return TCPIPCommand.Cmd (json); }
    }

    public static string Cmd (JSONObject json)
    {
        return json ["cmd"].str;
    }

    public override string ToString ()
    {
        return json.print ();
    }
}
