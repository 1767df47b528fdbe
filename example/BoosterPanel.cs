// Part of the "MainMenu" scene: the objects and serialized fields it holds, with its buttons wired.
// The Spam display, the boosters button with its marker, the booster panel (a ticket slot per booster
// kind, the opening area, the avatar pop-up and the end button) and the prefabs the booster scripts load.
using GAF.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class BoosterPanel
{
    const int BoosterKinds = 3;

    /// <summary>
    /// Registers the booster assets first, then builds the Spam text, the boosters button and the
    /// booster panel. The boosters button and the panel's back button undo each other: one opens
    /// the panel and hides itself, the other closes the panel and shows the button again.
    /// </summary>
    public static void Build(Transform canvas)
    {
        RegisterPrefabs();

        var spam = Ui.Text("Spam", canvas).gameObject.AddComponent<SpamManager>();
        // Looked up on the object the Spam text was made on; it stays null if that object has no
        // TextMeshProUGUI.
        spam.TxtSpam = spam.GetComponent<TextMeshProUGUI>();

        var panel = Ui.Go("BoosterPanel", canvas, false);
        var menuButton = Ui.Button("ButtonBoosters", canvas, () => panel.SetActive(true));
        menuButton.onClick.AddListener(() => menuButton.gameObject.SetActive(false));
        var access = menuButton.gameObject.AddComponent<MainMenuAccessBehaviour>();
        access.GoNewWheel = Ui.Go("New", menuButton.transform, false);

        var back = Ui.Button("ButtonBack", panel.transform, () => panel.SetActive(false), () => menuButton.gameObject.SetActive(true));
        var slots = Ui.Go("Slots", panel.transform);

        var open = Ui.Add<ButtonOpenBooster>("OpenBooster", panel.transform);
        open.transform.localPosition = new Vector3(0, 100, 0);
        open.gameObject.AddComponent<Image>();
        open.TforShacking = Ui.Go("Anchor", open.transform).transform;
        open.GoCardBack = Ui.Image("CardBack", open.transform).gameObject;
        open.GoCardBack.SetActive(false);
        // Each Drag event on the opening area calls OpenAnim.
        Ui.On(open.gameObject, EventTriggerType.Drag, _ => open.OpenAnim());
        // Clips numbers from 0, so these are BoosterStep0 to BoosterStep4 and GetCard0 to
        // GetCard3.
        open.AudioClipsBooster = Clips("BoosterStep", 5);
        open.ClipGetCards = Clips("GetCard", 4);
        open.ClipUnwrap = AudioClip.Create("Unwrap", 0.5f);
        // With a null parent, Card makes a prefab rather than a child.
        open.prefabCard = Card(null, "Prefab - Card").gameObject;
        open.SpsAvatars = Ui.Blanks("Avatar", 10);
        var avatar = Ui.Go("AvatarUnlocked", panel.transform, false);
        avatar.transform.localScale = Vector3.zero;
        open.ImgAvatarUnlocked = Ui.Image("ImgAvatar", avatar.transform);
        // The end button calls both open.End and spam.Init, and it starts inactive.
        var end = Ui.Button("ButtonEnd", panel.transform, open.End, spam.Init);
        end.gameObject.SetActive(false);
        open.GoEnd = end.gameObject;
        open.GoElements = new[] { back.gameObject, slots };

        for (int id = 0; id < BoosterKinds; id++)
        {
            var slot = Ui.Image("Booster" + id, slots.transform, "Booster" + id);
            // Ids 0, 1 and 2 put the slots at x -200, 0 and 200, all at y -300.
            slot.transform.localPosition = new Vector3(-200 + 200 * id, -300, 0);
            var booster = Ui.Add<BoosterBehaviour>("Ticket", slot.transform);
            booster.IdBooster = id;
            booster.ImgButton = slot;
            booster.ButtonOpenBooster = open;
            booster.ImgDrag = Ui.Image("ImgDrag", booster.transform);
            // Color.clear makes the drag image fully transparent.
            booster.ImgDrag.color = Color.clear;
            booster.GoTicket = Ui.Image("ImgTicket", booster.transform).gameObject;
            booster.TextBoosterQty = Ui.Text("Qty", booster.transform);
            Ui.On(booster.gameObject, EventTriggerType.Drag, _ => booster.OnDrag());
            Ui.On(booster.gameObject, EventTriggerType.Drop, _ => booster.OnDrop());
        }
    }

    /// <summary>The GAF clips and the sold-card prefab the booster scripts load by path.</summary>
    static void RegisterPrefabs()
    {
        // Checks the last path this method registers: once "Prefab/Prefab - ToScraps" loads, a
        // second Build skips the whole registration.
        if (Resources.Load("Prefab/Prefab - ToScraps") != null) return;
        // These ids run 1 to 3, giving booster_01_baked to booster_03_baked, while the slots count
        // 0 to 2.
        for (int id = 1; id <= BoosterKinds; id++)
            Resources.Register("boosters/Data/booster_0" + id + "_baked", Clip("booster_0" + id + "_baked"));
        Resources.Register("poopify/Data/poopify_500x500_baked", Clip("poopify_500x500_baked"));

        var scraps = GameObject.CreatePrefab("Prefab - ToScraps");
        var view = scraps.AddComponent<ScrapTransformerView>();
        view.Card = Card(scraps.transform, "Card");
        view.CanvasGroup = view.Card.CanvasGroup;
        view.gafAnim = Ui.Add<GAFBakedMovieClip>("Scraps", scraps.transform);
        view.TxtNbScraps = Ui.Add<TextMeshPro>("TxtNbScraps", scraps.transform);
        // The scrap count starts at scale 0.
        view.TxtNbScraps.transform.localScale = Vector3.zero;
        Resources.Register("Prefab/Prefab - ToScraps", scraps);
    }

    /// <summary>
    /// Returns a prefab object with a GAF clip on it, not an AudioClip.
    /// </summary>
    static GameObject Clip(string name)
    {
        var go = GameObject.CreatePrefab(name);
        go.AddComponent<GAFBakedMovieClip>();
        return go;
    }

    /// <summary>A booster card (a prefab when no parent is given): the parts CardUI fills in.</summary>
    static CardUI Card(Transform parent, string name)
    {
        var go = parent == null ? GameObject.CreatePrefab(name) : Ui.Go(name, parent);
        var card = Ui.CardParts(go);
        card.isBoosterCard = true;
        card.ImgBorder = Ui.Image("Border", go.transform);
        card.ImgRibbon = Ui.Image("Ribbon", go.transform);
        card.ImgBot = Ui.Image("Bot", go.transform);
        card.TextDmg = Ui.Text("Atk", go.transform);
        card.TextLife = Ui.Text("Hp", go.transform);
        return card;
    }

    static AudioClip[] Clips(string name, int count)
    {
        var clips = new AudioClip[count];
        // Each clip is named with its index appended and has length 0.5.
        for (int i = 0; i < count; i++) clips[i] = AudioClip.Create(name + i, 0.5f);
        return clips;
    }

}
