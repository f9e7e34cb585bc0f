/*
 * Drives one die on the board: a 3D model that plays a roll animation, and a flat plane that shows
 * the settled face, moved between throw and rest spots with iTween. A throw snaps the die to its
 * start, starts the roll and tweens it to its spot. Stop then turns the model to the face, fades
 * it out and shows the plane. Requests that arrive mid-move are deferred: Stop waits in stopAction
 * until GoPositionEnd, while highlights and Erase actions are chained onto EndRollAction, which
 * runs once after Stop's rotation finishes.
 */
using UnityEngine;
using System.Collections;
using System;
using VelteVia;

public class DiceEffect : MonoBehaviour
{
    public GameObject MoveGameObject;
    public BoardCoordinate board;
    public bool left;
    [SerializeField]
    GameObject modelGameObject;
    [SerializeField]
    Transform planeTransform;
    [SerializeField]
    MeshRenderer modelMesh;
    [SerializeField]
    MeshRenderer planeMesh;
    [SerializeField]
    Animation modelAnimation;
    Material modelMaterial;
    Material planeMaterial;
    public Texture2D DiceBlack;
    public Texture2D DiceWhite;
    public Texture2D DicePlaneBlack;
    public Texture2D DicePlaneWhite;
    /// <summary>
    /// Delay from a throw to its Stop in RollAndStop. gomoveTime is the throw's travel time and
    /// backmoveTime the return in Dismiss.
    /// </summary>
    float time = 0.3f;
    float backmoveTime = 1.5f;
    float gomoveTime = 0.3f;
    int n;
    public System.Action EndRollAction;
    /// <summary>
    /// Id of the persistent highlight in BoardEffect, or -1 when there is none.
    /// </summary>
    int highlightID = -1;
    /// <summary>
    /// An Erase that comes before Start stores its action in onStartAction for Start to run.
    /// </summary>
    bool isStartCalled;
    System.Action onStartAction;
    bool isBlack;
    public bool StartBlack;
    public ParticleSystem HelloParticleSystem;
    bool isGoingPosition;
    /// <summary>
    /// Set while the die returns to the throw spot. It blocks highlights and repeats of the return
    /// sound.
    /// </summary>
    bool isDismissing;
    System.Action stopAction;
    /// <summary>
    /// True while Stop's fade owns the model's alpha, so the Erase variants leave the model colour
    /// alone.
    /// </summary>
    bool modelFading;
    public bool IsAceEffect;

    GameSoundEffect gameSoundEffect
    {
        get { return GameBGM.SoundEffect(); }
    }

    public GameObject BaseGameObject
    {
        get
        {
            // Tweens move MoveGameObject when it is assigned, otherwise this object.
            return MoveGameObject == null ? gameObject : MoveGameObject;
        }
    }

    public int Number
    {
        get { return n; }
        set { n = value; }
    }

    Material material
    {
        get { return renderer.material; }
    }

    public bool IsBlack
    {
        get { return isBlack; }
        set { isBlack = value; }
    }

    public void SetBlackTexture(bool isBlack)
    {
        // Any current highlight is removed before the colours change.
        highlight(false);
        this.isBlack = isBlack;
        var diceTexture = isBlack ? DiceBlack : DiceWhite;
        var planeTexture = isBlack ? DicePlaneBlack : DicePlaneWhite;
        modelMaterial.mainTexture = diceTexture;
        planeMaterial.mainTexture = planeTexture;
    }

    public void Show()
    {
        planeMesh.enabled = true;
    }

    public void Hide()
    {
        modelMesh.enabled = false;
        planeMesh.enabled = false;
    }

    void Awake()
    {
        // Each renderer gets its own material copy, so texture and colour changes affect only this
        // die.
        modelMaterial = modelMesh.material;
        planeMaterial = planeMesh.material;
        // At rest only the plane is visible. The model appears only while rolling.
        modelMesh.enabled = false;
        planeMesh.enabled = true;
    }

    void Start()
    {
        isStartCalled = true;
        if (onStartAction != null)
        {
            onStartAction();
            onStartAction = null;
        }
    }

    public void ResetStatus()
    {
        iTween.Stop(modelGameObject);
        iTween.Stop(BaseGameObject);
    }

