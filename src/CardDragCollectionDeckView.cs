using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns a half-second hold on a deck-mode card into a drag of its model copy onto the deck.
/// OnPointerDown schedules LongPress, which shows the model under the pointer and sets the
/// manager's IsDraggingCard. OnDrag then moves the model with the mouse, and OnPointerUp hides it
/// and adds the card if it was dropped low enough. A drag that begins before the hold completes
/// cancels LongPress and is passed on to the manager.
/// </summary>
public class CardDragCollectionDeckView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler
{
    CardUI card;
    bool isLongPress = false;

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        if (card.IsForDeck)
        {
            isLongPress = false;

            // The string must match the LongPress method name for the pending call to be
            // cancelled.
            CancelInvoke("LongPress");
            card.model.gameObject.SetActive(false);
            if (card.DeckMenuDataManager.IsDraggingCard)
            {
                // A drop more than 20 world units below this card adds it to the deck.
                if (card.model.transform.position.y - transform.position.y < -20)
                {
                    card.DeckMenuDataManager.AddCardToDeck(card);
                }
            }
            card.DeckMenuDataManager.IsDraggingCard = false;
        }
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        if (card.IsForDeck)
        {
            CancelInvoke("LongPress");
            if (card.DeckMenuDataManager && !isLongPress)
            {
                card.DeckMenuDataManager.DragCollection(eventData);
            }
        }
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (card.DeckMenuDataManager != null)
        {
            if (card.DeckMenuDataManager.IsDraggingCard)
            {
                Vector2 position;
                // The mouse point is mapped into the canvas rect and back to world space so that
                // the model sits under the pointer.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(card.MyCanvas.transform as RectTransform, Input.mousePosition, card.MyCanvas.worldCamera, out position);
                card.model.transform.position = card.MyCanvas.transform.TransformPoint(position);
            }
        }
    }

    void Awake()
    {
        card = GetComponent<CardUI>();
    }

    public void LongPress()
    {
        if (card.IsForDeck)
        {
            isLongPress = true;
            card.DeckMenuDataManager.IsDraggingCard = true;
            Debug.Log("LongPress");
            card.model.gameObject.SetActive(true);
            card.model.Refresh(card);
            Vector2 position;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(card.MyCanvas.transform as RectTransform, Input.mousePosition, card.MyCanvas.worldCamera, out position);
            card.model.transform.position = card.MyCanvas.transform.TransformPoint(position);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Cards drawn dimmed or dark never start a hold.
        if (card.CanvasGroup.alpha != 1 || card.IsDark)
        {
            return;
        }
        if (card.Button.interactable && card.IsForDeck)
        {
            // LongPress runs after half a second's hold; a drag begun before then scrolls instead.
            Invoke("LongPress", 0.5f);
        }
    }
}
