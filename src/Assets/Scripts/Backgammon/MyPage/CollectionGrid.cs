/*
 * Manages a paged grid of 14 collection buttons, converting between a global item index and a
 * button slot with page * 14. Each button handler reports page * 14 plus its own slot through
 * buttonEvent, and the accessors reverse this by subtracting page * 14. Callers must set page
 * before using any of them, so the slot falls inside Buttons.
 */
using UnityEngine;

public class CollectionGrid : MonoBehaviour {

	[SerializeField] private GameObject[] Buttons;

	/// <summary>
	/// Receives the global item index of the pressed button, not the slot.
	/// </summary>
	public delegate void CollectionGridButtonEvent( int index );
	public CollectionGridButtonEvent buttonEvent;

	/// <summary>
	/// Zero-based page number; each page covers 14 consecutive global indices.
	/// </summary>
	public int page;

	private void ButttonMessage0() { buttonEvent( page * 14 + 0 ); }
	private void ButttonMessage1() { buttonEvent( page * 14 + 1 ); }
	private void ButttonMessage2() { buttonEvent( page * 14 + 2 ); }
	private void ButttonMessage3() { buttonEvent( page * 14 + 3 ); }
	private void ButttonMessage4() { buttonEvent( page * 14 + 4 ); }
	private void ButttonMessage5() { buttonEvent( page * 14 + 5 ); }
	private void ButttonMessage6() { buttonEvent( page * 14 + 6 ); }
	private void ButttonMessage7() { buttonEvent( page * 14 + 7 ); }
	private void ButttonMessage8() { buttonEvent( page * 14 + 8 ); }
	private void ButttonMessage9() { buttonEvent( page * 14 + 9 ); }
	private void ButttonMessage10() { buttonEvent( page * 14 + 10 ); }
	private void ButttonMessage11() { buttonEvent( page * 14 + 11 ); }
	private void ButttonMessage12() { buttonEvent( page * 14 + 12 ); }
	private void ButttonMessage13() { buttonEvent( page * 14 + 13 ); }	
	
	/// <summary>
	/// Callers pass a global index. For example, index 17 on page 1 maps to slot 3.
	/// </summary>
	public UITexture Texture( int index ) {
		return Buttons [ index - page * 14 ].GetComponentInChildren< UITexture >();
	}
	public UISprite LockSprite( int index ) {
		return Buttons [ index - page * 14 ].transform.Find ( "GameObject/Sprite (lock)" ).GetComponent< UISprite >();
	}
	public UIButton Button( int index ) {
		return Buttons [ index - page * 14 ].GetComponent< UIButton >();
	}

	/// <summary>
	/// Shows only the slots below index - page * 14 and hides the rest. For example, page 1 with
	/// index 20 gives a limit of 6, so slots 0 to 5 are active and slots 6 and up are hidden. A
	/// limit of 0 or less hides every button.
	/// </summary>
	public void ButtonEnable( int index ) {
		for ( int i = Buttons.Length - 1; i >= 0 ; i-- ) {
			if ( i >= index - page * 14 ) {
				Buttons [ i ].SetActive( false );
			} else {
				Buttons [ i ].SetActive( true );
			}
		}
	}
}
