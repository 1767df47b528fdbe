// Issue 10: the settings panel, the main menu's background, wobbling buttons, pop-in and wheel finger,
// and the battle scene's avatar moods, emotes and hand zoom, played through the example's input lines.
using System;
using GAF.Core;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Drives the main menu and the battle scene through text command lines and then checks scene
/// objects, sounds and saved preferences. Most tests call Start, which boots a save folder, marks
/// the tutorial as done, loads the menu and steps one frame. The tests then mix commands ("press",
/// "click", "collide", "down", "enter") with timed runs of the engine loop. Match builds on Start
/// to reach a match against the computer with a three-card hand. Dispose sets the static current
/// language back to English after each test, because the language tests change it.
/// </summary>
public class MenuTests : IDisposable
{
    /// <summary>
    /// The prefix ends with a slash, so a child name can be appended directly, as in Panel +
    /// "ButtonMusic".
    /// </summary>
    const string Panel = "Canvas/Settings/Panel/";

    public void Dispose() => LocalizationManager.CurrentLanguage = "English";

    /// <summary>
    /// Any non-empty reply from Commands.Run fails the test, so every command used here must answer
    /// with an empty string.
    /// </summary>
    static void Run(string line) => Assert.Equal("", Commands.Run(line));

    /// <summary>
    /// The null-conditional chain yields null when the object or its text component is missing, so
    /// a comparison fails cleanly instead of throwing.
    /// </summary>
    static string Text(string path) => Commands.Find(path)?.GetComponent<TMPro.TMP_Text>()?.text;

    /// <summary>
    /// A null result for a missing path is how the clip and emote tests check that an object has
    /// gone.
    /// </summary>
    static Transform At(string path) => Commands.Find(path)?.transform;

    /// <summary>A player who has done the tutorial starts the program with that save folder.</summary>
    static void Start(string save)
    {
        Game.Boot(save);
        // The flag is set after Boot and before the scene load, so it is already in place when the
        // menu starts.
        PlayerPrefs.SetInt("TutoDone", 1);
        SceneManager.LoadScene("MainMenu");
        // SceneManager.LoadScene completes on the next frame, so one frame is stepped before any
        // object is looked up.
        EngineLoop.Frame();
    }

    [Fact]
    public void MutingMusicAndEffectsSurvivesARestart()
    {
        string save = Scenes.FreshSave();
        Start(save);
        Run("press Canvas/Settings/ButtonSettings");
        // The settings panel shows the SDK's user id after the "UID : " prefix.
        Assert.Equal("UID : " + SpilGames.Unity.Spil.Instance.GetSpilUserId(), Text(Panel + "TextUID"));
        Run("press " + Panel + "ButtonMusic");
        Run("press " + Panel + "ButtonFX");

        // Starting again from the same save folder shows that the mutes were saved, not only held
        // in memory.
        Start(save);
        var sound = SoundManager.Instance;
        Assert.True(sound.AudioMusic.mute && sound.AudioFx.mute && sound.AudioFx2.mute);
        Run("press Canvas/Settings/ButtonSettings");
        // A muted button is turned to 270 degrees about z; precision 1 compares the angles to one
        // decimal place.
        Assert.Equal(270, At(Panel + "ButtonMusic").localEulerAngles.z, 1);
        Assert.Equal(270, At(Panel + "ButtonFX").localEulerAngles.z, 1);

        Run("press " + Panel + "ButtonMusic");
        Assert.False(sound.AudioMusic.mute);
        Assert.Equal(0, At(Panel + "ButtonMusic").localEulerAngles.z, 1);
        // Unmuting writes 0 back to the IsAudioMusicMute preference.
        Assert.Equal(0, PlayerPrefs.GetInt("IsAudioMusicMute"));
    }

    [Fact]
    public void TheLanguageArrowsChangeTheShownTexts()
    {
        Start(Scenes.FreshSave());
        EngineLoop.Run(3.1f); // the login starts, with its loading message
        Run("press Canvas/Settings/ButtonSettings");
        Assert.Equal(new[] { "Settings", "Music", "English" }, new[] { Text(Panel + "Title"), Text(Panel + "ButtonMusic/Label"), Text(Panel + "TextLang") });
        Assert.Equal("Connecting to the server...", Text("LoadingPanel/Message"));

        Run("press " + Panel + "ButtonLangNext");
        Assert.Equal("French", LocalizationManager.CurrentLanguage);
        Assert.Equal(new[] { "Paramètres", "Musique", "Français" }, new[] { Text(Panel + "Title"), Text(Panel + "ButtonMusic/Label"), Text(Panel + "TextLang") });
        // Text outside the settings panel, here the loading message, is translated as well.
        Assert.Equal("Connexion au serveur...", Text("LoadingPanel/Message"));

        Run("press " + Panel + "ButtonLangNext");
        Assert.Equal("English", Text(Panel + "TextLang"));
        Run("press " + Panel + "ButtonLangPrevious");
        Assert.Equal("Français", Text(Panel + "TextLang"));
    }

