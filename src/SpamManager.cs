using TMPro;
using UnityEngine;

/// <summary>
/// Shows the player's Spam (the in-game money).
/// </summary>
public class SpamManager : MonoBehaviour
{
    public static SpamManager Instance;

    public TextMeshProUGUI TxtSpam;

    void Awake()
    {
        Instance = this;
    }

    private bool isInit;

    /// <summary>
    /// The menu starts before the login has loaded PlayerData, so the first value is shown once it has.
    /// </summary>
    void Update()
    {
        if (!isInit && PlayerDataManager.Instance != null && PlayerDataManager.Instance.PlayerData != null)
        {
            isInit = true;
            Init();
        }
    }

    /// <summary>
    /// Writes the current PlayerData.Spam to the text.
    /// </summary>
    public void Init()
    {
        TxtSpam.text = PlayerDataManager.Instance.PlayerData.Spam.ToString();
    }
}
