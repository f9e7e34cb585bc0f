// A user in a friend list (DisplayUserList): who it is, whether I follow them or may, and the game they play now.
using UnityEngine;

public class FriendCell : MonoBehaviour {
	[SerializeField] UILabel NameLabel;
	public bool Follow;
	public bool CanFollow;
	public string UserId;
	public string GameId;

	public void SetJson(JSONObject user, bool isMe, DisplayUserList owner) {
		UserId = user["user_id"].str;
		Follow = user["follow"].b;
		CanFollow = !isMe && !Follow;
		NameLabel.text = user["name"].str;
	}
}
