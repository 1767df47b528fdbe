/*
 * Builds the friend list from the friends service. LoadFriends awaits GetFriends as a coroutine,
 * sorts the friends by descending FIP, stores each one in PlayerDataManager.Friends by user id and
 * clones one numbered row per friend. The rows list owns those clones, so ClearRows can destroy
 * them on a reload or in CloseService, which also stops any running load or invite. Invite gets a
 * game id, stores it in IDFriendGame and loads BattleScene. On failure it shows an error for two
 * seconds and stays in the menu.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Stormancer.Plugins.Friends;
using Stormancer.Plugins.Friends.Dto;

/// <summary>
/// The main menu's friend list: one LeaderBoardElement row per friend (name, FIP, country flag, status),
/// filled from PlayerDataManager's FriendsService; a row's button invites that friend to a game.
/// </summary>
public class FriendsManager : MonoBehaviour
{
    /// <summary>Row template (kept inactive in the scene); one clone per friend goes under Content.</summary>
    public LeaderBoardElement RowPrefab;
    public Transform Content;

    private readonly List<GameObject> rows = new List<GameObject>();

    /// <summary>Lists the friends again (called once the friends and invitation services are stored).</summary>
    public void Init()
    {
        FriendsService service = PlayerDataManager.Instance.friendsService;
        // Without a friends service nothing is loaded, and the current rows stay as they are.
        if (service != null)
        {
            StartCoroutine(LoadFriends(service));
        }
    }

    public void CloseService()
    {
        StopAllCoroutines();
        ClearRows();
        PlayerDataManager.Instance.Friends = null;
    }

    /// <summary>Invites the row's friend; the game id it gives is joined in BattleScene.</summary>
    public void Invite(LeaderBoardElement _row)
    {
        if (PlayerDataManager.Instance.gameInvitationService != null)
        {
            StartCoroutine(InviteRoutine(_row.UserID));
        }
    }

    private IEnumerator LoadFriends(FriendsService _service)
    {
        Task<List<Friend>> task = _service.GetFriends();
        yield return task.AsCouroutine();
        // On failure the error is logged, and the previous rows and Friends dictionary are left
        // untouched.
        if (task.IsFaulted)
        {
            Debug.LogError(task.Exception);
            yield break;
        }

        ClearRows();
        PlayerDataManager.Instance.Friends = new Dictionary<string, Friend>();
        List<Friend> friends = task.Result;
        // Highest FIP first: with FIPs 40, 90 and 60, the rows read 90, 60, 40 and get ranks 1, 2,
        // 3 from i + 1.
        friends.Sort((a, b) => b.Fip.CompareTo(a.Fip));
        for (int i = 0; i < friends.Count; i++)
        {
            Friend friend = friends[i];
            // The indexer overwrites, so a duplicate user id replaces the earlier entry instead of
            // throwing; both friends still get a row.
            PlayerDataManager.Instance.Friends[friend.UserId] = friend;
            // Without a template the dictionary is still filled; only the rows are skipped.
            if (RowPrefab == null)
            {
                continue;
            }
            GameObject row = Instantiate(RowPrefab.gameObject, Content);
            // The template is kept inactive, so each clone has to be switched on.
            row.SetActive(true);
            rows.Add(row);
            LeaderBoardElement element = row.GetComponent<LeaderBoardElement>();
            element.UserID = friend.UserId;
            element.RankValue = i + 1;
            element.Pseudo = friend.Name;
            element.FIP_Value = friend.Fip;
            element.Country = friend.Country;
            element.Status = ToRowStatus(friend.Status);
        }
    }

    private IEnumerator InviteRoutine(string _userId)
    {
        // The loading handle is disposed when this block ends, whether the invite succeeds or
        // fails after the two-second message.
        using (LoadingPanelManager.Instance.ShowLoading("UI/LOADING_WAITING_OPPONENT"))
        {
            Task<string> task = PlayerDataManager.Instance.gameInvitationService.Invite(_userId);
            yield return task.AsCouroutine();
            if (task.IsFaulted)
            {
                LoadingPanelManager.Instance.SetMessage("UI/LOADING_BAD", true);
                Debug.LogError(task.Exception);
                yield return new WaitForSeconds(2f);
                yield break;
            }
            PlayerDataManager.Instance.IDFriendGame = task.Result;
        }

        PlayerDataManager.Instance.VsAI = false;
        LoadingPanelManager.Instance.ShowLoading("UI/LOADING_WAITING_OPPONENT", true, true);
        SceneManager.LoadScene("BattleScene");
    }

    private static LeaderBoardElement.e_PlayerStatus ToRowStatus(FriendStatus _status)
    {
        switch (_status)
        {
            case FriendStatus.Online: return LeaderBoardElement.e_PlayerStatus.CONNECTED;
            case FriendStatus.Away: return LeaderBoardElement.e_PlayerStatus.AWAY;
            case FriendStatus.Disconnected: return LeaderBoardElement.e_PlayerStatus.NONE;
            // Any other status shows as UNKNOW.
            default: return LeaderBoardElement.e_PlayerStatus.UNKNOW;
        }
    }

    private void ClearRows()
    {
        foreach (GameObject row in rows)
        {
            // Rows already destroyed elsewhere compare equal to null in Unity and are skipped.
            if (row != null)
            {
                Destroy(row);
            }
        }
        rows.Clear();
    }
}
