/*
 * Parses a "tmpmove" message's space-separated move string into one MoveInfo for the whole string
 * and one per token.
 */
using UnityEngine;

public class TCPIPRTmpMove : TCPIPRecvWithTime
{
    public string MoveString;
    public string[] MoveStrings;
    public Backgammon.MoveInfo moveInfo;
    public Backgammon.MoveInfo[] moveInfos;

    public TCPIPRTmpMove(JSONObject js) : base(js) {
        MoveString = json["move"].str;
        // The literal "move" gives an empty MoveStrings and leaves both moveInfo and moveInfos
        // null.
        if (MoveString == "move") {
            MoveStrings = new string[0];
            return;
        }
        moveInfo = new Backgammon.MoveInfo(MoveString, new int[0]);

        // A string with two space-separated tokens gives two MoveStrings and two moveInfos.
        var strs = MoveString.Split(' ');
        MoveStrings = strs;
        moveInfos = new Backgammon.MoveInfo[strs.Length];
        for (int i = 0; i < strs.Length; i++) {
            moveInfos[i] = new Backgammon.MoveInfo(strs[i], new int[0]);
        }
    }

    public static bool IsYourJson(JSONObject json){
        return TCPIPCommand.Cmd(json) == "tmpmove";
    }
}