    public void HighlightDefaultOff()
    {
        // Suppresses highlights and the next return sound without moving the die.
        isDismissing = true;
    }

    public void Dismiss()
    {
        // The return sound plays only on the first Dismiss since the last GoPosition.
        if (gameSoundEffect && !isDismissing)
        {
            gameSoundEffect.ReturnRollDice();
        }
        isDismissing = true;
        Invoke("Roll",0f);
        iTween.MoveTo(BaseGameObject, board.WorldPositionOfThrow(isBlack), backmoveTime);
    }

    public void GoPosition(Vector3 position)
    {
        // isGoingPosition stays true until GoPositionEnd, the tween's completion callback on this
        // object.
        isDismissing = false;
        isGoingPosition = true;
        var hash = new Hashtable();
        hash.Add("oncomplete", "GoPositionEnd");
        hash.Add("oncompletetarget", gameObject);
        hash.Add("time", gomoveTime);
        hash.Add("position", position);
        iTween.MoveTo(BaseGameObject, hash);

        // The ace trail runs from the current position to the target over 0.25 s.
        if (IsAceEffect)
        {
            SingletonMonoBehaviour<BoardEffect>.Instance.Set(BoardEffect.Type.AceEffect, gameObject.transform.position, position,
																UnityEngine.Color.white ,0.25f, 0.25f);
        }
    }

    public void GoPosition(bool isBlack)
    {
        GoPosition(board.WorldPositionOfDice(left, isBlack));
    }

    void GoPositionEnd()
    {
        // A Stop that came during the move runs now, once.
        isGoingPosition = false;
        if (stopAction != null)
        {
            stopAction();
            stopAction = null;
        }
    }

    public void GoPositionNoAnime(bool isBlack)
    {
        // Snaps straight to the rest spot, with no completion callback and no change to the flags.
        iTween.Stop(BaseGameObject);
        BaseGameObject.transform.position = board.WorldPositionOfDice(left, isBlack);
    }

    public void RollAndStop(int num)
    {
        n = num;
        ThrowDice();
        // Stop runs time seconds later. If the die is still moving then, the stop is queued until
        // the move ends.
        Invoke("Stop", time);
    }

    public void RollAndStop(Vector3 start, Vector3 end, int num)
    {
        n = num;
        ThrowDice(start, end);
        Invoke("Stop", time);
    }

    void Stop()
    {
        Stop(n);
    }

    public void ThrowDice(Vector3 start, Vector3 end)
    {
        if (gameSoundEffect)
        {
            gameSoundEffect.PlayRollDice();
        }
        iTween.Stop(BaseGameObject);
        BaseGameObject.transform.position = start;
        modelMaterial.color = new Color(1, 1, 1, 1);
        Invoke("Roll",0f);
        GoPosition(end);
    }

    public void ThrowDice()
    {
        ThrowDice(board.WorldPositionOfThrow(isBlack), board.WorldPositionOfDice(left, isBlack));
    }

    public void TmpHighlight(float time = 1)
    {
        // The outline square is the die's world width plus half the line width. For a width of 1
        // that gives 1.1 with a 0.2 line. The effect removes itself and is not tracked by
        // highlightID.
        var scale = board.WorldDiceSize().x;
        var lw = 0.2f;
        var color = new Color(0.7215686f, 0, 1, 1);
        SingletonMonoBehaviour<BoardEffect>.Instance.Set(
            BoardEffect.Type.RectEffect, transform.position, time, true, new Vector3(scale + lw / 2f, scale + lw / 2f, 1), color, lw);
    }

