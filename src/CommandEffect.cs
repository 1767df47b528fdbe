/*
 * Bridges console commands and the rage mechanic to the card effect system. Each [CommandHandler]
 * method packs its arguments into a newly created effect data asset and passes it to that effect's
 * static ExecuteCommand with no source card, so these effects run outside any card's trigger flow.
 * The rage flow starts with ActivateRage, which rolls and shows three of six choices. The player
 * then cancels with ReturnRage or picks with DoRage, which spends the current player's RP and
 * applies the choice; StopRage hides everything at once. The flags isOnRage and HasActivateRage,
 * the backdrop image and the rolled possibleChoices are shared between these calls.
 */
using System.Collections.Generic;
using UnityEngine;
using Opencoding.CommandHandlerSystem;
using Root.DesignPatterns;
using Root.MVVM.Controller;
using Root.MVVM.Model;
using Root.MVVM.View;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class CommandEffect : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake, so other objects can use it from their Start methods; with several
    /// instances, the last one awakened wins.
    /// </summary>
    public static CommandEffect instance;

    public GameObject rageUI;
    /// <summary>
    /// True while the choice panel is open. ActivateRage sets it once its checks pass, and
    /// ReturnRage and DoRage clear it.
    /// </summary>
    public bool isOnRage = false;
    public Image ImgRedBackRage;
    /// <summary>
    /// Gates the roll in ActivateRage: while true, reopening the panel shows the choices already
    /// rolled. Only DoRage clears it, and only when player 0 is current, so cancelling with
    /// ReturnRage keeps the same three choices.
    /// </summary>
    public bool HasActivateRage = false;
    /// <summary>
    /// Indexed 0 to 2 in step with ImgRageChoices and possibleChoices; ActivateRage writes exactly
    /// three slots, so each array needs at least three elements.
    /// </summary>
    public TextMeshProUGUI[] rageUITexts = new TextMeshProUGUI[3];
    public Image[] ImgRageChoices = new Image[3];
    public RefreshFeedBack RagePopup;
    public Image ImgRagePopup;
    public TextMeshProUGUI TextRagePopup;
    /// <summary>
    /// Indexed by choice value 0 to 5, both for the panel icons and for the popup in DoRage, so it
    /// needs six sprites in that order.
    /// </summary>
    public List<Sprite> SpsRageChoices = new List<Sprite>();
    /// <summary>
    /// The three rolled choice values in panel slot order, refilled only when a new roll happens.
    /// </summary>
    public List<int> possibleChoices = new List<int>();

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Registers this object's [CommandHandler] methods, HandFull included, with the command
        // handler system; this runs in Start, after instance has been set in Awake.
        CommandHandlers.RegisterCommandHandlers(this);
    }

    #region Commands

    [CommandHandler]
    private void Do_EffectDeal(e_TargetSelector _target, int _specificTargetID, e_Ownership _targetOwnership, e_Quantifier _quantityType, int _quantity)
    {
        // Quantifiers that read the source card, such as MEME_ATK, need one, and none is passed
        // from here.
        var A_Data = ScriptableObject.CreateInstance<Data_Effect_Deal>();
        A_Data.Deal_Target = _target;
        A_Data.Deal_Target_Specific = _specificTargetID;
        A_Data.Deal_Quantity_Type = _quantityType;
        A_Data.Deal_Quantity = _quantity;
        A_Data.TargetOwnership = _targetOwnership;

        EffectDeal.ExecuteCommand(A_Data);
    }

    [CommandHandler]
    private void Do_EffectHeal(e_TargetSelector _target, int _specificTargetID, e_Ownership _targetOwnership, e_Quantifier _quantityType, int _quantity)
    {
        var A_Data = ScriptableObject.CreateInstance<Data_Effect_Heal>();
        A_Data.Heal_Target = _target;
        A_Data.Heal_Target_Specific = _specificTargetID;
        A_Data.Heal_Quantity_Type = _quantityType;
        A_Data.Heal_Quantity = _quantity;
        A_Data.TargetOwnership = _targetOwnership;

        EffectHeal.ExecuteCommand(A_Data);
    }

    [CommandHandler]
    private void Do_EffectDestroy(e_TargetSelector _target, int _specificTargetID, e_Ownership _targetOwnership, int _quantity)
    {
        var A_Data = ScriptableObject.CreateInstance<Data_Effect_Destroy>();
        A_Data.Destroy_Target = _target;
        A_Data.Destroy_Target_Specific = _specificTargetID;
        A_Data.Destroy_Quantity = _quantity;
        A_Data.TargetOwnership = _targetOwnership;

        EffectDestroy.ExecuteCommand(A_Data);
    }

    [CommandHandler]
    private void Do_EffectPut(int _quantity, e_TargetSelector _target, int _specificTargetID, e_Ownership _targetOwnership, e_WhereFrom _from, e_WhereTo _to)
    {
        var A_Data = ScriptableObject.CreateInstance<Data_Effect_Put>();
        A_Data.Put_Target = _target;
        A_Data.Put_Target_Specific = _specificTargetID;
        A_Data.Put_Quantity = _quantity;
        A_Data.Put_From = _from;
        A_Data.Put_To = _to;
        A_Data.TargetOwnership = _targetOwnership;

        EffectPut.ExecuteCommand(A_Data);
    }

    [CommandHandler]
    private void Do_EffectDraw(int _quantity, e_Ownership _targetOwnership)
    {
        var A_Data = ScriptableObject.CreateInstance<Data_Effect_Draw>();
        A_Data.Draw_Quantity = _quantity;
        A_Data.TargetOwnership = _targetOwnership;

        EffectDraw.ExecuteCommand(A_Data);
    }

    [CommandHandler]
    private void Do_EffectSpawn(int _specificTargetID, e_Ownership _targetOwnership, e_SlotOption _slotOption, int _slotID = 1)
    {
        var A_Data = ScriptableObject.CreateInstance<Data_Effect_Spawn>();
        A_Data.Spawn_Target_Specific = _specificTargetID;
        A_Data.Spawn_Target_SlotPosition = _slotOption;
        A_Data.TargetOwnership = _targetOwnership;

        // _slotID defaults to 1 and is forwarded as the _boardID argument, alongside the slot
        // option stored in the data.
        EffectSpawn.ExecuteCommand(A_Data, null, _boardID: _slotID);
    }

    [CommandHandler]
    private void Do_EffectSwap(e_SwapOptions _swapOption)
    {
        var A_Data = ScriptableObject.CreateInstance<Data_Effect_Swap>();
        A_Data.SwapOption = _swapOption;

        EffectSwap.ExecuteCommand(A_Data);
    }

    [CommandHandler]
    private void Do_EffectTransform(e_TargetSelector _target, int _specificTargetID, e_Ownership _targetOwnership, e_TargetSelector _transformInto, int _transformIntoSpecificID, e_WhereFrom _from, e_Ownership _intoOwnership)
    {
        var A_Data = ScriptableObject.CreateInstance<Data_Effect_Transform>();
        A_Data.Transform_Target = _target;
        A_Data.Transform_Target_Specific = _specificTargetID;
        A_Data.TargetOwnership = _targetOwnership;
        A_Data.Transform_Into_Target = _transformInto;
        A_Data.Transform_Into_Target_Specific = _transformIntoSpecificID;
        A_Data.Transform_Into_GetFrom = _from;
        A_Data.Transform_Into_Target_Owner = _intoOwnership;

        EffectTransform.ExecuteCommand(A_Data);
    }

    [CommandHandler]
    private void Do_EffectDiscard(int _quantity, e_DiscardOptions _discardOption, e_Ownership _targetOwnership)
    {
        var A_Data = ScriptableObject.CreateInstance<Data_Effect_Discard>();
        A_Data.Discard_Option = _discardOption;
        A_Data.Discard_Quantity = _quantity;
        A_Data.TargetOwnership = _targetOwnership;

        EffectDiscard.ExecuteCommand(A_Data);
    }

    [CommandHandler]
    private void Do_EffectGiveRage(e_Quantifier _qtyType, int _quantity, e_Ownership _targetOwnership)
    {
        var A_Data = ScriptableObject.CreateInstance<Data_Effect_GiveRage>();
        A_Data.GiveRage_Quantity_Type = _qtyType;
        A_Data.GiveRage_Quantity = _quantity;
        A_Data.TargetOwnership = _targetOwnership;

        EffectGiveRage.ExecuteCommand(A_Data);
    }

    #endregion

    /// <summary>
    /// Opens the rage choice panel. Only the PLAYCARD phase is accepted, and only if the current
    /// player can still play a card and has at least 100 RP.
    /// </summary>
    public void ActivateRage()
    {
        if (RoundManager.Instance.currentPhase != RoundManager.e_GamePhase.PLAYCARD
            || RoundManager.Instance.players[RoundManager.Instance.currentPlayer].nbCardPlayable <= 0 || RoundManager.Instance.players[RoundManager.Instance.currentPlayer].RP < 100)
            return;

        // The effect prefab is loaded from Resources and instantiated on each activation, then
        // destroyed after 0.5 s, the same length as the backdrop fade.
        var part = Instantiate(Resources.Load<GameObject>("rage/Data/rage_fx_2048_0303_baked"));
        
        ImgRedBackRage.gameObject.SetActive(true);
        // Fades the backdrop to 0.66 alpha over 0.5 s; StopRage, ReturnRage and DoRage later bring
        // it back to zero.
        ImgRedBackRage.DOFade(0.66f, 0.5f);
        Destroy(part, 0.5f);
        // The checks above have passed, so the panel below shows with the backdrop.
        isOnRage = true;

        if (RoundManager.Instance.currentPhase == RoundManager.e_GamePhase.PLAYCARD)
        {
            if(RoundManager.Instance.players[RoundManager.Instance.currentPlayer].nbCardPlayable > 0 && RoundManager.Instance.players[RoundManager.Instance.currentPlayer].RP >= 100)
            {
                // The panel is shown on every activation; only the contents written below depend
                // on whether a roll is due.
                rageUI.SetActive(true);

                if (!HasActivateRage)
                {

                    HasActivateRage = true;

                    possibleChoices.Clear();

                    // Choices are drawn without replacement from the six values, so the three
                    // slots always differ. Example: Range(0, 6) returns 4, slot 0 gets value 4 and
                    // the pool becomes {0, 1, 2, 3, 5}; the next draw uses Range(0, 5) over that
                    // shorter pool.
                    List<int> rageChoicePool = new List<int>() { 0, 1, 2, 3, 4, 5 };
                    for (int i = 0; i < 3; i++)
                    {
                        // Unity's integer Random.Range excludes its upper bound, so _choice is
                        // always a valid index into the current pool.
                        int _choice = Random.Range(0, rageChoicePool.Count);

                        possibleChoices.Add(rageChoicePool[_choice]);
                        ImgRageChoices[i].sprite = SpsRageChoices[rageChoicePool[_choice]];

                        // Each value maps to one localization term; DoRage maps the same values to
                        // the same terms for its popup.
                        switch (rageChoicePool[_choice])
                        {
                            case 0:
                                rageUITexts[i].text = LocalizationManager.GetTermTranslation("UI_GAME/RAGE_DEAL");
                                break;

                            case 1:
                                rageUITexts[i].text = LocalizationManager.GetTermTranslation("UI_GAME/RAGE_HEAL");
                                break;

                            case 2:
                                rageUITexts[i].text = LocalizationManager.GetTermTranslation("UI_GAME/RAGE_ONEMORE");
                                break;

                            case 3:
                                rageUITexts[i].text = LocalizationManager.GetTermTranslation("UI_GAME/RAGE_DRAWMAX");
                                break;

                            case 4:
                                rageUITexts[i].text = LocalizationManager.GetTermTranslation("UI_GAME/RAGE_SWAP");
                                break;

                            case 5:
                                rageUITexts[i].text = LocalizationManager.GetTermTranslation("UI_GAME/RAGE_DESTROY");
                                break;
                        }

                        // Removing by value drops exactly the drawn entry, since each value
                        // appears once in the pool.
                        rageChoicePool.Remove(rageChoicePool[_choice]);
                    }
                }
            }
        }
    }

    #region RageManager

    /// <summary>
    /// Cancels the panel without spending RP; the 0.25 s fade to zero waits for the 0.66 fade to
    /// end, then hides the backdrop.
    /// </summary>
    public void ReturnRage()
    {
        ImgRedBackRage.gameObject.SetActive(true);
        ImgRedBackRage.DOFade(0.66f, 0.5f);

        rageUI.SetActive(false);
        ImgRedBackRage.DOFade(0f, 0.25f).SetDelay(0.5f).OnComplete(() => ImgRedBackRage.gameObject.SetActive(false));

        isOnRage = false;
    }

    public void StopRage()
    {
        // Sets alpha to zero directly, with no tween, so the next DOFade to 0.66 in ActivateRage
        // starts from fully transparent.
        ImgRedBackRage.color = new Color(ImgRedBackRage.color.r, ImgRedBackRage.color.g, ImgRedBackRage.color.b, 0);
        rageUI.SetActive(false);
        ImgRedBackRage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Applies rage choice _value, one of the values rolled into possibleChoices, for the current
    /// player, and shows a popup naming it.
    /// </summary>
    public void DoRage(int _value)
    {
        // Only a turn of player 0 clears the roll, so that player's next activation rolls fresh
        // choices; for other players HasActivateRage stays as it is.
        if (RoundManager.Instance.currentPlayer == 0)
        {
            HasActivateRage = false;
        }

        // All RP is spent, not just the 100 that ActivateRage requires; for example, 140 RP drops
        // to 0.
        RoundManager.Instance.players[RoundManager.Instance.currentPlayer].RP = 0;

        ImgRedBackRage.gameObject.SetActive(true);
        ImgRedBackRage.DOFade(0.66f, 0.5f);

        rageUI.SetActive(false);
        // Here the fade-out waits 1 s rather than ReturnRage's 0.5 s, then deactivates the
        // backdrop.
        ImgRedBackRage.DOFade(0f, 0.25f).SetDelay(1f).OnComplete(() => ImgRedBackRage.gameObject.SetActive(false));

        isOnRage = false;

        // A value outside 0 to 5 matches no case, so no effect runs and the popup keeps its
        // previous text, but the sprite lookup below still uses it as an index.
        switch (_value)
        {
            case 0:
                TextRagePopup.text = LocalizationManager.GetTermTranslation("UI_GAME/RAGE_DEAL");
                RageDeal();
                break;

            case 1:
                TextRagePopup.text = LocalizationManager.GetTermTranslation("UI_GAME/RAGE_HEAL");
                RageHeal();
                break;

            case 2:
                TextRagePopup.text = LocalizationManager.GetTermTranslation("UI_GAME/RAGE_ONEMORE");
                MoreMemes();
                break;

            case 3:
                TextRagePopup.text = LocalizationManager.GetTermTranslation("UI_GAME/RAGE_DRAWMAX");
                HandFull();
                break;

            case 4:
                TextRagePopup.text = LocalizationManager.GetTermTranslation("UI_GAME/RAGE_SWAP");
                SwapAll();
                break;

            case 5:
                TextRagePopup.text = LocalizationManager.GetTermTranslation("UI_GAME/RAGE_DESTROY");
                RageDestroy();
                break;
        }

        ImgRagePopup.sprite = SpsRageChoices[_value];
        // Calls the popup's OnEnable directly, rather than cycling its GameObject off and on.
        RagePopup.OnEnable();
    }

    #endregion

    private void RageDeal()
    {
        // Deals 3 damage to a player target with no source card. When player 0 is current the
        // ownership is OPPONENT, otherwise OWNER, and TargetManager resolves which side each
        // means.
        if (RoundManager.Instance.currentPlayer == 0)
        {
            Do_EffectDeal(e_TargetSelector.PLAYER, 0, e_Ownership.OPPONENT, e_Quantifier.VALUE, 3);
        }
        else
        {
            Do_EffectDeal(e_TargetSelector.PLAYER, 0, e_Ownership.OWNER, e_Quantifier.VALUE, 3);
        }

        rageUI.SetActive(false);
    }

    private void RageHeal()
    {
        // Heals 5 with the ownership choice mirrored from RageDeal: OWNER when player 0 is
        // current, OPPONENT otherwise.
        if (RoundManager.Instance.currentPlayer == 0)
        {
            Do_EffectHeal(e_TargetSelector.PLAYER, 0, e_Ownership.OWNER, e_Quantifier.VALUE, 5);
        }
        else
        {
            Do_EffectHeal(e_TargetSelector.PLAYER, 0, e_Ownership.OPPONENT, e_Quantifier.VALUE, 5);
        }

        rageUI.SetActive(false);
    }

    private void MoreMemes()
    {
        // Raises the current player's playable-card count by one.
        RoundManager.Instance.players[RoundManager.Instance.currentPlayer].nbCardPlayable++;
    }

    [CommandHandler]
    public void HandFull()
    {
        // Tops the hand up to the limit in the first global data set: with a limit of 7 and 4
        // cards in hand, it draws 3. It is also a command handler, so it can run outside the rage
        // flow.
        PlayerTemp player = RoundManager.Instance.players[RoundManager.Instance.currentPlayer];
        int maxcard = SingletonPattern<DataManager>.Instance.GlobalDataSets[0].PlayerHand_NbCardMax;
        player.Draw(maxcard - player.hand.cards.Count);
    }

    private void SwapAll()
    {
        // Swaps using the BOARDS option, with no source card.
        Do_EffectSwap(e_SwapOptions.BOARDS);
    }

    private void RageDestroy()
    {
        // MEME_ALL on both sides with quantity 1, so the destroy effect makes one pass over
        // whatever targets TargetManager returns.
        Do_EffectDestroy(e_TargetSelector.MEME_ALL, 0, e_Ownership.BOTH, 1);
        rageUI.SetActive(false);
    }
}
