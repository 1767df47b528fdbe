/*
 * Displays one card. SetCard, ResetCard and RefreshCardStats store the card data and the current
 * HP and attack, then UpdateView rebuilds the texts, stat colours, rarity, type and ribbon
 * sprites, art and sound. Art comes from Resources or, when the data manager uses asset bundles,
 * from the bundle manager asynchronously, so images and the audio clip may arrive after UpdateView
 * returns. ChangeSpriteLayer moves the listed renderers and texts onto one sorting layer and is
 * called from Awake and the IsToken setter. The attack and death views run tweens and call the
 * caller's callback when they finish; the effect view calls its callback straight away.
 */
using Root.DesignPatterns;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using UnityEngine;
using DG.Tweening;
using JetBrains.Annotations;
using TMPro;
using I2.Loc;
using GameAnalyticsSDK;
using com.adjust.sdk;

public class CardView : MonoBehaviour
{

    private DataManager dataManager;
    [Header("--- Properties ---")]
    [Space(20)]
    public static CardView m_instancePreview;

    public bool m_isPreview;

    public Data_Meme m_cardData;

    [Multiline(3)]
    public int m_nbPV;
    public int m_nbPC;

    private bool isGold;

    /// <summary>
    /// Setting the flag picks the second bottom sprite for gold and the first otherwise, and shows
    /// or hides every gold object, so SpsBot needs at least two entries.
    /// </summary>
    public bool IsGold
    {
        get => isGold;
        set
        {
            isGold = value;
            ImgBot.sprite = value ? SpsBot[1] : SpsBot[0];

            foreach (var goldObject in GoldObjects)
                goldObject.SetActive(value);
        }
    }

    /// <summary>
    /// Write-only switch: a token hides the card back and the non-token content and uses the token
    /// collider instead of the card collider; both values move the card to the Card Board 2 layer.
    /// </summary>
    public bool IsToken
    {
        set
        {
            ChangeSpriteLayer("Card Board 2");

            m_rendererCardBack.gameObject.SetActive(!value);
            m_gameObjectNotToken.SetActive(!value);
            colliderCard.enabled = !value;
            colliderToken.enabled = value;
        }
    }


    [Header("--- Object Link ---")]
    [Space(20)]
    //Anims

    public Transform m_transformContent;
    public Animation m_anim;
    public Animation m_feedBackAttack;

    //Card Board
    [Space(20)]
    public GameObject m_gameObjectNotToken;
    public List<SpriteRenderer> m_allSprites;
    public List<TextMeshPro> m_allTexts;

    public List<GameObject> GoldObjects;
    //Sprites
    public SpriteRenderer m_sprCardImgBack;
    public SpriteRenderer m_sprCardImgFront;
    public SpriteRenderer m_sprCardRarity;
    public SpriteRenderer m_sprCardType;
    public SpriteRenderer m_sprCardRibbon;

    public SpriteRenderer ImgBot;

    //Texts
    [Space(20)]
    public TextMeshPro m_textName;
    public Localize m_locName;
    public TextMeshPro m_textDetails;
    public Localize m_locDetails;
    public TextMeshPro m_textLife;
    public TextMeshPro m_textDamage;
    public TextMeshPro m_textDamageTaken;
    public TextMeshPro m_textHealTaken;
    public TextMeshPro m_textDamageRefresh;
    public TextMeshPro m_textLifeRefresh;

    //Box Collider
    [Space(20)]
    public BoxCollider colliderCard;
    public BoxCollider colliderToken;

    public GameObject EffectGlow;

    //Shadow
    public bool shadow;
    public MeshRenderer[] shadowsR;

    public SpriteRenderer m_rendererCardBack;

    CardTempScript cardTemp;

    [Space(20)]
    public string SortingLayerName = "Card 0";

    [Space(20)]
    public Sprite[] m_possibleSpriteRarity = new Sprite[4];
    public Sprite[] m_possibleSpriteType = new Sprite[4];
    public Sprite[] m_possibleSpriteRibbon = new Sprite[4];
    public Sprite[] SpsBot = new Sprite[2];

    public GameObject goParticule;

    AudioSource AudioSource;
    /// <summary>
    /// Holds the card's sound, filled from Resources in UpdateView or later by the bundle load;
    /// PlayClip copies it onto the audio source.
    /// </summary>
    AudioClip clip;
    public AudioClip ClipPoop;

