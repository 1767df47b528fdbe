/*
 * Draws one card from a Data_Meme: its stats, localized name and description, type border and
 * ribbon, rarity icon, art, sound clip, and an alpha that reflects how many copies the player
 * owns. When DataManager uses asset bundles, the art comes through the AssignAssets coroutine;
 * otherwise it is loaded from Resources. Refresh(CardUI) copies another card's gold state and
 * meme. The IsPoop, IsDark and CardQuantity setters update the visuals as soon as they are set.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using Root.DesignPatterns;
using I2.Loc;

public class CardUI : MonoBehaviour
{
    DataManager dataManager;
    public CanvasGroup CanvasGroup;
    public Button Button;

    public GameObject[] PoopObjs;
    public GameObject GoImgCount;
    public TextMeshProUGUI TxtCount;
    Dto.CardQuantity cardQuantity;
    /// <summary>
    /// The setter shows the count badge only from two copies on, though the count text is always
    /// written.
    /// </summary>
    public Dto.CardQuantity CardQuantity
    {
        get
        {
            return cardQuantity;
        }
        set
        {
            cardQuantity = value;
            GoImgCount.SetActive(CardQuantity.Count >= 2);
            TxtCount.text = CardQuantity.Count.ToString();
        }
    }

    bool isPoop = false;

    public bool IsPoop
    {
        get
        {
            return isPoop;
        }
        // Gold toggles every PoopObjs entry and picks SpsBot[1], otherwise SpsBot[0], so SpsBot
        // needs two sprites when ImgBot is set.
        set
        {
            isPoop = value;
            foreach (var item in PoopObjs)
            {
                item.SetActive(value);
            }
            if (ImgBot)
            {
                ImgBot.sprite = SpsBot[!value ? 0 : 1];
            }
        }
    }

    private bool isDark = false;

    public bool IsDark
    {
        get
        {
            return isDark;
        }
        // Dark cards tint the border, both pictures and the rarity icon gray.
        set
        {
            isDark = value;
            ImgBorder.color = !value ? Color.white : Color.gray;
            ImgPictureBack.color = !value ? Color.white : Color.gray;
            ImgPictureFront.color = !value ? Color.white : Color.gray;
            ImgRarity.color = !value ? Color.white : Color.gray;
            // A dark card is drawn at 0.75 alpha, a card no longer dark at full alpha.
            CanvasGroup.alpha = !value ? 1f : 0.75f;
        }
    }

    public Sprite[] SpsBorder;
    public Sprite[] SpsRibbon;
    public Sprite[] SpsRarity;
    public Sprite[] SpsBot;

    public Image ImgPictureBack;
    public Image ImgBorder;
    public Image ImgRibbon;
    public Image ImgPictureFront;
    public Image ImgRarity;
    public Image ImgBot;

    public TextMeshProUGUI TextDmg;
    public TextMeshProUGUI TextLife;
    public TextMeshProUGUI TextName;
    public Localize LocName;

    public TextMeshProUGUI TextDescribe;
    public Localize LocDescribe;

    /// <summary>
    /// Stays -1 until the first Refresh; CardCollectionBehaviour reads it to look up owned copies.
    /// </summary>
    public int Id = -1;
    public string Name = string.Empty;
    /// <summary>
    /// Alpha used for an owned, booster or craft card; an unowned card uses 0.25.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float Alpha = 1.0f;

    public AudioClip Clip;
    public AudioSource AudioSource;

    //boolean
    public bool isBoosterCard = false;
    public bool isCraftCard = false;
    /// <summary>
    /// A second-copy card counts as owned only from two copies.
    /// </summary>
    public bool isSecondCard = false;

    public bool IsForDeck = false;

    [HideInInspector]
    public Data_Meme Meme;

    public DeckMenuDataManager DeckMenuDataManager;

    public CardUI model;

    public Canvas MyCanvas;

    void Awake()
    {
        Debug.Log("AWAKE " + gameObject.name);
        InitBehaviour();
    }

    /// <summary>
    /// Also run from Refresh while dataManager is still null, for example when Refresh comes before
    /// Awake; picture images without a sprite are hidden.
    /// </summary>
    void InitBehaviour()
    {
        dataManager = DataManager.Instance;
        AudioSource = GetComponent<AudioSource>();
        ImgPictureBack.gameObject.SetActive(ImgPictureBack.sprite != null);
        ImgPictureFront.gameObject.SetActive(ImgPictureFront.sprite != null);
    }

    public void Refresh(CardUI _cardUI)
    {
        IsPoop = _cardUI.IsPoop;
        if (isCraftCard)
        {
            // A craft card shows gold only when the player owns at least two copies of it.
            if (!PlayerDataManager.Instance.PlayerData.Collection.ContainsKey(_cardUI.Id) || PlayerDataManager.Instance.PlayerData.Collection[_cardUI.Id].Count < 2)
            {
                IsPoop = false;
            }
        }
        Refresh(_cardUI.Meme);
    }

    IEnumerator AssignAssets(Data_Meme _meme)
    {
        // Waits a frame at a time until the bundle manager has finished initialising.
        while (!TFCG_BundleManager.Instance.IsInitializedComplete)
        {
            yield return 0;
        }
        // Back, front and clip load in sequence under keys built from the id: for id 12 these are
        // "12_back", "12_front" and "12".
        yield return TFCG_BundleManager.Instance.StartCoroutine(TFCG_BundleManager.Instance.LoadAsset<Sprite>("cards_textures", _meme.Id + "_back", (Sprite sprite) =>
        {
            if (Meme == _meme) ImgPictureBack.sprite = sprite;
        }));
        yield return TFCG_BundleManager.Instance.StartCoroutine(TFCG_BundleManager.Instance.LoadAsset<Sprite>("cards_textures", _meme.Id + "_front", (Sprite sprite) =>
        {
            if (Meme == _meme) ImgPictureFront.sprite = sprite;
        }));
        yield return TFCG_BundleManager.Instance.StartCoroutine(TFCG_BundleManager.Instance.LoadAsset<AudioClip>("card_audio", _meme.Id.ToString(), (AudioClip clip) =>
        {
            if (Meme == _meme) Clip = clip;
        }));

        // The pictures are shown or hidden by whether a sprite is set now, even when the loads
        // were for an earlier card.
        ImgPictureBack.gameObject.SetActive(ImgPictureBack.sprite != null);
        ImgPictureFront.gameObject.SetActive(ImgPictureFront.sprite != null);
        if (isCraftCard && Meme == _meme)
        {
            AudioSource.clip = Clip;
        }
    }

    public void Refresh(Data_Meme _meme)
    {
        if (dataManager == null)
        {
            InitBehaviour();
        }

        // Reassigning runs the setter again, refreshing PoopObjs and the bottom sprite for the
        // current gold state.
        IsPoop = IsPoop;
        Meme = _meme;

        Id = _meme.Id;
        Name = _meme.Name;

        if (ImgBot)
        {
            ImgBot.sprite = SpsBot[isPoop ? 1 : 0];
        }

        if (dataManager != null && dataManager.UseAssetBundle)
        {
            // Loading is asynchronous, so the art and a craft card's clip appear some frames after
            // Refresh returns; a load for an earlier card is not applied.
            StartCoroutine(AssignAssets(_meme));
        }
        else
        {
            // Paths are built from the id, for id 12 "Temp/Img/Back/12_back"; a missing asset
            // leaves the sprite null.
            ImgPictureBack.sprite = Resources.Load<Sprite>("Temp/Img/Back/" + _meme.Id + "_back");
            ImgPictureFront.sprite = Resources.Load<Sprite>("Temp/Img/Front/" + _meme.Id + "_front");
            Clip = Resources.Load<AudioClip>("Temp/Sounds/" + _meme.Id);
        }
        if (isCraftCard)
        {
            AudioSource.clip = Clip;
        }

        if (LocDescribe)
        {
            // Written only when a Localize component is present; the type cases below then prefix
            // a colored, bold, localized label.
            TextDescribe.text = LocalizationManager.GetTermTranslation("CARDS/CARD_DESC_" + Id);
        }

        // typeIndex picks the border and ribbon sprites: 0 for the default type, 1 WHOOP, 2 PINATA, 3
        // TRIGGER. SpsBorder and SpsRibbon need at least 4 entries.
        int typeIndex = 0;
        switch (_meme.Type)
        {
            case e_MemeType.WHOOP:
                typeIndex = 1;
                if (TextDescribe)
                {
                    TextDescribe.text = "<color=#235FC9FF><b>" + LocalizationManager.GetTermTranslation("UI_GAME/INSTA") + " : </b></color>" + TextDescribe.text;
                }
                break;
		        case e_MemeType.PINATA:
                typeIndex = 2;
                if (TextDescribe)
                {
                    TextDescribe.text = "<color=#550B79FF><b>" + LocalizationManager.GetTermTranslation("UI_GAME/PINATA") + " : </b></color>" + TextDescribe.text;
                }
                break;
            case e_MemeType.TRIGGER:
                typeIndex = 3;
                if (TextDescribe)
                {
                    TextDescribe.text = "<color=#CB4212FF><b>" + LocalizationManager.GetTermTranslation("UI_GAME/REACT") + " : </b></color>" + TextDescribe.text;
                }
                break;
            default:
                typeIndex = 0;
                if (TextDescribe)
                {
                    TextDescribe.text = TextDescribe.text;
                }
                break;
        }

        if (ImgBorder)
        {
            // SetNativeSize resizes each image to its new sprite.
            ImgBorder.sprite = SpsBorder[typeIndex];
            ImgBorder.SetNativeSize();
        }

        if (ImgRibbon)
        {
            ImgRibbon.sprite = SpsRibbon[typeIndex];
            ImgRibbon.SetNativeSize();
        }

        // A rarity outside these four keeps the previous sprite.
        switch (_meme.Rarity)
        {
            case e_MemeRarity.COMMON:
                ImgRarity.sprite = SpsRarity[0];
                break;
            case e_MemeRarity.UNCOMMON:
                ImgRarity.sprite = SpsRarity[1];
                break;
            case e_MemeRarity.RARE:
                ImgRarity.sprite = SpsRarity[2];
                break;
            case e_MemeRarity.EPIC:
                ImgRarity.sprite = SpsRarity[3];
                break;
        }

        ImgRarity.SetNativeSize();

        if (TextDmg)
        {
            TextDmg.text = _meme.ATK.ToString();
        }
        if (TextLife)
        {
            TextLife.text = _meme.HP.ToString();
        }

        if (TextName)
        {
            TextName.text = _meme.Name;
            if (LocName)
            {
                // The localization term then supplies the displayed name in place of the raw Name.
                LocName.SetTerm("CARDS/CARD_TITLE_" + Id, null);
            }
        }
        if (CanvasGroup)
        {
            // Example: a second-copy card with one copy owned has a Count of 1, which is not above
            // 1, so it gets 0.25; with two copies it gets Alpha.
            CanvasGroup.alpha = isBoosterCard || isCraftCard
            || (PlayerDataManager.Instance.PlayerData.Collection.ContainsKey(Id) && PlayerDataManager.Instance.PlayerData.Collection[Id].Count > (isSecondCard ? 1 : 0)) ? Alpha : 0.25f;
        }
    }

    public void PlayClip()
    {
        // The clip is reassigned before playing, so a clip loaded after Refresh is still used.
        AudioSource.clip = Clip;
        AudioSource.Play();
    }
}
