/*
 * Connects the store plugin contract to Google Play billing through the Prime31 GoogleIAB wrapper.
 * RefreshPurchaseData starts billing and queries a fixed set of product keys. The inventory result
 * fills the product listings and the list of owned purchases that RestorePurchases later replays.
 * Purchase IDs map to store product keys through the config entry
 * Store.StoreItems.<id>.Platform.Android.ProductKey. purchasingProductID ties asynchronous
 * purchase results back to the ID being bought. Purchase results and query failures are queued and
 * raised from Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Prime31;

using UnityEngine;

using Object = UnityEngine.Object;

public class PurchasePluginAndroid : PurchasePlugin {
  // Member Variables
  private bool _billingSupported;
  /// <summary>
  /// Listings from the last successful inventory query, keyed by store product key; GetProduct
  /// reads only from here.
  /// </summary>
  private Dictionary<string, GoogleSkuInfo> mProductListings = new Dictionary<string, GoogleSkuInfo>();
  private Dictionary<string, string> mIdentifierMap         = new Dictionary<string, string>();
  /// <summary>
  /// Owned purchases from the last inventory query. Until a query succeeds this is null, and
  /// RestorePurchases only signals completion.
  /// </summary>
  private List<GooglePurchase> mPreviousPurchases;

  // Instance Properties
  private string purchasingProductID;
  private bool   initialized;
  /// <summary>
  /// Holds callbacks deferred from billing events until Update flushes them.
  /// </summary>
  private ActionQueue _actionQueue;

  // Constructors
  public PurchasePluginAndroid () {}

  /// <summary>
  /// Must run before the first Update, which flushes the queue created here.
  /// </summary>
  public override void Init () {
    _actionQueue = new ActionQueue ();
  }

  public override void RefreshPurchaseData () {
    string publicKey = AppConfig.Get <string> ("Store.AndroidPublicKey");

    GoogleIAB.enableLogging(true);
    // Handlers are attached before GoogleIAB.init at the end, so events raised as billing starts
    // already have subscribers.
    GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySuccess;
    GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
    GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
    GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
    GoogleIABManager.consumePurchaseSucceededEvent += OnPurchaseConsumed;
    GoogleIABManager.consumePurchaseFailedEvent += OnPurchaseConsumeFailed;

    // When billing is available, automatic signature checks are enabled and listings and ownership
    // are queried for every key below. The inventory events then finish the refresh.
    GoogleIABManager.billingSupportedEvent += () => {
      _billingSupported = true;

      GoogleIAB.setAutoVerifySignatures(true);

      // Only these keys are queried. A configured product key absent from this list never gets a
      // listing, so GetProduct returns null for it.
      string[] items = {
        // Monsters
        "com.brinonor.oilhunt.frank",
        "com.brinonor.oilhunt.ufo",
        "com.brinonor.oilhunt.devilt",
        "com.brinonor.oilhunt.fruit",
        "com.brinonor.oilhunt.frog",
        "com.brinonor.oilhunt.caveman",
        "com.brinonor.oilhunt.hippo",
        "com.brinonor.oilhunt.bunny",
        "com.brinonor.oilhunt.knight",
        "com.brinonor.oilhunt.pelican",
        "com.brinonor.oilhunt.penguin",
        "com.brinonor.oilhunt.pig",
        "com.brinonor.oilhunt.goat",
        "com.brinonor.oilhunt.vampire",
        "com.brinonor.oilhunt.alien",
        "com.brinonor.oilhunt.girl",
        "com.brinonor.oilhunt.robot",
        "com.brinonor.oilhunt.candy",
        "com.brinonor.oilhunt.santa",
        "com.brinonor.oilhunt.yeti",
        "com.brinonor.oilhunt.tree",
        "com.brinonor.oilhunt.goblin",
        "com.brinonor.oilhunt.creature",
        "com.brinonor.oilhunt.nerd",
        "com.brinonor.oilhunt.dragon",
        "com.brinonor.oilhunt.snake",
        "com.brinonor.oilhunt.fox",
        "com.brinonor.oilhunt.bear",
        // Themes
        "com.brinonor.oilhunt.theme.sand",
        "com.brinonor.oilhunt.theme.snow",
        "com.brinonor.oilhunt.theme.forest",
        "com.brinonor.oilhunt.theme.beach",
        "com.brinonor.oilhunt.theme.swamp",
        "com.brinonor.oilhunt.theme.moon",
        "com.brinonor.oilhunt.theme.jungle",
        "com.brinonor.oilhunt.theme.sea",
      };

      GoogleIAB.queryInventory(items);
    };

    // Without billing the refresh still reports success, so the manager initializes while
    // CanPurchase returns false.
    GoogleIABManager.billingNotSupportedEvent += delegate(string err)
    {
      _billingSupported = false;

      purchaseDataRefreshedDelegate();
    };

    // Starts billing setup with the configured public key; the outcome arrives through the
    // supported or not-supported event above.
    GoogleIAB.init(publicKey);
  }

  public override bool CanPurchase () {
    return _billingSupported;
  }

  /// <summary>
  /// Replays a completion for each owned purchase whose key maps back to a configured ID, then
  /// signals restore success. Keys with no matching ID are skipped. The manager finds no pending
  /// purchase for these IDs and so marks them restored.
  /// </summary>
  public override void RestorePurchases () {
    if (mPreviousPurchases != null) {
      foreach (GooglePurchase purchase in mPreviousPurchases) {
        string purchaseID = this.GetProductIdFromAndroidProductKey (purchase.productId);

        if (purchaseID != null) {
          this.purchaseCompletedDelegate (purchaseID);
        }
      }
    }

    this.purchaseRestoredDelegate ();
  }

  /// <summary>
  /// Scans the configured store items and returns an ID whose Android product key equals the given
  /// key, or null if there is none or no store config exists. With several matches, the first one
  /// met in enumeration wins. For example, if item 'x' has ProductKey 'k', the key 'k' yields 'x'.
  /// </summary>
  private string GetProductIdFromAndroidProductKey (string androidProductKey) {
    Config storeItems = AppConfig.Get <Config> ("Store.StoreItems");

    if (storeItems != null) {
      foreach (KeyValuePair<string, object> item in storeItems) {
        if (AppConfig.Get <string> (string.Format ("Store.StoreItems.{0}.Platform.Android.ProductKey", item.Key)) == androidProductKey) {
          return item.Key;
        }
      }
    }

    return null;
  }

  public override void PerformPurchase (string purchaseID) {
    string key = AppConfig.Get <string> (string.Format ("Store.StoreItems.{0}.Platform.Android.ProductKey", purchaseID));

    // The failure text comes from config and falls back to the built-in default.
    string genericErrorMessage = AppConfig.Get <string> ("Store.GenericPurchaseErrorMessage", "Sorry, we could not complete your\npurchase at this time.");

    // An unconfigured ID fails at once, before any store call, and leaves no purchase in progress.
    if (key == null) {
      this.purchaseFailedDelegate (purchaseID, genericErrorMessage);
      return;
    }

    // Recorded before the store call because the result events carry only the store key, not this
    // ID.
    this.purchasingProductID = purchaseID;

    GoogleIAB.purchaseProduct (key);
  }

  /// <summary>
  /// Returns null until a listing for the ID's key has loaded. Subtitle stays unset here, so the
  /// manager's config text or null fills it.
  /// </summary>
  public override PurchaseItem GetProduct (string purchaseID) {
    string key = AppConfig.Get <string> (string.Format ("Store.StoreItems.{0}.Platform.Android.ProductKey", purchaseID));

    if (key == null) {
      Logger.Log (string.Format ("Android product key not configured for purchaseID '{0}'", purchaseID));
      return null;
    }

    GoogleSkuInfo product = null;

    if (this.mProductListings != null && this.mProductListings.ContainsKey (key)) {
      product = this.mProductListings[key];
    }

    if (product == null) {
      Logger.Log (string.Format ("Product listing not loaded for Android product key '{0}'", key));
      return null;
    }

    return new PurchaseItem (purchaseID) { title = product.title, price = product.price, description = product.description };
  }

  private void OnQueryInventorySuccess (List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
    // A null or empty listing is reported as a refresh error, and earlier listings and owned
    // purchases are left as they were.
    if (skus == null || skus.Count <= 0) {
      string err = "Android products refreshed but got empty products list";
      this.errorRefreshingPurchaseDataDelegate (err);

    } else {

      foreach (GooglePurchase purchase in purchases) {
        Debug.Log ("OWNED ITEM: " + purchase.productId);
      }

      this.mPreviousPurchases = purchases;

      // Listings are rebuilt from scratch; Add throws if two listings share a product ID.
      this.mProductListings.Clear ();
      foreach (GoogleSkuInfo sku in skus) {
        this.mProductListings.Add (sku.productId, sku);
      }

      string[] skuListing = skus.Select (x => x.productId).ToArray ();
      string productKeyList = string.Join (",", skuListing);

      Logger.Log ("Android products refreshed. Got " + skus.Count + "items. {" + skus + "} and " + purchases.Count + " Purchases");
      this.initialized = true;
      // Raised directly from the inventory event, unlike the failure path, which goes through the
      // queue.
      this.purchaseDataRefreshedDelegate ();
    }
  }

  public override void Update () {
    // Runs the deferred billing callbacks on the frame loop; the manager calls this every frame.
    _actionQueue.Flush ();
  }

  private void OnQueryInventoryFailed (string err) {
    // Deferred to the next Update, so the error delegate runs from the frame loop rather than
    // inside the billing event.
    _actionQueue.QueueAction (delegate {
      string message = "Error refreshing store products: " + err;
      errorRefreshingPurchaseDataDelegate (message);
    });
  }

  private void OnPurchaseSucceeded (GooglePurchase purchase) {
    // A result counts only if the bought key equals the key configured for the ID in progress.
    // Otherwise the ID in progress, if any, is failed with the generic message and cleared. With
    // no purchase in progress, the event is dropped. Example: buying 'x' configured with key 'k'
    // and receiving 'k' completes 'x'.
    _actionQueue.QueueAction (delegate {
      Debug.Log ("Purchase Succeeded: " + purchase.productId);

      string expectedKey = null;
      if (this.purchasingProductID != null) {
        expectedKey = AppConfig.Get <string> (string.Format ("Store.StoreItems.{0}.Platform.Android.ProductKey", this.purchasingProductID));
      }

      if (expectedKey == null || purchase == null || purchase.productId != expectedKey) {
        if (this.purchasingProductID != null) {
          string genericErrorMessage = AppConfig.Get <string> ("Store.GenericPurchaseErrorMessage", "Sorry, we could not complete your\npurchase at this time.");
          this.purchaseFailedDelegate (this.purchasingProductID, genericErrorMessage);
          this.purchasingProductID = null;
        }
        return;
      }

      // On a match the completion carries the configured purchase ID, not the store key.
      this.purchaseCompletedDelegate (this.purchasingProductID);
    });
  }

  /// <summary>
  /// The store message and response code go only to the log. The failure reported upward uses the
  /// generic configured text.
  /// </summary>
  private void OnPurchaseFailed (string message, int response) {
    _actionQueue.QueueAction (delegate {
      Debug.Log ("Purchase Failed: " + message);

      if (this.purchasingProductID != null) {
        string genericErrorMessage = AppConfig.Get <string> ("Store.GenericPurchaseErrorMessage", "Sorry, we could not complete your\npurchase at this time.");
        this.purchaseFailedDelegate (this.purchasingProductID, genericErrorMessage);
        this.purchasingProductID = null;
      }
    });
  }

  /// <summary>
  /// Consumption results take no action.
  /// </summary>
  private void OnPurchaseConsumed (GooglePurchase purchase) {
  }

  private void OnPurchaseConsumeFailed (string error) {
  }
}
