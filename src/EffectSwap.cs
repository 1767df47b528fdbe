/*
 * Swaps cards between the two players as a card effect, either the boards slot by slot, all six
 * board cards in a shuffle, or the whole hands. Init binds the card and the swap data. Execute
 * logs the effect and passes DoEffect to the card view, which runs the static ExecuteCommand.
 * After each swap, UpdateBoard or UpdateHand is called on both players so that views and owner ids
 * follow the new placement. CheckTrigger uses the same trigger rules as the other effects.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class EffectSwap : A_Effect
{
    /// References
    private CardTempScript card;
    private Data_Effect_Swap dataEffect;
    private int qty;

    public EffectSwap()
    { }

    public override void Init(CardTempScript _card, Data_Effect _dataEffect)
    {
        card = _card;
        // Throws InvalidCastException when the data given is not a Data_Effect_Swap.
        dataEffect = (Data_Effect_Swap)_dataEffect;
        order = _dataEffect.Order;
    }

    public override void Execute()
    {
        Debug.Log("\"" + card.card.name + "\" makes SWAP " + dataEffect.SwapOption);
        // The swap itself waits until the view invokes DoEffect.
        card.cardView.EffectView(DoEffect);
    }
    
    public void DoEffect()
    {
        ExecuteCommand(dataEffect, card);
    }
    
    public static void ExecuteCommand(Data_Effect_Swap _dataEffectSwap, CardTempScript _source = null)
    {
        // Each pass swaps again, so with BOARDS or HANDS an even count brings the cards back to
        // where they started.
        for (int i = TargetManager.Instance.GetNbMultiply(_dataEffectSwap, _source); i > 0; i--)
        {
            switch (_dataEffectSwap.SwapOption)
            {
                case e_SwapOptions.BOARDS:
                    // Holds player 0's cards so they are not lost while player 1's cards overwrite
                    // their slots.
                    CardTempScript[] tmpCardBoard = new CardTempScript[3];

                    for (int j = 0; j < 3; j++)
                    {
                        // Swaps slot j between the boards. Empty slots swap as null, so an empty
                        // slot moves to the other side too.
                        tmpCardBoard[j] = RoundManager.Instance.players[0].board.boardPlacements[j].card;

                        RoundManager.Instance.players[0].board.boardPlacements[j].card = RoundManager.Instance.players[1].board.boardPlacements[j].card;
                        RoundManager.Instance.players[1].board.boardPlacements[j].card = tmpCardBoard[j];
                    }
                    // Needed after the swap: UpdateBoard reparents each moved card under its new
                    // slot, tweens it into place and sets ownerID to the new player.
                    RoundManager.Instance.players[0].board.UpdateBoard();
                    RoundManager.Instance.players[1].board.UpdateBoard();

                    break;

                case e_SwapOptions.BOARDS_AND_POSITIONS_RANDOM:
                    // Uses the random source from RandomProvider for the shuffle keys below.
                    System.Random r = RandomProvider.GetRnd();
                    //Get all CardTempScript from boards
                    CardTempScript[] tmpCardBoardWithPosRandom = new CardTempScript[6];

                    //j:0 = boardP1pos0        j:3 = boardP2pos0
                    //j:1 = boardP1pos1        j:4 = boardP2pos1
                    //j:2 = boardP1pos2        j:5 = boardP2pos2
                    for (int j = 0; j < 3; j++)
                    {
                        // Indexes 0 to 2 hold player 0's slots and 3 to 5 hold player 1's,
                        // matching the layout in the comment above.
                        tmpCardBoardWithPosRandom[j] = RoundManager.Instance.players[0].board.boardPlacements[j].card;
                        tmpCardBoardWithPosRandom[j + 3] = RoundManager.Instance.players[1].board.boardPlacements[j].card;
                    }

                    //mix the array randomly
                    tmpCardBoardWithPosRandom = tmpCardBoardWithPosRandom.OrderBy(x => r.Next()).ToArray();

                    //redistribute the array
                    for (int j = 0; j < 3; j++)
                    {
                        // After the shuffle, the first three entries go to player 0 and the last
                        // three to player 1. The total number of empty slots stays the same, but
                        // they may move between boards.
                        RoundManager.Instance.players[0].board.boardPlacements[j].card = tmpCardBoardWithPosRandom[j];
                        RoundManager.Instance.players[1].board.boardPlacements[j].card = tmpCardBoardWithPosRandom[j + 3];
                    }
                    // Refreshes both boards so cards that changed sides get their new parent and
                    // ownerID.
                    RoundManager.Instance.players[0].board.UpdateBoard();
                    RoundManager.Instance.players[1].board.UpdateBoard();

                    break;

                case e_SwapOptions.HANDS:
                    // Swaps the list references, so each hand takes over the other's list object
                    // and no cards are copied.
                    List<CardTempScript> tmpHand = RoundManager.Instance.players[0].hand.cards;
                    RoundManager.Instance.players[0].hand.cards = RoundManager.Instance.players[1].hand.cards;
                    RoundManager.Instance.players[1].hand.cards = tmpHand;

                    // Redraws both hands from their new lists.
                    RoundManager.Instance.players[0].hand.UpdateHand();
                    RoundManager.Instance.players[1].hand.UpdateHand();

                    break;

                // An unhandled option does nothing but still goes through every multiplier pass.
                default:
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
        // With no source card the mover is taken to be the current player, and the source id is
        // -1.
        int ownerMove = (_source != null) ? _source.ownerID : RoundManager.Instance.currentPlayer;
        int sourceId = (_source != null) ? _source.id : -1;

        if ((dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SELF && sourceId != card.id))
            return false;

        //Check ownership of the card that has moved on the board only for the trigger cards
        if (card.card.Type == e_MemeType.TRIGGER)
        {
            // Filters only for cards of type TRIGGER: OPPONENT ignores the owner's own moves, and
            // OWNER ignores the other player's moves.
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

        // MEME_NEVER passes just as MEME_ANY does, and MEME_SPECIFIC compares the configured id
        // with the source's id.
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
