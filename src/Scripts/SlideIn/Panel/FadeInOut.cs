/*
 * Plays a sprite banner that slides to a center point while fading in, stays there, then slides
 * out while fading and destroys itself. Show enters from toPosition and leaves toward
 * fromPosition; ShowReverse does the opposite. After the exit move plus EndActionDelay, endAction
 * runs EndAction if it is set and destroys the object. With the defaults, the whole run takes 0.2
 * + 0.8 + 0.2 = 1.2 s plus the delay.
 */
using UnityEngine;
using System;

public class FadeInOut : MonoBehaviour
{
	public Action EndAction;
	public float EndActionDelay;
	
	/// <summary>
	/// Defaults to BlackCenterPosition, the world point (0, 0.5, 0).
	/// </summary>
	public Vector3 centerPosition = BlackCenterPosition;
	public Vector3 fromPosition = new Vector3(0.000f,0.300f,0.000f);
    public Vector3 toPosition = new Vector3(0.000f,0.800f,0.000f);
	
	public float ShowTime = 0.2f;
	public float DismissTime = 0.2f;
	public float AppearTime = 0.8f;
	
	public float SpriteScale = 1.0f;
   
   
   private UISprite sprite {
   	get { return gameObject.GetComponent<UISprite>(); }
   }
   
   public static Vector3 BlackCenterPosition = new Vector3(0, 0.5f, 0);
   
   public float AnimationTime {
   	get {
  		return ShowTime + DismissTime + AppearTime;
   	}
   }
   
   private void ShowFromTop() {
   		// These are world positions. Alpha is reset to 0 so the fade starts from invisible.
   		transform.position = fromPosition;
   		sprite.alpha = 0;
   		iTween.MoveTo(gameObject, iTween.Hash("position", centerPosition, "duration", ShowTime));
   		TweenAlpha.Begin(gameObject, ShowTime, 1.0f);
   }
   
   private void DismissToBottom() {
   		iTween.MoveTo(gameObject, iTween.Hash("position", toPosition, "duration", DismissTime));
   		// The fade takes half the move time, so the sprite is already invisible before it reaches
   		// the end point.
   		TweenAlpha.Begin(gameObject, DismissTime/2, 0);
   		// endAction is invoked by name, so renaming it stops the callback and the cleanup.
   		Invoke("endAction", DismissTime + EndActionDelay);
   }
   
   private void ShowFromBottom() {
   		transform.position = toPosition;
   		sprite.alpha = 0;
   		iTween.MoveTo(gameObject, iTween.Hash("position", centerPosition, "duration", ShowTime));
   		TweenAlpha.Begin(gameObject, ShowTime, 1.0f);
   }
   
   private void DismissToTop() {
   		iTween.MoveTo(gameObject, iTween.Hash("position", fromPosition, "duration", DismissTime));
   		TweenAlpha.Begin(gameObject, DismissTime/2, 0);
   		Invoke("endAction", DismissTime+EndActionDelay);
   }
   
   private void endAction() {
   	if (EndAction != null) EndAction();
   	Destroy(gameObject);
   }
   
   public void ShowReverse() {
   	ShowFromTop();
   	// AppearTime counts from the start of the entry, so with the defaults the banner rests at the
   	// center for 0.8 − 0.2 = 0.6 s.
   	Invoke("DismissToBottom", AppearTime);
   }
   
   public void Show() {
   	ShowFromBottom();
   	Invoke("DismissToTop", AppearTime);
   }

	void Start () {
   	
   	// A SpriteScale of 0 or less skips both the pixel-perfect reset and the scaling. Example: 2
   	// doubles the native size.
   	if (SpriteScale > 0) {
   		sprite.MakePixelPerfect();
		transform.localScale *= SpriteScale;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
