/*
 * Parses a "game_start" message: decides which of the two "data" entries is the local player,
 * reads time limits, opening dice and game id once, and builds User objects and other values from
 * the JSON on each access.
 */
using UnityEngine;

public class TCPIPRGameStart : TCPIPRecv {
    public int PlayerTimeLimit;
    public int OpponentTimeLimit;
    public string HisID = null;
    public string MyID = null;
    public int MyDice;
    public int HisDice;
    public string GameID = null;

    public TCPIPRGameStart(JSONObject j) : base(j) {
        SetData(Data.keys[0], Data.keys[1]);
    }

    /// <summary>
    /// If playerID matches neither key, key order decides as in the one-argument constructor; keys
    /// "a","b" with playerID "b" give MyID "b" and HisID "a".
    /// </summary>
    public TCPIPRGameStart(JSONObject j, string playerID) : base(j) {
        string other_id = null;
        string key0_id = Data.keys[0];
        string key1_id = Data.keys[1];
        if( playerID == key0_id )
            other_id = key1_id;
        if( playerID == key1_id )
            other_id = key0_id;
        if( other_id != null )
            SetData(playerID, other_id);
        else
            SetData(key0_id, key1_id);
    }

    /// <summary>
    /// Valid only after SetData has set HisID; every constructor calls it.
    /// </summary>
    JSONObject hisData
    {
        get {
            return Data[HisID];
        }
    }

    JSONObject myData
    {
        get {
            return Data[MyID];
        }
    }
    JSONObject Data {
        get {
            return json["data"];
        }
    }

    public string myType
    {
        get {
            return myData["type"].str;
        }
    }

    public string hisType {
        get {
            return hisData["type"].str;
        }
    }

    /// <summary>
    /// Fewer than 10 wins counts as beginner: 9 gives true, 10 false.
    /// </summary>
    public bool IsMyBeginner
    {
        get
        {
            return (int)myData["win"].n < 10;
        }
    }

    public User Player0 {
        get
        {
            return UserFromJson(myData, MyID);
        }
    }

    public User Player1 {
        get
        {
            return UserFromJson(hisData, HisID);
        }
    }

    public string PositionID
    {
        get
        {
            return json["board"].str;
        }
    }

    public int CubeValue {
        get {
            // Defaults to 1 when the server omits the cube; CubeOwnerID is empty then.
            return json.HasField("cube_value")?( (int)json["cube_value"].n ):1;
        }
    }
    public string CubeOwnerID {
        get {
            return json.HasField("cube_owner")?json["cube_owner"].str:string.Empty;
        }
    }

    public bool HasReplayInfo() {
        return json.HasField("board");
    }
    

    void SetData(string myID, string hisID) {
        MyID = myID;
        HisID = hisID;
		// "game_id" is preferred over "gameid"; with neither, GameID stays null.
		if (json.HasField ("game_id")) {
			GameID = json ["game_id"].str;
		} else if (json.HasField ("gameid")) {
			GameID = json ["gameid"].str;
		}
		PlayerTimeLimit = (int)myData["timelimit"].n;
		OpponentTimeLimit = (int)hisData["timelimit"].n;
		MyDice = (int)myData ["first_dice"].n;
		HisDice = (int)hisData ["first_dice"].n;
    }

    /// <summary>
    /// turnTimelimit is set only when the field exists; otherwise the User default remains.
    /// </summary>
    static User UserFromJson(JSONObject json, string userID) {
        var player = new User();
        player.Name = json["name"].str;
        player.UserID = userID;
        player.Rating = (int) json["rating"].n;
        player.Win = (int) json["win"].n;
        player.Lose = (int) json["loss"].n;
        player.Streak = (int) json["streak"].n;
        player.Level = (float)json["level"].n;
        if (json.HasField ("turn_timelimit")) {
            player.turnTimelimit = (float)json ["turn_timelimit"].n;
        }

        player.GreetingMessage = json["greeting_message"].str;
        return player;
    }

    public string MyIconAbsoluteURL() {
        return WebServerEnvironment.API.UserIcon(MyID);
    }

    public string HisIconAbsoluteURL() {
        return WebServerEnvironment.API.UserIcon(HisID);
    }

    public static bool IsYourJson(JSONObject json){
        return TCPIPCommand.Cmd(json) == "game_start";
    }

	/// <summary>
	/// True only for a strictly higher opening die; equal dice give false for both sides.
	/// </summary>
	public bool IsYourSente{
		get {
			return MyDice > HisDice;
		}
	}
}
