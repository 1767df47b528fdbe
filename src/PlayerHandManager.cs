/*
 * Manages one player's hand of card objects. Draw turns a card's data into a hand-card instance,
 * marks it gold while gold copies remain, and adds it to cards at once. FinishDraw then waits for
 * the draw animation on the local player's side before parenting the card to this hand and
 * refreshing HandView. Cards leave the hand by being taken, returned to the deck, or discarded,
 * and each path updates the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHandManager : MonoBehaviour
{
	#region Properties

    [SerializeField]
    public AudioClip DrawClip;

    /// <summary>
    /// Index into RoundManager.Instance.players; only owner 0 plays the draw sound and the draw
    /// animation.
    /// </summary>
    public int ownerID;
    public GameObject prefabHandCard;
	/// <summary>
	/// Don't update this list manually.
	/// Use HandView.UpdateView() when finished.
	/// </summary>
	public List<CardTempScript> cards = new List<CardTempScript>();
	public HandView handView;

	#endregion Properties



	#region Methods

	private void Awake()
	{
		this.handView = GetComponent<HandView>();
	}

	public void Draw(Data_Meme _card)
	{
        if (ownerID == 0)
        {
            SoundManager.Instance.AudioFx.PlayOneShot(DrawClip);
        }

        // When the hand is full, no card object is made: the drawn card is dropped and its owner
        // gains rage points instead.
        if (cards.Count >= DataManager.Instance.GlobalDataSets[0].PlayerHand_NbCardMax)
		{
			RoundManager.Instance.players[ownerID].PlaySoundRP();
            RoundManager.Instance.players[ownerID].AddRP(DataManager.Instance.GlobalDataSets[0].Player_RageGain_OnMemeKill);
            return;
		}
        
        GameObject card = Instantiate(prefabHandCard, Vector3.zero, Quaternion.Euler(0, 0, 0));
        CardTempScript _cardScript = card.GetComponent<CardTempScript>();
        _cardScript.ownerID = ownerID;
        _cardScript.Init(_card);

        var deck = RoundManager.Instance.players[ownerID].deck.Deck;
        // Each draw uses up one gold copy, so with two copies and GoldCount 1 only the first one
        // drawn is gold.
        if (deck != null && deck.Cards.ContainsKey(_card.Id) && deck.Cards[_card.Id].GoldCount > 0)
        {
            deck.Cards[_card.Id].GoldCount -= 1;
            _cardScript.cardView.IsGold = true;
        }
        else
        {
            _cardScript.cardView.IsGold = false;
        }

        // The card is counted in the hand right away, before FinishDraw parents it, so effects
        // triggered below already see it.
        cards.Add(_cardScript);

		StartCoroutine(FinishDraw(card));

        RoundManager.Instance.CheckAllCardEffects(e_TriggerType.TRIG_ON_MEME_DRAWN, _cardScript);
	}

	/// <summary>
	/// For any owner other than 0 there is no yield, so StartCoroutine runs this straight through
	/// within Draw.
	/// </summary>
	private System.Collections.IEnumerator FinishDraw(GameObject card)
	{
        if(ownerID == 0)
        {
            Animator _anim = card.GetComponent<Animator>();
            if (_anim != null)
            {
                _anim.enabled = true;
                _anim.SetTrigger("Draw");
            }

			// Waits frame by frame until the animator enters "Draw"; the Unity null check ends the
			// wait if the card is destroyed first.
			while (_anim)
			{
				var _state = _anim.GetCurrentAnimatorStateInfo(0);

				if (!_state.IsName("Draw"))
				{
					yield return 0;
					continue;
				}
				break;
			}

			// Then waits for the animator to leave "Draw" before disabling it, so the layout below
			// does not fight the animation.
			while (_anim && _anim.GetCurrentAnimatorStateInfo(0).IsName("Draw"))
			{
				yield return 0;
			}
			if (_anim != null)
			{
				_anim.enabled = false;
			}
		}
        // The card may have been destroyed while the animation played, so it is moved only if it
        // still exists.
        if (card)
        {
		    card.transform.parent = transform;
		    card.transform.localPosition = Vector3.zero;
            card.transform.eulerAngles = Vector3.zero;
            card.transform.localScale = Vector3.one;
        }
		handView.UpdateView();
	}

	public CardTempScript TakeCardFromHandAt(int _handIndex)
	{
		// Returns null for an out-of-range index; the card object is not destroyed, so the caller
		// takes it over.
		if (_handIndex < 0 || _handIndex >= this.cards.Count)
			return null;

		CardTempScript card = this.cards[_handIndex];
		this.cards.RemoveAt(_handIndex);
		handView.UpdateView();

		return card;
	}

	public void ReplaceInDeck(int _handIndex)
	{
		if (_handIndex < 0 || _handIndex >= this.cards.Count)
			return;

		CardTempScript card = this.cards[_handIndex];
		this.cards.RemoveAt(_handIndex);
		// Effects are turned off before the card is destroyed, and only its id goes back into the
		// deck, at a random position.
		card.areEffectsEnabled = false;

		RoundManager.Instance.players[ownerID].deck.AddCardAtRandomPlace(card.id);
		Destroy(card.gameObject);

		handView.UpdateView();
	}

	public void DiscardAt(int _handIndex)
	{
		if (_handIndex < 0 || _handIndex >= this.cards.Count)
			return;

        // Logs the discarded card's id for the owner before the card is removed.
        RoundManager.Instance.players[ownerID].NbMemeDiscarded.Add(cards[_handIndex].GetComponent<CardTempScript>().id);
        CardTempScript card = this.cards[_handIndex];
        this.cards.RemoveAt(_handIndex);
		card.areEffectsEnabled = false;
		Destroy(card.gameObject);
		handView.UpdateView();
	}

	/// <summary>
	/// Sets this hand to have cards referring to this one as their parents.
	/// </summary>
	public void UpdateHand()
	{
		foreach (CardTempScript card in this.cards)
		{
			card.transform.SetParent(this.transform);
			// Also stamps this hand's ownerID on each card, so cards moved into this list report
			// the new owner.
			card.ownerID = ownerID;
		}
		handView.UpdateView();
	}

	public int ComputeHash()
	{
		int h = 0;
		foreach (CardTempScript card in this.cards)
		{
			// Same order-sensitive fold as the deck hash, built from each card's own hash and
			// wrapping on int overflow.
			h = h * 105071 + card.ComputeHash();
		}
		return h;
	}

	#endregion Methods
}
