/*
 * Animates the deck menu: opening one deck file out of a stacked set, expanding and collapsing its
 * collection paper, toggling sort papers and setting the craft button. DeckSelection or
 * ShowCollection opens a file and records it in currentFileIndex and currentDeck.
 * ReturnToSelection or QuitCollection plays the same tweens in reverse and sets the index back to
 * -1. A shared canClick flag blocks new transitions, and only the completion of a SwitchMenu
 * fade-in sets it back to true, so each step waits for the previous menu fade. Files that are not
 * open are deactivated after their fade and reactivated on return.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Dto;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class DeckMenuTransitionManager : MonoBehaviour
{
    //The file selected.
    private int currentFileIndex = -1;

    //The deck behind all the files
    [System.Serializable]
    public struct s_PaperBlock
    {
        public CanvasGroup block;
        public Image ExpandTicket;
        public Transform paperFront;
    }

    /// <summary>
    /// Order matters: index i here matches fileBasePosY[i], and the files after the selected index
    /// are the ones that fade out.
    /// </summary>
    public List<DeckFileView> DeckFiles;

    //Current transition speed.
    public float TransitionSpeed = 1f;

    /// <summary>
    /// All of these receive the open deck's little sort sprite whenever a file is opened.
    /// </summary>
    public Image[] ImgsSort;

    /// <summary>
    /// Used by index 0 to 4: 0 while no file is open, 1 with an opened deck, 2 and 3 swapped on
    /// collapse and expand, and 4 for the view opened by ShowCollection.
    /// </summary>
    public List<CanvasGroup> MenuPart;
    /// <summary>
    /// Index 0 is shown while the collection paper is collapsed and index 1 while it is expanded.
    /// </summary>
    public Sprite[] ExpandTicketPossibilities;

    public Image BlackCollectionBG;


    //Current base Pos Y for fils  
    private List<float> fileBasePosY;

    //Current transition status of current file being expanded or retracted.
    private bool isExpanded = false;

    //Current transition that can't be interrupted.
    private bool canClick = true;

    /// <summary>
    /// Set when a file opens, and not cleared on return; the sort methods fall back to DeckFiles[0]
    /// while it is still null.
    /// </summary>
    private DeckFileView currentDeck;

    public GameObject ButtonDelete, ButtonRefresh;

    public Button GoButtonCraft;
    public TextMeshProUGUI TextCraftCost;

    /// <summary>
    /// Records each block's starting local Y in DeckFiles order, before any file has moved, so a
    /// closing file can return to it.
    /// </summary>
    private void Awake()
    {
        fileBasePosY = new List<float>();
        foreach(DeckFileView Deck in DeckFiles)
        {
            fileBasePosY.Add(Deck.block.transform.localPosition.y);
        }
    }

    /// <summary>
    /// Passes the enable on to each DeckFileView in list order.
    /// </summary>
    public void OnEnable()
    {
        foreach (DeckFileView Deck in DeckFiles)
        {
            Deck.OnEnable();
        }
    }
    //function that is components resposible to move all files from the deck.
    public void DeckSelection(int index)
    {
        // Ignored while a transition holds the click lock, while a file is already open, or for
        // index -1.
        if (!canClick || currentFileIndex != -1 || index == -1) return;

        // The opened file's button is disabled so it cannot be chosen again, and its avatar takes
        // raycasts until the file is closed.
        DeckFiles[index].bt.interactable = false;
        DeckFiles[index].ImgPictureAvatar.raycastTarget = true;

        ButtonDelete.transform.DOLocalMoveX(40.19f, TransitionSpeed);
        ButtonRefresh.transform.DOLocalMoveX(123.9f, TransitionSpeed);

        currentFileIndex = index;
       

        currentDeck = DeckFiles[currentFileIndex];
        
        foreach (var img in ImgsSort)
        {
            // FileColor, cast to int, picks this deck's colour from its little sort sprites.
            img.sprite = currentDeck.SpsPaperSortLittle[(int)currentDeck.FileColor];
        }

        // Delayed by one TransitionSpeed so the ticket appears only after the file has moved.
        currentDeck.ExpandTicket.DOFade(1, TransitionSpeed).SetDelay(TransitionSpeed);

        SwitchMenu(MenuPart[0], MenuPart[1]);

        // Files after the selected one fade out, and the selected one moves to a fixed local Y
        // with its name setter enabled. Files before it are left in place and hidden later by
        // ToggleAllFiles.
        for (int i = 0; i < DeckFiles.Count; i++)
        {
            if (i > index)
            {
                DeckFiles[i].block.DOFade(0, TransitionSpeed);
            }
            else if (i == currentFileIndex)
            {
                DeckFiles[i].block.transform.DOLocalMoveY(-5.89f, TransitionSpeed);
                DeckFiles[i].DeckNameSetter.enabled = true;
            }
        }
        // Deferred by TransitionSpeed so the other files are deactivated only after their fade.
        // Invoke finds the method by name, so renaming it means updating this string.
        Invoke("ToggleAllFiles", TransitionSpeed);
        // Expands the collection paper and takes the click lock; the fade-ins of MenuPart[1] and
        // MenuPart[3] release it.
        ToggleShowCollection();
    }

    private void ToggleAllFiles()
    {
        // isAllOn is true only when no file is open. The open file's block is never changed here,
        // so callers must set currentFileIndex first.
        bool isAllOn = currentFileIndex != -1 ? false : true;
        for (int i = 0; i < DeckFiles.Count; i++)
        {
            if (i != currentFileIndex)
                DeckFiles[i].block.gameObject.SetActive(isAllOn);
        }
    }

    public void ReturnToSelection()
    {
        // Needs an open file. Takes the click lock, which is released when MenuPart[0] or
        // MenuPart[2] finishes fading in.
        if (!canClick || currentFileIndex == -1) return;
        canClick = false;

        ButtonDelete.transform.DOLocalMoveX(208.56f, TransitionSpeed);
        ButtonRefresh.transform.DOLocalMoveX(208.56f, TransitionSpeed);

        currentDeck.ExpandTicket.DOFade(0, TransitionSpeed);

        SwitchMenu(MenuPart[1], MenuPart[0]);

        for (int i = 0; i < DeckFiles.Count; i++)
        {
            // bt and DeckNameSetter are tested with Unity's object check, so files without them
            // are skipped.
            if (DeckFiles[i].bt)
                DeckFiles[i].bt.interactable = true;
            if (DeckFiles[i].DeckNameSetter)
                DeckFiles[i].DeckNameSetter.enabled = false;
            // Mirrors DeckSelection: later files fade back in, and the open file returns to the Y
            // recorded in Awake.
            if (i > currentFileIndex)
            {
                DeckFiles[i].block.DOFade(1, TransitionSpeed);

            }
            else if (i == currentFileIndex)
            {
                DeckFiles[i].block.transform.DOLocalMoveY(fileBasePosY[i], TransitionSpeed);

            }
        }
        // The collection paper is collapsed directly here and isExpanded is cleared, so the next
        // opening expands it again.
        isExpanded = false;

        currentDeck.ImgPaperFront.DOLocalMoveY(-46.5f, TransitionSpeed);
        currentDeck.ExpandTicket.sprite = ExpandTicketPossibilities[0];

        SwitchMenu(MenuPart[3], MenuPart[2]);

        // ResetSort acts on currentDeck, which at this point is still the file being closed.
        ResetSort();

        ToggleShowCollection();

        // currentFileIndex is reset only after its last use and before ToggleAllFiles, which reads
        // it to reactivate every other file.
        DeckFiles[currentFileIndex].ImgPictureAvatar.raycastTarget = false;
        currentFileIndex = -1;
        ToggleAllFiles();
    }

    public void CheckCraftAfter(CardUI _card)
    {
        // The flag is cleared before the coroutine starts, so the routine waits for other code to
        // set canCraft again and only then refreshes the cost; until then it polls every frame.
        PlayerDataManager.Instance.canCraft = false;
        StartCoroutine(CheckCraftAfterRoutine(_card));
    }

    IEnumerator CheckCraftAfterRoutine(CardUI _card)
    {
        while (!PlayerDataManager.Instance.canCraft) yield return null;
        SetCraftCost(_card);
    }

    public void SetCraftCost(CardUI _card)
    {
        // Rarity counts from 1, so a card of Rarity 1 reads Meme_Rarities[0].
        int CraftPrice = DataManager.Instance.Meme_Rarities[(int)_card.Meme.Rarity - 1].CraftCost;

        // Crafting is blocked for promo cards, when the price exceeds the player's Spam, or when
        // the collection already holds two or more regular copies. For example, a price of 100
        // with 40 Spam disables the button. The price text is set either way.
        if (_card.Meme.isPromoCard || CraftPrice > PlayerDataManager.Instance.PlayerData.Spam || (PlayerDataManager.Instance.PlayerData.Collection.ContainsKey(_card.Id) && PlayerDataManager.Instance.PlayerData.Collection[_card.Id].Count >= 2))
        {
            GoButtonCraft.interactable = false;
        }
        else
        {
            GoButtonCraft.interactable = true;
        }
        TextCraftCost.text = CraftPrice.ToString();
    }

    //Toggle Expand and Retract the collection.
    public void ToggleShowCollection()
    {
        // Takes the click lock; the fade-in started by SwitchMenu below releases it.
        if (!canClick) return;

        canClick = false;
        if (!isExpanded)
        {
            // Expanding slides the paper front down to -604 and swaps the ticket to its expanded
            // sprite.
            currentDeck.ImgPaperFront.DOLocalMoveY(-604, TransitionSpeed);
            currentDeck.ExpandTicket.sprite = ExpandTicketPossibilities[1];
            
            SwitchMenu(MenuPart[2], MenuPart[3]);

        }
        else
        {
            currentDeck.ImgPaperFront.DOLocalMoveY(-46.5f, TransitionSpeed);
            currentDeck.ExpandTicket.sprite = ExpandTicketPossibilities[0];

            // On collapse, the fade-in of MenuPart[2] is delayed by one TransitionSpeed, so it
            // starts after MenuPart[3] has faded out.
            SwitchMenu(MenuPart[3], MenuPart[2], true);
            
        }
        isExpanded = !isExpanded;
    }

    /// <summary>
    /// Flips the given image between the little and long sort sprite for the current deck's colour
    /// and resizes it to that sprite. It also keeps longSortCount in step with the flip.
    /// </summary>
    public void ExpandSort(Image _img)
    {
        if (!currentDeck)
        {
            currentDeck = DeckFiles[0];
        }
        _img.sprite = _img.sprite == currentDeck.SpsPaperSortLittle[(int)currentDeck.FileColor] ? currentDeck.SpsPaperSortLong[(int)currentDeck.FileColor] : currentDeck.SpsPaperSortLittle[(int)currentDeck.FileColor];
        _img.SetNativeSize();
        if (_img.sprite == currentDeck.SpsPaperSortLittle[(int)currentDeck.FileColor])
            longSortCount--;
        else
            longSortCount++;

        // longSortCount counts the sort papers that are currently long; the dark background stays up
        // while at least one is long.
        if (longSortCount > 0)
        {
            BlackCollectionBG.gameObject.SetActive(true);
        }
        else
        {
            BlackCollectionBG.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns both of currentDeck's sort images to the little sprite, sets the long count to zero
    /// and hides the dark background. ImgsExpandSort needs at least two entries.
    /// </summary>
    public void ResetSort()
    {
        if (!currentDeck)
        {
            currentDeck = DeckFiles[0];
        }
        longSortCount = 0;
        currentDeck.ImgsExpandSort[0].sprite = currentDeck.SpsPaperSortLittle[(int)currentDeck.FileColor];
        currentDeck.ImgsExpandSort[0].SetNativeSize();
        currentDeck.ImgsExpandSort[1].sprite = currentDeck.SpsPaperSortLittle[(int)currentDeck.FileColor];
        currentDeck.ImgsExpandSort[1].SetNativeSize();
        BlackCollectionBG.gameObject.SetActive(false);
    }

    public void SelectSort(int _choice)
    {
        
    }
    
    /// <summary>
    /// Only ExpandSort and ResetSort change this count.
    /// </summary>
    int longSortCount = 0;

    //Reset the canClick variable.
    private void ResetInteraction() { canClick = true; }

    /// <summary>
    /// Fades _menuFrom out and deactivates it when done, and activates _menuTo before its fade so
    /// it is visible during the fade. Either one may be null. The fade-in's completion is the only
    /// place canClick becomes true again, so a call without _menuTo does not release the lock.
    /// </summary>
    private void SwitchMenu(CanvasGroup _menuFrom, CanvasGroup _menuTo, bool _delay = false)
    {
        if (_menuFrom)
            _menuFrom.DOFade(0, TransitionSpeed).OnComplete(() => ActivateObjects(_menuFrom.gameObject, false));
        if (_menuTo)
        {
            _menuTo.gameObject.SetActive(true);
            Tween _tween = _menuTo.DOFade(1, TransitionSpeed).OnComplete(ResetInteraction);
            if (_delay)
                _tween.SetDelay(TransitionSpeed);
        }
    }

    /// <summary>
    /// The lambda in SwitchMenu discards the return value; only the SetActive call has an effect.
    /// </summary>
    private TweenCallback ActivateObjects(GameObject _go, bool _value)
    {
        _go.SetActive(_value);
        return null;
    }

    /// <summary>
    /// Opens the view through the file at fixed index 4 and MenuPart[4], so DeckFiles needs at
    /// least five entries. Unlike DeckSelection, it does not move the buttons or expand the
    /// collection paper.
    /// </summary>
    public void ShowCollection()
    {
        if (!canClick || currentFileIndex != -1) return;


        canClick = false;

        currentFileIndex = 4;


        currentDeck = DeckFiles[currentFileIndex];

        foreach (var img in ImgsSort)
        {
            img.sprite = currentDeck.SpsPaperSortLittle[(int)currentDeck.FileColor];
        }

        currentDeck.ExpandTicket.DOFade(1, TransitionSpeed).SetDelay(TransitionSpeed);

        SwitchMenu(MenuPart[0], MenuPart[4]);

        // Files after index 4 fade out and file 4 moves to the fixed Y; ToggleAllFiles later hides
        // the earlier files.
        for (int i = 0; i < DeckFiles.Count; i++)
        {
            if (i > 4)
            {
                DeckFiles[i].block.DOFade(0, TransitionSpeed);
            }
            else if (i == currentFileIndex)
            {
                DeckFiles[i].block.transform.DOLocalMoveY(-5.89f, TransitionSpeed);
            }
        }
        Invoke("ToggleAllFiles", TransitionSpeed);
    }
    /// <summary>
    /// Undoes ShowCollection with the same tweens as ReturnToSelection; the lock is released when
    /// MenuPart[0] finishes fading in.
    /// </summary>
    public void QuitCollection()
    {
        if (!canClick || currentFileIndex == -1) return;
        canClick = false;

        ButtonDelete.transform.DOLocalMoveX(208.56f, TransitionSpeed);
        ButtonRefresh.transform.DOLocalMoveX(208.56f, TransitionSpeed);

        currentDeck.ExpandTicket.DOFade(0, TransitionSpeed);

        SwitchMenu(MenuPart[4], MenuPart[0]);

        for (int i = 0; i < DeckFiles.Count; i++)
        {
            if (DeckFiles[i].DeckNameSetter)
                DeckFiles[i].DeckNameSetter.enabled = false;
            if (i > currentFileIndex)
            {
                DeckFiles[i].block.DOFade(1, TransitionSpeed);

            }
            else if (i == currentFileIndex)
            {

                DeckFiles[i].block.transform.DOLocalMoveY(fileBasePosY[i], TransitionSpeed);

            }
        }
        isExpanded = false;

        currentDeck.ImgPaperFront.DOLocalMoveY(-46.5f, TransitionSpeed);

        ResetSort();

        // Cleared before ToggleAllFiles so that every other file is reactivated.
        currentFileIndex = -1;
        ToggleAllFiles();
    }
}
