using UnityEngine;

/// <summary>
/// A rule set of the game (built from the rules JSON; the game reads the first one).
/// </summary>
public class Data_GlobalSet : ScriptableObject
{
    public int Id;
    public string Name;
    /// <summary>Seconds per turn.</summary>
    public int TurnDuration;
    public int PlayerHand_NbCardMax;
    public int PlayerHand_NbCardMax_OnStart;
    public int Player_MaxHhp;
    public int Player_StartHp;
    public int Player_MaxRage;
    public int Player_StartRage;
    public int Player_RageGain_OnDirectDamage;
    public int Player_RageGain_OnMemeKill;
    public int Player_NbDeckMax;
    public int Player_Deck_NbCardMax;
    public int Player_Deck_NbCardInstanceMax;
    public int Player_Fatigue_Damage;
    public int Player_NbCard_PlayableInATurn;
}
