/*
 * Declares plain serializable records for cards, their effects, extensions, rarities, card types
 * and rule sets. A card holds a list typed as the base effect class, and each entry may be a
 * subclass instance carrying that kind's targets and quantities. The effect base derives from
 * ScriptableObject, so effects are Unity objects with their own lifetime, while the other records
 * are ordinary classes held inline.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region CARDDATA

[Serializable]
public class JsonData_Card
{
    public string name;
    public string description;
    public string card_status;
    public int card_id;
    public int card_type;
    public int card_rarity;
    public int card_extension;
    public int card_hp;
    public int card_atk;
    public bool is_berserker;
    public bool has_summoning_sickness;
    public int cannotDealDamageTo;
    public int cannotReceiveDamageFrom;
    public string loc_title;
    public string loc_description;
    public bool isBaseSetCard;
    public bool isPromoCard;
    public bool isInTestDeck;
	
    /// <summary>
    /// Code that needs kind-specific fields must cast each entry to its subclass; because the base
    /// is a ScriptableObject, Unity's serializer stores these entries as object references rather
    /// than inlining their fields.
    /// </summary>
    public List<JsonData_CardEffect> Effects;

    public override string ToString()
    {
        // The summary skips card_status, the base-set, promo and test-deck flags, and Effects;
        // with card_hp 3 and card_atk 2 the stats line reads "card_hp / card_atk : 3/2".
        string str = string.Empty;

        str += "card_id : " + card_id;
        str += "\nname : " + name;
        str += "\ndescription : " + description;
        str += "\ncard_type : " + card_type;
        str += "\ncard_rarity : " + card_rarity;
        str += "\ncard_extension : " + card_extension;
        str += "\ncard_hp / card_atk : " + card_hp + "/" + card_atk;
        str += "\nis_berserker : " + is_berserker;
        str += "\nhas_summoning_sickness : " + has_summoning_sickness;
        str += "\ncannotDealDamageDo : " + cannotDealDamageTo;
        str += "\ncannotReceiveDamageFrom : " + cannotReceiveDamageFrom;
        str += "\nloc_title : " + loc_title;
        str += "\nloc_description : " + loc_description;
        // Two trailing newlines leave a blank line between cards when several summaries are
        // joined.
        str += "\n";
        str += "\n";

        return str;
    }
}

/// <summary>
/// Unity expects ScriptableObject instances to be created with ScriptableObject.CreateInstance, not
/// the new operator.
/// </summary>
[Serializable]
public class JsonData_CardEffect : ScriptableObject
{
    public string type;
    /// <summary>
    /// This enum sits beside the type string, and nothing in these records keeps the two in step.
    /// </summary>
    public e_EffectType effectType;
	public int id;
    public int order_index;
    public int targetTypeFilter;
    public int targetRarityFilter;
    public int target_ownership_filter;
    /// <summary>
    /// Multiplier, trigger and condition settings live on the base, so every effect kind carries
    /// them alongside its own fields.
    /// </summary>
    public int multiplier_type;
    public int multiplier_ownership;
    public int multiplier_target_selector;
    public int multiplierTargetSelectorId;
    public int trigger_type;
    public int trigger_meme_type;
    public int triggerMemeSelectorId;
    public int trigger_meme_ownership;
    public int triggerMemeTypeFilter;
    public int triggerMemeRarityFilter;
    public int condition_type;
    public int condition_operator;
    public int condition_ownership;
    public int conditionArgument;
}

/// <summary>
/// Each subclass adds the fields for one effect kind. The base type string is the only field that tells
/// the kinds apart.
/// </summary>
[Serializable]
public class JsonData_CardEffect_Spawn : JsonData_CardEffect
{
    /// <summary>
    /// target and targetSpecific are redeclared in each subclass that uses them rather than on the
    /// base, so reading them requires the concrete type.
    /// </summary>
    public int target;
    public int targetSpecific;
    public int board_position;
    public int qty;
}

[Serializable]
public class JsonData_CardEffect_Refresh : JsonData_CardEffect
{
    public int target;
    public int targetSpecific;
    public int qty_type;
    /// <summary>
    /// Attack and HP amounts are separate here, where most other kinds use a single qty.
    /// </summary>
    public int qty_atk;
    public int qty_hp;
}

[Serializable]
public class JsonData_CardEffect_Deal : JsonData_CardEffect
{
    public int target;
    public int targetSpecific;
    public int qty_type;
    public int qty;
}

[Serializable]
public class JsonData_CardEffect_Heal : JsonData_CardEffect
{
    public int target;
    public int targetSpecific;
    public int qty_type;
    public int qty;
}

[Serializable]
public class JsonData_CardEffect_GiveRage : JsonData_CardEffect
{
    public int qty_type;
    public int qty;
}

[Serializable]
public class JsonData_CardEffect_Draw : JsonData_CardEffect
{
    public int qty;
}

[Serializable]
public class JsonData_CardEffect_PutCard : JsonData_CardEffect
{
    public int card_selector;
    public int memeId;
    public int qty;
    /// <summary>
    /// Source and destination each pair a location code with its own ownership code.
    /// </summary>
    public int get_from;
    public int get_from_ownership;
    public int put_into;
    public int put_into_ownership;
}

[Serializable]
public class JsonData_CardEffect_Transform : JsonData_CardEffect
{
    public int target;
    public int targetSpecific;
    public int transform_into;
    public int transformIntoId;
    public int transform_version;
    public int transformIntoTypeFilter;
    public int transformIntoRarityFilter;
    public int transfromIntoFrom;
    public int transformIntoOwnershipFilter;
}

[Serializable]
public class JsonData_CardEffect_Destroy : JsonData_CardEffect
{
    public int target;
    public int targetSpecific;
    public int qty;
}

[Serializable]
public class JsonData_CardEffect_Discard : JsonData_CardEffect
{
    public int discard_type;
    public int qty;
}

[Serializable]
public class JsonData_CardEffect_Swap : JsonData_CardEffect
{
    /// <summary>
    /// Beyond the shared base fields, a swap carries only this one code.
    /// </summary>
    public int swap_type;
}

[Serializable]
public class JsonData_CardExtension
{
    public string name;
    public int id;
}

[Serializable]
public class JsonData_CardRarityType
{
    public string name;
    public int card_rarity_id;
    public int craft_cost;
    public int craft_cost_brown;
    /// <summary>
    /// RarityType and CardType are enums beside the numeric ids; DataManager sets them from
    /// card_rarity_id and card_type_id.
    /// </summary>
    public e_MemeRarity RarityType;
}

[Serializable]
public class JsonData_CardType
{
    public string name;
    public int card_type_id;
    public e_MemeType CardType;
}

[Serializable]
public class JsonData_RulesSet
{
    public string name;
    public int id;
    public string description;
    /// <summary>
    /// Held as an int, whereas GlobalGameData.RoundDuration is a float defaulting to 3.
    /// </summary>
    public int round_duration;
    public int player_hand_nbCardMax;
    public int player_hand_nbCardMax_OnStart;
    public int player_max_hp;
    public int player_start_hp;
    public int player_max_rage;
    public int player_start_rage;
    public int player_rage_gain_OnDirectDamage;
    public int player_rage_gain_OnMemeKill;
    public int player_nbDeck_Max;
    public int player_deck_maxNbCard;
    public int player_deck_nbCardInstanceMax;
    public int player_fatigue_damage;
    public int player_nbCard_playable;
}

#endregion
