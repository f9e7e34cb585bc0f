// Base of the practice-game bots: BotGameSceneController asks it for Black's move and cube decisions.
namespace BackgammonAI {
	public abstract class BackgammonBot {
		public abstract string GetMove(int[] blacks, int[] whites, int[] dice);
		public abstract string RollOrDouble(int[] blacks, int[] whites, int rightToDouble, int side);
		public abstract string TakeOrPass(int[] blacks, int[] whites, int rightToDouble);
	}
}
