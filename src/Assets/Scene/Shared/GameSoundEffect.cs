/*
 * Plays short sound effects through the Audio one-shot helper, using named clip fields for fixed
 * game events and parallel serialized arrays for lookup by name. A static SoundOn flag, loaded
 * from PlayerPrefs in Start, gates every playback method, and null clips are skipped. Dice rolling
 * is the only looped sound: it plays on this object's own AudioSource until StopRollDice stops it
 * and plays the decide clip.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameSoundEffect : MonoBehaviour {

	public AudioClip NormalMove;
	public AudioClip HitMove;
	public AudioClip GoodMove;
	public AudioClip DiceRollShoot;
	public AudioClip DiceRollDecide;
	public AudioClip DiceRollBack;
	public AudioClip AdbentAce;
	public AudioClip CutInBegin;
	public AudioClip CutInEnd;
	public AudioClip ResultGoodWin;
	public AudioClip ResultNormalWin;
	public AudioClip ResultLose;
	public AudioClip CubeShoot;
	public AudioClip CubeShock;
	public AudioClip Win;
	public AudioClip Lose;
	public AudioClip Double;
	public AudioClip Good;
	public AudioClip Excellent;
	public AudioClip Blunder;
	public AudioClip Take;
	public AudioClip Pass;

	public AudioClip PlayNowButton;
	public AudioClip CancelButton;
	public AudioClip OKButton;
	
	public AudioClip YouGoFirst;
	public AudioClip YouGoSecond;
	/// <summary>
	/// Defaults to false until Start runs LoadPlayerPrefs, so effects requested before then make no
	/// sound.
	/// </summary>
	public static bool SoundOn;
    private static string SoundPlayerPrefsKey = "sound_effect_player_prefs";
	[SerializeField]
	AudioClip[] _SEClips;
	[SerializeField]
	string[] _SENames;
	
	public string[] SENames { get {
			var list = new System.Collections.Generic.List<string>(_SENames);
			list.Add("none");
			return list.ToArray();
		}}
	public AudioClip[] SEClips { get {
			var list = new System.Collections.Generic.List<AudioClip>(_SEClips);
			list.Add(null);
			return list.ToArray();
		}}
	
	public int IndexOfName(string name) { return Array.IndexOf(SENames, name); }
	
	/// <summary>
	/// The added "none" entry maps to a null clip, which PlayOneShot ignores.
	/// </summary>
	public void Play(string name) { 	PlayOneShot(SEClips[IndexOfName(name)]); }

	public void PlayNow() { PlayOneShot(PlayNowButton); }
	public void PlayOK() { PlayOneShot(OKButton); }
	public void PlayCancel() { PlayOneShot(CancelButton); }
	
	void Start () {
        LoadPlayerPrefs();
    }

    public static void SetPlayerPrefs(bool on)
    {
        PlayerPrefs.SetInt(SoundPlayerPrefsKey, on ? 1 : 0);
    }

    public static bool LoadPlayerPrefs()
    {
        // Same rule as the music flag under its own key: a stored 0 is off, and any other value or
        // no key is on.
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


	/**********	Dice	***********/
	public void PlayRollDice() {
		if (!SoundOn) return;

		audio.loop = true;
		audio.clip = DiceRollShoot;
		audio.Play();
	}
	
	public void StopRollDice() {
		if (!SoundOn) return;

		audio.Stop();
		PlayOneShot(DiceRollDecide);
	}
	
	public void ReturnRollDice() {
		if (!SoundOn) return;

		PlayOneShot(DiceRollBack);
	}
	
	
	public void PlayOneShot(AudioClip clip)
		{
        if (SoundOn == false) return;
        if (clip == null) return;
			// Each call spawns its own temporary object, so overlapping effects don't cut each
			// other off.
			Audio.PlayClipAtPoint(clip, Vector3.zero);
		}
}
