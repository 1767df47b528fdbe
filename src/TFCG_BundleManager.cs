using System;
using System.Collections;
using Root.DesignPatterns;
using UnityEngine;

/// <summary>
/// Loads the card art and sounds in production. The assets are read through Resources under
/// "bundle/asset" (e.g. "cards_textures/1_back", "card_audio/1").
/// </summary>
public class TFCG_BundleManager : SingletonPattern<TFCG_BundleManager>
{
    public bool IsInitializedComplete;

    void Awake()
    {
        Init();
    }

    void Start()
    {
        IsInitializedComplete = true;
    }

    /// <summary>
    /// Calls _onLoaded with the asset, or with null when it is missing.
    /// </summary>
    public IEnumerator LoadAsset<T>(string _bundleName, string _assetName, Action<T> _onLoaded) where T : UnityEngine.Object
    {
        T asset = Resources.Load<T>(_bundleName + "/" + _assetName);
        if (_onLoaded != null)
            _onLoaded(asset);
        yield break;
    }
}
