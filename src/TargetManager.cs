/*
 * Works out which players and cards a card effect acts on, and checks effect conditions and
 * multipliers against the two players' boards, hands, decks and counters. GetTargets gathers
 * candidates for each side through GetOwner2 and filters them with CheckCondition. It then either
 * merges the sides or, for random ownership, picks one. CheckCondition compares values with
 * CheckCondOperator and may count board cards through CheckPresence or GetOwner. Instance is set
 * in Awake, and players must hold both entries, indexed 0 and 1, before any query.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetManager : MonoBehaviour
{
	/// <summary>
	/// This is the last instance to run Awake; CheckCondition sends presence checks through it.
	/// </summary>
	public static TargetManager Instance;
	/// <summary>
	/// Indexed by owner ID; a player's opponent is always the other slot.
	/// </summary>
	public PlayerTemp[] players = new PlayerTemp [2];

	void Awake ()
	{
		Instance = this;
	}

	/// <summary>
	/// Returns the targets chosen by _target on the sides given by _ownership, keeping only those
	/// that pass the effect's condition. Most casts to T sit inside a try, so items that don't
	/// convert are skipped without error. The owner side comes from _source.ownerID, or 0 when
	/// _source is null.
	/// </summary>
	public List<T> GetTargets<T> (e_TargetSelector _target, e_Ownership _ownership, Data_Effect _effect, CardTempScript _source, int _specificID)
	{
		// There is one bucket per resolved owner, in GetOwner2's order, so index 0 is the opponent
		// when ownership is OPPONENT alone.
		List<List<T>> targets = new List<List<T>> ();

		// For RANDOM, GetOwner2 lists both players; the side is chosen only after filtering, so a
		// side with no valid target can be avoided.
		List<PlayerTemp> owners = GetOwner2 (_ownership, _source != null ? _source.ownerID : 0);


		targets.Add (new List<T> ());
		targets.Add (new List<T> ());

		for (int i = 0; i < owners.Count; i++) {
			switch (_target) {
			case e_TargetSelector.PLAYER:
				try {
					targets [i].Add ((T)(object)owners [i]);
				} catch {
				}
				break;
			case e_TargetSelector.MEME_PLACED:
				try {
					if (owners [i].cardPlaced) {
						targets [i].Add ((T)(object)owners [i].cardPlaced);
					}
				} catch {
				}
				break;
			// Adds the source once for each listed owner, so BOTH puts it twice in the merged
			// list.
			case e_TargetSelector.MEME_SELF:
				try {
					targets [i].Add ((T)(object)_source);
				} catch {
				}
				break;
			// Like MEME_SELF, this adds the same card once for each listed owner; _source must not
			// be null here.
			case e_TargetSelector.MEME_OPPOSITE:
				if (_source.GetOpposite () != null) {
					try {
						targets [i].Add ((T)(object)_source.GetOpposite ());
					} catch {
					}
				}
				break;
			// Both selectors gather the same set here: board cards whose id equals _specificID.
			case e_TargetSelector.MEME_SPECIFIC:
			case e_TargetSelector.MEME_SPECIFIC_ALL:
				foreach (BoardTemp placement in owners[i].board.boardPlacements) {
					if (placement.card && placement.card.id == _specificID) {
						try {
							targets [i].Add ((T)(object)placement.card);
						} catch {
						}
					}
				}
				break;
			// All five selectors start from every card on this side's board; the exclusion and
			// random steps below narrow it.
			case e_TargetSelector.MEME_RANDOM:
			case e_TargetSelector.MEME_ALL:
			case e_TargetSelector.MEME_ALL_OTHER:
			case e_TargetSelector.MEME_ALL_RANDOM_SPLIT:
			case e_TargetSelector.MEME_OTHER_RANDOM:
				foreach (BoardTemp placement in owners[i].board.boardPlacements) {
					if (placement.card) {
						try {
							targets [i].Add ((T)(object)placement.card);
						} catch {
						}
					}
				}
				// Remove does nothing when the source is on the other side's board.
				if (_target == e_TargetSelector.MEME_OTHER_RANDOM) {
					try {
						targets [i].Remove ((T)(object)_source);
					} catch {
					}
				}

				if (_target == e_TargetSelector.MEME_RANDOM || _target == e_TargetSelector.MEME_OTHER_RANDOM) {
					// Cards failing the condition are dropped before the draw, so a side with a valid
					// card always yields one.
					targets [i].RemoveAll (t => !CheckCondition (_effect, (CardTempScript)(object)t, _source));
					if (targets [i].Count > 0) {
						// Range's upper bound is exclusive: with 3 candidates it returns 0, 1 or
						// 2, so every index is valid.
						T picked = targets [i][RandomProvider.Range (0, targets [i].Count)];
						targets [i].Clear ();
						targets [i].Add (picked);
					}
				} else if (_target == e_TargetSelector.MEME_ALL_OTHER) {
					try {
						targets [i].Remove ((T)(object)_source);
					} catch {
					}
				}
				break;
			// The player comes first, then its board cards. This cast has no try, so T must accept
			// PlayerTemp as well as CardTempScript, or an InvalidCastException is thrown.
			case e_TargetSelector.CHARACTERS:
			case e_TargetSelector.CHARACTERS_RANDOM_SPLIT:
				targets [i].Add ((T)(object)owners [i]);
				foreach (BoardTemp placement in owners[i].board.boardPlacements) {
					if (placement.card) {
						try {
							targets [i].Add ((T)(object)placement.card);
						} catch {
						}
					}
				}
				break;
			// Takes every non-null card in this side's hand; hand cards skip the condition filter
			// below.
			case e_TargetSelector.HAND:
				foreach (CardTempScript card in owners[i].hand.cards) {
					if (card) {
						try {
							targets [i].Add ((T)(object)card);
						} catch {
						}
					}
				}
				break;
			}

			// Applies the effect condition again for every meme selector. The cast to
			// CardTempScript has no try, so T must be a card type here. j only advances when
			// nothing is removed, so no element is skipped.
			switch (_target) {
			case e_TargetSelector.MEME_SPECIFIC:
			case e_TargetSelector.MEME_RANDOM:
			case e_TargetSelector.MEME_ALL:
			case e_TargetSelector.MEME_SPECIFIC_ALL:
			case e_TargetSelector.MEME_ALL_OTHER:
			case e_TargetSelector.MEME_OPPOSITE:
			case e_TargetSelector.MEME_SELF:
			case e_TargetSelector.MEME_PLACED:
			case e_TargetSelector.MEME_ALL_RANDOM_SPLIT:
			case e_TargetSelector.MEME_OTHER_RANDOM:
				for (int j = 0; j < targets[i].Count;) {
					if (!CheckCondition (_effect, (CardTempScript)(object)targets[i][j], _source)) {
						targets[i].RemoveAt(j);
					}
					else {
						j++;
					}
				}
				break;
			}
		}

		// With random ownership, one side is returned: the only non-empty one, a coin flip when
		// both have targets, or else the empty first list. Example: the opponent side is empty and
		// the owner side has two cards, so the owner list is returned with no draw.
		if (_ownership == e_Ownership.RANDOM) {
			if (targets [0].Count == 0 && targets [1].Count != 0) {
				return targets [1];
			} else if (targets [1].Count == 0 && targets [0].Count != 0) {
				return targets [0]; 
			} else if (targets [0].Count != 0 && targets [1].Count != 0) {
				return targets [RandomProvider.Range (0, 2)];
			} else {
				return targets [0];
			}
		}

		// Other ownerships merge the buckets in owner order and keep any duplicates.
		List<T> listTargets = new List<T> ();
		foreach (List<T> list in targets) {
			foreach (T target in list) {
				listTargets.Add (target);
			}
		}

		return listTargets;
	}

	/// <summary>
	/// Counts board cards whose id is _id on the resolved sides, or every card when _id is -1.
	/// RANDOM counts both sides because GetOwner2 is used.
	/// </summary>
	public int CheckPresence (int _id, e_Ownership _ownership, CardTempScript _source)
	{
		int nb = 0;

		List<PlayerTemp> owners = GetOwner2 (_ownership, _source != null ? _source.ownerID : 0);
		
		for (int i = 0; i < owners.Count; i++) {
			foreach (BoardTemp placement in owners[i].board.boardPlacements) {
				if (placement.card) {
					if (placement.card.id == _id || _id == -1) {
						nb++;
					}
				}
			}
		}
		return nb;
	}

	public bool CheckCondition (Data_Effect _effect, CardTempScript _target, CardTempScript _source)
	{
		// NONE and unknown conditions pass. Conditions based on the card read _target, which must
		// then be non-null.
		switch (_effect.Condition_Type) {
		case e_Condition.MEME_ATK:
			return CheckCondOperator (_target.dmg, _effect.Condition_Operator, _effect.Condition_Arg);

		case e_Condition.MEME_HP:
			return CheckCondOperator (_target.hp, _effect.Condition_Operator, _effect.Condition_Arg);

		case e_Condition.MEME_TYPE:
			return CheckCondOperator ((int)_target.card.Type, _effect.Condition_Operator, _effect.Condition_Arg);

		// Reads the killer ID from _source, not from _target.
		case e_Condition.MEME_DESTROYED_BY:
			return CheckCondOperator (_source.killedById, _effect.Condition_Operator, _effect.Condition_Arg);

		// Ignores _target and passes when at least one matching card is on the sides named by
		// Condition_Ownership.
		case e_Condition.MEME_PRESENCE:
			return (Instance.CheckPresence (_effect.Condition_Arg, _effect.Condition_Ownership, _source) > 0);

		case e_Condition.NB_MEMES_ON_BOARD:
			// A refresh effect fired by the refresh trigger skips the count and passes.
			if (_effect as Data_Effect_Refresh && _effect.Trigger_Type == e_TriggerType.TRIG_ON_REFRESH) {
				return true;
			}
			// Here GetOwner resolves RANDOM to a single side relative to the current player, which
			// uses up a random draw.
			List<PlayerTemp> owners = GetOwner (_effect.Condition_Ownership, _source != null ? _source.ownerID : 0);
			int nbCards = 0;
			foreach (PlayerTemp owner in owners) {
				foreach (BoardTemp placement in owner.board.boardPlacements) {
					if (placement.card != null) {
						nbCards++;
					}
				}
			}
			// Example: BOTH with 2 owner cards and 3 opponent cards gives 5, and GREATER_OR_EQUALS
			// against 4 is true.
			return CheckCondOperator (nbCards, _effect.Condition_Operator, _effect.Condition_Arg);

		case e_Condition.NONE:
		default:
			return true;
		}
	}

	/// <summary>
	/// Compares _a to _b in that order: GREATER with 3 and 2 is true, LESSER is false. Operators it
	/// doesn't recognise pass.
	/// </summary>
	public static bool CheckCondOperator (int _a, e_ConditionOperator _operator, int _b)
	{
		switch (_operator) {
		case e_ConditionOperator.DIFFERENT:
			return _a != _b;

		case e_ConditionOperator.EQUALS:
			return _a == _b;

		case e_ConditionOperator.GREATER:
			return _a > _b;

		case e_ConditionOperator.GREATER_OR_EQUALS:
			return _a >= _b;

		case e_ConditionOperator.LESSER:
			return _a < _b;

		case e_ConditionOperator.LESSER_OR_EQUALS:
			return _a <= _b;

		default:
			return true;
		}
	}

	/// <summary>
	/// Sums a count over each resolved player for the effect's multiplier type. Selector ALL counts
	/// every entry, MEME_SPECIFIC counts only entries whose id equals Multiplier_TargetId, and any
	/// other selector counts none. If no player resolves, the loop never runs and 0 is returned,
	/// even for NONE.
	/// </summary>
	public int GetNbMultiply (Data_Effect _effect, CardTempScript _source)
	{
		List<PlayerTemp> targets = GetOwner (_effect.Multiplier_OwnershipTarget, _source != null ? _source.ownerID : 0);
		
		int nb = 0;

		foreach (PlayerTemp target in targets) {
			switch (_effect.Multiplier_Type) {
			case e_Multiplier.NONE:
				// NONE returns 1 at the first player and ignores the rest.
				return 1;


			case e_Multiplier.GET_NB_MEMES_DESTROYED:
				// Each int entry counts once, so repeats of the same id count separately.
				foreach (int id in target.NbMemeDestroyed) {
					if (_effect.Multiplier_SelectorTarget == e_MultiplierSelector.ALL || (_effect.Multiplier_SelectorTarget == e_MultiplierSelector.MEME_SPECIFIC && id == _effect.Multiplier_TargetId)) {
						nb++;
					}
				}
				break;

			case e_Multiplier.GET_NB_MEMES_DISCARDED:
				foreach (int id in target.NbMemeDiscarded) {
					if (_effect.Multiplier_SelectorTarget == e_MultiplierSelector.ALL || (_effect.Multiplier_SelectorTarget == e_MultiplierSelector.MEME_SPECIFIC && id == _effect.Multiplier_TargetId)) {
						nb++;
					}
				}
				break;

			case e_Multiplier.GET_NB_MEMES_IN_HAND:
				foreach (CardTempScript card in target.hand.cards) {
					if (_effect.Multiplier_SelectorTarget == e_MultiplierSelector.ALL || (_effect.Multiplier_SelectorTarget == e_MultiplierSelector.MEME_SPECIFIC && card.GetComponent<CardTempScript>().id == _effect.Multiplier_TargetId)) {
						nb++;
					}
				}
				break;
			// Empty placements are skipped before the selector test. Example: BOTH with ALL and
			// boards of 2 and 3 cards gives 5.
			case e_Multiplier.GET_NB_MEMES_ON_BOARD:
				foreach (BoardTemp placement in target.board.boardPlacements) {
					if (placement.card != null) {
						if (_effect.Multiplier_SelectorTarget == e_MultiplierSelector.ALL || (_effect.Multiplier_SelectorTarget == e_MultiplierSelector.MEME_SPECIFIC && placement.card.id == _effect.Multiplier_TargetId)) {
							nb++;
						}
					}
				}
				break;				
			}
		}

		return nb;
	}

	/// <summary>
	/// Gathers every non-null deck entry of the resolved players, owner first for BOTH; for RANDOM,
	/// GetOwner picks one side.
	/// </summary>
	public List<Data_Meme> GetMemeFromDeck (CardTempScript _source, e_Ownership _owner)
	{
		List<Data_Meme> memesFound = new List<Data_Meme> ();
		
		List<PlayerTemp> owners = GetOwner (_owner, _source != null ? _source.ownerID : 0);
		
		foreach (PlayerTemp owner in owners) {
			foreach (Data_Meme meme in owner.deck.cards) {
				if (meme) {
					try {
						memesFound.Add (meme);
					} catch {
					}
				}
			}
		}
		return memesFound;
	}

	//ID between 0 and 1
	private List<PlayerTemp> GetOwner (e_Ownership _ownership, int _ownerID)
	{
		int id = _ownerID;
		// Any ID other than 0 gives opponent 0, so only 0 and 1 give two different sides.
		int opponentID = _ownerID == 0 ? 1 : 0;
		
		List<PlayerTemp> owners = new List<PlayerTemp> ();
		
		
		if (_ownership == e_Ownership.OWNER || _ownership == e_Ownership.BOTH) {
			owners.Add (players [id]);
		}
		if (_ownership == e_Ownership.OPPONENT || _ownership == e_Ownership.BOTH) {
			owners.Add (players [opponentID]);
		}
		// RANDOM ignores _ownerID: a draw of 0 picks RoundManager's current player, and 1 picks
		// that player's opponent.
		if (_ownership == e_Ownership.RANDOM) {
			int random = RandomProvider.Range (0, 2);
			int target = random != 0 ? (1 - RoundManager.Instance.currentPlayer) : RoundManager.Instance.currentPlayer;
			
			owners.Add (players [target]);
		}

		return owners;
	}

	/// <summary>
	/// Same as GetOwner, except that RANDOM lists both players, owner then opponent, and leaves the
	/// choice of side to the caller.
	/// </summary>
	private List<PlayerTemp> GetOwner2 (e_Ownership _ownership, int _ownerID)
	{
		int id = _ownerID;
		int opponentID = _ownerID == 0 ? 1 : 0;
		
		List<PlayerTemp> owners = new List<PlayerTemp> ();
		
		
		if (_ownership == e_Ownership.OWNER || _ownership == e_Ownership.BOTH || _ownership == e_Ownership.RANDOM) {
			owners.Add (players [id]);
		}
		if (_ownership == e_Ownership.OPPONENT || _ownership == e_Ownership.BOTH || _ownership == e_Ownership.RANDOM) {
			owners.Add (players [opponentID]);
		}

		return owners;
	}

	/// <summary>
	/// Casts each element to T and drops those that fail the cast instead of throwing.
	/// </summary>
	private List<T> ConvertList<T, G> (List<G> _list)
	{
		List<T> targets = new List<T> ();
		foreach (G element in _list) {
			try {
				targets.Add ((T)(object)element);
			} catch {

			}
		}
		return targets;
	}
}
