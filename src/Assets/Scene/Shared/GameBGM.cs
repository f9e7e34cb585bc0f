/*
 * Plays background music on this object's AudioSource, picked by index or by name from parallel
 * serialized clip and name arrays, with an on/off flag kept in PlayerPrefs. Each public array adds
 * a final "none" name paired with a null clip. PlayMusic stores the index in PlayIndex before it
 * checks whether sound is off, so PlayCurrentMusic can play that track again later. FadeOut lowers
 * the volume in a coroutine, then disables the source and sets the volume back to MaxVolume.
 */
using UnityEngine;
using System.Collections;
using System;
using VelteVia;

public class GameBGM : SingletonMonoBehaviour<GameBGM> {
	[SerializeField]
	AudioClip[] _BGMClips;
	[SerializeField]
	string[] _BGMNames;

	/// <summary>
	/// Each get builds a new array, and names and clips are matched by position, so _BGMNames and
	/// _BGMClips must be kept the same length and order.
	/// </summary>
	public string[] BGMNames { get {
			var list = new System.Collections.Generic.List<string>(_BGMNames);
			list.Add("none");
			return list.ToArray();
		}}
	public AudioClip[] BGMClips { get {
			var list = new System.Collections.Generic.List<AudioClip>(_BGMClips);
			list.Add(null);
			return list.ToArray();
		}}

	public int IndexOfName(string name) { return Array.IndexOf(BGMNames, name); }
	public int PlayIndex = -100;


    public static bool SoundOn = true;
    private static string SoundPlayerPrefsKey = "bgm_player_prefs";
	private float MaxVolume = 0.3f;
	void Start() {
		audio.volume = MaxVolume;
        LoadPlayerPrefs();
        if (SoundOn == false) {
            StopMusic();
        }
    }

    public static void SetPlayerPrefs(bool on)
    {
        PlayerPrefs.SetInt(SoundPlayerPrefsKey, on ? 1 : 0);
    }

    public static bool LoadPlayerPrefs()
    {
        // A stored 0 means off; any other stored value, or no stored key, means on.
        if (PlayerPrefs.HasKey(SoundPlayerPrefsKey))
        {
            SoundOn = PlayerPrefs.GetInt(SoundPlayerPrefsKey) == 0 ? false : true;
        }
        else
        {
            SoundOn = true;
        }
        return SoundOn;
    }

	public static GameBGM GetComponent() {
		return SingletonMonoBehaviour<GameBGM>.Instance.GetComponent<GameBGM>();
	}
	public static GameSoundEffect SoundEffect() {
		return SingletonMonoBehaviour<GameBGM>.Instance.GetComponentInChildren<GameSoundEffect>();
	}
	
	public bool IsPlaying() { return audio.isPlaying; }
	
	public void PlayMusic(string name, bool loop=true) { PlayMusic(IndexOfName(name), loop); }
	public void PlayMusic(int bgm_index, bool loop=true, bool forcely=false)
	{
		PlayIndex = bgm_index;
        if (SoundOn == false) return;

		audio.loop = loop;
		var clip = BGMClips[bgm_index];
		// Restarts only when forced, when the clip changes, or when a fade has disabled the
		// source; asking for the track already playing leaves it running without a break.
		if (forcely || clip != audio.clip || !audio.enabled) {
			audio.clip = clip;
			audio.enabled = true;
			audio.Play();
		}
	}

	public void PlayCurrentMusic(bool forcely=false)
	{
		PlayMusic(PlayIndex, true, forcely);
	}

	public void StopMusic() { audio.Stop(); }

	public void FadeOut(float duration = 1f, System.Action callback = null) {
		StartCoroutine(_Fadeout(duration, callback));
	}
	private System.Collections.IEnumerator _Fadeout(float duration=1f, System.Action callback = null)
	{
		float currentTime = 0f;
		float waitTime = 0.02f;
		float firstVol = audio.volume;
		while(duration > currentTime) {
			currentTime += Time.fixedDeltaTime;
			// Linear ramp from the starting volume, with elapsed time counted in fixedDeltaTime
			// steps; e.g. a start of 0.3, a duration of 1 and 0.5 elapsed give 0.15.
			audio.volume = Mathf.Clamp01(firstVol * (duration - currentTime) / duration);
			yield return new WaitForSeconds(waitTime);
		}
		audio.volume = MaxVolume;
		audio.enabled = false;
		if (callback != null) {
			callback();
		}
		yield return null;
	}
}
