/*
 * Builds a "watch" message with the session and bundle version, and adds game_id only when the
 * given id is neither null nor empty.
 */
using UnityEngine;

public class TCPIPSWatch : TCPIPSend
{
	public TCPIPSWatch( string session_id, string gameid = "" )
	{
		// メッセージの作成
		json.AddField("session_id",session_id);
		json.AddField("bundle_version",WebServerEnvironment.App.BundleVersion());
		json.AddField("cmd","watch");
		
		if(gameid != string.Empty && gameid != null)
			json.AddField("game_id",gameid);
	}
}
