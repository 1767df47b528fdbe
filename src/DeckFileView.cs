using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One deck file (folder) of the deck menu; DeckMenuTransitionManager moves and fades its parts.
/// </summary>
public class DeckFileView : MonoBehaviour
{
    /// <summary>
    /// The file's colour: the index of its sprites in SpsPaperSortLittle / SpsPaperSortLong.
    /// </summary>
    public enum e_FileColor
    {
        RED = 0,
        BLUE = 1,
        GREEN = 2,
        YELLOW = 3,
        PURPLE = 4
    }

    public e_FileColor FileColor;
    public CanvasGroup block;
    public Button bt;
    public Behaviour DeckNameSetter;
    public Image ExpandTicket;
    public Transform ImgPaperFront;
    public Image ImgPictureAvatar;
    public Image[] ImgsExpandSort;
    public Sprite[] SpsPaperSortLittle;
    public Sprite[] SpsPaperSortLong;

    /// <summary>
    /// Back to the closed state: the file can be chosen and its name is not editable.
    /// </summary>
    public void OnEnable()
    {
        if (bt)
            bt.interactable = true;
        if (DeckNameSetter)
            DeckNameSetter.enabled = false;
    }
}
