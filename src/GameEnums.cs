// The game's enums. The values of those cast from the card data's ints (every one but
// e_EffectType and e_JsonUrlType) are the ids the shipped JSON (src/Data) uses.

/// <summary>Effect kind; DataManager sets it from the effect's "type" string.</summary>
public enum e_EffectType
{
    SPAWN = 0,
    REFRESH = 1,
    DEAL = 2,
    HEAL = 3,
    GIVE_RAGE = 4,
    DRAW = 5,
    PUT_MEME = 6,
    TRANSFORM_MEME = 7,
    DESTROY_MEME = 8,
    DISCARD_MEME = 9,
    SWAP = 10
}

/// <summary>What an effect aims at (JSON target, card_selector, transform_into). MEME_SPECIFIC must
/// stay 0: Do_EffectSpawn sets only the specific id and leaves Spawn_Target at its default.</summary>
public enum e_TargetSelector
{
    MEME_SPECIFIC = 0,
    CHARACTERS = 1,
    CHARACTERS_RANDOM_SPLIT = 2,
    HAND = 3,
    MEME_PLACED = 4,
    MEME_SELF = 5,
    MEME_OPPOSITE = 6,
    PLAYER = 7,
    MEME_SPECIFIC_ALL = 8,
    MEME_RANDOM = 9,
    MEME_ALL = 10,
    MEME_ALL_OTHER = 11,
    MEME_ALL_RANDOM_SPLIT = 12,
    MEME_OTHER_RANDOM = 13,
    MEME_ANY = 14
}

/// <summary>Whose side, seen from the effect's card. OWNER must stay 0 (effects built with defaults).</summary>
public enum e_Ownership
{
    OWNER = 0,
    OPPONENT = 1,
    BOTH = 2,
    RANDOM = 3
}

/// <summary>How an amount is read (JSON qty_type).</summary>
public enum e_Quantifier
{
    VALUE = 0,
    MEME_ATK = 1,
    MEME_HP = 2,
    STATS_ADD = 3,
    STATS_MUL = 4,
    STATS_SWAP = 5
}

/// <summary>When an effect fires (JSON trigger_type).</summary>
public enum e_TriggerType
{
    ON_WHOOP = 0,
    ON_PINATA = 1,
    TRIG_ON_START_TURN = 2,
    TRIG_ON_END_TURN = 3,
    TRIG_ON_MEME_DRAWN = 4,
    TRIG_ON_MEME_SPAWNED = 5,
    TRIG_ON_MEME_DESTROYED = 6,
    TRIG_ON_MEME_RECEIVE_DAMAGE = 7,
    TRIG_ON_MEME_DEAL_DAMAGE_TO_MEME = 8,
    TRIG_ON_MEME_DEAL_DAMAGE_TO_PLAYER = 9,
    TRIG_ON_PLAYER_RECEIVE_DAMAGE = 10,
    TRIG_ON_PLAYER_HEALED = 11,
    TRIG_ON_REFRESH = 12
}

/// <summary>Which meme sets a trigger off (JSON trigger_meme_type). MEME_NONE (0) counts as any.</summary>
public enum e_TriggerTarget
{
    MEME_NONE = 0,
    MEME_ANY = 1,
    MEME_SELF = 2,
    MEME_SPECIFIC = 3,
    MEME_NEVER = 4
}

/// <summary>Card type; the values are the card type ids of the data. NONE (0) = no filter.</summary>
public enum e_MemeType
{
    NONE = 0,
    NORMAL = 1,
    WHOOP = 2,
    PINATA = 3,
    TRIGGER = 4
}

/// <summary>Card rarity; the values are the rarity ids of the data. NONE (0) = no filter.</summary>
public enum e_MemeRarity
{
    NONE = 0,
    COMMON = 1,
    UNCOMMON = 2,
    RARE = 3,
    EPIC = 4
}

/// <summary>Card version (JSON transform_version); BROWN is the gold ("poop") one.</summary>
public enum e_MemeVersion
{
    NORMAL = 0,
    BROWN = 1
}

/// <summary>Where a spawned meme goes (JSON board_position).</summary>
public enum e_SlotOption
{
    BOARD_RANDOM_EMPTY_SLOT = 0,
    LEFT_AND_RIGHT_SLOT = 1,
    OPPOSITE_SLOT = 2,
    PINATA_SLOT = 3
}

/// <summary>Where cards are taken from (JSON get_from, transfromIntoFrom).</summary>
public enum e_WhereFrom
{
    HAND = 0,
    BOARD = 1,
    OPPOSITE_SLOT = 2,
    DECK = 3,
    GAME_DB = 4
}

/// <summary>Where cards are put (JSON put_into).</summary>
public enum e_WhereTo
{
    HAND = 0,
    BOARD_RANDOM_EMPTY_SLOT = 1,
    DECK = 2
}

/// <summary>Which cards a discard takes (JSON discard_type).</summary>
public enum e_DiscardOptions
{
    CARD_RANDOM = 0,
    CARD_DRAWN = 1,
    HAND = 2
}

/// <summary>What a swap exchanges (JSON swap_type).</summary>
public enum e_SwapOptions
{
    BOARDS = 0,
    BOARDS_AND_POSITIONS_RANDOM = 1,
    HANDS = 2
}

/// <summary>How many times an effect repeats (JSON multiplier_type). NONE (0) = once.</summary>
public enum e_Multiplier
{
    NONE = 0,
    GET_NB_MEMES_DESTROYED = 1,
    GET_NB_MEMES_DISCARDED = 2,
    GET_NB_MEMES_IN_HAND = 3,
    GET_NB_MEMES_ON_BOARD = 4
}

/// <summary>Which memes a multiplier counts (JSON multiplier_target_selector).</summary>
public enum e_MultiplierSelector
{
    ALL = 0,
    MEME_SPECIFIC = 1
}

/// <summary>What a target must satisfy (JSON condition_type). NONE (0) = no condition.</summary>
public enum e_Condition
{
    NONE = 0,
    MEME_ATK = 1,
    MEME_HP = 2,
    MEME_TYPE = 3,
    MEME_DESTROYED_BY = 4,
    MEME_PRESENCE = 5,
    NB_MEMES_ON_BOARD = 6
}

/// <summary>How a condition compares (JSON condition_operator): value OPERATOR argument.</summary>
public enum e_ConditionOperator
{
    EQUALS = 0,
    DIFFERENT = 1,
    GREATER = 2,
    GREATER_OR_EQUALS = 3,
    LESSER = 4,
    LESSER_OR_EQUALS = 5
}

/// <summary>The five data files; the int is the index of the file's URL in the DataLoader.</summary>
public enum e_JsonUrlType
{
    EXPORT_CARDS = 0,
    EXPORT_CARD_EXTENSIONS = 1,
    EXPORT_CARD_RARITIES = 2,
    EXPORT_CARD_TYPES = 3,
    EXPORT_CONFIG = 4
}
