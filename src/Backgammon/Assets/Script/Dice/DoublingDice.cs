/*
 * Controls the doubling cube on the board. The cube jumps or tweens between top, centre and bottom
 * slots computed from BoardCoordinate, shows its rate through DoublingDiceEffect, and records
 * which slot holds it in belongTo: -1 for top, 0 for centre, +1 for bottom. Each tweened move
 * plays a sound; when asked to, it ends in Shock, which fires a particle burst and, 0.3 s later, a
 * one-shot callback. When the cube is released after a drag, it either asks the delegate to act
 * and slides to a new slot, or returns to the slot it already held.
 */
using UnityEngine;
using System.Collections;
using VelteVia;

public class DoublingDice : MonoBehaviour
{
	public GameObject shockWaveGameObject;

	/// <summary>
	/// Length in seconds of the rate-change tween; the ace board effect is given half of it for
	/// each of its two time arguments, so 0.3 gives 0.15 and 0.15.
	/// </summary>
	float animation_time = 0.3f;

	GameSoundEffect gameSoundEffect
	{
		get{ return GameBGM.SoundEffect(); }
	}

	public BoardCoordinate Board;


	public DoublingDiceEffect doublingDiceEffect;
	
	public DoublingDiceDelegate Delegate;
	
	[SerializeField]
	GameObject haloGameObject;
	
	/// <summary>
	/// Slot that owns the cube. Only the Move* methods set it, to -1 for top, 0 for centre or +1
	/// for bottom; the Set* placement methods leave it unchanged.
	/// </summary>
	int belongTo;

	/// <summary>
	/// One-shot action run 0.3 s after a move that ends in Shock; Callback clears it after running.
	/// </summary>
	public System.Action callback;
	
	// Use this for initialization
	void Start ()
	{
		// The cube starts with its collider off, so it cannot be tapped or dragged until
		// SetEnabled(true) is called.
		SetEnabled( false );
	}

	public int BelongTo
	{
		get{ return belongTo; }
	}

	public void ShowActiveEffect(bool enabled)
	{
		haloGameObject.SetActive( enabled );
	}

	public void SetEnabled(bool enabled)
	{
		collider.enabled = enabled;
	}

	void OnClick()
	{
		Delegate.DidTapDoubleDice( this );
	}
	
	float DistanceOfCenter()
	{
		return Mathf.Abs( transform.position.y - Board.WorldPositionOfDoublingCenter().y);
	}
	
	float DistanceOfTop()
	{
		return Mathf.Abs( transform.position.y - Board.WorldPositionOfDoublingTopEdge().y);
	}
	
	float DistanceOfBottom()
	{
		return Mathf.Abs( transform.position.y - Board.WorldPositionOfDoublingBottomEdge().y);
	}

	public bool dragging;
	
	public bool topDirectionEnable;

	public bool IsAceEffect;

	/// <summary>
	/// Tweens to the bottom slot and rolls the displayed rate over the same animation_time, so both
	/// finish together; with IsAceEffect set, the board effect also travels from the current
	/// position to the bottom slot.
	/// </summary>
	public void MoveBottomAndChangeRate( int rate, bool shock = true )
	{
		MoveBottom( animation_time, shock);
		doublingDiceEffect.Roll( rate, animation_time );
		if( IsAceEffect == true )
		{
			float animation_time_div = animation_time / 2.0f;
			SingletonMonoBehaviour<BoardEffect>.Instance.Set( BoardEffect.Type.AceEffect, gameObject.transform.position, BottomPosition(), Color.white, animation_time_div, animation_time_div ); 
		}
	}

	public void MoveTopAndChangeRate( int rate, bool shock = true )
	{
		MoveTop( animation_time , shock);
		doublingDiceEffect.Roll( rate, animation_time );
		if( IsAceEffect == true )
		{
			float animation_time_div = animation_time / 2.0f;
			SingletonMonoBehaviour<BoardEffect>.Instance.Set( BoardEffect.Type.AceEffect, gameObject.transform.position, TopPosition(), Color.white, animation_time_div, animation_time_div ); 
		}
	}

	public void SetPlaneTransform(int num)
	{
		doublingDiceEffect.SetNumber( num );
	}
	
	/// <summary>
	/// The top slot is the top edge lowered by half the cube's world height, so the cube sits
	/// inside the edge, and it keeps the cube's own z; for example, edge y 5 and scale y 1 give y
	/// 4.5.
	/// </summary>
	Vector3 TopPosition()
	{
		Vector3 pos = Board.WorldPositionOfDoublingTopEdge();
		pos.y -= transform.lossyScale.y / 2.0f;
		pos.z = transform.position.z;
		return pos;
	}
	
