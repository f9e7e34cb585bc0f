/*
 * Sound setting shared by background music and sound effects. The toggle flips the music flag,
 * copies it to the effects flag so the two stay equal, saves both, then resumes or stops the
 * current music.
 */
using UnityEngine;

public class GameConfig {
	public static bool GetSoundOn() {
		return GameBGM.SoundOn;
	}

	public static void ToggleSoundOnOff() {
		var soundOn = !GameBGM.SoundOn;
		GameBGM.SoundOn = soundOn;
		GameSoundEffect.SoundOn = soundOn;

		GameBGM.SetPlayerPrefs(soundOn);
		GameSoundEffect.SetPlayerPrefs(soundOn);

		if (soundOn) {
			GameBGM.Instance.PlayCurrentMusic(true);
		} else {
			GameBGM.Instance.StopMusic();
		}
	}
}
