/*
 * Checks the production-mode loading of the card data. Start boots with prod set and loads the
 * menu. For each of the five files listed in Files, the loader checks the server's hash and
 * downloads the file from DataLoader.BaseUrl if needed, writing the cache file under the save
 * folder. The tests observe this through log lines counted by Count, the cache files' write times,
 * and DataManager's state. The constructor sends Debug output to a shared writer and raises the
 * pool's minimum threads. Dispose restores those and also the static base URL, prod flag, connect
 * timeout and server data folder that the tests change.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using BestHTTP;
using Root.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Production mode: the card data checked with the server's hashes, downloaded over HTTP and cached.</summary>
public class ProdDataTests : IDisposable
{
    static readonly (string cache, string file)[] Files =
    {
        ("DataSet.tfcg", "RulesSet.json"), ("DataTypes.tfcg", "CardTypes.json"), ("DataRar.tfcg", "CardRarities.json"),
        ("DataExt.tfcg", "CardExtensions.json"), ("DataContent.tfcg", "Cards.json"),
    };

    /// <summary>
    /// The static settings are captured at construction so Dispose can put them back.
    /// </summary>
    readonly string baseUrl = DataLoader.BaseUrl;
    readonly TimeSpan connectTimeout = HTTPManager.ConnectTimeout;
    readonly StringWriter log = new StringWriter();

    readonly int workers, ports;

    public ProdDataTests()
    {
        // Synchronized guards the one writer if log lines come from more than one thread.
        Debug.logWriter = TextWriter.Synchronized(log);
        // The test runner holds pool threads; with few cores the time limits' timers would fire late.
        ThreadPool.GetMinThreads(out workers, out ports);
        ThreadPool.SetMinThreads(8, 8);
    }

    public void Dispose()
    {
        Debug.logWriter = Console.Out;
        DataLoader.BaseUrl = baseUrl;
        DataLoader.InProd = false;
        HTTPManager.ConnectTimeout = connectTimeout;
        // The data folder is restored only when a server exists.
        if (Game.Server != null) Game.Server.DataFolder = Game.DataFolder;
        ThreadPool.SetMinThreads(workers, ports);
    }

    /// <summary>Starts the program in production mode with that save folder (menu player: tutorial done).</summary>
    static void Start(string save)
    {
        Game.Boot(save, prod: true);
        PlayerPrefs.SetInt("TutoDone", 1);
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Regex.Escape makes the text literal; the count covers all log text captured so far in the
    /// test, across restarts.
    /// </summary>
    int Count(string text) => Regex.Matches(log.ToString(), Regex.Escape(text)).Count;

    static DateTime[] WriteTimes(string save) => Files.Select(f => File.GetLastWriteTimeUtc(Path.Combine(save, f.cache))).ToArray();

    [Fact]
    public void AnEmptySaveFolderDownloadsCachesAndLoadsTheFiveFiles()
    {
        string save = Scenes.FreshSave();
        Start(save);
        Scenes.RunUntil(() => PlayerDataManager.Instance.isInit, 20);

        foreach (var (cache, file) in Files)
            Assert.Equal(File.ReadAllText(Path.Combine(Game.DataFolder, file)), File.ReadAllText(Path.Combine(save, cache)));
        // With an empty save, each of the five hash checks reports a mismatch.
        Assert.Equal(5, Count("Hashes pb"));
        var data = DataManager.Instance;
        Assert.True(data.isPopulateFinished);
        Assert.True(data.UseAssetBundle);
        Assert.Equal(20, data.GlobalDataSets.Single().Player_StartHp);
        Assert.Equal(4, data.Meme_Types.Count);
        // One loaded card for each element of the Cards.json array.
        Assert.Equal(System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(Game.DataFolder, "Cards.json"))).RootElement.GetArrayLength(),
            data.Memes.Count);

        // The collection's cards take their art and sound from the asset bundles.
        EngineLoop.Frame();
        Assert.Equal("", Commands.Run("press Canvas/Home/ButtonDecks"));
        Assert.Equal("", Commands.Run("press Canvas/DeckMenu/Files/Collection"));
        EngineLoop.Run(1);
        var card = Commands.Find("Canvas/DeckMenu/MenuCollection/Grid/Cards/Card0").GetComponent<CardUI>();
        // The card's sprites are named with its id plus "_back" and "_front", and its sound clip
        // is named with the id alone.
        Assert.Equal(new[] { card.Id + "_back", card.Id + "_front", card.Id.ToString() },
            new[] { card.ImgPictureBack.sprite.name, card.ImgPictureFront.sprite.name, card.Clip.name });
    }

    [Fact]
    public void TheCacheIsKeptWhileItsHashHoldsAndOnlyAChangedFileIsDownloadedAgain()
    {
        // A private copy of the server files, so the rules can be edited without touching the
        // shared data folder.
        string serverData = Scenes.FreshSave();
        Directory.CreateDirectory(serverData);
        foreach (var (_, file) in Files) File.Copy(Path.Combine(Game.DataFolder, file), Path.Combine(serverData, file));
        Game.Server.DataFolder = serverData;
        string save = Scenes.FreshSave();
        Start(save);
        Scenes.RunUntil(() => PlayerDataManager.Instance.isInit, 20);
        var first = WriteTimes(save);

        Start(save);
        Scenes.RunUntil(() => PlayerDataManager.Instance.isInit, 20);
        // On the second start no cache file is rewritten, and all five hashes validate.
        Assert.Equal(first, WriteTimes(save));
        Assert.Equal(5, Count("Hashes validated"));
        Assert.Equal(20, DataManager.Instance.GlobalDataSets.Single().Player_StartHp);

        string rules = Path.Combine(serverData, "RulesSet.json");
        // The server copy's start HP is changed from 20 to 25.
        File.WriteAllText(rules, File.ReadAllText(rules).Replace("\"player_start_hp\": 20", "\"player_start_hp\": 25"));
        Start(save);
        Scenes.RunUntil(() => PlayerDataManager.Instance.isInit, 20);
        var third = WriteTimes(save);
        // Only the rules cache, index 0, is rewritten; the other four keep their write times.
        Assert.NotEqual(first[0], third[0]);
        Assert.Equal(first.Skip(1), third.Skip(1));
        // The count is cumulative: 5 mismatches on the first start, none on the second, and 1 on
        // the third, which gives 6.
        Assert.Equal(6, Count("Hashes pb"));
        Assert.Equal(25, DataManager.Instance.GlobalDataSets.Single().Player_StartHp);
        Assert.Equal(File.ReadAllText(rules), File.ReadAllText(Path.Combine(save, "DataSet.tfcg")));
    }

    /// <summary>
    /// A download that fails with no cached copy leaves its file unloaded, so the loading waits on
    /// (the menu is not initialised); only a connection time-out runs DataManager's Init again (seen
    /// here as the production setting read anew once it changed after the five downloads were sent).
    /// </summary>
    [Theory]
    [InlineData("refused", "Request Finished with Error!", true)]
    [InlineData("unreachable", "Connection Timed Out!", false)]
    public void AFailedDownloadLeavesTheLoadingWaiting(string server, string logged, bool prodKept)
    {
        // A 0.3 s limit makes the unreachable case time out quickly.
        HTTPManager.ConnectTimeout = TimeSpan.FromSeconds(0.3);
        var listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        // Port 0 lets the system choose a free local port.
        listener.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        int port = ((IPEndPoint)listener.LocalEndPoint).Port;
        var filler = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        // Closing the bound socket leaves the port with no listener, so connections to it are
        // refused.
        if (server == "refused") listener.Close();
        else
        {
            listener.Listen(0); // one waiting connection fills it: the next ones get no answer to connect
            filler.Connect(listener.LocalEndPoint);
        }
        try
        {
            string save = Scenes.FreshSave();
            Start(save);
            // The base URL is set after Start, pointing at the chosen port.
            DataLoader.BaseUrl = "http://127.0.0.1:" + port + "/";
            // The log text has two spaces between "New" and "url"; five lines mean all five
            // requests were made.
            Scenes.RunUntil(() => Count("New  url") == 5, 20);
            // Prod is switched off once the five downloads are out, so a second Init shows up as
            // UseAssetBundle turning false.
            DataLoader.InProd = false;
            Scenes.RunUntil(() => Count(logged) == 5, 20);
            EngineLoop.Run(1);

            var data = DataManager.Instance;
            Assert.Equal(0, data.loadingData_Step);
            Assert.False(data.isPopulateFinished);
            Assert.False(PlayerDataManager.Instance.isInit);
            // The loading panel stays fully visible.
            Assert.Equal(1, LoadingPanelManager.Instance.CanvasGroup.alpha);
            Assert.DoesNotContain(Files, f => File.Exists(Path.Combine(save, f.cache)));
            Assert.Equal(prodKept, data.UseAssetBundle);
        }
        finally
        {
            // Both sockets are disposed in every case, including the filler that was never
            // connected in the refused case.
            filler.Dispose();
            listener.Dispose();
        }
    }

    /// <summary>A cached file whose download fails (an HTTP error status, a refused connection) is kept and loaded.</summary>
    [Theory]
    [InlineData("http://127.0.0.1:8765/gone-")]
    [InlineData("http://127.0.0.1:1/")]
    public void AFailedDownloadKeepsAndLoadsTheCachedFile(string failingUrl)
    {
        string serverData = Scenes.FreshSave();
        Directory.CreateDirectory(serverData);
        foreach (var (_, file) in Files) File.Copy(Path.Combine(Game.DataFolder, file), Path.Combine(serverData, file));
        string save = Scenes.FreshSave();
        Start(save);
        // Here the server's data folder is set after Start, before player data is ready.
        Game.Server.DataFolder = serverData;
        Scenes.RunUntil(() => PlayerDataManager.Instance.isInit, 20);
        string cached = File.ReadAllText(Path.Combine(save, "DataSet.tfcg"));

        string rules = Path.Combine(serverData, "RulesSet.json");
        File.WriteAllText(rules, File.ReadAllText(rules).Replace("\"player_start_hp\": 20", "\"player_start_hp\": 25"));
        // The second start downloads from this URL, where every request fails.
        DataLoader.BaseUrl = failingUrl;
        Start(save);
        Scenes.RunUntil(() => PlayerDataManager.Instance.isInit, 20);
        // The cache is unchanged and the old start HP of 20 is loaded, even though the server's
        // copy now has 25.
        Assert.Equal(cached, File.ReadAllText(Path.Combine(save, "DataSet.tfcg")));
        Assert.Equal(20, DataManager.Instance.GlobalDataSets.Single().Player_StartHp);
    }

    /// <summary>A hash that cannot be checked (the check refused, the service out of reach) counts as changed: the file is downloaded.</summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AnUncheckedHashDownloadsTheFiles(bool serviceDown)
    {
        string endpoint = ClientProvider.ServerEndpoint;
        try
        {
            string save = Scenes.FreshSave();
            Start(save);
            // The server refuses every hash validation call.
            Game.Server.Refused.Add("profile.validatehash");
            var data = DataManager.Instance;
            if (serviceDown)
            {
                // With the endpoint out of reach, the data fetch is started again as a coroutine.
                ClientProvider.ServerEndpoint = "nowhere";
                data.StartCoroutine(data.FetchTfcqData());
            }
            Scenes.RunUntil(() => data.isPopulateFinished, 20);
            // Every cache file ends up equal to its server file, so all five files were
            // downloaded.
            foreach (var (cache, file) in Files)
                Assert.Equal(File.ReadAllText(Path.Combine(Game.DataFolder, file)), File.ReadAllText(Path.Combine(save, cache)));
        }
        finally
        {
            ClientProvider.ServerEndpoint = endpoint;
            Game.Server.Refused.Clear();
        }
    }
}
