/*
 * Singleton holding the local player's selected hand card. SelectHandCard lifts a card into a
 * preview pose, and Update drags it with the mouse while m_followMouse is set and it is player 0's
 * turn. BoardTemp writes m_slotAnchor on hover. SelectBoardSlot then plays the card into that slot
 * during PLAYCARD, or otherwise drops the selection. Instance is only assigned in Awake.
 */
using DG.Tweening;
using UnityEngine;

public class CardSelector : MonoBehaviour
{
    public static CardSelector Instance;
    public float speed = 1f;
    public CardTempScript selectedHandCard;
    public bool m_followMouse;
    public float m_cameraDistDrag;
    public AudioClip ClipCardZoom;

    private Transform selectedTransform;
    /// <summary>
    /// -1 means no slot is hovered.
    /// </summary>
    internal int m_slotAnchor = -1;

    void Awake()
    {
        Instance = this;
    }

    public void SelectHandCard(CardTempScript _card)
    {
        // Any earlier selection is always cleared first, so passing null simply deselects.
        if (selectedHandCard != null)
        {
            DeselectHandCard();
        }

        // Only player 0's cards that are still in hand (boardID -1) can be selected.
        if (_card != null && _card.ownerID == 0 && _card.boardID == -1)
        {
            SoundManager.Instance.AudioFx.PlayOneShot(ClipCardZoom);
            selectedHandCard = _card;
            UpdateSelectedCard();
        }
    }

    public void DeselectHandCard()
    {
        m_slotAnchor = -1;
        m_followMouse = false;
        if (selectedHandCard)
        {
            selectedHandCard.cardView.shadow = false;
            selectedHandCard.cardView.UpdateView();
            selectedHandCard.m_collider.enabled = true;
            selectedHandCard = null;
        }
        // The hand is re-laid out even when nothing was selected.
        RoundManager.Instance.players[0].hand.UpdateHand();
    }

    public void UpdateSelectedCard()
    {
        // Skipped while dragging, so the preview tween doesn't fight the mouse-follow position.
        if (selectedHandCard && !m_followMouse)
        {
            RoundManager.Instance.players[0].hand.UpdateHand();
            selectedTransform = selectedHandCard.transform;
            selectedTransform.DOLocalMove(new Vector3(0, 21f, -10.5f),.25f);
            selectedTransform.DOLocalRotate(Vector3.zero,.25f);
            // The lifted card's collider is off so it no longer takes mouse events; every exit
            // path turns it back on.
            selectedHandCard.m_collider.enabled = false;
            selectedHandCard.cardView.ChangeSpriteLayer("Card Selected");
        }
    }

    void Update()
    {
        // Dragging stops and the selection clears as soon as the turn leaves player 0.
        if (m_followMouse && selectedHandCard && RoundManager.Instance.currentPlayer == 0)
            Follow();
        else if (m_followMouse)
        {
            m_followMouse = false;
            SelectHandCard(null);
            
        }
    }

    void Follow()
    {
        m_followMouse = true;
        Vector3 position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, m_cameraDistDrag);
     
        Vector3 worldPosition = Camera.main.ScreenToWorldPoint(position);

        // Restarts a 0.2-second tween every frame, so the card trails the cursor with a slight
        // lag.
        selectedTransform.DOMove(worldPosition, .2f);

        float yAxis = Input.GetAxis("Mouse X") != 0 ? (Mathf.Sign(Input.GetAxis("Mouse X")) * -50) : 0;
        float xAxis = Input.GetAxis("Mouse Y") != 0 ? (Mathf.Sign(Input.GetAxis("Mouse Y")) * 20) : 0;

        if (yAxis == 0 || xAxis == 0)
            selectedTransform.rotation = Quaternion.Slerp(selectedTransform.rotation, Quaternion.Euler(xAxis, yAxis, 0), Time.deltaTime * speed * 2);

        else
            selectedTransform.rotation = Quaternion.Slerp(selectedTransform.rotation, Quaternion.Euler(xAxis, yAxis, 0), Time.deltaTime * speed);
        
        selectedHandCard.cardView.ChangeSpriteLayer("Card Selected");
    }

    public void SelectBoardSlot()
    {

        if (!selectedHandCard || RoundManager.Instance.currentPhase != RoundManager.e_GamePhase.PLAYCARD)
        {
            DeselectHandCard();
            return;
        }

        int selectedCardIndex = -1;
        m_followMouse = false;

        // PlayCard takes a hand index, so the selected card is located by comparing GameObjects.
        for (int i = 0; i < RoundManager.Instance.players[0].hand.cards.Count; i++)
        {
            if (RoundManager.Instance.players[0].hand.cards[i].gameObject == selectedHandCard.gameObject)
            {
                selectedCardIndex = i;
                break;
            }
        }

        // Both a hovered slot and a card found in the hand are needed. Dropping anywhere else just
        // deselects.
        if (m_slotAnchor != -1 && selectedCardIndex != -1)
        {
            RoundManager.Instance.PlayCard(selectedCardIndex, m_slotAnchor);
            selectedCardIndex = -1;
            RoundManager.Instance.players[0].hand.handView.currentTarget = -1;
            RoundManager.Instance.players[0].hand.handView.UpdateView();
            // The reference is still used after PlayCard, so that call must leave the card object
            // alive.
            selectedHandCard.m_collider.enabled = true;
            selectedHandCard.cardView.shadow = false;
            selectedHandCard.cardView.UpdateView();
            selectedHandCard = null;
            m_slotAnchor = -1;
        }
        else
        {
            DeselectHandCard();
        }
    }

    /// <summary>
    /// Puts the hand back in its normal layout without clearing the selection.
    /// </summary>
    public void ResetCardPlace()
    {
        if (!selectedHandCard)
            return;

        selectedHandCard.m_collider.enabled = true;
        m_followMouse = false;
        RoundManager.Instance.players[0].hand.handView.currentTarget = -1;
        RoundManager.Instance.players[0].hand.handView.UpdateView();
    }
}
