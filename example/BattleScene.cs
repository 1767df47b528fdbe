// The "BattleScene" scene: the objects and serialized fields it holds, with its buttons wired.
using UnityEngine;

public static class BattleScene
{
    public static void Build()
    {
    }
}
