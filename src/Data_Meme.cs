using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One card of the game data, built by DataManager.PopulateData from the card JSON.
/// </summary>
public class Data_Meme : ScriptableObject
{
    /// <summary>
    /// The card's state in the data (JSON card_status, a numeric string).
    /// </summary>
    public enum e_Status
    {
        PROBLEM = 0,
        DONE = 1
    }

    public int Id;
    public string Name;
    public string Description;
    public e_Status Status;
    public e_MemeType Type;
    public e_MemeRarity Rarity;
    public Data_MemeExtension Extension;
    public int HP;
    public int ATK;
    public bool IsBerserker;
    public bool HasSummoningSickness;
    public int CannotDealDamageTo;
    public int CannotReceiveDamageFrom;
    public bool isBaseSetCard;
    public bool IsInTestDeck;
    public bool isPromoCard;
    public List<Data_Effect> Effects;
}
