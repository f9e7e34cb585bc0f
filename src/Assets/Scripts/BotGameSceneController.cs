/*
 * Runs a practice backgammon game in which the user plays White against a bot. Start-up turns on
 * White as the player, loads the bot's size text and weight bytes from streaming assets, and then
 * starts the opening roll. On each change of turn the bot chooses to double or roll, and
 * `BotEnumMove` computes its move off the main thread before applying it one step at a time. Bot
 * doubles, takes and passes are handled in the same callbacks, separated by short delays. The
 * clock is disabled, so every time-based loss value is zero.
 */
using UnityEngine;
using System.Collections;
using CielaSpike;
using BackgammonAI;

public class BotGameSceneController : GameSceneController {
    /// <summary>
    /// Shortest gap, in seconds, kept between successive bot moves passed to the base `DidMove`.
    /// </summary>
    private float BOT_FROM_ROLL_TO_MOVE_DELAY = 0.5f;
    /// <summary>
    /// Pause after the bot's last step before its turn is handed back.
    /// </summary>
    private float BOT_FROM_MOVE_TO_END_DELAY  = 1.5f;
    /// <summary>
    /// Real time of the last bot move that was scheduled; `GameStart` sets it first.
    /// </summary>
    private float lastMoveTime;
    /// <summary>
    /// Stays null until `LoadBot` finishes, so no turn logic may reach the bot before then.
    /// </summary>
    private BackgammonBot bot = null;
    public int Level;
    /// <summary>
    /// Resigning ends the game as a loss with reason `RESIGN` and a zero time argument.
    /// </summary>
    public override void Menu()
    {
        DismissMenu();
        Menu(() => {
            backgammon.Lose(0.0f, Backgammon.ResultReason.RESIGN, Backgammon.GameResult.LOSE);
        });
    }
    protected override void Menu(System.Action okAction)
    {
        // A disabled controller shows no dialog.
        if (enabled == false) {
            return;
        }
        DismissMenu();
        Alert alert = new Alert();
        var mes = "Do you want to resign? Charges will be calculated based on the highest amount possible of the current situation.";
        alert.Show("Resign",mes, new string[]{"OK", "Cancel"}, (index) => {
            // Button index 0 is "OK"; "Cancel" does nothing.
            if(index == 0) okAction();
        });
    }
    public override void DidMove(Backgammon backgammon, Backgammon.MoveInfo info)
    {
        if (backgammon.IsYourUseTime) {
            base.DidMove(backgammon, info);
        } else {
            // Example: if the last bot move was at 10.0 s and this one arrives at 10.2 s, it is
            // delayed 0.5 s; at 10.7 s it runs at once.
            var delay = Time.realtimeSinceStartup - lastMoveTime < BOT_FROM_ROLL_TO_MOVE_DELAY ? BOT_FROM_ROLL_TO_MOVE_DELAY : 0;
            this.DelayAction(() => {
                base.DidMove(backgammon, info);
            }, delay);
            // Records when the move was scheduled, not when it will run.
            lastMoveTime = Time.realtimeSinceStartup;
        }
        DismissAllEffect(true);
    }
    public override void DidStartGame(Backgammon backgammon, int whiteDice, int blackDice, int[] automaticDoubleDices)
    {
        base.DidStartGame(backgammon, whiteDice, blackDice, automaticDoubleDices);
        VelteVia.SingletonMonoBehaviour<NoticeManager>.Instance.SetState("practice");
        Texture tex; string name; int rating = 0;
        // Each band sets the bot's avatar, display name and shown rating; levels of zero or below
        // fall into the last branch.
        if (Level > 99) {
            tex = (Texture)Resources.Load("practice_hard");
            rating = 1400;
            name = "Hard PRA APE003";
        }
        else if (Level > 0 && Level < 99) {
            tex = (Texture)Resources.Load("practice_normal");
            rating = 1200;
            name = "Normal PRA APE002";
        }
        else {
            tex = (Texture)Resources.Load("practice_easy");
            rating = 1000;
            name = "Easy PRA APE001";
        }
        SetWhiteName(CurrentUser.Instance.Name);
        SetWhiteTexture(CurrentUser.Instance.AvatorTexture);
        SetBlackName(name);
        SetBlackTexture(tex);
        // -1 for White hides the user's rating.
        SetWhiteRating(-1);
        SetBlackRating(rating);
    }
    public override void WillChangeTurn(Backgammon backgammon, bool isYourTurnEnd)
    {
        base.WillChangeTurn(backgammon, isYourTurnEnd);
    }
    /// <summary>
    /// Converts who may double into the integer code the bot expects: 0 for either side, 1 for
    /// Black, 2 for White, and -1 otherwise.
    /// </summary>
    public int botRightToDouble() {
        switch (backgammon.rightToDouble)
        {
            case Backgammon.RightToDouble.EVERY:
                return 0;
            case Backgammon.RightToDouble.BLACK:
                return 1;
            case Backgammon.RightToDouble.WHITE:
                return 2;
        }
        return -1;
    }
    public override void DidChangeTurn(Backgammon backgammon, bool isYourTurnBegin)
    {
        // Dice for the new turn are set in the engine before any roll is shown.
        var d = GetDice();
        backgammon.SetDice(d[0], d[1]);
        dice0.Dismiss();
        dice1.Dismiss();
        DismissAllEffect(true);
        UpdateUndoButtonStatus();
        UpdateChangeTurnButtonStatus(false);
        if (isYourTurnBegin) {
            ShowDecideDouble();
        } else {
            this.DelayAction(() => {
                // After 0.5 s the bot decides from both sides' positions whether to double or to
                // roll.
                if(bot.RollOrDouble (backgammon.Blacks, backgammon.Whites, botRightToDouble(), 1) == "double") {
                    backgammon.Double(0);
                } else {
                    backgammon.Roll(0);
                }
            }, 0.5f);
        }
        UpdateAllPieceDisable();
    }
    
