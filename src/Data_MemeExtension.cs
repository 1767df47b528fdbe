using UnityEngine;

/// <summary>
/// A card extension (set) of the game data.
/// </summary>
public class Data_MemeExtension : ScriptableObject
{
    public int Id;
    public string Name;
}
