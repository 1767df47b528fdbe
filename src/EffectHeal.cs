/*
 * Heals cards or players that can take healing as a card effect. Init stores the card and heal
 * data, and Execute logs and gives DoEffect to the card's view. DoEffect runs the static
 * ExecuteCommand with the card as source. ExecuteCommand asks TargetManager for IDamageable
 * targets and either heals each target by the full amount or spreads single points at random.
 * CheckTrigger filters which trigger events can start the effect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Root.DesignPatterns;
using DG.Tweening;

public class EffectHeal : A_Effect
{
    private CardTempScript card;
    private Data_Effect_Heal dataEffect;

    public EffectHeal() { }

    public override void Init(CardTempScript _card, Data_Effect _dataEffect)
    {
        card = _card;
        dataEffect = (Data_Effect_Heal)_dataEffect;
        order = _dataEffect.Order;
    }

    public override void Execute()
    {
        // The number is logged only for VALUE, because stat-based amounts are read from the source
        // when the heal runs.
        Debug.Log("\"" + card.card.name + "\" HEAL " + dataEffect.Heal_Quantity_Type + " " + (dataEffect.Heal_Quantity_Type == e_Quantifier.VALUE ? dataEffect.Heal_Quantity.ToString() : string.Empty) + " TO " + dataEffect.TargetOwnership);
        card.cardView.EffectView(DoEffect);
    }

    public void DoEffect()
    {
        ExecuteCommand(dataEffect, card);
    }

    /// <summary>
    /// Heal element (card or player) from quantity (variable or absolut)
    /// </summary>
    /// <param name="_dataEffectHeal">Data for heal effect</param>
    /// <param name="_source">Source of effect</param>
    public static void ExecuteCommand(Data_Effect_Heal _dataEffectHeal, CardTempScript _source = null)
    {
        // Targets and amount are fetched again on each pass, so a later pass sees any change an
        // earlier pass made.
        for (int x = TargetManager.Instance.GetNbMultiply(_dataEffectHeal, _source); x > 0; x--)
        {
            // For MEME_ATK and MEME_HP the amount comes from the source's stats, which needs a
            // source card.
            int amount = GetQuantityAmount(_dataEffectHeal, _source);

            // The split selectors spread the amount one point at a time. Example: amount 3 on
            // targets A and B could roll A, A, B, healing A by 2 and B by 1.
            if (_dataEffectHeal.Heal_Target == e_TargetSelector.CHARACTERS_RANDOM_SPLIT || _dataEffectHeal.Heal_Target == e_TargetSelector.MEME_ALL_RANDOM_SPLIT)
            {
                List<IDamageable> targets = TargetManager.Instance.GetTargets<IDamageable>(_dataEffectHeal.Heal_Target, _dataEffectHeal.TargetOwnership, _dataEffectHeal, _source, _dataEffectHeal.Heal_Target_Specific);

                // An empty target list ends the whole command and skips any later passes; it also
                // prevents a roll into an empty list.
                if (targets.Count == 0)
                    return;

                for (int i = 0; i < amount; i++)
                {
                    // Targets are picked with replacement, so one target may receive every point.
                    targets[RandomProvider.Range(0, targets.Count)].ReceiveHeal(1, _source);
                }
            }
            else
            {
                // Other selectors heal every returned target by the full amount.
                foreach (IDamageable target in TargetManager.Instance.GetTargets<IDamageable>(_dataEffectHeal.Heal_Target, _dataEffectHeal.TargetOwnership, _dataEffectHeal, _source, _dataEffectHeal.Heal_Target_Specific))
                {
                    target.ReceiveHeal(amount, _source);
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
        // With a null source, owner falls back to the current player and the id to -1. MEME_SELF
        // then fails, and MEME_SPECIFIC needs a Trigger_TargetId of -1.
        int owner = _source != null ? _source.ownerID : RoundManager.Instance.currentPlayer;
        int memeID = _source != null ? _source.id : -1;

        if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SELF && memeID != card.id)
            return false;

        // Owner filtering applies only to TRIGGER cards, and ownership values other than OPPONENT
        // and OWNER pass.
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
    /// MEME_ATK returns the source's dmg, MEME_HP its hp, VALUE the configured Heal_Quantity, and
    /// any other quantifier 0.
    /// </summary>
    public static int GetQuantityAmount(Data_Effect_Heal _dataEffectHeal, CardTempScript _cardSource)
    {
        switch (_dataEffectHeal.Heal_Quantity_Type)
        {
            case e_Quantifier.MEME_ATK:
                return _cardSource.dmg;
            case e_Quantifier.MEME_HP:
                return _cardSource.hp;
            case e_Quantifier.VALUE:
                return _dataEffectHeal.Heal_Quantity;
            default:
                return 0;
        }
    }
}
