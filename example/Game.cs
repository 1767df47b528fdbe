// Boot: the settings, the server stand-in, the placeholder assets and the scenes, as the engine's
// project would hold them.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Game
{
    public static GameServer Server;

    /// <summary>Settings: the save folder (a new one is a fresh player) and production mode.</summary>
    public static void Boot(string saveFolder = null, bool prod = false)
    {
        EngineLoop.Reset();
        ClientProvider.CloseClient();
        Application.persistentDataPath = saveFolder ?? Path.Combine(Path.GetTempPath(), "cardgame-save");
        Root.Settings.DataLoader.InProd = prod;
        if (Server == null) Server = GameServer.Start(ClientProvider.ServerEndpoint, DataFolder);
        Server.Wait = SimulatedWait;
        if (prod) Server.ServeFilesOverHttp();
        RegisterCardAssets();
        BattleAssets.Register();
        SceneManager.RegisterScene("MainMenu", MainMenuScene.Build);
        SceneManager.RegisterScene("BattleScene", BattleScene.Build);
    }

    public static string DataFolder => Path.Combine(AppContext.BaseDirectory, "Data");

    /// <summary>The server stand-in waits on the simulated clock: it ends after that many seconds' frames.</summary>
    static System.Threading.Tasks.Task SimulatedWait(float seconds)
    {
        var done = new System.Threading.Tasks.TaskCompletionSource<bool>();
        int frames = (int)Math.Ceiling(seconds / EngineLoop.FrameStep - 1e-3);
        void Tick()
        {
            if (--frames > 0) return;
            EngineLoop.Ticked -= Tick;
            done.TrySetResult(true);
        }
        EngineLoop.Ticked += Tick;
        return done.Task;
    }

    public static TextAsset DataFile(string name) => new TextAsset(File.ReadAllText(Path.Combine(DataFolder, name)));

    /// <summary>Blank art and a sound for every card, under the asset bundles' names ("cards_textures/1_back", "card_audio/1").</summary>
    static void RegisterCardAssets()
    {
        using var cards = System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(DataFolder, "Cards.json")));
        foreach (var card in cards.RootElement.EnumerateArray())
        {
            int id = card.GetProperty("card_id").GetInt32();
            Resources.Register("cards_textures/" + id + "_back", Ui.Blank(id + "_back"));
            Resources.Register("cards_textures/" + id + "_front", Ui.Blank(id + "_front"));
            Resources.Register("card_audio/" + id, AudioClip.Create(id.ToString(), 1f));
        }
    }
}
