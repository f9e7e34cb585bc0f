/*
 * Runs the client side of an online backgammon match on top of GameSceneController and serves as
 * the GameTCPIPDelegate for the BGGameTCPIP connection. Incoming JSON lines go through
 * _DidReceiveLine, which picks a handler by message type. Each handler applies its message at
 * once, schedules it on a timed chain paced by preActionTime, or buffers it in preRollMoveQueue
 * until the dice animation ends and DidRollAnimation replays it. Local game callbacks such as
 * DidMove, DidRoll, DidDouble, DidTake, DidPass and WillChangeTurn send the matching TCPIPS
 * messages back to the server. The local player is set as White and the opponent as Black. An auto
 * mode, driven by autoBestActionActive and isAutoBareoffEnabled, plays best actions through
 * GammonBestAction, while ACE purchases unlock suggestions, hints and board effects.
 */
using System;
using UnityEngine;
using ExtensionsDelayAction;
using VelteVia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class TCPGameSceneController : GameSceneController, GameTCPIPDelegate
{
    /// <summary>
    /// Timestamp, in realtimeSinceStartup seconds, up to which scheduled actions are already
    /// booked. Each delay is a wanted gap minus the time elapsed since this value, so actions
    /// queued back to back stay spaced even when messages arrive in a burst. Example: if
    /// preActionTime is 2 s ahead of now and a 0.6 s gap is wanted, the delay is 0.6 - (now - (now
    /// + 2)) = 2.6 s.
    /// </summary>
    private float preActionTime;
    /// <summary>
    /// Floor for every computed delay, so a gap that has already passed still yields a small
    /// positive wait instead of zero or a negative value.
    /// </summary>
    private float MinTime = 0.02f;
    /// <summary>
    /// The MinTimeSpan values are wanted gaps, in seconds, fed into the preActionTime arithmetic:
    /// before a best action, from a move to the turn change, before applying dice, from dice to the
    /// first move, and between later moves.
    /// </summary>
    private float MinTimeSpanBestAction = 0.6f;
    private float MinTimeSpanFromMoveToChangeTurn = 0.8f;
    private float MinTimeSpanDiceRoll = 0.03f;
    private float MinTimeSpanFromDiceRollToMove = 0.8f;
    private float MinTimeSpanFromDiceMoveToMove = 0.6f;
    /// <summary>
    /// Gap before an opponent's take is shown; the take itself follows 1.5 s after that.
    /// </summary>
    private float MinTimeSpanTake = 2f;
    /// <summary>
    /// Wait after the start board is set before startDiceRoll is invoked.
    /// </summary>
    private float TimeSpanStartDiceRoll = 0.3f;
    /// <summary>
    /// Wait before the player's own change-turn message is sent, unless it is held for a best
    /// action.
    /// </summary>
    private float ChangeTurnDelay = 0.3f;
    /// <summary>
    /// Pause between the auto-played moves and the automatic turn change in GammonBestAction.
    /// </summary>
    private float BestActionChangeDelay = 1f;
    /// <summary>
    /// True once the dice animation has finished with nothing buffered. It is reset by
    /// DidChangeTurn, and until it is set again, opponent moves and turn changes are buffered in
    /// preRollMoveQueue.
    /// </summary>
    private bool IsEndRollAnimation = false;
    /// <summary>
    /// -1 means the end-of-game view has not been shown; otherwise it holds the time it was shown.
    /// It guards ShowEndTmpView and delays the result modal by MinTimeSpanShowEndModalView from
    /// that moment.
    /// </summary>
    private float EndTmpViewShowTime = -1f;
    /// <summary>
    /// Example: the end view was shown 0.4 s ago, so the modal waits max(1.5 - 0.4, 0.01) = 1.1 s.
    /// </summary>
    private float MinTimeSpanShowEndModalView = 1.5f;

    /// <summary>
    /// Stored game result whose alert, if any, EndGameWithAlert shows before leaving the scene.
    /// </summary>
    protected TCPIPRGameResult tcpipr_game_result;
    public BGGameTCPIP tcpip;
    public UISprite AutoSprite;
    public StartModalView startModalView;
    /// <summary>
    /// Action id recorded when the player's turn ends with no legal move. DidSetBestAction compares
    /// incoming ids with it to release the held change-turn message.
    /// </summary>
    private int NoMoveActionId = 0;
    private bool autoBestActionActive = false;
    private bool isBeginner = false;
    protected string myID = string.Empty;
    /// <summary>
    /// Player0 and Player1 user ids from the game-start message; they are used to interpret the
    /// game result.
    /// </summary>
    protected string hisID = string.Empty;

    public String GameID = String.Empty;

    private Queue<string> recvLines = new Queue<string>();
    /// <summary>
    /// Events that arrive before the dice animation ends. Entries are encoded as "c" plus a time
    /// limit for a turn change, "d" plus two dice digits plus a turn id for dice, "e" for the
    /// deferred game end, or a raw move string.
    /// </summary>
    private Queue<string> preRollMoveQueue = new Queue<string>();

    /// <summary>
    /// Change-turn message built at the end of the player's turn; it is sent after ChangeTurnDelay
    /// or once the best action for a no-move turn arrives.
    /// </summary>
    private TCPIPSend changeTurnSend;
    /// <summary>
    /// Game-result presentation deferred behind buffered events; it runs when the "e" token is
    /// dequeued in DidRollAnimation.
    /// </summary>
    private Action endAction;
    /// <summary>
    /// Selects the longer dice-to-move gap for the first move after a roll; it is cleared after
    /// each replayed move and restored in DidChangeTurn.
    /// </summary>
    private bool firstMove = true;
    /// <summary>
    /// Makes sure TCPIPSAuto is sent at most once, the first time a turn starts with no contact.
    /// </summary>
    protected bool IsSendAuto = false;

    /// <summary>
    /// Set by ShowDecideDouble when there is no contact and auto bear-off is on, so that OnActivate
    /// rolls before playing. Every OnActivate path clears it.
    /// </summary>
    private bool endActionNeedRoll = false;

    /// <summary>
    /// Once a result has arrived, DidDisconnect ignores the connection closing.
    /// </summary>
    private bool IsResultReceived = false;

    /// <summary>
    /// Holds the change-turn send for a no-move turn until DidSetBestAction reports the matching
    /// action id.
    /// </summary>
    private Queue<Action> NoMoveBestActionQueue = new Queue<Action>();

    /// <summary>
    /// isAlreadyBareOffAsked records that the no-contact choice has been made; isAutoBareoffEnabled
    /// turns on automatic play for the bear-off phase.
    /// </summary>
    private bool isAlreadyBareOffAsked = false;
    private bool isAutoBareoffEnabled = false;

    private AceBlackEffect aceBlackEffect;
    /// <summary>
    /// Bet shown on the board: set from house info and doubled on each take.
    /// </summary>
    private int currentBet;
    /// <summary>
    /// True while the good, excellent or blunder sprite is visible.
    /// </summary>
    private bool isShowBestSprite = false;

    /// <summary>
    /// Instantiates the AceModeBoard prefab from Resources and parents it under the object found by
    /// name; the effect stays until DismissAceBlackEffect ends it.
    /// </summary>
    private void ShowAceBlackEffect()
    {
        aceBlackEffect = (Instantiate(Resources.Load("AceModeBoard")) as GameObject).GetComponent<AceBlackEffect>();
        aceBlackEffect.gameObject.transform.parent =  GameObject.Find("Panel0(OnBoard)").gameObject.transform;
    }

    /// <summary>
    /// Ends the effect if one exists and drops the reference, so repeated calls do nothing.
    /// </summary>
    private void DismissAceBlackEffect()
    {
        if (aceBlackEffect != null) aceBlackEffect.End();
        aceBlackEffect = null;
    }

    /// <summary>
    /// Shows the AceEffects prefab centred on the anchor at unit scale and destroys it 3 s later.
    /// </summary>
    private void ShowTmpAceBrainEffect()
    {
    GameObject go = (Instantiate(Resources.Load("AceEffects"))as GameObject);
    go.transform.parent = gref.Anchor.transform;
    go.transform.localScale=new Vector3(1, 1, 1);
    go.transform.localPosition = new Vector3(0, 0, 0);

    this.DelayAction(()=>{
    Destroy(go);
    }, 3);

    }

    protected GameObject PlayerMoneyLabel{
    get{ return gref.PlayerMoneyLabel;}
    }

    protected UIButton BestActionButton{
    get{ return gref.BestActionButton;}
    }

    /// <summary>
    /// Toggles the suggest button together with its ACE count label, so the count is visible only
    /// while the button is usable.
    /// </summary>
    protected void SetBestSuggestEnable(bool active)
    {
        gref.BestSuggestCurrentAceLabel.SetActive(active);
        gref.BestSuggestButton.isEnabled = active;
    }

    protected void SetBestActionEnable(bool active)
    {
        gref.BestActionCurrentAceLabel.SetActive(active);
        gref.BestActionButton.isEnabled = active;
    }

    /// <summary>
    /// Writes the same ACE count into both button labels.
    /// </summary>
    protected void SetCurrentAce(int count)
    {
        gref.BestSuggestCurrentAceLabel.GetComponent<UILabel>().text = "" +count;
        gref.BestActionCurrentAceLabel.GetComponent<UILabel>().text = "" +count;
    }

    /// <summary>
    /// Animates the label of the button that was used from prev down to prev - down and sets the
    /// other label at once. Example: prev 10, down 3 on the action button counts that label 10 → 7
    /// and writes 7 on the suggest label.
    /// </summary>
    protected void CountDownCurrentAce(int prev, int down, bool action)
    {
        if (action)
        {
            gref.BestActionCurrentAceLabel.GetComponent<CountingLabel>().StartCountDown(prev, prev-down, 1);
            gref.BestSuggestCurrentAceLabel.GetComponent<UILabel>().text = "" + (prev-down);
        }
        else
        {
            gref.BestActionCurrentAceLabel.GetComponent<UILabel>().text = "" + (prev-down);
            gref.BestSuggestCurrentAceLabel.GetComponent<CountingLabel>().StartCountDown(prev, prev-down, 1);
        }

    }

    /// <summary>
    /// A rate above 63 blocks doubling, so 32 can still double to 64 and 64 cannot. Otherwise the
    /// base double runs only if the player can afford the doubled stake.
    /// </summary>
    public override void Double()
    {
        if (backgammon.Rate > 63)
        {
            var alert = new Alert();
            string msg = "You can't double anymore.";
            alert.Show("Double", msg, new string[] { "OK", }, null);
        }
        else
        {
            if (SingletonMonoBehaviour<CurrentUser>.Instance.gameMoneyManager.HasEnoughMoneyToDouble(backgammon.Rate))
            {
                base.Double();
            }
            else
            {
                var alert = new Alert();
                string msg = "You can not double due to insufficient chips";
                alert.Show("Double", msg, new string[] { "OK", }, null);
            }
        }
    }

    /// <summary>
    /// Declining to double also answers the no-contact question. With no contact and auto bear-off
    /// on, control passes to OnActivate, which rolls and plays automatically.
    /// </summary>
    public override void NotDouble()
    {
        isAlreadyBareOffAsked = true;
        if (!backgammon.Contact() && isAutoBareoffEnabled)
            OnActivate();
        else
        {
            base.NotDouble ();

        }
        // The best-action button stays off after this choice on both paths.
        BestActionButton.isEnabled = false;
    }

    /// <summary>
    /// Releases one held change-turn send once the best action for the recorded no-move action id
    /// arrives; ids that do not match leave the queue untouched.
    /// </summary>
    public override void DidSetBestAction(int actionid, Backgammon backgammon){
        if(NoMoveBestActionQueue.Count > 0 && NoMoveActionId == actionid){
            NoMoveBestActionQueue.Dequeue().Invoke();
        }
    }

    /// <summary>
    /// Called when the best action becomes available or unavailable. During the player's own use
    /// time, the best action is auto-played under auto mode, except for cube decisions and except
    /// for rolling during auto bear-off, which OnActivate handles.
    /// </summary>
    public override void DidActiveBestAction(bool isActive, Backgammon backgammon) {
        if (backgammon.IsYourUseTime)
        {
            string ba = backgammon.CurrentBestAction;
            bool doBestAction = autoBestActionActive && isActive && ba != "double" && ba != "pass" && ba != "take" && !(!backgammon.Contact() && ba == "roll" && isAutoBareoffEnabled);

            if (doBestAction)
            {
                // Keeps MinTimeSpanBestAction between actions. Example: the last action was 0.2 s
                // ago, so delay = 0.6 - 0.2 = 0.4 s; if it was 1 s ago, the result is negative and
                // MinTime 0.02 s is used.
                float delay = Math.Max(MinTimeSpanBestAction - (Time.realtimeSinceStartup - preActionTime), MinTime);

                StartCoroutine(GammonBestAction(delay));
                ProlongPreActionTime(delay);
            }

            // Cube and roll decisions are covered by the suggest button; move decisions by the
            // action button.
            if (ba == "double" || ba == "roll" || ba == "take" || ba == "pass")
            {
                SetBestActionEnable(false);
                SetBestSuggestEnable(true);
            }
            else
            {
                // The action button is enabled only when interaction is allowed and auto mode is
                // not playing for the player.
                SetBestActionEnable(ba != "move" && isActive && canUserInteractionEnabled && !autoBestActionActive);
                SetBestSuggestEnable(false);
            }
        }
        else
        {
            SetBestActionEnable(false);
            SetBestSuggestEnable(false);
        }
    }

    /// <summary>
    /// Buys a move ACE: it hides the turn button, locks pieces, announces the ACE to the server,
    /// charges the cost with an animated count, shows both ACE effects, then lets GammonBestAction
    /// play the best move after 1.5 s and change the turn.
    /// </summary>
    public virtual void BestAction()
    {
    	GameMoneyManager gmm = SingletonMonoBehaviour<CurrentUser>.Instance.gameMoneyManager;

    	if (gmm.CanAdbentMoveAce())
    	{
    	    // On first use, IsAceUsed is set and the method calls itself once; the second pass
    	    // finds the flag set and performs the purchase.
    	    if (SingletonMonoBehaviour<CurrentUser>.Instance.IsAceUsed)
    	    {
    		ChangeTurnButton.gameObject.SetActive(false);
    		UpdateAllPieceDisable();
    		isAce =true;
    		tcpip.Send(new TCPIPSAce("move"), true);
			CountDownCurrentAce(gmm.CurrentAce, gmm.MoveAceCost, true);
			gmm.AdbentMoveAce();
			gameSoundEffect.PlayOneShot(gameSoundEffect.AdbentAce);
			ShowTmpAceBrainEffect();
			ShowAceBlackEffect();
			float delay = 1.5f;
			StartCoroutine(GammonBestAction(delay));
			BestActionButton.isEnabled=false;
    	    }
    	    else
    	    {
    		SingletonMonoBehaviour<CurrentUser>.Instance.IsAceUsed=true;
    		BestAction();
    	    }
    	}
    	else
    	{
    	    var alert = new Alert();
    	    string msg = "You can not ACE due to insufficient chips";
    	    alert.Show("ACE", msg, new string[] { "OK", }, null);
    	}
    	// The hint effect is cleared whether or not the purchase succeeded.
    	DismissHintEffect();
    }

    /// <summary>
    /// Buys a suggestion: a pending double or roll counts as an action ACE and anything else as a
    /// reaction ACE, each with its own affordability check and cost. On success, the
    /// win-probability meter and a halo on the recommended choice are shown.
    /// </summary>
    public virtual void BestSuggest()
    {
    	GameMoneyManager gmm = SingletonMonoBehaviour<CurrentUser>.Instance.gameMoneyManager;
    	string ba = backgammon.CurrentBestAction;

    	bool isAction = ba == "double" || ba == "roll";

    	if ((isAction && gmm.CanAdbentActionAce()) || (!isAction && gmm.CanAdbentReactionAce()))
    	{
    	    // Tells the server which kind of ACE was used before the local charge is applied.
    	    tcpip.Send(new TCPIPSAce(isAction ? "action" : "reaction"), true);
    	    ShowTmpAceBrainEffect();
    	    if (isAction)
    	    {
    		CountDownCurrentAce(gmm.CurrentAce, gmm.ActionAceCost, false);
    		SingletonMonoBehaviour<CurrentUser>.Instance.gameMoneyManager.AdbentActionAce();
    	    }
    	    else
    	    {
    		CountDownCurrentAce(gmm.CurrentAce, gmm.ReactionAceCost, false);
    		SingletonMonoBehaviour<CurrentUser>.Instance.gameMoneyManager.AdbentReactionAce();
    	    }

    		gameSoundEffect.PlayOneShot(gameSoundEffect.AdbentAce);

    	    // Shows the meter with the probability that White wins, from the current best-action
    	    // data.
    	    gref.SuggestMeter.SetActive(true);
    	    gref.SuggestMeter.GetComponent<GameWinProbabilitys>().SetWhiteWinProbability(backgammon.CurrentProbability);

    	    if (ba == "double")
    	    {
    		gref.DoubleHaloParticle.SetActive(true);
    	    }
    	    else if (ba == "roll")
    	    {
    		gref.RollHaloParticle.SetActive(true);
    	    }
    	    else if (ba == "take")
    	    {
    		gref.TakeHaloParticle.SetActive(true);
    	    }
    	    else if (ba == "pass")
    	    {
    		gref.PassHaloParticle.SetActive(true);
    	    }

    	    // Both ACE buttons are disabled after one suggestion.
    	    gref.BestSuggestButton.isEnabled = false;
    	    SetBestActionEnable(false);
    	}
    	else
    	{
    	    var alert = new Alert();
    		string msg = "You can not ACE due to insufficient chips";
    	    alert.Show("ACE", msg, new string[] { "OK", }, null);
    	}
    	DismissHintEffect();
    }

    /// <summary>
    /// Turns on automatic bear-off play, marks the question as answered and starts auto play at
    /// once.
    /// </summary>
    private void AutoBareoff()
    {
        isAutoBareoffEnabled = true;
        isAlreadyBareOffAsked = true;

        OnActivate();
    }

    /// <summary>
    /// Starts automatic play from the current state. In the double-or-roll state, it rolls with
    /// auto mode on. When a roll is still owed, it starts the dice animation, applies the dice
    /// after MinTimeSpanDiceRoll, and then re-enters after MinTimeSpanBestAction to play the moves.
    /// Otherwise it hands over to OnActivate(true).
    /// </summary>
    private void OnActivate()
    {
        if (isShowDecideDouble)
            DismissDecideDouble();

        if (backgammon.gameState == Backgammon.GameState.WhiteDoubleOrRoll)
        {
            // Books the best-action gap on the timeline before rolling, floored at 0 rather than
            // MinTime.
            float delay = Math.Max(MinTimeSpanBestAction - (Time.realtimeSinceStartup - preActionTime), 0);
            preActionTime = Math.Max(Time.realtimeSinceStartup + delay, preActionTime);

            autoBestActionActive = true;
            backgammon.Roll(CountDownTime());
            endActionNeedRoll = false;
        }
        else if (endActionNeedRoll)
        {
            // The dice throw animation starts first; the values are applied after
            // MinTimeSpanDiceRoll.
            RollStart();
            if (backgammon.Dice != null)
            {
                preActionTime = Math.Max(Time.realtimeSinceStartup + MinTimeSpanDiceRoll, preActionTime);

                this.DelayAction(
                    () =>
                    {
                        DidSetDice(backgammon, backgammon.Dice[0], backgammon.Dice[1]);

                        this.DelayAction(
                            () =>
                            {
                                // The flag is cleared for the nested call because
                                // endActionNeedRoll is false by then, so the call reaches
                                // OnActivate(true), which starts the best action only when auto
                                // mode is not already active.
                                autoBestActionActive = false;
                                OnActivate();
                                autoBestActionActive = true;
                            },
                            MinTimeSpanBestAction);
                    },
                    MinTimeSpanDiceRoll);

                autoBestActionActive = true;
            }
            else
            {
                autoBestActionActive = true;
            }
        }
        else
        {
            OnActivate(true);
        }
        // Undo is hidden because the moves are played automatically.
        UndoButton.gameObject.SetActive(false);
        endActionNeedRoll = false;
    }

    /// <summary>
    /// Starts the best-action coroutine only on a switch from off to on while a best action exists
    /// in the player's use time. It always leaves autoBestActionActive equal to active.
    /// </summary>
    private void OnActivate(bool active)
    {
        if (!autoBestActionActive && active && backgammon.HasBestAction() && backgammon.IsYourUseTime)
        {
            autoBestActionActive = active;
            float delay = Math.Max(MinTimeSpanBestAction - (Time.realtimeSinceStartup - preActionTime), MinTime);

            StartCoroutine(GammonBestAction(delay));
            // Pushes preActionTime past the coroutine start so that later queued actions keep
            // their gap after it.
            preActionTime = Math.Max(Time.realtimeSinceStartup + delay, preActionTime);
        }
        endActionNeedRoll = false;

        autoBestActionActive = active;
    }

    /// <summary>
    /// Plays the current best action after delay. The action is read before waiting, so the branch
    /// fits the decision that was pending at the call.
    /// </summary>
    private IEnumerator GammonBestAction(float delay)
    {
        var ba = backgammon.CurrentBestAction;
        UpdateAllPieceDisable();
        // A cube or roll decision, or no known action, is a single step.
        if (ba == null || ba == "double" || ba == "take" || ba == "roll" || ba == "pass")
        {

            yield return new WaitForSeconds(delay);

            backgammon.DoBestAction(CountDownTime());

        UpdateAllPieceDisable();
            // A roll during auto bear-off keeps auto mode on, so the following moves are played
            // automatically as well.
            if (!backgammon.Contact() && ba == "roll" && isAutoBareoffEnabled)
            	autoBestActionActive = true;

            // Resets the board tint to opaque white after the action.
            BoardSprite.GetComponent<UIWidget>().color = new Color(1, 1, 1, 1);

        }
        else
        {
            // For moves, nothing is played on a turn with no legal move unless the player holds
            // the right to double.
            if(!backgammon.IsDance() || backgammon.HasDoubleRight()){

            yield return new WaitForSeconds(delay);

            backgammon.DoBestAction(CountDownTime());
            UpdateAllPieceDisable();
            // The turn button is hidden while the automatic turn change is pending.
            UpdateChangeTurnButtonStatus(false);

            yield return new WaitForSeconds(BestActionChangeDelay);

            GammonChangeTurn(CountDownTime(),false);

            // The ACE board effect from BestAction ends with the turn it was bought for.
            DismissAceBlackEffect();
            }
        }
    }

    /// <summary>
    /// The rating sprite is shown for good, excellent and blunder results, and not when the
    /// player's own turn ended under auto play.
    /// </summary>
    protected virtual bool BestActionCondition(
        Backgammon backgammon, Backgammon.BestActionResult result, bool IsYourTurnEnd, bool autoBestActionActive)
    {
        return !(IsYourTurnEnd && autoBestActionActive) &&
            (result == Backgammon.BestActionResult.GOOD ||
                result == Backgammon.BestActionResult.EXCELLENT ||
                result == Backgammon.BestActionResult.BLUNDER);
    }

    /// <summary>
    /// Prepares the scene before the connection: matching music, the first preActionTime baseline,
    /// the start modal, this controller as network delegate, player-versus-player mode, and the
    /// local player as White.
    /// </summary>
    protected override void DidGameSetting()
    {
        BackgammonBGM.PlayMatching(GameBGM.Instance);
        BestActionButton.isEnabled = false;

        preActionTime = Time.realtimeSinceStartup;
        startModalView.gameObject.SetActive(true);

        tcpip.Delegate = this;

        backgammon.PlayerToPlayerGame = true;

        UpdateAllPieceDisable();
        backgammon.playerSide = Backgammon.PlayerSide.White;

        VelteVia.SingletonMonoBehaviour<NoticeManager>.Instance.ResetChallengeStateByStartGame();
        VelteVia.SingletonMonoBehaviour<NoticeManager>.Instance.SetState("game");
    }


    /// <summary>
    /// ConfettiRate is reset before the base start. The start modal closes first, then the start
    /// board is set, then startDiceRoll is invoked by name after TimeSpanStartDiceRoll, so renaming
    /// that method would not be caught by the compiler.
    /// </summary>
    public override void DidStartGame(Backgammon backgammon, int whiteDice, int blackDice, int[] automaticDoubleDices)
    {
        ConfettiRate = 1;

        base.DidStartGame(backgammon, whiteDice, blackDice, automaticDoubleDices);

        startModalView.Dismiss( () => SetStartGameBoard (() => {
            UpdateAllPieceDisable();
            PlayerMoneyLabel.SetActive(true);
            Invoke("startDiceRoll", TimeSpanStartDiceRoll);
        }));
    }

    /// <summary>
    /// Same dismissal as the override; used while replaying the opponent's highlight, with no
    /// message of its own.
    /// </summary>
    private void DismissAllEffectNoSend(bool immediately = true)
    {
        base.DismissAllEffect(immediately);
    }

    protected override void DismissAllEffect(bool immediately = true)
    {

        base.DismissAllEffect(immediately);
    }

    /// <summary>
    /// Highlights an opponent's piece and its targets without sending TCPIPSTmpEffect, so the
    /// remote highlight is not echoed back.
    /// </summary>
    private bool HighlightMovableAreaWithFromPointNoSend(int fromPoint, bool isBlack, int emp = -1)
    {
        HighlightTopPiece(fromPoint);

        return base.HighlightMovableAreaWithFromPoint(fromPoint, isBlack, emp);
    }

    /// <summary>
    /// When the player's highlight succeeds, the source point is sent so the opponent can mirror
    /// it.
    /// </summary>
    protected override bool HighlightMovableAreaWithFromPoint(int fromPoint, bool isBlack, int emp = -1)
    {
        bool highlighted = base.HighlightMovableAreaWithFromPoint(fromPoint, isBlack, emp);


        if (highlighted)
        {
            tcpip.Send(new TCPIPSTmpEffect(fromPoint), true);
        }
        return highlighted;
    }

    /// <summary>
    /// Shows the win or lose title and, for timeout, disconnect or pass, a cause banner positioned
    /// for that reason, then updates the share messages and plays the end sound after the music
    /// fades. Only the first call does anything, and later calls return without effect.
    /// </summary>
    protected void ShowEndTmpView(Backgammon.GameResult? whiteResult = null, Backgammon.ResultReason? reason = null)
    {
        // 2つめのメッセージが複数回実行されてしまうのを防止するためにガード用の変数を用意している。
        if (EndTmpViewShowTime < 0)
        {
            EndTmpViewShowTime = Time.realtimeSinceStartup;

            if (whiteResult != null)
            {
                var win = Backgammon.GameResult.WIN == whiteResult && whiteResult != null;

                string tweetMessage = null;
                // The share text names the opponent and adds a win note only on a win.
                if (win) tweetMessage = "I played with " + BlackUser.Name + " and won :D Let's play!";
                else tweetMessage = "I played with " + BlackUser.Name + " Let's play!";

                var fbdata = new Dictionary<string, string>();
                fbdata["gameid"] = GameID;

                TwitterButton.SetMessageWithDefaultURL(tweetMessage, fbdata, true);
                FacebookButton.SetMessageWithDefaultURL(tweetMessage, fbdata, true);

                string cause = null;


                string textName = win ? "win" : "lose";
                string dot = win ? "dot_black" : "dot_white";
                string color = win ? "cause_ch_k" : "cause_ch_w";

                var Pos = new Vector3();
                var Pos2 = new Vector3();
                // Each reason has fixed offsets for the cause text and its coloured strip; any
                // other reason shows no cause banner.
                switch (reason)
                {
                    case Backgammon.ResultReason.TIMEOUT:
                        cause = win ? "cause_timeout_k" : "cause_timeout_w";
                        Pos = new Vector3(0, -3, 0);
                        Pos2 = new Vector3(-254, -3, 0);
                        break;
                    case Backgammon.ResultReason.DISCONNECT:
                        cause = win ? "cause_disco_k" : "cause_disco_w";
                        Pos = new Vector3(-10, -3, 0);
                        Pos2 = new Vector3(-291, -3, 0);
                        break;
                    case Backgammon.ResultReason.PASS:
                        cause = win ? "cause_pass_k" : "cause_pass_w";
                        Pos = new Vector3(-44, -3, 0);
                        Pos2 = new Vector3(-232, -3, 0);
                        break;
                    default:
                        cause = null;
                        break;
                }

	    	var winTitle = GetFadeSprite(textName, false, 1.0f).GetComponent<FadeInOut>();
	    	winTitle.transform.localPosition = new Vector3(-50, +211, 0);

                if (cause != null)
                {
                    var dotSprite = GetFadeSprite(dot, false, -1);
                    dotSprite.transform.localPosition = new Vector3(-45, -3, 0);
                    dotSprite.transform.localScale = new Vector3(1031, 86, 0);

                    var colorSprite = GetFadeSprite(color, false, 1.0f);
                    colorSprite.transform.localPosition= Pos2;
                    colorSprite.GetComponent<UISprite>().MakePixelPerfect();

                    var causeText = GetFadeSprite(cause, false, 1.0f).GetComponent<FadeInOut>();
                    causeText.transform.localPosition = Pos;
                }

                // The end sound waits for a 0.1 s music fade, and a pass gets its own sound
                // instead of the win or lose sound.
                GameBGM bgm = GameBGM.Instance.GetComponent<GameBGM>();
                bgm.FadeOut(0.1f, () => {
                    if (reason == Backgammon.ResultReason.PASS)
                    {
                        gameSoundEffect.PlayOneShot(gameSoundEffect.Pass);
                    }
                    else
                    {
                        gameSoundEffect.PlayOneShot(win ? gameSoundEffect.Win : gameSoundEffect.Lose);
                    }
                });
            }

            // Board objects are cleared and the mask shown even when no result is given.
            DismissGameObjectsWhenGameEnd();
            ShowMaskPanel(0, 1.0f, null);
        }
    }

    /// <summary>
    /// Local end of the game, reached through DidTimeout, the resign menu or a disconnect. The
    /// result counts as a win only when Whites[0] equals 15. The end modal appears once the end
    /// view has been up for MinTimeSpanShowEndModalView.
    /// </summary>
    public override void DidEndGame(Backgammon backgammon, Backgammon.GameResult blackResult, Backgammon.GameResult whiteResult, Backgammon.ResultReason reason, Backgammon.ResultKind kind, int double_rate, int final_rate)
    {
        Backgammon.GameResult result = backgammon.Whites[0] == 15 ? Backgammon.GameResult.WIN : Backgammon.GameResult.LOSE;
        ShowEndTmpView(result, reason);

        this.DelayAction(
            () =>
        {
            ShowGameEnd(
                end =>
            {
                end.result = result;
                end.reason = reason;
                end.kind = Backgammon.ResultKind.UNDECIDED;
                end.playerStartMoney = SingletonMonoBehaviour<CurrentUser>.Instance.gameMoneyManager.CurrentMoney;

                switch (reason)
                {
                    case Backgammon.ResultReason.TIMEOUT:
                    case Backgammon.ResultReason.RESIGN:
                        // Timeout and resignation are reported to the server as a loss; after a
                        // disconnect the result is marked unknown and completed locally, since no
                        // server result can follow.
                        tcpip.Send(new TCPIPSLose(backgammon, 0, reason == Backgammon.ResultReason.TIMEOUT ? TCPIPSLose.Kind.Timeout : TCPIPSLose.Kind.Resign), true);
                        break;
                    case Backgammon.ResultReason.DISCONNECT:
                        end.isUnknown = true;
                        end.SetDataComplete();
                        break;
                    case Backgammon.ResultReason.PASS:
                    case Backgammon.ResultReason.NORMAL:
                        break;
                }
            });
        }, Mathf.Max(MinTimeSpanShowEndModalView - (Time.realtimeSinceStartup - EndTmpViewShowTime), 0.01f));
    }

    /// <summary>
    /// Shows the alert carried by the server result, if any, before running action, so leaving the
    /// scene waits for that alert.
    /// </summary>
    public void EndGameWithAlert(Action action)
    {
        var alert = tcpipr_game_result != null ? tcpipr_game_result.Alert() : null;
        if (alert != null) GeneralAlert.Show(alert, action);
        else action();
    }

    public override void RechallegeGame()
    {
        EndGameWithAlert(() => base.RechallegeGame());
    }

    /// <summary>
    /// Reloads the game scene in watch mode for the current GameID.
    /// </summary>
    public override void ReplayGame()
    {
        SceneManager.Instance.LoadNewSceneWithReplacing(
            VelteVia.BackgammonSceneID.GameSceneID(SceneManager.Instance),
            GameSceneSwitcher.SceneTypeKey, GameSceneSwitcher.SceneType.WATCH,
            GameSceneSwitcher.GameIDKey, GameID);
    }

    public override void GameEnd()
    {
        EndGameWithAlert(() => base.GameEnd());
    }

    /// <summary>
    /// At each change of use time, the suggest button is enabled for cube and roll decisions and
    /// the action button for moves, both only while it is the player's use time and a best action
    /// exists. Resign follows the same rule, and the 5 s hint timer restarts.
    /// </summary>
    public override void DidChangeUseTime(Backgammon backgammon, bool nextTurnBlack)
    {
        base.DidChangeUseTime(backgammon, nextTurnBlack);

        if (backgammon.IsYourUseTime && backgammon.HasBestAction())
        {
            var ba = backgammon.CurrentBestAction;
            if (ba == "double" || ba == "roll" || ba == "take" || ba == "pass")
            {
                SetBestSuggestEnable(true);
                SetBestActionEnable(false);
            }
            else
            {
                SetBestSuggestEnable(false);
                SetBestActionEnable(true);
            }
        }
        else
        {
            SetBestSuggestEnable(false);
            SetBestActionEnable(false);
        }

        DismissHintEffect();

        ResignButtonGameObject.GetComponent<UIButton>().isEnabled = backgammon.IsYourUseTime;

        ShowHintForLongThinker();
    }

    /// <summary>
    /// The two hint methods are scheduled by name with Invoke, so they are cancelled by name.
    /// </summary>
    private void CancelHintForLongThinker()
    {
        CancelInvoke("ShowHint");
        CancelInvoke("ShowHintEffect");
    }

    /// <summary>
    /// Any pending hint is cancelled first, so only one 5 s timer is ever running. It is only
    /// rearmed in the player's use time.
    /// </summary>
    private void ShowHintForLongThinker()
    {
        CancelHintForLongThinker();

        if (backgammon.IsYourUseTime)
        {
            Invoke("ShowHint", 5f);
            Invoke("ShowHintEffect", 5f);
        }
    }

    /// <summary>
    /// During a moving state, the action hint effect is shown; otherwise the suggest hint effect is
    /// shown.
    /// </summary>
    private void ShowHintEffect()
    {
        if (backgammon.gameState == Backgammon.GameState.WhiteMoving || backgammon.gameState == Backgammon.GameState.BlackMoving)
        {
            gref.BestActionHintEffect.SetActive(true);
        }
        else
        {
            gref.BestSuggestHintEffect.SetActive(true);
        }
    }

    private void DismissHintEffect()
    {
        gref.BestActionHintEffect.SetActive(false);
        gref.BestSuggestHintEffect.SetActive(false);
    }

    private void ShowHint()
    {
        if (backgammon.gameState == Backgammon.GameState.WhiteMoving || backgammon.gameState == Backgammon.GameState.BlackMoving)
        {
            ShowActionHint();
        }
        else
        {
            ShowSuggestHint();
        }
    }

    /// <summary>
    /// A timeout on the player's clock is a loss of the game with reason TIMEOUT.
    /// </summary>
    protected override void DidTimeout()
    {
        backgammon.Lose(1.0f, Backgammon.ResultReason.TIMEOUT, Backgammon.GameResult.LOSE);
    }

    /// <summary>
    /// Each move the player makes is sent as a temporary move; if that move ends the game, the turn
    /// change is sent at once as well.
    /// </summary>
    public override void DidMove(Backgammon backgammon, Backgammon.MoveInfo info)
    {
        if (backgammon.IsYourTurn)
        {
            var tmp_move = new TCPIPSTmpMove(info, 10, backgammon);
            tcpip.Send(tmp_move, true);

            if (backgammon.gameState == Backgammon.GameState.AfterGame)
            {
                tcpip.Send(new TCPIPSChangeTurn(backgammon), true);
            }
        }

        Move(backgammon, info);
    }

    /// <summary>
    /// Does nothing while the component is disabled; otherwise it opens the menu with resignation
    /// mapped to a RESIGN loss.
    /// </summary>
    public override void Menu()
    {
        if (!enabled) { return; }

        Action resign = () => backgammon.Lose(1.0f, Backgammon.ResultReason.RESIGN, Backgammon.GameResult.LOSE);
        Menu(resign);
    }

    private void Move(Backgammon backgammon, Backgammon.MoveInfo info)
    {
        base.DidMove(backgammon, info);
        
        DismissAllEffect();
    }

    /// <summary>
    /// Runs before every turn change. It handles the no-contact question, shows a rating sprite for
    /// the finished turn, sends or holds the player's change-turn message, updates the auto and
    /// no-contact sprites, and shows "nomove" for a turn with no legal move.
    /// </summary>
    public override void WillChangeTurn(Backgammon backgammon, bool isYourTurnEnd)
    {
        bool IsLeftIn = (!isYourTurnEnd);


        // The first own turn that starts with no contact and has not yet been answered turns auto
        // bear-off off until the player enables it.
        if (!backgammon.ContactWhenTurnStart() && isYourTurnEnd)
        {
            if (!isAlreadyBareOffAsked)
            {
                isAlreadyBareOffAsked = true;

                isAutoBareoffEnabled = false;
            }
        }

        gref.NoContactSpriteLeft.gameObject.SetActive(false);

        DismissDecideDouble();
        CancelInvoke("TapToNext");
        gref.TapToNextSprite.SetActive(false);
        base.WillChangeTurn(backgammon, isYourTurnEnd);



        var result = backgammon.ActionComment();



        // On a result outside the three ratings, the switch returns early and skips everything
        // below, including the change-turn send.
        if (BestActionCondition(backgammon, result, isYourTurnEnd, autoBestActionActive))
        {
            //show best
            var goodSprite = backgammon.IsBlackTurn() ? gref.GoodSpriteBlack : gref.GoodSpriteWhite;
            UISprite sprite = goodSprite.GetComponent<UISprite>();
            switch (result)
            {
                case Backgammon.BestActionResult.EXCELLENT:
                    sprite.spriteName = "excellent";
                    gameSoundEffect.PlayOneShot(gameSoundEffect.Excellent);
                    break;
                case Backgammon.BestActionResult.GOOD:
                    sprite.spriteName = "good";
                    gameSoundEffect.PlayOneShot(gameSoundEffect.Good);
                    break;
                case Backgammon.BestActionResult.BLUNDER:
                    gameSoundEffect.PlayOneShot(gameSoundEffect.Blunder);
                    sprite.spriteName = "blunder";
                    break;
                default:
                    return;
            }
            sprite.MakePixelPerfect();

            float fadeDuration = 0.15f;
            // The sprite stays 0.5 s when the opponent's turn ended and 1 s when the player's did,
            // so it is visible for 0.65 s or 1.15 s before fading.
            float showInterval = IsLeftIn ? 0.5f : 1f;
            goodSprite.SetActive(true);
            goodSprite.GetComponent<UISprite>().alpha = 0f;
            isShowBestSprite = true;
            TweenAlpha.Begin(goodSprite, fadeDuration, 1f);
            this.DelayAction(() =>
            {
                TweenAlpha.Begin(goodSprite, fadeDuration, 0);
                isShowBestSprite = false;
            }
            , fadeDuration + showInterval);

        }

        if(isYourTurnEnd){
            changeTurnSend = new TCPIPSChangeTurn(backgammon);

            Action SendChangeTurn = () =>{
                tcpip.Send(changeTurnSend,true);
            };

            NoMoveActionId = backgammon.CurrentActionID;
            // With no legal move and no best action yet for this action id, the send waits in
            // NoMoveBestActionQueue for DidSetBestAction; otherwise it goes out after
            // ChangeTurnDelay.
            if(backgammon.IsDance() && !backgammon.HasBestAction(NoMoveActionId)){
                NoMoveBestActionQueue.Enqueue(SendChangeTurn);
            }else{
                this.DelayAction(SendChangeTurn,ChangeTurnDelay);
            }
        }

        // Auto mode is switched off when the doubling right belongs to the side checked against
        // playerSide, so the cube decision is left to the player.
        if((backgammon.HasDoubleRight(true)&& backgammon.playerSide==Backgammon.PlayerSide.Black)
           ||( backgammon.HasDoubleRight(false)&& backgammon.playerSide==Backgammon.PlayerSide.White))
        {
            autoBestActionActive = false;
        }

        AutoSprite.gameObject.SetActive(false);

        // The no-contact sprite shows on the opponent's turn end only while auto bear-off is on.
        if (IsLeftIn && !backgammon.Contact() && isAutoBareoffEnabled)
        {
            gref.NoContactSprite.gameObject.SetActive(true);
        }
        else
        {
            gref.NoContactSprite.gameObject.SetActive(false);
        }

        // For the player's own no-move turn, "nomove" is skipped while the player holds the right
        // to double.
        if (backgammon.IsDance())
        {
            if (isYourTurnEnd)
            {
                if (!backgammon.HasDoubleRight() ){
                ShowFadeSprite("nomove", !backgammon.IsBlackTurn(), 1.3f);
                }
            }
            else
            {
                ShowFadeSprite("nomove", !backgammon.IsBlackTurn(), 1.3f);
            }
        }

    }

    /// <summary>
    /// Resets the per-turn state (dice, effects, buffers, countdowns and the roll-animation flag)
    /// and then starts the new turn. The player either decides on the cube, passes at once when
    /// there is no legal move, or rolls, with auto mode on during auto bear-off. For the opponent,
    /// the countdown runs when they can double; otherwise the dice animation starts and waits for
    /// the dice message.
    /// </summary>
    public override void DidChangeTurn(Backgammon backgammon, bool isYourTurnBegin)
    {
        isAce = false;
        BoardSprite.GetComponent<UIWidget>().color = new Color(1, 1, 1, 1);
    	// The first turn that starts without contact sends TCPIPSAuto, and the flag stops it from
    	// being sent again.
    	if (!IsSendAuto)
    	{
    	    if (!backgammon.Contact())
    	    {
    			tcpip.Send(new TCPIPSAuto(),true);
                IsSendAuto = true;
    	    }
    	}


        firstMove = true;
        preRollMoveQueue.Clear();
        dice0.Dismiss();
        dice1.Dismiss();
        DismissAllEffect();
        // preActionTime never falls behind now, so gaps in the new turn are counted from this
        // moment at the earliest.
        preActionTime = Math.Max(Time.realtimeSinceStartup, preActionTime);
        UpdateChangeTurnButtonStatus(false);
        IsEndRollAnimation = false;

        if (UndoButton != null) UndoButton.gameObject.SetActive(false);
        TurnCountDownReset (true);
        TurnCountDownReset (false);

        if (isYourTurnBegin)
        {
            if (backgammon.HasDoubleRight())
            {
                CountDownStart(isYourTurnBegin);
                ShowDecideDouble();
            }
            else if (backgammon.IsDance())
            {
                backgammon.ChangeTurn(CountDownTime());
            }
            else if (!backgammon.Contact() && isAutoBareoffEnabled)
            {
                backgammon.Roll(CountDownTime());
                autoBestActionActive = true;
            }
            else
            {
                backgammon.Roll(CountDownTime());
            }
        }
        else if (backgammon.HasDoubleRight())
        {
            CountDownStart(isYourTurnBegin);
        }
        else
        {
            CountDownReset();
            if (backgammon.IsDance())
            {
                // An opponent with no legal move gets no throw animation, but DidRollAnimation
                // still runs to replay buffered events.
                DidRollAnimation();
            }
            else
            {
                RollStart(backgammon.IsBlackTurn(), backgammon.IsBlackTurn());
            }
        }
        UpdateAllPieceDisable();
    }

    /// <summary>
    /// Point highlighting happens only in the player's use time.
    /// </summary>
    protected override void HighlightTwos()
    {
        if (backgammon.IsYourUseTime)
        {
            base.HighlightTwos();
        }
    }


    /// <summary>
    /// Stops the dice on the given values and then runs DidRollAnimation. With no valid moves,
    /// resign is disabled.
    /// </summary>
    public override void DidSetDice(Backgammon backgammon, int d0, int d1)
    {
        RollStop(d0, d1);

        if (!backgammon.HasValidMoves())
        {
            ResignButtonGameObject.GetComponent<UIButton>().isEnabled = false;
        }
    }

    /// <summary>
    /// After a roll, a player who held the doubling right reports "action, no double" to the
    /// server. The meter is hidden, a no-move turn is passed on, and otherwise the dice are thrown
    /// and their values applied after MinTimeSpanDiceRoll.
    /// </summary>
    public override void DidRoll(Backgammon backgammon) {
        if (backgammon.IsYourTurn && backgammon.HasDoubleRight())
        {
            TCPIPSAction Act = new TCPIPSAction(backgammon, false);

            tcpip.Send(Act, true);
        }

        gref.SuggestMeter.SetActive(false);

        if (backgammon.IsDance())
        {
            if (backgammon.IsYourTurn)
            {
                backgammon.ChangeTurn(CountDownTime());
            }
            else
            {
                DidRollAnimation();
            }
        }
        else
        {
            if (!backgammon.IsYourTurn) 
            {
            	CountDownReset ();
            }
            RollStart(backgammon.IsBlackTurn(), backgammon.IsBlackTurn());
            this.DelayAction(() =>{
                // Dice may not be set yet, in which case the values come later through a dice
                // message.
                if (backgammon.Dice != null)
                    DidSetDice(backgammon, backgammon.Dice[0], backgammon.Dice[1]);
            }, MinTimeSpanDiceRoll);
        }
        DismissDecideDouble();
    }

    /// <summary>
    /// Finishes a roll. It restarts the hint timer, shows the AUTO sprite after 0.7 s under auto
    /// mode, marks the animation done when nothing is buffered, and then replays preRollMoveQueue
    /// into the timed chain in arrival order.
    /// </summary>
    protected override void DidRollAnimation() {
        ShowHintForLongThinker();

        if (autoBestActionActive && backgammon.IsYourTurn)
        {
            this.Delay(() => {
            	AutoSprite.gameObject.SetActive(true);
            	this.Delay(() => {
            	gref.NoContactSprite.gameObject.SetActive(false);
            	}, 0.05f);
            }, 0.7f);
        }
        else
        {
            gref.NoContactSprite.gameObject.SetActive(false);
            AutoSprite.gameObject.SetActive(false);
        }

        isAce = false;
        BlackTimeLabel.gameObject.SetActive(true);
        WhiteTimeLabel.gameObject.SetActive(true);
        if (preRollMoveQueue.Count == 0) {
            IsEndRollAnimation = true;
        }

        base.DidRollAnimation();

        if (!backgammon.Contact() && isAutoBareoffEnabled) {
            UpdateChangeTurnButtonStatus(false);
            UpdateAllPieceDisable();
        }

        // Gaps for the replayed events are counted from now at the earliest.
        preActionTime = Math.Max(Time.realtimeSinceStartup, preActionTime);

        while (preRollMoveQueue.Count > 0) {
            var moveString = preRollMoveQueue.Dequeue();
            // A "c" token carries the turn time limit after the letter, for example "c12.5" →
            // GammonChangeTurn(12.5).
            if (moveString.Substring(0, 1) == "c") {
                var timeLimit = float.Parse(moveString.Substring(1));
                EnqueueActionAndUpdatePreActionTime(
                    () => GammonChangeTurn(timeLimit), MinTimeSpanFromMoveToChangeTurn);
            }
            else if (moveString.Substring(0, 1) == "d") {
                var d0 = Int32.Parse(moveString.Substring(1, 1));
                var d1 = Int32.Parse(moveString.Substring(2, 1));
                EnqueueActionAndUpdatePreActionTime(
                    () => GammonSetDice(d0, d1, moveString.Substring(3)), MinTimeSpanDiceRoll);
            }else if(moveString.Substring(0,1) == "e"){
            EnqueueActionAndUpdatePreActionTime(
                endAction, 0.3f);
            }else {
                // Any other token is a move; only the first move after the roll gets the longer
                // dice-to-move gap.
                EnqueueActionAndUpdatePreActionTime(
                    () => GammonMove(moveString), firstMove ? MinTimeSpanFromDiceRollToMove : MinTimeSpanFromDiceMoveToMove);
                firstMove = false;
            }
        }
    }


    protected void RollStart(){
        RollStart(backgammon.IsBlackTurn(),backgammon.IsBlackTurn());
    }

    /// <summary>
    /// Applies the current dice look, colours each die, shows both and starts the throw; the values
    /// are set later by RollStop.
    /// </summary>
    protected void RollStart(bool dice0black,bool dice1black) {
        ChangeDice();
        dice0.SetBlackTexture(dice0black);
        dice1.SetBlackTexture(dice1black);
        dice0.Show();
        dice1.Show();
        dice0.ThrowDice();
        dice1.ThrowDice();
    }

    private void RollStop(int d0, int d1) {
        dice0.Stop(d0);
        dice1.Stop(d1);
        DidRollAnimation();
    }

    /// <summary>
    /// On a double, the player's own double is sent to the server and the player's countdown
    /// restarts. For the opponent's double, the take-or-pass prompt waits until the cube animation
    /// ends. The cube moves to the side given by isNextRightBlack with the new rate.
    /// </summary>
    public override void DidDouble(Backgammon backgammon, bool isNextRightBlack, int nextRate) {
        ShowHintForLongThinker();
        DidDoubleCommonAction();
        DismissDecideDouble();
        if (backgammon.IsYourTurn)
        {
            TCPIPSAction Act = new TCPIPSAction(backgammon, true);
            tcpip.Send(Act,true);
            // At least MinTime is reserved after the player's double before the next queued
            // action.
            preActionTime = Math.Max(Time.realtimeSinceStartup + MinTime, preActionTime);

        }

        if (backgammon.IsYourTurn)
        {
            CountDownStart();
        }
        else
        {
            doublingDice.callback = () =>
                ShowDecideDoubleTakeOrPass();
        }

        // The cube gets the ACE effect only when the double came from an ACE, and the flag is
        // cleared afterwards.
        doublingDice.IsAceEffect = isAce;
        if (isNextRightBlack)
            doublingDice.MoveTopAndChangeRate(nextRate, true);
        else
            doublingDice.MoveBottomAndChangeRate(nextRate, true);

        isAce = false;
    }

    /// <summary>
    /// A take doubles the shown bet (for example 100 → 200) and stops both countdowns. If the
    /// player took, the take is sent and the prompt closed. The turn then continues with auto play,
    /// a no-move pass, or a dice throw.
    /// </summary>
    public override void DidTake(Backgammon backgammon) {
        updateCurrentBet(currentBet*2);
        CountDownEnd();
    	ShowHintForLongThinker();
    	isAce = false;
    	if (!backgammon.IsYourTurn)
        {
            TCPIPSReaction Act = new TCPIPSReaction(backgammon, true);
            tcpip.Send(Act, true);
            DismissDecideDoubleTakeOrPass();
            ProlongPreActionTime();
            DidTakeCommonAction();
        }
    	if (!backgammon.Contact() && isAutoBareoffEnabled) {
    	    if (backgammon.IsYourTurn)
    	    {

    	        OnActivate();

    	    }
    	    else
    	    {
    	        RollStart(backgammon.IsBlackTurn(), backgammon.IsBlackTurn());
    	    }
    	} else if (backgammon.IsDance()) {

    	    if (backgammon.IsYourTurn)
    	    {
    		backgammon.ChangeTurn(CountDownTime());


    	    }
    	    else {

    		DidRollAnimation();
    	    }
    	} else {

    		RollStart(backgammon.IsBlackTurn(), backgammon.IsBlackTurn());
    	    }

    }

    /// <summary>
    /// Only the player's own pass is sent, since the passing side is the one whose turn it is not.
    /// The prompt closes in both cases.
    /// </summary>
    public override void DidPass(Backgammon backgammon) {
        if (!backgammon.IsYourTurn) {
            TCPIPSReaction Act = new TCPIPSReaction(backgammon, false);
            tcpip.Send(Act,true);
        }

        DismissDecideDoubleTakeOrPass();
    }

    /// <summary>
    /// Same limits as Double when the cube is tapped: above rate 63 or without enough money, an
    /// alert is shown instead.
    /// </summary>
    public override void DidTapDoubleDice(DoublingDice dice) {
        if (backgammon.Rate > 63)
        {
            var alert = new Alert();
            string msg = "You can't double anymore.";
            alert.Show("Double", msg, new string[] { "OK", }, null);
        }
        else
        {
            if (SingletonMonoBehaviour<CurrentUser>.Instance.gameMoneyManager.HasEnoughMoneyToDouble(backgammon.Rate))
            {
                base.DidTapDoubleDice(dice);
            }
            else
            {
                var alert = new Alert();
                string msg = "You can not double due to insufficient chips";
                alert.Show("Double", msg, new string[] { "OK", }, null);
            }
        }
    }

    /// <summary>
    /// Showing a hint counts it on the current user.
    /// </summary>
    private void ShowSuggestHint()
    {
        gref.BestSuggestHintSprite.SetActive(true);
        SingletonMonoBehaviour<CurrentUser>.Instance.IncrementSuggestHintCount();
    }

    /// <summary>
    /// The user's hint allowance decides whether the hint sprite is shown or hidden.
    /// </summary>
    private void ShowSuggestHintIfEnable()
    {
        if (SingletonMonoBehaviour<CurrentUser>.Instance.CanShowSuggestHint())
            ShowSuggestHint();
        else
            gref.BestSuggestHintSprite.SetActive(false);
    }

    private void ShowActionHint()
    {
        gref.BestActionHintSprite.SetActive(true);
        SingletonMonoBehaviour<CurrentUser>.Instance.IncrementActionHintCount();
    }

    private void ShowActionHintIfEnable()
    {
        if (SingletonMonoBehaviour<CurrentUser>.Instance.CanShowActionHint())
            ShowActionHint();
        else
            gref.BestActionHintSprite.SetActive(false);
    }

    /// <summary>
    /// The take-or-pass prompt also offers the suggest button and, if allowed, its hint.
    /// </summary>
    protected override void ShowDecideDoubleTakeOrPass()
    {
        gref.BestSuggestButton.gameObject.SetActive(true);
        ShowSuggestHintIfEnable();

        base.ShowDecideDoubleTakeOrPass();
    }

    protected virtual void DismissDecideDoubleTakeOrPass()
    {
        gref.BestSuggestButton.gameObject.SetActive(false);
        gref.BestSuggestHintSprite.SetActive(false);

        base.DismissDecideDoubleTakeOrPass();
    }

    /// <summary>
    /// When the double decision shows, the cube is dimmed if the player cannot afford to double.
    /// Without contact and with auto bear-off on, endActionNeedRoll is set so that OnActivate rolls
    /// first.
    /// </summary>
    protected override void ShowDecideDouble()
    {
        base.ShowDecideDouble();

        ShowSuggestHintIfEnable();

        if (!SingletonMonoBehaviour<CurrentUser>.Instance.gameMoneyManager.HasEnoughMoneyToDouble(backgammon.Rate))
        {
            doublingDice.ShowActiveEffect(false);
        }
        gref.BestSuggestButton.gameObject.SetActive(backgammon.HasDoubleRight());

        gref.NoContactSprite.gameObject.SetActive(false);

        if (backgammon.Contact())
        {
            endActionNeedRoll = false;
            AutoButton.gameObject.SetActive(false);
        }
        else if (isAutoBareoffEnabled)
        {
            endActionNeedRoll = true;
        }
    }

    /// <summary>
    /// Every way of leaving the double decision hides the suggest button, its hint and the AUTO
    /// button.
    /// </summary>
    protected override void DismissDecideDouble(Action callback = null)
    {
        gref.BestSuggestHintSprite.SetActive(false);
        gref.BestSuggestButton.gameObject.SetActive(false);
        base.DismissDecideDouble(callback);

        AutoButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pieces can be used only on the player's turn; on the opponent's turn all are locked.
    /// </summary>
    protected override void UpdateAllTurnedPieceEnable()
    {
        if (backgammon.IsYourTurn)
        {
            base.UpdateAllTurnedPieceEnable();
        }
        else
        {
            UpdateAllPieceDisable();
        }
    }

    /// <summary>
    /// On top of the base rules, the turn button is hidden on the opponent's turn and during auto
    /// bear-off. Beginners get the tap-to-next sprite 2 s after a turn change becomes possible.
    /// </summary>
    protected override void UpdateChangeTurnButtonStatus()
    {
        base.UpdateChangeTurnButtonStatus();

        if (ChangeTurnButton.gameObject.activeSelf)
        {
            if (!backgammon.IsYourTurn || (!backgammon.ContactWhenTurnStart() && isAutoBareoffEnabled))
                ChangeTurnButton.gameObject.SetActive(false);
        }

        CancelInvoke("TapToNext");
        gref.TapToNextSprite.SetActive(false);

        if (isBeginner && backgammon.CanChangeTurn() && backgammon.IsYourTurn)
            Invoke("TapToNext", 2.0f);
    }

    protected void TapToNext()
    {
        gref.TapToNextSprite.SetActive(true);
    }

    /// <summary>
    /// Undo shows only on the player's turn without auto mode or ACE. While nothing can be undone,
    /// the action hint may show. With no contact, nothing to undo and auto bear-off not yet on, the
    /// AUTO button and no-contact sprite take the place of undo.
    /// </summary>
    protected override void UpdateUndoButtonStatus()
    {
        if (!this.enabled || UndoButton == null) { return; }

        if (backgammon.IsYourTurn)
        {
            if (!autoBestActionActive && !isAce)
            {
                UndoButton.gameObject.SetActive(true);
                base.UpdateUndoButtonStatus();
            }
            else
            {
                UndoButton.gameObject.SetActive(false);
            }

            if (!backgammon.CanUndo())
                ShowActionHintIfEnable();
            else
                gref.BestActionHintSprite.SetActive(false);

            if (!backgammon.Contact() && !backgammon.CanUndo() && !isAutoBareoffEnabled)
            {
                UndoButton.gameObject.SetActive(false);
                AutoButton.gameObject.SetActive(true);

                gref.NoContactSpriteLeft.gameObject.SetActive(true);
            }
            else
            {
                AutoButton.gameObject.SetActive(false);
                gref.NoContactSpriteLeft.gameObject.SetActive(false);
            }
        }
        else
        {
            UndoButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves preActionTime to now + delay, but never earlier than it already is.
    /// </summary>
    protected void ProlongPreActionTime(float delay = 0)
    {
        preActionTime = Math.Max(Time.realtimeSinceStartup + delay, preActionTime);
    }
    protected virtual void DidDequeueAction()
    {
    }
    /// <summary>
    /// Schedules action through EnqueueAction and then moves preActionTime to its run time, so the
    /// next call is spaced by its own gap after this one. Example: with preActionTime 0.2 s in the
    /// past, a delay of 0.8 runs the action in 0.6 s; a following 0.6 gap then runs 0.6 s after
    /// that.
    /// </summary>
    protected void EnqueueActionAndUpdatePreActionTime(Action action, float delay)
    {
        float tmpdelay = Math.Max(delay - (Time.realtimeSinceStartup - preActionTime), MinTime);
        // EnqueueAction computes the same wait here because preActionTime has not yet been moved.
        EnqueueAction(action, delay);
        ProlongPreActionTime(tmpdelay);
    }

    /// <summary>
    /// Runs action after the remaining gap, at least MinTime, and then calls DidDequeueAction,
    /// without changing preActionTime.
    /// </summary>
    protected void EnqueueAction(Action action, float delay)
    {
        float tmpdelay = Math.Max(delay - (Time.realtimeSinceStartup - preActionTime), MinTime);

        this.DelayAction(() =>
        {
            action();
            this.DidDequeueAction();
        }, tmpdelay);
    }

    #region parse_functions

    private void GammonMove(string move)
    {
        backgammon.Move(move);
    }

    private void GammonChangeTurn(float time, bool black = true)
    {
        backgammon.ChangeTurn(time);
    }

    private void GammonTake(float time)
    {
        backgammon.TakeDouble(time);
    }

    /// <summary>
    /// Dice are applied only when turnID matches the user whose turn it is and the turn has legal
    /// moves; otherwise they are skipped with a warning.
    /// </summary>
    private void GammonSetDice(int d0, int d1, string turnID)
    {
        string str = (!backgammon.IsBlackTurn()) ? WhiteUser.UserID : BlackUser.UserID;
	if (str == turnID && !this.backgammon.IsDance())
	{
		this.backgammon.SetDice(d0, d1);
	}
	else
	{
		Assert.Warning(false, "dice skip because of no-move or fatal bug");
	}
    }

    /// <summary>
    /// Copies money, ACE balance, ACE costs, Terasen and bet from house info into the money manager
    /// and refreshes the ACE labels.
    /// </summary>
    protected void UpdatePlayerMoneyData(TCPIPRHouseInfo houseInfo)
    {
        var gmm = SingletonMonoBehaviour<CurrentUser>.Instance.gameMoneyManager;
        gmm.CurrentMoney = houseInfo.PlayerMoney;
        gmm.CurrentAce = houseInfo.PlayerAce;
        gmm.MoveAceCost = houseInfo.MoveAceCost;
        gmm.ActionAceCost = houseInfo.ActionAceCost;
        gmm.ReactionAceCost = houseInfo.ReactionAceCost;
        gmm.Terasen = houseInfo.Terasen;
        gmm.Bet = houseInfo.Bet;
        SetCurrentAce(gmm.CurrentAce);

    }

    /// <summary>
    /// A skin that differs from the current one clears the Unity cache before download; the
    /// downloaded atlas is then applied to the board. An invalid skin ID only shows an alert.
    /// </summary>
    protected void SetSkinByHouseInfo(TCPIPRHouseInfo houseInfo)
    {
        if (houseInfo.HasSkin())
        {
            var skinManager = SingletonMonoBehaviour<CurrentUser>.Instance.skinManager;
            if (skinManager.IsValidSkinID(houseInfo.SkinId))
            {
                if (skinManager.CurrentSkin.ID != houseInfo.SkinId)
                    Caching.CleanCache();

                skinManager.DownloadSkin(houseInfo.SkinId, skin =>
                                         skin.GetAtlas(atlas =>
                                                       gameObject.GetComponent<BoardAtlasSwitcher>().SetAtlas(atlas)));
            }
            else
            {
                new Alert().Show("Board Skin", ""
                    + "You cannot use the selected board skin in this version."
                    + " Please update you app version.", new string[] { "OK" }, null);
            }
        }
    }

    protected virtual bool CanTerasenMinusCountDownInStartModalView()
    {
        return true;
    }

    /// <summary>
    /// Shows the error rate for the player's move, fading in over 0.15 s and out after a further
    /// 0.5 s. Moves by the Black id and moves during auto bear-off are ignored.
    /// </summary>
    private void DoMoveErrorRate(TCPIPRMoveErrorRate recv)
    {
        bool isBlack = recv.turnID == BlackUser.UserID;
        if (isBlack || isAutoBareoffEnabled)
            return;

        GameObject errorRateLabel = isBlack
            ? gref.ErrorRateLabelBlack : gref.ErrorRateLabelWhite;

        float fadeDuration = 0.15f;
        errorRateLabel.GetComponent<UILabel>().text = recv.formatErrorRate;
        errorRateLabel.SetActive(true);
        TweenAlpha.Begin(errorRateLabel, fadeDuration, 1f);
        this.DelayAction(() => {
            TweenAlpha.Begin(errorRateLabel, fadeDuration, 0f);
        }, fadeDuration + 0.5f);
    }

    protected void _DidReceiveLine(string text)
    {
        _DidReceiveLine(new JSONObject(text));
    }

    /// <summary>
    /// Dispatches one server message by type. With soon, the message is applied at once and some
    /// display-only types are dropped. With notUseQueue, it goes on the timed chain even while the
    /// roll animation is pending. Otherwise it may be buffered in preRollMoveQueue.
    /// </summary>
    protected void _DidReceiveLine(JSONObject json, bool soon = false, bool notUseQueue = false)
    {
        var gmm = SingletonMonoBehaviour<CurrentUser>.Instance.gameMoneyManager;

        if (TCPIPRNonce.IsYourJson(json))
        {
            // Before any game, the nonce starts a fresh registration; during a game, it registers
            // as a reconnect and resends all pending messages.
            if (backgammon.gameState == Backgammon.GameState.None) SendRegister(new TCPIPRNonce(json).nonce, false);
            else
            {
                SendRegister(new TCPIPRNonce(json).nonce, true);
                tcpip.ResendAll();
            }
        }
        else if (TCPIPRHouseInfo.IsYourJson(json))
        {
            TCPIPRHouseInfo houseInfo = new TCPIPRHouseInfo(json);

            UpdatePlayerMoneyData(houseInfo);
            startModalView.SetStatusByMoneyManger(gmm);
            startModalView.DismissCancelButton();

            SetSkinByHouseInfo(houseInfo);

            // A literal backslash-n in the server message becomes a real line break.
            gref.NewsLabel.GetComponent<UILabel>().text = houseInfo.Message.Replace(@"\n", "\n");
	    	updateCurrentBet(houseInfo.Bet);
        }
        else if (TCPIPRConnectionState.IsYourJson(json))
        {
            TCPIPRConnectionState ConState = new TCPIPRConnectionState(json);
            if (ConState.state == TCPIPRConnectionState.State.RECONNECT)
            {
                gref.BlackConnectionStateSprite.SetActive(false);
            }
            else if (ConState.state == TCPIPRConnectionState.State.TMP_UNBIND)
            {
                gref.BlackConnectionStateSprite.SetActive(true);
            }
        }
        else if (TCPIPRMoveErrorRate.IsYourJson(json))
        {
            if (!soon)
            {
                EnqueueAction(
                    () => DoMoveErrorRate(new TCPIPRMoveErrorRate(json)), 0.01f);
            }
        }
        else if (TCPIPRGameStart.IsYourJson(json))
        {
            // Player0 is taken as the local player (White) and Player1 as the opponent (Black) for
            // names, ids, timers and profile labels.
            TCPIPRGameStart GS = new TCPIPRGameStart(json, SingletonMonoBehaviour<CurrentUser>.Instance.UserID);
            WhiteUser = GS.Player0;
            BlackUser = GS.Player1;

            myID = GS.Player0.UserID;
            hisID = GS.Player1.UserID;
            GameID = GS.GameID;

            var fbdata = new Dictionary<string, string>();
            fbdata["gameid"] = GS.GameID;
            string tweet = "I played with " + BlackUser.Name + ". Let's play!";
            TwitterButton.SetMessageWithDefaultURL(tweet, fbdata, true);
            FacebookButton.SetMessageWithDefaultURL(tweet, fbdata, true);

            isBeginner = GS.IsMyBeginner;
            SingletonMonoBehaviour<CurrentUser>.Instance.Level = GS.Player0.Level;

            ResignButtonGameObject.GetComponent<UIButton>().isEnabled = false;
            SetWhiteMessage(GS.Player0.GreetingMessage);
            SetBlackMessage(GS.Player1.GreetingMessage);

            SetWhiteStreak(GS.Player0.Streak);
            SetBlackStreak(GS.Player1.Streak);
            SetWhiteLevel(GS.Player0.Level);
            SetBlackLevel(GS.Player1.Level);

            SetWhiteName(GS.Player0.Name);
            SetBlackName(GS.Player1.Name);
            SetWhiteRating(GS.Player0.Rating);
            SetBlackRating(GS.Player1.Rating);
            gref.WhiteTypeLabel.GetComponent<UILabel>().text = GS.myType;
            gref.BlackTypeLabel.GetComponent<UILabel>().text = GS.hisType;

            if (CanTerasenMinusCountDownInStartModalView())
            {
                // The countdown animation receives the money manager before Terasen is subtracted
                // from CurrentMoney.
                startModalView.TerasenMinusCountDown(gmm);
                gmm.CurrentMoney -= gmm.Terasen;
            }

            gref.WhiteCountDown.timeLimit = GS.Player0.turnTimelimit;
            gref.BlackCountDown.timeLimit = GS.Player1.turnTimelimit;
            PlayerMoneyLabel.GetComponent<UILabel>().text = gmm.CurrentMoneyShortRepresentation();
            backgammon.BlackTime = GS.OpponentTimeLimit;
            backgammon.WhiteTime = GS.PlayerTimeLimit;

            UpdateCountDownStatus();
            // A resumed position is loaded from its position ID, and the board is inverted when
            // MyDice is lower than HisDice.
            if (GS.HasReplayInfo())
            {
                backgammon.SetPositionFromPositionID(GS.PositionID);
                if (GS.MyDice < GS.HisDice) backgammon.InverseBoard();
            }

            backgammon.Rate = GS.CubeValue;
            // An empty cube owner leaves the doubling right as it is; otherwise the owner's side
            // gets it and the cube is placed.
            if (!String.IsNullOrEmpty(GS.CubeOwnerID))
            {
                backgammon.rightToDouble = (GS.CubeOwnerID == WhiteUser.UserID)
                    ? Backgammon.RightToDouble.WHITE : Backgammon.RightToDouble.BLACK;
                SetDoublingDice();
            }
            backgammon.StartGames(GS.MyDice, GS.HisDice);

            AvatarTexture.LoadUserIcons(WhiteAvatarTextures(), GS.MyID, false);
            AvatarTexture.LoadUserIcons(BlackAvatarTextures(), GS.HisID, false);
        }
        else if (TCPIPRTmpMove.IsYourJson(json))
        {
            TCPIPRTmpMove recv = new TCPIPRTmpMove(json);
            var moveStrings = recv.MoveStrings;
            foreach (var moveString in moveStrings)
            {
                // Entries equal to "move" carry no move and are skipped.
                if (moveString == "move") continue;
                if (soon)
                {
                    GammonMove(moveString);
                }
                else if (IsEndRollAnimation || notUseQueue)
                {
                    EnqueueActionAndUpdatePreActionTime(
                        () => GammonMove(moveString), firstMove ? MinTimeSpanFromDiceRollToMove : MinTimeSpanFromDiceMoveToMove);
                }
                else if (backgammon.gameState == Backgammon.GameState.FirstTurn && !firstMove && preRollMoveQueue.Count == 0)
                {
                    EnqueueActionAndUpdatePreActionTime(
                        () => GammonMove(moveString), firstMove ? MinTimeSpanFromDiceRollToMove : MinTimeSpanFromDiceMoveToMove);
                }
                else
                {
                    preRollMoveQueue.Enqueue(moveString);
                    ProlongPreActionTime();
                }
                // Only the first move of a message can use the dice-to-move gap.
                firstMove = false;
            }
        }
        else if (TCPIPRCommonEffect.IsYourJson(json))
        {
            if (soon)
            {
            }
            else
            {
                TCPIPRCommonEffect recv = new TCPIPRCommonEffect(json);
                // The effect can carry an image, shown centred for 5 s, a sound clip, or both.
                recv.GetEffect((clip, texture) =>
                {
                    if (texture != null)
                    {
                        var tesuji = Instantiate(gref.TesujiPrefab) as GameObject;
                        var t = tesuji.GetComponentInChildren<UITexture>();
                        t.mainTexture = texture;
                        t.MakePixelPerfect();
                        tesuji.gameObject.transform.parent = gref.Anchor.transform;
                        tesuji.gameObject.transform.localScale = new Vector3(1, 1, 1);
                        tesuji.gameObject.transform.localPosition = new Vector3(0, 0, 0);

                        this.DelayAction(() =>
                                         Destroy(tesuji.gameObject),
                                         5f);
                    }
                    if (clip != null)
                    {
                        gameSoundEffect.PlayOneShot(clip);
                    }
                });
            }
        }
        else if (TCPIPRTmpEffect.IsYourJson(json))
        {
            TCPIPRTmpEffect tmpEff = new TCPIPRTmpEffect(json);
            if (soon)
            {
            }
            else
            {
                // Remote highlights are replayed only on the timed chain; they are dropped with
                // soon or while the roll animation is pending.
                if (IsEndRollAnimation || notUseQueue)
                {
                    var fromPoint = tmpEff.fromPoint;
                    // -1 means there is no source point to highlight.
                    if (fromPoint != -1)
                    {
                        EnqueueAction(
                            () =>
                            {
                                RemoveAllNullPiece();
                                DismissAllEffectNoSend();
                                HighlightMovableAreaWithFromPointNoSend(fromPoint, backgammon.IsBlackTurn(), -1);
                            },
                            0.01f);
                    }
                }
                else
                {
                }
            }
        }
        else if (TCPIPRChangeTurn.IsYourJson(json))
        {
			TCPIPRChangeTurn changeTurn = new TCPIPRChangeTurn(json);

            // Turn changes follow the same routing as moves; a buffered one is stored as "c" plus
            // its time limit.
            if (soon)
            {
                GammonChangeTurn(changeTurn.TimeLimit);
            }
            else if (IsEndRollAnimation || notUseQueue)
            {
                EnqueueActionAndUpdatePreActionTime(
                    () => GammonChangeTurn(changeTurn.TimeLimit), MinTimeSpanFromMoveToChangeTurn);
            }
            else if (backgammon.gameState == Backgammon.GameState.FirstTurn && preRollMoveQueue.Count == 0)
            {
                EnqueueActionAndUpdatePreActionTime(
                    () => GammonChangeTurn(changeTurn.TimeLimit), MinTimeSpanFromMoveToChangeTurn);
            }
            else
            {
                preRollMoveQueue.Enqueue("c" + changeTurn.TimeLimit);
                ProlongPreActionTime();
            }
        }
        else if (TCPIPRAction.IsYourJson(json))
        {
            TCPIPRAction action = new TCPIPRAction(json);
            // The command rolls or doubles depending on the message, and it is queued with only
            // MinTime as a gap.
            Action actionCommand = () =>
            {
                if (action.Roll())
                {
                    backgammon.Roll(action.TimeLimit);
                }
                else if (action.Double())
                {
                    backgammon.Double(action.TimeLimit);
                }
            };
            if (soon)
            {
                actionCommand();
            }
            else
            {
                EnqueueActionAndUpdatePreActionTime(
                    actionCommand, MinTime);
            }
        }
        else if (TCPIPRReaction.IsYourJson(json))
        {
            TCPIPRReaction reaction = new TCPIPRReaction(json);
            if (reaction.IsTake())
            {
                if (soon)
                {
                    GammonTake(reaction.TimeLimit);
                }
                else
                {
                    // A take takes two steps: the take visuals after MinTimeSpanTake, then the
                    // actual take 1.5 s after that.
                    EnqueueActionAndUpdatePreActionTime(() =>
                    {
                        DidTakeCommonAction();
                        TakeResponse(backgammon.IsBlackTurn());
                    }, MinTimeSpanTake);

                    EnqueueActionAndUpdatePreActionTime(
                        () => GammonTake(reaction.TimeLimit), 1.5f);
                }
            }
            else
            {
            }
        }
        else if (TCPIPRDice.IsYourJson(json))
        {
            TCPIPRDice dice = new TCPIPRDice(json);
            if (soon)
            {
                GammonSetDice(dice.Dice0, dice.Dice1, dice.TurnID);
            }
            else if (preRollMoveQueue.Count == 0 || notUseQueue)
            {
                EnqueueActionAndUpdatePreActionTime(
                    () => GammonSetDice(dice.Dice0, dice.Dice1, dice.TurnID), MinTimeSpanDiceRoll);
            }
            else
            {
                preRollMoveQueue.Enqueue("d" + dice.Dice0 + dice.Dice1 + dice.TurnID);
                ProlongPreActionTime();
            }
        }
        else if (TCPIPRBestAction.IsYourJson(json))
        {
            TCPIPRBestAction best = new TCPIPRBestAction(json, WhiteUser.UserID, BlackUser.UserID);

            // Best moves are passed only when the message includes them.
            if (best.BestMoves != null)
                backgammon.SetBestAction(best.ActionId, best.BestAction, best.WhiteProbability, best.BestMoves);
            else
                backgammon.SetBestAction(best.ActionId, best.BestAction, best.WhiteProbability);
        }
        else if (TCPIPRGameResult.IsYourJson(json))
        {
            SingletonMonoBehaviour<Adverse>.Instance.SendEvent(Adverse.MyCustomEvent.GameEnd);
 
            VelteVia.SingletonMonoBehaviour<NoticeManager>.Instance.SetState("game_end");
            // Processing stops once the result arrives, and IsResultReceived stops DidDisconnect
            // from treating the closing connection as a loss.
            tcpip.StopProcess();
            TCPIPRGameResult result = new TCPIPRGameResult(json, myID, hisID);
            tcpipr_game_result = result;
            IsResultReceived = true;

            Action setData = () => {
                backgammon.CloseGame();
                backgammon.SetGameResult(result.Result, result.Reason, result.Kind, result.FinalRate,
                    result.PlayerStartRating, result.PlayerEndRating,
                    result.OpponentStartRating, result.OpponentEndRating);
            };

            // The full presentation hides the money label, stores the result, rolls the cube
            // effect on a normal finish, shows the end view, and opens the end modal once the view
            // has been up for 0.1 s plus MinTimeSpanShowEndModalView.
            var action = new Action(() =>
            {
                PlayerMoneyLabel.SetActive(false);
                setData();

                if (result.Reason == Backgammon.ResultReason.NORMAL)
                {
                    doublingDice.doublingDiceEffect.Roll(backgammon.Rate, 0.5f);
                }

                ShowEndTmpView(result.Result, result.Reason);
                this.DelayAction(() =>
                ShowGameEnd(end =>
                {
                    end.LeftUserID  = myID;
                    end.RightUserID = hisID;
                    end.result = result.Result;
                    end.reason = result.Reason;
                    end.kind = result.Kind;
                    end.totalPoint = result.FinalRate;
                    end.playerStartMoney = result.PlayerStartMoney;
                    end.playerEndMoney = result.PlayerEndMoney;
                    end.playerStartRating = result.PlayerStartRating;
                    end.playerEndRating = result.PlayerEndRating;
                    end.playerStartLevel = result.PlayerStartLevel;
                    end.playerEndLevel = result.PlayerEndLevel;
                    end.playerTotalErrorRate = result.PlayerTotalErrorRate;
                    end.opponentStartMoney = result.OpponentStartMoney;
                    end.opponentEndMoney = result.OpponentEndMoney;
                    end.opponentStartRating = result.OpponentStartRating;
                    end.opponentEndRating = result.OpponentEndRating;
                    end.opponentStartLevel = result.OpponentStartLevel;
                    end.opponentEndLevel = result.OpponentEndLevel;
                    end.opponentTotalErrorRate = result.OpponentTotalErrorRate;
                    end.SetDataComplete();
                }),
                Mathf.Max(0.1f + MinTimeSpanShowEndModalView - (Time.realtimeSinceStartup - EndTmpViewShowTime), 0.01f));
            });

            if (soon)
            {
                // With soon, only the data is stored and nothing is shown.
                setData();
            }
            else if (preRollMoveQueue.Count == 0 || notUseQueue)
            {
                EnqueueActionAndUpdatePreActionTime(action, 0.3f);
            }
            else
            {
                // While events are still buffered, the presentation waits behind them as the "e"
                // token.
                endAction = action;
                preRollMoveQueue.Enqueue("e");

            }
        }
        else if (TCPIPRAlert.IsYourJson(json))
        {
            TCPIPRAlert alert = new TCPIPRAlert(json);
            alert.ShowAlert();
        }
        else if (TCPIPRHello.IsYourJson(json))
        {
        }
        else if (TCPIPRWatchersCount.IsYourJson(json))
        {
        }
        else if (TCPIPRError.IsYourJson(json))
        {
            // Any error stops processing, and each reason decides the next step.
            tcpip.StopProcess();
            TCPIPRError error = new TCPIPRError(json);
            switch (error.reason)
            {
                case TCPIPRError.Reason.NO_MONEY:
                    // Clearing the delegate stops further connection callbacks from reaching this
                    // controller while the shop prompt is open.
                    tcpip.Delegate = null;

                    SingletonMonoBehaviour<Adverse>.Instance.SendEvent(Adverse.MyCustomEvent.ShortageChipPopup);

                    var alert = new Alert();
                    alert.Show(string.Empty, "You don't have enough chips to play. \nTo play more, visit SHOP and purchase chips.", new string[] { "Shop", "Later" },
                        index =>
                    {
                        if (index == 0)
                        {
                            SceneManager.Instance.LoadNewScene(
                                VelteVia.BackgammonSceneID.OpeningSceneID(SceneManager.Instance), "state", "shop");
                        }
                        else
                        {
                            SceneManager.Instance.LoadNewScene(VelteVia.BackgammonSceneID.OpeningSceneID(SceneManager.Instance));
                        }
                    });
                    break;
                case TCPIPRError.Reason.NO_REGISTER:
                    SceneManager.Instance.LoadNewScene(
                        VelteVia.BackgammonSceneID.WebSceneID(SceneManager.Instance), "url",
                      WebServerEnvironment.Page.Signup());
                    break;
                case TCPIPRError.Reason.NO_RECONNECT:
                    tcpip.StopProcess();
                    break;
                default:
                    // Any other error ends the game as a disconnect loss after 0.3 s.
                    this.DelayAction(
                        () => backgammon.Lose(1.0f, Backgammon.ResultReason.DISCONNECT, Backgammon.GameResult.LOSE),
                        0.3f);

                    break;
            }
        }
        else if (TCPIPRRegisterCancelOK.IsYourJson(json))
        {
            // Confirmation of the cancelled registration returns to the opening scene at once.
            SceneManager.Instance.LoadNewScene( VelteVia.BackgammonSceneID.OpeningSceneID(SceneManager.Instance));
        }
        else
        {
        }
    }

    public virtual void DidReceiveLine(string text) {
        _DidReceiveLine(text);
    }

    public virtual void StartConnect() {
        startModalView.SetState("Now Connecting...");
    }

    public virtual void WillReconnect() {
        gref.WhiteConnectionStateSprite.SetActive(true);
    }

    public virtual void DidReconnect()
    {
        gref.WhiteConnectionStateSprite.SetActive(false);
    }

    public virtual void DidConnect()
    {
        startModalView.SetState( "Now Matching..." );
    }

    /// <summary>
    /// Before a game, a disconnect offers a reconnect; after the game, it is ignored; during the
    /// game, it is a disconnect loss.
    /// </summary>
    public virtual void DidDisconnect() {
        if(IsResultReceived) return;

        if (backgammon.gameState == Backgammon.GameState.None) {
            ShowReconnectAlert();
        } else if (backgammon.gameState == Backgammon.GameState.AfterGame)
        {
        } else
        {
            SingletonMonoBehaviour<Adverse>.Instance.SendEvent(Adverse.MyCustomEvent.GameEnd);
            backgammon.Lose(1.0f, Backgammon.ResultReason.DISCONNECT, Backgammon.GameResult.LOSE);
        }
    }

    public virtual void DidFailFirstConnect()
    {
        if (backgammon.gameState == Backgammon.GameState.None)
        {
            ShowReconnectAlert();
        }
    }

    /// <summary>
    /// Reconnect reloads the game scene in network mode; the other button leaves through GameEnd.
    /// </summary>
    private void ShowReconnectAlert()
    {
        var alert = new Alert();
        alert.Show("Network error", "Would you like to reconnect?", new string[] { "Reconnect", "Top" }, index =>
                   {
            if (index == 0) SceneManager.Instance.LoadNewSceneWithReplacing(
                VelteVia.BackgammonSceneID.GameSceneID(SceneManager.Instance),
                GameSceneSwitcher.SceneTypeKey, GameSceneSwitcher.SceneType.NETWORK);
            else GameEnd();
        });
    }

    /// <summary>
    /// Registers with a code made by encrypting the nonce and the session. The code is sent with
    /// the scene's game_mode and the matching id when the scene has one.
    /// </summary>
    protected virtual void SendRegister(string nonce, bool reconnect)
    {
        var sceneInfo = SceneManager.Instance.nowSceneInfo;
        string session = LoginInfo.Instance.session;
        string code = WebServerEnvironment.App.Encrypt(nonce + session);
        string game_mode = sceneInfo["game_mode"] as string;

        TCPIPSRegister send = new TCPIPSRegister(code, game_mode, reconnect);

        if (sceneInfo.ContainsKey("matching_id"))
        {
            send.Add("matching_id", sceneInfo["matching_id"] as string);
        }

        tcpip.Send(send, false);
    }


    #endregion


    protected override void ShowWhitePlayerInfo()
    {
        var alert = new AlertWithImage();
        alert.Show("WhiteUserInfo",
            WhiteUser.Description(), new string[] { "Close" }, index => { });
        alert.SetTexture(WhiteUser.AvatorTexture);
    }

    protected override void ShowBlackPlayerInfo()
    {
        var alert = new AlertWithImage();
        alert.Show("BlackUserInfo",
            BlackUser.Description(), new string[] { "Close" }, index => { });
        alert.SetTexture(BlackUser.AvatorTexture);
    }

    /// <summary>
    /// Waits 0.2 s beyond preActionTime, at least 0.01 s. Example: preActionTime 1 s ahead of now
    /// gives 1.2 s.
    /// </summary>
    protected float EndViewShowTime()
    {
        return Mathf.Max(0.2f - (Time.realtimeSinceStartup - preActionTime), 0.01f);
    }

    /// <summary>
    /// While connected, the cancel is sent and the scene falls back to the opening scene after 5 s
    /// if no game has started by then. Without a connection, it leaves at once.
    /// </summary>
    protected override void RegisterCancel()
    {
        GameBGM.SoundEffect().PlayCancel();

        if (tcpip.IsConnect())
        {
            tcpip.Send(new TCPIPSRegisterCancel(), true);
            this.DelayAction(() =>
            {
                if (backgammon.gameState == Backgammon.GameState.None)
                {
                    SceneManager.Instance.LoadNewScene(
                         VelteVia.BackgammonSceneID.OpeningSceneID(SceneManager.Instance));
                }
            }, 5.0f);
        }
        else
        {
            SceneManager.Instance.LoadNewScene(
                 VelteVia.BackgammonSceneID.OpeningSceneID(SceneManager.Instance));
        }
    }

    public override void Start()
    {
        base.Start();

        tcpip.Initialize();
    }

    /// <summary>
    /// On Android, the back key cancels the registration while matching.
    /// </summary>
    private void Update()
    {
        if (Application.platform == RuntimePlatform.Android
            && Input.GetKeyDown(KeyCode.Escape) && backgammon.gameState == Backgammon.GameState.None)
        {
            RegisterCancel();
        }
    }

    /// <summary>
    /// Pausing the app while still matching cancels the registration as well.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            if (backgammon != null && backgammon.gameState == Backgammon.GameState.None)
            {
                RegisterCancel();
            }
        }
    }

	#region count down

	protected void TurnCountDownReset(bool you)
	{
		if (you)
		{
			gref.WhiteCountDown.CountDownReset();
		}
		else
		{
			gref.BlackCountDown.CountDownReset();
		}
	}

	/// <summary>
	/// The player's clock calls DidTimeout when it runs out; the opponent's clock has no callback.
	/// </summary>
	protected void CountDownStart(bool you)
	{
        base.CountDownStart();
	    if (you)
	    {
	        gref.WhiteCountDown.CountDownStart(() => DidTimeout());
	    }
	    else
	    {
	        gref.BlackCountDown.CountDownStart(null);
	    }
	}

	protected override void CountDownStart()
	{
		CountDownStart(backgammon.IsYourUseTime);
	}

	/// <summary>
	/// Both clocks are stopped if they are running.
	/// </summary>
	protected override void CountDownEnd()
	{
		base.CountDownEnd();
		if(gref.BlackCountDown.counting){
			gref.BlackCountDown.CountDownStop();
		}

		if(gref.WhiteCountDown.counting){
		gref.WhiteCountDown.CountDownStop();
		}
	}
    

	/// <summary>
	/// On the player's turn, the base countdown time is used; otherwise the backgammon's current
	/// time is.
	/// </summary>
	protected override float CountDownTime()
	{
        if (backgammon.IsYourTurn)
            return base.CountDownTime();
        else
            return backgammon.CurrentTime;
	}

    /// <summary>
    /// Stores the bet and shows it in short form with a dollar sign.
    /// </summary>
    private void updateCurrentBet(int value) {
        currentBet = value;
        var bet_string = GameMoneyManager.ShortRepresentation(value);
        gref.CurrentBetLabel.GetComponent<UILabel>().text = "Cur. Bet";
        gref.CurrentBetValue.GetComponent<UILabel>().text = "$" + bet_string;
    }

	#endregion
}
