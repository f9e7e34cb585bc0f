/*
 * Button-slot logic behind the alerts. Init stores the texts and callback, and Start applies them
 * on the next frame. One title uses slot 1 only, two titles use slots 0 and 2, and three titles
 * use all slots. The action handlers turn the pressed slot back into the caller's button index.
 */
using System;
using UnityEngine;

public class AlertMonoBehavior : MonoBehaviour {
	public System.Action<int> callback;
	public string message;
	public string title;
	public string[] buttonTitles;
	public UIButton[] Buttons;
	public UILabel titleLabel;
	public UILabel messageLabel;

	public virtual void Init(string title, string message, string[] buttonTitles, 
		System.Action<int> callback)
	{
		this.message = message;
		this.title = title;
		this.buttonTitles = buttonTitles;
		this.callback = callback;
	}
		
	void Start() {
		InitData();
	}

	void SetButtonTitle(int index, string title) {
		var label = Buttons[index].gameObject.GetComponentInChildren<UILabel>();
		if (label) label.text = title;
	}

	void SetButtonBackground(int index, string spriteName) {
		var sprite = Buttons[index].gameObject.GetComponentInChildren<UISprite>();
		if (sprite) sprite.spriteName = spriteName;
	}

	public void setSprite(string[] spriteNames) {
		var count = spriteNames.Length;
		for (var i=0; i<count; ++i) {
			SetButtonBackground(ButtonIndex(i, count), spriteNames[i]);
		}
	}

	/// <summary>
	/// Maps a caller index to a slot using the same layout as InitData, for example index 1 of 2
	/// maps to slot 2. Any other length or index returns -1.
	/// </summary>
	public int ButtonIndex(int index, int length) {
		var bindex = -1;
		if (length == 1) {
			if (index == 0) bindex = 1;
		} else if (length == 2) {
			if (index == 0) bindex = 0;
			else if (index == 1) bindex = 2;
		} else if (length == 3) {
			bindex = index;
		}
		return bindex;
	}
	
	/// <summary>
	/// Title counts outside 1 to 3 leave every button visible and untitled.
	/// </summary>
	protected void InitData() {
		if (buttonTitles.Length == 1) {
			Buttons[0].gameObject.SetActive(false);
			Buttons[2].gameObject.SetActive(false);
			SetButtonTitle(1, buttonTitles[0]);
		} else if (buttonTitles.Length == 2) {
			Buttons[1].gameObject.SetActive(false);
			SetButtonTitle(0, buttonTitles[0]);
			SetButtonTitle(2, buttonTitles[1]);
		} else if (buttonTitles.Length == 3) {
			SetButtonTitle(0, buttonTitles[0]);
			SetButtonTitle(1, buttonTitles[1]);
			SetButtonTitle(2, buttonTitles[2]);
		}

		titleLabel.text = title;
		messageLabel.text = message;
		gameObject.SetActive(true);
	}

	public void action0() {
		var index = 0;
		callback(index);
	}

	/// <summary>
	/// With a single title, the middle slot is the only button and reports index 0.
	/// </summary>
	public void action1() {
		var index = 0;
		if (buttonTitles.Length == 3) {
			index = 1;
		}
		callback(index);
	}

	/// <summary>
	/// With two titles this slot is the second button and reports 1. With three it reports 2, and
	/// otherwise 0.
	/// </summary>
	public void action2() {
		var index = 0;
		if (buttonTitles.Length == 1) {
		} else if (buttonTitles.Length == 2) {
			index = 1;
		} else if (buttonTitles.Length == 3) {
			index = 2;
		}
		callback(index);
	}

	public void Close() {
		Destroy(gameObject);
	}
}
