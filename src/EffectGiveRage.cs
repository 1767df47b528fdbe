/*
 * Gives rage points to one or both players as a card effect. Init stores the card and its rage
 * data. Execute logs and passes DoEffect to the card view, and DoEffect runs the static
 * ExecuteCommand with the card as source. ExecuteCommand works out the amount through
 * GetQuantityAmount and picks the receiving players by ownership. CheckTrigger filters which
 * trigger events may start the effect.
 */
using UnityEngine;
using UnityEngine.UI;
using Root.DesignPatterns;
using DG.Tweening;

public class EffectGiveRage : A_Effect
{
    private CardTempScript card;
    private Data_Effect_GiveRage dataEffect;

    public EffectGiveRage() { }

    public override void Init(CardTempScript _card, Data_Effect _dataEffect)
    {
        card = _card;
        dataEffect = (Data_Effect_GiveRage)_dataEffect;
        order = _dataEffect.Order;
    }

    public override void Execute()
    {
        // The fixed quantity is logged only for VALUE, because the other quantifiers read the
        // source card when the effect runs.
        Debug.Log("\"" + card.card.name + "\" makes GIVE RAGE " + dataEffect.GiveRage_Quantity_Type + (dataEffect.GiveRage_Quantity_Type == e_Quantifier.VALUE ? " " + dataEffect.GiveRage_Quantity : string.Empty) + " TO " + dataEffect.TargetOwnership);
        card.cardView.EffectView(DoEffect);
    }

    public void DoEffect()
    {
        ExecuteCommand(dataEffect, card);
    }

    /// <summary>
    /// Give RP from quantity (variable or absolut) to target (oponent's RP, own RP or both)
    /// </summary>
    /// <param name="_dataEffectGiveRage">Data for give rage effect</param>
    /// <param name="_source">Source of effect</param>
    public static void ExecuteCommand(Data_Effect_GiveRage _dataEffectGiveRage, CardTempScript _source = null)
    {
        // Each pass recomputes the amount and rolls a fresh random player, so with RANDOM two
        // passes can reward different players.
        for (int x = TargetManager.Instance.GetNbMultiply(_dataEffectGiveRage, _source); x > 0; x--)
        {
            // Without a source card the fixed GiveRage_Quantity is used whatever the quantifier,
            // as the stat-based quantifiers read the source card.
            int amount = _source != null ? GetQuantityAmount(_dataEffectGiveRage, _source) : _dataEffectGiveRage.GiveRage_Quantity;

            // A roll of 0 picks the current player and otherwise the other player. The roll is
            // made even when ownership is not RANDOM.
            int random = RandomProvider.Range(0, 2) == 0 ? RoundManager.Instance.currentPlayer : 1 - RoundManager.Instance.currentPlayer;

            // Walks player IDs 0 and 1 and grants rage to each one the ownership rule selects.
            // BOTH grants to both, OPPONENT to the ID that differs from the owner (the source
            // owner, or the current player without a source), OWNER to the matching ID, and RANDOM
            // to the rolled ID. Example: OPPONENT with owner 1 gives rage only to player 0.
            for (int y = 0; y < 2; y++)
            {
                if (_dataEffectGiveRage.TargetOwnership == e_Ownership.BOTH
                 || (_dataEffectGiveRage.TargetOwnership == e_Ownership.OPPONENT && (_source != null ? _source.ownerID : RoundManager.Instance.currentPlayer) != y)
                 || (_dataEffectGiveRage.TargetOwnership == e_Ownership.OWNER && (_source != null ? _source.ownerID : RoundManager.Instance.currentPlayer) == y)
                 || (_dataEffectGiveRage.TargetOwnership == e_Ownership.RANDOM && random == y))
                {
                    // The sound plays after each grant, so BOTH plays it twice per pass.
                    RoundManager.Instance.players[y].AddRP(amount);
                    RoundManager.Instance.players[y].PlaySoundRP();
                }
            }
        }
    }

    public override e_TriggerType GetTriggerType()
    {
        return dataEffect.Trigger_Type;
    }

    public override bool CheckTrigger(e_TriggerType _type, CardTempScript _source)
    {
        // With a null source, owner becomes the current player and the id -1, so MEME_SELF is
        // rejected.
        int owner = _source != null ? _source.ownerID : RoundManager.Instance.currentPlayer;
        int memeID = _source != null ? _source.id : -1;

        if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SELF && memeID != card.id)
            return false;

        // Only TRIGGER cards filter by who caused the event: OPPONENT rejects the card's own owner
        // and OWNER rejects the other player.
        if (card.card.Type == e_MemeType.TRIGGER)
        {
            switch (dataEffect.Trigger_TargetOwnership)
            {
                case e_Ownership.OPPONENT:
                    if (owner == card.ownerID)
                        return false;
                    break;
                case e_Ownership.OWNER:
                    if (owner != card.ownerID)
                        return false;
                    break;
            }
        }

        if (_type == dataEffect.Trigger_Type)
        {
            if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_ANY)
                return true;
            else if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_NONE)
                return true;
            else if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SELF && _source == card)
                return true;
            else if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SPECIFIC && dataEffect.Trigger_TargetId == memeID)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Maps the quantifier to an amount: MEME_ATK gives the source's dmg, MEME_HP its hp, VALUE the
    /// configured number, and any other quantifier 0. Example: a source with dmg 3 under MEME_ATK
    /// grants 3. The source must be non-null for the stat cases.
    /// </summary>
    public static int GetQuantityAmount(Data_Effect_GiveRage _dataEffectGiveRage, CardTempScript _source)
    {
        switch (_dataEffectGiveRage.GiveRage_Quantity_Type)
        {
            case e_Quantifier.MEME_ATK:
                return _source.dmg;
            case e_Quantifier.MEME_HP:
                return _source.hp;
            case e_Quantifier.VALUE:
                return _dataEffectGiveRage.GiveRage_Quantity;
            default:
                return 0;
        }
    }
}
