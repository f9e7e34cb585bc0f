/*
 * Builds a "register" message with the session, game mode, app bundle version and reconnect flags;
 * Add appends further string fields to the same message.
 */
using UnityEngine;

public class TCPIPSRegister : TCPIPSend
{
	public TCPIPSRegister( string session_id, string game_mode_name, bool reconnect )
	{
		// メッセージの作成
		json.AddField("cmd","register");
		json.AddField("session_id",session_id);
		json.AddField("game_mode_name", game_mode_name);
		json.AddField("bundle_version",WebServerEnvironment.App.BundleVersion());
		json.AddField("reconnectable", true);
		json.AddField("reconnect", reconnect);
		
	}

	public void Add( string name, string value )
	{
		json.AddField( name, value );
	}
}
