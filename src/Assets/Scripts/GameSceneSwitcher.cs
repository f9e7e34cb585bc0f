/*
 * Sets up the game scene for one play mode when it starts. It reads the mode, and for watching or
 * bot play a game ID or level, from the SceneManager's current scene info. It keeps the components
 * that mode needs, destroys the rest with DestroyImmediate, enables the kept ones and hides
 * watch-only objects. The static IsGaming flag is true only after a network start and is cleared
 * when this object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using WebServerEnvironment;
using VelteVia;


public class GameSceneSwitcher : MonoBehaviour {

	/// <summary>
	/// Static, so other code can read it without a reference; reset at every Start.
	/// </summary>
	public static bool IsGaming = false;

	public GameSceneReferences gref;

	public GameTCPIP gametcpip;

	public GameSceneController gameSceneController;
	public TCPGameSceneController tcpGameSceneController;
	public TCPWatchGameSceneController watchGameSceneController;
	public BotGameSceneController botGameSceneController;
	public SceneType Type;
	
	public static string SceneTypeKey = "type";
	public static string GameIDKey = "game_id";

	public enum SceneType
	{
		LOCAL,
		NETWORK,
		BOT,
		WATCH,
	}

	private void SNSButtonSetting()
	{
		// Twitter and Facebook buttons are hidden only above 0.56; otherwise their state is left
		// untouched.
		if (FixCameraSize.aspectRatio > 0.56f)
		{
			gref.TwitterButton.SetActive(false);
			gref.FacebookButton.SetActive(false);
		}
	}

	void Start () {

		// Runs before the mode is known, so it also runs in local and bot modes, where the
		// component is destroyed afterwards.
		gametcpip.Initialize ();

		Hashtable param = SingletonMonoBehaviour<SceneManager>.Instance.nowSceneInfo;

		if (param != null) 
		{
			if (param.ContainsKey (SceneTypeKey) == true) 
			{
				// The value must be a boxed int; if the key is absent, Type keeps its serialized
				// value.
				Type = (SceneType)(int)param [SceneTypeKey];
			}
		}

		List<MonoBehaviour> ControllerList = new List<MonoBehaviour> ();

		IsGaming = false;


		if (Type == SceneType.NETWORK) 
		{
			ControllerList.Add (gametcpip);
			ControllerList.Add (tcpGameSceneController);
			DestroyImmediate (gameSceneController);
			DestroyImmediate (botGameSceneController);
			DestroyImmediate (watchGameSceneController);
			IsGaming = true;

			SNSButtonSetting();

			GoogleAnalytics.D ().TrackAppview ("network_game");
		} 
		else if (Type == SceneType.WATCH) 
		{
			ControllerList.Add (gametcpip);
			ControllerList.Add (watchGameSceneController);

			// 特定の試合を見る場合にセットされる
			if (param != null && param.ContainsKey(GameIDKey) == true)
			{
				watchGameSceneController.GameID = param[GameIDKey] as string;
				GoogleAnalytics.D().TrackAppview("watch_game");
			}
			else
			{
				// 特定の試合を管理者が見る場合
				GoogleAnalytics.D().TrackAppview("bookmaker_game");
			}

			DestroyImmediate (gameSceneController);
			DestroyImmediate (botGameSceneController);
			DestroyImmediate (tcpGameSceneController);
		}
		else if (Type == SceneType.LOCAL) 
		{
			ControllerList.Add (gameSceneController);
			DestroyImmediate (botGameSceneController);
			DestroyImmediate (tcpGameSceneController);
			DestroyImmediate (watchGameSceneController);
			DestroyImmediate (gametcpip);

			SNSButtonSetting();

			GoogleAnalytics.D ().TrackAppview ("local_game");
		} 
		else 
		{
			ControllerList.Add (botGameSceneController);
			DestroyImmediate (gameSceneController);
			DestroyImmediate (tcpGameSceneController);
			DestroyImmediate (watchGameSceneController);
			DestroyImmediate (gametcpip);

			SNSButtonSetting();

			// Without a level entry the bot uses level 0.
			botGameSceneController.Level = (param != null && param.ContainsKey ("level")) ? (int)param ["level"] : 0;

			GoogleAnalytics.D ().TrackAppview ("bot_game");
		}
			
		for (int i = 0; i < ControllerList.Count; i++) 
		{
			ControllerList [i].enabled = true;
		}

		if (Type == SceneType.WATCH) 
		{
			// Watch時は表示しないが、開始時から非アクティブ
			foreach (GameObject go in gref.NonactiveObjectsOnlyWatchingFromStart) 
			{
				go.SetActive (false);
			}
		}

		// Runs in every mode, watch included.
		foreach (GameObject go in gref.ActiveObjectsOnlyWatching) 
		{
			go.SetActive (false);
		}


	}
	
	void OnDestroy()
	{
		IsGaming = false;
	}

}