    public override void DidSetDice(Backgammon backgammon, int d0, int d1)
    {

    }
    
    public override void DidRoll(Backgammon backgammon)
    {
        UpdateChangeTurnButtonStatus();
        DiceRoll();
        DismissDecideDouble(null);
    }
    
    public override void DidDouble(Backgammon backgammon, bool isNextRightBlack, int nextRate)
    {
        DidDoubleCommonAction();
        // The cube moves toward the side that now holds the right to double, with its new rate.
        if (isNextRightBlack) {
            doublingDice.MoveTopAndChangeRate(nextRate, true);
        } else {
            doublingDice.MoveBottomAndChangeRate(nextRate, true);
        }
        DismissDecideDouble(null);
        
        // If it is not the user's turn, the bot has doubled and the user chooses; otherwise the
        // user has doubled and the bot answers after 1.5 s.
        if (!backgammon.IsYourTurn) {
            ShowDecideDoubleTakeOrPass();
        } else {
            this.DelayAction(() => {
                if(bot.TakeOrPass(backgammon.Blacks, backgammon.Whites, botRightToDouble()) == "take") {
                    backgammon.TakeDouble(0);
                } else {
                    // When the bot passes, a pass notice and a mask are shown, and the game ends
                    // 1.5 s later with reason `PASS`.
                    GetFadeSprite("cause_pass_w", false, 1).GetComponent<FadeInOut>().transform.position = new Vector3(-0.1f, 0, -1);
                    ShowMaskPanel(0, 1, null);                    
                    this.DelayAction(() => {
                        backgammon.Lose(0, Backgammon.ResultReason.PASS, Backgammon.GameResult.WIN);
                    }, 1.5f);
                }
            }, 1.5f);
        }
    }
    
    public override void DidTapDoubleDice(DoublingDice dice)
    {
        // A rate of 64 or more blocks further doubling and shows an alert in its place.
        if (backgammon.Rate > 63) {
            Alert alert = new Alert();
            var mes = "You can't double anymore.";
            alert.Show("Double", mes, new string[]{"OK"}, null);            
        } else {
            base.DidTapDoubleDice(dice);
        }
    }
    
    public override void DoublePass()
    {
        if (enabled == false) {
            return;
        }
        // `CountDownTime` is always 0 here, so a pass carries no time.
        backgammon.Lose(CountDownTime(), Backgammon.ResultReason.PASS, Backgammon.GameResult.LOSE);
    }
    
    protected override void DidGameSetting() {
        gref.startModalView.gameObject.SetActive(true);
        backgammon.PlayerToPlayerGame = true;
        backgammon.playerSide = Backgammon.PlayerSide.White;
        // Started by name, so the coroutine must keep the name `LoadBot`.
        StartCoroutine("LoadBot");
        gref.BlackCountDown.gameObject.SetActive(false);
        gref.WhiteCountDown.gameObject.SetActive(false);        
    }
    
