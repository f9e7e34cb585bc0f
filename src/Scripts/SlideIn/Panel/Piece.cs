/*
 * A board checker that turns NGUI touch events into calls on its PieceDelegate and moves itself
 * with iTween. A press records the piece and touch positions. The first drag calls DidStartDrag
 * and later drags call Dragging. A release reports DidEndDrag with the drag duration when a drag
 * happened, then DidPressUp. A click reaches DidTap only if no drag happened since the last press.
 * All Move overloads end in one that stores the destroy flag and the before and after actions,
 * then starts iTween, which calls back by method name. Highlights go through the shared
 * BoardEffect singleton.
 */
using UnityEngine;
using System.Collections;
using System;
using VelteVia;

public class Piece : MonoBehaviour {
	
	/// <summary>
	/// Set by the first OnDrag and cleared on each press down, so OnClick can tell a tap from a
	/// drag.
	/// </summary>
	private bool isDragging;
	
	// Dammyかどうか
	public bool IsDammy;
	// ブロック用のPieceかどうか
	public bool IsBlack;
	
	public bool isDelayAdjust;
	
	public PieceDelegate Delegate;
	
	public int MyTag;
	public string MyStringTag = "Piece";
	
	public Action<Piece> OnStartAction = null;
	
	public ParticleSystem BackEffectParticleSystem;
	
	private Vector3 startColliderSize;
	
	public bool IsStartEnabled;
	
	public void Emphasize(bool on) {
		TweenAlpha em = GetComponent<TweenAlpha>();
		
		if (em != null) {
			em.enabled = on;
		}
	}

	public Vector3 positionWhenPressDown;
	public Vector3 PressPositionWhenPressDown;  // orthographic
	
	/// <summary>
	/// Holds the id returned by the last Highlight; -1 until the first call.
	/// </summary>
	private int highlightID = -1;
	
	public Vector3 CurrentTouchPosition {
		get {
			Vector2 lastPositon = UICamera.lastTouchPosition;
			// Converts the last NGUI touch point from screen space to world space through the
			// current UI camera.
			Vector3 pos = UICamera.currentCamera.ScreenToWorldPoint(lastPositon);
			return pos; 
		}
	}
	
	public int Highlight(Color? color=null, Vector3? position=null) {
		Vector3 pos = transform.position;
		if (position.HasValue) pos = position.Value;
		
		// With no color, the plain outline is used; a color switches to the complement outline
		// type and is passed as the last argument.
		if (color == null) {
			return highlightID = SingletonMonoBehaviour<BoardEffect>.Instance.Set (BoardEffect.Type.PieceOutline, pos);
		} else {
			return highlightID = SingletonMonoBehaviour<BoardEffect>.Instance.Set (BoardEffect.Type.PieceComplementOutline, pos, 0.5f, false, null, color);
		}
		
	}
	
	public void TmpHighlight(float time) {
		SingletonMonoBehaviour<BoardEffect>.Instance.Set (BoardEffect.Type.PieceOutline, transform.position, time, true);
	}
	
	public void HighlightBack(bool loop = false) {
	}
	
	public void DehighlightBack() {
		if ((BackEffectParticleSystem != null) && BackEffectParticleSystem.isPlaying) {
			BackEffectParticleSystem.Stop();
		}
	}

	public bool Enabled ()
	{
		// Whether the piece is enabled is simply whether its collider is, and NGUI touch events
		// depend on that collider.
		return collider.enabled;
	}
	
	public void SetEnabled(bool enabled) {
		collider.enabled = enabled;
	}
	
	public UIWidget widget;
	
	void Start () {
		// This line can only enable the piece; when IsStartEnabled is false, the collider is left
		// as it was.
		if (IsStartEnabled) SetEnabled (IsStartEnabled);
		
		widget = GetComponent<UIWidget>();
		
		// Assumes a BoxCollider. This size is the base for ExpandCollider; before Start runs it is
		// zero. Example: rate 1.5 on size (2,2,1) gives (3,3,1.5).
		startColliderSize = ((BoxCollider)collider).size;
		
		if (OnStartAction != null) {
			// Runs once, then is cleared so it cannot run again.
			OnStartAction(this);
			OnStartAction = null;
		}
		
		DidStart();
	}
	