    /// <summary>
    /// Changes the card back renderer only when the flag differs: true casts two-sided shadows,
    /// false turns them off.
    /// </summary>
    internal void ActivateShadow(bool _value)
    {
        if (shadow != _value)
        {
            shadow = _value;
            m_rendererCardBack.shadowCastingMode = shadow ? UnityEngine.Rendering.ShadowCastingMode.TwoSided : UnityEngine.Rendering.ShadowCastingMode.Off;
        }
    }


    [Header("GAF")]
    public FeedBackBehaviourGAF FeedBackBehaviourGAF;

    /// <summary>
    /// Fetches the data manager and audio source before choosing the layer: a preview registers
    /// itself as the shared preview and uses Card Preview, other cards use Card Draw.
    /// </summary>
    void Awake()
    {
        InitBehaviour();

        if (m_isPreview)
        {
            m_instancePreview = this;

            ChangeSpriteLayer("Card Preview");
        }
        else
        {
            ChangeSpriteLayer("Card Draw");
        }
    }

    void InitBehaviour()
    {
        dataManager = DataManager.Instance;
        AudioSource = GetComponent<AudioSource>();
    }

    public void UpdateView()
    {
        // Runs setup here when UpdateView is reached before Awake has filled the data manager.
        if (dataManager == null)
        {
            InitBehaviour();
        }
        //Texts
        m_textName.text = m_cardData.Name;
        m_locName.SetTerm("CARDS/CARD_TITLE_" + m_cardData.Id);

        // Maps rarity to an index into m_possibleSpriteRarity; unlisted rarities use 0, the same
        // as COMMON.
        int rarity = 0;
        switch (m_cardData.Rarity)
        {
            case e_MemeRarity.COMMON: rarity = 0; break;
            case e_MemeRarity.UNCOMMON: rarity = 1; break;
            case e_MemeRarity.RARE: rarity = 2; break;
            case e_MemeRarity.EPIC: rarity = 3; break;
            default: rarity = 0; break;
        }

        // Non-NORMAL types get their type name in bold before the description; WHOOP, PINATA and
        // TRIGGER then also get a coloured, localized label prepended below.
        m_textDetails.text = m_cardData.Type == e_MemeType.NORMAL ? m_cardData.Description : "<b>" + m_cardData.Type.ToString() + "</b> : " + m_cardData.Description;
        m_locDetails.SetTerm("CARDS/CARD_DESC_" + m_cardData.Id);

        // For example, PINATA gives 2 and puts the translated UI_GAME/PINATA label in front of the
        // text built above; NORMAL and any other type give 0.
        int type = 0;
        switch (m_cardData.Type)
        {
            case e_MemeType.WHOOP:
                type = 1;
                m_textDetails.text = "<color=#235FC9FF><b>" + LocalizationManager.GetTermTranslation("UI_GAME/INSTA") + " : </b></color>" + m_textDetails.text + ""; break;
            case e_MemeType.PINATA:
                type = 2;
                m_textDetails.text = "<color=#550B79FF><b>" + LocalizationManager.GetTermTranslation("UI_GAME/PINATA") + " : </b></color>" + m_textDetails.text + ""; break;
            case e_MemeType.TRIGGER:
                type = 3;
                m_textDetails.text = "<color=#CB4212FF><b>" + LocalizationManager.GetTermTranslation("UI_GAME/REACT") + " : </b></color>" + m_textDetails.text + ""; break;
            default:
                type = 0; m_textDetails.text = m_textDetails.text + ""; break;
        }

        m_textDamage.text = m_nbPC.ToString();
        m_textLife.text = m_nbPV.ToString();

        if (m_cardData)
        {
            // Green above the base value, red below, white when equal: with base HP 3, a value of
            // 5 shows green, 2 red and 3 white; attack follows the same rule.
            if (m_nbPV > m_cardData.HP)
            {
                m_textLife.color = Color.green;
            }
            else
            {
                m_textLife.color = m_nbPV != m_cardData.HP ? Color.red : Color.white;
            }


            if (m_nbPC > m_cardData.ATK)
            {
                m_textDamage.color = Color.green;
            }
            else
            {
                m_textDamage.color = m_nbPC != m_cardData.ATK ? Color.red : Color.white;
            }
        }

        Sprite spriteBack = null;
        Sprite spriteFront = null;

        // In bundle mode art and sound load asynchronously, so the clip assigned below is still
        // the previous one until the load completes; otherwise both are loaded synchronously from
        // Resources by card id.
        if (dataManager != null && dataManager.UseAssetBundle)
        {
            StartCoroutine(AssignAssets(m_cardData));
        }
        else
        {
            spriteBack = Resources.Load<Sprite>($"Temp/Img/Back/{m_cardData.Id}_back");
            spriteFront = Resources.Load<Sprite>($"Temp/Img/Front/{m_cardData.Id}_front");

            clip = Resources.Load<AudioClip>($"Temp/Sounds/{m_cardData.Id}");

            m_sprCardImgBack.sprite = spriteBack;
            m_sprCardImgFront.sprite = spriteFront;
        }
        if (AudioSource)
        {
            AudioSource.clip = clip;
        }

        m_sprCardRarity.sprite = m_possibleSpriteRarity[rarity];
        m_sprCardType.sprite = m_possibleSpriteType[type];
        m_sprCardRibbon.sprite = m_possibleSpriteRibbon[type];
    }


