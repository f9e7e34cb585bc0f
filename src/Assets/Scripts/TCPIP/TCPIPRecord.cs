/*
 * Unpacks a "records" message: each entry becomes a typed message through TCPIPRecvFromJson, kept
 * in order with null for unrecognised ones, and indexes of entries that count as playable are
 * collected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TCPIPRecord : TCPIPRecv
{
	List<TCPIPRecv> recvs = new List<TCPIPRecv>();
	public List<int> PlayableIndexs = new List<int>();
	public List<TCPIPRecv> Recvs {
		get {
			return recvs;
		}
	}

	public TCPIPRecord(JSONObject j) : base(j)
	{
		var array = json["records"].list;
		for (int i = 0; i < array.Count; i++)
		{
            JSONObject jso = array[i] as JSONObject;
            TCPIPRecv recv = TCPIPRecv.TCPIPRecvFromJson (jso);
			recvs.Add (recv);
			// Null entries are still stored so PlayableIndexs match positions in "records".
			if (recvs [i] != null) {
				if (IsPlayableRecvs (recvs [i].json)) {
					PlayableIndexs.Add (i);
				}
			}
		}

	}

	public static bool IsYourJson(JSONObject json){
		return TCPIPCommand.Cmd(json) == "records";
	}

	/// <summary>
	/// Game start, action, reaction, dice, game result and tmphighlight count as playable; tmpmove,
	/// change turn, best action, records, hello, error and any other command do not.
	/// </summary>
	public static bool IsPlayableRecvs(JSONObject json){
		if		(json==null){
            return false;
		}else if(TCPIPRGameStart.IsYourJson(json)){
            return true;
		}else	if(TCPIPRTmpMove.IsYourJson(json)){
            return false;
		}else	if(TCPIPRChangeTurn.IsYourJson(json)){
            return false;
		}else	if(TCPIPRAction.IsYourJson(json)){
            return true;
		}else	if(TCPIPRReaction.IsYourJson(json)){
            return true;
		}else	if(TCPIPRDice.IsYourJson(json)){
            return true;
		}else	if(TCPIPRBestAction.IsYourJson(json)){
            return false;
		}else	if(TCPIPRGameResult.IsYourJson(json)){
            return true;
		}else	if(TCPIPRTmpHighlight.IsYourJson(json)){
            return true;
		}else	if(IsYourJson(json)){
            return false;
		}
		else	if(TCPIPRHello.IsYourJson(json)){
            return false;
		}
		else	if(TCPIPRError.IsYourJson(json)){
            return false;
		}

        return false;
	}
}
