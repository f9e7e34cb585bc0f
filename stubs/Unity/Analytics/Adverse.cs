// Stand-in for the ad/attribution SDK wrapper the game names (Adverse): it keeps the user id and events it is given and sends nothing.
using System.Collections.Generic;
using UnityEngine;

public class Adverse : MonoBehaviour {
	public enum MyCustomEvent { GameEnd, GameNext, ShortageChipPopup, Practice, ShopShow }

	public string UserId { get; private set; }
	public readonly List<MyCustomEvent> SentEvents = new List<MyCustomEvent>();

	public static Adverse Instance { get { return FindObjectOfType<Adverse>(); } }

	public void SetUserId(string userId) { UserId = userId; }

	public void SendEvent(MyCustomEvent e) { SentEvents.Add(e); }
}
