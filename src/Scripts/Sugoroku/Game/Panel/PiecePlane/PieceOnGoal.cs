using UnityEngine;

public class PieceOnGoal : Piece {

	// A checker leaving the tray for the board: it moves, then goes away (toGoalAdd) and hands on to callback.
	public void Move(Vector3 to, bool toGoalAdd, float delay, float durationAdd, System.Action action, System.Action callback) {
		// The time is 0.5 plus durationAdd. For example, a durationAdd of 0.25 gives 0.75.
		base.Move(to, toGoalAdd, delay, 0.5f + durationAdd, action, callback);
	}
}