	/// <summary>
	/// Mirror of TopPosition: the bottom edge raised by half the cube's height.
	/// </summary>
	Vector3 BottomPosition()
	{
		Vector3 pos = Board.WorldPositionOfDoublingBottomEdge();
		pos.y += transform.lossyScale.y / 2.0f;
		pos.z = transform.position.z;
		return pos;
	}
	
	Vector3 CenterPosition()
	{
		Vector3 pos = Board.WorldPositionOfDoublingCenter();
		pos.z = transform.position.z;
		return pos;
	}

	/// <summary>
	/// The Set* methods jump at once, with no sound, tween, shock or change of belongTo.
	/// </summary>
	public void SetBottom(int rate)
	{
		transform.position = BottomPosition();
		SetPlaneTransform( rate );
	}
	
	public void SetTop(int rate)
	{
		transform.position = TopPosition();
		SetPlaneTransform( rate );
	}

	public void SetCenter(int rate)
	{
		transform.position = CenterPosition();
		SetPlaneTransform( rate );
	}

	void MoveTop(float time, bool shock = false )
	{
		Move( TopPosition(), time, shock );
		belongTo = -1;
	}
	
	void MoveBottom(float time, bool shock = false)
	{
		Move( BottomPosition(), time, shock );
		belongTo = +1;
	}
	
	void MoveCenter(float time)
	{
		Move( CenterPosition(), time, false );
		belongTo = 0;
	}
	
	/// <summary>
	/// Builds an iTween hash with z forced to the current z, so only x and y animate; when shock is
	/// true, iTween calls Shock by name on this object at the end.
	/// </summary>
	void Move(Vector3 toPos, float time, bool shock = true)
	{
		gameSoundEffect.PlayOneShot( gameSoundEffect.CubeShoot );
		toPos.z = transform.position.z;
		Hashtable ht = new Hashtable ();
		ht.Add( "position", toPos );
		ht.Add( "time", time );
		if(shock) ht.Add( "oncomplete", "Shock" );
		iTween.MoveTo( gameObject, ht );
		
	}


	/// <summary>
	/// Reached by name through iTween's oncomplete; Invoke also finds Callback by name after 0.3 s,
	/// so renaming either method silently breaks the chain.
	/// </summary>
	void Shock() 
	{
		shockWaveGameObject.particleSystem.Play();
		gameSoundEffect.PlayOneShot( gameSoundEffect.CubeShock );
		if( callback != null)
			Invoke("Callback", 0.3f);
	}

	/// <summary>
	/// Cleared after running, so a later shocked move does not repeat the same action.
	/// </summary>
	void Callback()
	{
		callback();
		callback = null;
	}
	


	/// <summary>
	/// Runs on both press and release and measures vertical distances to the three slots, but only
	/// a release (isDown false) moves the cube; dragging is reset in both cases.
	/// </summary>
	void OnPress(bool isDown)
	{
		float top = DistanceOfTop();
		float center = DistanceOfCenter();
		float bottom = DistanceOfBottom();
		// Sends the cube back to the slot recorded in belongTo with a slow 3 s tween and no shock.
		System.Action move_center_or_put = ()=>
		{
			if(belongTo == 0) MoveCenter(3.0f);
			else if( belongTo == 1) MoveBottom(3.0f);
			else if(belongTo == -1)	MoveTop(3.0f);
		};

		if( isDown == false )
		{
			// When the centre is strictly the closest slot, the cube only returns to where it
			// already belonged.
			if(center < top && center < bottom)
			{
				move_center_or_put();
			}
			else if(top < center && top < center)
			{
				// Dropped nearer the top than the centre: only a cube not already on top, with
				// topDirectionEnable set, notifies the delegate and slides up; any other cube goes
				// back to its slot.
				if(belongTo != -1 && topDirectionEnable)
				{
				    Delegate.DidTapDoubleDice( this );
					MoveTop(3.0f);
				}
				else
				{
					move_center_or_put();
				}
			}
			else
			{
				// Remaining drops count as near the bottom: a cube not already at the bottom, with
				// topDirectionEnable off, notifies the delegate and slides down; otherwise it goes
				// back to its slot.
				if( belongTo != 1 && topDirectionEnable == false)
				{
				    Delegate.DidTapDoubleDice( this );
					MoveBottom(3.0f);
				}
				else
				{
					move_center_or_put();
				}
			}
		}
		dragging = false;
	}

	void OnDrag(Vector2 delta)
	{
	}
}
