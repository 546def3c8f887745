/*
 * Keeps one persistent object that seeds and resets saved settings, paces interstitial ads and
 * handles the in-app purchase that unlocks the full game. Start stores itself in the static
 * manager, runs SetupPlayerDate, starts the ad service and connects billing. Billing setup then
 * chains into a product-details request, and its success sets _isInited, which BuyFullGame checks.
 * A restored purchase, found by Update polling the inventory, and a fresh purchase, reported
 * through OnProductPurchased, both end in UnlockFullGame. UnlockFullGame rewrites PlayerPrefs and
 * refreshes whichever of the main menu or in-game UI is present.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class PluginManager : MonoBehaviour {
    public const string ANDROID_TEST_PURCHASED = "android.test.Purchased";
    public const string ANDROID_TEST_CANCELED = "android.test.canceled";
    public const string ANDROID_TEST_REFUNDED = "android.test.refunded";
    public const string ANDROID_TEST_ITEM_UNAVAILABLE = "android.test.item_unavailable";

    public static string googlePlayStoreURL = "http://store.example/flight-simulator";
    public float splashScreenTime = 2f;
    [HideInInspector]
    public bool playingForTheFirstTime;

    /// <summary>
    /// Set in Start; the static billing handlers reach the instance through it, so purchase
    /// callbacks need Start to have run first.
    /// </summary>
    public static PluginManager manager;
    public static bool isFBInit;
    public Transform splashHolder;
    NetworkReachability prevNetworkReachability;
    /// <summary>
    /// Threshold for interstitialCounter: a win adds 2 and a loss adds 1, so with 2 an ad is due
    /// after each win or every second loss.
    /// </summary>
    int interstitialFrequency = 2;
    int interstitialCounter;
    bool mopubBannerAdLoaded;
    bool intFlag;
    bool quitGameRequest;
    /// <summary>
    /// When true, ShowInterstitialAd stops adding to the counter, just as an AdsEnabled pref of 0
    /// does.
    /// </summary>
    public static bool disableAds;
    public static GoogleProductTemplate unlockFullGameItem;
    /// <summary>
    /// Becomes true only after billing setup and product retrieval have both succeeded; BuyFullGame
    /// refuses to purchase before that.
    /// </summary>
    static bool _isInited;
    bool purchasesRestored;

    // Use this for initialization
    void Start() {
        purchasesRestored = false;
        manager = this;
        DontDestroyOnLoad(gameObject);

        SetupPlayerDate();
        prevNetworkReachability = Application.internetReachability;
        PlayerPrefs.SetInt("LoadLevel", -1);
        PlayerPrefs.Save();

        HeyzapAds.start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
        HZIncentivizedAd.fetch("default");

        interstitialCounter = 0;

        _isInited = false;

        // Handlers are attached before Connect so the setup-finished event raised by the
        // connection is not missed.
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
        AndroidInAppPurchaseManager.Client.Connect();
    }

    void Update() {
        // Polled each frame until the inventory reports loaded, then checked once; an owned
        // full-game product is applied as a restore, which skips the purchase analytics.
        if (!purchasesRestored && AndroidInAppPurchaseManager.Client.IsInventoryLoaded) {
            purchasesRestored = true;
            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased("com.ixnelix.avionflightsimulator.unlockfullgame")) {
                UnlockFullGame(true);
            }
        }
    }

    void SetupPlayerDate() {
        // The keys are stored under their numbers as strings, "100" and "1000", and serve as
        // marker flags for the two setup blocks below.
        int key = 100;
        int resetKey = 1000;
        // A missing "100" key counts as a first run: every existing pref is wiped before defaults
        // are written, which also clears the once-only flags, so both analytics events below fire.
        if (!PlayerPrefs.HasKey(key.ToString())) {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();

            PlayerPrefs.SetInt(key.ToString(), key);
            PlayerPrefs.SetInt("PlayCount", 0);
            PlayerPrefs.SetInt("AlreadyRated", 0);
            PlayerPrefs.SetInt("DifficultyMode", 0); // 0 for arcade, 1 for semi simulation, 2 for true simulation
            PlayerPrefs.SetInt("LevelProgress", 1);
            // Writes 14 chapters × 5 levels = 70 level keys such as "CH3LV2", all set to 0; free
            // flight starts unlocked for chapters 1 and 2 and locked from chapter 3 on.
            for (int i = 1; i <= 14; i++) {
                for (int j = 1; j <= 5; j++) {
                    PlayerPrefs.SetInt("CH" + i + "LV" + j, 0);
                }
                PlayerPrefs.SetInt("CH" + i + "FreeFlightLocked", (i >= 3) ? 1 : 0);
            }

            PlayerPrefs.SetInt("PitchSensitivity", 5);
            PlayerPrefs.SetInt("RollSensitivity", 5);
            PlayerPrefs.SetInt("SoundVolume", 10);
            // For 1024 MB, InverseLerp gives 0.512, so the stored value is 5; 2000 MB or more
            // stores 10.
            PlayerPrefs.SetInt("TerrainQuality", Mathf.RoundToInt(10f * Mathf.InverseLerp(0, 2000, SystemInfo.systemMemorySize))); // 0f to 2000f are the values between which the quality would range. higher RAM would result in higher quality
            PlayerPrefs.SetInt("Trees", SystemInfo.systemMemorySize > 1100 ? 1 : 0); // 1 for enabled, 0 for disabled
            PlayerPrefs.SetInt("Shadows", SystemInfo.systemMemorySize > 500 ? 1 : 0); // 1 for enabled, 0 for disabled
            PlayerPrefs.SetInt("Vibration", 0); // 0 for off, 1 for on

            PlayerPrefs.SetString("Language", Application.systemLanguage.ToString());

            PlayerPrefs.SetInt("AdsEnabled", 1); // 0 for off, 1 for on

            PlayerPrefs.SetInt("RewindCounter", 3);

            playingForTheFirstTime = true;
        }
        // Checked separately from the first-run block, so RewindAdCounter is written once even
        // where the "100" key already exists.
        if (!PlayerPrefs.HasKey(resetKey.ToString())) {
            PlayerPrefs.SetInt(resetKey.ToString(), resetKey);
            PlayerPrefs.SetInt("RewindAdCounter", 8);
        }

        PlayerPrefs.SetInt("LastLoadedLevel", -1);
        PlayerPrefs.SetInt("LastLoadedChapter", -1);
        PlayerPrefs.SetInt("LastCameraIndex", -1);

        if (!PlayerPrefs.HasKey("HWStatsRecorded")) {
            // The flag is set before the event is sent, so hardware stats are reported at most
            // once per set of prefs.
            PlayerPrefs.SetInt("HWStatsRecorded", 1);
            RecordDeviceHWStats();
        }

        if (!PlayerPrefs.HasKey("PlayerTypeRecorded")) {
            PlayerPrefs.SetInt("PlayerTypeRecorded", 1);
            // UpdatedPlayer means prefs already existed from an earlier run but had no
            // PlayerTypeRecorded flag.
            UnityAnalytics.CustomEvent("PlayerType", new Dictionary<string, object>
            {
                { "Type", (playingForTheFirstTime) ? "NewPlayer" : "UpdatedPlayer"}
            });
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns true only when an ad is actually shown. With frequency 2, a win adds 2 and the ad
    /// shows if one is available; if none is, one is fetched and the counter keeps its value, so
    /// the next call tries again.
    /// </summary>
    public bool ShowInterstitialAd(bool levelWin) {
        if (PlayerPrefs.GetInt("AdsEnabled") == 1 && disableAds == false) {
            if (levelWin) {
                interstitialCounter++;
                interstitialCounter++;
            } else {
                interstitialCounter++;
            }
        }

        if (interstitialCounter >= interstitialFrequency) {
            if (HZInterstitialAd.isAvailable("default")) {
                VibrationManager.Cancel();
                HZInterstitialAd.show("default");
                // Subtracting rather than zeroing keeps any surplus: a counter of 3 leaves 1
                // toward the next ad.
                interstitialCounter -= interstitialFrequency;
                return true;
            } else {
                HZInterstitialAd.fetch("default");
            }
        }

        return false;
    }

    public void LoadMenu() {
        Application.LoadLevel("MainMenu");
    }

    void RecordDeviceHWStats() {
        UnityAnalytics.CustomEvent("Device Hardware Stats", new Dictionary<string, object>
        {
            { "GPU", SystemInfo.graphicsDeviceName },
            { "GPU Vendor", SystemInfo.graphicsDeviceVendor },
            { "GPU Shader Level", SystemInfo.graphicsShaderLevel },
            { "Sytem RAM", SystemInfo.systemMemorySize},
        });
    }

    public void BuyFullGame() {
        if (_isInited) {
            Purchase("com.ixnelix.avionflightsimulator.unlockfullgame");
        } else {
            Debug.Log("In app system not initialised yet");
        }
    }

    public static void Purchase(string SKU) {
        AndroidInAppPurchaseManager.Client.Purchase(SKU);
    }

    public static void consume(string SKU) {
        AndroidInAppPurchaseManager.Client.Consume(SKU);
    }

    /// <summary>
    /// Sets progress to 71, one past the 70 level keys, turns ads off and unlocks free flight in
    /// all 14 chapters. Each UI singleton is refreshed only if it exists, and analytics fire only
    /// for purchases that are not restored.
    /// </summary>
    void UnlockFullGame(bool isRestoredPurchase) {
        PlayerPrefs.SetInt("LevelProgress", 71);
        PlayerPrefs.SetInt("AdsEnabled", 0);
        for (int i = 1; i <= 14; i++) {
            PlayerPrefs.SetInt("CH" + i + "FreeFlightLocked", 0);
        }
        PlayerPrefs.Save();

        if (MainMenuControl.control) {
            MainMenuControl.control.UpdateChapterNavigation();
            NGUITools.SetActive(MainMenuControl.control.unlockAllLevelsButton, false);

            if (!isRestoredPurchase) {
                UnityAnalytics.CustomEvent("Unlocked Full Game", new Dictionary<string, object>
                {
                    { "BuyLocation", "MainMenu"}
                });
            }

        }

        if (GameManager.manager) {
            GameManager.manager.UpdateRewindButton();
            NGUITools.SetActive(GameManager.manager.buyFullGameLevelWinButton, false);
            NGUITools.SetActive(GameManager.manager.buyFullGameLevelFailButton, false);

            if (!isRestoredPurchase) {
                // BuyLocation reads like "Level_Number_12Complete" when the integrated game state
                // is true, and ends in "Fail" otherwise.
                UnityAnalytics.CustomEvent("Unlocked Full Game", new Dictionary<string, object>
                {
                    { "BuyLocation", "Level_Number_" + GameManager.manager.GetIntegratedLevelNo().ToString() + ((GameManager.manager.GetIntegratedGameState()) ? "Complete" : "Fail").ToString() }
                });
            }
        }
    }
    private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate Purchase, bool isRestored) {
        if (Purchase.State == GooglePurchaseState.purchased) {
            if (Purchase.SKU == "com.ixnelix.avionflightsimulator.unlockfullgame") {
                manager.UnlockFullGame(isRestored);
            }
        }
    }

    private static void OnProcessingConsumeProduct(GooglePurchaseTemplate Purchase) {
    }

    private static void OnProductPurchased(BillingResult result) {
        // A response of 7 is also accepted; since IsSuccess is false there, the purchase is
        // handled as restored and no analytics event is sent.
        if (result.IsSuccess || result.Response == 7) {
            OnProcessingPurchasedProduct(result.Purchase, !result.IsSuccess);
        }
    }

    private static void OnProductConsumed(BillingResult result) {
        if (result.IsSuccess) {
            OnProcessingConsumeProduct(result.Purchase);
        }
    }

    private static void OnBillingConnected(BillingResult result) {

        // Unsubscribes itself first so it runs once per subscription; product details are
        // requested only after a successful setup.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

        if (result.IsSuccess) {
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
            AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
        }
    }

    private static void OnRetrieveProductsFinised(BillingResult result) {

        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;

        if (result.IsSuccess) {
            _isInited = true;
            // Keeps the last product whose SKU matches the full-game SKU; if none matches,
            // unlockFullGameItem keeps its previous value.
            foreach(GoogleProductTemplate product in AndroidInAppPurchaseManager.Client.Inventory.Products) {
                if(product.SKU == "com.ixnelix.avionflightsimulator.unlockfullgame") {
                    unlockFullGameItem = product;
                }
            }
        }
    }
}
