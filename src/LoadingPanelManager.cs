/*
 * Drives a loading overlay that persists across scenes. StartLoading blocks input, picks a spinner
 * sprite, starts a looping rotation and fades the panel in, and StopLoading fades it out and halts
 * the spinner. ShowLoading wraps the pair so callers can end the overlay by disposing the returned
 * object. Tween handles are kept so that a new start or a stop can kill an animation still in
 * progress.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.UI;
using I2.Loc;
using System;
using TMPro;

public class LoadingPanelManager : MonoBehaviour
{
    //============================
    //        PUBLIC
    //============================
    public Sprite[] SpsLoading;

    public Image ImgLoadingTroll;
    public CanvasGroup CanvasGroup;
    public Image BackgroundTransparent;
    public Image BackgroundImage;
    public TextMeshProUGUI Message;
    public Localize LocMessage;
    public Transform TLoading;
    public Localize TextTipsLoc;

    //============================
    //        PRIVATE
    //============================
    private int currentIdTips;
    private Tween tweenLoading;
    private Tween tweenFade;

    //============================
    //        PROPERTY
    //============================
    public static LoadingPanelManager Instance
    {
        get;
        set;
    }

    //============================
    //        OVERRIDE
    //============================
    void Awake()
    {
        // The first instance becomes the shared Instance and is kept across scene loads, and any
        // later copy destroys its own GameObject.
        if (Instance != null)
        {
            Destroy (gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad (gameObject);
        }
    }

    //============================
    //        PUBLIC
    //============================
    public IDisposable ShowLoading(string _message, bool _withImage = false, bool _immediate = false,bool _isError = false)
    {
        StartLoading (_message, _withImage, _immediate, _isError);
        // Disposing calls the parameterless StopLoading, so the panel disappears at once rather
        // than fading out.
        return new Stormancer.DisposableAction(() => StopLoading());
    }

    public void StartLoading(string _message, bool _withImage = false, bool _immediate = false,bool _isError = false)
    {
        CanvasGroup.blocksRaycasts = true;

        TipsRoutine ();

        // Connection and disconnection messages get the sprite at index 2, and every other message
        // gets index 1. Index 0 is not used here.
        if (_message == "UI/LOADING_CONNECTION" || _message == "UI/LOADING_DISCONNECTION") {
            ImgLoadingTroll.sprite = SpsLoading [2];
        } else {
            ImgLoadingTroll.sprite = SpsLoading [1];
        }
        
        TLoading.gameObject.SetActive(true);

        // This rotates a full turn every 2 seconds and loops forever with Incremental, so it only
        // stops when the tween is killed in StopLoading, or here when a loading starts again.
        tweenLoading.Kill(false);
        tweenLoading = TLoading.DORotate(new Vector3(0, 0, -360f), 2f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);

        BackgroundTransparent.raycastTarget = true;
        
        SetMessage(_message, _isError);
        
        BackgroundImage.gameObject.SetActive(_withImage);

        if(_immediate)
            CanvasGroup.alpha = 1;
        else
            tweenFade = CanvasGroup.DOFade(1, .5f);
    }

    public void StopLoading(bool _immediate)
    {
        BackgroundTransparent.raycastTarget = false;
        // A fade-in still running would bring the panel back after it is hidden.
        tweenFade.Kill(false);

        // Immediate mode hides everything now. Otherwise input stays blocked and the spinner keeps
        // turning until the half-second fade-out completes.
        if(_immediate)
        {
            CanvasGroup.alpha = 0;
            CanvasGroup.blocksRaycasts = false;
            tweenLoading.Kill(false);
            TLoading.gameObject.SetActive(false);
        }
        else
        {
            CanvasGroup.DOFade(0, .5f).OnComplete(() =>
                {
                    tweenLoading.Kill(false);
                    TLoading.gameObject.SetActive(false);
                    CanvasGroup.blocksRaycasts = false;
                });
        }
    }

    public void StopLoading()
    {
        StopLoading(true);
    }

    public void SetMessage(string _message, bool _isError = false)
    {
        // The same string is used both as the literal text and as the localization term for
        // LocMessage.
        Message.color = !_isError ? new Color (0.12f, 0.27f, 0.58f) : Color.red;
        Message.text = _message;
        LocMessage.SetTerm(_message, null);
    }

    public void TipsRoutine()
    {
        // Random.Range with integers excludes its upper bound, so the term is one of TIPS/TIPS_1
        // to TIPS/TIPS_20.
        TextTipsLoc.SetTerm("TIPS/TIPS_" + UnityEngine.Random.Range(1, 21), null);
    }
}
