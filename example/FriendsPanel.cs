// Part of the "MainMenu" scene: the friend list, FriendsManager's Content and its row template (a
// LeaderBoardElement kept inactive in the scene), whose invite button calls FriendsManager.Invite(row).
using UnityEngine;
using UnityEngine.UI;

public static class FriendsPanel
{
    public static void Build(FriendsManager friends)
    {
        friends.Content = Ui.Go("Content", friends.transform).transform;
        var row = Ui.Add<LeaderBoardElement>("Row", friends.transform);
        row.gameObject.SetActive(false);
        row.TMP_Rank = Ui.Text("Rank", row.transform);
        row.TMP_Pseudo = Ui.Text("Name", row.transform);
        row.TMP_FIP = Ui.Text("FIP", row.transform);
        row.ImgCountry = Ui.Image("Country", row.transform);
        // One per status in LeaderBoardElement.e_PlayerStatus order: unknown, connected (invite), away.
        var invite = Ui.Button("ButtonInvite", row.transform).gameObject.AddComponent<FriendRowButton>();
        invite.Friends = friends;
        invite.Row = row;
        row.Buttons = new[] { Ui.Go("StatusUnknown", row.transform), invite.gameObject, Ui.Go("StatusAway", row.transform) };
        friends.RowPrefab = row;
    }
}

/// <summary>
/// The scene's OnClick entry of the row's button (FriendsManager.Invite with the row itself as argument):
/// the stand-in's UnityEvent does not carry such an entry over to a row's copy, so each copy adds it when it wakes.
/// </summary>
public class FriendRowButton : MonoBehaviour
{
    public FriendsManager Friends;
    public LeaderBoardElement Row;

    void Awake() => GetComponent<Button>().onClick.AddListener(() => Friends.Invite(Row));
}
