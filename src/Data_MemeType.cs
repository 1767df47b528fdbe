using UnityEngine;

/// <summary>
/// A card type of the game data.
/// </summary>
public class Data_MemeType : ScriptableObject
{
    public int Id;
    public string Name;
    public e_MemeType Type;
}
