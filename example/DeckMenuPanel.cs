// Part of the "MainMenu" scene: the objects and serialized fields it holds, with its buttons wired.
// The home deck picker (with the chosen deck's cards) shown once the player is logged in, the button
// that opens the deck menu, and the deck menu: the deck files, the deck builder (collection grid, deck
// strip, drop-downs, page dots), the collection browser (with the second-copy grid), the card preview
// with its add and craft buttons, and the confirm pop-up.
using System;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class DeckMenuPanel
{
    /// <summary>
    /// Number of player decks. The deck files, their name labels, the title backs and the halos are
    /// all sized from it. Index Decks (4) is the collection file, so loops over files run while i
    /// &lt;= Decks.
    /// </summary>
    public const int Decks = 4;
    /// <summary>
    /// Filter choices for CustomDropDown. Each name is also the name of its blank sprite, and its
    /// position in the array is the index passed to SelectElement.
    /// </summary>
    static readonly string[] Types = { "AllTypes", "Normal", "Whoop", "Pinata", "Trigger" };
    /// <summary>
    /// Ten sort choices, each order in up and down form. They are used like Types: the name picks
    /// the sprite and the position is the selected index.
    /// </summary>
    static readonly string[] Orders = { "NameUp", "NameDown", "LifeUp", "LifeDown", "AtkUp", "AtkDown", "RarityUp", "RarityDown", "IdUp", "IdDown" };

    /// <summary>
    /// Builds the home and the deck menu under the canvas. Most wiring is done through click
    /// lambdas, so a field such as data.ButtonConfirm can be assigned after the lambda that reads
    /// it, as long as it is set before any click.
    /// </summary>
    public static void Build(Transform canvas)
    {
        // The home is created inactive. The ShowAfterLogin on the canvas turns it on once
        // PlayerDataManager reports isInit.
        var home = Ui.Go("Home", canvas, false);
        canvas.gameObject.AddComponent<ShowAfterLogin>().Target = home;
        BuildPicker(home.transform);

        // The menu starts inactive; the home's ButtonDecks turns it on, and its ButtonClose turns
        // it off again.
        var menu = Ui.Go("DeckMenu", canvas, false);
        menu.AddComponent<RectTransform>();
        // This Canvas is handed to each builder grid card as MyCanvas.
        var myCanvas = menu.AddComponent<Canvas>();
        var transition = menu.AddComponent<DeckMenuTransitionManager>();
        var data = menu.AddComponent<DeckMenuDataManager>();
        transition.TransitionSpeed = 0.5f;
        transition.ExpandTicketPossibilities = Ui.Blanks("ExpandTicket", 2);

        // The deck files: four decks and the collection file (index 4), stacked.
        var files = Ui.Go("Files", menu.transform);
        // One pair of five-sprite arrays, each shared by all five files.
        var little = Ui.Blanks("PaperSortLittle", 5);
        var longer = Ui.Blanks("PaperSortLong", 5);
        var names = new TextMeshProUGUI[Decks];
        transition.DeckFiles = new List<DeckFileView>();
        // Runs five times, for i = 0 to 4. The last pass, i == Decks, builds the collection file
        // instead of a deck file.
        for (int i = 0; i <= Decks; i++)
        {
            // A per-pass copy for the click lambdas. They would otherwise capture the shared loop
            // variable and all see 5.
            int index = i;
            var bt = Ui.Button(i < Decks ? "Deck" + i : "Collection", files.transform);
            // Files are stacked 100 units apart: deck 0 at y = 200, down to the collection file at
            // y = -200.
            bt.transform.localPosition = new Vector3(0, 200 - 100 * i, 0);
            var file = bt.gameObject.AddComponent<DeckFileView>();
            // The loop index is cast straight to e_FileColor, so each file gets the enum member
            // whose value equals its index.
            file.FileColor = (DeckFileView.e_FileColor)i;
            file.block = bt.gameObject.AddComponent<CanvasGroup>();
            file.bt = bt;
            file.ImgPictureAvatar = Ui.Image("Avatar", bt.transform, "FileAvatar");
            file.ImgPictureAvatar.raycastTarget = false;
            file.ExpandTicket = Ui.Image("Ticket", bt.transform, "Ticket");
            // The ticket starts fully transparent.
            file.ExpandTicket.color = new Color(1, 1, 1, 0);
            file.ImgPaperFront = Ui.Image("PaperFront", bt.transform, "PaperFront").transform;
            file.ImgPaperFront.localPosition = new Vector3(0, -46.5f, 0);
            file.SpsPaperSortLittle = little;
            file.SpsPaperSortLong = longer;
            if (i < Decks)
            {
                names[i] = Ui.Text("Name", bt.transform);
                file.DeckNameSetter = names[i];
                // Listeners run in the order they are added: the transition's DeckSelection runs
                // first, then the data manager chooses the same deck.
                bt.onClick.AddListener(() => transition.DeckSelection(index));
                bt.onClick.AddListener(() => data.ChooseDeck(index));
            }
            else
            {
                Ui.Text("Name", bt.transform, "Collection");
                bt.onClick.AddListener(transition.ShowCollection);
            }
            transition.DeckFiles.Add(file);
        }
        // Copies the four deck names from PlayerData into the file labels. It runs after an erase,
        // after a confirm and when the menu opens, so the labels follow deletions and saves.
        void ShowNames()
        {
            for (int i = 0; i < Decks; i++) names[i].text = PlayerDataManager.Instance.PlayerData.Decks[i].Name;
        }
        for (int i = 0; i < Decks; i++)
        {
            int index = i;
            // An erase button for each deck file, at x = 150 inside it. ShowNames is added after
            // data.Delete, so it reads the names once the deletion has run.
            Ui.Button("ButtonErase", transition.DeckFiles[i].transform, () => data.Delete(index), ShowNames).transform.localPosition = new Vector3(150, 0, 0);
        }

        // The menu parts: 0 selection, 1 an open deck, 2 its collection retracted, 3 expanded, 4 the collection browser.
        var parts = new CanvasGroup[5];
        // The position of each name is the part index used in the comments below; MenuPart
        // receives the parts in this order.
        string[] partNames = { "MenuSelection", "MenuDeck", "MenuCollapsed", "MenuBuilder", "MenuCollection" };
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = Ui.Add<CanvasGroup>(partNames[i], menu.transform);
            // Only part 0 (selection) and part 2 (collapsed) start shown and active. Every other
            // part starts at alpha 0 and inactive.
            parts[i].alpha = i == 0 || i == 2 ? 1 : 0;
            parts[i].gameObject.SetActive(i == 0 || i == 2);
        }
        transition.MenuPart = new List<CanvasGroup>(parts);
        transition.BlackCollectionBG = Ui.Image("BlackBackground", menu.transform);
        transition.BlackCollectionBG.gameObject.SetActive(false);

        // The drag model, the preview and the confirm pop-up.
        var model = Card("Model", menu.transform, true, true);
        model.gameObject.SetActive(false);
        var preview = Ui.Go("Preview", menu.transform, false);
        var previewCard = Card("Card", preview.transform, true, true);
        previewCard.isCraftCard = true;
        previewCard.gameObject.AddComponent<AudioSource>();
        previewCard.TextDescribe = Ui.Text("Describe", previewCard.transform);
        previewCard.LocDescribe = previewCard.TextDescribe.gameObject.AddComponent<Localize>();
        // The same preview card that ShowPreview refreshes and that the add and craft buttons act
        // on.
        data.PreviewCard = previewCard;
        var confirm = Ui.Go("Confirm", menu.transform, false);

        // 0: selection.
        Ui.Button("ButtonCollection", parts[0].transform, transition.ShowCollection);
        // Close hides the menu, then shows the home.
        Ui.Button("ButtonClose", parts[0].transform, () => menu.SetActive(false), () => home.SetActive(true));

        // 1: an open deck: count, validate, back, delete, refresh, expand, the deck strip.
        var ask = new Action<string>(func =>
        {
            data.AskConfirm(func);
            // Removing before adding keeps exactly one ShowNames listener, however often ask runs.
            // The re-add also places it after the listeners added before it, including
            // AskConfirm's, so the names are redrawn last.
            data.ButtonConfirm.onClick.RemoveListener(ShowNames);
            data.ButtonConfirm.onClick.AddListener(ShowNames);
            confirm.SetActive(true);
        });
        data.TextDeckCount = Ui.Text("TextDeckCount", parts[1].transform);
        data.ButtonValidate = Ui.Button("ButtonValidate", parts[1].transform, () => ask("Save"));
        Ui.Button("ButtonBack", parts[1].transform, () => ask("Back"));
        Ui.Button("ButtonExpand", parts[1].transform, transition.ToggleShowCollection);
        transition.ButtonDelete = Ui.Button("ButtonDelete", parts[1].transform, () => ask("Delete")).gameObject;
        transition.ButtonRefresh = Ui.Button("ButtonRefresh", parts[1].transform, data.Refresh).gameObject;
        // The chained assignment gives Delete and Refresh the same position, (208.56, 0, 0).
        transition.ButtonDelete.transform.localPosition = transition.ButtonRefresh.transform.localPosition = new Vector3(208.56f, 0, 0);
        data.rectGridBot = Ui.Go("DeckStrip", parts[1].transform).AddComponent<RectTransform>();
        data.rectGridBot.localPosition = new Vector3(0, -450, 0);
        // Twenty deck-strip slots in one row: x runs from -1520 for slot 0 to 1520 for slot 19, in
        // steps of 160.
        data.cardsDeckBot = new CardUI[20];
        for (int i = 0; i < data.cardsDeckBot.Length; i++)
        {
            var card = data.cardsDeckBot[i] = Card("Card" + i, data.rectGridBot, false, false);
            card.transform.localPosition = new Vector3(-1520 + 160 * i, 0, 0);
            // card is declared inside the loop body, so each lambda removes its own slot.
            card.Button.onClick.AddListener(() => data.RemoveCardFromDeck(card));
            card.gameObject.SetActive(false);
        }

        // 3: the deck builder's collection grid.
        var grid = Ui.Add<CanvasGroup>("Grid", parts[3].transform);
        data.GoCollection = grid;
        // Starting a drag anywhere on the grid calls DragCollection.
        Ui.On(grid.gameObject, EventTriggerType.BeginDrag, data.DragCollection);
        data.cardsCollection = new CardUI[9];
        for (int i = 0; i < data.cardsCollection.Length; i++)
        {
            var card = data.cardsCollection[i] = Card("Card" + i, grid.transform, true, true);
            // A 3×3 layout: column i % 3 and row i / 3. For example, slot 4 sits at (0, 50) and
            // slot 8 at (300, -200).
            card.transform.localPosition = new Vector3(-300 + 300 * (i % 3), 300 - 250 * (i / 3), 0);
            card.IsForDeck = true;
            card.DeckMenuDataManager = data;
            card.model = model;
            card.MyCanvas = myCanvas;
            card.gameObject.AddComponent<CardDragCollectionDeckView>();
            // forDeck is true here, so the preview from the builder shows the add-to-deck button.
            card.Button.onClick.AddListener(() => ShowPreview(card, true));
        }
        data.ButtonPrev = Ui.Button("ButtonPrev", parts[3].transform, () => data.ChangePageGraphic(-1));
        data.ButtonNext = Ui.Button("ButtonNext", parts[3].transform, () => data.ChangePageGraphic(1));
        data.GoPoints = Points(parts[3].transform);
        var toggleButton = Ui.Button("ToggleAllCards", parts[3].transform);
        // The Toggle sits on the button's own object. The button's click flips it by hand,
        // rewrites the label and copies the state into data.AllCards.
        data.toggle = toggleButton.gameObject.AddComponent<Toggle>();
        var toggleLabel = Ui.Text("Label", data.toggle.transform, "All cards: off");
        toggleButton.onClick.AddListener(() =>
        {
            data.toggle.isOn = !data.toggle.isOn;
            toggleLabel.text = "All cards: " + (data.toggle.isOn ? "on" : "off");
            data.AllCards = data.toggle.isOn;
        });
        // The builder's drop-downs are written into data's fields through out. Each choice redraws
        // with data.ChangePage().
        var builderFilter = Paper("PaperFilter", parts[3].transform, Types, transition, out data.FilterType, () => data.ChangePage());
        var builderOrder = Paper("PaperOrder", parts[3].transform, Orders, transition, out data.OrderType, () => data.ChangePage());

        // 4: the collection browser: every card (missing ones dimmed) and, behind it, the second copies.
        var browserGrid = Ui.Add<CanvasGroup>("Grid", parts[4].transform);
        var secondGrid = Ui.Add<CanvasGroup>("SecondGrid", parts[4].transform);
        var browser = Browser(browserGrid, false);
        // The second-copies browser uses the same layout, shifted 20 units to the right (see
        // Browser).
        var second = Browser(secondGrid, true);
        // One button pages both browsers, first the main grid and then the second copies, so they
        // stay on matching pages.
        var browserPrev = Ui.Button("ButtonPrev", parts[4].transform, () => browser.ChangePageGraphic(-1), () => second.ChangePageGraphic(-1));
        var browserNext = Ui.Button("ButtonNext", parts[4].transform, () => browser.ChangePageGraphic(1), () => second.ChangePageGraphic(1));
        var browserPoints = Points(parts[4].transform);
        // A filter or order choice in the browser redraws both grids.
        void Refresh() { browser.RefreshPage(); second.RefreshPage(); }
        // filter and order are created once here and given to both browsers below, so one
        // drop-down drives both.
        var browserFilter = Paper("PaperFilter", parts[4].transform, Types, transition, out var filter, Refresh);
        var browserOrder = Paper("PaperOrder", parts[4].transform, Orders, transition, out var order, Refresh);
        foreach (var b in new[] { browser, second })
        {
            b.ButtonPrev = browserPrev;
            b.ButtonNext = browserNext;
            b.GoPoints = browserPoints;
            // The Points object itself, which is the parent of every dot Points creates.
            b.TrGridPoint = browserPoints[0].parent;
            b.FilterType = filter;
            b.OrderType = order;
        }
        Ui.Button("ButtonQuit", parts[4].transform, transition.QuitCollection);

        // The four sort papers, in this order: builder filter, builder order, browser filter,
        // browser order.
        transition.ImgsSort = new[] { builderFilter, builderOrder, browserFilter, browserOrder };
        // The deck files get the builder's papers; the collection file (index Decks) gets the
        // browser's papers.
        for (int i = 0; i < Decks; i++) transition.DeckFiles[i].ImgsExpandSort = new[] { builderFilter, builderOrder };
        transition.DeckFiles[Decks].ImgsExpandSort = new[] { browserFilter, browserOrder };

        // The preview: add to the deck, craft (cost and state from SetCraftCost), close.
        data.ButtonAddToDeck = Ui.Button("ButtonAddToDeck", preview.transform, () => data.AddCardToDeck(previewCard), data.CheckButtonAddToDeck);
        // Craft runs CheckCraftAfter first, then starts the craft coroutine on PlayerDataManager.
        // When it calls back, both browsers and the builder are repaged, the preview is redrawn
        // from itself and SpamManager is re-initialised. Starting the coroutine on the manager
        // rather than on a preview object keeps it running if the preview is closed meanwhile.
        transition.GoButtonCraft = Ui.Button("ButtonCraft", preview.transform, () =>
        {
            transition.CheckCraftAfter(previewCard);
            var player = PlayerDataManager.Instance;
            player.StartCoroutine(player.CraftCard(previewCard.Id, () =>
            {
                browser.ChangePage(0);
                second.ChangePage(0);
                data.ChangePage();
                previewCard.Refresh(previewCard);
                SpamManager.Instance.Init();
            }));
        });
        // The cost text is a child of the craft button and is filled by SetCraftCost.
        transition.TextCraftCost = Ui.Text("TextCraftCost", transition.GoButtonCraft.transform);
        Ui.Button("ButtonClose", preview.transform, () => preview.SetActive(false));
        // Shows the preview for a clicked card; the add button appears only when forDeck is true.
        // previewCard is refreshed before SetCraftCost so the cost is computed for the newly shown
        // card.
        void ShowPreview(CardUI card, bool forDeck)
        {
            preview.SetActive(true);
            previewCard.Refresh(card);
            data.ButtonAddToDeck.gameObject.SetActive(forDeck);
            data.CheckButtonAddToDeck();
            transition.SetCraftCost(previewCard);
        }
        // Browser cards open the preview without the add button. Each foreach pass gets its own
        // card variable, so each lambda keeps its own slot.
        foreach (var b in new[] { browser, second })
            foreach (var card in b.cards)
                card.Button.onClick.AddListener(() => ShowPreview(card, false));

        // The confirm pop-up: AskConfirm binds Save, Delete or Back after these.
        data.ButtonConfirm = Ui.Button("ButtonConfirm", confirm.transform, () => confirm.SetActive(false), transition.ReturnToSelection);
        Ui.Button("ButtonCancel", confirm.transform, () => confirm.SetActive(false));

        // The home's button to the deck menu.
        Ui.Button("ButtonDecks", home.transform, () => home.SetActive(false), () => menu.SetActive(true), ShowNames);
    }

    /// <summary>The home deck picker and, below it, the chosen deck's cards (three at a time).</summary>
    static void BuildPicker(Transform home)
    {
        // The deck selector on the home, with its avatar, title back, halo and deck-name parts.
        var picker = Ui.Add<DeckSelectorBehaviour>("DeckSelector", home);
        picker.ImgAvatar = Ui.Image("Avatar", picker.transform);
        picker.ImgDeckTitleBack = Ui.Image("TitleBack", picker.transform);
        picker.ImgDeckHalo = Ui.Image("Halo", picker.transform);
        picker.TextDeckName = Ui.Text("TextDeckName", picker.transform);
        // Eleven avatar sprites; title backs and halos get one sprite per deck.
        picker.SpsAvatars = Ui.Blanks("Avatar", 11);
        picker.SpsDeckTitleBacks = Ui.Blanks("DeckTitleBack", Decks);
        picker.SpsHalos = Ui.Blanks("Halo", Decks);

        var grid = Ui.Add<CanvasGroup>("DeckCards", picker.transform);
        var view = Ui.Add<CardCollectionBehaviour>("Cards", grid.transform);
        view.isDeck = true;
        // The card view starts on deck 0 until Change points it elsewhere.
        view.DeckID = 0;
        view.GoCollection = grid;
        // An empty dot array, so this view has no page dots.
        view.GoPoints = new Transform[0];
        // Three slots at x = -200, 0 and 200, all at y = -200.
        view.cards = new CardUI[3];
        for (int i = 0; i < view.cards.Length; i++)
        {
            view.cards[i] = Card("Card" + i, view.transform, true, false);
            view.cards[i].transform.localPosition = new Vector3(-200 + 200 * i, -200, 0);
        }
        view.ButtonPrev = Ui.Button("ButtonPrev", grid.transform, () => view.ChangePageDeck(-1));
        view.ButtonNext = Ui.Button("ButtonNext", grid.transform, () => view.ChangePageDeck(1));

        // Moves the picker by step and points the view at PlayerDataManager.CurrentIdDeck once the
        // picker has moved. The view is then redrawn.
        void Change(int step)
        {
            picker.ChangeDeck(step);
            view.ChangeDeck(PlayerDataManager.Instance.CurrentIdDeck);
            view.RefreshPage();
        }
        // The previous and next deck buttons, in that order.
        picker.Buttons = new[] { Ui.Button("ButtonPrevDeck", picker.transform, () => Change(-1)), Ui.Button("ButtonNextDeck", picker.transform, () => Change(1)) };
    }

    /// <summary>A grid of nine CardUI slots driven by a CardCollectionBehaviour listing every card.</summary>
    static CardCollectionBehaviour Browser(CanvasGroup grid, bool secondCopies)
    {
        // Each browser is a CardCollectionBehaviour on its own child of the grid it pages.
        var b = Ui.Add<CardCollectionBehaviour>("Cards", grid.transform);
        b.GoCollection = grid;
        b.areLockVisible = true;
        b.isSecondCards = secondCopies;
        b.cards = new CardUI[9];
        for (int i = 0; i < b.cards.Length; i++)
        {
            b.cards[i] = Card("Card" + i, b.transform, true, true);
            b.cards[i].isSecondCard = secondCopies;
            // The same 3×3 layout as the builder grid. Second copies are shifted 20 units right,
            // so slot 0 sits at (-280, 300) instead of (-300, 300).
            b.cards[i].transform.localPosition = new Vector3(-300 + 300 * (i % 3) + (secondCopies ? 20 : 0), 300 - 250 * (i / 3), 0);
        }
        // Dragging the grid calls this browser's DragCollection.
        Ui.On(grid.gameObject, EventTriggerType.BeginDrag, b.DragCollection);
        return b;
    }

    /// <summary>
    /// A sort paper (tapped: ExpandSort) holding a drop-down whose choices select an element, redraw
    /// and put the papers back (ResetSort).
    /// </summary>
    static Image Paper(string name, Transform parent, string[] choices, DeckMenuTransitionManager transition, out CustomDropDown dropDown, Action redraw)
    {
        // The paper's own Image, added by Ui.Button, is what the paper returns and what ExpandSort
        // receives.
        var paper = Ui.Button(name, parent);
        var img = paper.GetComponent<Image>();
        paper.onClick.AddListener(() => transition.ExpandSort(img));
        // dd and the out parameter refer to the same new drop-down.
        var dd = dropDown = paper.gameObject.AddComponent<CustomDropDown>();
        dd.ImgDropDown = img;
        dd.ImgSelected = Ui.Image("Selected", paper.transform);
        dd.ImgChoices = new Image[choices.Length];
        for (int i = 0; i < choices.Length; i++)
        {
            int index = i;
            // A choice selects its index, then redraws, then ResetSort puts the papers back.
            // redraw is wrapped in a lambda because Ui.Button takes UnityAction, not Action.
            var choice = Ui.Button(choices[i], paper.transform, () => dd.SelectElement(index), () => redraw(), transition.ResetSort);
            choice.image.sprite = Ui.Blank(choices[i]);
            dd.ImgChoices[i] = choice.image;
        }
        // Callers collect this image into ImgsSort and ImgsExpandSort.
        return img;
    }

    /// <summary>
    /// Ten page dots under a new "Points" object. Callers reach that object through the first dot's
    /// parent.
    /// </summary>
    static Transform[] Points(Transform parent)
    {
        var points = Ui.Go("Points", parent);
        var dots = new Transform[10];
        for (int i = 0; i < dots.Length; i++) dots[i] = Ui.Image("Point" + i, points.transform).transform;
        return dots;
    }

    /// <summary>A card view: the parts CardUI fills in (stats and count badge only where asked).</summary>
    static CardUI Card(string name, Transform parent, bool stats, bool count)
    {
        var button = Ui.Button(name, parent);
        // CardParts adds the CardUI and the parts every card has to the button's object.
        var card = Ui.CardParts(button.gameObject);
        card.Button = button;
        // The border is the Image that Ui.Button put on the object.
        card.ImgBorder = button.GetComponent<Image>();
        if (stats)
        {
            card.ImgRibbon = Ui.Image("Ribbon", button.transform);
            card.ImgBot = Ui.Image("Bot", button.transform);
            card.TextDmg = Ui.Text("Atk", button.transform);
            card.TextLife = Ui.Text("Hp", button.transform);
        }
        if (count)
        {
            card.TxtCount = Ui.Text("Count", button.transform);
            card.GoImgCount = card.TxtCount.gameObject;
            card.GoImgCount.SetActive(false);
        }
        return card;
    }

}

/// <summary>
/// Scene glue: shows the home (deck picker, deck menu button) once the player's profile is loaded,
/// as the loading panel would uncover it.
/// </summary>
public class ShowAfterLogin : MonoBehaviour
{
    /// <summary>
    /// The object turned on once the player is ready.
    /// </summary>
    public GameObject Target;

    /// <summary>
    /// Polled every frame until the player is ready. Setting enabled to false then stops further
    /// Update calls, so Target is turned on only once.
    /// </summary>
    void Update()
    {
        // Instance is checked for null first, so isInit is never read before the manager exists.
        if (PlayerDataManager.Instance != null && PlayerDataManager.Instance.isInit)
        {
            Target.SetActive(true);
            enabled = false;
        }
    }
}
