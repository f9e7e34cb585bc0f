// The watch scene's objects (betting, replay and caption parts), set up with the scene, that TCPWatchGameSceneController reaches.
using System;
using UnityEngine;
using VelteVia;

/// <summary>
/// Gives the watch scene one reachable set of object references, filled in through the inspector
/// and read through the singleton instance. The objects are grouped by when they should be active:
/// before the game starts, during a replay, and around the betting phase. Single references cover
/// the move captions, win probabilities, betting amounts and sprites, watcher count, pip and time
/// labels.
/// </summary>
public class GameSceneManager : SingletonMonoBehaviour<GameSceneManager> {
	/// <summary>
	/// Lets Unity serialize and show the nested class, so its fields can be assigned in the
	/// inspector.
	/// </summary>
	[Serializable]
	public class GameSceneReferenceManager {
		public GameObject[] DeactiveObjectsTillStartGame;
		public GameObject[] NonactiveObjectsWhenReplay;
		public GameObject[] ActiveObjectsOnlyWatchingFromStart;
		public GameObject[] ActiveObjectsOnlyWatchingDuringAfterBookmakking;
		public GameObject[] ActiveObjectsOnlyWatchingAfterBookmaking;
		public UIButton BestActionButton;
		public GameObject YourMoveLabel;
		public GameObject YourMoveCaptionLabel;
		public GameObject BestMoveLabel;
		public GameObject GameWinProbabilitysObject;
		public GameObject BettingStateLabel;
		public GameObject BettingWinMoneyLabel;
		public GameObject BettingLoseMoneyLabel;
		public GameObject CurrentMoneyLabelOnBetting;
		public GameObject WatchersNumberLabel;
		public GameObject WhiteBetNumberLabel;
		public GameObject BlackBetNumberLabel;
		public GameObject WhiteBettingSprite;
		public GameObject BlackBettingSprite;
		public GameObject WhitePipLabel;
		public GameObject BlackPipLabel;
		public GameObject WhiteTimeLabel;
		public GameObject BlackTimeLabel;
		public UISprite NoContactSprite;
	}

	/// <summary>
	/// The initializer gives code an instance to read even before any inspector values are filled
	/// in.
	/// </summary>
	public GameSceneReferenceManager gameSceneReferenceManager = new GameSceneReferenceManager();
}
