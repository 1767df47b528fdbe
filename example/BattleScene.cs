// The "BattleScene" scene: the objects and serialized fields it holds, with its buttons wired; and
// BattleAssets: the prefabs, effects and sounds the battle scripts instantiate or load.
using System.Collections.Generic;
using DG.Tweening;
using GAF.Core;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class BattleScene
{
    /// <summary>
    /// Builds the battle scene in one pass: the sound sources, one "Battle" object carrying the
    /// round, board, target, selector and effect components, and the canvas elements stored into
    /// their fields. Both players must exist before the slot pairing and the shared players array
    /// are set. BattleAssets.Register must run before Player reads its prefab fields, or those
    /// fields get null.
    /// </summary>
    public static void Build()
    {
        Ui.Add<Camera>("Main Camera", null).gameObject.tag = "MainCamera";
        // The three AudioSources are separate child objects of "Sound", each stored in its own
        // field of the sound manager.
        var sound = Ui.Add<SoundManager>("Sound", null);
        sound.AudioFx = Ui.Add<AudioSource>("AudioFx", sound.transform);
        sound.AudioFx2 = Ui.Add<AudioSource>("AudioFx2", sound.transform);
        sound.AudioMusic = Ui.Add<AudioSource>("AudioMusic", sound.transform);

        var battle = Ui.Go("Battle");
        // The five battle components share the one "Battle" object; the lines below hand them the
        // players, the board manager and the canvas elements directly.
        var round = battle.AddComponent<RoundManager>();
        var boardManager = battle.AddComponent<BoardManager>();
        var targets = battle.AddComponent<TargetManager>();
        var selector = battle.AddComponent<CardSelector>();
        var effects = battle.AddComponent<CommandEffect>();
        selector.ClipCardZoom = Clip("CardZoom");
        selector.m_cameraDistDrag = 10;
        boardManager.ClipAttack = Clip("Attack");

        var canvas = Ui.Go("Canvas").transform;
        // The listener reads CommandEffect.instance when clicked rather than capturing the local
        // effects component, so it reaches whatever instance is current at that moment.
        round.buttonRage = Ui.Button("ButtonRage", canvas, () => CommandEffect.instance.ActivateRage());
        // The rage button starts disabled, and only player 0 is given it; player 1 gets null as
        // its RageButton.
        round.buttonRage.interactable = false;
        var players = new[] { Player(0, canvas, round.buttonRage), Player(1, canvas, null) };
        // Pairs slot i of one side with slot i of the other in both directions, so player 0's
        // Slot1 faces player 1's Slot1; the count of 3 matches the three slots Player creates.
        for (int i = 0; i < 3; i++)
        {
            players[0].board.boardPlacements[i].oppositeBoard = players[1].board.boardPlacements[i];
            players[1].board.boardPlacements[i].oppositeBoard = players[0].board.boardPlacements[i];
        }
        // One array instance is shared by the round, board and target managers, so players[0] is
        // the same side in all three: the one with the rage button and the hand zones.
        round.players = players;
        boardManager.players = players;
        targets.players = players;
        round.boardManager = boardManager;
        round.listCardByArrival = new List<CardTempScript>();

        round.textPhase = Ui.Text("TextPhase", canvas);
        round.textSeed = Ui.Text("TextSeed", canvas);
        round.imgTimer = Ui.Image("Timer", canvas);
        // The timer starts with an empty fill; Screen prints it as "fill=0.00", since it prints
        // only fills below 1.
        round.imgTimer.fillAmount = 0;
        // The method group binds FinishTurn on this round instance; the button starts disabled.
        round.buttonSkipTurn = Ui.Button("ButtonSkipTurn", canvas, round.FinishTurn);
        round.buttonSkipTurn.interactable = false;
        round.TweenClockSkipTurn = Ui.Add<DOTweenAnimation>("Clock", round.buttonSkipTurn.transform);
        var turnInfos = Ui.Go("TurnInfos", canvas, false).transform;
        // GosTurnInfos index 0 is the "Your turn" text and index 1 the opponent's, both under the
        // TurnInfos group.
        round.GosTurnInfos = new[] { Ui.Text("YourTurn", turnInfos, "Your turn").gameObject, Ui.Text("OpponentTurn", turnInfos, "Opponent's turn").gameObject };
        round.Coin = Ui.Go("Coin", canvas, false);
        round.ImgBackgroundFirstBlood = Ui.Image("FirstBloodBackground", canvas);
        round.ImgBackgroundFirstBlood.gameObject.SetActive(false);
        // Popup builds it at scale 0; it is then flagged OnFirstEnable and deactivated, so it
        // starts inactive as well as unscaled.
        round.FirstBloodPopup = Popup("FirstBloodPopup", canvas, "First blood!");
        round.FirstBloodPopup.OnFirstEnable = true;
        round.FirstBloodPopup.gameObject.SetActive(false);
        round.TextForFirstBlood = Ui.Text("TextFirstBlood", canvas, "Choose the card that fights first");
        round.TextForFirstBlood.gameObject.SetActive(false);
        // Under the first-blood background, so Commands.Find reaches it only while both that
        // background and the button are active, because Find checks activeSelf at each path step.
        round.BtRedraw = Ui.Button("ButtonRedraw", round.ImgBackgroundFirstBlood.transform, round.Mulligan); // offered while the first blood is chosen
        round.BtRedraw.gameObject.SetActive(false);
        round.YourTurnPopup = Popup("YourTurnPopup", canvas, "Your turn!");
        round.ClipCoinRotation = Clip("CoinRotation");
        round.ClipFirstBlood = Clip("FirstBlood");
        round.ClipWhoop = Clip("Whoop");
        round.ClipPinata = Clip("Pinata");
        round.ClipTrigger = Clip("Trigger");
        round.ClipRageActivation = Clip("RageActivation");
        round.ClipTimerUp = Clip("TimerUp");
        // The only clip here made with length 5 instead of the default 1 that Clip passes.
        round.ClipTimer5 = Clip("Timer5", 5);
        round.ClipFlip = Clip("Flip");
        round.ClipYourTurn = Clip("YourTurn");
        round.ClipWin = Clip("Win");
        round.ClipLoose = Clip("Loose");

        // The rage: the button opens three choices (CommandEffect.ActivateRage), a choice calls RoundManager.Rage(i).
        effects.ImgRedBackRage = Ui.Image("RageBackground", canvas);
        // Red with zero alpha, so the background starts fully transparent as well as deactivated.
        effects.ImgRedBackRage.color = new Color(1, 0, 0, 0);
        effects.ImgRedBackRage.gameObject.SetActive(false);
        effects.rageUI = Ui.Go("RagePanel", canvas, false);
        for (int i = 0; i < 3; i++)
        {
            // The copy is needed because the for loop's i is one variable shared by every
            // iteration; capturing i directly would make all three buttons call Rage(3), the value
            // left when the loop ends.
            int choice = i;
            var button = Ui.Button("Choice" + i, effects.rageUI.transform, () => round.Rage(choice));
            // Each choice's image and text go into the effect's arrays at the same index the
            // button passes to Rage.
            effects.ImgRageChoices[i] = button.image;
            effects.rageUITexts[i] = Ui.Text("Text", button.transform);
        }
        Ui.Button("ButtonBack", effects.rageUI.transform, effects.ReturnRage);
        // Six blank sprites, copied into a new list.
        effects.SpsRageChoices = new List<Sprite>(Ui.Blanks("RageChoice", 6));
        // Given null text, Popup makes no Text child; the image and text are added below so their
        // references can be kept.
        effects.RagePopup = Popup("RagePopup", canvas, null);
        effects.ImgRagePopup = Ui.Image("Image", effects.RagePopup.transform);
        effects.TextRagePopup = Ui.Text("Text", effects.RagePopup.transform);

        var emotes = Ui.Add<EmoteBehaviour>("Emotes", canvas);
        emotes.GosEmotes = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            int mood = i + 1; // TROLL, SAD, ANGRY
            // With the copied mood, Emote1 calls SendFace(1), Emote2 SendFace(2) and Emote3
            // SendFace(3); each emote starts at scale 0 and inactive.
            emotes.GosEmotes[i] = Ui.Button("Emote" + mood, emotes.transform, () => round.SendFace(mood)).gameObject;
            emotes.GosEmotes[i].transform.localScale = Vector3.zero;
            emotes.GosEmotes[i].SetActive(false);
        }
        Ui.Button("ButtonEmotes", canvas, emotes.ToggleEmotes);

        // Each end screen has a title and a button back to "MainMenu"; FinalUI[0] is victory,
        // FinalUI[1] defeat, and WinIAUI is kept apart.
        round.WinIAUI = EndScreen("WinIA", canvas, round, "You won!");
        round.FinalUI = new[] { EndScreen("Victory", canvas, round, "Victory"), EndScreen("Defeat", canvas, round, "Defeat") };
        // The FIP text exists only under the victory screen.
        round.TextFIPVictory = Ui.Text("FIP", round.FinalUI[0].transform);

        // The message box and the pseudo input each get their own confirm button, wired to
        // HideMessage and ValidatePseudo; the booster image starts inactive.
        var tuto = Ui.Add<TutorialManager>("Tutorial", canvas);
        tuto.GoTuto = Ui.Go("Message", tuto.transform, false);
        tuto.TxtMessage = Ui.Text("Text", tuto.GoTuto.transform);
        Ui.Button("ButtonOk", tuto.GoTuto.transform, tuto.HideMessage);
        tuto.GoInputPseudo = Ui.Go("InputPseudo", tuto.transform, false);
        tuto.TxtPseudo = Ui.Text("TxtPseudo", tuto.GoInputPseudo.transform);
        Ui.Button("ButtonValidate", tuto.GoInputPseudo.transform, tuto.ValidatePseudo);
        tuto.GoBooster = Ui.Image("Booster", tuto.transform).gameObject;
        tuto.GoBooster.SetActive(false);

        // The preview of a board card (shown while it is pressed): child 0 is what shows.
        var preview = BattleAssets.CardFace(Ui.Go("CardPreview"));
        preview.m_isPreview = true;
        // Child 0 is the "Content" object that CardFace creates before its "FeedBack" child, so
        // this takes the card's sprites and texts with it but leaves the feedback object active.
        preview.transform.GetChild(0).gameObject.SetActive(false);

        // The areas over the player's hand (TestDrag): on the hand a selected card is lifted again, above it the card follows the pointer.
        foreach (var (name, test, y) in new[] { ("HandZone", false, -8f), ("DragZone", true, 2f) })
        {
            // Both zones are children of player 0 only, each with its own BoxCollider; test is
            // false for HandZone and true for DragZone.
            var zone = Ui.Add<TestDrag>(name, players[0].transform);
            zone.test = test;
            // Offsets from player 0's root at y -3: local y -8 and 2 put HandZone and DragZone at
            // world y -11 and -1 when the root is unscaled and unrotated.
            zone.transform.localPosition = new Vector3(0, y, 0);
            zone.gameObject.AddComponent<BoxCollider>();
        }
    }

    /// <summary>
    /// Builds one side: a root placed by id, holding the deck, the hand and three board slots, plus
    /// a "Player"+id group on the canvas for the name, HP, rage and pop-ups. Each part gets the id
    /// or the PlayerTemp reference; the caller links the two sides afterwards.
    /// </summary>
    static PlayerTemp Player(int id, Transform canvas, Button rageButton)
    {
        var p = Ui.Add<PlayerTemp>("Player" + id, null);
        var root = p.transform;
        // Id 0 puts the root at y -3 and any other id at y 3; Build passes only 0 and 1.
        root.position = new Vector3(0, id == 0 ? -3 : 3, 0);
        p.id = id;
        p.ClipRageGain = Clip("RageGain");
        p.ClipRageMax = Clip("RageMax");
        p.ClipTakeDamage = Clip("TakeDamage");
        p.HaloRage = Ui.Go("HaloRage", root, false);
        // Copies BattleAssets' static field as it is now: if Register has not run, CardDeath is
        // still null here, and so is HandCard below.
        p.GoCardDeath = BattleAssets.CardDeath;
        p.RageButton = rageButton;
        p.SpsRageButton = Ui.Blanks("RageButton", 5);

        p.deck = Ui.Add<PlayerDeckManager>("Deck", root);
        p.deck.id = id;
        p.deck.AvatarPlacement = Ui.Go("Avatar", root).transform;
        for (int i = 0; i < 5; i++)
            p.deck.cardsSprite.Add(Ui.Add<SpriteRenderer>("DeckCard" + i, p.deck.transform));
        // The lambdas capture p, so hovering each deck shows and hides that side's own deck count.
        Ui.On(p.deck.gameObject, EventTriggerType.PointerEnter, _ => p.deck.ShowDeckCount(true));
        Ui.On(p.deck.gameObject, EventTriggerType.PointerExit, _ => p.deck.ShowDeckCount(false));

        p.hand = Ui.Add<PlayerHandManager>("Hand", root);
        p.hand.handView = p.hand.gameObject.AddComponent<HandView>();
        p.hand.gameObject.AddComponent<BoxCollider>();
        p.hand.ownerID = id;
        p.hand.handView.ownerID = id;
        p.hand.handView.possibleHandSprites = Ui.Blanks("HandCount", 6);
        p.hand.prefabHandCard = BattleAssets.HandCard;
        p.hand.DrawClip = Clip("Draw");

        p.board = Ui.Add<PlayerBoardManager>("Board", root);
        p.board.player = p;
        p.board.ClipPutOnBoard = Clip("PutOnBoard");
        for (int i = 0; i < 3; i++)
        {
            var slot = Ui.Add<BoardTemp>("Slot" + i, p.board.transform);
            slot.gameObject.AddComponent<BoxCollider>();
            // Slots sit at local x -4, 0 and 4 for i = 0, 1, 2, and slot.id equals the slot's
            // index in boardPlacements.
            slot.transform.localPosition = new Vector3((i - 1) * 4, 0, 0);
            slot.id = i;
            slot.player = p;
            slot.EffectGlow = Ui.Go("Glow", slot.transform, false);
            p.board.boardPlacements[i] = slot;
        }

        // This group has the same name as the world root, so paths tell them apart: "Player0" is
        // the root and "Canvas/Player0" the UI group.
        var ui = Ui.Go("Player" + id, canvas).transform;
        p.textName = Ui.Text("Name", ui);
        p.textHP = Ui.Text("HP", ui);
        p.imageRP = Ui.Image("Rage", ui);
        // Given null text, Popup makes no Text child, so each feedback text is added here and its
        // reference kept.
        p.FeedBackDamages = Popup("Damage", ui, null);
        p.TextFeedBackDamages = Ui.Text("Text", p.FeedBackDamages.transform);
        p.FeedBackHeal = Popup("Heal", ui, null);
        p.TextFeedBackHeal = Ui.Text("Text", p.FeedBackHeal.transform);
        // The deck-count pop-up sits in this canvas group, not under the deck object whose hover
        // handlers above call ShowDeckCount.
        p.deck.PopupDeckCout = Ui.Go("DeckCount", ui, false);
        p.deck.TextDeckCout = Ui.Text("Text", p.deck.PopupDeckCout.transform);
        return p;
    }

    /// <summary>A RefreshFeedBack pop-up (it scales its first child too), hidden at scale 0 until it pops.</summary>
    static RefreshFeedBack Popup(string name, Transform parent, string text)
    {
        var popup = Ui.Add<RefreshFeedBack>(name, parent);
        popup.transform.localScale = Vector3.zero;
        // With null text no child is made; callers that pass null add their own Text child
        // afterwards.
        if (text != null) Ui.Text("Text", popup.transform, text);
        return popup;
    }

    /// <summary>
    /// The menu button calls ChangeScene("MainMenu") on the round passed in.
    /// </summary>
    static GameObject EndScreen(string name, Transform canvas, RoundManager round, string title)
    {
        var screen = Ui.Go(name, canvas, false);
        Ui.Text("Title", screen.transform, title);
        Ui.Button("ButtonMenu", screen.transform, () => round.ChangeScene("MainMenu"));
        return screen;
    }

    /// <summary>
    /// Every battle sound comes from here, named as given and with length 1 unless a length is
    /// given, as for Timer5.
    /// </summary>
    static AudioClip Clip(string name, float length = 1) => AudioClip.Create(name, length);
}

