// Scene-building helpers: what the engine's editor would hold in a scene file, made in code.
using System;
using TMPro;
using UnityEngine;
using I2.Loc;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Small factories that make named objects, add components and fill their fields.
/// </summary>
public static class Ui
{
    /// <summary>
    /// Passing false to SetParent keeps the object's local position rather than its world position.
    /// When active is false, the object starts inactive.
    /// </summary>
    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Creates a new object named name and adds one component of type T to it.
    /// </summary>
    public static T Add<T>(string name, Transform parent) where T : Component => Go(name, parent).AddComponent<T>();

    /// <summary>
    /// The text defaults to the empty string.
    /// </summary>
    public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        var t = Add<TextMeshProUGUI>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>
    /// A sprite is set only when a sprite name is given; otherwise the Image keeps its default.
    /// </summary>
    public static Image Image(string name, Transform parent, string sprite = null)
    {
        var i = Add<Image>(name, parent);
        if (sprite != null) i.sprite = Blank(sprite);
        return i;
    }

    /// <summary>
    /// Adds an Image for the button's graphic. The listeners are added in argument order, which is
    /// the order they run on a click; with no actions there are none.
    /// </summary>
    public static Button Button(string name, Transform parent, params UnityAction[] onClick)
    {
        var go = Go(name, parent);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        foreach (var a in onClick) b.onClick.AddListener(a);
        return b;
    }

    /// <summary>An EventTrigger entry calling the action, as the scene's EventTrigger component holds it.</summary>
    public static void On(GameObject go, EventTriggerType type, UnityAction<BaseEventData> action)
    {
        // Reuses an existing EventTrigger, so several On calls on one object add entries to the
        // same trigger.
        var trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(action);
        trigger.triggers.Add(entry);
    }

    /// <summary>A card view's parts that every CardUI fills in: pictures, rarity, name, gold mark, blank sprite sets.</summary>
    public static CardUI CardParts(GameObject go)
    {
        var card = go.AddComponent<CardUI>();
        card.CanvasGroup = go.AddComponent<CanvasGroup>();
        card.ImgPictureBack = Image("PictureBack", go.transform);
        card.ImgPictureFront = Image("PictureFront", go.transform);
        card.ImgRarity = Image("Rarity", go.transform);
        // Four sprites each for the border, ribbon and rarity, and two for the bottom.
        card.SpsBorder = Blanks("Border", 4);
        card.SpsRibbon = Blanks("Ribbon", 4);
        card.SpsRarity = Blanks("Rarity", 4);
        card.SpsBot = Blanks("Bot", 2);
        card.TextName = Text("Name", go.transform);
        card.LocName = card.TextName.gameObject.AddComponent<Localize>();
        // The gold mark starts inactive.
        card.PoopObjs = new[] { Go("Gold", go.transform, false) };
        return card;
    }

    /// <summary>A blank placeholder sprite.</summary>
    public static Sprite Blank(string name) => Sprite.Create(name);

    /// <summary>
    /// Builds count sprites named name plus their index. For example, Blanks("Halo", 4) gives
    /// Halo0, Halo1, Halo2 and Halo3.
    /// </summary>
    public static Sprite[] Blanks(string name, int count)
    {
        var s = new Sprite[count];
        for (int i = 0; i < count; i++) s[i] = Blank(name + i);
        return s;
    }
}
