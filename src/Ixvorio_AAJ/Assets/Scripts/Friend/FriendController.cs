/*
 * Screen that lists the users a given person follows, or that person's followers. The person is
 * taken from the scene info or, if absent, from the current user. A switch button picks between
 * the two lists. Each choice clears the grid, requests the matching list and passes the response
 * to SetUsers. The returned count feeds the count label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VelteVia;

public class FriendController : DisplayUserList
{
    private string userName;
    private string userId;

    [SerializeField]
    private UIAnchor      anchor;
    
    [SerializeField]
    private UILabel TitleLabel;

    [SerializeField]
    private UILabel NumLabel;

    [SerializeField]
    private SwitchButton FollowSwitchButton;
    
    [SerializeField]
    private GameObject NameInput;

    [SerializeField]
    private GameObject PlaceHolder;

    [SerializeField]
    private UILabel NoFriendLabel;

    void Start()
    {
		Hashtable sceneInfo = SingletonMonoBehaviour<SceneManager>.Instance.nowSceneInfo;
        // Both keys must be present to view another user's list; otherwise the current user's own
        // list is shown.
        if(sceneInfo.ContainsKey("user_id") && sceneInfo.ContainsKey("user_name")) {
            userName = sceneInfo["user_name"] as string;
            userId = sceneInfo["user_id"] as string;
        }
        else {
            userName = SingletonMonoBehaviour<CurrentUser>.Instance.Name;
            userId = SingletonMonoBehaviour<CurrentUser>.Instance.UserID;
        }
        TitleLabel.text = userName + "'s Friends List";
        // The switch reports changes by calling FollowToggle on this object by name.
        FollowSwitchButton.eventReceiver = gameObject;
        FollowSwitchButton.functionName = "FollowToggle";
        FollowSwitchButton.SetOn(true);
        Following();
    }

    public void Following()
    {
        clear();
        FollowSwitchButton.SetOn(true);
        string url = WebServerEnvironment.API.Following(userId);
        new HTTPWWW ()
            .SetIndicator (LoadingObjects)
            .SimpleGetURL (url, SearchCallback);
    }

    public void Follower()
    {
        clear();
        FollowSwitchButton.SetOn(false);
        string url = WebServerEnvironment.API.Follower(userId);
        new HTTPWWW ()
            .SetIndicator (LoadingObjects)
            .SimpleGetURL (url, SearchCallback);
    }

    /// <summary>
    /// Also hides the empty-list message so that it does not linger from an earlier request.
    /// </summary>
    void clear()
    {
        NGUIUtility.DestroyAllChildren(FriendGrid.gameObject);
        NoFriendLabel.gameObject.SetActive(false);
    }
    void SearchCallback(WWW www)
    {
        int num = SetUsers(www);
        // A result of -1 means the server reported an error and an alert was shown, so the label
        // is left unchanged.
        if(num >= 0) {
            updateNumLabel(num);
        }
    }
    void updateNumLabel(int num)
    {
        if(FollowSwitchButton.on) {
            NumLabel.text = num.ToString() + " Following";
            // The empty-list hint appears only when the list belongs to the current user.
            if(num == 0 && userId == SingletonMonoBehaviour<CurrentUser>.Instance.UserID) {
                NoFriendLabel.text = "You are not following any user now.\nPlease find friends by entering friend's username into\nsearch box and follow them.";
                NoFriendLabel.gameObject.SetActive(true);
            }
        }
        else {
            NumLabel.text = num.ToString() + " Followers";
            if(num == 0 && userId == SingletonMonoBehaviour<CurrentUser>.Instance.UserID) {
                NoFriendLabel.text = "There are no followers now.\nPlease find friends by entering friend's username into\nsearch box and follow them.";
                NoFriendLabel.gameObject.SetActive(true);
            }
        }
    }

    public void Back()
    {
        GameBGM.SoundEffect ().PlayCancel ();
        SingletonMonoBehaviour<SceneManager>.Instance.LoadOldScene();
    }

    public void FollowToggle(bool isFollowing)
    {
        if(isFollowing) {
            Following();
        }
        else {
            Follower();
        }
    }

    public void FindFriend()
    {
        // Passes Following as the popup's end action, so the following list reloads when that
        // action runs.
        FindFriendPopup.ShowFindFriendPopup(anchor, Following);
    }
}