    private IEnumerator AssignAssets(Data_Meme _cardData)
    {
        // Checks once per frame until the bundle manager reports initialization complete.
        while (!TFCG_BundleManager.Instance.IsInitializedComplete)
        {
            yield return 0;
        }

        // Loads run on the bundle manager, so they continue even if this card is disabled;
        // callbacks check the renderer still exists and the view still shows this card.
        TFCG_BundleManager.Instance.StartCoroutine(TFCG_BundleManager.Instance.LoadAsset<Sprite>("cards_textures", _cardData.Id + "_back", (Sprite sprite) =>
        {
            if (m_sprCardImgBack != null && sprite != null && this.m_cardData == _cardData)
            {
                m_sprCardImgBack.sprite = sprite;
            }
        }));


        TFCG_BundleManager.Instance.StartCoroutine(TFCG_BundleManager.Instance.LoadAsset<Sprite>("cards_textures", _cardData.Id + "_front", (Sprite sprite) =>
        {
            if (m_sprCardImgFront != null && sprite != null && this.m_cardData == _cardData)
            {
                m_sprCardImgFront.sprite = sprite;
            }
        }));

        TFCG_BundleManager.Instance.StartCoroutine(TFCG_BundleManager.Instance.LoadAsset<AudioClip>("card_audio", _cardData.Id.ToString(), (AudioClip Clip) =>
        {
            if (Clip && this.m_cardData == _cardData)
            {
                clip = Clip;
            }
        }));
    }
    /// <summary>
    /// A null sprite clears the material's texture and makes its colour fully transparent black; a
    /// sprite supplies its texture with a white tint.
    /// </summary>
    void ApplyCardTexture(Sprite _texture, Material _material)
    {
        _material.mainTexture = _texture != null ? _texture.texture : null;
        _material.color = (_texture != null) ? Color.white : new Color(0f, 0f, 0f, 0f);
    }


    public CardTempScript GetCardTemp()
    {
        return cardTemp;
    }
    public void AttackView(BoardManager.CallBackAttack _callBack, BoardTemp _fighter, BoardTemp _targedMeme, PlayerTemp _targetedPlayer)
    {
        // Lunges 1.5 units up for owner 0 or down for other owners over 0.1s; the second tween
        // starts after that 0.1s, returns to Y 0 over 0.75s, then passes the same fighter and
        // targets to _callBack.
        transform.DOLocalMoveY(cardTemp.ownerID != 0 ? -1.5f : 1.5f, 0.1f).SetEase(Ease.InSine).OnComplete(() =>
        {
            // The attack effect plays only when owner 0 attacks a meme card.
            if (_fighter.card.ownerID == 0 && _targedMeme.card != null)
            {
                FeedBackBehaviourGAF.CreateEffect((int)FeedBackBehaviourGAF.e_ElemGAF.ATTACK);
            }
        });

        transform.DOLocalMoveY(0, 0.75f).SetDelay(0.1f).OnComplete(() =>
        {
            _callBack(_fighter, _targedMeme, _targetedPlayer);
        });
    }
    public void DeathView(CardTempScript.CallBackDeath _callBack)
    {
        // Waits 1s, shrinks to zero over 0.5s, then runs _callBack.
        transform.DOScale(0, 0.5f).OnComplete(() =>
        {
            _callBack();
        }).SetDelay(1);
    }
    public void TakeDamageView()
    {
        // Two yoyo loops scale the life text to 2 over 0.25s and back again, 0.5s in total.
        m_textLife.transform.DOScale(2, 0.25f).SetLoops(2, LoopType.Yoyo);
    }
    public void EffectView(A_Effect.CallBackEffect _callBack)
    {
        // Starts the WHOOP or TRIGGER effect; _callBack runs immediately afterwards without
        // waiting for the effect to finish.
        if (cardTemp.card.Type == e_MemeType.WHOOP)
        {
            FeedBackBehaviourGAF.CreateEffect((int)FeedBackBehaviourGAF.e_ElemGAF.WHOOP);
        }

        if (cardTemp.card.Type == e_MemeType.TRIGGER)
        {
            FeedBackBehaviourGAF.CreateEffect((int)FeedBackBehaviourGAF.e_ElemGAF.TRIGGER);
        }
        _callBack();
    }

