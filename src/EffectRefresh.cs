/*
 * Changes card attack and HP as a card effect by adding, multiplying or swapping them. Init stores
 * the card and refresh data. Execute builds a log line and hands DoEffect to the card's view, and
 * DoEffect runs ExecuteCommand with the card as source. Unlike the sibling effects, ExecuteCommand
 * is an instance method because it keeps oldRefreshValue between calls, which lets TRIG_ON_REFRESH
 * effects apply only the change in a presence count since the last run. CheckTrigger lets
 * TRIG_ON_REFRESH effects fire on any event type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Root.DesignPatterns;
using DG.Tweening;

public class EffectRefresh : A_Effect
{
    private CardTempScript card;
    private Data_Effect_Refresh dataEffect;
    /// <summary>
    /// Holds the presence count seen by the previous ExecuteCommand call, and starts at 0.
    /// </summary>
    private int oldRefreshValue;

    public EffectRefresh() { }

    public override void Init(CardTempScript _card, Data_Effect _dataEffect)
    {
        card = _card;
        dataEffect = (Data_Effect_Refresh)_dataEffect;
        order = _dataEffect.Order;
    }

    public override void Execute()
    {
        // For quantifiers not listed below, the suffix stays a single space.
        string debug = " ";

        switch (dataEffect.Refresh_Quantity_Type)
        {
            case e_Quantifier.STATS_ADD:
                debug = "Atk + " + dataEffect.Refresh_Quantity_Attack + " HP + " + dataEffect.Refresh_Quantity_Hp;
                break;
            case e_Quantifier.STATS_MUL:
                debug = "Atk x " + dataEffect.Refresh_Quantity_Attack + " HP x " + dataEffect.Refresh_Quantity_Hp;
                break;
            case e_Quantifier.STATS_SWAP:
                debug = "Atk <-> HP";
                break;
        }

        // The specific id is logged only when the selector's name contains SPECIFIC.
        Debug.Log("\"" + card.card.name + "\" REFRESH " + dataEffect.Refresh_Target + (!dataEffect.Refresh_Target.ToString().Contains("SPECIFIC") ? string.Empty : " " + dataEffect.Refresh_Target_Specific) + " " + dataEffect.TargetOwnership + debug);

        card.cardView.EffectView(DoEffect);
    }

    public void DoEffect()
    {
        ExecuteCommand(dataEffect, card);
    }

    /// <summary>
    /// Refresh stats of card from variable (referencial card's stats, number of meme on board, hand or game, rage points...) or absolut values (atk, hp, ...) in many different ways (swap, multiply, add...)
    /// </summary>
    /// <param name="_dataEffectRefresh">Data for refresh effects</param>
    /// <param name="_source">Source of effect</param>
    public void ExecuteCommand(Data_Effect_Refresh _dataEffectRefresh, CardTempScript _source)
    {
        // Starts from the stored value, so the stored count stays unchanged if no target takes the
        // TRIG_ON_REFRESH path.
        int newRefreshValue = oldRefreshValue;
        for (int x = TargetManager.Instance.GetNbMultiply(_dataEffectRefresh, _source); x > 0; x--)
        {
            // Targets are fetched again on each pass.
            List<CardTempScript> target = TargetManager.Instance.GetTargets<CardTempScript>(_dataEffectRefresh.Refresh_Target, _dataEffectRefresh.TargetOwnership, _dataEffectRefresh, _source, _dataEffectRefresh.Refresh_Target_Specific);

            foreach (CardTempScript c in target)
            {
                int initialAttack = c.dmg;
                int initialHp = c.hp;

                switch (_dataEffectRefresh.Refresh_Quantity_Type)
                {
                    case e_Quantifier.STATS_ADD:
                        if (_dataEffectRefresh.Trigger_Type == e_TriggerType.TRIG_ON_REFRESH)
                        {
                            // Without a meme filter, presence is 1 only when CheckPresence(-1,
                            // OWNER, card) returns exactly 1, and 0 otherwise. With a filter, the
                            // raw count for Trigger_TargetId is used. Both checks pass this
                            // effect's card, not the target.
                            int checkPresence = TargetManager.Instance.CheckPresence(-1, e_Ownership.OWNER, card) == 1 ? 1 : 0;

                            if (_dataEffectRefresh.Trigger_MemeType != e_TriggerTarget.MEME_NONE)
                                checkPresence = TargetManager.Instance.CheckPresence(_dataEffectRefresh.Trigger_TargetId, _dataEffectRefresh.Trigger_TargetOwnership, card);

                            // Only the difference from the last count is applied, so the bonus
                            // follows the count. Example: Refresh_Quantity_Attack 2, old count 1
                            // and new count 3 give +4 attack. If the count later drops to 0, the
                            // next run gives -6.
                            c.dmg += (checkPresence - oldRefreshValue) * _dataEffectRefresh.Refresh_Quantity_Attack;
                            c.hp += (checkPresence - oldRefreshValue) * _dataEffectRefresh.Refresh_Quantity_Hp;

                            // Feedback shows only when the count changed. Channel 1 marks attack
                            // and 2 marks HP, with a + prefix for gains and none for losses.
                            if (checkPresence != oldRefreshValue)
                            {
                                if (c.dmg - initialAttack > 0)
                                    c.cardView.FeedBackText(c.dmg - initialAttack, 1, "+");
                                else if (c.dmg - initialAttack < 0)
                                    c.cardView.FeedBackText(c.dmg - initialAttack, 1, string.Empty);

                                if (c.hp - initialHp > 0)
                                    c.cardView.FeedBackText(c.hp - initialHp, 2, "+");
                                else if (c.hp - initialHp < 0)
                                    c.cardView.FeedBackText(c.hp - initialHp, 2, string.Empty);
                            }

                            // Stored once the command is done, so every target and pass gets
                            // the same change.
                            newRefreshValue = checkPresence;

                            // RefreshStats is called only on this presence-based path.
                            c.RefreshStats();
                        }
                        else
                        {
                            // Other triggers add the flat quantities every time the command runs.
                            c.dmg += _dataEffectRefresh.Refresh_Quantity_Attack;
                            c.hp += _dataEffectRefresh.Refresh_Quantity_Hp;


                            if (c.dmg - initialAttack > 0)
                                c.cardView.FeedBackText(c.dmg - initialAttack, 1, "+");
                            else if (c.dmg - initialAttack < 0)
                                c.cardView.FeedBackText(c.dmg - initialAttack, 1, string.Empty);


                            if (c.hp - initialHp > 0)
                                c.cardView.FeedBackText(c.hp - initialHp, 2, "+");
                            else if (c.hp - initialHp < 0)
                                c.cardView.FeedBackText(c.hp - initialHp, 2, string.Empty);
                        }
                        break;
                    case e_Quantifier.STATS_MUL:
                        // A factor of 0 leaves that stat unchanged instead of zeroing it. Example:
                        // dmg 3 with attack factor 2 becomes 6.
                        if (_dataEffectRefresh.Refresh_Quantity_Attack != 0)
                        {
                            c.cardView.FeedBackText(_dataEffectRefresh.Refresh_Quantity_Attack, 1, "x");
                            c.dmg *= _dataEffectRefresh.Refresh_Quantity_Attack;
                        }

                        if (_dataEffectRefresh.Refresh_Quantity_Hp != 0)
                        {
                            c.cardView.FeedBackText(_dataEffectRefresh.Refresh_Quantity_Hp, 2, "x");
                            c.hp *= _dataEffectRefresh.Refresh_Quantity_Hp;
                        }
                        break;
                    case e_Quantifier.STATS_SWAP:
                        // Swaps attack and HP without any feedback text.
                        int tmp = c.dmg;

                        c.dmg = c.hp;
                        c.hp = tmp;
                        break;
                }

                // The view is redrawn only when a stat actually changed.
                if ((initialAttack != c.dmg) || (initialHp != c.hp))
                {
                    initialAttack = c.dmg;
                    initialHp = c.hp;
                    c.cardView.RefreshCardStats(c.dmg, c.hp);
                }
            }
        }
        // Saved once after all passes and targets, so the next call measures its change from this
        // count.
        oldRefreshValue = newRefreshValue;
    }

    public override e_TriggerType GetTriggerType()
    {
        return dataEffect.Trigger_Type;
    }

    public override bool CheckTrigger(e_TriggerType _type, CardTempScript _source)
    {
        int owner = _source != null ? _source.ownerID : RoundManager.Instance.currentPlayer;
        // Unlike the other effects, a null source counts as this card itself, so MEME_SELF passes.
        int memeID = _source != null ? _source.id : card.id;

        if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SELF && memeID != card.id)
            return false;

        // Only TRIGGER cards filter by who caused the event.
        if (card.card.Type == e_MemeType.TRIGGER)
        {
            switch (dataEffect.Trigger_TargetOwnership)
            {
                case e_Ownership.OPPONENT:
                    if (owner == card.ownerID)
                        return false;
                    break;
                case e_Ownership.OWNER:
                    if (owner != card.ownerID)
                        return false;
                    break;
            }
        }

        // TRIG_ON_REFRESH effects fire on any event type once the filters above pass.
        if (dataEffect.Trigger_Type == e_TriggerType.TRIG_ON_REFRESH)
            return true;

        if (_type == dataEffect.Trigger_Type)
        {
            // MEME_SELF needs no further source check because the id test above already ran.
            // MEME_SPECIFIC needs a non-null source whose id matches.
            if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_ANY)
                return true;
            else if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_NONE)
                return true;
            else if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SELF)
                return true;
            else if (dataEffect.Trigger_MemeType == e_TriggerTarget.MEME_SPECIFIC && _source && dataEffect.Trigger_TargetId == _source.id)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns 0 whatever data or source it gets.
    /// </summary>
    public static int GetQuantityAmount(Data_Effect_Refresh _dataEffectRefresh, CardTempScript _cardSource)
    {
        return 0;
    }
}
