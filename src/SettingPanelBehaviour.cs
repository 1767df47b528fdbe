/*
 * Runs a settings panel that restores the music and effect mute states saved in PlayerPrefs, shows
 * them as button rotations, displays the Spil user ID and cycles the localization language. Each
 * toggle flips a SoundManager mute, stores 1 or 0 for it, then refreshes the buttons. Language
 * changes move an index through the language list with wraparound.
 */
using I2.Loc;
using SpilGames.Unity;
using TMPro;
using UnityEngine;

public class SettingPanelBehaviour : MonoBehaviour
{
    public RectTransform TrButtonMusic;
    public RectTransform TrButtonFX;
    public TextMeshProUGUI TextUID;
    private int currentIndexLang;

    private void Awake()
    {
        currentIndexLang = LocalizationManager.GetAllLanguages().IndexOf(LocalizationManager.CurrentLanguage);
        ChangeLang(0);
    }

    private void Start()
    {
        // Each saved flag of 1 is applied by toggling, so it mutes only if the source starts
        // unmuted.
        if (PlayerPrefs.GetInt("IsAudioMusicMute", 0) == 1)
        {
            ToggleSoundBGM();
        }
        if (PlayerPrefs.GetInt("IsAudioFxMute", 0) == 1)
        {
            ToggleSoundFX();
        }

        currentIndexLang = LocalizationManager.GetAllLanguages().IndexOf(LocalizationManager.CurrentLanguage);

        ChangeLang(0);

        CheckButtonSound();

        TextUID.text = string.Empty;
        if (Spil.Instance != null)
        {
            TextUID.text = "UID : " + Spil.Instance.GetSpilUserId();
        }
    }

    // Event Button Setting
    //Toggle Sound
    public void ToggleSoundBGM()
    {
        SoundManager.Instance.AudioMusic.mute = !SoundManager.Instance.AudioMusic.mute;
        PlayerPrefs.SetInt("IsAudioMusicMute", SoundManager.Instance.AudioMusic.mute ? 1 : 0);
        CheckButtonSound();
    }

    public void ToggleSoundFX()
    {
        SoundManager.Instance.AudioFx.mute = !SoundManager.Instance.AudioFx.mute;
        // Both effect sources share one mute state, but only AudioFx's state is saved.
        SoundManager.Instance.AudioFx2.mute = SoundManager.Instance.AudioFx.mute;
        PlayerPrefs.SetInt("IsAudioFxMute", SoundManager.Instance.AudioFx.mute ? 1 : 0);
        CheckButtonSound();
    }

    private void CheckButtonSound()
    {
        // A muted button is rotated -90 degrees about Z, and an unmuted one is reset to zero.
        TrButtonMusic.localEulerAngles = SoundManager.Instance.AudioMusic.mute ? new Vector3(0f, 0f, -90f) : Vector3.zero;
        TrButtonFX.localEulerAngles = SoundManager.Instance.AudioFx.mute ? new Vector3(0f, 0f, -90f) : Vector3.zero;
    }

    //Change Language
    public void ChangeLang(int _value)
    {
        string currLang = LocalizationManager.GetAllLanguages()[currentIndexLang];
        currentIndexLang += _value;

        // The index wraps both ways: -1 from 0 lands on the last language, and passing the end
        // returns to 0.
        if (currentIndexLang < 0)
        {
            currentIndexLang = LocalizationManager.GetAllLanguages().Count - 1;
        }
        else if (currentIndexLang >= LocalizationManager.GetAllLanguages().Count)
        {
            currentIndexLang = 0;
        }

        LocalizationManager.CurrentLanguage = LocalizationManager.GetAllLanguages()[currentIndexLang];

        // Indexes above 6 are skipped by stepping again in the same direction. For example, +1
        // from 6 runs to the end and wraps to 0.
        if (currentIndexLang > 6)
        {
            ChangeLang(_value);
        }
    }
}
