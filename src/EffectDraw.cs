/*
 * Makes one or both players draw cards as a card effect. Init binds the effect to its card and
 * draw data, and every other member reads those fields, so it must run first. Execute logs the
 * draw and hands DoEffect to the card's view, and DoEffect runs the static ExecuteCommand with
 * that card as source. ExecuteCommand can also be called with no card. CheckTrigger decides
 * whether a given trigger event should start the effect.
 */
using UnityEngine;
using UnityEngine.UI;
using Root.DesignPatterns;
using DG.Tweening;

public class EffectDraw : A_Effect
{
    private CardTempScript card;
    private Data_Effect_Draw dataEffect;

    public EffectDraw() { }

    public override void Init(CardTempScript _card, Data_Effect _dataEffect)
    {
        card = _card;
        // The explicit cast throws InvalidCastException when the data belongs to another effect
        // kind.
        dataEffect = (Data_Effect_Draw)_dataEffect;
        order = _dataEffect.Order;
    }

    public override void Execute()
    {
        Debug.Log("\"" + card.card.name + "\" makes DRAW " + dataEffect.Draw_Quantity + " TO " + dataEffect.TargetOwnership);
        // DoEffect is passed as a callback, so the draw happens only when the view calls it back.
        card.cardView.EffectView(DoEffect);
    }

    public void DoEffect()
    {
        ExecuteCommand(dataEffect, card);
    }

    /// <summary>
    /// Draw cards at target, with set quantity of card
    /// </summary>
    /// <param name="_dataEffectDraw">Data for draw effect</param>
    /// <param name="_source">Source of effect</param>
    public static void ExecuteCommand(Data_Effect_Draw _dataEffectDraw, CardTempScript _source = null)
    {
        // Repeats the whole draw GetNbMultiply times, and a result of 0 or less draws nothing.
        // Example: 2 passes with Draw_Quantity 3 and BOTH make four Draw(3) calls, giving each
        // player 6 cards.
        for (int x = TargetManager.Instance.GetNbMultiply(_dataEffectDraw, _source); x > 0; x--)
        {
            int amount = _dataEffectDraw.Draw_Quantity;
            // Without a source card the current player counts as owner.
            int owner = _source != null ? _source.ownerID : RoundManager.Instance.currentPlayer;

            switch (_dataEffectDraw.TargetOwnership)
            {
                case e_Ownership.OWNER:
                    RoundManager.Instance.players[owner].Draw(amount);
                    break;
                case e_Ownership.OPPONENT:
                    // Player IDs are taken as 0 and 1: an owner of 0 targets player 1, and any
                    // other owner targets player 0.
                    RoundManager.Instance.players[owner == 0 ? 1 : 0].Draw(amount);
                    break;
                case e_Ownership.BOTH:
                    RoundManager.Instance.players[0].Draw(amount);
                    RoundManager.Instance.players[1].Draw(amount);
                    break;
                case e_Ownership.RANDOM:
                    // A roll of 0 picks the current player and any other roll the other player.
                    // Ownership values with no case here draw nothing.
                    int random = RandomProvider.Range(0, 2) == 0 ? RoundManager.Instance.currentPlayer : 1 - RoundManager.Instance.currentPlayer;
                    RoundManager.Instance.players[random].Draw(amount);
                    break;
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
        // then fails, and MEME_SPECIFIC matches only a Trigger_TargetId of -1.
        int owner = _source != null ? _source.ownerID : RoundManager.Instance.currentPlayer;
        int memeID = _source != null ? _source.id : -1;

        if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SELF && memeID != card.id)
            return false;

        // The ownership filter applies only to TRIGGER cards. For example, OPPONENT rejects events
        // caused by the card's own owner, and other ownership values pass.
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

        // Only an event of the configured type can return true.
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
    /// Returns the configured draw count.
    /// </summary>
    private int GetQuantityAmount()
    {
        return dataEffect.Draw_Quantity;
    }
}
