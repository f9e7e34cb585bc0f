/*
 * A two-state switch that shows one of two sprites and reports changes by SendMessage to a
 * configured receiver. Click changes state only when a receiver is set, so a switch without one
 * keeps its current look.
 */
using UnityEngine;

/// <summary>
/// Switchボタン
/// </summary>
public class SwitchButton : MonoBehaviour
{
		#region member variables

	public GameObject eventReceiver;
	public string functionName;

	public GameObject onSprite;
	public GameObject offSprite;
	public bool on;
		
		#endregion member variables

		#region UnityDelegate

	// Use this for initialization
	void Start () {
		this.SetOn (this.on);
	}

		#endregion UnityDelegate

		#region Public Methods

	/// <summary>
	/// オンをセットする
	/// </summary>
	public void SetOn(bool on)
	{
		this.on = on;
		this.onSprite.SetActive (on);
		this.offSprite.SetActive (!on);
	}

	/// <summary>
	/// トグルする
	/// </summary>
	public void Toggle()
	{
		Click (!this.on);
	}

	public void Click(bool on)
	{
		if (this.eventReceiver != null) {
			SetOn(on);
			// DontRequireReceiver means a missing method on the receiver is ignored instead of
			// raising an error.
			this.eventReceiver.SendMessage (this.functionName, on, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnClick()
	{
		Click(true);
	}

	public void OffClick()
	{
		Click(false);
	}

		#endregion Public Methods
}
