/*
 * Test scene that logs in with fixed test credentials on start. On success it saves the id,
 * password and session id to LoginInfo and sends a challenge through NoticeManager; on failure it
 * shows the server's reason in an alert.
 */
using VelteVia;
using UnityEngine;

public class FriendTest2Controller : MonoBehaviour {

	// Use this for initialization
	void Start () {

        WWWForm form = new WWWForm();
        form.AddField("password", "aaa");
        new HTTPWWW().PostURL(WebServerEnvironment.API.Login("a@a.a"), form.data, www => {

            var json = new JSONObject(www.text);
            if (json["result"].b) {
                SingletonMonoBehaviour<LoginInfo>.Instance.SaveLoginInfo(json["id"].str, json["password"].str, json["session_id"].str);
                // The challenge is sent only after a login succeeds, so NoticeManager has the
                // saved session.
                Challenge();
            }
            else
                new Alert().Show("Login", json["reason"].str, new string[] { "OK" }, (i) => { });

        }
        );

	}

    void GetFollowing()
    {
        // Sends the same challenge as after login; it fetches no following list.
        Challenge();
    }

    void Challenge()
    {
        SingletonMonoBehaviour<NoticeManager>.Instance.Challenge("1", "t600:0");
    }

    // Update is called once per frame
    void Update () {

	}
}
