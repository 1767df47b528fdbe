using I2.Loc;
using TMPro;
using UnityEngine;

/// <summary>
/// The tutorial's shop keeper: shows a message (an I2 term) in GoTuto, pausing the game
/// (Time.timeScale 0) until the player dismisses it when asked; also the name entry (GoInputPseudo)
/// and the booster picture (GoBooster) at the end of the tutorial.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public enum e_ShopKeeperState
    {
        NORMAL = 0,
        HAPPY = 1,
        ANGRY = 2
    }

    public static TutorialManager instance;

    /// <summary>The message overlay; while it shows, cards cannot be clicked.</summary>
    public GameObject GoTuto;
    /// <summary>The message text inside GoTuto.</summary>
    public TextMeshProUGUI TxtMessage;
    public GameObject GoBooster;
    /// <summary>The name entry; RoundManager waits until it is hidden again.</summary>
    public GameObject GoInputPseudo;
    /// <summary>The name the player typed.</summary>
    public TextMeshProUGUI TxtPseudo;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Shows the term's text. With _pause the game stops (Time.timeScale 0) until HideMessage.
    /// </summary>
    public void ShowShopKeeperMessage(string _term, e_ShopKeeperState _state, bool _pause)
    {
        TxtMessage.text = LocalizationManager.GetTermTranslation(_term) ?? _term;
        GoTuto.SetActive(true);
        if (_pause)
            Time.timeScale = 0;
    }

    /// <summary>
    /// The message's button: hides the message and resumes the game.
    /// </summary>
    public void HideMessage()
    {
        GoTuto.SetActive(false);
        Time.timeScale = 1;
    }

    /// <summary>
    /// The name entry's button: once a name is typed, hides the entry and the message.
    /// </summary>
    public void ValidatePseudo()
    {
        if (string.IsNullOrWhiteSpace(TxtPseudo.text))
            return;
        GoInputPseudo.SetActive(false);
        GoTuto.SetActive(false);
    }
}
