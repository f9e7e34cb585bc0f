/*
 * Popup that searches users by name and shows the results in the inherited grid;
 * ShowFindFriendPopup loads it from Resources and opens it as a modal under the given anchor.
 */
using UnityEngine;

public class FindFriendPopup : DisplayUserList
{
    [SerializeField]
    GameObject NameInput;

    [SerializeField]
    GameObject PlaceHolder;

    public static void ShowFindFriendPopup(UIAnchor anchor, System.Action endAction)
    {
        // The prefab comes from Resources under the name "FindFriendPopup" and is parented to the
        // anchor before ModalPopup shows it.
        GameObject box = Instantiate(Resources.Load("FindFriendPopup")) as GameObject;
        box.transform.parent = anchor.gameObject.transform;
        ModalPopup.Show(anchor, box, null, endAction);
    }

    public void Search()
    {
        // Old results are destroyed before each search so that SetUsers starts from an empty grid.
        clear();
        
        string name = NameInput.GetComponent<UIInput>().text;
        string url = WebServerEnvironment.API.NameSearchFromFriend(name);
        new HTTPWWW()
            .SetIndicator (LoadingObjects)
            .SimpleGetURL (url, SearchCallback);
    }

    void SearchCallback(WWW www)
    {
        SetUsers(www);
    }

    void clear()
    {
        NGUIUtility.DestroyAllChildren(FriendGrid.gameObject);
    }

}
