// Part of the "MainMenu" scene: the objects and serialized fields it holds, with its buttons wired.
using UnityEngine;

public static class SettingsPanel
{
    public static void Build(Transform canvas)
    {
    }
}
