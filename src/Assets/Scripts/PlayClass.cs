// Starting games: a video ad may be due before one; no video ad service runs here, so the game goes straight on.
using System;

public static class PlayClass {
	public static void showVideoBeforeGameIfNeeded(Action then) {
		then();
	}
}
