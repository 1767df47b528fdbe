/*
 * Moves cards between hand, board, deck and the game's card data as a card effect. Init stores the
 * card and put data. Execute logs and hands DoEffect to the card's view, and DoEffect runs the
 * static ExecuteCommand with the card as source. Each step of ExecuteCommand has two stages: it
 * first takes cards out of their origin (hand, board slot, or a newly created card), then delivers
 * them to the destination of each selected player. CheckTrigger filters which events start the
 * effect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Root.DesignPatterns;
using DG.Tweening;

public class EffectPut : A_Effect
{
    private CardTempScript card;
    private Data_Effect_Put dataEffect;

    public EffectPut() { }

    public override void Init(CardTempScript _card, Data_Effect _dataEffect)
    {
        card = _card;
        dataEffect = (Data_Effect_Put)_dataEffect;
        order = _dataEffect.Order;
    }

    public override void Execute()
    {
        // The specific id is logged only when it is non-zero.
        Debug.Log("\"" + card.card.name + "\" PUT " + dataEffect.Put_Target + (dataEffect.Put_Target_Specific != 0 ? " " + dataEffect.Put_Target_Specific : string.Empty) + " FROM " + dataEffect.Put_From + " TO " + dataEffect.Put_To);
        card.cardView.EffectView(DoEffect);
    }

    public void DoEffect()
    {
        ExecuteCommand(dataEffect, card);
    }

    /// <summary>
    /// Put card from somewhere to somewhere else
    /// </summary>
    /// <param name="_dataEffectPut">Data for put effect</param>
    /// <param name="_source">Source of effect</param>
    public static void ExecuteCommand(Data_Effect_Put _dataEffectPut, CardTempScript _source = null)
    {
        // Runs Put_Quantity steps per pass, and each step takes and delivers cards on its own.
        // With HAND as origin, each step can move one random card. Example: 2 passes with
        // Put_Quantity 3 make six steps.
        for (int x = TargetManager.Instance.GetNbMultiply(_dataEffectPut, _source); x > 0; x--)
        {
            for (int y = 0; y < _dataEffectPut.Put_Quantity; y++)
            {
                // Both lists are new for each step, and targetCardsFinal fills only when Owner_To
                // is BOTH.
                List<CardTempScript> targetCards = new List<CardTempScript>();
                List<CardTempScript> targetCardsFinal = new List<CardTempScript>();

                switch (_dataEffectPut.Put_From)
                {
                    case e_WhereFrom.HAND:
                        // Hand cards are always fetched with the HAND selector. Put_Target only
                        // decides below whether all of them or one random card moves.
                        targetCards = TargetManager.Instance.GetTargets<CardTempScript>(e_TargetSelector.HAND, _dataEffectPut.Owner_From, _dataEffectPut, _source, _dataEffectPut.Put_Target_Specific);

                        // The source card is taken out so it never moves itself; the owner is then
                        // read from the first remaining card.
                        targetCards.Remove(_source);

                        // A hand with no card but the source ends the whole command, including the
                        // remaining steps and repetitions.
                        if (targetCards.Count == 0)
                            return;

                        // Only this player's hand view is refreshed after the removal below.
                        int playerOwner = targetCards[0].ownerID;

                        // With Put_Target HAND every card left in the hand moves. Any other
                        // selector narrows the list to one card picked at random.
                        if (_dataEffectPut.Put_Target != e_TargetSelector.HAND)
                        {
                            CardTempScript pickedCard = targetCards[RandomProvider.Range(0, targetCards.Count)];

                            targetCards.Clear();

                            targetCards.Add(pickedCard);
                        }

                        // Each card is taken out of its owner's hand and left with no owner (-1)
                        // until a destination assigns one.
                        foreach (CardTempScript c in targetCards)
                        {
                            RoundManager.Instance.players[c.ownerID].hand.cards.Remove(c);
                            c.ownerID = -1;
                        }

                        RoundManager.Instance.players[playerOwner].hand.handView.UpdateView();
                        break;
                    case e_WhereFrom.OPPOSITE_SLOT:
                    case e_WhereFrom.BOARD:
                        // Board cards keep their ownerID and boardID, and only the slot's
                        // reference is cleared. The HAND destination later reads those values to
                        // clear the old slot again.
                        targetCards = TargetManager.Instance.GetTargets<CardTempScript>(_dataEffectPut.Put_Target, _dataEffectPut.Owner_From, _dataEffectPut, _source, _dataEffectPut.Put_Target_Specific);

                        foreach (CardTempScript t in targetCards)
                        {
                            RoundManager.Instance.players[t.ownerID].board.boardPlacements[t.boardID].card = null;
                        }
                        break;
                    case e_WhereFrom.GAME_DB:
                        // A new card object is built from player 0's hand prefab and placed at the
                        // origin.
                        GameObject tmpCard = Instantiate(RoundManager.Instance.players[0].hand.prefabHandCard, Vector3.zero, Quaternion.Euler(0, 0, 0));
                        tmpCard.transform.localPosition = Vector3.zero;
                        tmpCard.transform.localEulerAngles = Vector3.zero;

                        CardTempScript cCard = tmpCard.GetComponent<CardTempScript>();

                        // MEME_ANY uses Put_Target_Specific as a key into the meme table, and any
                        // other selector takes a random card.
                        if (_dataEffectPut.Put_Target == e_TargetSelector.MEME_ANY)
                            cCard.Init(DataManager.Instance.Memes[_dataEffectPut.Put_Target_Specific]);
                        else
                            cCard.Init(DataManager.Instance.GetRandomCard());

                        targetCards.Add(cCard);

                        break;
                }

                // If nothing was taken, the whole command ends and later steps and passes are
                // skipped.
                if (targetCards.Count == 0)
                    return;

                // A roll of 0 picks the current player and otherwise the other player. The roll is
                // used only when Owner_To is RANDOM.
                int random = RandomProvider.Range(0, 2) == 0 ? RoundManager.Instance.currentPlayer : 1 - RoundManager.Instance.currentPlayer;

                // Walks player IDs 0 and 1 and selects players by Owner_To as the other effects
                // do. The reference player is the source's owner, or the current player when there
                // is no source.
                for (int playerID = 0; playerID < 2; playerID++)
                {
                    if (_dataEffectPut.Owner_To == e_Ownership.BOTH
                     || (_dataEffectPut.Owner_To == e_Ownership.OPPONENT && (_source != null ? _source.ownerID : RoundManager.Instance.currentPlayer) != playerID)
                     || (_dataEffectPut.Owner_To == e_Ownership.OWNER && (_source != null ? _source.ownerID : RoundManager.Instance.currentPlayer) == playerID)
                     || (_dataEffectPut.Owner_To == e_Ownership.RANDOM && random == playerID))
                    {
                        // For BOTH, player 0 gets the picked cards and copies are made first for
                        // player 1, each built again from its picked card's data.
                        if (playerID == 0 && _dataEffectPut.Owner_To == e_Ownership.BOTH)
                        {
                            foreach (CardTempScript c in targetCards)
                            {
                                // The copies are made before player 0's delivery, which may
                                // destroy the picked cards through DECK or a full board or hand.
                                GameObject tmpCard = Instantiate(c.gameObject, Vector3.zero, Quaternion.Euler(0, 0, 0));
                                tmpCard.transform.localPosition = Vector3.zero;
                                tmpCard.transform.localEulerAngles = Vector3.zero;

                                CardTempScript cCard = tmpCard.GetComponent<CardTempScript>();

                                cCard.Init(c.card);

                                targetCardsFinal.Add(cCard);
                            }
                        }

                        // Player 1 then receives the copies instead of the originals.
                        if (playerID == 1 && _dataEffectPut.Owner_To == e_Ownership.BOTH)
                            targetCards = targetCardsFinal;

                        foreach (CardTempScript c in targetCards)
                        {
                            CardTempScript cCard = c;

                            switch (_dataEffectPut.Put_To)
                            {
                                case e_WhereTo.BOARD_RANDOM_EMPTY_SLOT:
                                    List<BoardTemp> emptyPlacement = new List<BoardTemp>();

                                    // Collects this player's slots that hold no card.
                                    foreach (BoardTemp b in RoundManager.Instance.players[playerID].board.boardPlacements)
                                    {
                                        if (b.card == null)
                                            emptyPlacement.Add(b);
                                    }

                                    // With no empty slot the card object is destroyed, so the card
                                    // leaves the game.
                                    if (emptyPlacement.Count > 0)
                                        c.MoveCardOnBoard(emptyPlacement[RandomProvider.Range(0, emptyPlacement.Count)]);
                                    else
                                        Destroy(c.gameObject);
                                    break;
                                case e_WhereTo.DECK:
                                    // Only the card id goes into the deck. The object is reset,
                                    // its effects are disabled, and it is then destroyed.
                                    RoundManager.Instance.players[playerID].deck.AddCardAtRandomPlace(cCard.id);
                                    cCard.cardView.ResetCard();
                                    cCard.areEffectsEnabled = false;
                                    Destroy(cCard.gameObject);
                                    break;
                                case e_WhereTo.HAND:
                                    // The hand limit comes from the first global data set, and a
                                    // full hand destroys the card instead.
                                    if (RoundManager.Instance.players[playerID].hand.cards.Count < DataManager.Instance.GlobalDataSets[0].PlayerHand_NbCardMax)
                                    {
                                        // A card from a board slot clears that slot on its
                                        // previous owner's board, which works only while ownerID
                                        // is still set.
                                        if (cCard.boardID != -1)
                                            RoundManager.Instance.players[cCard.ownerID].board.boardPlacements[cCard.boardID].card = null;

                                        // The card then becomes the receiving player's: it is
                                        // reparented to that hand, made a non-token, given that
                                        // owner and no slot, reset, and removed from the arrival
                                        // list.
                                        RoundManager.Instance.players[playerID].hand.cards.Add(cCard);
                                        cCard.transform.SetParent(RoundManager.Instance.players[playerID].hand.transform);
                                        cCard.cardView.IsToken = false;
                                        cCard.ownerID = playerID;
                                        cCard.boardID = -1;
                                        cCard.ResetCard();
                                        RoundManager.Instance.listCardByArrival.Remove(cCard);
                                        // Both hands are laid out again, because the card may have
                                        // come from the other player.
                                        RoundManager.Instance.players[0].hand.UpdateHand();
                                        RoundManager.Instance.players[1].hand.UpdateHand();
                                    }
                                    else
                                    { Destroy(cCard.gameObject); }
                                    break;
                                // Any other destination ends the whole command at once.
                                default:
                                    return;
                            }
                        }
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
        // With a null source, owner becomes the current player and the id -1, so MEME_SELF fails.
        int owner = _source != null ? _source.ownerID : RoundManager.Instance.currentPlayer;
        int memeID = _source != null ? _source.id : -1;

        if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SELF && memeID != card.id)
            return false;

        // Only TRIGGER cards check who caused the event.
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
    /// Returns the configured number of steps per pass.
    /// </summary>
    private int GetQuantityAmount()
    {
        return dataEffect.Put_Quantity;
    }
}
