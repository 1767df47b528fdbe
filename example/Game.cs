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
        SceneManager.RegisterScene("MainMenu", MainMenuScene.Build);
        SceneManager.RegisterScene("BattleScene", BattleScene.Build);
    }

    public static string DataFolder => Path.Combine(AppContext.BaseDirectory, "Data");

    public static TextAsset DataFile(string name) => new TextAsset(File.ReadAllText(Path.Combine(DataFolder, name)));
}
