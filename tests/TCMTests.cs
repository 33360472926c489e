/*
 * Runs the scripts end to end against the TornServer program loaded in-process: StartServer picks
 * a free loopback port, starts that program's entry point on a background thread with the data
 * file and URL, and polls until it answers. Each test writes its own copy of data.json to DATA,
 * which the server rereads on every request, so a test changes the server's answers by editing
 * data and calling Write. Scene assembles the components, and Run plays one coroutine to its end.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using TornCity;
using UnityEngine;
using Xunit;

// One class, so that the tests run one after another: the scripts keep static state.
public class TCMTests {

    /// <summary>
    /// Set before URL: static initialisers run in textual order, and StartServer hands this path to
    /// the server.
    /// </summary>
    static readonly string DATA = Path.Combine(Directory.CreateTempSubdirectory().FullName, "data.json");
    static readonly string URL = StartServer();

    /// <summary>
    /// xUnit makes a new instance for every test, so each starts from the unedited data.json in the
    /// working directory.
    /// </summary>
    readonly JsonNode data = JsonNode.Parse(File.ReadAllText("data.json"));

    public TCMTests() {
        // A fresh folder per test, so files saved by one test are never loaded by another.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Write();
    }

    static string StartServer() {
        // Port 0 lets the system choose a free port; the listener is stopped at once so the server
        // can bind it.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
        listener.Stop();

        // the arguments are taken here: the server's thread may not read this class's statics before they are set
        object[] args = { new[] { DATA, url } };
        // The entry point takes one string array, so that array is wrapped as the single element
        // of args; a background thread does not keep the test process alive.
        new Thread(() => Assembly.Load("TornServer").EntryPoint.Invoke(null, args)) { IsBackground = true }.Start();
        // Tries up to 100 times, 100 ms apart; any HTTP answer, even an error status, ends the
        // wait, while a refused connection surfaces from Wait as an AggregateException.
        for (int i = 0; i < 100; i++) {
            try {
                new HttpClient().GetAsync(url).Wait();
                break;
            } catch (AggregateException) {
                Thread.Sleep(100);
            }
        }
        return url;
    }

    void Write() {
        File.WriteAllText(DATA, data.ToJsonString());
    }

    static void Track() {
        // Gives the tracker one item, id 10, with every other field at its default; it must run
        // after the constructor has set the data folder.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "market_tracker.json"), "{\"items\":[{\"id\":10}]}");
    }

    // the scene as the example builds it, but for the Ticker
    static GameObject Scene(string key) {
        GameObject scene = new GameObject();
        scene.AddComponent<Connection>().url = URL;
        scene.AddComponent<Torn>();
        scene.AddComponent<TCM>().API_KEY = key;
        scene.AddComponent<TCM_InventoryStockMarket>();
        scene.AddComponent<TCM_MarketTracker>();
        return scene;
    }

    static void Run(MonoBehaviour script, IEnumerator routine) {
        script.StartCoroutine(routine);
        // Play also calls Start on each component not yet started, so TCM's login runs alongside
        // the routine, and with until always false it returns once no coroutine is left.
        script.gameObject.Play(() => false);
    }

    [Fact]
    public void LoginRaisesLoggedInOnlyWithTheDataFilesKey() {
        bool loggedIn = false;
        TCM.LoggedIn += () => loggedIn = true;

        GameObject scene = Scene("WRONG");
        scene.Play(() => false);
        Assert.Equal("Incorrect key", scene.GetComponent<Torn>().ERROR);
        Assert.False(loggedIn);

        scene = Scene("KEY");
        scene.Play(() => false);
        Assert.True(loggedIn);
        Assert.Equal("Tester", scene.GetComponent<Torn>().USER.name);
    }

    [Fact]
    public void InventoryStockMarketFollowsPricesAndProfits() {
        GameObject scene = Scene("KEY");
        TCM_InventoryStockMarket stockMarket = scene.GetComponent<TCM_InventoryStockMarket>();
        User_Inventory inventory = scene.GetComponent<TCM>().INVENTORY;

        Run(stockMarket, stockMarket.Execute());
        Assert.Equal(4, inventory.items.Count);
        Assert.True(inventory.FindItem(10).sync);
        Assert.Equal(90, inventory.FindItem(10).bazaar_price);
        Assert.False(inventory.FindItem(20).sync);
        Assert.False(inventory.FindItem(20).onItemMarket);
        Assert.False(inventory.FindItem(30).sync);
        Assert.Equal(0, inventory.FindItem(30).bazaar_price);

        // a raised market price, a field that is null, a cheaper listing and an item gone
        data["inventory"][0]["market_price"] = 130;
        data["inventory"][1]["type"] = null;
        data["bazaars"]["10"][1]["cost"] = 80;
        data["inventory"].AsArray().RemoveAt(3);
        Write();
        Run(stockMarket, stockMarket.Execute());
        Assert.Equal(60, inventory.FindItem(10).market_profit);
        Assert.Equal(-20, inventory.FindItem(10).bazaar_profit);
        Assert.False(inventory.Contains(40));

        // one sold while its bazaar is known: the sold part comes off both profits
        data["inventory"][0]["quantity"] = 1;
        Write();
        Run(stockMarket, stockMarket.Execute());
        // Selling one unit takes the raised market price, 130, off market_profit and the cheaper
        // listing, 80, off bazaar_profit.
        Assert.Equal(60 - 130, inventory.FindItem(10).market_profit);
        Assert.Equal(-20 - 80, inventory.FindItem(10).bazaar_profit);

        // A new scene's TCM loads inventory.json in Awake, so this checks that Execute saved what
        // it computed.
        User_Inventory saved = Scene("KEY").GetComponent<TCM>().INVENTORY;
        Assert.Equal(-100, saved.FindItem(10).bazaar_profit);
        Assert.False(saved.Contains(40));

        // a first inventory request that fails keeps what was saved
        TCM_InventoryStockMarket failed = Scene("WRONG").GetComponent<TCM_InventoryStockMarket>();
        Run(failed, failed.Execute());
        Assert.Equal(-100, failed.GetComponent<TCM>().INVENTORY.FindItem(10).bazaar_profit);
    }

    [Fact]
    public void MarketTrackerSavesTheCheapestListingOfATrackedItem() {
        Track();
        TCM_MarketTracker tracker = Scene("KEY").GetComponent<TCM_MarketTracker>();

        Run(tracker, tracker.Execute());

        Assert.Equal(90, Scene("KEY").GetComponent<TCM>().MARKET_TRACKER.items[0].bazaar_price);
    }

    [Fact]
    public void TickerRunsBothJobsOnceLoggedIn() {
        Track();
        GameObject scene = Scene("KEY");
        scene.AddComponent<Ticker>();
        TCM tcm = scene.GetComponent<TCM>();
        DateTime end = DateTime.Now.AddSeconds(30);

        // Ends when the tracker has a bazaar price, after 30 seconds, or once no coroutine runs.
        scene.Play(() => tcm.MARKET_TRACKER.items[0].bazaar_price != 0 || DateTime.Now > end);

        Assert.Equal(4, tcm.INVENTORY.items.Count);
        Assert.Equal(90, tcm.MARKET_TRACKER.items[0].bazaar_price);
    }

    [Fact]
    public void LoadTornNumbersTheItemsCatalogueFromOne() {
        Torn torn = Scene("KEY").GetComponent<Torn>();

        Run(torn, torn.LoadTorn("KEY", TornSelectionTypes.Items));

        Assert.Equal(new[] { "1 First", "2 Second" }, torn.TORN_ITEMS.items.Select(item => item.id + " " + item.name));
    }
}