    public void highlight(bool h)
    {
        if (h)
        {
            var scale = board.WorldDiceSize();
            var diceScale = scale.x;
            // Example: for a die width of 1, the square side is 1.06 with a 0.12 line.
            var lw = 0.12f;
            var color = new Color(96f / 255f, 151f / 255f, 142f / 255f, 1);
            highlight(false);
            // It clears again when it runs, because it may run later, after another highlight was
            // made.
            Action hAction = () =>
            {
                highlight(false);
                highlightID = SingletonMonoBehaviour<BoardEffect>.Instance.Set(
                    BoardEffect.Type.RectEffect, transform.position, 1f, false, new Vector3(diceScale + lw / 2f, diceScale + lw / 2f, 1), color, lw);
            };
            // A dismissing die gets no highlight. A moving die gets it after EndRollAction's
            // earlier work, once the roll settles. Otherwise it shows now. It is not
            // auto-destroyed, so it stays until highlight(false) erases it by id.
            if (isDismissing)
            {
            }
            else if (isGoingPosition)
            {
                var ea = EndRollAction;
                EndRollAction = () =>
                {
                    if (ea != null)
                    {
                        ea();
                    }
                    hAction();
                };
            }
            else
            {
                hAction();
            }
        }
        else
        {
            if (highlightID != -1)
            {
                // BoardEffect removes it a frame later, but the id is forgotten at once.
                SingletonMonoBehaviour<BoardEffect>.Instance.Erase(highlightID, 0);
                highlightID = -1;
            }
        }
    }

    void OnDestroy()
    {

    }

    public void Roll()
    {
        modelAnimation["dice_roll"].speed = 3;
        modelAnimation.Play("dice_roll");
        modelMesh.enabled = true;
        planeMesh.enabled = false;
    }

    void ShowPlaneMesh()
    {
        planeMesh.enabled = true;
    }

