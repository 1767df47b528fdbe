/*
 * Resolves combat lane by lane across three board slots per player. After a 2-second wait, each
 * lane's two slots attack in turn, the current player's slot first. CardAttackCheck plays the
 * attack sound and passes CalcDamages to the card view as the callback that applies damage.
 * CalcDamages hits the opposing card, or the opposing player when the slot across is empty. A lane
 * holding any card adds a 2-second pause, and a one-time tutorial message may play when only one
 * side of a lane is filled.
 */
using System.Collections;
using UnityEngine;

public class BoardManager : MonoBehaviour
{
    public AudioClip ClipAttack;
    public PlayerTemp[] players = new PlayerTemp[2];
    /// <summary>
    /// Matches the signatures of CardAttackCheck and CalcDamages, so CalcDamages can be handed to
    /// AttackView as a callback.
    /// </summary>
    public delegate void CallBackAttack(BoardTemp _fighter, BoardTemp _targedMeme, PlayerTemp _targetedPlayer);

    public void Attack()
    {
        StartCoroutine(AttackAnimStep());
    }

    public IEnumerator AttackAnimStep()
    {
        yield return new WaitForSeconds(2f);

        // Assumes three lanes, so each boardPlacements array needs at least three entries.
        for (int i = 0; i < 3; i++)
        {
            if (RoundManager.Instance.currentPlayer == 0)
            {
                CardAttackCheck(players[0].board.boardPlacements[i], players[1].board.boardPlacements[i], players[1]);
                CardAttackCheck(players[1].board.boardPlacements[i], players[0].board.boardPlacements[i], players[0]);
            }
            else
            {
                CardAttackCheck(players[1].board.boardPlacements[i], players[0].board.boardPlacements[i], players[0]);
                CardAttackCheck(players[0].board.boardPlacements[i], players[1].board.boardPlacements[i], players[1]);
            }

            if (players[0].board.boardPlacements[i].card || players[1].board.boardPlacements[i].card)
            {
                // Exactly one side of the lane holds a card here, so one attack went straight to a
                // player.
                if (players[0].board.boardPlacements[i].card == null || players[1].board.boardPlacements[i].card == null)
                {
                    //Show tuto damage message
                    if (PlayerDataManager.Instance.IsTutoDone == false && PlayerDataManager.Instance.IsTutoDamageDone == false)
                    {
                        PlayerDataManager.Instance.TrackMilestone("tutorialStep_optionalOrder_DAMAGE");

                        TutorialManager.instance.ShowShopKeeperMessage("TUTO/DAMAGE_1", TutorialManager.e_ShopKeeperState.NORMAL, true);
                        // Yields one frame at a time while the time scale is zero, so the second
                        // message only appears once the game runs again.
                        while (Time.timeScale == 0)
                        {
                            yield return 0;
                        }
                        TutorialManager.instance.ShowShopKeeperMessage("TUTO/DAMAGE_2", TutorialManager.e_ShopKeeperState.NORMAL, true);

                        PlayerDataManager.Instance.IsTutoDamageDone = true;
                    }
                }

                yield return new WaitForSeconds(2f);
            }
        }
    }

    public void CardAttackCheck(BoardTemp _fighter, BoardTemp _targedMeme, PlayerTemp _targetedPlayer)
    {
        if (_fighter.card == null)
            return;

        // A freshly played card spends its first attack check only clearing this flag, and attacks
        // from the next check on.
        if (_fighter.card.HasSummoningSickness)
        {
            _fighter.card.HasSummoningSickness = false;
            return;
        }
        SoundManager.Instance.AudioFx.PlayOneShot(ClipAttack);
        _fighter.card.cardView.AttackView(CalcDamages, _fighter, _targedMeme, _targetedPlayer);
    }

    public void CalcDamages(BoardTemp _fighter, BoardTemp _targedMeme, PlayerTemp _targetedPlayer)
    {
        // A berserker damages itself before its own strike, even when the strike goes to a player.
        if (_fighter.card.IsBerserker)
            _fighter.card.DealDamage(_fighter.card, _fighter.card);

        if (_targedMeme.card == null)
        {
            _fighter.card.DealDamage(_targetedPlayer, null);
            return;
        }

        // Either blocking rule, compared by card id, cancels the whole strike.
        if (_targedMeme.card.card.CannotReceiveDamageFrom == _fighter.card.id || _fighter.card.card.CannotDealDamageTo == _targedMeme.card.id)
            return;

        _fighter.card.DealDamage(_targedMeme.card, _targedMeme.card);
    }

    public CardTempScript GetOpponent(CardTempScript _card)
    {
        // Only two players are handled: owner 0 maps to 1, and any other owner maps to 0. boardID
        // must be a valid slot index, and hand cards carry -1 (see CardSelector).
        int otherPlayer = _card.ownerID == 0 ? 1 : 0;
        return players[otherPlayer].board.boardPlacements[_card.boardID].card;
    }
}
