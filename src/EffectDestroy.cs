/*
 * Runs a destroy effect from a card or from a command, following the same Init, CheckTrigger,
 * Execute, DoEffect and ExecuteCommand path as the damage effect. ExecuteCommand makes the
 * multiplier times Destroy_Quantity passes. Each pass destroys every card TargetManager returns,
 * records it in its owner's destroyed list and frees its board slot.
 */
using System.Collections.Generic;
using UnityEngine;
using Opencoding.CommandHandlerSystem;
using Root.DesignPatterns;
using Root.MVVM.Controller;
using Root.MVVM.Model;
using Root.MVVM.View;

public class EffectDestroy : A_Effect
{
    private CardTempScript card;
    private Data_Effect_Destroy dataEffect;

    public override void Init(CardTempScript _card, Data_Effect _dataEffect)
    {
        card = _card;
        dataEffect = (Data_Effect_Destroy)_dataEffect;
        order = _dataEffect.Order;
    }

    public override void Execute()
    {
        Debug.Log("\"" + card.card.name + "\" DESTROY " + dataEffect.Destroy_Quantity + " TO " + dataEffect.TargetOwnership);
        // The destroy happens only when the card view calls DoEffect back.
        card.cardView.EffectView(DoEffect);
    }

    public void DoEffect()
    {
        ExecuteCommand(dataEffect, card);
    }

    public static void ExecuteCommand(Data_Effect_Destroy _dataEffectDestroy, CardTempScript _source = null)
    {
        for (int i = TargetManager.Instance.GetNbMultiply(_dataEffectDestroy, _source); i > 0; --i)
        {
            // Total passes are the multiplier times Destroy_Quantity: a multiplier of 2 with
            // quantity 3 gives six target queries. Each query's whole result is destroyed, so the
            // count sets the number of passes, not the number of cards.
            for (int j = 0, result = _dataEffectDestroy.Destroy_Quantity; j < result; ++j)
            {
                List<CardTempScript> listTargets = TargetManager.Instance.GetTargets<CardTempScript>(_dataEffectDestroy.Destroy_Target, _dataEffectDestroy.TargetOwnership, _dataEffectDestroy, _source, _specificID: _dataEffectDestroy.Destroy_Target_Specific);



                foreach (CardTempScript _target in listTargets)
                {
                    // The ID goes into the target owner's list, not the source's, so each player's
                    // list holds that player's destroyed cards.
                    RoundManager.Instance.players[_target.ownerID].NbMemeDestroyed.Add(_target.id);

                    // Object.Destroy is deferred to end of frame, so a board card's slot is freed now:
                    // a later pass in this call must not return the same card again.
                    if (_target.boardID != -1)
                        RoundManager.Instance.players[_target.ownerID].board.boardPlacements[_target.boardID].card = null;
                    Object.Destroy(_target.gameObject);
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
                    // Here OPPONENT rejects every event from this card's owner, with no exception
                    // by trigger type.
                    if (sourceOwnerId == card.ownerID)
                        return false;
                    break;
            }
        }


        if (_type == dataEffect.Trigger_Type)
        {



            if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_ANY || dataEffect.Trigger_MemeType == default(e_TriggerTarget) || (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SELF && _source == card) || (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SPECIFIC && dataEffect.Trigger_TargetId == sourceCardID))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the configured count as is; ExecuteCommand reads Destroy_Quantity directly.
    /// </summary>
    private int GetQuantityAmount()
    {
        return dataEffect.Destroy_Quantity;
    }
}
