/*
 * Extension methods on GameBGM that map each screen or game result to a named music track. They
 * pass true for the screen tracks and false for the win and lose tracks.
 */
using UnityEngine;

public static class BackgammonBGM {
	
	public static void PlayLobby(this GameBGM bgm) {
		bgm.PlayMusic("lobby", true);
	}
	public static void PlayGame(this GameBGM bgm) {
		bgm.PlayMusic("playing", true);
	}
	/// <summary>
	/// The rate is not read, so every double plays the same track.
	/// </summary>
	public static void PlayDouble(this GameBGM bgm, int rate) {
		bgm.PlayMusic("double", true);
	}
	public static void PlayRoom(this GameBGM bgm) {
		bgm.PlayMusic("room", true);
	}
	public static void PlayMyPage(this GameBGM bgm) {
		// My page shares the room track.
		PlayRoom(bgm);
	}
	public static void PlayWin(this GameBGM bgm) {
		bgm.PlayMusic("win", false);
	}
	public static void PlayLose(this GameBGM bgm) {
		bgm.PlayMusic("lose", false);
	}
	public static void PlayTitle(this GameBGM bgm) {
		bgm.PlayMusic("title", true);
	}
	public static void PlayLastRun(this GameBGM bgm) {
		bgm.PlayMusic("lastrun", true);
	}
	public static void PlayMatching(this GameBGM bgm) {
		bgm.PlayMusic("matching", true);
	}
}
