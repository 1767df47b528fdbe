// Stand-in for the in-house framework's Root.Settings: where the game saves (Saving.SavePath, the
// engine's save folder) and where its card-data JSON files come from (DataLoader). The settings
// the start program may change are the static fields of DataLoader (stand-in only).
using System;
using BestHTTP;

namespace Root.Settings
{
    public static class RootBinding
    {
        public static Saving Save { get; } = new Saving();
        public static DataLoader DataLoading { get; } = new DataLoader();
    }

    public class Saving
    {
        public string SavePath { get { return UnityEngine.Application.persistentDataPath; } }
    }

    public class DataLoader
    {
        /// <summary>Stand-in setting: production mode (data checked with the server and downloaded).</summary>
        public static bool InProd = false;

        /// <summary>Stand-in setting: the address the data files are served from (the server stand-in serves there too).</summary>
        public static string BaseUrl = "http://127.0.0.1:8765/";

        /// <summary>Stand-in setting: file name per URL type (0 cards, 1 extensions, 2 rarities, 3 types, 4 config), as the server names them.</summary>
        public static string[] JsonFileNames = { "Cards.json", "CardExtensions.json", "CardRarities.json", "CardTypes.json", "RulesSet.json" };

        public bool IsInProd()
        {
            return InProd;
        }

        public string GetJsonUrl(int urlType)
        {
            return BaseUrl + JsonFileNames[urlType];
        }

        /// <summary>Fetches overrideUrl when given, else the URL of urlType; onFinished runs on the main thread.</summary>
        public void LoadJson_BestHttp_Delegate(int urlType, HTTPMethods method, OnRequestFinishedDelegate onFinished, string postData, string overrideUrl)
        {
            string url = string.IsNullOrEmpty(overrideUrl) ? GetJsonUrl(urlType) : overrideUrl;
            var request = new HTTPRequest(new Uri(url), method, onFinished);
            request.Send();
        }
    }
}
