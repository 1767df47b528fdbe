/*
 * Runs the deck-building screen: it keeps a working copy of one stored deck and a copy of the
 * player's collection with that deck's cards taken out, so the collection shows the copies still
 * free to add. ChangePage redraws everything from those two copies. It recomputes the free counts,
 * filters and sorts the paged collection grid, sets the page dots, and lays out the bottom strip
 * of deck cards with their gold marks. AddCardToDeck and RemoveCardFromDeck move one copy and then
 * call ChangePage. Save and Delete pass a deck to PlayerDataManager.RegisterDeck as a coroutine,
 * then call OnEnable, which reopens deck 0. AskConfirm binds the confirm button to exactly one of
 * Save, Delete or Back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dto;
using I2.Loc;
using Root.DesignPatterns;
using TMPro;
using Tools.UI.I2Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DeckMenuDataManager : MonoBehaviour
{
    /// <summary>
    /// The player's collection minus every copy placed in Deck, so each entry holds the copies
    /// still free to add. ChooseDeck and every ChangePage rebuild it from PlayerData.
    /// </summary>
    public IDictionary<int, CardQuantity> Collection;

    /// <summary>
    /// Working copy of the chosen stored deck, edited in place; edits reach stored data only when
    /// Save passes it to RegisterDeck.
    /// </summary>
    public Deck Deck;

    /// <summary>
    /// Scratch list reused by ChangePage: first the filtered, sorted cards for the collection grid,
    /// then one entry per deck copy for the bottom strip.
    /// </summary>
    public List<Data_Meme> listMeme;

    public TextMeshProUGUI TextDeckCount;
    public Button ButtonPrev;
    public Button ButtonNext;
    public Button ButtonValidate;
    /// <summary>
    /// Page indicator dots, one per page; ChangePage indexes it with currentPage, so it needs an
    /// entry for every reachable page.
    /// </summary>
    public Transform[] GoPoints;
    public Button ButtonAddToDeck;
    public CardUI PreviewCard;

    private bool allCards = false;

    /// <summary>
    /// Setting this also lists cards with no owned copies, then redraws the dots and the page.
    /// </summary>
    public bool AllCards
    {
        get => allCards;
        set
        {
            allCards = value;
            ActuPoints();
            ChangePage();
        }
    }

    public Toggle toggle;
    public CustomDropDown FilterType;
    public CustomDropDown OrderType;

    [SerializeField]
    public CardUI[] cardsCollection;
    public CardUI[] cardsDeckBot;
    public RectTransform rectGridBot;

    /// <summary>
    /// Zero-based page index; the page arithmetic below divides by 9.
    /// </summary>
    private int currentPage;
    /// <summary>
    /// Stays -1 until ChooseDeck runs; Save and the parameterless Delete do nothing while it is -1.
    /// </summary>
    private int currentDeckID = -1;
    public CanvasGroup GoCollection;
    public bool IsDraggingCard;
    private float distDrag;

    public Button ButtonConfirm;
    /// <summary>
    /// The listener currently on ButtonConfirm, kept so AskConfirm can remove it before adding the
    /// next one.
    /// </summary>
    private UnityEngine.Events.UnityAction oldAction;
    

    /// <summary>
    /// Builds a new CardQuantity for each entry, so subtracting deck counts never changes the
    /// player's stored collection. Only Count and GoldCount are copied.
    /// </summary>
    private Dictionary<int, CardQuantity> NewCollection(Dictionary<int, CardQuantity> _source)
    {
        return _source.ToDictionary(
           kvp => kvp.Key,
           kvp => new CardQuantity 
           { 
               Count = kvp.Value.Count, 
               GoldCount = kvp.Value.GoldCount, 
           });
    }

    /// <summary>
    /// Copies Name and per-card counts only; Avatar is not copied, which is why Save restores it
    /// from the stored deck.
    /// </summary>
    private Deck NewDeck(Deck _source)
    {
        return new Deck
        {
            Name = _source.Name,
            Cards = _source.Cards.ToDictionary(
                kvp => kvp.Key,
                kvp => new CardQuantity 
                { 
                    Count = kvp.Value.Count, 
                    GoldCount = kvp.Value.GoldCount, 
                }),
        };

    }

    /// <summary>
    /// Always opens deck 0, not the deck last edited.
    /// </summary>
    public void OnEnable()
    {
        ChooseDeck(0);
        ActuPoints();
        ChangePage();
    }

    /// <summary>
    /// Shows GetCollectionCountDiff() / 9 + 1 dots at half scale and hides the rest. For example,
    /// 20 listed cards give 20 / 9 + 1 = 3 dots.
    /// </summary>
    private void ActuPoints()
    {
        for (int i = 0; i < GoPoints.Length; i++)
        {
            if (i < GetCollectionCountDiff() / 9 + 1)
            {
                GoPoints[i].localScale = Vector3.one / 2;
                GoPoints[i].gameObject.SetActive(true);

            }
            else
            {
                GoPoints[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Counts distinct card ids, not copies. With AllCards every entry counts; otherwise only
    /// entries with at least one normal or gold copy count.
    /// </summary>
    private int GetCollectionCountDiff()
    {
        int _collectionCountDiff = 0;

        if (AllCards)
        {
            return PlayerDataManager.Instance.PlayerData.Collection.Count;
        }
        else
        {
            foreach (var item in PlayerDataManager.Instance.PlayerData.Collection)
            {
                if (item.Value.Count > 0 || item.Value.GoldCount > 0)
                {
                    _collectionCountDiff++;
                }
            }
        }

        return _collectionCountDiff;
    }

    /// <summary>
    /// Appends only one empty deck when idDeck is at or past the end, so idDeck is expected to be
    /// at most the current deck count.
    /// </summary>
    public void ChooseDeck(int idDeck)
    {
        currentPage = 0;
        if(PlayerDataManager.Instance.PlayerData.Decks.Count <= idDeck)
        {
            PlayerDataManager.Instance.PlayerData.Decks.Add(new Dto.Deck());
        }
        Deck = NewDeck(PlayerDataManager.Instance.PlayerData.Decks[idDeck]);
        currentDeckID = idDeck;
        Collection = NewCollection(PlayerDataManager.Instance.PlayerData.Collection);

        // The indexer assumes every card id in the deck also exists in the player's collection.
        foreach (var item in Deck.Cards)
        {
            Collection[item.Key].Count -= item.Value.Count;
            Collection[item.Key].GoldCount -= item.Value.GoldCount;
        }
        ChangePage();

    }

    public void DragCollection(BaseEventData _data)
    {
    }



    /// <summary>
    /// Slides the grid out to x = -100 * _numpage while fading it out over 0.1 s. After that delay
    /// it jumps to the opposite side and calls ChangePage(_numpage), then fades in and slides back
    /// to 0 from 0.11 s. With _numpage = 1 the grid moves to -100, jumps to 100, then returns to 0.
    /// </summary>
    public void ChangePageGraphic(int _numpage)
    {
        GoCollection.transform.DOMoveX(-100 * _numpage, 0.1f);
        GoCollection.DOFade(0, 0.1f);
        GoCollection.transform.DOMoveX(100 * _numpage, 0).SetDelay(0.1f).SetDelay(0.1f).OnComplete(() => { ChangePage(_numpage); });
        GoCollection.DOFade(1, 0.1f).SetDelay(0.11f);
        GoCollection.transform.DOMoveX(0, 0.1f).SetDelay(0.11f);
    }
    /// <summary>
    /// _numPage is an offset from the current page; 0 only redraws. Collection is rebuilt from
    /// PlayerData and Deck on each call, so Deck alone decides the free counts.
    /// </summary>
    public void ChangePage(int _numPage = 0)
    {
        Collection = NewCollection(PlayerDataManager.Instance.PlayerData.Collection);

        foreach (var item in Deck.Cards)
        {
            Collection[item.Key].Count -= item.Value.Count;
            Collection[item.Key].GoldCount -= item.Value.GoldCount;
        }

        // A first clamp based on the distinct-card count; the page is clamped again below against
        // the filtered list.
        if (currentPage > GetCollectionCountDiff() / 9)
        {
            currentPage = GetCollectionCountDiff() / 9;
        }
        // Shows the deck's copy total padded to two digits, out of 20. Validation is enabled only
        // at exactly 20.
        TextDeckCount.text = LocalizationManager.GetTermTranslation("UI_MAIN_MENU/DECK") + " " + GetDeckCount().ToString("00") + "/20";
        ButtonValidate.interactable = (GetDeckCount() == 20);
        listMeme = new List<Data_Meme>();
        // Listing uses the player's owned Count, not Collection, so cards whose copies are all in
        // the deck still appear and are darkened below.
        foreach (var item in PlayerDataManager.Instance.PlayerData.Collection)
        {
            if (!AllCards)
            {
                if (item.Value.Count > 0)
                {
                    listMeme.Add(DataManager.Instance.Memes[item.Key]);
                }
            }
            else
            {
                listMeme.Add(DataManager.Instance.Memes[item.Key]);
            }
        }

        // The dropdown index is cast straight to the enum, so the dropdown entries must follow
        // e_MemeType's order.
        e_MemeType TypeFilter = (e_MemeType)FilterType.currentElementIndex;

        // e_MemeType.NONE means no type filter.
        if (TypeFilter != e_MemeType.NONE)
        {
            listMeme = listMeme.FindAll((item) => item.Type == TypeFilter);
        }

        // Cast the same way; an index matching no case below leaves the list in collection order.
        CardCollectionBehaviour.e_OrderFilter OrderFilter = (CardCollectionBehaviour.e_OrderFilter)OrderType.currentElementIndex;

        switch (OrderFilter)
        {
            case CardCollectionBehaviour.e_OrderFilter.ALPHA_C:
                listMeme = listMeme.OrderBy(item => item.Name).ToList();
                break;
            case CardCollectionBehaviour.e_OrderFilter.ALPHA_D:
                listMeme = listMeme.OrderByDescending(item => item.Name).ToList();
                break;
            case CardCollectionBehaviour.e_OrderFilter.LIFE_C:
                listMeme = listMeme.OrderBy(item => item.HP).ToList();
                break;
            case CardCollectionBehaviour.e_OrderFilter.LIFE_D:
                listMeme = listMeme.OrderByDescending(item => item.HP).ToList();
                break;
            case CardCollectionBehaviour.e_OrderFilter.ATK_C:
                listMeme = listMeme.OrderBy(item => item.ATK).ToList();
                break;
            case CardCollectionBehaviour.e_OrderFilter.ATK_D:
                listMeme = listMeme.OrderByDescending(item => item.ATK).ToList();
                break;
            case CardCollectionBehaviour.e_OrderFilter.RARITY_C:
                listMeme = listMeme.OrderBy(item => item.Rarity).ToList();
                break;
            case CardCollectionBehaviour.e_OrderFilter.RARITY_D:
                listMeme = listMeme.OrderByDescending(item => item.Rarity).ToList();
                break;
            case CardCollectionBehaviour.e_OrderFilter.ID_C:
                listMeme = listMeme.OrderBy(item => item.Id).ToList();
                break;
            case CardCollectionBehaviour.e_OrderFilter.ID_D:
                listMeme = listMeme.OrderByDescending(item => item.Id).ToList();
                break;
        }

        // Returns the old page's dot to half scale before the page moves; the new page's dot is
        // enlarged after the loop.
        GoPoints[currentPage].localScale = Vector3.one / 2;
        // Keeps the page in range before it is shown. The last page index is (count - 1) / 9, so 20
        // listed cards give pages 0 to 2, the last one holding two cards.
        if (currentPage + _numPage <= 0)
        {
            currentPage = 0;
        }
        else if (currentPage + _numPage >= (listMeme.Count - 1) / 9)
        {
            // For an empty list, (0 - 1) / 9 truncates to 0 in C#, so the page stays 0.
            currentPage = (listMeme.Count - 1) / 9;
        }
        else
        {
            currentPage += _numPage;
        }

        // numCard is the list index of the first card on the page. With nine slots, page 3 starts
        // at 9 * 3 = 27.
        int numCard = cardsCollection.Length * currentPage;

        // Prev is enabled on any page after the first.
        ButtonPrev.interactable = (numCard > 0);

        // Next is enabled while cards remain past this page. With 20 cards on page 1, numCard is
        // 9, and 9 + 9 = 18 < 20, so Next is on.
        ButtonNext.interactable = (numCard + cardsCollection.Length < listMeme.Count);

        // One dot per page, the current one at full scale.
        for (int i = 0; i < GoPoints.Length; i++)
        {
            if (i > (listMeme.Count - 1) / 9)
            {
                GoPoints[i].gameObject.SetActive(false);
            }
            else
            {
                GoPoints[i].gameObject.SetActive(true);
            }
        }
        GoPoints[currentPage].localScale = Vector3.one;

        if (listMeme.Count > numCard && numCard >= 0)
        {
            for (int i = 0; i < cardsCollection.Length; i++)
            {
                if (i + numCard < listMeme.Count)
                {
                    cardsCollection[i].gameObject.SetActive(true);
                    // When no free copy is left but the deck holds copies, the card is dark at
                    // full opacity. Otherwise it drops to 0.25 opacity when no free normal copy
                    // remains, such as an unowned card under AllCards.
                    if (Collection[listMeme[i + numCard].Id].Count == 0 && Deck.Cards.ContainsKey(listMeme[i + numCard].Id) && Deck.Cards[listMeme[i + numCard].Id].Count > 0)
                    {
                        cardsCollection[i].IsDark = true;
                        cardsCollection[i].Alpha = 1;
                    }
                    else
                    {
                        cardsCollection[i].IsDark = false;
                        cardsCollection[i].Alpha = (Collection[listMeme[i + numCard].Id].Count < 1) ? 0.25f : 1;
                    }

                    // Card art is refreshed only while the slot is active in the hierarchy, so an
                    // inactive parent leaves it unchanged.
                    if (cardsCollection[i].gameObject.activeInHierarchy)
                    {
                        cardsCollection[i].Refresh(listMeme[i + numCard]);
                    }
                    // A card shows as gold while at least one free gold copy remains.
                    cardsCollection[i].IsPoop = Collection[listMeme[i + numCard].Id].GoldCount >= 1;
                    cardsCollection[i].CardQuantity = Collection[listMeme[i + numCard].Id];

                }
                else
                {
                    cardsCollection[i].gameObject.SetActive(false);
                }

            }
        }
        else if (listMeme.Count == 0)
        {
            for (int i = 0; i < cardsCollection.Length; i++)
            {
                cardsCollection[i].gameObject.SetActive(false);
            }
        }

        // The list now holds one entry per deck copy, sorted by Id so that copies of a card sit
        // next to each other, which the gold loop relies on.
        listMeme.Clear();

        foreach (var kvp in Deck.Cards)
        {
            for (int i = 0; i < kvp.Value.Count; i++)
            {
                listMeme.Add(DataManager.Instance.Memes[kvp.Key]);
            }
        }

        listMeme = listMeme.OrderBy(item => item.Id).ToList();

        // Each strip card takes 160 units of width, so a full 20-card deck is 3200 wide.
        rectGridBot.sizeDelta = new Vector2(listMeme.Count * 160, rectGridBot.sizeDelta.y);

        for (int i = 0; i < cardsDeckBot.Length; i++)
        {
            if (i < listMeme.Count)
            {
                cardsDeckBot[i].gameObject.SetActive(true);
                if (cardsDeckBot[i].gameObject.activeInHierarchy)
                {
                    cardsDeckBot[i].Refresh(listMeme[i]);
                }
            }
            else
            {
                cardsDeckBot[i].gameObject.SetActive(false);
            }
        }

        // Marks gold on the strip. With copies grouped by id, copy n of a card (from 0) is gold
        // while n is below its GoldCount.
        int lastID = -1;
        int copy = 0;
        if (Deck.Cards.Count > 0)
        {
            foreach (var item in cardsDeckBot)
            {
                if (!item.gameObject.activeSelf)
                {
                    // Active strip slots form a prefix, so the first inactive slot ends the strip.
                    break;
                }
                copy = item.Id == lastID ? copy + 1 : 0;
                if (Deck.Cards.ContainsKey(item.Id))
                {
                    if (Deck.Cards[item.Id].GoldCount > copy)
                    {
                        item.IsPoop = true;
                    }
                    else
                    {
                        item.IsPoop = false;
                    }
                }
                else
                {
                    item.IsPoop = false;
                }

                lastID = item.Id;
            }
        }
        // Releases assets that nothing references anymore after each redraw.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Adds one copy only below 20 cards and when a free copy exists. A free gold copy is used
    /// first: with 3 free copies and 1 free gold, the deck gains Count 1 and GoldCount 1.
    /// </summary>
    public void AddCardToDeck(CardUI _card)
    {
        if (Deck.GetCount() < 20 && Collection[_card.Id].Count > 0)
        {
            if (!Deck.Cards.ContainsKey(_card.Id))
            {
                Deck.Cards.Add(_card.Id, new CardQuantity { Count = 1, GoldCount = (Collection[_card.Id].GoldCount <= 0) ? 0 : 1 });
            }
            else
            {
                Deck.Cards[_card.Id].Count++;
                Deck.Cards[_card.Id].GoldCount += (Collection[_card.Id].GoldCount <= 0) ? 0 : 1;
            }
            // ChangePage recomputes Collection from PlayerData and Deck right after, so Deck is
            // what carries the change.
            Collection[_card.Id].Count--;
            Collection[_card.Id].GoldCount -= (Collection[_card.Id].GoldCount <= 0) ? 0 : 1;
        }

        ChangePage();
    }

    /// <summary>
    /// The clicked card's IsPoop decides whether a gold copy is removed. The entry is dropped when
    /// its count reaches 0, so Deck never keeps zero-count cards.
    /// </summary>
    public void RemoveCardFromDeck(CardUI _card)
    {
        if (Deck.Cards.ContainsKey(_card.Id))
        {
            Collection[_card.Id].Count++;
            Collection[_card.Id].GoldCount += ((!_card.IsPoop) ? 0 : 1);
            Deck.Cards[_card.Id].Count--;
            Deck.Cards[_card.Id].GoldCount -= ((!_card.IsPoop) ? 0 : 1);
            if (Deck.Cards[_card.Id].Count == 0)
            {
                Deck.Cards.Remove(_card.Id);
            }
        }
        ChangePage();
    }

    /// <summary>
    /// Sums Count only; gold copies are already counted inside Count, as AddCardToDeck raises Count
    /// for every copy.
    /// </summary>
    private int GetDeckCount()
    {
        int _result = 0;

        foreach (var item in Deck.Cards)
        {
            _result += item.Value.Count;
        }

        return _result;
    }

    /// <summary>
    /// Enabled below 20 cards when the previewed card is not yet in the deck or still has a free
    /// copy.
    /// </summary>
    public void CheckButtonAddToDeck()
    {
        ButtonAddToDeck.interactable = (GetDeckCount() < 20 && (!Deck.Cards.ContainsKey(PreviewCard.Id) || Collection[PreviewCard.Id].Count > 0));
    }

    /// <summary>
    /// "Save" and "Delete" pick those actions and any other string picks Back. Removing the
    /// previous listener first keeps one action per click. Delete binds the parameterless overload,
    /// because UnityAction takes no arguments.
    /// </summary>
    public void AskConfirm(string Func)
    {

        if (oldAction != null)
            ButtonConfirm.onClick.RemoveListener(oldAction);

        switch (Func)
        {
            case "Save":
                oldAction = Save;
                break;
            case "Delete":
                oldAction = Delete;
                break;
            default:
                oldAction = Back;
                break;
        }
        ButtonConfirm.onClick.AddListener(oldAction);
    }

    /// <summary>
    /// Registers an empty deck in the current slot. Slot 0 is renamed "Starter Deck" and any other
    /// slot "---", both in stored data and in the deck sent. Then OnEnable returns to deck 0.
    /// </summary>
    public void Delete()
    {
        if (currentDeckID == -1)
        {
            return;
        }

        Deck = new Deck();

        Debug.Log("Delete Deck");

        if (currentDeckID == 0)
        {
            PlayerDataManager.Instance.PlayerData.Decks[currentDeckID].Name = "Starter Deck";
            Deck.Name = "Starter Deck";
        }
        else
        {
            PlayerDataManager.Instance.PlayerData.Decks[currentDeckID].Name = "---";
            Deck.Name = "---";
        }

        StartCoroutine(PlayerDataManager.Instance.RegisterDeck(Deck, currentDeckID, "UI/LOADING_REGISTERING"));

        OnEnable();
    }

    /// <summary>
    /// Same as the parameterless Delete but for a given slot. Out-of-range values are ignored, and
    /// currentDeckID is neither used nor changed.
    /// </summary>
    public void Delete(int _value)
    {
        if (_value >= PlayerDataManager.Instance.PlayerData.Decks.Count || _value < 0)
        {
            return;
        }

        Deck = new Deck();

        if (_value == 0)
        {
            Deck.Name = "Starter Deck";
            PlayerDataManager.Instance.PlayerData.Decks[_value].Name = "Starter Deck";
        }
        else
        {
            Deck.Name = "---";
            PlayerDataManager.Instance.PlayerData.Decks[_value].Name = "---";
        }

        StartCoroutine(PlayerDataManager.Instance.RegisterDeck(Deck, _value, "UI/LOADING_REGISTERING"));

        OnEnable();
    }

    /// <summary>
    /// Discards unsaved edits by reloading the current deck from PlayerData.
    /// </summary>
    public void Refresh()
    {
        Debug.Log("Refresh Deck");
        ChooseDeck(currentDeckID);
    }

    /// <summary>
    /// Keeps the stored deck's name and avatar while sending the working card list.
    /// </summary>
    public void Save()
    {
        if (currentDeckID == -1)
        {
            return;
        }

        Debug.Log("Save Deck");

        Deck.Name = PlayerDataManager.Instance.PlayerData.Decks[currentDeckID].Name;
        Deck.Avatar = PlayerDataManager.Instance.PlayerData.Decks[currentDeckID].Avatar;

        StartCoroutine(PlayerDataManager.Instance.RegisterDeck(Deck, currentDeckID, "UI/LOADING_REGISTERING"));

        OnEnable();


    }

    /// <summary>
    /// Reloads the current deck, then OnEnable switches the view to deck 0.
    /// </summary>
    public void Back()
    {
        Refresh();
        OnEnable();
    }
}
