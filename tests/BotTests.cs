// Tests of the practice bot (BackgammonAI): its plays are replayed step by step through the rules engine.
using System;
using System.IO;
using BackgammonAI;
using Xunit;

public class BotTests {
	/// <summary>
	/// Walks up from the test output folder to the one holding BackgammonAce.sln and loads the
	/// bot's weights and size text from the game's StreamingAssets.
	/// </summary>
	static TDGammonBot Bot(int level)
	{
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(dir.FullName, "BackgammonAce.sln"))) dir = dir.Parent;
		var assets = Path.Combine(dir.FullName, "src", "Assets", "StreamingAssets");
		return new TDGammonBot(File.ReadAllBytes(Path.Combine(assets, "weight.bin")), File.ReadAllText(Path.Combine(assets, "size.txt")), level);
	}

	// "25:1 6:14" = 1 checker on the bar, 14 on point 6 (owner's numbering)
	static int[] Board(string s)
	{
		// Unlike the engine tests' Board, nothing fills index 0: bar (25) and borne-off (0) counts
		// are given explicitly.
		var a = new int[26];
		foreach (var pair in s.Split(' ')) {
			var pc = pair.Split(':');
			a[int.Parse(pc[0])] = int.Parse(pc[1]);
		}
		return a;
	}

	// GNU Backgammon position id; the engine reads the first side as Black
	static string PositionId(int[] blacks, int[] whites)
	{
		var key = new byte[10];
		int bit = 0;
		foreach (var side in new[] {blacks, whites}) {
			for (int p = 1; p <= 25; p++, bit++) {
				for (int n = 0; n < side[p]; n++, bit++) key[bit / 8] |= (byte)(1 << (bit % 8));
			}
		}
		// The 14 characters before the "==" padding of ten bytes.
		return Convert.ToBase64String(key).Substring(0, 14);
	}

	[Theory]
	[InlineData("25:2 6:13", "8:2 13:13", 4, 4)]
	[InlineData("0:14 10:1", "24:2 6:13", 6, 3)]
	[InlineData("0:12 5:1 2:2", "6:15", 6, 1)]
	[InlineData("25:1 6:14", "1:2 2:2 3:2 4:2 5:2 6:2 13:3", 5, 3)]
	public void GetMoveReturnsALegalFullPlay(string blacks, string whites, int d0, int d1)
	{
		int[] b = Board(blacks), w = Board(whites);
		var move = Bot(0).GetMove(b, w, new[] {d0, d1});
		// GetMove must leave the boards it is given unchanged.
		Assert.Equal(Board(blacks), b);
		Assert.Equal(Board(whites), w);
		var bg = new Backgammon();
		bg.SetPositionFromPositionID(PositionId(b, w));
		bg.StartGames(2, 1);
		// The 2-1 opening is White's; one turn change gives the roll to Black, the side the bot
		// plays.
		bg.ChangeTurn(0);
		bg.SetDice(d0, d1);
		bg.Roll(0);
		Assert.Equal(bg.IsDance(), move == "");
		if (move == "") return;
		foreach (var part in move.Split(' ')) {
			int left = bg.UnusedRolls.Length;
			bg.Move(part);
			// Each part must be accepted and use exactly one die, and the whole play must complete
			// the turn.
			Assert.True(bg.UnusedRolls.Length == left - 1, "step " + part + " of " + move + " refused");
		}
		Assert.True(bg.CanChangeTurn(), move + " is not a full play");
	}

	[Fact]
	public void CubeDecisionsFollowThePositionAndTheCubeOwner()
	{
		int[] b = Board("0:14 1:1"), w = Board("13:15");
		var bot = Bot(100);
		// Black has one checker left against White's untouched 15: the bot doubles with 0 as the
		// third argument, only rolls with 2, takes here, and does not take with the sides swapped.
		Assert.Equal("double", bot.RollOrDouble(b, w, 0, 1));
		Assert.Equal("roll", bot.RollOrDouble(b, w, 2, 1));
		Assert.Equal("take", bot.TakeOrPass(b, w, 0));
		Assert.NotEqual("take", bot.TakeOrPass(w, b, 0));
	}
}
