// Test helper: boots the game as the example does, in a fresh save folder, one test at a time.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Scenes
{
    /// <summary>A new player's save folder; the engine's random numbers start over, so a test plays the same way each run.</summary>
    public static string FreshSave()
    {
        UnityEngine.Random.InitState(1);
        return Path.Combine(Path.GetTempPath(), "cardgame-test-" + Guid.NewGuid().ToString("N"));
    }

    /// <summary>Boots with a fresh player and loads a scene.</summary>
    public static void Load(string scene, bool prod = false)
    {
        Game.Boot(FreshSave(), prod);
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
    }

    /// <summary>Runs frames until the condition holds (or fails after the given simulated seconds).</summary>
    public static void RunUntil(Func<bool> condition, float seconds = 30)
    {
        for (float t = 0; t < seconds; t += EngineLoop.FrameStep)
        {
            if (condition()) return;
            EngineLoop.Frame();
        }
        Assert.True(condition(), "condition not reached in " + seconds + " s");
    }
}
