/*
 * Parses a "bookmaker" message into judge time, money won and money lost; judge_time is truncated
 * to an int before being stored in a float.
 */
using UnityEngine;

public class TCPIPRBookmaker : TCPIPRecv
{
    public int GetMoney;
    public int LostMoney;
    public float JudgeTime;
    public TCPIPRBookmaker(JSONObject j) : base(j) {
        JudgeTime = (int)j["judge_time"].n;
        GetMoney = (int)j["get_money"].n;
        LostMoney = (int)j["lost_money"].n;
    }
 
    public static bool IsYourJson(JSONObject json){
        return TCPIPCommand.Cmd(json) == "bookmaker";
    }
}