/// <summary>The battle's prefabs and loaded assets, made and registered once per boot (Game.Boot).</summary>
public static class BattleAssets
{
    /// <summary>The hand card (PlayerHandManager.prefabHandCard) and the empty-deck card (PlayerTemp.GoCardDeath).</summary>
    public static GameObject HandCard, CardDeath;

    /// <summary>The GAF effects and their sounds, in FeedBackBehaviourGAF.e_ElemGAF order.</summary>
    static readonly string[] Effects = { "Death", "Heal", "Pinata", "Trigger", "Whoop", "Attack", "Put", "PutPoop" };

    /// <summary>
    /// Builds the hand-card and card-death prefabs, then registers the effect, rage and avatar
    /// assets under Resources paths. The effect paths come from the same Effects array CardFace
    /// lists for each card's feedback, so "Heal" is registered as "FX/GAF/Heal" and
    /// "FX/Sounds/Heal" under the same paths it is listed by.
    /// </summary>
    public static void Register()
    {
        HandCard = GameObject.CreatePrefab("HandCard");
        // CardFace adds the CardView and its children first; the components below go beside it on
        // the prefab root.
        var view = CardFace(HandCard);
        HandCard.AddComponent<CardTempScript>().ClipDamakeTake = AudioClip.Create("DamageTaken", 1);
        HandCard.AddComponent<Animator>().enabled = false;
        view.colliderCard = HandCard.AddComponent<BoxCollider>();
        view.colliderToken = HandCard.AddComponent<BoxCollider>();
        // Both colliders are on the same object; the token collider starts disabled and the card
        // collider enabled.
        view.colliderToken.enabled = false;
        HandCard.AddComponent<AudioSource>();

        CardDeath = GameObject.CreatePrefab("CardDeath");
        CardDeath.AddComponent<SpriteRenderer>().sprite = Ui.Blank("CardDeath");

        // This prefab is kept in no field; it is reached only through its registered path.
        var ragePoints = GameObject.CreatePrefab("RagePoints");
        ragePoints.AddComponent<SpriteRenderer>().sprite = Ui.Blank("RagePoints");
        Resources.Register("Prefab/FX/RagePoints", ragePoints);
        Resources.Register("rage/Data/rage_fx_2048_0303_baked", GameObject.CreatePrefab("rage_fx").AddComponent<GAFBakedMovieClip>().gameObject);
        foreach (var effect in Effects)
        {
            Resources.Register("FX/GAF/" + effect, GameObject.CreatePrefab(effect).AddComponent<GAFBakedMovieClip>().gameObject);
            Resources.Register("FX/Sounds/" + effect, AudioClip.Create(effect, 1));
        }

        // Avatars 1 to 10; "00" pads the number, so n = 3 gives "Model-03", while the emote sounds
        // below use it unpadded, as "emo3_1" to "emo3_3".
        for (int n = 1; n <= 10; n++)
        {
            var avatar = GameObject.CreatePrefab("Model-" + n.ToString("00")).AddComponent<AvatarBehaviour>();
            avatar.IdAvatar = n;
            // Five slots, filled at each Face_Mood value's integer; a mood whose value is above 4
            // would not fit.
            avatar.GAF_Moods = new GAFBakedMovieClip[5];
            foreach (AvatarBehaviour.Face_Mood mood in System.Enum.GetValues(typeof(AvatarBehaviour.Face_Mood)))
            {
                var clip = Ui.Add<GAFBakedMovieClip>(mood.ToString(), avatar.transform);
                // Only the NORMAL mood's clip starts active.
                clip.gameObject.SetActive(mood == AvatarBehaviour.Face_Mood.NORMAL);
                avatar.GAF_Moods[(int)mood] = clip;
            }
            avatar.SpRendCards = Ui.Add<SpriteRenderer>("Cards", avatar.transform);
            Resources.Register("Prefab/Avatars/Model-" + n.ToString("00"), avatar.gameObject);
            for (int s = 1; s <= 3; s++)
                Resources.Register("Prefab/Avatars/Avatars_Sound/emo" + n + "_" + s, AudioClip.Create("emo" + n + "_" + s, 1));
        }
    }

