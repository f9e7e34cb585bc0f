/*
 * Builds friend-list rows from a user-search JSON response and then sets each row's status and
 * buttons from a second lookup of the followed users. SetUsers fills the grid and collects the ids
 * of followed users. It sends those ids to NoticeManager in batches, and each batch's reply comes
 * back to UpdateStatus(List). UpdateStatus(List) matches the reply to the grid's rows by user id.
 * Subclasses supply the HTTP request and pass its response to SetUsers.
 */
using VelteVia;
using System.Collections.Generic;
using UnityEngine;

public class DisplayUserList : MonoBehaviour
{
    /// <summary>
    /// Largest number of user ids sent in one NoticeManager lookup; ArrayChunk splits longer id
    /// lists into batches of this size.
    /// </summary>
    const int SearchLimit = 20;
    
    [SerializeField]
    protected UIDraggablePanel FriendDraggablePanel;

    [SerializeField]
    protected UIGrid           FriendGrid;

    [SerializeField]
    protected GameObject       FriendCellPrefab;
    
    [SerializeField]
    protected GameObject       LoadingObjects;
    
    private static Dictionary<string, int> statusCount;
    
    
    /// <summary>
    /// Returns -1 after showing the first server error, 0 if a user entry has no user_id, or else
    /// the number of rows filled. Rows are reused or created by index through NGUIUtility.GetCell.
    /// </summary>
    protected int SetUsers(WWW www)
    {
        JSONObject json = new JSONObject(www.text);
        if (!json["result"].b) {
            new Alert().Show("Error", json["errors"].list[0].str, new []{"OK"}, null);
            return -1;
        }
        
        List<string> ids = new List<string>();
        int i = 0;
        foreach (var user in json["users"].list) {
            // Stops at the first entry without an id, so the earlier rows keep their data but the
            // grid is not repositioned and status is not requested.
            if (user["user_id"] == null) {
                return 0;
            }
            GameObject item = NGUIUtility.GetCell(FriendCellPrefab, FriendGrid.gameObject, i);
            
            FriendCell cell = item.GetComponent<FriendCell>();
            // The second argument is true only when this row's user is the logged-in user from
            // LoginInfo.
            cell.SetJson(user, user["user_id"].str == SingletonMonoBehaviour<LoginInfo>.Instance.id, this);
            i++;
            if (user["follow"].b) {
                ids.Add(user["user_id"].str);
            }
        }
        FriendGrid.Reposition();
        FriendDraggablePanel.ResetPosition();

        // With 45 followed ids this sends three lookups of 20, 20 and 5 ids, and UpdateStatus runs
        // once for each reply.
        if (ids.Count > 0) {
            string[][] idChunked = ArrayChunk(ids.ToArray(), SearchLimit);
            foreach (var iChunked in idChunked) {
                SingletonMonoBehaviour<NoticeManager>.Instance.SearchUsersInfoByIDs(iChunked, UpdateStatus, null);
            }
        } else {
            // With no followed users, an empty list is passed directly so the rows that can be
            // followed still get their follow button.
            UpdateStatus(new List<JSONObject>());
        }
        
        return i;
    }
    
    public void UpdateStatus(string[] ids)
    {
        // Separate chunks to avoid get huge data.
        var idChunked = ArrayChunk(ids, SearchLimit);
        foreach (var iChunked in idChunked) {
            SingletonMonoBehaviour<NoticeManager>.Instance.SearchUsersInfoByIDs(iChunked, UpdateStatus, null);
        }
    }

    /// <summary>
    /// Walks every row in the grid. A followed row is updated only if its user_id appears in the
    /// list, so rows from other batches keep their state. A row that can be followed shows only its
    /// follow button, and any other row is left as it is.
    /// </summary>
    protected void UpdateStatus(List<JSONObject> list)
    {
        foreach (Transform trans in FriendGrid.transform) {
            FriendCell cell = trans.GetComponent<FriendCell>();
            Transform status = trans.Find("Status");
            Transform challengeButton = trans.Find("ChallengeButton");
            Transform followButton = trans.Find("FollowButton");
            Transform nowPlayingButton = trans.Find("NowPlayingButton");
            if (cell.Follow) {
                foreach (JSONObject user in list) {
                    if (cell.UserId == user["user_id"].str) {
                        switch(user["state"].str) {
                        // Any of these states shows the challenge button.
                        case "opening":
                        case "mypage":
                        case "option":
                        case "practice":
                        case "watch":
                        case "ranking":
                        case "game_end":
                            status.gameObject.SetActive(false);
                            challengeButton.gameObject.SetActive(true);
                            followButton.gameObject.SetActive(false);
                            nowPlayingButton.gameObject.SetActive(false);
                            break;
                        // A user in a game shows the now-playing button, and the row keeps
                        // last_game_id.
                        case "game":
                            status.gameObject.SetActive(false);
                            challengeButton.gameObject.SetActive(false);
                            followButton.gameObject.SetActive(false);
                            nowPlayingButton.gameObject.SetActive(true);
                            cell.GameId = user["last_game_id"].str;
                            break;
                        // Any other state, including unknown ones, shows the offline sprite.
                        default:
                            status.gameObject.SetActive(true);
                            status.GetComponent<UISprite>().spriteName = "btn_offline";
                            challengeButton.gameObject.SetActive(false);
                            followButton.gameObject.SetActive(false);
                            nowPlayingButton.gameObject.SetActive(false);
                            break;
                        }
                    }
                }
            } else if (cell.CanFollow) {
                status.gameObject.SetActive(false);
                challengeButton.gameObject.SetActive(false);
                followButton.gameObject.SetActive(true);
                nowPlayingButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Splits the array into consecutive pieces of at most chunkSize items. With length 45 and
    /// chunkSize 20: 45/20 = 2, the remainder 5 adds a third piece, and the copy counts are 20, 20
    /// and 5. An empty array gives zero pieces.
    /// </summary>
    private T[][] ArrayChunk<T>(T[] array, int chunkSize)
    {
        var length = array.Length;
        var resultLength = length / chunkSize;
		if ((length % chunkSize) > 0)
			resultLength++;
        var result = new T[resultLength][];
		for (var i = 0; i < resultLength; i++) {
            var copyCount = System.Math.Min(length - chunkSize * i, chunkSize);
            var temp = new T[copyCount];
            System.Array.Copy(array, chunkSize * i, temp, 0, copyCount);
            result[i] = temp;
        }
        return result;
    }
}
