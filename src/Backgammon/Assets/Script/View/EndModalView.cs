/*
 * Drives the end-of-game modal. Show stores three button actions and starts alpha tweens on the
 * paper and background. PaperAlphaCallback starts the paper's scale tween, and PaperScaleCallback
 * picks the bookmaker, bot or normal layout. In the normal layout, the scores and network details
 * depend on data that arrives separately, so _EndShowTween and SetDataComplete meet under a lock
 * on isShowed and dataComplete: whichever runs second calls UpdateDelayResult, and a loading
 * indicator shows until then. Start hides every child of the main panel at zero alpha, so groups
 * appear only when the layout methods turn them on.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using VelteVia;

public class EndModalView : MonoBehaviour
{
	public GameSoundEffect gameSoundEffect;
	
	[SerializeField] GameObject paperSprite;
	
	[SerializeField] GameObject bgSprite;
	
	[SerializeField] UIPanel MainPanel;
	
	[SerializeField] GameObject Players;

	[SerializeField] GameObject WinTitleSprite;
	[SerializeField] GameObject WinTitleLetterSprite;
	[SerializeField] GameObject PlayerAvatorTexture;
	[SerializeField] GameObject OpponentAvatorTexture;
	[SerializeField] GameObject PlayerAvatorWinLoseSprite;
	[SerializeField] GameObject OpponentAvatorWinLoseSprite;
	[SerializeField] GameObject PlayerNameLabel;
	[SerializeField] GameObject OpponentNameLabel;

	[SerializeField] GameObject NetworkDetails;

	[SerializeField] GameObject ErrorRateObjects;
	[SerializeField] GameObject PlayerErrorRateTitleLabel;
	[SerializeField] GameObject PlayerErrorRateLabel;
	[SerializeField] GameObject OpponentErrorRateLabel;
	[SerializeField] GameObject PlayerLevelRateLabel;
	[SerializeField] GameObject OpponentLevelRateLabel;
	[SerializeField] GameObject CompleteObjects;
	[SerializeField] GameObject PlayerCompleteLabel;

	[SerializeField] GameObject RatingObjects;
	[SerializeField] GameObject PlayerRatingChangeLabel;
	[SerializeField] GameObject PlayerRatingLabel;
	[SerializeField] GameObject OpponentRatingChangeLabel;
	[SerializeField] GameObject OpponentRatingLabel;

	[SerializeField] GameObject ChipsObjects;
	[SerializeField] GameObject PlayerChipsChangeLabel;
	[SerializeField] GameObject PlayerChipsLabel;
	[SerializeField] GameObject OpponentChipsChangeLabel;
	[SerializeField] GameObject OpponentChipsLabel;

	[SerializeField] GameObject ScoreObjects;
	[SerializeField] GameObject WinPointLabel;
	[SerializeField] GameObject WinNameLabel;
	[SerializeField] GameObject CubePointLabel;
	[SerializeField] GameObject TotalPointLabel;
	[SerializeField] GameObject WinRibbonSprite;
	
	[SerializeField] GameObject Commons;
	[SerializeField] GameObject SNSObjects;
	[SerializeField] GameObject SNSPopup;
	[SerializeField] GameObject ReplayButton;
	[SerializeField] GameObject ContinueButton;
	[SerializeField] GameObject DisconnectSprite;
	[SerializeField] GameObject LoadingObjects;

	[SerializeField] GameObject Bookmakers;
	[SerializeField] GameObject BookmakerAvatorTexture;
	[SerializeField] GameObject BookmakerAvatorWinLoseSprite;
	[SerializeField] GameObject BookmakerNameLabel;
	[SerializeField] GameObject BookmakerChipObjects;
	[SerializeField] GameObject BookmakerChipsChangeLabel;
	[SerializeField] GameObject BookmakerChipsLabel;
	
	/// <summary>
	/// Picks the layout in PaperScaleCallback; isBookmaker is checked before isBot, and when
	/// neither is set the normal layout is used.
	/// </summary>
	public bool isBookmaker;
	public bool isBot;
	public Backgammon.GameResult result;
	public Backgammon.ResultReason reason = Backgammon.ResultReason.NORMAL;
	public Backgammon.ResultKind kind = Backgammon.ResultKind.SINGLE;
	public Texture playerTexture;
	public Texture opponentTexture;
	public string playerName;
	public string opponentName;

	public string LeftUserID;
	public string RightUserID;

	/// <summary>
	/// A value of -1 means unknown: the int label helper hides any negative value, so money left at
	/// -1 is never shown.
	/// </summary>
	public int totalPoint = -1;
	public int playerStartMoney = -1;
	public int playerEndMoney = -1;
	public int opponentStartMoney = -1;
	public int opponentEndMoney = -1;

	/// <summary>
	/// Start ratings default to 1500 and end ratings to 15 and -15, and values are shown as given;
	/// with the player defaults, SetLabelTexts would show 15 with a change of -1485.
	/// </summary>
	public int playerStartRating = 1500;
	public int playerEndRating = 15;
	public int opponentStartRating = 1500;
	public int opponentEndRating = -15;

	public double playerStartLevel = -1;
	public double playerEndLevel = -1;
	public double opponentStartLevel = -1;
	public double opponentEndLevel = -1;

	/// <summary>
	/// A negative rate hides that side's error-rate labels, and when both are negative the whole
	/// error-rate group is hidden.
	/// </summary>
	public double playerTotalErrorRate = -1;
	public string playerTotalErrorRateTitle = string.Empty;
	public double opponentTotalErrorRate = -1;

	/// <summary>
	/// Plays the OK sound and replaces the current scene with the my-page scene, passing LeftUserID
	/// as user_id; GoRightUser does the same with RightUserID.
	/// </summary>
	public void GoLeftUser()
	{
		GameBGM.SoundEffect().PlayOK();
		SingletonMonoBehaviour<SceneManager>.Instance.LoadNewSceneWithReplacing( VelteVia.BackgammonSceneID.MyPageSceneID(SingletonMonoBehaviour<SceneManager>.Instance), "user_id", LeftUserID );
	}

	public void GoRightUser()
	{
		GameBGM.SoundEffect().PlayOK();
		SingletonMonoBehaviour<SceneManager>.Instance.LoadNewSceneWithReplacing( VelteVia.BackgammonSceneID.MyPageSceneID(SingletonMonoBehaviour<SceneManager>.Instance), "user_id", RightUserID );
	}

	System.Action topAction;
	System.Action continueAction;
	System.Action replayAction;

	/// <summary>
	/// Set only by _EndShowTween once the normal layout is visible, and read together with
	/// dataComplete under lock(this).
	/// </summary>
	bool isShowed;
	
	/// <summary>
	/// Clears isShowed so that a SetDataComplete arriving before the new reveal defers to
	/// _EndShowTween, then enables both TweenAlpha components to start the fade-in.
	/// </summary>
	public void Show(System.Action topAction, System.Action continueAction, System.Action replayAction)
	{
		isShowed = false;

		this.topAction = topAction;
		this.continueAction = continueAction;
		this.replayAction = replayAction;
		paperSprite.GetComponent<TweenAlpha>().enabled = true;
		bgSprite.GetComponent<TweenAlpha>().enabled = true;
	}
	
	/// <summary>
	/// Makes the main panel visible and starts the paper's scale tween; the panel's children stay
	/// inactive until PaperScaleCallback turns groups on.
	/// </summary>
	void PaperAlphaCallback()
	{
		paperSprite.GetComponent<TweenScale>().enabled = true;
		MainPanel.alpha = 1.0f;
	}
	
	void PaperScaleCallback()
	{
		if(isBookmaker)
			_EndShowTweenInBookmaker();
		else if(isBot) _EndShowTweenInBot();
		else _EndShowTween();
	}
	
	/// <summary>
	/// The bot layout shows players, common items and the score at once, with no chips, rating or
	/// network details, and hides SNS, replay and continue; the player's avatar gets the win frame
	/// only when the result is WIN.
	/// </summary>
	void _EndShowTweenInBot()
	{
		foreach(var go in new []{ Players, Commons, ScoreObjects })
		{
			go.SetActive( true );
		}
		SNSObjects.SetActive( false );

		SetTitleState( result == Backgammon.GameResult.WIN );
		SetBlackWin( ! ( result == Backgammon.GameResult.WIN ) );
		UpdateScoreObjects();
		ReplayButton.SetActive( false );
		ContinueButton.SetActive( false );
	}
	
	/// <summary>
	/// Called from Start, so names, textures and user ids must be assigned before this component
	/// starts.
	/// </summary>
	void UpdateBasicPlayerInfos()
	{
		PlayerNameLabel.GetComponent<UILabel>().text = playerName;
		OpponentNameLabel.GetComponent<UILabel>().text = opponentName;

		PlayerAvatorTexture.GetComponent<AvatarTexture>().LoadUserIcon( LeftUserID, playerTexture );
		OpponentAvatorTexture.GetComponent<AvatarTexture>().LoadUserIcon( RightUserID, opponentTexture );
	}

	/// <summary>
	/// The cube value is totalPoint divided by the kind's rate with integer division; for example,
	/// if GetRate returns 2 and totalPoint is 8, the labels show 2, 4 and "8 point".
	/// </summary>
	void UpdateScoreObjects()
	{
		SetSprite( WinRibbonSprite.GetComponent<UISprite>(), KindSpriteName( kind ) );
		WinPointLabel.GetComponent<UILabel>().text = string.Empty + Backgammon.GetRate( kind );
		CubePointLabel.GetComponent<UILabel>().text = string.Empty +  totalPoint / Backgammon.GetRate( kind );
		TotalPointLabel.GetComponent<UILabel>().text = string.Empty + totalPoint + " point";
		WinNameLabel.GetComponent<UILabel>().text = string.Empty + Backgammon.GetString( reason, kind ) ;
	
	}
	
	/// <summary>
	/// Exhibition games get the play-again sprite; UpdateDelayResult passes true whenever the
	/// player's money did not change.
	/// </summary>
	public void UpdateNextPlayButton(bool exhibition)
	{
		if(exhibition)
		{
			ContinueButton.transform.FindChild("Button-Next_Sprite").GetComponent<UISprite>().spriteName = "btn_play_again";
		}
		else
		{
			ContinueButton.transform.FindChild("Button-Next_Sprite").GetComponent<UISprite>().spriteName = "btn_nextplay";
		}
	}


	/// <summary>
	/// Any kind other than the three listed yields null, which SetSprite then assigns as the sprite
	/// name.
	/// </summary>
	static string KindSpriteName(Backgammon.ResultKind kind)
	{
		string wrs = null;
		
		switch(kind)
		{
		case Backgammon.ResultKind.SINGLE: 		wrs = "re_single";	break;
		case Backgammon.ResultKind.GAMMON: 		wrs = "re_gammon";	break;
		case Backgammon.ResultKind.BACKGAMMON: 	wrs = "re_backgammon";	break;
		}
		return wrs;
	}
	
	/// <summary>
	/// Activates the sprite, applies the name and native size, then multiplies the current local
	/// scale by scale; the default of 1 leaves it unchanged.
	/// </summary>
	void SetSprite(UISprite sprite, string sprite_name, float scale = 1.0f)
	{
		sprite.gameObject.SetActive(true);
		sprite.spriteName = sprite_name;
		sprite.MakePixelPerfect();
		
		sprite.transform.localScale *= scale;
	}


	/// <summary>
	/// Hides the title and the bookmaker's own avatar, frame and name when the bookmaker took no
	/// part in the game.
	/// </summary>
	public void SetBookmakerNoParticipation()
	{
		WinTitleSprite.SetActive( false );
		WinTitleLetterSprite.SetActive( false );
		BookmakerAvatorWinLoseSprite.SetActive( false );
		BookmakerAvatorTexture.SetActive( false );
		BookmakerNameLabel.SetActive( false );
	}

	public void SetBookmakerWin(bool black)
	{
		SetBlackWin(black);
	}

	/// <summary>
	/// Passing true frames the opponent as the winner and the player as the loser; passing false
	/// does the reverse.
	/// </summary>
	void SetBlackWin(bool black)
	{
		PlayerAvatorWinLoseSprite.GetComponent<UISprite>().spriteName = (!black) ? "re_win" : "re_loser";
		OpponentAvatorWinLoseSprite.GetComponent<UISprite>().spriteName = black ? "re_win" : "re_loser";
	}
	
	void SetBookmakerFrame(bool win)
	{
		BookmakerAvatorWinLoseSprite.GetComponent<UISprite>().spriteName = (win) ? "re_win" : "re_loser";
	}
	
	/// <summary>
	/// The bookmaker layout judges the outcome by the player's money change; for example, 1000 to
	/// 1200 gives +200, a win title, win frame and win music. With no change, the chip group is
	/// hidden and no title or music is set. When isUnknown is set, the disconnect sprite shows and
	/// every result marker is hidden instead.
	/// </summary>
	void _EndShowTweenInBookmaker()
	{
		foreach(var go in new []{ Players, Bookmakers, Commons } )
		{
			go.SetActive( true );
		}
		
		SNSObjects.SetActive( false );

		if( isUnknown )
		{
			DisconnectSprite.SetActive( true );
			foreach( var go in new []{ BookmakerAvatorWinLoseSprite, BookmakerChipObjects, WinTitleLetterSprite, WinTitleSprite, OpponentAvatorWinLoseSprite, PlayerAvatorWinLoseSprite } )
			{
				go.SetActive( false );
			}
		}
		else
		{
			int playerMoneyChange = playerEndMoney - playerStartMoney;

			bool playerWin = playerMoneyChange > 0;
			bool playerLose = playerMoneyChange < 0;
			if(playerWin || playerLose)
			{
				PlayResultMusic(playerWin);
				BookmakerChipsLabel.GetComponent<UILabel>().text = string.Empty +playerEndMoney;
				SetChangeLabelTextIfEnable(BookmakerChipsChangeLabel, playerMoneyChange, true);
				
				SetTitleState( playerWin );
				SetBookmakerFrame(playerWin);
			}
			else
			{
				BookmakerChipObjects.SetActive( false );
			}

		}
	}

	/// <summary>
	/// The letter sprite appears only for a win, and MakePixelPerfect resizes the title to the
	/// chosen sprite.
	/// </summary>
	void SetTitleState( bool win )
	{
		var sprite = WinTitleSprite.GetComponent<UISprite>();
		WinTitleLetterSprite.SetActive( win );
		
		sprite.spriteName = ( win ? "re_win_title" : "re_lose_title" );
		sprite.MakePixelPerfect();
	}

	/// <summary>
	/// When true, both the bookmaker layout and UpdateDelayResult show only the disconnect sprite
	/// in place of results.
	/// </summary>
	public bool isUnknown;
	
	/// <summary>
	/// The normal layout shows players, the title and the result music at once. Then, under the
	/// lock, it either fills in results because SetDataComplete already ran, or shows loading until
	/// that call arrives.
	/// </summary>
	void _EndShowTween()
	{
		foreach(var go in new []{ Players, Commons } )
		{
			go.SetActive( true );
		}

		SetTitleState( result == Backgammon.GameResult.WIN );
		SetBlackWin(!(result == Backgammon.GameResult.WIN ));
		PlayResultMusic(result == Backgammon.GameResult.WIN);
		
		lock(this)
		{
			isShowed = true;
			if(dataComplete)
				UpdateDelayResult();
			else LoadingObjects.SetActive(true);
		}
	}

	/// <summary>
	/// Fills in score, chips, rating, level and error rates. Loading is hidden first so it never
	/// stays on, even when the unknown path returns early.
	/// </summary>
	void UpdateDelayResult(float time = 0.0f)
	{
		LoadingObjects.SetActive(false);
		
		if( isUnknown )
		{
			DisconnectSprite.SetActive( true );
			return;
		}

		ScoreObjects.SetActive(true);
		UpdateScoreObjects();
		NetworkDetails.SetActive(true);

		SetLabelTexts( PlayerChipsLabel, PlayerChipsChangeLabel, playerStartMoney, playerEndMoney, true );
		SetLabelTexts( OpponentChipsLabel, OpponentChipsChangeLabel, opponentStartMoney, opponentEndMoney, false );

		SetLabelTexts( PlayerRatingLabel, PlayerRatingChangeLabel, playerStartRating, playerEndRating, true );
		SetLabelTexts( OpponentRatingLabel, OpponentRatingChangeLabel, opponentStartRating, opponentEndRating, false );

		SetLabelTextIfEnable( PlayerLevelRateLabel, (int)playerEndLevel );
		// Shows the fractional part of the level as a percentage: level 12.5 gives 1250 mod 100,
		// which is 50%; the default of -1 gives 0 rather than a negative value, so it shows 0%.
		SetLabelTextIfEnable( PlayerCompleteLabel, (int)( (playerEndLevel * 100) % 100), "%" );
		SetLabelTextIfEnable( OpponentLevelRateLabel, (int)opponentEndLevel );

		if(playerTotalErrorRate < 0 && opponentTotalErrorRate < 0)
		{
			ErrorRateObjects.SetActive( false );
		}
		else
		{
			if(playerTotalErrorRate >= 0)
			{
				// The "0.0000" format always gives four decimals, so 0.1 shows as 0.1000.
				SetLabelTextIfEnable( PlayerErrorRateLabel, playerTotalErrorRate.ToString("0.0000") );
				SetLabelTextIfEnable( PlayerErrorRateTitleLabel, playerTotalErrorRateTitle );
			}
			else
			{
				PlayerErrorRateTitleLabel.SetActive(false);
				PlayerErrorRateLabel.SetActive(false);
			}
			if(opponentTotalErrorRate >= 0)
			{
				SetLabelTextIfEnable( OpponentErrorRateLabel, opponentTotalErrorRate.ToString("0.0000") );
			}
			else OpponentErrorRateLabel.SetActive(false);
		}

		// Equal start and end money, including both left at -1, counts as an exhibition and shows
		// play again.
		UpdateNextPlayButton( playerStartMoney - playerEndMoney == 0 );
	}

	/// <summary>
	/// Shows the end value and its signed change from the start value; a negative end value hides
	/// both labels.
	/// </summary>
	void SetLabelTexts( GameObject label, GameObject change_label, int startVal, int endVal, bool player )
	{
		if( SetLabelTextIfEnable( label, endVal ) )
		{
			SetChangeLabelTextIfEnable( change_label,  endVal - startVal, false );
		}
		else
		{
			change_label.SetActive( false );
		}
	}

	/// <summary>
	/// String overload: a null or empty value hides the label and returns false.
	/// </summary>
	bool SetLabelTextIfEnable( GameObject go, string val )
	{
		if( string.IsNullOrEmpty( val ) )
		{
			go.SetActive(false);
			return false;
		}
		else
		{
			go.GetComponent<UILabel>().text = val;
			return true;
		}
	}

	/// <summary>
	/// Always writes the text and returns true: the sign is added by hand to Mathf.Abs, so -25
	/// shows "-25", 25 shows "+25" and 0 shows "0".
	/// </summary>
	bool SetChangeLabelTextIfEnable( GameObject go,int val, bool player )
	{
		string sign = string.Empty;
		
		if( val > 0 )
			sign = "+";
		else if( val < 0 )
			sign = "-";
		
		go.GetComponent<UILabel>().text = sign + Mathf.Abs(val);
		
		return true;
	}

	/// <summary>
	/// Int overload: a negative value hides the label, and otherwise the suffix is appended, so 37
	/// with "%" gives "37%".
	/// </summary>
	bool SetLabelTextIfEnable( GameObject go, int val, string suffix = "" )
	{
		if(val < 0)
		{
			go.SetActive(false);
			return false;
		}
		else
		{
			go.GetComponent<UILabel>().text = string.Empty + val + suffix;
			return true;
		}
	}

	bool dataComplete = false;

	/// <summary>
	/// Called when the late result data is ready: if the normal layout is already visible it fills
	/// in results now, otherwise _EndShowTween will; the bookmaker and bot layouts never read
	/// dataComplete.
	/// </summary>
	public void SetDataComplete()
	{
		lock(this)
		{
			if(isShowed) UpdateDelayResult();
			dataComplete = true;
		}
	}

	void PlayResultMusic( bool win )
	{
		if( win )
			BackgammonBGM.PlayWin( SingletonMonoBehaviour<GameBGM>.Instance );
		else
			BackgammonBGM.PlayLose( SingletonMonoBehaviour<GameBGM>.Instance );
	}
	

	/// <summary>
	/// Top, Continue and Replay run the actions stored by Show, so Show must be called before any
	/// button is used.
	/// </summary>
	void Top()
	{
		GameBGM.SoundEffect().PlayCancel();
		topAction();
	}
	
	void Continue()
	{
		// Sends the next-game event before playing the sound and running the continue action.
		SingletonMonoBehaviour<Adverse>.Instance.SendEvent (Adverse.MyCustomEvent.GameNext);

		GameBGM.SoundEffect().PlayNow();

		continueAction();
	}
	
	void Replay()
	{
		GameBGM.SoundEffect().PlayOK();
		replayAction();
	}
	
	void ShowSNS()
	{
		SNSPopup.SetActive(true);
	}
	
	void DismissSNS()
	{
		SNSPopup.SetActive(false);
	}
	
	// Use this for initialization
	void Start ()
	{
		// Fills the bookmaker avatar and name from the current user, then hides every main panel
		// child at zero alpha so the tween callbacks can reveal groups later.
		SNSPopup.SetActive(true);
		BookmakerAvatorTexture.GetComponent<UITexture>().mainTexture = CurrentUser.Instance.AvatorTexture;
		BookmakerNameLabel.GetComponent<UILabel>().text = CurrentUser.Instance.Name;
		MainPanel.alpha = 0;
		for( int i = 0; i < MainPanel.transform.childCount; i++)
		{
			MainPanel.transform.GetChild(i).gameObject.SetActive(false);
		}
		// Player names and avatars are set here once, before any layout is shown.
		UpdateBasicPlayerInfos();
	}
	
	
	/// <summary>
	/// Runs the action after delay seconds of scaled game time through a coroutine; if this object
	/// is deactivated before then, the action does not run.
	/// </summary>
	protected void DelayAction(System.Action action, float delay)
	{
		StartCoroutine(_DelayAction(action, delay));
	}
	
	IEnumerator _DelayAction(System.Action action, float delay)
	{
		yield return new WaitForSeconds(delay);
		action();
	}
}
