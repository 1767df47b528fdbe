/*
 * Runs a damage effect either from a card or directly from a command. Init sets up a card-owned
 * instance, and CheckTrigger tests it against incoming trigger events. On Execute, it hands
 * DoEffect to the card's view as a callback, which then calls the static ExecuteCommand with the
 * card as source. ExecuteCommand repeats the effect as many times as TargetManager's multiplier
 * says, working out the amount and the targets afresh on each pass.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Opencoding.CommandHandlerSystem;
using Root.DesignPatterns;
using Root.MVVM.Controller;
using Root.MVVM.Model;
using Root.MVVM.View;

public class EffectDeal : A_Effect {
    private CardTempScript card;
    private Data_Effect_Deal dataEffect;

    public override void Init(CardTempScript _card, Data_Effect _dataEffect)
    {
        card = _card;
        // The cast throws InvalidCastException if the data is not a Data_Effect_Deal.
        dataEffect = (Data_Effect_Deal)_dataEffect;
        order = _dataEffect.Order;
    }

    public override void Execute() {

        // For destroyed-meme triggers with one-sided ownership, OWNER reacts only to this card's
        // owner's cards and OPPONENT only to the other player's.
        if (dataEffect.Trigger_Type == e_TriggerType.TRIG_ON_MEME_DESTROYED && RoundManager.Instance.cardThatTriggered && dataEffect.Trigger_TargetOwnership != e_Ownership.BOTH)
        {
            if (!(RoundManager.Instance.cardThatTriggered.ownerID == card.ownerID && dataEffect.Trigger_TargetOwnership == e_Ownership.OWNER || RoundManager.Instance.cardThatTriggered.ownerID != card.ownerID && dataEffect.Trigger_TargetOwnership == e_Ownership.OPPONENT))
                return;
        }

        Debug.Log("\"" + card.card.name + "\" DEAL " + dataEffect.Deal_Quantity_Type + " " + (dataEffect.Deal_Quantity_Type == e_Quantifier.VALUE ? dataEffect.Deal_Quantity.ToString() : "") + " TO " + dataEffect.Deal_Target + (dataEffect.Deal_Target.ToString().Contains("SPECIFIC") ? " " + dataEffect.Deal_Target_Specific : null) + " " + dataEffect.TargetOwnership);
        // No damage is applied here; it happens only when the view calls DoEffect back.
        card.cardView.EffectView(DoEffect);
    }

    public void DoEffect()
    {
        ExecuteCommand(dataEffect, card);
    }

    public static void ExecuteCommand(Data_Effect_Deal _dataEffectDeal, CardTempScript _source = null)
    {
        

        // Each multiplier pass recomputes the amount and queries targets again; a multiplier of 0
        // or less deals nothing.
        for (int i = TargetManager.Instance.GetNbMultiply(_dataEffectDeal, _source); i > 0; --i)
        {
            int result = GetQuantityAmount(_dataEffectDeal, _source);

            // Split selectors share the amount one point at a time. With 3 damage and targets A
            // and B, rolls of A, B, A give A one TakeDamage of 2 and B one of 1. Split damage is
            // dealt with a null source.
            if (_dataEffectDeal.Deal_Target == e_TargetSelector.CHARACTERS_RANDOM_SPLIT || _dataEffectDeal.Deal_Target == e_TargetSelector.MEME_ALL_RANDOM_SPLIT)
            {
                List<IDamageable> listTargets = TargetManager.Instance.GetTargets<IDamageable>(_dataEffectDeal.Deal_Target, _dataEffectDeal.TargetOwnership, _dataEffectDeal, _source, _specificID: _dataEffectDeal.Deal_Target_Specific);
                // An empty target list ends the whole command, skipping any remaining multiplier
                // passes.
                if (listTargets.Count == 0)
                    return;

                Dictionary<IDamageable, int> dicTarget = new Dictionary<IDamageable, int>();

                for (int j = 0; j < result; ++j)
                {
                    int _choice = RandomProvider.Range(0, listTargets.Count);

                    if (dicTarget.ContainsKey(listTargets[_choice]))
                        dicTarget[listTargets[_choice]] += 1;
                    else
                        dicTarget.Add(listTargets[_choice], 1);
                }

                foreach (var dicValue in dicTarget)
                {
                    dicValue.Key.TakeDamage(dicValue.Value, null);
                }
            }
            else
            {
                List<IDamageable> listTargets = TargetManager.Instance.GetTargets<IDamageable>(_dataEffectDeal.Deal_Target, _dataEffectDeal.TargetOwnership, _dataEffectDeal, _source, _specificID: _dataEffectDeal.Deal_Target_Specific);
                
                foreach (IDamageable _target in listTargets)
                {
                    // Every other selector deals the full amount to each target, attributed to the
                    // source card.
                    _target.TakeDamage(result, _source);
                }
            }
        }
    }

    public override e_TriggerType GetTriggerType() {
        return dataEffect.Trigger_Type;
    }

    public override bool CheckTrigger(e_TriggerType _type, CardTempScript _source)
    {
        // With no source card, the event is attributed to the current player, and the card ID
        // becomes -1 to stand for no card.
        int sourceOwnerId = _source != null ? _source.ownerID : RoundManager.Instance.currentPlayer;

        int sourceCardID = _source != null ? _source.id : -1;
       

        if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SELF)
        {
            if (sourceCardID != card.id)
                return false;
        }

        if (card.card.Type == e_MemeType.TRIGGER)
        {
            switch (dataEffect.Trigger_TargetOwnership)
            {
                case e_Ownership.OWNER:
                    if (sourceOwnerId != card.ownerID)
                        return false;
                    break;

                case e_Ownership.OPPONENT:
                    // Unlike the destroy and discard effects, an OPPONENT filter here still lets
                    // the owner's own events through when the event is
                    // TRIG_ON_MEME_DEAL_DAMAGE_TO_PLAYER.
                    if (sourceOwnerId == card.ownerID && _type != e_TriggerType.TRIG_ON_MEME_DEAL_DAMAGE_TO_PLAYER)
                        return false;
                    break;
            }
        }


        if (_type == dataEffect.Trigger_Type)
        {



            // The enum's default value is treated like MEME_ANY. MEME_SELF also needs the source
            // to be this very card object, and MEME_SPECIFIC needs the source ID to equal
            // Trigger_TargetId.
            if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_ANY || dataEffect.Trigger_MemeType == default(e_TriggerTarget) || (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SELF && _source == card) || (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SPECIFIC && dataEffect.Trigger_TargetId == sourceCardID))
            {
                return true;
            }
        }

        return false;
    }

    public static int GetQuantityAmount(Data_Effect_Deal _dataEffectDeal, CardTempScript _cardSource)
    {
        // MEME_ATK and MEME_HP read the source card, so they need one; any other quantifier yields
        // 0 damage.
        switch (_dataEffectDeal.Deal_Quantity_Type)
        {
            case e_Quantifier.VALUE:
                return _dataEffectDeal.Deal_Quantity;

            case e_Quantifier.MEME_ATK:
                return _cardSource.dmg;
            case e_Quantifier.MEME_HP:
                return _cardSource.hp;


            default:
                return 0;

        }
    }
}
