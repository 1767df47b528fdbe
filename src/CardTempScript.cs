/*
 * Runs one card as a Unity component: Init copies stats from a Data_Meme and adds one A_Effect
 * component per effect entry, and OnPlayed gathers those components into the effects list that
 * later trigger checks walk in ascending order. Damage and healing go through TakeDamage and
 * ReceiveHeal, which hand negative amounts to each other, refresh the view and raise trigger
 * checks through RoundManager. At zero or less hp the object is destroyed a second later, and
 * OnDestroy grants rage points, plays death feedback, runs pinata-triggered effects and clears the
 * board slot. ownerID and boardID stay -1 until MoveCardOnBoard sets them, and most methods use
 * them to index RoundManager's player and board arrays. Mouse handlers drive hand selection, the
 * board preview and the first-blood choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Merlin;
using Root.DesignPatterns;
using UnityEngine;
using UnityEngine.UI;

public class CardTempScript : MonoBehaviour, IDamageable {
	public int id;
	public int dmg;
	public int hp;
	public bool HasSummoningSickness;
	public bool IsBerserker;
	public Data_Meme card;
	/// <summary>
	/// Null until OnPlayed fills it from the effect components; CheckCardEffect returns early while
	/// it is null, and OnDestroy reads it inside a try block.
	/// </summary>
	List<A_Effect> effects;
	public CardView cardView;
	public Collider m_collider;
	/// <summary>
	/// Set by OnApplicationQuit so that OnDestroy skips its game logic while the application shuts
	/// down.
	/// </summary>
	private bool quitting;

	public delegate void CallBackDeath();

	/// <summary>
	/// Stays -1 when the killing damage had no source card; otherwise TakeDamage stores the
	/// source's id.
	/// </summary>
	public int killedById = -1;
	/// <summary>
	/// Index into RoundManager.Instance.players. OnDestroy and the mouse handlers treat player 0 as
	/// the local player.
	/// </summary>
	public int ownerID = -1;
	/// <summary>
	/// Slot index on the owner's board; GetOpposite also uses it to look up the facing slot on the
	/// other board.
	/// </summary>
	public int boardID = -1;

	/// <summary>
	/// When false, OnPlayed skips its ON_WHOOP effects and OnDestroy skips its pinata effects and
	/// the slot clearing.
	/// </summary>
	public bool areEffectsEnabled = true;

	public AudioClip ClipDamakeTake;

	/// <summary>
	/// Caches sibling components; Init calls cardView.SetCard, so Awake must have run before Init.
	/// </summary>
	void Awake()
	{
	    cardView = GetComponent<CardView>();
	    m_collider = GetComponent<Collider>();
	}

	/// <summary>
	/// Each call adds a further set of effect components, which is why both TransformInto overloads
	/// rebuild the list from the new components only.
	/// </summary>
	public void Init(Data_Meme _card)
	{
		card = _card;
		id = _card.Id;
		dmg = _card.ATK;
		hp = _card.HP;
		HasSummoningSickness = _card.HasSummoningSickness;
		IsBerserker = _card.IsBerserker;
		InitEffects();
		cardView.SetCard(this);
	}

	/// <summary>
	/// Restores stats from the stored card data without touching effect components or board
	/// position.
	/// </summary>
	public void ResetCard()
	{
		id = card.Id;
		dmg = card.ATK;
		hp = card.HP;
		HasSummoningSickness = card.HasSummoningSickness;
		IsBerserker = card.IsBerserker;
		
		cardView.ResetCard();
	}
	
	/// <summary>
	/// The target slot is set first and the previous slot cleared after; when both are the same
	/// slot, the final assignment below puts the card back.
	/// </summary>
	public void MoveCardOnBoard(BoardTemp _to)
	{
		_to.card = this;

		if (ownerID != -1 && boardID != -1)
		{
			RoundManager.Instance.players[ownerID].board.boardPlacements[boardID].card = null;
		}

		transform.SetParent(_to.transform);
		transform.localPosition = Vector3.zero;
		transform.localScale = new Vector3(1f, 1f, 1f);

		cardView.IsToken = true;

		ownerID = _to.player.id;
		boardID = _to.id;

		RoundManager.Instance.players[ownerID].board.boardPlacements[boardID].card = this;
		
        if (!RoundManager.Instance.listCardByArrival.Contains(this))
            RoundManager.Instance.listCardByArrival.Add(this);
    }
	
	/// <summary>
	/// A type not handled by the switch gets no component and is skipped. Components go on this
	/// GameObject, so GetComponents&lt;A_Effect&gt; finds them later.
	/// </summary>
	public void InitEffects()
	{
	    foreach (Data_Effect effect in card.Effects) {
	        A_Effect effectScript;
	        switch (effect.Type) {
	            case e_EffectType.DEAL:
	                effectScript = this.gameObject.AddComponent<EffectDeal>();
	                break;
	            case e_EffectType.HEAL:
	                effectScript = this.gameObject.AddComponent<EffectHeal>();
	                break;
	            case e_EffectType.DRAW:
	                effectScript = this.gameObject.AddComponent<EffectDraw>();
	                break;
	            case e_EffectType.DESTROY_MEME:
	                effectScript = this.gameObject.AddComponent<EffectDestroy>();
	                break;
	            case e_EffectType.PUT_MEME:
	                effectScript = this.gameObject.AddComponent<EffectPut>();
	                break;
	            case e_EffectType.TRANSFORM_MEME:
	                effectScript = this.gameObject.AddComponent<EffectTransform>();
	                break;
	            case e_EffectType.SWAP:
	                effectScript = this.gameObject.AddComponent<EffectSwap>();
	                break;
	            case e_EffectType.SPAWN:
	                effectScript = this.gameObject.AddComponent<EffectSpawn>();
	                break;
	            case e_EffectType.DISCARD_MEME:
	                effectScript = this.gameObject.AddComponent<EffectDiscard>();
	                break;
	            case e_EffectType.GIVE_RAGE:
	                effectScript = this.gameObject.AddComponent<EffectGiveRage>();
	                break;
	            case e_EffectType.REFRESH:
	                effectScript = this.gameObject.AddComponent<EffectRefresh>();
	                break;
	            default:
	                effectScript = null;
	                break;
	        }

	        if (effectScript != null) {
	            effectScript.Init(this, effect);
	        }
	    }
	}

	/// <summary>
	/// Weighted sum of the flags, stats and id. Example: id 5, dmg 2, hp 3, no flags gives 2*105337
	/// + 3*105229 + 5 = 526366.
	/// </summary>
	public int ComputeHash()
	{
	    return (this.IsBerserker ? 103217 : 0) + (this.HasSummoningSickness ? 103079 : 0) + this.dmg * 105337 + this.hp * 105229 + this.id;
	}

	/// <summary>
	/// Reads the same slot index on the other player's board, assuming player ids 0 and 1. Returns
	/// null when this card is off the board or the facing slot is empty.
	/// </summary>
	public CardTempScript GetOpposite()
	{
		if (ownerID != -1 && boardID != -1)
		{
			int index = ownerID == 0 ? 1 : 0;
			return RoundManager.Instance.players[index].board.boardPlacements[boardID].card;
		}
		return null;
	}
	
	public void OnPlayed()
	{
		cardView.ChangeSpriteLayer("Card Board 2");
		// PlayClip is invoked by name on the view one second later.
		cardView.Invoke("PlayClip", 1f);

		effects = GetComponents<A_Effect>().ToList();

		var sortedEffects = effects.OrderBy(x => x.order);
		foreach (var effect in sortedEffects)
		{
			// ON_WHOOP effects run in ascending order value, and only while areEffectsEnabled is
			// true.
			if (effect.CheckTrigger(e_TriggerType.ON_WHOOP, this))
			{
				if (this.areEffectsEnabled)
				{
					effect.Execute();
				}
			}
		}

		// Re-enabled after the ON_WHOOP pass, so a disable set before play blocks only that pass.
		this.areEffectsEnabled = true;
        RoundManager.Instance.CheckAllCardEffects(e_TriggerType.TRIG_ON_MEME_SPAWNED, this);
        // A card is in the arrival list once: here, MoveCardOnBoard, TransformInto and
        // BoardTemp.SpawnCard add it only when it is not there yet, so one removal takes it out.
        if (!RoundManager.Instance.listCardByArrival.Contains(this))
            RoundManager.Instance.listCardByArrival.Add(this);
    }

	public void TransformInto(CardTempScript _card)
	{
		// Needs a non-null list, so this overload expects a card that has already gone through
		// OnPlayed.
		while (effects.Count > 0)
		{
			A_Effect tempEffect = effects[0];
			effects.RemoveAt(0);
			// The Unity bool check skips entries whose component is already destroyed.
			if (tempEffect)
			{
				Destroy(tempEffect);
			}
		}
		// Init adds new effect components from the new card's data, and the list is then rebuilt
		// from the components. Destroy is deferred until end of frame, so GetComponents still
		// returns the old effects here: they are left out.
		A_Effect[] oldEffects = GetComponents<A_Effect>();
		this.Init(_card.card);
		effects = GetComponents<A_Effect>().Except(oldEffects).ToList();
		cardView.UpdateView();

        if (!RoundManager.Instance.listCardByArrival.Contains(this))
            RoundManager.Instance.listCardByArrival.Add(this);
    }

	public void TransformInto(Data_Meme _card)
	{
		// Destroy and RemoveAt run on the same first element, so each pass shrinks the list by
		// one. The list is rebuilt after Init from the new effects alone, as in the overload
		// above. A card not played yet (a first-blood card) has no list: OnPlayed makes it.
		while (effects != null && effects.Count > 0)
		{
			A_Effect tempEffect = effects[0];
			Destroy(tempEffect);
			if (effects != null && effects.Count > 0)
			{
				effects.RemoveAt(0);
			}
		}

		A_Effect[] oldEffects = GetComponents<A_Effect>();
		this.Init(_card);
		// Left null for an unplayed card, so OnPlayed still builds it from the components later.
		if (effects != null)
			effects = GetComponents<A_Effect>().Except(oldEffects).ToList();

        if (!RoundManager.Instance.listCardByArrival.Contains(this))
            RoundManager.Instance.listCardByArrival.Add(this);
    }

	//Appeler lorsque le jeux quitte : probleme avec les instance
	void OnApplicationQuit()
	{
		quitting = true;
	}

	/// <summary>
	/// Runs on every destruction, including OnDeath; the early return keeps the game logic out of
	/// the quitting and finished-game states.
	/// </summary>
	public void OnDestroy()
	{
		if (quitting || RoundManager.Instance.GameIsFinished) 
		{
			return;
		}

		if (this.ownerID != -1)
		{
		    // Only a board card of player 0 gets the animated rage points; any other card grants
		    // the points at once.
		    if (this.boardID != -1 && this.ownerID == 0) {
		        // The rage tutorial message shows once and then the flag stops it.
		        if (!PlayerDataManager.Instance.IsTutoDone && !PlayerDataManager.Instance.IsTutoRageDone)
                {
                    PlayerDataManager.Instance.TrackMilestone("tutorialStep_optionalOrder_RAGE");
                    TutorialManager.instance.ShowShopKeeperMessage("TUTO/RAGE", TutorialManager.e_ShopKeeperState.NORMAL, true);
                    PlayerDataManager.Instance.IsTutoRageDone = true;
                }
		        
		        // The effect flies to the rage button. Y goes out by a random offset of up to 5
		        // units and back, over 0.5 s each, and X moves in one second. The points are added
		        // when the X tween completes, and the object is destroyed after 1.1 s.
		        var newRagePoints =Instantiate(Resources.Load<GameObject>("Prefab/FX/RagePoints"), this.transform.position, Quaternion.identity);
		        Destroy(newRagePoints,1.1f);
		        Vector3 targetPos = RoundManager.Instance.buttonRage.transform.position;
		        targetPos.z = -1;
		        newRagePoints.transform.DOMoveY(targetPos.y + UnityEngine.Random.Range(-5f,5f), 0.5f).SetEase(Ease.OutCirc);
		        newRagePoints.transform.DOMoveY(targetPos.y, 0.5f).SetEase(Ease.InCirc).SetDelay(0.5f);
		        RoundManager.Instance.players[this.ownerID].PlaySoundRP();
		        newRagePoints.transform.DOMoveX(targetPos.x, 1).SetEase(Ease.InCirc)
		            .OnComplete(() =>
		            {
		                RoundManager.Instance.players[this.ownerID]
		                    .AddRP(SingletonPattern<DataManager>.Instance.GlobalDataSets[0].Player_RageGain_OnMemeKill);
		            });
		        newRagePoints.transform.DOScale(Vector3.zero, 2f).SetEase(Ease.OutSine);
            }
		    else {
		        RoundManager.Instance.players[this.ownerID]
		            .AddRP(SingletonPattern<DataManager>.Instance.GlobalDataSets[0].Player_RageGain_OnMemeKill);
            }

		    // Pinata cards get the PINATA feedback; every other type gets DEATH.
		    if (this.card.Type == e_MemeType.PINATA)
		    {
		        this.cardView.FeedBackBehaviourGAF.
		            CreateEffect((int)FeedBackBehaviourGAF.e_ElemGAF.PINATA);
		    }
		    else
		    {
		        this.cardView.FeedBackBehaviourGAF
		            .CreateEffect((int)FeedBackBehaviourGAF.e_ElemGAF.DEATH);
		    }
        }
		
		RoundManager.Instance.listCardByArrival.Remove(this);
		
		// We set the preview cardActive to false
		if (CardView.m_instancePreview.GetCardTemp() == this)
		{
			CardView.m_instancePreview.transform.GetChild(0).gameObject.SetActive(false);
		}

		if (this.areEffectsEnabled)
		{
			try
			{
				var sortedEffects = effects.OrderBy(x => x.order);
				// Set when a pinata-triggered spawn targets the pinata slot; in that case the
				// board slot is not cleared afterwards.
				bool destinyPutPinata = false;
				foreach (var effect in sortedEffects)
				{
					if (effect.CheckTrigger(e_TriggerType.ON_PINATA, this))
					{
						effect.Execute();
						if (((effect as EffectSpawn) != null) && ((effect as EffectSpawn).GetDataEffect().Spawn_Target_SlotPosition == e_SlotOption.PINATA_SLOT))
						{
							destinyPutPinata = true;
						}
					}
				}
				if (!destinyPutPinata)
				{
					RoundManager.Instance.players[ownerID].board.boardPlacements[boardID].card = null;
				}
				// Other cards react to the destruction only after this card's own pinata effects
				// have run and its slot has been handled.
				RoundManager.Instance.CheckAllCardEffects(e_TriggerType.TRIG_ON_MEME_DESTROYED, this);
			}
			catch
			{

			}
		}

		if (this.ownerID != -1)
		{
			// Records the id in the owner's list even when effects were disabled.
			RoundManager.Instance.players[ownerID].NbMemeDestroyed.Add(id);
		}
	}

	/// <summary>
	/// Runs every effect whose trigger matches, in ascending order. Unlike OnPlayed, it ignores
	/// areEffectsEnabled. It returns at once for a card not yet played.
	/// </summary>
	public void CheckCardEffect(e_TriggerType _triggerType, CardTempScript _source)
	{
		if (effects == null)
		{
			return;
		}
		
		if (card.Id == 7)
		{
			Debug.Log("Yolo");
			
			Debug.Log("Yoli");
		}
		var sortedEffects = effects.OrderBy(x => x.order);
		foreach (var effect in sortedEffects)
		{
			if (effect.CheckTrigger(_triggerType, _source))
			{
				effect.Execute();
			}
		}
	}

	public void RefreshStats()
	{
		if (this.hp <= 0)
		{
			Debug.Log(card.name + " has been destroyed by command");
			OnDeath();
		}
	}

	/// <summary>
	/// Negative amounts go to ReceiveHeal and report 0. Zero deals nothing, and so does a source
	/// whose id equals CannotReceiveDamageFrom; with no source the compared id is -1. Example: hp 2
	/// takes 3, so hp becomes -1, death is scheduled and 3 is returned.
	/// </summary>
	public int TakeDamage(int _damageAmount, CardTempScript _cardSource = null)
	{
	    if (_damageAmount == 0 || (_cardSource != null ? _cardSource.id : -1) == this.card.CannotReceiveDamageFrom) {
	        return 0;
	    }

	    if (_damageAmount > 0) {
	        cardView.FeedBackText(-_damageAmount);
	        this.hp -= _damageAmount;
	        this.OnTakeDamage(_cardSource);
	    }
	    else {
	        this.ReceiveHeal(-_damageAmount, _cardSource);
	        return 0;
	    }

	    this.cardView.SetCard(this);

	    int cardSourceId = _cardSource != null ? _cardSource.id : -1;
	    if (this.hp <= 0) {
	        if (cardSourceId != -1) {
	            Debug.Log($"{this.card.name} has been destroyed by cardID => {cardSourceId}");
	        }
	        else {
	            Debug.Log(this.card.name + " has been destroyed by command");
	        }

	        killedById = cardSourceId == -1 ? -1 : cardSourceId;
	        // Death is delayed one second by Invoke; OnDeath destroys the object, which runs
	        // OnDestroy.
	        Invoke("OnDeath", 1);
	    }
	    else {
	        this.cardView.TakeDamageView();
	    }

	    return _damageAmount;
	}

	/// <summary>
	/// Negative amounts go to TakeDamage, and the negative input is then returned unchanged.
	/// </summary>
	public int ReceiveHeal(int _healAmount, CardTempScript _cardSource = null)
	{
		if (_healAmount == 0)
		{
			return 0;
		}

		if (_healAmount > 0)
		{
		    cardView.FeedBackText(_healAmount, 0, "+");
		    // The amount is clamped to the card's base HP. Example: hp 3, base 5, heal 4 gives 2,
		    // and hp becomes 5; a card raised over its base gains 0. The feedback text shows the
		    // unclamped amount.
		    _healAmount = this.hp + _healAmount > this.card.HP ? Math.Max(0, this.card.HP - this.hp) : _healAmount;
		    this.hp += _healAmount;
			this.OnRecieveHeal();
		}
		else
		{
			this.TakeDamage(-_healAmount, _cardSource);
		}
		return _healAmount;
	}

	/// <summary>
	/// The source card's id, not the target, is compared with CannotDealDamageTo. A positive result
	/// raises the player trigger when no source card is given and the meme trigger otherwise,
	/// whatever the target is.
	/// </summary>
	public void DealDamage(IDamageable _target, CardTempScript _cardSource = null)
	{
	    int cardSourceId = _cardSource != null ? _cardSource.id : -1;
	    if (this.dmg <= 0 || cardSourceId == this.card.CannotDealDamageTo)
	    {
	        return;
	    }

	    int damageTaken = _target.TakeDamage(this.dmg, _cardSource);
	    if (damageTaken > 0)
	    {
	        if (cardSourceId == -1)
	        {
	            this.OnDealDamageToPlayer();
	        }
	        else
	        {
	            this.OnDealDamageToMeme();
	        }
	    }
	}

	//Event Card
	public void OnTakeDamage(CardTempScript _cardSource = null)
	{ 
		this.cardView.RefreshCardStats(this.dmg, this.hp);
		transform.DOShakePosition(0.25f, new Vector2(1, 1), 100, 180, false, true);
		SoundManager.Instance.AudioFx.PlayOneShot(ClipDamakeTake);
        RoundManager.Instance.CheckAllCardEffects(e_TriggerType.TRIG_ON_MEME_RECEIVE_DAMAGE, this);
	}

	public void OnRecieveHeal(CardTempScript _cardSource = null)
	{
		this.cardView.RefreshCardStats(this.dmg, this.hp);
	}

	public void OnDealDamageToPlayer(CardTempScript _cardSource = null)
	{
        RoundManager.Instance.CheckAllCardEffects(e_TriggerType.TRIG_ON_MEME_DEAL_DAMAGE_TO_PLAYER, this);
	}

	public void OnDealDamageToMeme(CardTempScript _cardSource = null)
	{
        RoundManager.Instance.CheckAllCardEffects(e_TriggerType.TRIG_ON_MEME_DEAL_DAMAGE_TO_MEME, this);
    }

	public void OnKill()
	{
	}

	public void OnDeath()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// Ignored while the tutorial object is active, in first blood or after the game ends. A card
	/// of player 0 selects itself when nothing is selected yet. A board card opens the preview
	/// unless rage mode is on.
	/// </summary>
	public void OnMouseDown()
	{
		if (TutorialManager.instance.GoTuto.activeInHierarchy)
		{
			return;
		}
		if (RoundManager.Instance.currentPhase == RoundManager.e_GamePhase.FIRST_BLOOD || RoundManager.Instance.GameIsFinished)
		{
			return;
		}

		if (CardSelector.Instance.selectedHandCard == null && ownerID == 0)
		{
			CardSelector.Instance.SelectHandCard(this);
		}

		if (boardID != -1 && CommandEffect.instance.isOnRage == false)
		{
			CardView.m_instancePreview.SetCard(this);
			CardView.m_instancePreview.transform.GetChild(0).gameObject.SetActive(true);
		}
	}

	public void OnMouseUp()
	{
		if (TutorialManager.instance.GoTuto.activeInHierarchy)
		{
			return;
		}

		// In the first-blood phase, before a choice is made, a click on a local hand card
		// records that card's hand index and does nothing else.
		if (RoundManager.Instance.currentPhase == RoundManager.e_GamePhase.FIRST_BLOOD && RoundManager.Instance.players[0].firstBloodChoice == -1)
		{
			for (int i = 0; i < RoundManager.Instance.players[0].hand.cards.Count; i++)
			{
				if (RoundManager.Instance.players[0].hand.cards[i] == this)
				{
					RoundManager.Instance.players[ownerID].firstBloodChoice = i;
					break;
				}
			}
			return;
		}

		// Hides the preview that OnMouseDown opened for a board card.
		if (boardID != -1)
		{
			CardView.m_instancePreview.transform.GetChild(0).gameObject.SetActive(false);
		}

		// With a selection and no slot anchor (-1), a click on a card of player 0 deselects; with
		// an anchor set, the click selects the board slot instead.
		if (CardSelector.Instance.selectedHandCard && CardSelector.Instance.m_slotAnchor == -1)
		{
			if (ownerID == 0)
        	{
				CardSelector.Instance.DeselectHandCard();
			}
		}
		else if (CardSelector.Instance.selectedHandCard)
		{
			CardSelector.Instance.SelectBoardSlot();
		}
	}

	/// <summary>
	/// Returns in every phase, so leaving the card with the mouse changes nothing.
	/// </summary>
	public void OnMouseExit()
	{
		if (RoundManager.Instance.currentPhase == RoundManager.e_GamePhase.FIRST_BLOOD)
		{
			return;
		}
	}
}
