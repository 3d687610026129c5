using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cydalor.Core;
using Cydalor.Core.Ads;
using Cydalor.Core.UI;
using Prime31;
using UnityEngine;
using Xunit;

public class BootTests : EngineTest
{
    /// <summary>
    /// Last scene name reported through Engine.SceneLoaded while Boot runs. The second boot sets it
    /// back to null first, so a value left from the first boot cannot satisfy the assert.
    /// </summary>
    string loaded;

    void OnSceneLoaded(string scene)
    {
        loaded = scene;
    }

    /// <summary>
    /// Watches scene loads, builds the main camera and LoadingFlow, and runs two simulated seconds.
    /// It then unsubscribes so later frames cannot change the result, and returns the last scene
    /// loaded, or null if none was.
    /// </summary>
    string Boot()
    {
        Engine.SceneLoaded += OnSceneLoaded;
        MainCamera();
        Add<LoadingFlow>("LoadingFlow");
        Seconds(2f);
        Engine.SceneLoaded -= OnSceneLoaded;
        return loaded;
    }

    [Fact]
    public void BootReachesTheGameScene()
    {
        Assert.Equal("Game", Boot());

        // One boot should count one AppBootCount, record the sign-in request, ready purchasing
        // with the ThemeSand data, preload an interstitial, remove LoadingFlow, and log no line
        // starting with "Error".
        Assert.Equal(1, PlayerConfig.Get("AppBootCount", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("RequestedUserSignIn", 0));
        Assert.True(PurchaseManager.Main.CanPurchase());
        Assert.Equal("Sand", PurchaseManager.Main.GetProduct("ThemeSand").purchaseData["ThemeId"]);
        Assert.True(AdManager.Main.IsPreloaded(AdTypes.Interstitial));
        Assert.DoesNotContain(Engine.AllGameObjects(), go => go.name == "LoadingFlow");
        Assert.DoesNotContain(Logs, line => line.StartsWith("Error"));

        // Reaching 2 after Engine.Reset shows that AppBootCount outlives the reset instead of
        // starting again at 1.
        Engine.Reset();
        loaded = null;
        Assert.Equal("Game", Boot());
        Assert.Equal(2, PlayerConfig.Get("AppBootCount", 0));
    }

    [Fact]
    public void AdsTurnedOffSkipThePreloads()
    {
        // Set before booting, so the boot still reaches Game but never preloads an interstitial.
        PlayerConfig.Set("AdsEnabled", false);

        Assert.Equal("Game", Boot());
        Assert.False(AdManager.Main.IsPreloaded(AdTypes.Interstitial));
    }

    [Fact]
    public void BackKeyQuits()
    {
        Add<LoadingFlow>("LoadingFlow");
        // The first frame lets LoadingFlow start while QuitRequested is still false. This ties the
        // quit to the Escape press and not to startup.
        Frames(1);
        Assert.False(Engine.QuitRequested);
        Engine.PressKey(KeyCode.Escape);
        Frames(1);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void ConfigIsDownloadedWhenItHasAUrl()
    {
        string remote = Path.Combine(Engine.PersistentDataPath, "remote.json");
        File.WriteAllText(remote, "{\"Gameplay\":{\"Speed\":2},\"Extra\":true}");
        UseConfig("{\"General\":{\"ConfigUrl\":\"" + new Uri(remote).AbsoluteUri + "\"},\"Gameplay\":{\"Speed\":1}}");

        Add<LoadingFlow>("Flow").StartCoroutine(AppConfig.DownloadConfig());
        // Three frames give the download coroutine time to yield and resume after its request.
        Frames(3);

        Assert.Equal(2, AppConfig.Get("Gameplay.Speed", 0));
        Assert.True(AppConfig.Get("Extra", false));

        // A URL to a missing file must keep the local value (A stays 1) and log the failure, not
        // throw.
        UseConfig("{\"General\":{\"ConfigUrl\":\"file:///no/such/config.json\"},\"A\":1}");
        Add<LoadingFlow>("Flow").StartCoroutine(AppConfig.DownloadConfig());
        Frames(3);
        Assert.Equal(1, AppConfig.Get("A", 0));
        Assert.True(Logged("Could not download config"));
    }
}

/// <summary>
/// A provider whose answers the test sets: init result, and whether a reward comes after the close.
/// </summary>
class ScriptedAdProvider : AdProvider
{
    /// <summary>
    /// Defaults to success; a test sets it to false to make Init report failure.
    /// </summary>
    public bool initSucceeds = true;
    public bool rewardAfterClose;

    public override void Init()
    {
        // Answers at once, inside Init, through the delegate matching initSucceeds.
        if (initSucceeds) initCompleteDelegate(this); else initFailedDelegate(this);
    }

    public override void HandleAdPreloadRequest(string preloadRequestToken, string adType, Dictionary<string, object> adRequestParams)
    {
        // Every preload succeeds at once, whatever the ad type.
        adPreloadSucceededDelegate(preloadRequestToken);
    }

    public override void HandleAdRequest(string requestToken, string adType, Dictionary<string, object> adRequestParams)
    {
        // Display and close are reported immediately, then the reward, so a reward always comes
        // after the close. The close carries rewardAfterClose as its second argument.
        adDisplayedDelegate(requestToken);
        adClosedDelegate(requestToken, rewardAfterClose, null);
        if (rewardAfterClose) adRewardReceievedDelegate(requestToken, null);
    }
}

public class AdTests : EngineTest
{
    /// <summary>
    /// Each flag is set by one callback, so an assert can tell which callbacks fired. A test clears
    /// a flag before reusing it.
    /// </summary>
    bool initialized, initFailed, displayed, unavailable, rewarded, preloaded, preloadFailed;
    /// <summary>
    /// Nullable so that null means no close has arrived yet; true or false is the received value
    /// passed to the close callback.
    /// </summary>
    bool? closed;

    /// <summary>
    /// Registers the provider under key, then initialises the manager, so the provider exists
    /// before Init runs.
    /// </summary>
    void InitAds(AdProvider provider, string key = "AdMob")
    {
        AdManager.Main.RegisterAdProvider(provider, key);
        AdManager.Main.Init(() => initialized = true, () => initFailed = true);
    }

    void Show(AdTypes type)
    {
        // Routes the display, close, unavailable and reward callbacks into their fields.
        AdManager.Main.ShowAd(type, () => displayed = true, (received, p) => closed = received, () => unavailable = true, p => rewarded = true);
    }

    void Preload(AdTypes type)
    {
        AdManager.Main.PreloadAd(type, () => preloaded = true, () => preloadFailed = true);
    }

    [Fact]
    public void AdTesterPreloadsThenShowsARewardedAd()
    {
        InitAds(new AdMobAdProvider());
        string loaded = null;
        Action<string> onLoaded = scene => loaded = scene;
        Engine.SceneLoaded += onLoaded;
        // AdTestHook should switch to the AdTester scene within its first frame.
        Add<AdTestHook>("AdTestHook");
        Frames(1);
        Engine.SceneLoaded -= onLoaded;
        Assert.Equal("AdTester", loaded);

        var tester = Add<AdTester>("AdTester");
        Frames(1);
        // The button is reached by message name, as a UI would call it. The 2.5 seconds cover the
        // preload, the display and the close. The expected log lines keep the "Recieved" spelling
        // that is logged.
        tester.gameObject.SendMessage("TestAdReward");
        Seconds(2.5f);

        Assert.True(Logged("Testing ad: RewardVideo"));
        Assert.True(Logged("Ad Displayed"));
        Assert.True(Logged("Ad Reward Recieved"));
        Assert.True(Logged("Ad closed. Recieved: True"));
    }

    [Fact]
    public void AdTesterButtonsShowEachType()
    {
        InitAds(new AdMobAdProvider());
        var tester = Add<AdTester>("AdTester");
        foreach (string button in new[] { "TestAdBoot", "TestAdInterstitial", "TestAdContinue" })
        {
            // Clearing before each button lets the two asserts see only that button's output.
            Logs.Clear();
            tester.gameObject.SendMessage(button);
            Seconds(2.5f);
            Assert.True(Logged("Ad Displayed"), button);
            Assert.True(Logged("Ad closed."), button);
        }
        // After the loop Logs hold only TestAdContinue's lines, so this checks that the continue
        // ad closes with a reward received.
        Assert.True(Logged("Ad closed. Recieved: True"));
    }

    [Fact]
    public void AdTesterLogsAFailedPreload()
    {
        // No provider is registered here, so the boot preload must fail within one frame.
        Add<AdTester>("AdTester").TestAdBoot();
        Frames(1);
        Assert.True(Logged("Ad preload failed"));
    }

    [Fact]
    public void ProvidersAreRegisteredUnregisteredAndRefusedWhenAdsAreOff()
    {
        var provider = new AdMobAdProvider();
        AdManager.Main.RegisterAdProvider(provider, "AdMob");
        // A second provider under the same key is logged as a conflict. The key still counts as
        // registered, but GetAdProvider gives null until Init.
        AdManager.Main.RegisterAdProvider(new ScriptedAdProvider(), "AdMob");
        Assert.True(AdManager.Main.IsProviderRegistered("AdMob"));
        Assert.True(Logged("more than one ad provider"));
        Assert.Null(AdManager.Main.GetAdProvider("AdMob"));

        // After Init the first provider registered is the one returned, and it has been given its
        // key.
        AdManager.Main.Init(() => initialized = true, () => initFailed = true);
        Assert.Same(provider, AdManager.Main.GetAdProvider("AdMob"));
        Assert.Equal("AdMob", provider.ProviderKey);

        AdManager.Main.UnregisterAdProvider("AdMob");
        Assert.False(AdManager.Main.IsProviderRegistered("AdMob"));
        Assert.Null(AdManager.Main.GetAdProvider("AdMob"));

        // With ads disabled in config, a registration is refused and the key never appears.
        UseConfig("{\"Ads\":{\"Enabled\":false}}");
        AdManager.Main.RegisterAdProvider(new ScriptedAdProvider(), "Other");
        Assert.False(AdManager.Main.IsProviderRegistered("Other"));
    }

    [Fact]
    public void InitSucceedsWhenAnyProviderDoes()
    {
        // With no provider at all, Init reports failure.
        AdManager.Main.Init(() => initialized = true, () => initFailed = true);
        Assert.True(initFailed);

        initFailed = false;
        // One failing and one succeeding provider: a single success is enough for initialized, and
        // initFailed stays false.
        AdManager.Main.RegisterAdProvider(new ScriptedAdProvider { initSucceeds = false }, "A");
        AdManager.Main.RegisterAdProvider(new ScriptedAdProvider(), "B");
        AdManager.Main.Init(() => initialized = true, () => initFailed = true);
        Assert.True(initialized);
        Assert.False(initFailed);
    }

    [Fact]
    public void AllProvidersFailingFailsInit()
    {
        // When every provider fails, Init fails and a later preload reports failure too.
        InitAds(new ScriptedAdProvider { initSucceeds = false });
        Assert.True(initFailed);
        Preload(AdTypes.Interstitial);
        Assert.True(preloadFailed);
    }

    [Fact]
    public void CallbacksArriveOnLateUpdate()
    {
        InitAds(new AdMobAdProvider());
        Preload(AdTypes.Interstitial);
        // False straight after the request: the result only arrives once a frame has run.
        Assert.False(preloaded);
        Frames(1);
        Assert.True(preloaded);
        Assert.True(AdManager.Main.IsPreloaded(AdTypes.Interstitial));

        Show(AdTypes.Interstitial);
        Assert.False(displayed);
        Frames(1);
        Assert.True(displayed);
        // Closed is false rather than null, so an interstitial close comes without a reward.
        // Showing also uses up the preload, so IsPreloaded turns false.
        Assert.False(closed);
        Assert.False(AdManager.Main.IsPreloaded(AdTypes.Interstitial));
    }

    [Fact]
    public void RewardedCloseIsHeldBackUnlessTheRewardArrives()
    {
        InitAds(new AdMobAdProvider());
        // Run twice so a second rewarded show behaves like the first. After 1 second the reward
        // has come but the close is still held (null). It arrives by 2.2 seconds.
        for (int show = 0; show < 2; show++)
        {
            rewarded = false;
            closed = null;
            Preload(AdTypes.RewardVideo);
            Show(AdTypes.RewardVideo);
            Seconds(1f);
            Assert.True(rewarded);
            Assert.Null(closed);
            Seconds(1.2f);
            Assert.True(closed);
        }

        AdManager.Main.UnregisterAdProvider("AdMob");
        rewarded = false;
        closed = null;
        // The scripted provider sends the reward after the close, yet within one frame both fields
        // are true. The close waits for the reward; it is not dropped.
        AdManager.Main.RegisterAdProvider(new ScriptedAdProvider { rewardAfterClose = true }, "AdMob");
        Show(AdTypes.ContinueGame);
        Frames(1);
        Assert.True(rewarded);
        Assert.True(closed);
    }

    [Fact]
    public void UnmappedOrUnavailableAdsAreReported()
    {
        // Without Init, unavailable is reported at once, not on a later frame.
        Show(AdTypes.Interstitial);
        Assert.True(unavailable);

        unavailable = false;
        // Showing without a preload reports unavailable after a frame and never displays.
        InitAds(new AdMobAdProvider());
        Show(AdTypes.Interstitial);
        Frames(1);
        Assert.True(unavailable);
        Assert.False(displayed);

        unavailable = false;
        // After unregistering, both show and preload fail immediately.
        AdManager.Main.UnregisterAdProvider("AdMob");
        Show(AdTypes.Interstitial);
        Assert.True(unavailable);
        Preload(AdTypes.Boot);
        Assert.True(preloadFailed);

        preloadFailed = false;
        // Registering again without calling Init still leaves the boot preload failing.
        AdManager.Main.RegisterAdProvider(new AdMobAdProvider(), "AdMob");
        Preload(AdTypes.Boot);
        Assert.True(preloadFailed);
    }

    [Fact]
    public void AdMobNeedsItsConfiguredIds()
    {
        // AdMob fails Init when only BannerID is configured. With all three ids it succeeds.
        UseConfig("{\"Ads\":{\"Providers\":{\"AdMob\":{\"Android\":{\"BannerID\":\"b\"}}}}}");
        InitAds(new AdMobAdProvider());
        Assert.True(initFailed);

        AdManager.Main.UnregisterAdProvider("AdMob");
        initFailed = false;
        UseConfig("{\"Ads\":{\"Providers\":{\"AdMob\":{\"Android\":{\"BannerID\":\"b\",\"InterstitialAd\":\"i\",\"RewardAd\":\"r\"}}}}}");
        InitAds(new AdMobAdProvider());
        Assert.True(initialized);

        // Even with all three ids, Boot and ContinueGame preloads fail while RewardVideo succeeds.
        // Only RewardVideo then counts as preloaded.
        Preload(AdTypes.Boot);
        Frames(1);
        Assert.True(preloadFailed);

        preloadFailed = false;
        Preload(AdTypes.ContinueGame);
        Frames(1);
        Assert.True(preloadFailed);

        Preload(AdTypes.RewardVideo);
        Frames(1);
        Assert.True(preloaded);
        Assert.True(AdManager.Main.IsPreloaded(AdTypes.RewardVideo));
        Assert.False(AdManager.Main.IsPreloaded(AdTypes.ContinueGame));
        Assert.False(AdManager.Main.IsPreloaded(AdTypes.Interstitial));
    }
}

public class PurchaseTests : EngineTest
{
    bool initialized, initFailed;
    PurchaseItem completed, cancelled, failed;
    string error;

    /// <summary>
    /// Attaches handlers before Init. UnpaidPurchaseFails finds initialized already true when this
    /// returns. The theme handler is registered under the name the store items give.
    /// </summary>
    PurchaseManager InitPurchasing()
    {
        var manager = PurchaseManager.Main;
        manager.purchaseManagerInitialized += () => initialized = true;
        manager.purchaseManagerFailedToInitialize += () => initFailed = true;
        manager.Init();
        manager.RegisterPurchaseHandler(new PurchaseThemeHandler(), "PurchaseThemeHandler");
        return manager;
    }

    /// <summary>
    /// Test-only: the billing stand-in's answer to the next purchase becomes a paid purchase of productId.
    /// </summary>
    static void Pay(string productId)
    {
        GoogleIABManager.purchaseFailedEvent = (message, response) => GoogleIABManager.purchaseSucceededEvent(new GooglePurchase { productId = productId });
    }

    void Purchase(string id)
    {
        // Stores whichever outcome arrives; a failure also keeps its message in error.
        PurchaseManager.Main.Purchase(id, item => completed = item, item => cancelled = item, (item, message) => { failed = item; error = message; });
    }

    [Fact]
    public void UnpaidPurchaseFails()
    {
        var manager = InitPurchasing();
        Assert.True(initialized);
        Assert.True(manager.CanPurchase());

        Purchase("ThemeSand");
        // A second purchase of the same id while the first is pending throws ArgumentException.
        Assert.Throws<ArgumentException>(() => Purchase("ThemeSand"));
        Frames(1);

        Assert.Equal("ThemeSand", failed.purchaseID);
        Assert.Contains("could not complete", error);
        Assert.Null(completed);
        Assert.False(PlayerConfig.Get("ThemeUnlocked.Sand", false));
    }

    [Fact]
    public void PaidPurchaseIsFulfilledByItsHandler()
    {
        Add<UnlockablesService>("Unlockables");
        InitPurchasing();
        // The product key comes from the config, so the faked success matches ThemeSand's product.
        Pay(AppConfig.Get<string>("Store.StoreItems.ThemeSand.Platform.Android.ProductKey"));
        Purchase("ThemeSand");
        Frames(1);

        Assert.Equal("ThemeSand", completed.purchaseID);
        Assert.False(completed.restored);
        Assert.True(PlayerConfig.Get("ThemeUnlocked.Sand", false));
        // Buying a theme also switches ads off.
        Assert.False(PlayerConfig.Get("AdsEnabled", true));
    }

    [Fact]
    public void PaidPurchaseOfAnotherProductFails()
    {
        InitPurchasing();
        // A success reported for another product still fails the ThemeSand purchase.
        Pay("other");
        Purchase("ThemeSand");
        Frames(1);
        Assert.Equal("ThemeSand", failed.purchaseID);
        Assert.Null(completed);
    }

    [Fact]
    public void ProductsComeFromTheStoreListingAndConfig()
    {
        var manager = InitPurchasing();
        var product = manager.GetProduct("ThemeMoon");

        Assert.Equal("ThemeMoon", product.purchaseID);
        Assert.Equal("Moon", product.purchaseData["ThemeId"]);
        // Repeated lookups return the same instance, not a new item.
        Assert.Same(product, manager.GetProduct("ThemeMoon"));
        Assert.Null(manager.GetProduct("NoSuchItem"));
        // Frank is a known product but has no purchase data under this setup.
        Assert.Null(manager.GetProduct("Frank").purchaseData);
    }

    [Fact]
    public void UnmappedPurchaseFailsAtOnce()
    {
        InitPurchasing();
        // An id with no store item fails synchronously, with a null item and only the message.
        Purchase("NoSuchItem");
        Assert.Null(failed);
        Assert.Contains("could not complete", error);
    }

    [Fact]
    public void FailedInventoryAndRestore()
    {
        InitPurchasing();
        // A failed inventory query makes initialisation fail a frame later.
        GoogleIABManager.queryInventoryFailedEvent("offline");
        Frames(1);
        Assert.True(initFailed);

        bool restored = false;
        // Restore still reports success at once after that failure.
        PurchaseManager.Main.RestorePurchases(() => restored = true, message => { });
        Assert.True(restored);
    }

    [Fact]
    public void RestoreFulfilsEachOwnedItemThroughItsHandler()
    {
        UseConfig("{\"Store\":{\"StoreItems\":{\"ThemeSnow\":{\"PurchaseHandler\":\"PurchaseThemeHandler\",\"Platform\":{\"Android\":{\"ProductKey\":\"snow\"}}},"
            + "\"Frank\":{\"PurchaseHandler\":\"PurchasePlayerHandler\",\"Platform\":{\"Android\":{\"ProductKey\":\"frank\"}}},"
            + "\"RemoveAds\":{\"PurchaseHandler\":\"RemoveAdsHandler\",\"Platform\":{\"Android\":{\"ProductKey\":\"noads\"}}}}}}");
        Add<UnlockablesService>("Unlockables").players.Add(new UnlockablePlayer { id = "Frank" });
        var menu = Add<MessageMenu>("MessageMenu");
        menu.titleLabel = Add<tk2dTextMesh>("Title");
        var manager = InitPurchasing();
        manager.RegisterPurchaseHandler(new PurchasePlayerHandler(), "PurchasePlayerHandler");
        manager.RegisterPurchaseHandler(new RemoveAdsHandler(), "RemoveAdsHandler");
        // "unknown" matches no store item; it must be skipped, not fail the restore.
        var owned = new[] { "snow", "frank", "noads", "unknown" };
        GoogleIABManager.queryInventorySucceededEvent(owned.Select(key => new GooglePurchase { productId = key }).ToList(), owned.Select(key => new GoogleSkuInfo { productId = key }).ToList());

        int restored = 0;
        manager.RestorePurchases(() => restored++, message => { });

        // Success is reported once for the whole restore, not once per owned item.
        Assert.Equal(1, restored);
        Assert.True(PlayerConfig.Get("ThemeUnlocked.Snow", false));
        Assert.True(PlayerConfig.Get("PlayerUnlocked.Frank", false));
        Assert.False(PlayerConfig.Get("AdsEnabled", true));
        Assert.True(manager.GetProduct("RemoveAds").restored);
        // A restored RemoveAds leaves the menu title empty, so no "Purchase Complete" message
        // appears.
        Assert.True(string.IsNullOrEmpty(menu.titleLabel.text));
    }
}

public class PurchaseHandlerTests : EngineTest
{
    readonly List<AdsDisabledEvent> adsDisabled;

    public PurchaseHandlerTests()
    {
        // xUnit builds a new instance for each fact, so every test starts with an empty list.
        adsDisabled = Listen<AdsDisabledEvent>();
    }

    [Fact]
    public void RemoveAdsTurnsAdsOffAndTellsThePlayer()
    {
        var menu = Add<MessageMenu>("MessageMenu");
        menu.titleLabel = Add<tk2dTextMesh>("Title");
        menu.messageLabel = Add<tk2dTextMesh>("Message");

        // The restored item shows nothing. The fresh purchase that follows fills the title and
        // message. Both raise AdsDisabledEvent, so the count is 2.
        new RemoveAdsHandler().FulfillPurchase(new PurchaseItem("RemoveAds") { restored = true });
        Assert.True(string.IsNullOrEmpty(menu.titleLabel.text));

        new RemoveAdsHandler().FulfillPurchase(new PurchaseItem("RemoveAds"));
        Assert.Equal(2, adsDisabled.Count);
        Assert.False(PlayerConfig.Get("AdsEnabled", true));
        Assert.Equal("Purchase Complete", menu.titleLabel.text);
        Assert.Contains("completed successfully", menu.messageLabel.text);
        Assert.Empty(new RemoveAdsHandler().GetPurchaseData("RemoveAds"));
    }

    [Fact]
    public void ThemePurchaseUnlocksTheNamedTheme()
    {
        Add<UnlockablesService>("Unlockables");
        var handler = new PurchaseThemeHandler();
        // Castle has no data and Jungle maps to ThemeId "Jungle".
        Assert.Null(handler.GetPurchaseData("ThemeCastle"));
        var data = handler.GetPurchaseData("ThemeJungle");
        Assert.Equal("Jungle", data["ThemeId"]);

        // Fulfilling a theme without data still raises AdsDisabledEvent once.
        handler.FulfillPurchase(new PurchaseItem("ThemeCastle"));
        Assert.Single(adsDisabled);
        handler.FulfillPurchase(new PurchaseItem("ThemeJungle") { purchaseData = data });
        Assert.True(PlayerConfig.Get("ThemeUnlocked.Jungle", false));
    }

    [Fact]
    public void PlayerPurchaseUnlocksThatPlayer()
    {
        var handler = new PurchasePlayerHandler();
        // With no UnlockablesService present there is no data, even for Frank.
        Assert.Null(handler.GetPurchaseData("Frank"));

        var service = Add<UnlockablesService>("Unlockables");
        service.players.Add(new UnlockablePlayer { id = "Frank" });
        // With the service, only a listed player has data.
        Assert.Null(handler.GetPurchaseData("Nobody"));
        var data = handler.GetPurchaseData("Frank");

        handler.FulfillPurchase(new PurchaseItem("Frank") { purchaseData = data });
        Assert.True(PlayerConfig.Get("PlayerUnlocked.Frank", false));
        Assert.False(PlayerConfig.Get("AdsEnabled", true));
        Assert.Single(adsDisabled);
    }
}

public class StoreItemTests : EngineTest
{
    /// <summary>
    /// Builds a StoreItem with all four text fields wired, so its display can be read back.
    /// </summary>
    StoreItem Item(string purchaseID)
    {
        var item = new GameObject("StoreItem").AddComponent<StoreItem>();
        item.purchaseID = purchaseID;
        item.priceText = Add<tk2dTextMesh>("Price");
        item.titleText = Add<tk2dTextMesh>("Title");
        item.subtitleText = Add<tk2dTextMesh>("Subtitle");
        item.descriptionText = Add<tk2dTextMesh>("Description");
        return item;
    }

    [Fact]
    public void ShowsTheProductAndPurchasesItWithTheSpinner()
    {
        // Read before UseConfig replaces the config, so ThemeSea keeps the same product key in the
        // new config.
        string key = AppConfig.Get<string>("Store.StoreItems.ThemeSea.Platform.Android.ProductKey");
        UseConfig("{\"Store\":{\"StoreItems\":{\"ThemeSea\":{\"PurchaseHandler\":\"PurchaseThemeHandler\",\"Text\":{\"Title\":\"Sea\",\"Subtitle\":\"A theme\",\"Description\":\"Waves\"},\"Platform\":{\"Android\":{\"ProductKey\":\"" + key + "\"}}}}}}");
        PurchaseManager.Main.Init();
        var item = Item("ThemeSea");
        PurchaseItem failed = null;
        item.onPurchaseFailedDelegate = (p, message) => failed = p;
        Frames(1);

        // The price stays "--", while title, subtitle and description come from the item's Text
        // entries.
        Assert.Equal("--", item.priceText.text);
        Assert.Equal("Sea", item.titleText.text);
        Assert.Equal("A theme", item.subtitleText.text);
        Assert.Equal("Waves", item.descriptionText.text);

        // The spinner shows while the purchase is pending and hides once the failure arrives a
        // frame later.
        item.Purchase();
        Assert.True(Engine.ActivityIndicatorShown);
        Frames(1);
        Assert.False(Engine.ActivityIndicatorShown);
        Assert.Equal("ThemeSea", failed.purchaseID);
    }

    [Fact]
    public void ShowsDefaultsWithoutAProduct()
    {
        // For an unknown id the item shows "No Connection!" and placeholder texts.
        PurchaseManager.Main.Init();
        var item = Item("NoSuchItem");
        Frames(1);
        Assert.Equal("--", item.priceText.text);
        Assert.Equal("No Connection!", item.titleText.text);
        Assert.Equal("--", item.subtitleText.text);
        Assert.Equal(string.Empty, item.descriptionText.text);
    }
}