    void OnRollComplete()
    {
        modelFading = false;
        modelMesh.enabled = false;
        // The model is hidden before its alpha is reset, so the next roll starts opaque without a
        // visible flash.
        modelMaterial.color = new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// Euler angles that turn the model to show faces 1 to 6. Any other number gives no rotation.
    /// </summary>
    public Vector3 rotateVector(int num)
    {
        switch (num)
        {
            case 1:
                return new Vector3(0, 180, 0);
            case 2:
                return new Vector3(-90, 90, 90);
            case 3:
                return new Vector3(-90, 90, 180);
            case 4:
                return new Vector3(270, 90, 0);
            case 5:
                return new Vector3(-90, 0, 0);
            case 6:
                return new Vector3(0, 0, 180);
            default:
                return Vector3.zero;
        }
    }

    Vector2 GetPlaneTextureOffset(int num)
    {
        // Picks a cell of the plane texture. x steps by thirds for faces 1 to 3 and again for 4 to
        // 6, which sit at a higher y; the black set uses slightly shifted y values. Face 0 and
        // unknown numbers give no offset.
        if (isBlack)
        {
            switch (num)
            {
                case 0:
                    return Vector2.zero;
                case 1:
                    return new Vector2(0, -0.004f);
                case 2:
                    return new Vector2(0.3333f, -0.004f);
                case 3:
                    return new Vector2(0.6667f, -0.004f);
                case 4:
                    return new Vector2(0, 0.663f);
                case 5:
                    return new Vector2(0.3333f, 0.663f);
                case 6:
                    return new Vector2(0.6667f, 0.663f);
            }
        }
        else
        {
            switch (num)
            {
                case 0:
                    return Vector2.zero;
                case 1:
                    return new Vector2(0, 0);
                case 2:
                    return new Vector2(0.3333f, 0);
                case 3:
                    return new Vector2(0.6667f, 0);
                case 4:
                    return new Vector2(0, 0.6667f);
                case 5:
                    return new Vector2(0.3333f, 0.6667f);
                case 6:
                    return new Vector2(0.6667f, 0.6667f);
            }
        }
        return Vector2.zero;
    }
    Vector2 GetPlaneAlphaMapOffset(int num)
    {
        // Faces 1 to 6 all share one alpha-map offset, which differs from the zero offset used for
        // 0 and any other number.
        switch (num)
        {
            case 0: return Vector2.zero;
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
                return new Vector2(0.6667f, 0.6667f);
        }
        return Vector2.zero;
    }

    void SetPlaneTransform(int num)
    {
        // The plane's rotation is reset to a fixed 180° about y whatever the face. Only the
        // texture offset depends on num.
        Quaternion rot = Quaternion.Euler(new Vector3(0, 180, 0));
        planeTransform.localRotation = rot;
        planeMaterial.SetTextureOffset("_MainTex", GetPlaneTextureOffset(num));
    }

    public void Stop(int num)
    {
        if (gameSoundEffect)
        {
            gameSoundEffect.StopRollDice();
        }
        // n is updated at once, even if the visual stop is deferred.
        n = num;
        Action onstop = () =>
        {
            modelAnimation.Stop();
            var hash = new Hashtable();
            if (EndRollAction != null)
            {
                // The completion hook is attached only if EndRollAction is set when the stop
                // actually runs.
                hash.Add("oncomplete", "MoveCompleteHandler");
                hash.Add("oncompletetarget", gameObject);
            }
            // Timeline over 0.2 s: the rotation takes 0.16 s and the model fade 0.12 s. The plane
            // is shown at 0.08 s, and the model is hidden and reset at 0.2 s.
            var moveTime = 0.2f;
            hash.Add("time", moveTime * 0.8f);
            hash.Add("rotation", rotateVector(num));
            SetPlaneTransform(num);
            iTween.RotateTo(modelGameObject, hash);

            var hash2 = new Hashtable();
            hash2.Add("time", moveTime * 0.6f);
            hash2.Add("alpha", 0f);
            hash2.Add("easetype", iTween.EaseType.easeInQuint);
            modelFading = true;
            iTween.FadeTo(modelGameObject, hash2);
            Invoke("ShowPlaneMesh", moveTime * 0.4f);
            Invoke("OnRollComplete", moveTime * 1f);
        };
        // During a move the stop waits in stopAction for GoPositionEnd, and a newer Stop replaces
        // an older queued one.
        if (isGoingPosition)
        {
            stopAction = onstop;
        }
        else
        {
            onstop();
        }
    }

    void MoveCompleteHandler()
    {
        // Checked again because the action may have been cleared after the tween was scheduled.
        if (EndRollAction != null)
        {
            complete();
        }
    }

    void complete()
    {
        EndRollAction();
        EndRollAction = null;
    }

    public void Fadeout()
    {
        var hash = new Hashtable();
        // Replaces any pending EndRollAction, so queued highlights or Erase actions are dropped.
        // The object is destroyed when the 0.5 s fade completes.
        EndRollAction = () =>
        {
            Destroy(gameObject);
        };
        hash.Add("oncomplete", "MoveCompleteHandler");
        hash.Add("time", 0.5f);
        hash.Add("alpha", 0f);
        iTween.FadeTo(gameObject, hash);
    }

    public void Erase(System.Action onStartAction)
    {
        // Only the latest action is kept. If Start has not run yet, Start will execute it.
        this.onStartAction = onStartAction;
        if (isStartCalled)
        {
            // While moving, the action is chained after EndRollAction and is read from
            // onStartAction only when it runs, so a later Erase call replaces it.
            if (isGoingPosition)
            {
                var ea = EndRollAction;
                EndRollAction = () =>
                {
                    if (ea != null)
                    {
                        ea();
                    }
                    if (this.onStartAction != null)
                    {
                        this.onStartAction();
                        this.onStartAction = null;
                    }
                };
            }
            else
            {
                this.onStartAction();
                this.onStartAction = null;
            }
        }
    }

    public void EraseHalf()
    {
        // No number has been rolled yet, so there is nothing to mark.
        if (n == 0)
            return;
        Erase(() =>
        {
            // Uses the shared face alpha-map offset with the plane fully opaque.
            planeMaterial.SetTextureOffset("_AlphaMap", GetPlaneAlphaMapOffset(n));
            planeMaterial.color = new Color(1, 1, 1, 1);
            if (!modelFading)
            {
                modelMaterial.color = new Color(1, 1, 1, 1);
            }
        });
    }

    public void EraseFull()
    {
        Erase(() =>
        {
            planeMaterial.SetTextureOffset("_AlphaMap", GetPlaneAlphaMapOffset(0));
            // Half transparency for both plane and model. The model is skipped while Stop's fade
            // controls it.
            planeMaterial.color = new Color(1, 1, 1, 0.5f);
            if (!modelFading)
            {
                modelMaterial.color = new Color(1, 1, 1, 0.5f);
            }
        });
    }

    public void EraseNone()
    {
        Erase(() =>
        {
            // Zero alpha-map offset and full opacity, so the die appears normal.
            planeMaterial.SetTextureOffset("_AlphaMap", GetPlaneAlphaMapOffset(0));
            planeMaterial.color = new Color(1, 1, 1, 1);
            if (!modelFading)
            {
                modelMaterial.color = new Color(1, 1, 1, 1);
            }
        });
    }
}
