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

    void OnEnable()
    {
        if (PlayerDataManager.Instance != null && PlayerDataManager.Instance.PlayerData != null)
            Init();
    }

    /// <summary>
    /// Writes the current PlayerData.Spam to the text.
    /// </summary>
    public void Init()
    {
        TxtSpam.text = PlayerDataManager.Instance.PlayerData.Spam.ToString();
    }
}