    public void SetCard(CardTempScript _card)
    {
        cardTemp = _card;
        m_cardData = _card.card;
        // Takes the gold flag from the view attached to _card; the setter reapplies the gold
        // sprite and objects even when the value is unchanged.
        IsGold = _card.cardView.IsGold;
        m_nbPV = _card.hp;
        m_nbPC = _card.dmg;
        UpdateView();
    }
    /// <summary>
    /// Restores base HP and attack; non-preview cards also return to local origin with no rotation
    /// and unit scale.
    /// </summary>
    public void ResetCard()
    {
        if (m_isPreview == false)
        {
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
            transform.localScale = Vector3.one;
        }
        m_nbPV = m_cardData.HP;
        m_nbPC = m_cardData.ATK;

        UpdateView();
    }
    public void RefreshCardStats(int _dmg, int _hp)
    {
        m_nbPV = _hp;
        m_nbPC = _dmg;
        UpdateView();
    }
    public void ChangeSpriteLayer(string _sortingLayerName = "Card Draw")
    {
        if (SortingLayerName == _sortingLayerName)
            return;

        // The glow is shown only on the Card Selected layer.
        if (_sortingLayerName == "Card Selected" && EffectGlow)
        {
            EffectGlow.SetActive(true);
        }
        else if (EffectGlow)
        {
            EffectGlow.SetActive(false);
        }

        SortingLayerName = _sortingLayerName;
        FeedBackBehaviourGAF.SortingLayerName = SortingLayerName;

        int id = 0;

        foreach (SpriteRenderer spriteRend in m_allSprites)
        {
            spriteRend.sortingLayerName = _sortingLayerName;
            // Texts take the layer ID read from the last sprite renderer, so if m_allSprites is
            // empty they get ID 0.
            id = spriteRend.sortingLayerID;
        }

        foreach (TextMeshPro text in m_allTexts)
        {
            text.sortingLayerID = id;
        }

        m_textDamage.sortingLayerID = id;
        m_textLife.sortingLayerID = id;
        m_textName.sortingLayerID = id;
        m_textDetails.sortingLayerID = id;

        // The three feedback texts are optional and skipped when unassigned.
        if (m_textDamageTaken)
            m_textDamageTaken.sortingLayerID = id;
        if (m_textDamageRefresh)
            m_textDamageRefresh.sortingLayerID = id;
        if (m_textLifeRefresh)
            m_textLifeRefresh.sortingLayerID = id;
    }

    public void FeedBackText(int _value, int index = 0, string textSupl = "")
    {
        TextMeshPro nextText = m_textDamageTaken;
        // index picks the text: -1 heal, 0 damage taken, 1 damage refresh, 2 life refresh; any
        // other value keeps damage taken. For example textSupl "+" with value 3 shows +3.
        switch (index)
        {
            case -1:
                nextText = m_textHealTaken;
                break;
            case 0:
                nextText = m_textDamageTaken;
                break;
            case 1:
                nextText = m_textDamageRefresh;
                break;
            case 2:
                nextText = m_textLifeRefresh;
                break;
        }

        nextText.text = textSupl + _value.ToString();
        // Toggling off then on re-enables the object even if it was already active, so anything
        // that runs on enable starts again.
        nextText.gameObject.SetActive(false);
        nextText.gameObject.SetActive(true);
    }
    void FeedBackRefreshATK(int _value)
    {
    }

    public void PlayClip()
    {
        if (AudioSource)
        {
            // Reassigns the clip first because a bundle load may have replaced it after UpdateView
            // last set the source.
            AudioSource.clip = clip;
            AudioSource.Play();
        }
    }

    public void TestChelou()
    {
        // Plays the PUTPOOP effect for gold cards and PUT otherwise.
        FeedBackBehaviourGAF.CreateEffect(IsGold ? (int)FeedBackBehaviourGAF.e_ElemGAF.PUTPOOP : (int)FeedBackBehaviourGAF.e_ElemGAF.PUT);
    }
}
