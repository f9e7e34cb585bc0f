// The game scene's objects, set up with the scene, that the game controllers and GameSceneSwitcher reach.
using UnityEngine;

/// <summary>
/// Holds no logic: every field is public, so Unity serializes it and it can be wired up in the
/// editor, and every component that reads this one sees the same objects.
/// </summary>
public class GameSceneReferences : MonoBehaviour {
	public GameObject[] ActiveObjectsOnlyWatching;
	public GameObject[] NonactiveObjectsOnlyWatchingFromStart;
	public GameObject[] DeactiveObjectsOnStart;
	public GameObject[] DeactiveObjectsTillStartGame;

	/// <summary>
	/// Typed as UIButton rather than GameObject, so a reader can switch a button's isEnabled
	/// without a GetComponent call.
	/// </summary>
	public UIButton BestActionButton;
	public UIButton BestSuggestButton;
	public UIButton RollButton;
	public UIButton DoubleButton;

	/// <summary>
	/// A field typed by a component only accepts an object that carries that component, so
	/// EndModalPrefab needs an EndModalView and startModalView a StartModalView.
	/// </summary>
	public EndModalView EndModalPrefab;
	public StartModalView startModalView;
	public GameObject DicePrefab;
	public GameObject TesujiPrefab;

	/// <summary>
	/// One TurnCountDown per side: each keeps its own seconds left across CountDownStop and
	/// CountDownStart, and refills from timeLimit only after CountDownReset or once it has reached
	/// zero.
	/// </summary>
	public TurnCountDown WhiteCountDown;
	public TurnCountDown BlackCountDown;

	public UISprite NoContactSprite;
	public UISprite NoContactSpriteLeft;

	public GameObject Anchor;
	public GameObject ResignButton;
	public GameObject MenuObjects;
	public GameObject ModalUIPanelGameObject;
	/// <summary>
	/// This label and the others below are held as GameObjects, so a reader must fetch the UILabel
	/// from each before it can set the text.
	/// </summary>
	public GameObject PlayerMoneyLabel;
	public GameObject NewsLabel;
	public GameObject SuggestMeter;
	public GameObject BestActionCurrentAceLabel;
	public GameObject BestSuggestCurrentAceLabel;
	public GameObject BestActionHintEffect;
	public GameObject BestSuggestHintEffect;
	public GameObject BestActionHintSprite;
	public GameObject BestSuggestHintSprite;
	public GameObject BlackAvatarTexture;
	public GameObject WhiteAvatarTexture;
	public GameObject BlackNameLabel;
	public GameObject WhiteNameLabel;
	public GameObject BlackRatingLabel;
	public GameObject WhiteRatingLabel;
	public GameObject BlackPipLabel;
	public GameObject WhitePipLabel;
	public GameObject BlackTimeLabel;
	public GameObject WhiteTimeLabel;
	public GameObject BlackTypeLabel;
	public GameObject WhiteTypeLabel;
	public GameObject BlackConnectionStateSprite;
	public GameObject WhiteConnectionStateSprite;
	/// <summary>
	/// GameCutIn's Show and Dismiss do nothing but SetActive on their own object, so activating or
	/// deactivating a cut-in object has the same effect.
	/// </summary>
	public GameObject CutInBlack;
	public GameObject CutInWhite;
	public GameObject ErrorRateLabelBlack;
	public GameObject ErrorRateLabelWhite;
	public GameObject GoodSpriteBlack;
	public GameObject GoodSpriteWhite;
	public GameObject CurrentBetLabel;
	public GameObject CurrentBetValue;
	public GameObject TakeHaloParticle;
	public GameObject DoubleHaloParticle;
	public GameObject PassHaloParticle;
	public GameObject RollHaloParticle;
	public GameObject RefGameAtlas;
	public GameObject SoundOnOffBackgroundSprite;
	public GameObject TapToNextSprite;
	public GameObject TwitterButton;
	public GameObject FacebookButton;
}
