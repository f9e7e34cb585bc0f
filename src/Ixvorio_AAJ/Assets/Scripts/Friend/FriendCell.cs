// A user in a friend list (DisplayUserList): the name, and the buttons DisplayUserList shows by the user's state:
// challenge, follow, now playing.
using UnityEngine;
using VelteVia;

public class FriendCell : MonoBehaviour
{
	[SerializeField]
	UILabel NameLabel;

	DisplayUserList owner;

	public string UserId { get; private set; }
	public string GameId { get; set; }
	public bool Follow { get; private set; }
	public bool CanFollow { get; private set; }

	/// <summary>
	/// Keeps owner so AddFriend can ask it to refresh this user; CanFollow is false for the user's
	/// own entry and for anyone already followed.
	/// </summary>
	public void SetJson(JSONObject user, bool isMe, DisplayUserList owner)
	{
		this.owner = owner;
		UserId = user["user_id"].str;
		NameLabel.text = user["name"].str;
		Follow = user["follow"].b;
		CanFollow = !isMe && !Follow;
	}

	public void Challenge()
	{
		// Button index 0 picks the 10-minute mode and any other index the 3-minute one.
		new Alert().Show("", "Choose a time mode", new string[]{"10min", "3min"}, (int i) => {
			SingletonMonoBehaviour<NoticeManager>.Instance.Challenge(UserId, i == 0 ? "bg_t600:0" : "bg_t180:0");
		});
	}

	public void AddFriend()
	{
		new HTTPWWW().SimpleJSONGetURL(WebServerEnvironment.API.Follow(UserId), (json) => {
			// On success the flags change before UpdateStatus runs, so the refresh already sees
			// this user as followed; on failure only the first error message is shown.
			if (json["result"].b) {
				Follow = true;
				CanFollow = false;
				owner.UpdateStatus(new string[]{UserId});
			}
			else {
				new Alert().Show("Error", json["errors"].list[0].str, new string[]{"OK"}, null);
			}
		});
	}

	public void NowPlaying()
	{
		// GameId is only set from outside this class and is read at the moment of the tap, so it
		// must be set before this button is pressed.
		SingletonMonoBehaviour<SceneManager>.Instance.LoadNewScene(BackgammonSceneID.GameSceneID(SingletonMonoBehaviour<SceneManager>.Instance), new object[]{GameSceneSwitcher.SceneTypeKey, GameSceneSwitcher.SceneType.WATCH, GameSceneSwitcher.GameIDKey, GameId});
	}
}
