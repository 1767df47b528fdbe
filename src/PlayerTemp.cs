/*
 * Holds one player's match state: hit points and rage points, and references to that player's
 * deck, hand and board managers. Assigning HP or RP always redraws the HP text, rage gauge, halo
 * and avatar mood through the property setters. TakeDamage and ReceiveHeal hand negative amounts
 * to each other, fire card triggers through RoundManager and play feedback tweens. Drawing runs as
 * a coroutine that deals from the top of the deck and applies fatigue damage when the deck is
 * empty. Most branches split on id: only id 0 gets tutorial messages, shakes and rage bullets,
 * while id 1 gains rage at once. ComputeHash folds deck, hand, board, HP and RP into one int.
 */
using Root.DesignPatterns;
using Root.Utils.UnityGui;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerTemp : MonoBehaviour, IDamageable
{
    #region Variables

    public AudioClip ClipRageGain;
    public AudioClip ClipRageMax;
    public AudioClip ClipTakeDamage;

    /// <summary>
    /// Lowered by one on each successful PlayCard; nothing in this class raises or resets it.
    /// </summary>
    public int nbCardPlayable = 0;

    /// <summary>
    /// ID of the Player
    /// </summary>
    public int id;

    /// <summary>
    /// How many points get you to death
    /// </summary>
    private int hp;
    /// <summary>
    /// The setter calls RefreshHP on every assignment, including the one in Awake, so textHP must
    /// be assigned before the component wakes.
    /// </summary>
    public int HP
    {
        get { return hp; }
        set
        {
            hp = value;
            RefreshHP();
        }
    }

    /// <summary>
    /// How many points you have
    /// </summary>
    private int rp;
    /// <summary>
    /// The setter calls RefreshRP on every assignment, so HaloRage is needed from Awake on, and
    /// RageButton as well when id is 0; AddRP can assign twice in one call, once with the raw sum
    /// and once with the clamped value.
    /// </summary>
    public int RP
    {
        get { return rp; }
        set
        {
            rp = value;
            RefreshRP();
        }
    }

    public PlayerDeckManager deck;

    public PlayerHandManager hand;

    public PlayerBoardManager board;

    public TextMeshProUGUI textName;

    public TextMeshProUGUI textHP;
    public Image imageRP;

    public CardTempScript cardPlaced;

    public GameObject HaloRage;

    [Header("FeedBack")]
    public RefreshFeedBack FeedBackDamages;

    public TextMeshProUGUI TextFeedBackDamages;
    public RefreshFeedBack FeedBackHeal;
    public TextMeshProUGUI TextFeedBackHeal;

    [Header("RageButton")] public Button RageButton;
    public Sprite[] SpsRageButton;

    /// <summary>
    /// Hidden from the inspector, so it must be set in code before HP reaches 0, RP reaches exactly
    /// 100 or a rage bullet spawns, since RefreshHP, RefreshRP and PopRageBullet read it.
    /// </summary>
    [HideInInspector] public AvatarBehaviour AvatarBehaviour;
    public GameObject GoCardDeath;

    #endregion Variables

    private void Awake()
    {
        // Falls back to 20 HP and 0 rage only when no global data set is loaded; every other
        // method indexes GlobalDataSets[0] with no such check.
        HP = (DataManager.Instance.GlobalDataSets.Count <= 0) ? 20 : DataManager.Instance.GlobalDataSets[0].Player_StartHp;

        RP = ( DataManager.Instance.GlobalDataSets.Count  <= 0) ? 0  : DataManager.Instance.GlobalDataSets[0].Player_StartRage;
    }

    #region FirstBlood

    /// <summary>
    /// Deals three opening cards, each built from deck.GetCardAt(0), with ownerID fixed at 0, then
    /// tweens them in with starts staggered by 0.5 s each (0, 0.5 and 1.0 s).
    /// </summary>
    public void FirstBlood()
    {
        for (int i = 0; i < 3; i++)
        {
            float delay = 0.5f * i;
            var go = Instantiate(hand.prefabHandCard, hand.transform);
            var card = go.GetComponent<CardTempScript>();

            card.ownerID = 0;
            card.Init(deck.GetCardAt(0));

            Dto.Deck currentDeck = deck.Deck;

            // A card is gold only while its entry in the deck DTO still has GoldCount above zero,
            // and each gold deal uses one up; with GoldCount 1 and two deals of the same id, the
            // first is gold and the second is not.
            if ((currentDeck != null) && (currentDeck.Cards.ContainsKey(card.id)) && (currentDeck.Cards[card.id].GoldCount > 0))
            {
                currentDeck.Cards[card.id].GoldCount--;
                card.cardView.IsGold = true;
            }
            else
            {
                card.cardView.IsGold = false;
            }

            go.transform.localScale = Vector3.one;
            // Spawn pose is local to the hand transform; the tweens below then move it in world
            // space.
            go.transform.localPosition = new Vector3(7.8f, 19.25f, 1.4f);
            go.transform.localRotation = Quaternion.Euler(-6.3f, -53f, -52f);

            // World x of (i - 1) * 2 lays the three cards out at -2, 0 and 2.
            go.transform.DOMove(new Vector3((i - 1) * 2,
                -0.75f,
                -10.5f),
                1).SetDelay(delay);

            go.transform.DORotate(Vector3.zero, 1).SetDelay(delay);
            go.transform.DOScale(Vector3.one, 1).SetDelay(delay);

            // cardView.shadowsR must hold at least two entries.
            card.cardView.shadowsR[0].gameObject.SetActive(true);
            card.cardView.shadowsR[1].gameObject.SetActive(true);

            SoundManager.Instance.AudioFx.PlayOneShot(hand.DrawClip);

            hand.cards.Add(card);
        }
    }

    /// <summary>
    /// Moves the chosen hand card into board slot 1 as a token; RemoveAt shifts the later hand
    /// cards down one index.
    /// </summary>
    public void PlayFirstBlood(int _handIndex)
    {
        var card = hand.cards[_handIndex];
        hand.cards.RemoveAt(_handIndex);

        // Setting parent directly keeps the card's world position, so for id 0 the DOLocalMove to
        // zero slides it from the hand into the slot instead of snapping.
        card.transform.parent = board.boardPlacements[1].transform;
        board.boardPlacements[1].card = card;
        card.boardID = 1;
        card.cardView.IsToken = true;

        if (id == 0)
        {
            card.transform.DOLocalMove(Vector3.zero, 1);
            card.transform.DOLocalRotate(new Vector3(0, -180, 0), 1);
            card.transform.DOScale(Vector3.one, 1);

            foreach (var handCard in hand.cards)
            {
                // For id 0 the remaining hand cards slide down to world y -10, keeping their x and
                // z.
                handCard.transform.DOMove(new Vector3(handCard.transform.position.x, -10, handCard.transform.position.z), 1);
            }
        }
        else
        {
            card.transform.localPosition = Vector3.zero;
            card.transform.localEulerAngles = new Vector3(0, -180, 0);
            card.transform.localScale = Vector3.one;
        }


        if (id == 1)
        {
            // Only id 1 rebuilds its hand view here.
            hand.handView.UpdateView();
        }
    }

    #endregion FirstBlood

    #region Draw

    /// <summary>
    /// Returns at once; the cards arrive over later frames, so the hand has not yet changed when
    /// this returns.
    /// </summary>
    public void Draw(int _nbCard = 1)
    {
        StartCoroutine(DelayedDraw(_nbCard));
    }

    public IEnumerator DelayedDraw( int _nbCard)
    {
        
        for (int i = 0; i < _nbCard; i++)
        {
            if (deck.cards.Count > 0)
            {
                Data_Meme card = deck.GetCardAt(0);

                hand.Draw(card);

                // Tutorial tips after a draw appear only for id 0 and never during the FIRST_BLOOD
                // phase.
                if( id == 0 && RoundManager.Instance.currentPhase != RoundManager.e_GamePhase.FIRST_BLOOD )
                {
                    // Fires once, when the hand holds 5 or more cards after the draw.
                    if( hand.cards.Count >= 5 
                        && PlayerDataManager.Instance.IsTutoDone == false 
                        && PlayerDataManager.Instance.IsTutoHandFullDone == false )
                    {
                        PlayerDataManager.Instance.TrackMilestone("tutorialStep_optional_HAND_FULL");
                        TutorialManager.instance.ShowShopKeeperMessage("TUTO/HAND_FULL_1", TutorialManager.e_ShopKeeperState.NORMAL, true );
                        
                        // Waits until Time.timeScale is nonzero again, so the second message is
                        // shown only after time resumes.
                        while( Time.timeScale == 0 )
                        {
                            yield return 0;
                        }

                        TutorialManager.instance.ShowShopKeeperMessage("TUTO/HAND_FULL_2", TutorialManager.e_ShopKeeperState.NORMAL, true );

                        PlayerDataManager.Instance.IsTutoHandFullDone = true;
                    }

                    // This else-if chain shows at most one type tip per drawn card, each after a 1
                    // s wait and only once, guarded by its own flag.
                    if( ( PlayerDataManager.Instance.IsTutoDone == false ) && ( PlayerDataManager.Instance.IsTutoDrawPinataDone == false )
                        && ( card.Type == e_MemeType.PINATA ) )
                    {
                        yield return new WaitForSeconds( 1.0f );
                        PlayerDataManager.Instance.TrackMilestone("tutorialStep_optionalOrder_PINATA");
                        TutorialManager.instance.ShowShopKeeperMessage("TUTO/DRAW_PINATA", TutorialManager.e_ShopKeeperState.NORMAL, true );
                        PlayerDataManager.Instance.IsTutoDrawPinataDone = true;
                    }
                    else if( ( PlayerDataManager.Instance.IsTutoDone == false ) && ( PlayerDataManager.Instance.IsTutoDrawTriggerDone == false )
                        && ( card.Type == e_MemeType.TRIGGER ) )
                    {
                        yield return new WaitForSeconds( 1.0f );
                        PlayerDataManager.Instance.TrackMilestone("tutorialStep_optionalOrder_TRIGGER");
                        TutorialManager.instance.ShowShopKeeperMessage("TUTO/DRAW_TRIGGER", TutorialManager.e_ShopKeeperState.NORMAL, true );
                        PlayerDataManager.Instance.IsTutoDrawTriggerDone = true;
                    }
                    else if( ( PlayerDataManager.Instance.IsTutoDone == false ) && ( PlayerDataManager.Instance.IsTutoDrawWhoopDone == false )
                        && ( card.Type == e_MemeType.WHOOP ) )
                    {
                        yield return new WaitForSeconds( 1.0f );
                        PlayerDataManager.Instance.TrackMilestone("tutorialStep_optionalOrder_WHOOP");
                        TutorialManager.instance.ShowShopKeeperMessage("TUTO/DRAW_WHOOP", TutorialManager.e_ShopKeeperState.NORMAL, true );
                        PlayerDataManager.Instance.IsTutoDrawWhoopDone = true;
                    }

                }
            }
            else if (deck.cards.Count <= 0)
            {
                if( ( PlayerDataManager.Instance.IsTutoDone == false ) && ( PlayerDataManager.Instance.IsTutoOutOfCardDone == false ) && ( id == 0 ) )
                {
                    PlayerDataManager.Instance.TrackMilestone("tutorialStep_optional_OUT_OF_CARD");
                    TutorialManager.instance.ShowShopKeeperMessage("TUTO/OUT_OF_CARD_1", TutorialManager.e_ShopKeeperState.ANGRY, true );
                    
                    while( Time.timeScale == 0 )
                    {
                        yield return 0;
                    }

                    TutorialManager.instance.ShowShopKeeperMessage("TUTO/OUT_OF_CARD_2", TutorialManager.e_ShopKeeperState.NORMAL, true );
                    
                    while( Time.timeScale == 0 )
                    {
                        yield return 0;
                    }

                    TutorialManager.instance.ShowShopKeeperMessage("TUTO/OUT_OF_CARD_2", TutorialManager.e_ShopKeeperState.ANGRY, true );

                    PlayerDataManager.Instance.IsTutoOutOfCardDone = true;
                }
                if (id == 0)
                {
                    // For id 0 a death card tweens to the screen centre, stays for 2 s, then is
                    // destroyed before the damage lands.
                    var cardDeath = Instantiate(GoCardDeath);
                    cardDeath.transform.DOMove(new Vector3(0, 0, -12.5f), 1);
                    cardDeath.transform.DORotate(Vector3.zero, 1);

                    yield return new WaitForSeconds(2);

                    Destroy(cardDeath);
                }
						

                TakeDamage(DataManager.Instance.GlobalDataSets[0].Player_Fatigue_Damage);
            }

            // Waits 1 s between draws but not after the last, so Draw(3) adds two pauses besides
            // any tutorial or fatigue waits.
            if (i + 1 < _nbCard) yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Bypasses the deck, looking the meme up by _id in DataManager.Memes, and does nothing when
    /// the hand already holds GlobalGameData.HandMaxCard cards.
    /// </summary>
    public void DrawSpecific(int _id)
    {
        if (hand.cards.Count < GlobalGameData.HandMaxCard)
            hand.Draw(DataManager.Instance.Memes[_id]);
    }

    #endregion Draw

    #region Destroyed and Discaded messing

    public void ResetDestroyedAndDiscaded()
    {
        NbMemeDestroyed.Clear();
        NbMemeDiscarded.Clear();

    }

    #endregion Destroyed and Discaded messing

    /// <summary>
    /// Returns false with nothing changed when no card is found at _handIndex; otherwise records
    /// the card, notifies RoundManager, places it on the board, relays out the hand and lowers
    /// nbCardPlayable.
    /// </summary>
    public bool PlayCard(int _handIndex, int _boardIndex)
    {
        CardTempScript card = hand.TakeCardFromHandAt(_handIndex);

        if (card == null) return false;
        
        cardPlaced = card;
        RoundManager.Instance.HasPlayedCard();
        board.AddCardAtIndex(card.gameObject, _boardIndex);
        hand.UpdateHand();
        nbCardPlayable--;

        return true;
    }

    /// <summary>
    /// Sets the sad mood at 0 HP or below; nothing here changes the mood back if HP rises again.
    /// </summary>
    public void RefreshHP()
    {
        textHP.text = HP.ToString();
        if( HP <= 0 )
        {
            AvatarBehaviour.Mood = AvatarBehaviour.Face_Mood.SAD;
        }
    }

    /// <summary>
    /// Shows two rage-meter messages separated by a wait for Time.timeScale to become nonzero, then
    /// marks that step done.
    /// </summary>
    private IEnumerator TutoRagemeter()
    {
        PlayerDataManager.Instance.TrackMilestone("tutorialStep_optionalOrder_RAGEMETER");
        TutorialManager.instance.ShowShopKeeperMessage("TUTO/RAGEMETER_1", TutorialManager.e_ShopKeeperState.HAPPY, true );

        while( Time.timeScale == 0 )
        {
            yield return 0;
        }

        TutorialManager.instance.ShowShopKeeperMessage("TUTO/RAGEMETER_2", TutorialManager.e_ShopKeeperState.ANGRY, true );

        PlayerDataManager.Instance.IsTutoRageMeterDone = true;
    }

    /// <summary>
    /// The max-rage sound uses a fixed threshold of 100 and the RP from before the add, so it plays
    /// only for id 0 when a gain crosses 100 from below; RP 90 plus 25 plays it, RP 100 plus 5 does
    /// not.
    /// </summary>
    public void AddRP(int _rpToAdd)
    {
        if( ( RP < 100 ) && ( RP + _rpToAdd >= 100 ) && ( id == 0 ) )
        {
            SoundManager.Instance.AudioFx.PlayOneShot(ClipRageMax);

            if( ( PlayerDataManager.Instance.IsTutoDone == false ) && ( PlayerDataManager.Instance.IsTutoRageMeterDone == false )
                && ( id == 0 ) )
            {
                StartCoroutine( TutoRagemeter() );
            }
        }
			
        // The raw sum is assigned and redrawn first, then clamped into 0..Player_MaxRage; RP 10
        // plus -30 becomes -20 and then 0.
        RP += _rpToAdd;
			
        if (RP >= DataManager.Instance.GlobalDataSets[0].Player_MaxRage)
        {
            RP = DataManager.Instance.GlobalDataSets[0].Player_MaxRage;
        }
        else if (RP < 0)
        {
            RP = 0;
        }
    }

    public void PlaySoundRP()
    {
        SoundManager.Instance.AudioFx.PlayOneShot(ClipRageGain);
    }

    public void RefreshRP()
    {
        // Offline the gauge divides by 100, online by Player_MaxRage; RP 50 with a maximum of 200
        // fills 0.5 offline and 0.25 online.
        imageRP.fillAmount = ((!Online.IsOnline) ? RP / 100f : (float)RP / DataManager.Instance.GlobalDataSets[0].Player_MaxRage);

        // Halo and rage mood turn on only at exactly 100; any other value turns them off, but only
        // if the halo was showing.
        if (RP == 100)
        {
            HaloRage.SetActive(true);
            AvatarBehaviour.Mood = AvatarBehaviour.Face_Mood.RAGE;
        }
        else if (HaloRage.activeSelf)
        {
            HaloRage.SetActive(false);
            AvatarBehaviour.Mood = AvatarBehaviour.Face_Mood.NORMAL;
        }

        if (id == 0)
        {
            // Integer division picks the sprite: 0 to 24 gives 0, 25 to 49 gives 1, and 100 gives
            // 4, so RP from 0 to 100 needs five sprites.
            RageButton.image.sprite = SpsRageButton[RP / 25];
            RageButton.transform.DOScale(1.1f, 0.05f).SetLoops(2, LoopType.Yoyo);
        }
    }

    /// <summary>
    /// Runs in place of lethal damage to id 0 during the tutorial: two messages, then a 10 HP heal.
    /// </summary>
    private IEnumerator NewChance()
    {
        PlayerDataManager.Instance.TrackMilestone( "tutorialStep_optional_FAIL" );
        TutorialManager.instance.ShowShopKeeperMessage("TUTO/FAIL_1", TutorialManager.e_ShopKeeperState.HAPPY, true );

        while( Time.timeScale == 0 )
        {
            yield return 0;
        }

        TutorialManager.instance.ShowShopKeeperMessage("TUTO/FAIL_2", TutorialManager.e_ShopKeeperState.HAPPY, true );
        ReceiveHeal( 10 );
    }

    /// <summary>
    /// Zero does nothing and returns 0; a negative amount becomes a heal of its size; otherwise
    /// returns the amount applied, or 0 when the tutorial spares id 0.
    /// </summary>
    public int TakeDamage(int _damageAmount, CardTempScript _cardSource = null)
    {
        if (_damageAmount == 0)
            return 0;

        if (_damageAmount < 0)
            return ReceiveHeal(-_damageAmount, _cardSource);

        // For id 0 the lethal hit is dropped and NewChance heals instead; for id 1 the win message
        // is shown and the damage still lands.
        if(  ( HP - _damageAmount <= 0 ) && ( id == 0 ) && ( PlayerDataManager.Instance.IsTutoDone == false ) )
        {
            StartCoroutine( NewChance() );
            return 0;
        }
        else if( ( HP - _damageAmount <= 0 ) && ( id == 1 ) && ( PlayerDataManager.Instance.IsTutoDone == false ) )
        {
            PlayerDataManager.Instance.TrackMilestone( "tutorialStep_004_WIN" );
            TutorialManager.instance.ShowShopKeeperMessage("TUTO/WIN", TutorialManager.e_ShopKeeperState.ANGRY, false );
        }

        // Calling OnEnable directly replays the damage feedback without toggling the object.
        FeedBackDamages.OnEnable();
        TextFeedBackDamages.text = (-_damageAmount).ToString();

        // Id 0 gains rage through four delayed bullets, each adding Player_RageGain_OnDirectDamage
        // / 4 with integer division, so a gain of 10 yields 2 per bullet and 8 in all; other ids
        // gain the full amount at once.
        if (id == 0)
        {
            StartCoroutine(PopRageBullet());
        }
        else
        {
            PlaySoundRP();
            AddRP(DataManager.Instance.GlobalDataSets[0].Player_RageGain_OnDirectDamage);
        }

        // Not clamped, so HP can go below zero, and OnDeath runs on every later hit while HP stays
        // at or under 0.
        HP -= _damageAmount;

        // Runs after HP is lowered, so triggered card effects see the new value.
        OnTakeDamage(_cardSource);

        // Scales the HP text to zero, then pops it back to 1 with an elastic ease over 0.5 s.
        textHP.transform.localScale = Vector3.zero;

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(textHP.transform.DOScale(1, 0.5f).SetEase(Ease.OutElastic));

        if (id == 0)
        {
            Camera.main.DOShakePosition(0.25f, new Vector2(1, 1), 100, 180, true);
        }
        if (HP <= 0)
        {
            OnDeath();
        }

        return _damageAmount;
    }

    /// <summary>
    /// Spawns four rage FX 0.25 s apart near the avatar, each flying to RoundManager's rage button
    /// and adding its share of rage when its 1 s vertical tween completes, before the 1.1 s
    /// destroy.
    /// </summary>
    private IEnumerator PopRageBullet()
    {
        if( ( PlayerDataManager.Instance.IsTutoDone == false ) && ( PlayerDataManager.Instance.IsTutoRageDone == false )
            && ( id == 0 ) )
        {
            PlayerDataManager.Instance.TrackMilestone("tutorialStep_optionalOrder_RAGE");
            TutorialManager.instance.ShowShopKeeperMessage("TUTO/RAGE", TutorialManager.e_ShopKeeperState.NORMAL, true );

            PlayerDataManager.Instance.IsTutoRageDone = true;
        }

        for (int i = 0; i < 4; ++i)
        {
            // X and y come from two separate unit-circle samples, so the offset lies within the
            // square from -1 to 1 on each axis.
            var position = new Vector3(Random.insideUnitCircle.x, Random.insideUnitCircle.y) +
                           AvatarBehaviour.transform.position;
            position = new Vector3(position.x, position.y, 0);

            var go = Instantiate(Resources.Load<GameObject>("Prefab/FX/RagePoints"), position, Quaternion.identity);

            Destroy(go, 1.1f);

            var dest = RoundManager.Instance.buttonRage.transform.position;
            dest.z = -1;

            // The x path overshoots to a random point up to 5 units either side for 0.5 s, then
            // eases back onto the button for the next 0.5 s.
            go.transform.DOMoveX(dest.x + Random.Range(-5f, 5f), 0.5f).SetEase(Ease.OutCirc);
            go.transform.DOMoveX(dest.x, 0.5f).SetEase(Ease.InCirc).SetDelay(0.5f);
            go.transform.DOMoveY(dest.y, 1f).SetEase(Ease.OutSine)
                .OnComplete(() =>
                {
                    AddRP(DataManager.Instance.GlobalDataSets[0].Player_RageGain_OnDirectDamage / 4);
                });

            PlaySoundRP();

            go.transform.DOScale(Vector3.zero, 2f).SetEase(Ease.OutSine);


            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Mirrors TakeDamage for zero and negative amounts; HP is capped at Player_StartHp and the
    /// requested amount is returned, so HP 18 healed by 5 with a start of 20 ends at 20 and still
    /// returns 5.
    /// </summary>
    public int ReceiveHeal(int _healAmount, CardTempScript _cardSource = null)
    {
        if (_healAmount == 0)
            return 0;

        if (_healAmount < 0)
            return TakeDamage(-_healAmount, _cardSource);

        FeedBackHeal.OnEnable();
        TextFeedBackHeal.text = "+" + _healAmount.ToString();
        HP = Mathf.Clamp(HP + _healAmount, 0, DataManager.Instance.GlobalDataSets[0].Player_StartHp);

        OnRecieveHeal(_cardSource);

        textHP.transform.localScale = Vector3.zero;

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(textHP.transform.DOScale(1, 0.5f).SetEase(Ease.OutElastic));
        return _healAmount;
    }

    /// <summary>
    /// Has no body, as do OnDealDamage, OnKill and the two IDamageable handlers below, so calls to
    /// them do nothing.
    /// </summary>
    public void DealDamage(IDamageable _target, CardTempScript _cardSource = null)
    {
    }

    /// <summary>
    /// Plays the hit sound and has RoundManager check every card effect bound to the
    /// player-receives-damage trigger, passing the source card along.
    /// </summary>
    public void OnTakeDamage(CardTempScript _cardSource)
    {
        SoundManager.Instance.AudioFx.PlayOneShot(ClipTakeDamage);
        RoundManager.Instance.CheckAllCardEffects(e_TriggerType.TRIG_ON_PLAYER_RECEIVE_DAMAGE, _cardSource);
    }

    public void OnRecieveHeal(CardTempScript _cardSource)
    {
        RoundManager.Instance.CheckAllCardEffects(e_TriggerType.TRIG_ON_PLAYER_HEALED, _cardSource);
    }

    public void OnDealDamage(CardTempScript _cardSource = null)
    {
    }

    public void OnKill()
    {
    }

    /// <summary>
    /// Only logs the object name; no match state changes here.
    /// </summary>
    public void OnDeath()
    {
        Debug.Log(gameObject.name + "is Dead");
    }

    #region IDamageable implementation

    public void OnDealDamageToMeme(CardTempScript _cardSource = null)
    {
    }

    public void OnDealDamageToPlayer(CardTempScript _cardSource = null)
    {
    }

    #endregion

    #region OnlineMatch Compress

    /// <summary>
    /// Compute a unique key based on the cards, health, resource, and current memes
    /// </summary>
    /// <returns></returns>
    public int ComputeHash()
    {
        // Weights each part by its own multiplier and adds RP unweighted; under C#'s default
        // unchecked context the sum wraps on overflow.
        return deck.ComputeHash() * 103079 + hand.ComputeHash() * 105337 + board.ComputeHash() * 105229 + HP * 105071 + RP;
    }

    #endregion OnlineMatch Compress

    /// <summary>
    /// Passing -1 as _idDeck keeps the current deck id; leaving it out selects deck 0.
    /// </summary>
    public void SetPlayer(string _name, int _idDeck = 0)
    {
        textName.text = _name;
        if (_idDeck != -1)
            deck.CurrentDeckID = _idDeck;
    }
    
    public int firstBloodChoice = -1;
    public List<int> NbMemeDestroyed = new List<int>();
    public List<int> NbMemeDiscarded = new List<int>();
}