    [Fact]
    public void ClickingTheBackgroundPlaysTheActionClipThenTheIdleOneAgain()
    {
        Start(Scenes.FreshSave());
        var idle = At("Background/Idle").GetComponent<GAFBakedMovieClip>();
        Assert.True(idle.isPlaying());

        Run("click Background");
        var action = At("Background/Action").GetComponent<GAFBakedMovieClip>();
        Assert.True(action.isPlaying());
        // While the action clip plays, the idle clip's object cannot be found under the
        // background.
        Assert.Null(At("Background/Idle"));

        // Running to 0.2 s before the action clip's duration and then 0.3 s more brackets its end:
        // the clip exists at the first check and is gone 0.1 s after its end.
        EngineLoop.Run(action.duration() - 0.2f);
        Assert.NotNull(At("Background/Action"));
        EngineLoop.Run(0.3f);
        Assert.Null(At("Background/Action"));
        // The same idle component plays again from near its start, below frame 5.
        Assert.True(At("Background/Idle") != null && idle.isPlaying() && idle.currentFrameNumber < 5);
    }

    [Fact]
    public void TheMainButtonsWobbleNowAndThen()
    {
        Start(Scenes.FreshSave());
        var play = At("Canvas/ButtonPlay");
        for (int shakes = 0; shakes < 2; shakes++)
        {
            // Waits, with a limit of 10, for the scale to leave one, meaning a wobble has started;
            // 1.1 s later the scale must be back to exactly one. The second pass shows that the
            // wobble repeats.
            Scenes.RunUntil(() => play.localScale != Vector3.one, 10);
            EngineLoop.Run(1.1f);
            Assert.Equal(Vector3.one, play.localScale);
        }
    }

    [Fact]
    public void TheSettingsPanelPopsInEachTimeItOpens()
    {
        Start(Scenes.FreshSave());
        for (int open = 0; open < 2; open++)
        {
            Run("press Canvas/Settings/ButtonSettings");
            var panel = At("Canvas/Settings/Panel");
            // Right after the press the scale is not yet one, so the pop starts from another size.
            Assert.NotEqual(Vector3.one, panel.localScale);
            float most = 0;
            // The for's increment both advances the time counter and steps a frame, keeping the
            // largest x scale seen over 0.6 s.
            for (float t = 0; t < 0.6f; t += EngineLoop.FrameStep, EngineLoop.Frame()) most = Math.Max(most, panel.localScale.x);
            Assert.True(most > 1, "the elastic pop overshoots");
            Assert.Equal(Vector3.one, panel.localScale);
            // Closing the panel lets the second pass check that the pop plays again on each
            // opening.
            Run("press " + Panel + "ButtonClose");
        }
    }

    [Fact]
    public void TheWheelsFingerClicksOnACollisionButNotTwiceInARow()
    {
        Start(Scenes.FreshSave());
        var finger = At("Wheel/Finger").GetComponent<FingerWheel>();
        var first = finger.clipWheel;
        EngineLoop.Run(0.1f);
        Run("collide Wheel/Finger");
        Assert.Same(first, SoundManager.Instance.AudioFx.lastPlayed);

        // A new clip makes a second sound distinguishable from the first.
        finger.clipWheel = AudioClip.Create("Other", 0.1f);
        Run("collide Wheel/Finger");
        // A collision right after the first plays nothing, so lastPlayed still holds the first
        // clip.
        Assert.Same(first, SoundManager.Instance.AudioFx.lastPlayed);
        EngineLoop.Run(0.1f);
        Run("collide Wheel/Finger");
        // After another 0.1 s a collision plays again, now with the swapped clip.
        Assert.Same(finger.clipWheel, SoundManager.Instance.AudioFx.lastPlayed);
    }

    static RoundManager Round => RoundManager.Instance;

    /// <summary>From the menu, a match against the computer, run until the first-blood cards are dealt.</summary>
    static void Match()
    {
        Start(Scenes.FreshSave());
        // The computer match button is pressed only once player data is initialised.
        Scenes.RunUntil(() => PlayerDataManager.Instance.isInit, 20);
        Run("press Canvas/ButtonVsAI");
        // Waits, with a limit of 30, for the round manager, the first-blood text and a three-card
        // hand.
        Scenes.RunUntil(() => Round != null && Commands.Find("Canvas/TextFirstBlood") != null && Round.players[0].hand.cards.Count == 3, 30);
    }

