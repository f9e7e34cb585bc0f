// The "VS" introduction of one player at the start of a game: avatar, name, rating, level, streak and greeting.
using UnityEngine;

public class GameCutIn : MonoBehaviour {
	public GameObject AvatarTexture;
	public GameObject NameLabel;
	public GameObject RatingLabel;
	public GameObject LevelLabel;
	public GameObject StreakLabel;
	public GameObject CommentLabel;
	public GameObject Ratings;
	public GameObject Levels;
	public GameObject Streaks;
	public GameObject Comments;

	public void Show() {
		gameObject.SetActive(true);
	}

	public void Dismiss() {
		gameObject.SetActive(false);
	}
}
