/*
 * Builds and runs one player's draw pile for a match. Init spawns the avatar once, guarded by
 * isAvatarChoose, and registers it with RoundManager. It then fills cardLibrary from a fixed
 * tutorial list, from the counts in Deck, or from every meme in DataManager after test filters,
 * and shuffles or samples that into cards. During play, GetCardAt takes from the front of cards
 * and AddCardAtRandomPlace inserts into it; both call DeckViewRefresh so the stacked sprites match
 * the remaining count. ComputeHash folds the current card order into one int.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dto;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerDeckManager : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// Index into RoundManager.Instance.players; 0 picks the unlocked-avatar branch and keeps the
    /// default layer, and any other value gets a fixed or random avatar on the "Background" layer.
    /// </summary>
    public int id;

    public int CurrentDeckID;
    public Transform AvatarPlacement;
    /// <summary>
    /// Set to true by Init, so calling Init again rebuilds the cards but does not spawn a second
    /// avatar.
    /// </summary>
    public bool isAvatarChoose;

    public Dto.Deck Deck;
    private List<Data_Meme> cardLibrary = new List<Data_Meme>();
    /// <summary>
    /// Draw order: index 0 is the next card GetCardAt hands out.
    /// </summary>
    public List<Data_Meme> cards = new List<Data_Meme>();
    public List<SpriteRenderer> cardsSprite = new List<SpriteRenderer>();

    // Le popup du compte de cartes dans le deck.
    public GameObject PopupDeckCout;
    public TextMeshProUGUI TextDeckCout;

    #endregion Properties

    #region Methods

    /// <summary>
    /// Passing a deck replaces Deck with a copy of it; passing null keeps any Deck set earlier, and
    /// if that is also null the pile is built from the whole meme table.
    /// </summary>
    public void Init(Dto.Deck _deck = null)
    {
        if (_deck != null)
        {
            Deck = NewDeck(_deck);
        }

        int nbTestCard = 0;
        cardLibrary.Clear();

        if (!isAvatarChoose)
        {
            GameObject avatar;

            if (Deck != null && Deck.Avatar != 0)
            {
                // ToString("00") zero-pads the avatar number, so avatar 7 loads
                // "Prefab/Avatars/Model-07".
                avatar = Instantiate(Resources.Load<GameObject>("Prefab/Avatars/Model-" + Deck.Avatar.ToString("00")), AvatarPlacement);
            }
            else if (id != 0 && !PlayerDataManager.Instance.IsTutoDone)
            {
                avatar = Instantiate(Resources.Load<GameObject>("Prefab/Avatars/Model-09"), AvatarPlacement);
            }
            else if (id != 0 && PlayerDataManager.Instance.VsAI)
            {
                avatar = Instantiate(Resources.Load<GameObject>("Prefab/Avatars/Model-08"), AvatarPlacement);
            }
            else if (id != 0)
            {
                // The int overload of Random.Range excludes its maximum, so this picks a model
                // from 01 to 10.
                avatar = Instantiate(Resources.Load<GameObject>("Prefab/Avatars/Model-" + UnityEngine.Random.Range(1, 11).ToString("00")), AvatarPlacement);
            }
            else
            {
                // Picks one entry of the unlocked list at random, so the value is an avatar
                // number, not an index.
                int _avatarData = PlayerDataManager.Instance.ListAvatarUnlocked[UnityEngine.Random.Range(0, PlayerDataManager.Instance.ListAvatarUnlocked.Count)];

                Debug.Log(_avatarData + " -------------");

                avatar = Instantiate(Resources.Load<GameObject>("Prefab/Avatars/Model-" + _avatarData.ToString("00")), AvatarPlacement);
            }

            if (id != 0)
            {
                Transform[] ts = avatar.GetComponentsInChildren<Transform>(true);

                foreach (Transform t in ts)
                {
                    t.gameObject.layer = LayerMask.NameToLayer("Background");
                }
            }

            avatar.transform.localPosition = Vector3.zero;
            avatar.transform.localEulerAngles = Vector3.zero;
            avatar.transform.localScale = Vector3.one;

            RoundManager.Instance.players[id].AvatarBehaviour = avatar.GetComponent<AvatarBehaviour>();
        }

        // The tutorial check below returns early, so this flag has to be set before it.
        isAvatarChoose = true;
        if (!PlayerDataManager.Instance.IsTutoDone)
        {
            List<int> tutorialCardIds = new List<int>();

            if (id == 0)
            {
                tutorialCardIds = new List<int>() { 1, 1, 125, 125, 39, 39, 23, 24, 25, 25, 10, 10, 13, 51, 49, 49, 4, 15, 46, 46 };
            }
            else
            {
                tutorialCardIds = new List<int>() { 1, 1, 2, 2, 3, 3, 12, 12, 40, 40, 74, 74, 15, 15, 108, 108, 113, 113, 114, 114 };
            }

            foreach (int item in tutorialCardIds)
            {
                cardLibrary.Add(DataManager.Instance.Memes[item]);
            }

            // Shuffles by giving each card a random sort key; cards that draw the same key keep
            // their list order, because OrderBy is stable.
            cards = cardLibrary.OrderBy(x => RandomProvider.Range(0, 20)).ToList();
            return;
        }

        if (Deck != null)
        {
            // Each key is a meme id, and the card is added Count times, so a Count of 2 gives two
            // copies.
            foreach (KeyValuePair<int, CardQuantity> item in Deck.Cards)
            {
                for (int i = 0; i < item.Value.Count; i++)
                {
                    cardLibrary.Add(DataManager.Instance.Memes[item.Key]);
                }
            }

            cards = cardLibrary.OrderBy(x => RandomProvider.Range(0, 20)).ToList();
        }
        else
        {
            foreach (KeyValuePair<int, Data_Meme> item in DataManager.Instance.Memes)
            {
                if (item.Value.IsInTestDeck)
                {
                    nbTestCard++;
                }

                cardLibrary.Add(item.Value);
            }


            if (PlayerDataManager.Instance.isTesting)
            {
                // The index advances only when a card is kept, because RemoveAt shifts the next
                // card into slot i.
                for (int i = 0; i < cardLibrary.Count;)
                {
                    if (!cardLibrary[i].IsInTestDeck)
                    {
                        cardLibrary.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }

            if (PlayerDataManager.Instance.onlyProblems)
            {
                for (int i = 0; i < cardLibrary.Count;)
                {
                    if (cardLibrary[i].Status != Data_Meme.e_Status.PROBLEM)
                    {
                        cardLibrary.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }

            if (PlayerDataManager.Instance.isInOrder)
            {
                // Assigns the same list object, so cards and cardLibrary share their contents from
                // here on.
                cards = cardLibrary;
            }
            else
            {
                // Samples without replacement: each pass moves one random card to cards. It stops
                // at Player_Deck_NbCardMax or when the library runs out, so a library of 12 with a
                // max of 30 yields 12 cards.
                for (int i = 0; cardLibrary.Count > 0 && i < DataManager.Instance.GlobalDataSets[0].Player_Deck_NbCardMax; ++i)
                {
                    int randomIndex = RandomProvider.Range(0, cardLibrary.Count);
                    cards.Add(cardLibrary[randomIndex]);
                    cardLibrary.RemoveAt(randomIndex);
                }
            }
        }
    }

    public Data_Meme GetCardAt(int _index = 0)
    {
        // Reads and removes the first card; an empty cards list makes the indexer throw.
        Data_Meme _card = cards[0];
        cards.RemoveAt(0);

        DeckViewRefresh();

        return _card;
    }

    public void AddCardAtRandomPlace(int _id)
    {
        // Insert accepts any index from 0 to cards.Count, so the card lands somewhere in the pile
        // without replacing another.
        cards.Insert(RandomProvider.Range(0, cards.Count), DataManager.Instance.Memes[_id]);
        DeckViewRefresh();
    }

    public int ComputeHash()
    {
        int h = 0;
        foreach (Data_Meme card in cards)
        {
            // Order-sensitive fold that wraps on int overflow: ids 3 then 7 give 3, then
            // 3*105071+7 = 315220.
            h = h * 105071 + card.Id;
        }
        return h;
    }

    public void ToggleDeck(Text _textDeckList)
    {
        // Flips the active state of the text's parent panel, then rebuilds the list of card names,
        // one per line.
        _textDeckList.transform.parent.gameObject.SetActive(!_textDeckList.transform.parent.gameObject.activeSelf);

        _textDeckList.text = string.Empty;
        foreach (Data_Meme card in cards)
        {
            _textDeckList.text += card.name + "\n";
        }
    }

    public void DeckViewRefresh()
    {
        // Shows the first cards.Count sprites and hides the rest: with 5 sprites and 3 cards,
        // indices 0–2 are shown and 3–4 hidden.
        for (int i = cardsSprite.Count - 1; i >= 0; --i)
        {
            if (i >= cards.Count)
            {
                cardsSprite[i].gameObject.SetActive(false);
            }
            else
            {
                cardsSprite[i].gameObject.SetActive(true);
            }
        }
    }

    private Deck NewDeck(Deck _source)
    {
        Deck _newDeck = new Deck();

        _newDeck.Avatar = _source.Avatar;
        _newDeck.Name = _source.Name;
        // Copies each CardQuantity, because PlayerHandManager.Draw decrements GoldCount on the
        // player's deck and those changes must not reach _source.
        _newDeck.Cards = _source.Cards.ToDictionary(kvp => kvp.Key, kvp =>
        {
                CardQuantity cq = new CardQuantity();
                cq.Count = kvp.Value.Count;
                cq.GoldCount = kvp.Value.GoldCount;
                return cq;
        });// copie indépendante des compteurs

        return _newDeck;
    }

    public void ShowDeckCount(bool _value)
    {
        PopupDeckCout.SetActive(_value);
        // The text is refreshed even when the popup is being hidden.
        TextDeckCout.text = cards.Count.ToString();
    }

    #endregion Methods
}
