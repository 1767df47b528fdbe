/*
 * Spawns meme cards onto player boards as a card effect. Init binds the owning card and its spawn
 * data. Execute logs the effect and passes DoEffect to the card view's EffectView, so the spawn
 * runs only when the view calls it back. ExecuteCommand is static, so it can also run without a
 * source card. Each pass of its multiplier loop picks one meme, then visits both player indices
 * and spawns into slots chosen by the slot option. CheckTrigger decides whether a trigger event
 * raised by a source card fires this effect.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class EffectSpawn : A_Effect
{
    /// References
    private CardTempScript card;
    private Data_Effect_Spawn dataEffect;
    private int qty;

    public EffectSpawn()
    { }

    public override void Init(CardTempScript _card, Data_Effect _dataEffect)
    {
        card = _card;
        // The cast throws InvalidCastException if the data passed in is not a Data_Effect_Spawn,
        // so Init must be given spawn data.
        dataEffect = (Data_Effect_Spawn)_dataEffect;
        // Copies the configured order from the data, so it is set only after Init has run.
        order = _dataEffect.Order;
    }

    public override void Execute()
    {
        Debug.Log("\"" + card.card.name + "\" SPAWN " + dataEffect.Spawn_Target + (dataEffect.Spawn_Target_Specific == 0 ? string.Empty : " " + dataEffect.Spawn_Target_Specific) + " AT " + dataEffect.TargetOwnership + " " + dataEffect.Spawn_Target_SlotPosition);
        // Nothing is spawned here; the spawn happens later, when EffectView invokes DoEffect.
        card.cardView.EffectView(DoEffect);
    }

    public void DoEffect()
    {
        ExecuteCommand(dataEffect, card);
    }

    public static void ExecuteCommand(Data_Effect_Spawn _dataEffectSpawn, CardTempScript _source, int _boardID = 1)
    {
        // The count comes from TargetManager and is counted down to 1, so a count of zero or less
        // spawns nothing. Each pass rolls its own side and meme.
        for (int i = TargetManager.Instance.GetNbMultiply(_dataEffectSpawn, _source); i > 0; i--)
        {
            //RandomProvider.Range(0, 2) va deciceder le cote ou placer la carte
            int side = RandomProvider.Range(0, 2) != 0 ? 1 - RoundManager.Instance.currentPlayer : RoundManager.Instance.currentPlayer;       //if 1: put on opponent board;    if 0: put on own board     

            // Logs the rarity filters only; the value is not used for the spawn.
            Debug.Log(_dataEffectSpawn.Filter_TargetRarity + " " +_dataEffectSpawn.Trigger_Filter_TargetRarity);

            // The default of 1 is always overwritten, because each of the three branches below
            // assigns the id.
            int CardIdToSpawn = 1;
            if (_dataEffectSpawn.Spawn_Target == e_TargetSelector.MEME_SPECIFIC)
            {
                CardIdToSpawn = _dataEffectSpawn.Spawn_Target_Specific;
            } else if(_dataEffectSpawn.Filter_TargetRarity != e_MemeRarity.NONE)
            {
                //Filter the cards needed
                List<Data_Meme> tmpList = DataManager.Instance.Memes.Values.ToList().FindAll(a => a.Rarity == _dataEffectSpawn.Filter_TargetRarity);

                // Picks one meme at random among those of the filtered rarity.
                CardIdToSpawn = tmpList[RandomProvider.Range(0, tmpList.Count)].Id;
            }
            else
            {
                // Used when neither a specific id nor a rarity filter is set, so any card from the
                // game data can appear.
                CardIdToSpawn = DataManager.Instance.GetRandomCard().Id;
            }

            // Every branch yields an id that is then looked up in Memes to get the data to spawn.
            Data_Meme memeDataToSpawn = DataManager.Instance.Memes[CardIdToSpawn];

            //determine source's owner
            int ownerS = (_source != null) ? _source.ownerID : RoundManager.Instance.currentPlayer;        
            // Without a source card the owner falls back to the current player and the slot to
            // _boardID, which defaults to 1.
            int boardS = (_source != null) ? _source.boardID : _boardID;

            //spawn on both board ? ownerID : (ownerID not current and side is opponent) or (ownerID current and side is current at this time) or (side is any)
            for (int j = 0; j < 2; j++)
            {
                // Chooses which of the two boards j gets the spawn. For example, with OPPONENT and
                // ownerS 0 only j = 1 passes, while BOTH passes for j = 0 and j = 1. RANDOM uses
                // the side rolled at the top of this pass.
                if (_dataEffectSpawn.TargetOwnership == e_Ownership.BOTH || (_dataEffectSpawn.TargetOwnership == e_Ownership.OPPONENT && ownerS != j || _dataEffectSpawn.TargetOwnership == e_Ownership.OWNER && ownerS == j || _dataEffectSpawn.TargetOwnership == e_Ownership.RANDOM && side == j))
                {
                    switch (_dataEffectSpawn.Spawn_Target_SlotPosition)
                    {
                        case e_SlotOption.BOARD_RANDOM_EMPTY_SLOT:
                            List<BoardTemp> boardPlacementsList = new List<BoardTemp>();

                            // Collects the slots on board j whose card is null. If all are taken,
                            // nothing spawns for this board.
                            for (int k = 0; k < RoundManager.Instance.players[j].board.boardPlacements.Length; k++)
                            {
                                if (RoundManager.Instance.players[j].board.boardPlacements[k].card == null)
                                {
                                    boardPlacementsList.Add(RoundManager.Instance.players[j].board.boardPlacements[k]);
                                }
                            }

                            if (boardPlacementsList.Count > 0)
                            {
                                boardPlacementsList[RandomProvider.Range(0, boardPlacementsList.Count)].SpawnCard(memeDataToSpawn);
                            }

                            break;

                        case e_SlotOption.LEFT_AND_RIGHT_SLOT:
                            // Slot indexes run from 0 to 2, so the guards keep within range. For
                            // example, boardS 1 fills slots 0 and 2, and boardS 0 fills only slot
                            // 1. Both use the source owner's board, not board j.
                            if (boardS != 0)
                            {
                                if (RoundManager.Instance.players[ownerS].board.boardPlacements[boardS - 1].card == null)
                                {
                                    RoundManager.Instance.players[ownerS].board.boardPlacements[boardS - 1].SpawnCard(memeDataToSpawn);
                                }
                            }

                            if (boardS != 2)
                            {
                                if (RoundManager.Instance.players[ownerS].board.boardPlacements[boardS + 1].card == null)
                                {
                                    RoundManager.Instance.players[ownerS].board.boardPlacements[boardS + 1].SpawnCard(memeDataToSpawn);
                                }
                            }
                            break;

                        case e_SlotOption.OPPOSITE_SLOT:
                            // The other player's slot at the same index as the source, filled only
                            // if it is empty.
                            int ownerOpposite = (ownerS != 0) ? 0 : 1;
                            if (RoundManager.Instance.players[ownerOpposite].board.boardPlacements[boardS].card == null)
                            {
                                RoundManager.Instance.players[ownerOpposite].board.boardPlacements[boardS].SpawnCard(memeDataToSpawn);
                            }

                            break;

                        case e_SlotOption.PINATA_SLOT:
                            // Uses the source's own slot, with no emptiness check; with BOTH it
                            // spawns once, on the owner's pass.
                            BoardTemp sourcePlacement = RoundManager.Instance.players[ownerS].board.boardPlacements[boardS];

                            if (_dataEffectSpawn.TargetOwnership != e_Ownership.BOTH || j == ownerS)
                                sourcePlacement.SpawnCard(memeDataToSpawn);
                            break;

                        default:
                            // An unknown slot option returns from ExecuteCommand at once, which
                            // also skips the other board and any remaining multiplier passes.
                            return;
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
        int ownerMove = (_source != null) ? _source.ownerID : RoundManager.Instance.currentPlayer;
        int sourceId = (_source != null) ? _source.id : -1;

        // A null source gives sourceId -1, so a MEME_SELF effect is rejected unless the event
        // comes from this card's id.
        if ((dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SELF && sourceId != card.id))
            return false;

        //Check ownership of the card that has moved on the board only for the trigger cards
        if (card.card.Type == e_MemeType.TRIGGER)
        {
            // This filter applies only to cards of type TRIGGER. OPPONENT rejects events from this
            // card's owner, OWNER rejects events from the other player, and BOTH and RANDOM do not
            // filter.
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

        if (_type == dataEffect.Trigger_Type)
        {
            // MEME_NEVER passes here just like MEME_ANY. MEME_SPECIFIC compares the configured id
            // with the source's id.
            if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_ANY || dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_NEVER ||
                (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SELF && _source == card) ||
                (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SPECIFIC && dataEffect.Trigger_TargetId == sourceId))
            {
                // Fires only when the event type matches the configured trigger type and the
                // meme-type test passes.
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Exposes the spawn data set by Init, which is null before Init has run.
    /// </summary>
    public Data_Effect_Spawn GetDataEffect()
    {
        return dataEffect;
    }
}
