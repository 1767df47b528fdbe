/*
 * One board slot. It holds at most one card, knows its owning player and slot id, can spawn a
 * token card into itself, and, for player 0, drives the hover glow and CardSelector's drop target.
 */
using UnityEngine;

public class BoardTemp : MonoBehaviour
{
    public CardTempScript card;
    public BoardTemp oppositeBoard;
    public PlayerTemp player;
    public GameObject EffectGlow;
    public int id;

    public void SpawnCard(Data_Meme _meme)
    {
        // Reuses the hand card prefab, parented to the slot. Its local transform is then reset so
        // it sits at the slot's origin whatever the parent's scale or rotation.
        GameObject go = Instantiate(player.hand.prefabHandCard, Vector3.zero, Quaternion.Euler(0, 0, 0), transform);

        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        go.transform.localScale = Vector3.one;
        card = go.GetComponent<CardTempScript>();
        card.Init(_meme);
        card.ownerID = player.id;
        card.boardID = id;
        // Set before OnPlayed, so that call runs with effects disabled.
        card.areEffectsEnabled = false;
        card.OnPlayed();
        card.cardView.IsToken = true;
        card.cardView.ResetCard();
        // Keeps the arrival list free of duplicates if the same card is registered again.
        if (!RoundManager.Instance.listCardByArrival.Contains(card))
            RoundManager.Instance.listCardByArrival.Add(card);
    }

    public void OnMouseEnter()
    {
        // Highlights only player 0's own slots, on player 0's turn, in PLAYCARD, when the slot is
        // empty and a hand card is selected. The slot id becomes the drop target.
        if (player.id == 0 && RoundManager.Instance.currentPlayer == 0 &&
            RoundManager.Instance.currentPhase == RoundManager.e_GamePhase.PLAYCARD &&
            card == null && CardSelector.Instance.selectedHandCard != null)
        {
            CardSelector.Instance.m_slotAnchor = id;
            EffectGlow.SetActive(true);
        }
    }

    public void OnMouseExit()
    {
        // Clears the glow and drop target for every player 0 slot whatever the phase, so leaving a
        // slot always drops it as a target.
        if (player.id == 0)
        {
            EffectGlow.SetActive(false);
            CardSelector.Instance.m_slotAnchor = -1;
        }
    }
}