    [Fact]
    public void AnEmoteShowsItsMoodOnTheAvatarThenNormalAgain()
    {
        Match();
        Run("press Canvas/ButtonEmotes");
        EngineLoop.Run(0.25f);
        // After 0.25 s the emote menu has fully scaled in.
        Assert.Equal(Vector3.one, At("Canvas/Emotes/Emote3").localScale);

        Run("press Canvas/Emotes/Emote1");
        var avatar = Round.players[0].AvatarBehaviour;
        var troll = avatar.GAF_Moods[(int)AvatarBehaviour.Face_Mood.TROLL];
        Assert.True(troll.gameObject.activeSelf && troll.isPlaying());
        Assert.False(avatar.GAF_Moods[0].gameObject.activeSelf);
        // The emote sound's name joins "emo", the avatar id and the emote number, e.g. "emo" + 3 +
        // "_1" gives "emo3_1".
        Assert.Equal("emo" + avatar.IdAvatar + "_1", SoundManager.Instance.AudioFx.lastPlayed.name);
        // Once the troll clip's duration has run, the mood returns to NORMAL.
        EngineLoop.Run(troll.duration());
        Assert.Equal(AvatarBehaviour.Face_Mood.NORMAL, avatar.Mood);
        Assert.True(avatar.GAF_Moods[0].gameObject.activeSelf && !troll.gameObject.activeSelf);

        Run("press Canvas/ButtonEmotes");
        EngineLoop.Run(0.25f);
        // A second press closes the menu; after 0.25 s the emote is no longer found.
        Assert.Null(At("Canvas/Emotes/Emote1"));
    }

    [Fact]
    public void AClickZoomsTheHandAndTheAreasOverItResetItOrCarryTheSelectedCard()
    {
        Match();
        // The first-blood choice is made by clicking a hand card.
        Run("click Player0/Hand/HandCard(Clone)");
        // Waits, with a limit of 60, for the player's PLAYCARD phase with an interactable skip
        // button.
        Scenes.RunUntil(() => Round.currentPlayer == 0 && Round.currentPhase == RoundManager.e_GamePhase.PLAYCARD && Round.buttonSkipTurn.interactable, 60);
        var hand = At("Player0/Hand");
        Run("click Player0/Hand");
        EngineLoop.Run(0.3f);
        // Clicking the hand zooms it to 0.4; clicking the hand zone brings it back to 0.3125.
        Assert.Equal(new Vector3(.4f, .4f, 1), hand.localScale);
        Run("click Player0/HandZone");
        EngineLoop.Run(0.3f);
        Assert.Equal(new Vector3(.3125f, .3125f, 1), hand.localScale);

        Run("down Player0/Hand/HandCard(Clone)");
        // A pointer down on a card makes it CardSelector's selected hand card.
        var card = CardSelector.Instance.selectedHandCard.transform;
        EngineLoop.Run(0.3f);
        Run("enter Player0/DragZone");
        Assert.NotEqual(0f, card.rotation.y); // tilted the way the pointer moved
        EngineLoop.Run(0.3f);
        var zone = At("Player0/DragZone").position;
        // In the drag zone the card sits at the zone's x and y, at the drag camera distance,
        // within 0.05.
        Assert.True((new Vector3(zone.x, zone.y, CardSelector.Instance.m_cameraDistDrag) - card.position).magnitude < 0.05f, "the card follows the pointer");
        Run("enter Player0/HandZone");
        EngineLoop.Run(0.3f);
        Assert.False(CardSelector.Instance.m_followMouse);
        Assert.True((new Vector3(0, 21, -10.5f) - card.localPosition).magnitude < 0.05f, "the card is lifted again");
    }

    [Fact]
    public void TheChosenLanguageStaysWhenTheMenuIsLoadedAgain()
    {
        Start(Scenes.FreshSave());
        Run("press Canvas/Settings/ButtonSettings");
        Run("press " + Panel + "ButtonLangNext");
        // Only the scene is reloaded, without Boot, so the language must survive a scene load;
        // Dispose resets it afterwards.
        SceneManager.LoadScene("MainMenu");
        EngineLoop.Frame();
        Assert.Equal("French", LocalizationManager.CurrentLanguage);
        Run("press Canvas/Settings/ButtonSettings");
        Assert.Equal("Français", Text(Panel + "TextLang"));
    }

    [Fact]
    public void ALoadingShownAsAnErrorIsRed()
    {
        Start(Scenes.FreshSave());
        // With these flags the message is shown as an error, and its color must equal Color.red
        // exactly.
        LoadingPanelManager.Instance.ShowLoading("UI/LOADING_BAD", false, true, true);
        Assert.Equal(Color.red, LoadingPanelManager.Instance.Message.color);
    }
}
