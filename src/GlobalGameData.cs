/*
 * Holds game rule numbers: two static defaults shared across the whole program, and per-asset
 * properties for HP, rage, deck and hand limits, damage and card costs.
 */
using UnityEngine;

public class GlobalGameData : ScriptableObject {

	/// <summary>
	/// Statics belong to the type, not to any asset, so Unity does not save them with it.
	/// </summary>
	public static float RoundDuration = 3f;
    public static int HandMaxCard = 5;

    /// <summary>
    /// Auto-properties are not saved by Unity's serializer, so these hold only what code assigns at
    /// run time.
    /// </summary>
    public int PlayerMaxHP { get; set; }

    public int PlayerStartHP { get; set; }

    public int PlayerMaxRage { get; set; }

    public int PlayerStartRage { get; set; }

    public int RageForDamage { get; set; }

    public int RageForMemeKill { get; set; }

    public int NbDeckMax { get; set; }

    public int DeckMaxCard { get; set; }

    public int DeckMaxDiffCard { get; set; }

    public int HandStartCard { get; set; }

    public int DrawDamages { get; set; }

    public int TurnMaxCards { get; set; }

    /// <summary>
    /// Gets or sets the card cost.
    /// </summary>
    /// <value>The card cost.</value>
    public int[][] CardCost { get; set; }
}
