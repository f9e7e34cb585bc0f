/*
 * Test scene that logs in with fixed test credentials on start and saves the returned id, password
 * and session id to LoginInfo, or shows the failure reason. GetFollowing requests a following list
 * with a null user id. It gathers the ids of entries that have a user_id.
 */
using UnityEngine;
using VelteVia;
using System.Collections.Generic;

public class FriendTestController : MonoBehaviour {

	// Use this for initialization
	void Start () {

        WWWForm form = new WWWForm();
        form.AddField("password", "aaa");
        new HTTPWWW().PostURL(WebServerEnvironment.API.Login("a@a.a"), form.data, www => {

            var json = new JSONObject(www.text);
            if (json["result"].b)
                SingletonMonoBehaviour<LoginInfo>.Instance.SaveLoginInfo(json["id"].str, json["password"].str, json["session_id"].str);
            else
                new Alert().Show("Login", json["reason"].str, new string[] { "OK" }, (i) => { });
 
        }
        );

	}
	
	// Update is called once per frame
	void Update () {
	}

    void GetFollowing()
    {
        // Reads users from the "data" field, unlike DisplayUserList, which reads "users".
        new HTTPWWW().SimpleJSONGetURL(WebServerEnvironment.API.Following(null), (json) => {
            List<string> ids = new List<string>();
            foreach (var user in json["data"].list) {
                // Entries without user_id are skipped instead of ending the loop.
                if (user.HasField("user_id"))
                    ids.Add(user["user_id"].str);
            }
        });
    }
}
