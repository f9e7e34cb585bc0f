/*
 * Plays a clip once on a new temporary GameObject at a position; the overloads turn a Vector2, a
 * Transform or no position into the Vector3 form.
 */
using UnityEngine;

public class Audio {
	public static AudioSource PlayClipAtPoint(AudioClip clip, Vector3 pos) {
		GameObject go = new GameObject("One Shot Audio");
		go.transform.position = pos;
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.Play();
		// The object survives scene loads so the sound keeps playing, and is destroyed after
		// clip.length seconds.
		GameObject.DontDestroyOnLoad(go);
		GameObject.Destroy(go, clip.length);
		return source;
	}
	public static AudioSource PlayClipAtPoint(AudioClip clip, Vector2 pos) { return PlayClipAtPoint(clip, new Vector3(pos.x, pos.y, 0f)); }
	public static AudioSource PlayClipAtPoint(AudioClip clip, Transform t) { return PlayClipAtPoint(clip, t.position); }
	public static AudioSource PlayClip(AudioClip clip) { return PlayClipAtPoint(clip, Vector3.zero); }
}
