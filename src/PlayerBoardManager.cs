/*
 * Manages one player's three board slots. AddCardAtIndex parents a card into an empty slot,
 * records its owner and slot, plays its Put animation and starts FinishPut. FinishPut pauses the
 * turn timer, waits for the animation to end, then calls OnPlayed and refreshes the view. It may
 * also end the turn. UpdateBoard realigns cards after other code has moved them between slots, and
 * ComputeHash folds the slot contents into one int.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Root.DesignPatterns;

public class PlayerBoardManager : MonoBehaviour
{
    /// References
    public PlayerTemp player;
    /// <summary>
    /// One entry per slot, indexed 0 to 2; the spawn and swap effects rely on this range.
    /// </summary>
    public BoardTemp[] boardPlacements = new BoardTemp[3];
    public AudioClip ClipPutOnBoard;

    public void AddCardAtIndex(GameObject _card, int _boardIndex)
    {
        // A taken slot makes the call a no-op, so the card is not placed or animated.
        if (boardPlacements[_boardIndex].card != null)
            return;

        // The card is snapped to the slot's origin with no rotation and unit scale before it
        // animates.
        _card.transform.parent = boardPlacements[_boardIndex].transform;
        _card.transform.localPosition = Vector3.zero;
        _card.transform.localEulerAngles = Vector3.zero;
        _card.transform.localScale = Vector3.one;

        CardTempScript script = _card.GetComponent<CardTempScript>();
        script.cardView.ChangeSpriteLayer("Card Board 2");
        boardPlacements[_boardIndex].card = script;
        // The owner and slot index recorded here are what effects later read as ownerID and
        // boardID.
        script.ownerID = player.id;
        script.boardID = _boardIndex;

        Animator anim = _card.GetComponent<Animator>();
        anim.enabled = true;
        anim.SetTrigger("Put");

        // The rest of the placement runs in FinishPut, over several frames.
        StartCoroutine(FinishPut(anim, script));
    }

    private IEnumerator FinishPut(Animator anim, CardTempScript _card)
    {
        // Stops the turn clock and disables skipping while the card animates.
        RoundManager.Instance.imgTimer.fillAmount = 0;
        RoundManager.Instance.isTimerOn = false;
        RoundManager.Instance.buttonSkipTurn.interactable = false;
        RoundManager.Instance.TweenClockSkipTurn.DOPause();

        //Wait for Animation to be done
        while (anim && !anim.GetCurrentAnimatorStateInfo(0).IsName("Put"))
            yield return 0;

        // The first loop waits for the animator to enter the Put state, and this one waits until
        // it leaves. Checking anim each frame ends the wait if the animator has been destroyed.
        while (anim && anim.GetCurrentAnimatorStateInfo(0).IsName("Put"))
            yield return 0;

        // If the animator was destroyed, OnPlayed, the sound and the view update are skipped, but
        // the turn check below still runs.
        if (anim)
        {
            SoundManager.Instance.AudioFx.PlayOneShot(ClipPutOnBoard);
            _card.OnPlayed();
            //disable animator
            anim.enabled = false;
            //reset card's position
            _card.transform.localPosition = Vector3.zero;
            _card.transform.localEulerAngles = Vector3.zero;

            _card.cardView.IsToken = true;
            _card.cardView.UpdateView();
        }

        // Ends the turn automatically only for player 0, once that player has no playable cards
        // left.
        if (RoundManager.Instance.currentPlayer == 0 && player.nbCardPlayable == 0)
            RoundManager.Instance.FinishTurn();
    }

    public void UpdateBoard()
    {
        foreach (var boardPlacement in boardPlacements)
        {
            if (boardPlacement.card)
            {
                boardPlacement.card.transform.parent = boardPlacement.transform;
                // The tweens last 0.25 seconds and bring a moved card back to its slot's origin.
                boardPlacement.card.transform.DOLocalMove(Vector3.zero, 0.25f);
                boardPlacement.card.transform.DOLocalRotate(Vector3.zero, 0.25f);
                boardPlacement.card.transform.DOScale(Vector3.one, 0.25f);
                boardPlacement.card.cardView.IsToken = true;
                // Owner ids are rewritten here, so swaps between boards must call this method to
                // keep ownership right.
                boardPlacement.card.ownerID = player.id;
            }
        }
    }

    //Return an hash value based on the index of the card on the board 
    private int ComputeBoardPositionHash(int index)
    {
        CardTempScript cardToEval = boardPlacements[index].card;

        if (cardToEval == null)
        {
            // A fixed value stands for an empty slot, so empty slots still count in the board
            // hash.
            return 0x019B7D;
        }
        else
        {
            return cardToEval.ComputeHash();
        }
    }

    //Return an hash value based upon the cards on the board
    public int ComputeHash()
    {
        // Each slot has its own multiplier, so the same cards in other slots usually give a
        // different hash. Integer overflow wraps in an unchecked context.
        return ComputeBoardPositionHash(0) * 0x019B0D +
                ComputeBoardPositionHash(1) * 0x019A6F +
                ComputeBoardPositionHash(2);

    }
}
