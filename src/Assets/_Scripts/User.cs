/*
 * Plain data for a player. The constructor sets a turn limit of 120. Description builds a
 * multi-line summary with the level truncated, so Level 4.9 prints "4 level".
 */
using UnityEngine;

public class User {
	
	public User() {
		Name = null;
		Rating = 0;
		AvatorTexture = null;
		UserID = null;
		turnTimelimit = 120f;
	}
	public string GreetingMessage { get; set; }
	public string Name { get; set; }
	public int Rating { get; set; }
	public Texture AvatorTexture { get; set; }
	public int Win { get; set; }
	public int Lose { get; set; }
	public int Streak { get; set; }
	public float Level { get; set; }
	public string UserID { get; set; }

	public float turnTimelimit { get; set; }

	public string Description () {
		return string.Format("{0}\n\"{1}\"\n{2} win\n{3} losses\n{4} level",
			Name, GreetingMessage, Win, Lose, (int)Level);
	}
}
