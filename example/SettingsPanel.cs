// Part of the "MainMenu" scene: the objects and serialized fields it holds, with its buttons wired.
// The settings (a button opening a panel that pops in: music and effects mute toggles, the language
// with its arrows, the Spil user id), the clickable background with its idle and action clips, the
// wheel's finger that clicks on a collision, and the wobble of the main buttons.
using GAF.Core;
using I2.Loc;
using UnityEngine;

public static class SettingsPanel
{
    public static void Build(Transform canvas)
    {
        // The behaviour sits on an object live from the start, so a saved mute is restored at once.
        var settings = Ui.Add<SettingPanelBehaviour>("Settings", canvas);
        var panel = Ui.Go("Panel", settings.transform, false);
        Ui.Button("ButtonSettings", settings.transform, () => panel.SetActive(true));
        var pop = panel.AddComponent<RefreshFeedBack>();
        pop.ScaleFactor = 1;
        pop.GoBack = false;
        pop.OnFirstEnable = true;
        Label("Title", panel.transform, "UI_MAIN_MENU/SETTINGS");
        var music = Ui.Button("ButtonMusic", panel.transform, settings.ToggleSoundBGM);
        Label("Label", music.transform, "UI_MAIN_MENU/MUSIC");
        settings.TrButtonMusic = music.gameObject.AddComponent<RectTransform>();
        var fx = Ui.Button("ButtonFX", panel.transform, settings.ToggleSoundFX);
        Label("Label", fx.transform, "UI_MAIN_MENU/EFFECTS");
        settings.TrButtonFX = fx.gameObject.AddComponent<RectTransform>();
        Ui.Button("ButtonLangPrevious", panel.transform, () => settings.ChangeLang(-1));
        Label("TextLang", panel.transform, "UI_MAIN_MENU/LANGUAGE");
        Ui.Button("ButtonLangNext", panel.transform, () => settings.ChangeLang(1));
        settings.TextUID = Ui.Text("TextUID", panel.transform);
        Ui.Button("ButtonClose", panel.transform, () => panel.SetActive(false));

        foreach (var name in new[] { "ButtonPlay", "ButtonVsAI" })
            canvas.Find(name).gameObject.AddComponent<ButtonPresence>();

        var background = Ui.Add<BackgroundClickable>("Background", null);
        background.GAF_Idle = Clip("Idle", background.transform, 48, true);
        background.GAF_Action = Clip("Action", background.transform, 36, false);
        background.GAF_Idle.play();
        background.GAF_Action.gameObject.SetActive(false);

        var wheel = Ui.Go("Wheel");
        Ui.Add<FingerWheel>("Finger", wheel.transform).clipWheel = AudioClip.Create("WheelClick", 0.1f);
    }

    static void Label(string name, Transform parent, string term) =>
        Ui.Text(name, parent).gameObject.AddComponent<Localize>().Term = term;

    static GAFBakedMovieClip Clip(string name, Transform parent, uint frames, bool loop)
    {
        var clip = Ui.Add<GAFBakedMovieClip>(name, parent);
        clip.framesCount = frames;
        clip.settings.targetFPS = 24;
        clip.settings.loop = loop;
        return clip;
    }
}
