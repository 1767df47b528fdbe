/*
 * Turns target cards into other cards as a card effect. Init binds the card and transform data,
 * Execute logs it, and the card view later calls DoEffect, which runs the static ExecuteCommand.
 * For each multiplier pass, TargetManager gives the cards to change. Transform_Into_Target then
 * picks the result: the card itself, its opposite card, a random card from a hand, board, deck or
 * the game data, or a specific meme. CheckTrigger repeats the trigger rules of the other effects.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class EffectTransform : A_Effect
{
    /// References
    private CardTempScript card;
    private Data_Effect_Transform dataEffect;
    private int qty;

    public EffectTransform()
    { }

    public override void Init(CardTempScript _card, Data_Effect _dataEffect)
    {
        card = _card;
        // Throws InvalidCastException unless the data is a Data_Effect_Transform.
        dataEffect = (Data_Effect_Transform)_dataEffect;
        order = _dataEffect.Order;
    }

    public override void Execute()
    {
        Debug.Log("\"" + card.card.name + "\" makes TRANSFORM " + dataEffect.Transform_Target + " " + ((dataEffect.Transform_Target != e_TargetSelector.MEME_SPECIFIC) ? string.Empty : dataEffect.Transform_Target_Specific + " ") + "INTO " + dataEffect.Transform_Into_Target + " " + ((dataEffect.Transform_Into_Target != e_TargetSelector.MEME_SPECIFIC) ? string.Empty : dataEffect.Transform_Into_Target_Specific + " ") + "FROM " + dataEffect.Transform_Into_Target_Owner + " " + dataEffect.Transform_Into_GetFrom);
        // The transform runs only when the view calls DoEffect back.
        card.cardView.EffectView(DoEffect);
    }
    
    public void DoEffect()
    {
        ExecuteCommand(dataEffect, card);
    }
    
    public static void ExecuteCommand(Data_Effect_Transform _dataEffectTransform, CardTempScript _source = null)
    {
        // A count of zero or less transforms nothing. A larger count runs the whole target pass
        // again.
        for (int i = TargetManager.Instance.GetNbMultiply(_dataEffectTransform, _source); i > 0; i--)
        {
            // TargetManager chooses the cards to change from the target selector, the ownership
            // and the specific id.
            foreach (CardTempScript item in TargetManager.Instance.GetTargets<CardTempScript>(_dataEffectTransform.Transform_Target, _dataEffectTransform.TargetOwnership, _dataEffectTransform, _source, _dataEffectTransform.Transform_Target_Specific))
            {
                switch (_dataEffectTransform.Transform_Into_Target)
                {
                    case e_TargetSelector.MEME_SELF:
                        // The BROWN version sets the view's IsGold flag, and the card then
                        // transforms into itself.
                        if (_dataEffectTransform.Transform_Into_Version == e_MemeVersion.BROWN)
                        {
                            item.cardView.IsGold = true;
                        }
                        item.TransformInto(item);
                        break;

                    case e_TargetSelector.MEME_OPPOSITE:
                        // GetOpposite is called twice, and a null result skips the transform.
                        if (item.GetOpposite())
                            item.TransformInto(item.GetOpposite());
                        break;

                    case e_TargetSelector.MEME_RANDOM:
                        switch (_dataEffectTransform.Transform_Into_GetFrom)
                        {
                            case e_WhereFrom.HAND:
                            case e_WhereFrom.BOARD:
                                // Draws the pool with the into-selector and its owner, so for HAND
                                // and BOARD the pool and the way it is read both come from
                                // TargetManager. An empty pool leaves the card unchanged.
                                List<CardTempScript> tmpCardList = TargetManager.Instance.GetTargets<CardTempScript>(_dataEffectTransform.Transform_Into_Target, _dataEffectTransform.Transform_Into_Target_Owner, _dataEffectTransform, _source, _dataEffectTransform.Transform_Into_Target_Specific);
                                if (tmpCardList.Count > 0)
                                {
                                    item.TransformInto(tmpCardList[RandomProvider.Range(0, tmpCardList.Count)]);
                                }
                                break;

                            case e_WhereFrom.DECK:
                                // Candidates come from a deck chosen by the source and owner. An
                                // empty list means no transform.
                                List<Data_Meme> tmpMemesDataList = TargetManager.Instance.GetMemeFromDeck(_source, _dataEffectTransform.Transform_Into_Target_Owner);
                                if (tmpMemesDataList.Count > 0)
                                {
                                    item.TransformInto(tmpMemesDataList[RandomProvider.Range(0, tmpMemesDataList.Count)]);
                                }
                                break;

                            case e_WhereFrom.GAME_DB:
                                // Any card from the game data can be chosen, with no owner or
                                // rarity filter.
                                item.TransformInto(DataManager.Instance.GetRandomCard());
                                break;

                            default:
                                break;
                        }
                        break;

                    case e_TargetSelector.MEME_SPECIFIC:
                        // Looks up the configured id in Memes. Selectors not listed here leave the
                        // item unchanged.
                        item.TransformInto(DataManager.Instance.Memes[_dataEffectTransform.Transform_Into_Target_Specific]);
                        break;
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
        // A null source is treated as a move by the current player, with source id -1.
        int ownerMove = (_source != null) ? _source.ownerID : RoundManager.Instance.currentPlayer;
        int sourceId = (_source != null) ? _source.id : -1;

        if ((dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SELF && sourceId != card.id))
            return false;

        //Check ownership of the card that has moved on the board only for the trigger cards
        if (card.card.Type == e_MemeType.TRIGGER)
        {
            // The ownership filter applies only to cards of type TRIGGER, and BOTH, RANDOM and
            // unknown values let every mover through.
            switch (dataEffect.Trigger_TargetOwnership)
            {
                case e_Ownership.BOTH:
                    break;
                case e_Ownership.OPPONENT:
                    if (ownerMove == card.ownerID)
                        return false;
                    break;
                case e_Ownership.OWNER:
                    if (ownerMove != card.ownerID)
                        return false;
                    break;
                case e_Ownership.RANDOM:
                    break;
                default:
                    break;
            }
        }
        
        // Returns true only when the event type matches and the meme-type test passes. Every other
        // path returns false.
        if (_type == dataEffect.Trigger_Type)
        {
            if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_ANY || dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_NEVER ||
                (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SELF && _source == card) ||
                (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SPECIFIC && dataEffect.Trigger_TargetId == sourceId))
            {
                return true;
            }
        }

        return false;
    }

}
