/*
 * Lets the player step through their decks, showing each deck's avatar, name, title back and halo,
 * and stores the chosen index in PlayerDataManager. Only decks holding at least one card are
 * counted, and the count is redone on each enable. Every index change goes through the
 * CurrentIdDeck setter, which wraps the index and redraws the display.
 */
using Dto;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class DeckSelectorBehaviour : MonoBehaviour
{
    public Button[] Buttons;

    public Image ImgAvatar, ImgDeckTitleBack, ImgDeckHalo;
    public TextMeshProUGUI TextDeckName;

    public Sprite[] SpsAvatars, SpsDeckTitleBacks, SpsHalos;

    int decksAvailable;


    int currentIdDeck;

    private int CurrentIdDeck
    {
        get { return currentIdDeck; }
        set
        {
            // Wraps the index into 0..decksAvailable-1; with no deck available the first deck is
            // shown, as Mathf.Repeat has no length to wrap in.
            currentIdDeck = decksAvailable > 0 ? (int)Mathf.Repeat(value, decksAvailable) : 0;
            ImgAvatar.sprite = SpsAvatars[PlayerDataManager.Instance.PlayerData.Decks[currentIdDeck].Avatar];
            ImgAvatar.SetNativeSize();
            TextDeckName.text = PlayerDataManager.Instance.PlayerData.Decks[currentIdDeck].Name;
            ImgDeckTitleBack.sprite = SpsDeckTitleBacks[currentIdDeck];
            ImgDeckHalo.sprite = SpsHalos[currentIdDeck];
            // Buttons[0] is disabled on the first deck and Buttons[1] on the last; with three
            // decks, index 2 turns Buttons[1] off.
            Buttons[0].interactable = currentIdDeck == 0 ? false : true;
            Buttons[1].interactable = currentIdDeck == decksAvailable - 1 ? false : true;

        }
    }

    private void OnEnable()
    {
        decksAvailable = 0;

        foreach (Deck Dck in PlayerDataManager.Instance.PlayerData.Decks)
        {
            if (Dck.Cards.Count > 0) decksAvailable++;
        }
        // Reassigning the stored index wraps it against the fresh count and redraws.
        CurrentIdDeck = currentIdDeck;
    }

    public void ChangeDeck(int _value)
    {
        // Wraps past either end: with three decks, -1 from index 0 gives 2, and +1 from index 2
        // gives 0.
        if (_value + CurrentIdDeck < 0)
        {
            CurrentIdDeck = (decksAvailable - 1);
        }
        else if (_value + CurrentIdDeck >= decksAvailable)
        {
            CurrentIdDeck = 0;
        }
        else
        {
            CurrentIdDeck += _value;
        }
        PlayerDataManager.Instance.CurrentIdDeck = CurrentIdDeck;
    }


}
