/*
 * Drives a spectator view of an online backgammon game over the TCP connection. It registers as a
 * watcher, receives the game record, and either follows the live game with an optional side bet
 * or, when the record already holds a result, opens it as a replay. DidReceiveLine dispatches
 * incoming lines, and record messages go to DidReceiveRecord, which feeds entries into the
 * backgammon model. The shared index field is the record position on screen: SetBoard and
 * SetSubBoard redraw from it, and the tap, slider and button handlers move it. Piece input is
 * disabled. Bets go through the CasinoWindow callbacks, and the chosen user and the bookmaker
 * amounts settle the money shown at game end.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using VelteVia;

public class TCPWatchGameSceneController : TCPGameSceneController, CasinoWindow.CasinoWindowDelegate
{
	/// <summary>
	/// True while following a live game. It is cleared when the first record already holds a game
	/// result, which turns the scene into a replay and keeps DidDisconnect from showing a loss.
	/// </summary>
	protected bool isBookmaker = true;
	protected string BetUserID = string.Empty;
	public UIRoot guiRoot;
	/// <summary>
	/// Number of record entries fed to the model so far. Zero marks the first record message, which
	/// takes the initial-load branch of DidReceiveRecord.
	/// </summary>
	private int indexOfReadCommands = 0;
	/// <summary>
	/// Enables tap stepping through the record. It is set by a game info that is not running, by a
	/// result in the first record, or by ShowGameEnd.
	/// </summary>
	private bool isEndGame = false;
	/// <summary>
	/// True when the displayed index is the record's last one. Live entries are then applied with
	/// this scene as model delegate so they animate; otherwise they only update the model.
	/// </summary>
	private bool isLatestIndexKeeping = false;
	/// <summary>
	/// Set once a result entry has scheduled the end views, so a later disconnect does not show a
	/// second end screen.
	/// </summary>
	private bool isEndViewWaiting = false;
	/// <summary>
	/// Amounts from the bookmaker message. At game end getMoney is added when the bet user won and
	/// lostMoney is subtracted when they lost; a positive getMoney also makes BookmakerDo true.
	/// </summary>
	int getMoney;
	int lostMoney;

	[SerializeField]
	protected GameObject CasinoWindowPrefab;
	[SerializeField]
	protected GameObject FlashForward;
	[SerializeField]
	protected GameObject FlashBackward;
	[SerializeField]
	protected GameObject SliderGameObject;

	/// <summary>
	/// Cloned dice and fade sprites drawn for the displayed record action. RemoveDiceInCenter
	/// destroys them before each redraw.
	/// </summary>
	List<GameObject> diceInCenter = new List<GameObject>();

	int index = 0;
	/// <summary>
	/// Raised while SetSubBoard moves the slider, so OnSliderChange ignores that change instead of
	/// redrawing again.
	/// </summary>
	bool isSettingSlider = false;

	public override void DidPressDown(Piece piece, Vector3 position)
	{
	}

	public override void DidStartDrag(Piece piece, Vector3 startPosition)
	{

	}


	public override void Dragging(Piece piece)
	{
	}


	/// <summary>
	/// Tap navigation works only after the game has ended. A tap on the outer board steps back one
	/// record action, and a tap on the inner board steps forward one.
	/// </summary>
	public override void DidTap(Piece piece, Vector3 position)
	{
		if (!isEndGame)
			return;
		position = piece.CurrentTouchPosition;
		if (boardCoordinate.IsOuterBoard(position))
		{
			PrevBoardWithAnimation();
		}
		else if (boardCoordinate.IsInnerBoard(position))
		{
			NextBoardWithAnimation();
		}
	}


	public override void DidEndDrag(Piece draggedPiece, Vector3 startPosition, Vector3 endPosition, float dragTime)
	{
	}


	/// <summary>
	/// Prepares a view-only board: the dice colliders are off, the dice are hidden, the player side
	/// is set to no relation, and player-to-player play is off. The start modal stays up until the
	/// first record arrives and dismisses it.
	/// </summary>
	protected override void DidGameSetting()
	{
		base.DidGameSetting();
		tcpip.ReconnectLimit = 0;
		takePlayDoubleBGMOn = false;
		
		gref.YourMoveLabel.SetActive(false);
		gref.YourMoveCaptionLabel.SetActive(false);
		NGUIUtilScalableUIRoot.SetUIRootAspectFit(guiRoot, 1530f, 1000f);

		IsSendAuto = true;

		startModalView.gameObject.SetActive(true);

		dice0.BaseGameObject.collider.enabled = false;
		dice1.BaseGameObject.collider.enabled = false;
		dice0.Hide();
		dice1.Hide();

		GameObject.Find("DammyUndoButton").gameObject.SetActive(false);
		backgammon.playerSide = Backgammon.PlayerSide.NoRelation;
		backgammon.PlayerToPlayerGame = false;
		BestActionButton.isEnabled = true;
		VelteVia.SingletonMonoBehaviour<NoticeManager>.Instance.SetState("watch");
	}

	/// <summary>
	/// After the base handling, passes the doubled side straight to DoubleResponse;
	/// ShowDecideDoubleTakeOrPass is empty here, so no choice is shown.
	/// </summary>
	public override void DidDouble(Backgammon backgammon, bool isNextRightBlack, int nextRate)
	{
		base.DidDouble(backgammon, isNextRightBlack, nextRate);
		DoubleResponse(isNextRightBlack);
	}

	GameSceneManager.GameSceneReferenceManager gref
	{
		get {
			return SingletonMonoBehaviour<GameSceneManager>.Instance.gameSceneReferenceManager;
		}
	}
	
	


	public override void BestAction()
	{
	}


	public override void DidActiveBestAction(bool isActive, Backgammon backgammon)
	{
		base.DidActiveBestAction(isActive, backgammon);

		if(isActive)
		{
			gref.GameWinProbabilitysObject.GetComponent<GameWinProbabilitys>().SetWhiteWinProbability(backgammon.CurrentProbability);
			gref.BestMoveLabel.GetComponent<UILabel>().text = backgammon.CurrentBestAction;
		}
	}


	/// <summary>
	/// Best-action display is accepted only for a GOOD result; the turn, end and auto-active flags
	/// are ignored.
	/// </summary>
	protected override bool BestActionCondition(Backgammon backgammon, Backgammon.BestActionResult result, bool IsYourTurnEnd, bool autoBestActionActive)
	{
		return result == Backgammon.BestActionResult.GOOD;
	}


	/// <summary>
	/// After a take, rolling starts for the side to move unless the model reports a dance.
	/// </summary>
	public override void DidTake(Backgammon backgammon)
	{
		if(!backgammon.IsDance())
			RollStart(backgammon.IsBlackTurn(), backgammon.IsBlackTurn());
	}


	public override void DidChangeUseTime(Backgammon backgammon, bool nextTurnBlack)
	{
		base.DidChangeUseTime(backgammon, nextTurnBlack);
	}


	public override void StartConnect()
	{
		startModalView.SetState("Now Connecting...");
	}


	public override void DidConnect()
	{
		startModalView.SetState("Now Selecting...");
	}


	/// <summary>
	/// Only a live game with no end view pending reacts. Pending invokes are cancelled, and half a
	/// second after the temporary end view an end modal shows a disconnect loss with undecided kind
	/// and the result marked unknown.
	/// </summary>
	public override void DidDisconnect()
	{
		if(isEndViewWaiting)
			return;
		if(!isBookmaker)
			return;
		
		CancelInvoke();
		ShowEndTmpView(null, Backgammon.ResultReason.DISCONNECT);
		DelayAction(()=>{
			ShowGameEnd((EndModalView end) => {
				end.isBookmaker = true;
				end.result = Backgammon.GameResult.LOSE;
				end.reason = Backgammon.ResultReason.DISCONNECT;
				end.kind = Backgammon.ResultKind.UNDECIDED;
				end.playerStartMoney = SingletonMonoBehaviour<CurrentUser>.Instance.gameMoneyManager.CurrentMoney;
				end.isUnknown = true;
				end.SetDataComplete();
			});
		},0.5f);
	}


	public override void WillChangeTurn(Backgammon backgammon, bool isYourTurnEnd)
	{
		base.WillChangeTurn(backgammon, isYourTurnEnd);
		gref.NoContactSprite.gameObject.SetActive(false);
	}


	public override void DidEndGame(Backgammon backgammon, Backgammon.GameResult blackResult, Backgammon.GameResult whiteResult, Backgammon.ResultReason reason, Backgammon.ResultKind kind, int double_rate, int final_rate)
	{
	}

	/// <summary>
	/// Answers the server nonce: the nonce and session are concatenated, encrypted, and sent with
	/// this game's ID as a watch request.
	/// </summary>
	protected override void SendRegister(string nonce, bool reconnect)
	{
		var session = VelteVia.SingletonMonoBehaviour<LoginInfo>.Instance.session;
		string code = WebServerEnvironment.App.Encrypt(nonce + session);
		var send = new TCPIPSWatch(code, this.GameID);
		tcpip.Send(send);
	}






	protected void DidReceiveRecord(JSONObject json)
	{
		var recordValue = new TCPIPRecord(json);
		// First record: every entry is replayed with the model delegate cleared, so no animation
		// or callback runs. An entry that is a game result means the game already finished, which
		// switches the scene to replay.
		if(indexOfReadCommands == 0)
		{
			UpdateAllPieceDisable();
			foreach(var go in gref.DeactiveObjectsTillStartGame)
			{
				go.SetActive(true);
			}
			gref.BestActionButton.isEnabled = false;

			backgammon.Delegate = null;
			for(int i = 0; i < recordValue.Recvs.Count; i++)
			{
				if( recordValue.Recvs[i] != null)
				{
					if( TCPIPRGameResult.IsYourJson(recordValue.Recvs[i].json) )
					{
						isBookmaker = false;
						isEndGame = true;
					}
					_DidReceiveLine( recordValue.Recvs[i].json, true, true );

				}
				indexOfReadCommands++;
			}
			// Live game: show the newest position and keep following new entries.
			if(isBookmaker)
			{
				index = backgammon.record.LastIndex;
				isLatestIndexKeeping = true;
			}
			
			
			
			
			// Once the start modal is gone, a live game fades the BGM, sets up the board and
			// resumes the current turn's dice. A finished game opens the record at index 0 for
			// replay.
			startModalView.Dismiss(()=>{
				PlayerMoneyLabel.SetActive(false);
				UpdateAllPieceDisable();
				SetUserData();
				if(isBookmaker)
				{
					var bgm = SingletonMonoBehaviour<GameBGM>.Instance.GetComponent<GameBGM>();
					bgm.FadeOut(0.3f, null);
					SetStartGameBoard(()=>{
						BackgammonBGM.PlayGame( bgm);
						// 賭けフェイズ中であることを示す。
						gref.BettingStateLabel.GetComponent<UILabel>().text = isEndGame ? "Exceeded deadline" : "Preparing";
						// Resumes mid-turn: dice already rolled are shown; otherwise rolling
						// starts for the side to move. The first turn needs nothing here.
						if( backgammon.gameState == Backgammon.GameState.BlackMoving || backgammon.gameState == Backgammon.GameState.WhiteMoving)
						{
							if(backgammon.Dice != null)
							{
								DiceRoll();
							}
							else
							{
								RollStart( backgammon.IsBlackTurn(), backgammon.IsBlackTurn() );
							}
						}
						else if( backgammon.gameState == Backgammon.GameState.FirstTurn )
						{

						}
						
						base.DidChangeUseTime(backgammon, backgammon.IsBlackTurn());
						PlayerMoneyLabel.SetActive(false);
						UpdateAllPieceDisable();
						SetBookmakerBoard();
					});
				}
				else
				{
					gref.BettingStateLabel.GetComponent<UILabel>().text = "Replay";
					SetStartBoard();
					SetBookmakerBoard();
					gref.GameWinProbabilitysObject.SetActive(true);
					gref.GameWinProbabilitysObject.transform.parent.gameObject.SetActive(true);
					foreach(var go in gref.NonactiveObjectsWhenReplay)
					{
						go.SetActive(false);
					}

				}
			});
			
			
			ResignButtonGameObject.GetComponent<UIButton>().isEnabled = true;
			ProlongPreActionTime(5.0f);
			
			
		}
		else
		{
			// Later records: the flag is read before the loop, so the index moves to the new end
			// afterwards only if the viewer was at the end when the batch arrived.
			bool isLatestIndexKeepingTemp = isLatestIndexKeeping;
			backgammon.Delegate = isLatestIndexKeepingTemp ? this : null;
			for(int i = 0; i < recordValue.Recvs.Count; i++)
			{
				if( recordValue.Recvs[i] != null)
				{
					// Each entry gets this scene as delegate only while the viewer follows the
					// latest action. Otherwise the model updates silently and the board stays on
					// the viewer's index.
					backgammon.Delegate = isLatestIndexKeeping ? this : null;
					if(isLatestIndexKeeping)
					{
						RemoveDiceInCenter();
						dice0.Show();
						dice1.Show();
						index = backgammon.record.LastIndex;
					}

					// A result entry is not passed to the model here; it schedules the end views
					// instead.
					if(TCPIPRGameResult.IsYourJson(recordValue.Recvs[i].json))
					{
						isEndViewWaiting = true;
						var result = new TCPIPRGameResult(recordValue.Recvs[i].json, WhiteUser.UserID, BlackUser.UserID);
						tcpipr_game_result = result;
						// For a NORMAL result the temporary view waits EndViewShowTime() + 0.8 s,
						// and the end modal comes 1.5 s after that. Other reasons skip the 0.8 s.
						DelayAction(()=>{

							if(result.Reason == Backgammon.ResultReason.NORMAL)
							{
								// A WIN result counts for a bet on white and a LOSE result for a
								// bet on black. Every other case, including no bet, shows the lose
								// view.
								if(   result.Result == Backgammon.GameResult.WIN && WhiteUser.UserID == BetUserID
								   || result.Result == Backgammon.GameResult.LOSE && BlackUser.UserID == BetUserID)
								{
									ShowEndTmpView(Backgammon.GameResult.WIN, Backgammon.ResultReason.PASS);
								}
								else
								{
									ShowEndTmpView(Backgammon.GameResult.LOSE, Backgammon.ResultReason.PASS);
								}
							}
							else
							{
								ShowEndTmpView(null, null);
							}
							DelayAction(()=>{
								
								ShowGameEnd((EndModalView end) => {
									end.LeftUserID = WhiteUser.UserID;
									end.RightUserID = BlackUser.UserID;
									var playerEndMoney = SingletonMonoBehaviour<CurrentUser>.Instance.gameMoneyManager.CurrentMoney;
									end.SetBookmakerWin(result.WinnerID == BlackUser.UserID);
									// Example: with current money 1000, getMoney 300 and lostMoney
									// 200, the end money is 1300 if the bet user is the winner and
									// 800 otherwise. With no bet the money is unchanged and no
									// participation is shown.
									if(BetUserID.Length > 0)
									{
										if(BetUserID == result.WinnerID)
										{
											playerEndMoney += getMoney;
										}
										else
										{
											playerEndMoney -= lostMoney;
										}
									}
									else
									{
										end.SetBookmakerNoParticipation();
									}
									end.isBookmaker = true;
									end.result = result.Result;
									end.reason = result.Reason;
									end.kind = result.Kind;
									end.totalPoint = result.FinalRate;
									end.playerStartMoney = SingletonMonoBehaviour<CurrentUser>.Instance.gameMoneyManager.CurrentMoney;
									end.playerEndMoney = playerEndMoney;
									end.SetDataComplete();
								});
							}, 1.5f);
							
						}, EndViewShowTime() + (result.Reason == Backgammon.ResultReason.NORMAL ? 0.8f : 0.0f));
					}
					else
					{
						_DidReceiveLine( recordValue.Recvs[i].json, false, true);
					}

					indexOfReadCommands++;
				}
			}
			if(isLatestIndexKeepingTemp)
			{
				index = backgammon.record.LastIndex;
			}

		}
	}
	
	/// <summary>
	/// True once a bookmaker message has offered a positive win amount.
	/// </summary>
	protected bool BookmakerDo()
	{
		return getMoney > 0;
	}




	/// <summary>
	/// Dispatches each received JSON line by type. The nonce reply starts registration, record
	/// messages drive the board, and the bookmaker message opens the betting window; unrecognised
	/// lines are ignored.
	/// </summary>
	public override void DidReceiveLine(string text)
	{
		var json = new JSONObject(text);
		if(TCPIPRNonce.IsYourJson(json))
		{
			var value = new TCPIPRNonce(json);
			SendRegister(value.nonce, false);
		}
		else if( TCPIPRGameInfo.IsYourJson(json) )
		{
			var value = new TCPIPRGameInfo(json);
			isEndGame = !value.Running;
		}
		else if( TCPIPRHouseInfo.IsYourJson(json) )
		{
			var value = new TCPIPRHouseInfo(json);
			UpdatePlayerMoneyData(value);
			SetSkinByHouseInfo(value);
		}
		else if( TCPIPRWatchersCount.IsYourJson(json) )
		{
			var value = new TCPIPRWatchersCount(json, WhiteUser.UserID, BlackUser.UserID);
			gref.WatchersNumberLabel.GetComponent<UILabel>().gameObject.SetActive(true);
			gref.WatchersNumberLabel.GetComponent<UILabel>().text = "" + value.Count;
			// A zero bet count leaves the previous label text in place.
			if( value.NumberOfBlackBet  != 0)
			{
			gref.BlackBetNumberLabel.GetComponent<UILabel>().text = "" + value.NumberOfBlackBet;
			}
			if( value.NumberOfWhiteBet != 0)
			{
			gref.WhiteBetNumberLabel.GetComponent<UILabel>().text = "" + value.NumberOfWhiteBet;
			}
		}
		else if( TCPIPRecord.IsYourJson(json) )
		{
			DidReceiveRecord(json);
		}
		else if( TCPIPRWatchSupport.IsYourJson(json) )
		{
			CasinoDecideCommon();
		}
		else if( TCPIPRBookmaker.IsYourJson(json) )
		{
			// 賭けフェイズが始まったことを示す。
			gref.BettingStateLabel.GetComponent<UILabel>().text = "Who will you bet to win?";
			var value = new TCPIPRBookmaker(json);
			foreach(var go in gref.ActiveObjectsOnlyWatchingDuringAfterBookmakking)
			{
				go.SetActive(true);
			}
			
			// The window reports back through the CasinoWindow callbacks below. The amounts are
			// stored first so the game end can settle the bet.
			var cwgo = Instantiate(CasinoWindowPrefab) as GameObject;
			var casino = cwgo.GetComponent<CasinoWindow>();

			lostMoney = value.LostMoney;
			getMoney = value.GetMoney;
			gref.BettingWinMoneyLabel.GetComponent<UILabel>().text = "+$" + getMoney;
			gref.BettingLoseMoneyLabel.GetComponent<UILabel>().text = "-$" + lostMoney;

			casino.Init(modalUIPanelGameObject, this, WhiteUser, BlackUser, getMoney, lostMoney, value.JudgeTime);
			casino.Show();
			
		}
		else if( TCPIPRError.IsYourJson(json) )
		{
			// A server error stops the connection process.
			tcpip.StopProcess();
		}
		else if( TCPIPRAlert.IsYourJson(json) )
		{
			var value = new TCPIPRAlert(json);
			value.ShowAlert();
		}
		else
		{

		}
	}

	/// <summary>
	/// This override and EnableMovablePieceOnly both disable every piece, so no turn makes pieces
	/// movable in this scene.
	/// </summary>
	protected override void UpdateAllTurnedPieceEnable()
	{
		UpdateAllPieceDisable();
	}


	protected override void EnableMovablePieceOnly()
	{
		UpdateAllPieceDisable();
	}
	
	
	
	/// <summary>
	/// After the base disabling, the event board stays enabled so taps still reach DidTap.
	/// </summary>
	protected override void UpdateAllPieceDisable()
	{
		base.UpdateAllPieceDisable();
		EventBoard.SetEnabled(true);
	}
	
	
	/// <summary>
	/// Only the dice status is refreshed here; no change-turn button state is set.
	/// </summary>
	protected override void UpdateChangeTurnButtonStatus()
	{
		UpdateCurrentDiceStatus();//あまりごちゃごちゃにしないように
	}
	
	protected override void UpdateUndoButtonStatus()
	{

	}
	
	protected override void ShowDecideDouble()
	{

	}
	
	protected override void ShowDecideDoubleTakeOrPass()
	{

	}
	
	/// <summary>
	/// Marks the game ended first, so board taps step through the record once the end view is up.
	/// </summary>
	protected override void ShowGameEnd(System.Action<EndModalView> setDataAction = null)
	{
		isEndGame = true;
		base.ShowGameEnd(setDataAction);
	}
	
	protected override bool CanTerasenMinusCountDownInStartModalView()
	{
		return false;
	}

	public override void Menu()
	{
		SingletonMonoBehaviour<SceneManager>.Instance.LoadOldScene();
	}


	void RemoveDiceInCenter()
	{
		foreach (var go in diceInCenter)
		{
			Destroy(go);
		}
		
		diceInCenter = new List<GameObject>();
	}


	/// <summary>
	/// Clones dice0 twice, for the left and right die; erase draws a die as fully used. blacks
	/// picks each die's colour and board side, e.g. {true, false} for the opening roll with one die
	/// per player.
	/// </summary>
	void ShowDiceInCenter(int[] dices, bool[] blacks, bool erase)
	{
		diceInCenter = new List<GameObject>();
		for (int i = 0; i < 2; i++)
		{
			var dice = Instantiate(dice0) as DiceEffect;
			{
				dice.Number = dices[i];
				dice.Stop( dices[i] );
				dice.IsBlack = blacks[i];
				dice.SetBlackTexture(dice.IsBlack);
				dice.transform.parent = mainUIPanel.transform;
				dice.Show();
			}

			dice.left = i == 0;
			if(erase)
				dice.EraseFull();
			else
				dice.EraseNone();

			var scale = dice0.gameObject.transform.lossyScale.y;
			dice.transform.localScale = boardCoordinate.LossyScaleToLocalScale(new Vector3(scale, scale, scale));

			dice.transform.position = boardCoordinate.WorldPositionOfDice(dice.left, blacks[i]);
			dice.GoPositionNoAnime(blacks[i]);
			{
				diceInCenter.Add(dice.gameObject);
			}
		}
	}


	/// <summary>
	/// Shows the watch-only objects, the current money and placeholder win and lose amounts until a
	/// bookmaker message fills them.
	/// </summary>
	void SetBookmakerBoard()
	{
		foreach(var go in gref.ActiveObjectsOnlyWatchingFromStart)
		{
			go.SetActive(true);
		}
		gref.CurrentMoneyLabelOnBetting.GetComponent<UILabel>().text = "$" + SingletonMonoBehaviour<CurrentUser>.Instance.gameMoneyManager.CurrentMoney;
		gref.BettingWinMoneyLabel.GetComponent<UILabel>().text = "$??";
		gref.BettingLoseMoneyLabel.GetComponent<UILabel>().text = "$??";
	}





	void SetStartBoard()
	{
		index = 0;
		SetBoard();
	}


	/// <summary>
	/// Redraws the whole board at index: the pieces and cube are forced to the action's stored
	/// position, then SetSubBoard updates the overlays.
	/// </summary>
	void SetBoard()
	{
		Backgammon.Record.Action action = backgammon.record.GetAction(index);
		
		int rate = action.Rate;
		if (action is Backgammon.Record.Dice)
		{
		}
		else if (action is Backgammon.Record.Move)
		{
		}
		else if (action is Backgammon.Record.Double)
		{
			// For a Double action the cube shown is twice the stored rate, e.g. rate 2 becomes 4,
			// matching the cube NextBoardWithAnimation throws.
			rate *= 2;
		}
		else if (action is Backgammon.Record.Take)
		{
		}
		
		
		SetSubBoard(index);
		ForceUpdateAllBoardData(action.Blacks, action.Whites, action.rightToDouble, rate);
		UpdateAllPieceDisable();
	}


	/// <summary>
	/// Draws everything except the pieces for a record index: the centre dice or sprite, pip
	/// counts, slider position, next-action text and best-action hint. Any index other than the
	/// last one hides the live dice.
	/// </summary>
	void SetSubBoard(int index)
	{
		gref.WhitePipLabel.SetActive(true);
		gref.BlackPipLabel.SetActive(true);
		RemoveDiceInCenter();
		gref.WhiteTimeLabel.gameObject.SetActive(true);
		gref.BlackTimeLabel.gameObject.SetActive(true);
		gref.WhiteTimeLabel.GetComponent<UILabel>().text = "-:--";
		gref.BlackTimeLabel.GetComponent<UILabel>().text = "-:--";

		gref.YourMoveLabel.SetActive(true);
		gref.YourMoveCaptionLabel.SetActive(true);

		isLatestIndexKeeping = index == backgammon.record.LastIndex;
		if(!isLatestIndexKeeping)
		{
			dice0.Hide();
			dice1.Hide();
		}
		Backgammon.Record.Action action = backgammon.record.GetAction(index);

		if (action is Backgammon.Record.Dice)
		{
			Backgammon.Record.Dice dice = action as Backgammon.Record.Dice;
			bool[] isBlack = dice.IsFirst ? new bool[]{true, false} : new bool[]{dice.IsBlackAction, dice.IsBlackAction};
			ShowDiceInCenter(dice.Dices, isBlack , dice.NoMove);
		}
		else if (action is Backgammon.Record.Move)
		{
			// A Move is shown with the dice of the entry before it, which is read as its Dice
			// record; those dice are drawn fully used.
			Backgammon.Record.Dice dice = backgammon.record.GetAction(index - 1) as Backgammon.Record.Dice;
			bool[] isBlack = dice.IsFirst ? new bool[]{true, false} : new bool[]{dice.IsBlackAction, dice.IsBlackAction};
			ShowDiceInCenter(dice.Dices, isBlack , true);
		}
		else if (action is Backgammon.Record.Double)
		{
			// Double and take sprites appear on the side opposite the acting player.
			diceInCenter.Add( GetFadeSprite( "double" , !action.IsBlackAction, 1.0f) );
		}
		else if (action is Backgammon.Record.Take)
		{
			diceInCenter.Add( GetFadeSprite( "take" , !action.IsBlackAction, 1.0f) );
		}
		else if (action is Backgammon.Record.GameResult)
		{
			Backgammon.Record.GameResult gameResult = action as Backgammon.Record.GameResult;
			
			// Here a WIN result is read as black winning. Pass and timeout sprites go to the
			// loser's side, and the others go to the winner's side.
			bool blackIsWinner = gameResult.Result == Backgammon.GameResult.WIN;
			switch (gameResult.Reason)
			{
			case Backgammon.ResultReason.PASS:
				diceInCenter.Add( GetFadeSprite( "cause_pass_k" , !blackIsWinner, 1.0f) );
				break;
			case Backgammon.ResultReason.DISCONNECT:
				diceInCenter.Add( GetFadeSprite( "win" , blackIsWinner, 1.0f) );
				break;
			case Backgammon.ResultReason.TIMEOUT:
				diceInCenter.Add( GetFadeSprite( "cause_timeout_k" , !blackIsWinner, 1.0f) );
				break;
			case Backgammon.ResultReason.RESIGN:
				diceInCenter.Add( GetFadeSprite( "win" , blackIsWinner, 1.0f) );
				break;
			case Backgammon.ResultReason.NORMAL:
				diceInCenter.Add( GetFadeSprite( "win" , blackIsWinner, 1.0f) );
				break;
			}
		}
		
		// The pip count weights each point's checker count by its index, e.g. 2 checkers at index
		// 6 and 3 at index 8 give 12 + 24 = 36.
		int blackValue = 0, whiteValue = 0;
		for (int i = 0; i < action.Blacks.Length; i++)
		{
			blackValue += action.Blacks[i] * i;
			whiteValue += action.Whites[i] * i;
		}
		
		gref.WhitePipLabel.GetComponent<UILabel>().text = "" + whiteValue;
		gref.BlackPipLabel.GetComponent<UILabel>().text = "" + blackValue;

		isSettingSlider = true;
		SetSlider(index);
		isSettingSlider = false;
		
		int nextIndex = index + 1;
		string nextAction = null;
		if( backgammon.record.IsValidIndex(nextIndex) )
			nextAction = backgammon.record.GetAction( nextIndex ).ReadableAction();
		else
			nextAction = string.Empty;
		
		// Move text, which starts with bar or a digit, is reordered for display by format_move.
		if( nextAction.StartsWith("bar") || (nextAction.Length > 0 && Char.IsDigit( nextAction[0])) )
		{
			nextAction = format_move(nextAction);
		}

		
		gref.YourMoveLabel.GetComponent<UILabel>().text = nextAction;
		
		
		
		// Best-action data is looked up by the following action ID, the caption for what should
		// come next.
		int bestActionID = action.ActionID + 1;// caption action
		if( backgammon.HasBestAction( bestActionID ) )
		{
			if (action is Backgammon.Record.GameResult)
			{
				var gameResult = action as Backgammon.Record.GameResult;
				gref.GameWinProbabilitysObject.GetComponent<GameWinProbabilitys>().SetWhiteWinProbability(gameResult.Result == Backgammon.GameResult.WIN ? 1 : 0);
			}
			else
				gref.GameWinProbabilitysObject.GetComponent<GameWinProbabilitys>().SetWhiteWinProbability( backgammon.Probability( bestActionID ));
			
			string bestAction = backgammon.BestAction( bestActionID );
			
			string show_best_action = bestAction;
			// When the best action is a move, the hint shows the step after it, reduced to roll
			// unless that step is roll or double. At the record's end the hint is blank.
			if(bestAction == "move")
			{
				if(backgammon.HasBestAction(bestActionID + 1))
				{
					show_best_action = backgammon.BestAction(bestActionID + 1);
					if(show_best_action != "roll" && show_best_action != "double")
						show_best_action = "roll";
				}
			}
			else if(backgammon.record.IsValidIndex(nextIndex) && nextAction == "roll" && bestAction != "roll" && bestAction != "double")
			{
				show_best_action = "roll";
			}
			if( ! backgammon.record.IsValidIndex(nextIndex) )
				show_best_action = string.Empty;
			
			gref.BestMoveLabel.GetComponent<UILabel>().text = show_best_action;
		}
		else
		{
			gref.BestMoveLabel.GetComponent<UILabel>().text = "";
		}


	}



	/// <summary>
	/// Orders moves for Array.Sort by start point descending, then end point descending, counting
	/// bar as 25 and off as 0. On equal points, a move without a trailing hit star sorts before one
	/// with it. Each part must be from/to with numeric points, bar or off, or the indexing or
	/// int.Parse throws. Example: 13/7 sorts before 8/5 because 8 - 13 = -5.
	/// </summary>
	private static int CompareMoveStrings(string x, string y)
	{
		Func<string, int> pointOf = (p) => p == "bar" ? 25 : (p == "off" ? 0 : int.Parse(p));
		string[] first = x.Split('/');
		string[] second = y.Split('/');
		
		int diff = pointOf(second[0]) - pointOf(first[0]);
		if(diff != 0)
			return diff;
		diff = pointOf(second[1].TrimEnd('*')) - pointOf(first[1].TrimEnd('*'));
		
		if(diff != 0)
			return diff;
		
		if(second[1].EndsWith("*") && first[1].EndsWith("*"))
			return 0;
		else if(second[1].EndsWith("*"))
			return -1;
		else if(first[1].EndsWith("*"))
			return 1;
		return 0;
	}

	// The move text sorted as CompareMoveStrings orders its parts.
	private static string format_move(string move)
	{
		string[] moves = move.Split(' ');
		Array.Sort(moves, CompareMoveStrings);
		return string.Join(" ", moves);
	}
	/// <summary>
	/// Moves the slider to index / LastIndex, e.g. 5 of 20 gives 0.25, and restarts the 2 s timer
	/// that hides it.
	/// </summary>
	void SetSlider(int index)
	{
		CancelInvoke ("SliderDismiss");
		Invoke ("SliderDismiss", 2.0f);
		SliderGameObject.SetActive (true);
		SliderGameObject.GetComponent<UISlider> ().sliderValue = 1.0f * index / backgammon.record.LastIndex;
	}

	void SliderDismiss()
	{
		SliderGameObject.SetActive (false);
	}

	/// <summary>
	/// Slider input maps back by truncation: value 0.26 with LastIndex 20 gives index 5, and then
	/// the full board is redrawn. The hide timer is paused during the change and restarted after
	/// it.
	/// </summary>
	void OnSliderChange(float value)
	{
		if (isSettingSlider)
			return;
		if (backgammon == null)
			return;
		CancelInvoke ("SliderDismiss");

		var lastIndex = backgammon.record.LastIndex;
		int newIndex = (int)(lastIndex * value);
		if(backgammon.record.IsValidIndex(newIndex) && !isSettingSlider)
		{
			index = newIndex;
			SetBoard();
		}
		Invoke ("SliderDismiss", 2.0f);
	}


	/// <summary>
	/// Steps forward one action and animates it. Each checker move of a Move starts 0.3 s after the
	/// previous one (0 s, 0.3 s, 0.6 s); a Double throws the doubled cube and a normal result
	/// throws the final rate. SetSubBoard then redraws the overlays without forcing piece
	/// positions. Returns false at the record's end.
	/// </summary>
	bool NextBoardWithAnimation()
	{
		if(backgammon.record.IsValidIndex(index + 1))
		{
			index = index + 1;
			var action = backgammon.record.GetAction(index);
			if (action is Backgammon.Record.Dice)
			{
			}
			else if (action is Backgammon.Record.Move)
			{
				var move = action as Backgammon.Record.Move;
				var moveInfos = move.moveInfos;
				{
					int i = 0;
					foreach(var moveInfo in moveInfos)
					{
						var mInfo = moveInfo;
						var j = i++;
						DelayAction(()=>{
							Move(mInfo, move.IsBlackAction, false);
						}, j * 0.3f);
					}
				}
			}
			else if (action is Backgammon.Record.Double)
			{
				ThrowDoublingDice(action.Rate * 2, action.rightToDouble);
			}
			else if (action is Backgammon.Record.Take)
			{
			}
			else if (action is Backgammon.Record.GameResult)
			{
				var gameResult = action as Backgammon.Record.GameResult;
				var reason = gameResult.Reason;
				switch (reason)
				{
				case Backgammon.ResultReason.NORMAL:
					ThrowDoublingDice(action.Rate, action.rightToDouble);
					break;
				}
			}
			else
			{
			}
			var obj = Instantiate(FlashForward) as GameObject;
			NGUIUtility.SetParentRemainLocalScaleAndPosition(obj, GameObject.Find("Panel5").gameObject);

			SetSubBoard(index);
			return true;
		}
		return false;
	}


	/// <summary>
	/// Stepping back has no reverse animation: the board is forced to the previous position and a
	/// backward flash is shown.
	/// </summary>
	bool PrevBoardWithAnimation()
	{
		if(backgammon.record.IsValidIndex(index - 1))
		{
			index = index - 1;
			SetBoard(); 
			var obj = Instantiate(FlashBackward) as GameObject;
			NGUIUtility.SetParentRemainLocalScaleAndPosition(obj, GameObject.Find("Panel5").gameObject);
			return true;
		}
		return false;
	}


	void StartBoardWithAnimation()
	{
		index = 0;
		SetBoard();
	}


	void EndBoardWithAnimation()
	{
		index = backgammon.record.LastIndex;
		SetBoard();
	}


	public void StartBoardAction()
	{
		StartBoardWithAnimation();
	}

	public void PrevBoardAction()
	{
		PrevBoardWithAnimation();
	}

	public void NextBoardAction()
	{
		NextBoardWithAnimation();
	}

	public void EndBoardAction()
	{
		EndBoardWithAnimation();
	}

	/// <summary>
	/// Loads a fresh game scene in watch mode, replacing this one.
	/// </summary>
	public void NextGameAction()
	{
		SingletonMonoBehaviour<SceneManager>.Instance.LoadNewSceneWithReplacing(VelteVia.BackgammonSceneID.GameSceneID(SingletonMonoBehaviour<SceneManager>.Instance), new object[]{GameSceneSwitcher.SceneTypeKey, GameSceneSwitcher.SceneType.WATCH});
	}

	/// <summary>
	/// The Android back key acts like cancel and returns to the previous scene.
	/// </summary>
	private void Update()
	{
		if( Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
		{
			RegisterCancel();
		}
	}



	private void CasinoDecideCommon()
	{
		foreach(var go in gref.ActiveObjectsOnlyWatchingAfterBookmaking)
		{
			go.SetActive(true);
		}
	}

	/// <summary>
	/// The chosen side's sprite pulses at full alpha, and the other drops to 0.3 alpha and stops
	/// tweening. Passing false for both marks no bet.
	/// </summary>
	private void SetBettingSprite(bool black, bool white)
	{
		gref.WhiteBettingSprite.GetComponent<TweenAlpha>().enabled = white;
		gref.BlackBettingSprite.GetComponent<TweenAlpha>().enabled = black;
		
		var enabelAlpha = 1.0f;
		var disableAlpha = 0.3f;
		gref.WhiteBettingSprite.GetComponent<UISprite>().alpha = white ? enabelAlpha : disableAlpha;
		gref.BlackBettingSprite.GetComponent<UISprite>().alpha = black ? enabelAlpha : disableAlpha;
	}
	
	
	/// <summary>
	/// Player1 is the white user. The bet is sent to the server and kept in BetUserID, which
	/// settles the money at game end.
	/// </summary>
	public void CasinoWindow_Player1ActionCallback(CasinoWindow casinoWindow)
	{
		TCPIPSWinnerID json = new TCPIPSWinnerID(WhiteUser.UserID);
		BetUserID = WhiteUser.UserID;
		gref.BettingStateLabel.GetComponent<UILabel>().text = "Betting on the white";// 白に賭けている。
		
		tcpip.Send( json, true );
		
		casinoWindow.Dismiss();
		SetBettingSprite(false, true);
		CasinoDecideCommon();
		BackgammonBGM.PlayDouble(GameBGM.GetComponent(), 0);
	}
	
	/// <summary>
	/// Player2 is the black user; the steps match the white callback.
	/// </summary>
	public void CasinoWindow_Player2ActionCallback(CasinoWindow casinoWindow)
	{
		TCPIPSWinnerID json = new TCPIPSWinnerID(BlackUser.UserID);
		BetUserID = BlackUser.UserID;
		gref.BettingStateLabel.GetComponent<UILabel>().text = "Betting on the black";// 黒に賭けている。
		
		tcpip.Send( json, true );
		
		casinoWindow.Dismiss();
		
		SetBettingSprite(true, false);
		CasinoDecideCommon();
		
		BackgammonBGM.PlayDouble(GameBGM.GetComponent(), 0);
		
	}
	
	/// <summary>
	/// The countdown ran out without a choice. BetUserID stays empty, so the game end shows no
	/// participation.
	/// </summary>
	public void CasinoWindow_CountDownEnd(CasinoWindow casinoWindow)
	{
		gref.BettingStateLabel.GetComponent<UILabel>().text = "Non-participation";
		
		
		casinoWindow.Dismiss();
		
		CasinoDecideCommon();
		SetBettingSprite(false, false);
	}

	protected override void RegisterCancel()
	{
		GameBGM.SoundEffect().PlayCancel();
		SingletonMonoBehaviour<SceneManager>.Instance.LoadOldScene();
	}
}