    private IEnumerator LoadBot() {
        var sizePath   = Application.streamingAssetsPath + "/size.txt";
        var weightPath = Application.streamingAssetsPath + "/weight.bin";
        WWW sizeWWW = new WWW(sizePath);
        // Each `WWW` request is yielded until it completes, so both files are read before the bot
        // is built.
        yield return sizeWWW;
        var sizeTxt = sizeWWW.text;
        
        WWW weightWWW = new WWW(weightPath);
        yield return weightWWW;
        var weightBytes = weightWWW.bytes;
        
        // The bot is built before the start modal closes, because `GameStart` leads to turns that
        // call the bot.
        bot = new TDGammonBot(weightBytes, sizeTxt, Level);
        gref.startModalView.Dismiss(() => {
            GameStart();            
        });
        yield return 0;
    }
    private int BotRating() {
        return 1000 + Level * 4;
    }
    private void GameStart() {
        isAce = false;
        lastMoveTime = Time.realtimeSinceStartup;
        UpdateAllPieceDisable();
        
        SetWhiteMessage(null);
        SetBlackMessage(null);
        
        SetWhiteLevel(-1);
        SetBlackLevel(-1);
        SetWhiteStreak(-1);
        SetBlackStreak(-1);
        SetWhiteRating(-1);
        SetBlackRating(-1);
        backgammon.playerSide = Backgammon.PlayerSide.White;
        var dice = GetDice();
        while(dice[0] == dice[1]) dice = GetDice();
        StartGames0(dice[0], dice[1]);
    }
    
    protected override void DidRollAnimation() {
        if(!backgammon.IsYourTurn) {
            UpdateAllPieceDisable();            
            // The coroutine starts on a worker thread so that the bot's search does not stall the
            // frame.
            this.StartCoroutineAsync(BotEnumMove()); 
        }
        else {
            UpdateAllTurnedPieceEnable();
            UpdateChangeTurnButtonStatus();
        }
    }

    IEnumerator BotEnumMove()
    {
        // This runs off the main thread; the jump that follows returns to Unity's thread before
        // the board is touched.
        var move = bot.GetMove(backgammon.Blacks, backgammon.Whites, backgammon.Dice);
        yield return Ninja.JumpToUnity;
        // The move string holds space-separated steps, each applied 0.3 s after the one before.
        var moveStrings = move.Split (' ');
        for (int i = 0; i < moveStrings.Length; i++)
        {
            yield return new WaitForSeconds(0.3f);
            backgammon.Move (moveStrings [i]);

        }
        yield return new WaitForSeconds(BOT_FROM_MOVE_TO_END_DELAY);
        backgammon.ChangeTurn(0);
        yield return null;
    }
    
    private void randomMove() {
        // Lets the engine make a random move, then ends the turn after the usual move-to-end
        // delay.
        backgammon.RandomMove();
        this.DelayAction(() => {
            backgammon.ChangeTurn(0.0f);
        }, BOT_FROM_MOVE_TO_END_DELAY);
    }
    
    protected void StartGames0(int d0, int d1) {
        backgammon.StartGames (d0, d1);
        SetStartGameBoard(() => {
            // The dice roll is started by name 0.3 s after the opening board has been laid out.
            Invoke ("startDiceRoll", 0.3f);
        });
    }
    
    public override void DidEndGame(Backgammon backgammon, Backgammon.GameResult blackResult, Backgammon.GameResult whiteResult, Backgammon.ResultReason reason, Backgammon.ResultKind kind, int double_rate, int final_rate)
    {
        ShowGameEnd((obj) => {
            obj.SetDataComplete();
            if(kind == Backgammon.ResultKind.UNDECIDED) {
                // An undecided result becomes the largest resign type possible for the side whose
                // time is in use.
                kind = backgammon.PossibleMaxResignType(backgammon.IsUseBlackTime);                
            }
            
            // Points equal the multiplier for the result kind times the cube's doubling rate;
            // White's result is reported because the user plays White.
            obj.totalPoint = Backgammon.GetRate(kind) * double_rate;
            obj.isBot = true;
            obj.result = whiteResult;
            obj.reason = reason;
            obj.kind = kind;
        });
    }
    
    protected override void UpdateAllTurnedPieceEnable()
    {
        if (backgammon.IsYourTurn) {
            base.UpdateAllTurnedPieceEnable();
        } else {
            UpdateAllPieceDisable();
        }
    }
    
    protected override void UpdateChangeTurnButtonStatus()
    {
        base.UpdateChangeTurnButtonStatus ();
        // Hides the change-turn button on the bot's turn even when the base logic showed it.
        if (ChangeTurnButton.gameObject.activeSelf && !backgammon.IsYourTurn) {
            ChangeTurnButton.gameObject.SetActive(false);
        }
    }
    
    protected override void UpdateUndoButtonStatus()
    {
        if (enabled == false || UndoButton == null) {
            return;
        }
        
        // Undo is offered only on the user's turn.
        if (backgammon.IsYourTurn) {
            UndoButton.gameObject.SetActive(true);
            base.UpdateUndoButtonStatus();
        } else {
            UndoButton.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Empty, so no clock runs in bot games.
    /// </summary>
    protected override void CountDowning()
    {}
    
    protected override float CountDownTime()
    {
        return 0.0f;
    }
}
