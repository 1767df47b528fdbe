/*
 * Runs a discard effect from a card or a command, following the same Init, CheckTrigger, Execute,
 * DoEffect and ExecuteCommand path as the other effects. ExecuteCommand works on the hands of
 * players 0 and 1. Each multiplier pass picks a random side once. Then, for each unit of quantity,
 * it visits both players, skips those the ownership setting excludes and applies the discard
 * option to the rest.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Opencoding.CommandHandlerSystem;
using Root.MVVM.Controller;
using Root.MVVM.Model;
using Root.MVVM.View;

public class EffectDiscard : A_Effect {
    private CardTempScript card;
    private Data_Effect_Discard dataEffect;

    public override void Init(CardTempScript _card, Data_Effect _dataEffect)
    {
        card = _card;
        dataEffect = (Data_Effect_Discard)_dataEffect;
        order = _dataEffect.Order;
    }

    public override void Execute()
    {
        Debug.Log("\"" + card.card.name + "\" makes DISCARD " + dataEffect.Discard_Quantity + " " + dataEffect.Discard_Option + " TO " + dataEffect.TargetOwnership);
        card.cardView.EffectView(DoEffect);
    }

    public void DoEffect()
    {
        ExecuteCommand(dataEffect, card);
    }

    public static void ExecuteCommand(Data_Effect_Discard _dataEffectDiscard, CardTempScript _source = null)
    {
        for (int i = TargetManager.Instance.GetNbMultiply(_dataEffectDiscard, _source); i > 0; --i)
        {
            int result = _dataEffectDiscard.Discard_Quantity;

            // One coin flip per multiplier pass: non-zero picks the other player (1 minus the
            // current), zero picks the current one. The same side holds for every unit in that
            // pass.
            int random = RandomProvider.Range(0, 2) != 0 ? 1 - RoundManager.Instance.currentPlayer : RoundManager.Instance.currentPlayer;

            for (int j = 0; j < result; ++j)
            {

                for (int k = 0; k < 2; ++k)
                {
                    // OWNER keeps only the source card's owner, or the current player when there
                    // is no source; OPPONENT keeps only the other player; RANDOM keeps the flipped
                    // side. Any other ownership, such as BOTH, hits both hands. Example: OWNER,
                    // quantity 2, source owned by player 1: only k = 1 is visited, twice.
                    if (_dataEffectDiscard.TargetOwnership == e_Ownership.OWNER && ((_source != null) ? _source.ownerID : RoundManager.Instance.currentPlayer) != k || _dataEffectDiscard.TargetOwnership == e_Ownership.OPPONENT && ((_source != null) ? _source.ownerID : RoundManager.Instance.currentPlayer) == k || _dataEffectDiscard.TargetOwnership == e_Ownership.RANDOM && random != k)
                        continue;

                    PlayerHandManager hand = RoundManager.Instance.players[k].hand;

                    switch (_dataEffectDiscard.Discard_Option)
                    {
                        case e_DiscardOptions.CARD_RANDOM:
                            // A new index is drawn for each unit, from the hand as it stands after
                            // earlier discards.
                            int _index = RandomProvider.Range(0, hand.cards.Count);
                            hand.DiscardAt(_index);
                            break;

                        case e_DiscardOptions.CARD_DRAWN:
                            // Only the last card in the hand is considered, and it is discarded
                            // only when its meme type equals Trigger_Filter_TargetType; an empty
                            // hand or a different type discards nothing.
                            if (hand.cards.Count > 0 && _dataEffectDiscard.Trigger_Filter_TargetType == hand.cards[hand.cards.Count - 1].card.Type)
                            {
                                Debug.Log(hand.cards[hand.cards.Count - 1].card.Name + " discarded");
                                hand.DiscardAt(hand.cards.Count - 1);
                            }
                            break;

                        case e_DiscardOptions.HAND:
                            Debug.Log("Hand discarded");
                            // Discarding index 0 until none remain clears the hand whatever its
                            // size; further units of quantity then find it empty.
                            while (hand.cards.Count > 0)
                            {
                                hand.DiscardAt(0);
                            }
                            break;
                    }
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
                    // OPPONENT rejects events from this card's own owner.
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
    /// Returns the configured count as is; ExecuteCommand reads Discard_Quantity directly.
    /// </summary>
    private int GetQuantityAmount()
    {
        return dataEffect.Discard_Quantity;
    }
}
