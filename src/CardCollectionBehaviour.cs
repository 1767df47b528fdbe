/*
 * Shows a paged grid of card slots for either the player's cards or one deck. In collection mode
 * ChangePage builds the list from owned cards (or from every meme when areLockVisible is set),
 * narrows it by the type dropdown, sorts it by the order dropdown, clamps currentPage and then
 * fills each CardUI slot with its ownership alpha and gold state. In deck mode ChangePageDeck
 * rebuilds the list from the saved deck, one entry per copy, or pages the list that AddCardToDeck
 * grows. The collection field and currentPage are shared by every paging method, so RefreshPage,
 * ChangeDeck and RemoveCardFromCollection reset or edit them before a redraw.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Root.DesignPatterns;

public class CardCollectionBehaviour : MonoBehaviour
{
    /// <summary>
    /// Fixed slots reused for every page; slot i shows the entry at cards.Length * currentPage + i.
    /// </summary>
    public CardUI[] cards;
    /// <summary>
    /// Filled in Awake from all child CanvasGroups and indexed by slot in ChangePage, so the i-th
    /// group found must belong to the i-th card slot.
    /// </summary>
    CanvasGroup[] canvasGroups;
    /// <summary>
    /// The list being paged. Null means it must be rebuilt; once built in collection mode it keeps
    /// its filter and order until RefreshPage clears it.
    /// </summary>
    List<Data_Meme> collection;

    /// <summary>
    /// Second-copy view: a slot is visible only when exactly two copies are owned.
    /// </summary>
    public bool isSecondCards = false;
    public bool areLockVisible = false;

    public bool isDeck = false;
    /// <summary>
    /// -1 means no saved deck, and ChangePageDeck then pages the list as it stands instead of
    /// rebuilding it.
    /// </summary>
    public int DeckID = -1;

    public CustomDropDown FilterType;
    public CustomDropDown OrderType;

    public Button ButtonPrev;
    public Button ButtonNext;

    public Transform TrGridPoint;
    /// <summary>
    /// One dot per page, the current one at full scale and the rest at half. ChangePage indexes it
    /// by currentPage, so it needs an entry for every reachable page.
    /// </summary>
    public Transform[] GoPoints;
    int currentPage = 0;
    public CanvasGroup GoCollection;

    void Awake()
    {
        canvasGroups = GetComponentsInChildren<CanvasGroup>();
    }

    void OnEnable()
    {
        // Every dot starts small; ChangePage then enlarges the current one.
        for (int i = 0; i < GoPoints.Length; i++)
        {
            GoPoints[i].localScale = Vector3.one / 2;
        }
        RefreshPage();
    }

    public void ChangeDeck(int _deckID)
    {
        DeckID = _deckID;
        // Nothing is redrawn here. With _deckID -1 the list stays null, so the next ChangePageDeck
        // hides every slot.
        collection = null;
    }

    public void RefreshPage()
    {
        currentPage = 0;
        if (isDeck)
        {
            ChangePageDeck(0);
        }
        else
        {
            // The list is made again, so a newly chosen filter starts from the full set.
            collection = null;
            ChangePage(0);
        }
    }

    public void DragCollection(UnityEngine.EventSystems.BaseEventData _data)
    {
    }

    public void ChangePageGraphic(int _numpage)
    {
        // Slides the grid left for a forward step (x -100 for a step of 1) or right for a backward
        // one, fading it out over 0.1 s.
        GoCollection.transform.DOMoveX(-100 * _numpage, 0.1f, false);
        GoCollection.DOFade(0, 0.1f);

        // After 0.1 s the grid jumps to the opposite side and, on completion, ChangePage swaps the
        // cards while they are invisible; the fade-in and the slide back to x 0 start 0.01 s later
        // so they follow the swap.
        GoCollection.transform.DOMoveX(100 * (_numpage), 0.0f, false).SetDelay(0.1f).SetDelay(0.1f).OnComplete(() => ChangePage(_numpage));
        GoCollection.DOFade(1, 0.1f).SetDelay(0.11f);
        GoCollection.transform.DOMoveX(0, 0.1f, false).SetDelay(0.11f);
    }

    public void ChangePage(int _numPage)
    {
        // While hidden, the call returns and leaves currentPage and the slots as they were until
        // the next redraw.
        if (!GoCollection.gameObject.activeInHierarchy)
        {
            return;
        }
        // Rebuilt from every meme on each call, so filter and order here always start from the
        // full set.
        if (areLockVisible)
        {
            collection = DataManager.Instance.Memes.Values.ToList();
        }
        else if (collection == null)
        {
            collection = new List<Data_Meme>();

            foreach (KeyValuePair<int, Dto.CardQuantity> kvp in PlayerDataManager.Instance.PlayerData.Collection)
            {
                // Entries whose Count is 0 are left out.
                if (kvp.Value.Count > 0)
                {
                    collection.Add(DataManager.Instance.Memes[kvp.Key]);
                }
            }
        }

        // The dropdown index is cast straight to e_MemeType, so its option order must match the
        // enum's.
        e_MemeType typeFilter = (e_MemeType)FilterType.currentElementIndex;

        if (typeFilter != e_MemeType.NONE)
        {
            // The filtered list replaces collection; paging keeps it, and RefreshPage makes the
            // full set again for a new filter.
            collection = collection.FindAll(item => item.Type == typeFilter);
        }

        e_OrderFilter orderFilter = (e_OrderFilter)OrderType.currentElementIndex;
        // OrderBy is stable, so ties keep their earlier order; an index outside these cases leaves
        // the order unchanged.
        switch (orderFilter)
        {
            case e_OrderFilter.ALPHA_C:
                collection = collection.OrderBy(item => item.Name).ToList();
                break;
            case e_OrderFilter.ALPHA_D:
                collection = collection.OrderByDescending(item => item.Name).ToList();
                break;
            case e_OrderFilter.LIFE_C:
                collection = collection.OrderBy(item => item.HP).ToList();
                break;
            case e_OrderFilter.LIFE_D:
                collection = collection.OrderByDescending(item => item.HP).ToList();
                break;
            case e_OrderFilter.ATK_C:
                collection = collection.OrderBy(item => item.ATK).ToList();
                break;
            case e_OrderFilter.ATK_D:
                collection = collection.OrderByDescending(item => item.ATK).ToList();
                break;
            case e_OrderFilter.RARITY_C:
                collection = collection.OrderBy(item => item.Rarity).ToList();
                break;
            case e_OrderFilter.RARITY_D:
                collection = collection.OrderByDescending(item => item.Rarity).ToList();
                break;
            case e_OrderFilter.ID_C:
                collection = collection.OrderBy(item => item.Id).ToList();
                break;
            case e_OrderFilter.ID_D:
                collection = collection.OrderByDescending(item => item.Id).ToList();
                break;
        }

        // The old page's dot is shrunk before currentPage moves.
        GoPoints[currentPage].localScale = Vector3.one / 2;
        // currentPage is kept between 0 and the last page before it is shown. For example, 27 cards
        // give a last page of 2, and 28 cards a last page of 3 holding one card.
        if (currentPage + _numPage <= 0)
        {
            currentPage = 0;
        }
        else if (currentPage + _numPage >= (collection.Count - 1) / 9)
        {
            // An empty list still lands on page 0 here, because (0 - 1) / 9 is 0 in C# integer
            // division.
            currentPage = (collection.Count - 1) / 9;
        }
        else
        {
            currentPage += _numPage;
        }

        //page is set
        int numCard = cards.Length * currentPage;
        // numCard is the index of the page's first entry. With 9 slots on page 2 it is 18, so Next
        // stays enabled only while an entry at index 27 exists.
        ButtonPrev.interactable = numCard > 0;
        ButtonNext.interactable = numCard + cards.Length < collection.Count;

        for (int i = 0; i < GoPoints.Length; i++)
        {
            // One page dot per page: 20 cards give 3 dots, and 8 cards give one.
            if (i > (collection.Count - 1) / 9)
            {
                GoPoints[i].gameObject.SetActive(false);
            }
            else
            {
                GoPoints[i].gameObject.SetActive(true);
            }
        }
        GoPoints[currentPage].localScale = Vector3.one;

        if (collection.Count > numCard && numCard >= 0)
        {
            for (int i = 0; i < cards.Length; i++)
            {
                if (i + numCard < collection.Count)
                {
                    cards[i].gameObject.SetActive(true);
                    // A slot under an inactive parent is switched on but not refreshed, so its Id
                    // and stats stay those of its last card.
                    if (cards[i].gameObject.activeInHierarchy)
                    {
                        cards[i].Refresh(collection[i + numCard]);
                    }
                    // A card missing from the player's collection counts as not owned.
                    Dto.CardQuantity quantity;
                    if (!PlayerDataManager.Instance.PlayerData.Collection.TryGetValue(cards[i].Id, out quantity)) quantity = new Dto.CardQuantity();
                    if (isSecondCards)
                    {
                        // Gold in this view needs more than one gold copy.
                        canvasGroups[i].alpha = quantity.Count == 2 ? 1f : 0f;
                        cards[i].IsPoop = quantity.GoldCount > 1;
                    }
                    else
                    {
                        // Gold shows when any gold copy exists.
                        canvasGroups[i].alpha = quantity.Count < 1 ? 0.25f : 1f;
                        cards[i].IsPoop = quantity.GoldCount > 0;
                    }
                    cards[i].CardQuantity = quantity;
                }
                else
                {
                    cards[i].gameObject.SetActive(false);
                }
            }
        }
        else if (collection.Count == 0)
        {
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i].gameObject.SetActive(false);
            }
        }
        // Frees assets no longer referenced after the slots were swapped.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Lays out the deck view. With a valid DeckID the list is made again from the deck's cards, once
    /// per copy.
    /// </summary>
    public void ChangePageDeck(int _numPage)
    {
        // The list is rebuilt on every call, so ChangePage's filters never apply to a saved deck;
        // a null or out-of-range deck gives an empty list.
        if (DeckID != -1)
        {
            collection = new List<Data_Meme>();
            if (PlayerDataManager.Instance.PlayerData.Decks != null && DeckID < PlayerDataManager.Instance.PlayerData.Decks.Count)
            {
                foreach (KeyValuePair<int, Dto.CardQuantity> kvp in PlayerDataManager.Instance.PlayerData.Decks[DeckID].Cards)
                {
                    // A card held twice fills two slots.
                    for (int i = 0; i < kvp.Value.Count; i++)
                    {
                        collection.Add(DataManager.Instance.Memes[kvp.Key]);
                    }
                }
            }
        }

        if (collection == null)
        {
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i].gameObject.SetActive(false);
            }
            return;
        }
        //page is set
        int numCard = cards.Length * (_numPage + currentPage);
        // The buttons are computed for the target page before the move is accepted, so they
        // reflect the target even when the move is refused.
        ButtonPrev.interactable = numCard > 0;
        ButtonNext.interactable = numCard + cards.Length < collection.Count;

        if (collection.Count > numCard && numCard >= 0)
        {
            // currentPage advances only when the target page holds at least one card; otherwise
            // the page and the slots stay as they were.
            currentPage += _numPage;
            for (int i = 0; i < cards.Length; i++)
            {
                if (i + numCard < collection.Count)
                {
                    cards[i].gameObject.SetActive(true);
                    //si visible
                    if (cards[i].gameObject.activeInHierarchy)
                    {
                        cards[i].Refresh(collection[i + numCard]);
                    }
                }
                else
                {
                    cards[i].gameObject.SetActive(false);
                }
            }
        }
        else if (collection.Count == 0)
        {
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i].gameObject.SetActive(false);
            }
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Cast directly from the OrderType dropdown index, so value order must match the dropdown; C
    /// values sort ascending and D values descending.
    /// </summary>
    public enum e_OrderFilter
    {
        ALPHA_C = 0,
        ALPHA_D,
        LIFE_C,
        LIFE_D,
        ATK_C,
        ATK_D,
        RARITY_C,
        RARITY_D,
        ID_C,
        ID_D
    }

    public void AddCardToDeck(CardUI _card)
    {
        if (collection == null)
        {
            collection = new List<Data_Meme>();
        }
        // A deck holds at most 20 entries; further adds are ignored.
        if (collection.Count < 20)
        {
            collection.Add(_card.Meme);
            // Jumps to the page holding the new card at 3 cards per page, so the 7th card gives
            // page 2. The card stays listed only while DeckID is -1, since otherwise
            // ChangePageDeck rebuilds the list from the saved deck.
            currentPage = (collection.Count - 1) / 3;
            ChangePageDeck(0);
        }
    }

    public void RemoveCardFromCollection(CardUI _card)
    {
        if (collection == null)
        {
            collection = new List<Data_Meme>();
            // A null list is only replaced by an empty one; nothing is removed or redrawn.
            return;
        }
        if (collection.Count > 0)
        {
            // Remove drops only the first matching entry, so one copy of a duplicated card
            // remains.
            collection.Remove(_card.Meme);
            // Redraws through ChangePage, which reapplies the current filter and order.
            ChangePage(0);
        }
    }
}
