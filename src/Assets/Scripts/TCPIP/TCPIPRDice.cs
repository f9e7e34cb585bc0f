/*
 * Parses a "dice" message: the first two entries of the "dice" array become Dice0 and Dice1, and
 * "turn" becomes TurnID. The array must hold at least two entries.
 */
using System.Collections;
using UnityEngine;
public class TCPIPRDice : TCPIPRecv
{
    public int Dice0;
    public int Dice1;
    public string TurnID;

    public TCPIPRDice (JSONObject j) : base(j) {
        var dice = json["dice"].list;
        int d0 = (int)dice[0].n;
        int d1 = (int)dice[1].n;
		string turn_id = json["turn"].str;

        this.TurnID = turn_id;
        this.Dice0 = d0;
        this.Dice1 = d1;

    }

	public static bool IsYourJson(JSONObject json){
		return TCPIPCommand.Cmd(json) == "dice";
	}

}
