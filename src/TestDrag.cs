/*
 * Mouse handler: a click resets player 0's hand view except during END_TURN, and hovering decides
 * whether the selected card follows the mouse.
 */
using System.Collections.Generic.Extensions;
using UnityEngine;

public class TestDrag : MonoBehaviour
{
    public bool test;

    public void OnMouseDown()
    {
        if(RoundManager.Instance.currentPhase == RoundManager.e_GamePhase.END_TURN)
        {
            return;
        }
        RoundManager.Instance.players[0].hand.handView.Reset();
    }

    public void OnMouseEnter()
    {
        // Following is turned on only when test is set and a hand card is selected; otherwise the
        // selection is refreshed.
        if (test && CardSelector.Instance.selectedHandCard)
        {
            CardSelector.Instance.m_followMouse = true;
        }
        else
        {
            CardSelector.Instance.m_followMouse = false;
            CardSelector.Instance.UpdateSelectedCard();
        }
    }
}
