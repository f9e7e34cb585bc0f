// The darkened "Ace mode" board laid over the game while the player's Ace move runs; End() fades it out.
using UnityEngine;

public class AceBlackEffect : MonoBehaviour {
	public float fadeTime = 0.5f;

	public void End() {
		TweenAlpha.Begin(gameObject, fadeTime, 0);
		Destroy(gameObject, fadeTime);
	}
}
