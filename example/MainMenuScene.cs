// The "MainMenu" scene: the objects and serialized fields the scene holds, with its buttons wired.
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Creates the MainMenu scene's objects while they are inactive, then turns them on.
/// </summary>
public static class MainMenuScene
{
    public static void Build()
    {
        // Created inactive so every component and field is set before activation at the end; Unity
        // calls Awake and OnEnable only when the object becomes active.
        var managers = Ui.Go("Managers", null, false);
        var data = managers.AddComponent<DataManager>();
        // Uses the embedded JSON only when the game is not in production mode.
        data.Use_LocalEmbededJson = !Root.Settings.DataLoader.InProd;
        // The five data files are read from Game.DataFolder.
        data.DataContentAsset = Game.DataFile("Cards.json");
        data.DataSetAsset = Game.DataFile("RulesSet.json");
        data.DataTypesAsset = Game.DataFile("CardTypes.json");
        data.DataRarAsset = Game.DataFile("CardRarities.json");
        data.DataExtAsset = Game.DataFile("CardExtensions.json");
        managers.AddComponent<PlayerDataManager>();
        managers.AddComponent<TFCG_BundleManager>();
        managers.AddComponent<Online>();
        var sound = managers.AddComponent<SoundManager>();
        // Three separate AudioSources, each on its own child object.
        sound.AudioFx = Ui.Add<AudioSource>("AudioFx", managers.transform);
        sound.AudioFx2 = Ui.Add<AudioSource>("AudioFx2", managers.transform);
        sound.AudioMusic = Ui.Add<AudioSource>("AudioMusic", managers.transform);

        var loading = Ui.Go("LoadingPanel", null, false);
        var panel = loading.AddComponent<LoadingPanelManager>();
        panel.CanvasGroup = loading.AddComponent<CanvasGroup>();
        panel.SpsLoading = Ui.Blanks("Loading", 3);
        panel.ImgLoadingTroll = Ui.Image("ImgLoadingTroll", loading.transform);
        panel.BackgroundTransparent = Ui.Image("BackgroundTransparent", loading.transform);
        panel.BackgroundImage = Ui.Image("BackgroundImage", loading.transform);
        panel.Message = Ui.Text("Message", loading.transform);
        panel.LocMessage = panel.Message.gameObject.AddComponent<Localize>();
        panel.TLoading = Ui.Go("TLoading", loading.transform, false).transform;
        panel.TextTipsLoc = Ui.Text("Tips", loading.transform).gameObject.AddComponent<Localize>();

        // The MainCamera tag lets Camera.main find this camera.
        Ui.Add<Camera>("Main Camera", null).gameObject.tag = "MainCamera";

        var canvas = Ui.Go("Canvas", null, false);
        var contact = Ui.Add<ContactServer>("ContactServer", canvas.transform);
        contact.FriendsManager = Ui.Add<FriendsManager>("Friends", canvas.transform);
        FriendsPanel.Build(contact.FriendsManager);
        contact.textFIP = Ui.Text("TextFIP", canvas.transform);
        // Each play button sets the vs-AI flag before loading BattleScene, because listeners run
        // in the order they are added.
        contact.MainInterfaceButtons = new[]
        {
            Ui.Button("ButtonPlay", canvas.transform, () => contact.SetVsAI(false), () => contact.LoadScene("BattleScene")),
            Ui.Button("ButtonVsAI", canvas.transform, () => contact.SetVsAI(true), () => contact.LoadScene("BattleScene")),
        };

        // SettingsPanel finds ButtonPlay and ButtonVsAI under the canvas by name, so it must run
        // after those buttons are made.
        DeckMenuPanel.Build(canvas.transform);
        BoosterPanel.Build(canvas.transform);
        SettingsPanel.Build(canvas.transform);

        // The managers are turned on first, then the loading panel, then the canvas.
        managers.SetActive(true);
        loading.SetActive(true);
        canvas.SetActive(true);
    }
}