	protected virtual void DidStart() {}
	
	public void ExpandCollider(float rate) {
		var s = startColliderSize;
		for (int i=0; i<3; i++) {
			s[i] = startColliderSize[i] * rate;
		}

		BoxCollider bc = collider as BoxCollider;
		bc.size = s;
	}
	
	void Update () {
	}
	
	public Action AfterMoveAction;
	
	void OnDestroy() {
		// Stops any tween still running on this object, so it cannot call the handlers below after
		// destruction.
		iTween.Stop(gameObject);
	}
	
	void OnClick() {
		if (!isDragging) {
			Delegate.DidTap(this, transform.position);
			isDragging = false;
		}
	}
	
	float draggStartTime;
	     
	//メソッド本体。　指を離すとisDownがfalseになります。
	void OnPress (bool isDown)
	{
		if (isDown) {
			//指が押されている
			Delegate.DidPressDown(this, CurrentTouchPosition);
			positionWhenPressDown = transform.position;
			PressPositionWhenPressDown = CurrentTouchPosition;
			isDragging = false;
		} else {
			//指が離された
			if (isDragging) {
				// The duration uses realtimeSinceStartup, so Time.timeScale does not affect it.
				Delegate.DidEndDrag(this, positionWhenPressDown, CurrentTouchPosition, Time.realtimeSinceStartup-draggStartTime);
			}
			// DidPressUp is sent after DidEndDrag, so the delegate sees the end of the drag first.
			Delegate.DidPressUp(this, CurrentTouchPosition);
		}
	}
	
	
	//メソッド本体
	void OnDrag (Vector2 delta)
	{
		if (!isDragging) {
			// The first drag after a press records the start time and reports the position at
			// press, not the current one.
			draggStartTime = Time.realtimeSinceStartup;
			Delegate.DidStartDrag(this, positionWhenPressDown);
		} else {
			Delegate.Dragging(this);
		}

		isDragging = true;
	}
	
	bool willDestroy;
	
	private void  MoveCompleteHandler ()
	{
		if (willDestroy) {
			// Destroy takes effect at the end of the frame, so AfterMoveAction still runs with the
			// object present.
			Destroy(gameObject);
		}
		if (AfterMoveAction != null) AfterMoveAction();
	}
	
	private Action BeforeMoveAction;
	
	private void MoveStartHandler()
	{
		if (BeforeMoveAction != null) BeforeMoveAction();
	}
	
	public void Move(Vector3 to) {
		Move(to, false);
	}
	
	public void Move(Vector3 to, bool destroy) {
		Move(to, destroy, new Action(() => {}));
	}
	
	public void Move(Vector3 to, bool destroy, Action action) {
		// Defaults: no delay, 0.5 s duration and no before-action.
		Move(to, destroy, 0f, 0.5f, null, action);
	}

	public void Move(Vector3 to, bool destroy, float delay, float time, Action beforeAction, Action afterAction = null)
	{
		// These fields hold one value per piece, so a new Move before the last one finishes
		// replaces its destroy flag and actions.
		willDestroy = destroy;
		Hashtable arghash = new Hashtable();
		arghash.Add("position", to);
		AfterMoveAction = afterAction;
		// iTween calls these handlers by method name, so renaming them breaks the callbacks
		// without any error.
		arghash.Add("oncomplete", "MoveCompleteHandler");
		BeforeMoveAction = beforeAction;
		arghash.Add("onstart", "MoveStartHandler");
		
		arghash.Add("delay", delay);
		
		// "time" is iTween's duration key, and "delay" holds back the start of the move.
		arghash.Add("time", time);
		iTween.MoveTo(gameObject, arghash);
	}
	
}
