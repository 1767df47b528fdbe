// The start: boots the game as the engine would, loads "MainMenu" and reads the player's lines.
using System;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        string save = null;
        bool prod = false, noOpponent = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--save" && i + 1 < args.Length) save = args[++i];
            else if (args[i] == "--prod") prod = true;
            else if (args[i] == "--no-opponent") noOpponent = true;
        }
        UnityEngine.Debug.logWriter = Console.Error; // the game's log, as the engine's log file: stdout is the screen
        Game.Boot(save, prod);
        Game.Server.MatchmakingFindsOpponent = !noOpponent;
        // The server's profiles outlive the program (a restart with the same save folder is the same player).
        Game.Server.KeepProfilesIn(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cardgame-server-profiles.json"));
        SceneManager.LoadScene("MainMenu");
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string output = Commands.Run(line);
            if (output.Length > 0) Console.Write(output.EndsWith("\n") ? output : output + "\n");
        }
        UnityEngine.EngineLoop.Quit();
    }
}