    /// <summary>A CardView on the object, with the children and fields it reads; child 0 is "Content".</summary>
    public static CardView CardFace(GameObject card)
    {
        var view = card.AddComponent<CardView>();
        // "Content" is made before any other child, which makes it child 0.
        var content = Ui.Go("Content", card.transform).transform;
        // Each Sprite call also appends to m_allSprites, in call order: CardBack, ImgBack,
        // ImgFront, Rarity, Type, Ribbon, Bot.
        view.m_rendererCardBack = Sprite("CardBack", content, view);
        view.m_sprCardImgBack = Sprite("ImgBack", content, view);
        view.m_sprCardImgFront = Sprite("ImgFront", content, view);
        view.m_sprCardRarity = Sprite("Rarity", content, view);
        view.m_sprCardType = Sprite("Type", content, view);
        view.m_sprCardRibbon = Sprite("Ribbon", content, view);
        view.ImgBot = Sprite("Bot", content, view);
        view.m_gameObjectNotToken = Ui.Go("NotToken", content);
        // Each Text call appends to m_allTexts in call order, from Name through LifeRefresh.
        view.m_textName = Text("Name", content, view);
        view.m_locName = view.m_textName.gameObject.AddComponent<Localize>();
        // Details sits under NotToken, so it goes with that object when NotToken is hidden.
        view.m_textDetails = Text("Details", view.m_gameObjectNotToken.transform, view);
        view.m_locDetails = view.m_textDetails.gameObject.AddComponent<Localize>();
        view.m_textDamage = Text("Damage", content, view);
        view.m_textLife = Text("Life", content, view);
        view.m_textDamageTaken = Text("DamageTaken", content, view);
        view.m_textHealTaken = Text("HealTaken", content, view);
        view.m_textDamageRefresh = Text("DamageRefresh", content, view);
        view.m_textLifeRefresh = Text("LifeRefresh", content, view);
        // The four change-feedback texts start inactive.
        foreach (var t in new[] { view.m_textDamageTaken, view.m_textHealTaken, view.m_textDamageRefresh, view.m_textLifeRefresh })
            t.gameObject.SetActive(false);
        view.GoldObjects = new List<GameObject> { Ui.Go("Gold", content, false) };
        view.EffectGlow = Ui.Go("Glow", content, false);
        view.shadowsR = new[] { Ui.Add<MeshRenderer>("Shadow0", content), Ui.Add<MeshRenderer>("Shadow1", content) };
        view.shadowsR[0].gameObject.SetActive(false);
        view.shadowsR[1].gameObject.SetActive(false);
        view.m_possibleSpriteRarity = Ui.Blanks("Rarity", 4);
        view.m_possibleSpriteType = Ui.Blanks("Type", 4);
        view.m_possibleSpriteRibbon = Ui.Blanks("Ribbon", 4);
        view.SpsBot = Ui.Blanks("Bot", 2);

        // FeedBack is made under the card itself, after Content, so the preview's hiding of child
        // 0 leaves it alone.
        var feedback = Ui.Add<FeedBackBehaviourGAF>("FeedBack", card.transform);
        feedback.clips = new AudioClip[0];
        feedback.pathFX_GAF = new List<string>();
        feedback.pathSound_GAF = new List<string>();
        // Index i of both lists names the same effect, in Effects order, matching the paths
        // Register uses.
        foreach (var effect in Effects)
        {
            feedback.pathFX_GAF.Add("FX/GAF/" + effect);
            feedback.pathSound_GAF.Add("FX/Sounds/" + effect);
        }
        feedback.EffectPoop = Ui.Add<GAFBakedMovieClip>("Poop", feedback.transform);
        view.FeedBackBehaviourGAF = feedback;
        return view;
    }

    static SpriteRenderer Sprite(string name, Transform parent, CardView view)
    {
        // The ??= creates the list only while the field is null, so a list the view already holds
        // is appended to, not replaced.
        var sprite = Ui.Add<SpriteRenderer>(name, parent);
        (view.m_allSprites ??= new List<SpriteRenderer>()).Add(sprite);
        return sprite;
    }

    static TextMeshPro Text(string name, Transform parent, CardView view)
    {
        // As in Sprite, the list is made only while m_allTexts is null.
        var text = Ui.Add<TextMeshPro>(name, parent);
        (view.m_allTexts ??= new List<TextMeshPro>()).Add(text);
        return text;
    }
}
