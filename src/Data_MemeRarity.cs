using UnityEngine;

/// <summary>
/// A card rarity of the game data, with its craft costs in Spam.
/// </summary>
public class Data_MemeRarity : ScriptableObject
{
    public int Id;
    public string Name;
    public e_MemeRarity Type;
    public int CraftCost;
    public int CraftCost_Brown;
}
