using System;
using System.Collections.Generic;
using Prime31;

public class PendingPurchase {
  public PurchaseManager.PurchaseCompletedDelegate completedDelegate;
  public PurchaseManager.PurchaseCancelledDelegate cancelledDelegate;
  public PurchaseManager.PurchaseFailedDelegate failedDelegate;
}


public class PurchaseManager : SingletonMonoBehaviour<PurchaseManager> {
  // Instance Properties
  public Action purchaseManagerInitialized         = delegate() {};
  public Action purchaseManagerFailedToInitialize  = delegate() {};

  // Member Variables
  public delegate void PurchaseCompletedDelegate (PurchaseItem purchase);
  public delegate void PurchaseCancelledDelegate (PurchaseItem purchase);
  public delegate void PurchaseFailedDelegate    (PurchaseItem purchase, string errorMessage);

  private Dictionary <string, PurchaseHandler> registeredHandlers = new Dictionary <string, PurchaseHandler>();
  private Dictionary <string, PendingPurchase> pendingPurchases   = new Dictionary <string, PendingPurchase>();
  private Dictionary <string, PurchaseItem>    cachedProducts     = new Dictionary <string, PurchaseItem>();

  private Action restoreSuccessAction;
  private Action <string> restoreFailedAction;

  private PurchasePlugin mPlugin;

  // Constructors
  public PurchaseManager () {}

  // MonoBehaviour
  protected void Awake () {
    #if UNITY_EDITOR
      mPlugin = new PurchasePluginEditor ();
    #elif UNITY_IOS
      mPlugin = new PurchasePluginIOS ();
    #elif UNITY_ANDROID
      mPlugin = new PurchasePluginAndroid ();
    #else
      mPlugin = new PurchasePluginEditor ();
    #endif
  }

  private void Update () {
    this.mPlugin.Update ();
  }

  protected void OnEnable () {
    this.mPlugin.purchaseDataRefreshedDelegate      += this.OnPurchaseDataRefreshed;
    this.mPlugin.errorRefreshingPurchaseDataDelegate += this.OnErrorRefreshingPurchaseData;
    this.mPlugin.purchaseCompletedDelegate          += this.OnPurchaseCompleted;
    this.mPlugin.purchaseCancelledDelegate          += this.OnPurchaseCancelled;
    this.mPlugin.purchaseFailedDelegate             += this.OnPurchaseFailed;
    this.mPlugin.purchaseRestoredDelegate           += this.OnPurchasesRestoredSuccessfully;
    this.mPlugin.purchaseRestoreFailedDelegate      += this.OnPurchasesRestoreFailed;
  }

  protected void OnDisable () {
    this.mPlugin.purchaseDataRefreshedDelegate      -= this.OnPurchaseDataRefreshed;
    this.mPlugin.errorRefreshingPurchaseDataDelegate -= this.OnErrorRefreshingPurchaseData;
    this.mPlugin.purchaseCompletedDelegate          -= this.OnPurchaseCompleted;
    this.mPlugin.purchaseFailedDelegate             -= this.OnPurchaseFailed;
    this.mPlugin.purchaseRestoredDelegate           -= this.OnPurchasesRestoredSuccessfully;
    this.mPlugin.purchaseRestoreFailedDelegate      -= this.OnPurchasesRestoreFailed;
  }

  // Instance Methods

  public void Init () {
    this.mPlugin.Init ();

    this.mPlugin.RefreshPurchaseData ();
  }

  private void OnPurchaseDataRefreshed () {
    this.cachedProducts.Clear ();

    this.purchaseManagerInitialized ();

    Logger.Log ("Purchase Data Successfully Refreshed");
  }

  private void OnErrorRefreshingPurchaseData (string errorMessage) {
    this.purchaseManagerFailedToInitialize ();

    Logger.Log ("Error Loading Purchase Data: " + errorMessage);
  }

  public void RestorePurchases (Action restoreSuccessDelegate, Action <string> restoreFailedDelegate) {
    this.restoreSuccessAction = restoreSuccessDelegate;
    this.restoreFailedAction = restoreFailedDelegate;

    this.mPlugin.RestorePurchases ();
  }

  private void OnPurchasesRestoredSuccessfully () {
    if (this.restoreSuccessAction != null) {
      this.restoreSuccessAction ();
    }

    this.restoreSuccessAction = null;
    this.restoreFailedAction = null;
  }

  private void OnPurchasesRestoreFailed (string error) {
    if (this.restoreFailedAction != null) {
      this.restoreFailedAction (error);
    }

    this.restoreSuccessAction = null;
    this.restoreFailedAction = null;
  }

  public bool CanPurchase () {
    return this.mPlugin.CanPurchase ();
  }

  public void Purchase (string purchaseID) {
    this.Purchase (purchaseID, null, null, null);
  }

  public void Purchase (string purchaseID, PurchaseCompletedDelegate purchaseComplete, PurchaseCancelledDelegate purchaseCancelled, PurchaseFailedDelegate purchaseFailed) {
    if (this.pendingPurchases.ContainsKey (purchaseID)) {
      throw new ArgumentException (String.Format ("Purchase currently pending for purchaseID '{0}'", purchaseID));
    }

    PendingPurchase pendingPurchase = new PendingPurchase ();

    pendingPurchase.completedDelegate = purchaseComplete;
    pendingPurchase.cancelledDelegate = purchaseCancelled;
    pendingPurchase.failedDelegate = purchaseFailed;

    this.pendingPurchases [purchaseID] = pendingPurchase;

    this.mPlugin.PerformPurchase (purchaseID);
  }

  private void OnPurchaseCompleted (string purchaseID) {
    PurchaseHandler handler = this.GetHandlerForPurchaseID (purchaseID);

    if (handler == null) {
      throw new ArgumentException (String.Format ("Could not find handler for purchaseID '{0}'", purchaseID));
    }

    // A completion with no purchase pending is a restored purchase: fulfilled, with no callback.
    PurchaseItem purchase = this.GetProduct (purchaseID);
    purchase.restored = !this.pendingPurchases.ContainsKey (purchaseID);

    handler.FulfillPurchase (purchase);

    if (purchase.restored) {
      return;
    }

    PendingPurchase pendingPurchase = this.pendingPurchases [purchaseID];

    PurchaseCompletedDelegate completionDelegate = pendingPurchase.completedDelegate;

    this.pendingPurchases.Remove (purchaseID);

    if (completionDelegate != null) {
      completionDelegate (this.GetProduct (purchaseID));
    }
  }

  private void OnPurchaseCancelled (string purchaseID) {
    if (this.pendingPurchases.ContainsKey (purchaseID)) {
      PendingPurchase pending = this.pendingPurchases [purchaseID];
      if (pending.cancelledDelegate != null) {
        pending.cancelledDelegate (this.GetProduct (purchaseID));
      }
    }

    this.pendingPurchases.Remove (purchaseID);
  }

  private void OnPurchaseFailed (string purchaseID, string errorMessage) {
    if (this.pendingPurchases.ContainsKey (purchaseID)) {
      PendingPurchase pending = this.pendingPurchases [purchaseID];
      if (pending.failedDelegate != null) {
        pending.failedDelegate (this.GetProduct (purchaseID), errorMessage);
      }
    }

    this.pendingPurchases.Remove (purchaseID);
  }

  public PurchaseItem GetProduct (string purchaseID) {
    if (this.cachedProducts.ContainsKey (purchaseID)) {
      return this.cachedProducts [purchaseID];
    }

    PurchaseItem item = this.mPlugin.GetProduct (purchaseID);

    if (item == null) {
      return null;
    }

    PurchaseHandler handler = this.GetHandlerForPurchaseID (purchaseID);

    if (handler != null) {
      item.purchaseData = handler.GetPurchaseData (purchaseID);
    }

    item.title = AppConfig.Get <string> (String.Format ("Store.StoreItems.{0}.Text.Title", purchaseID), item.title);
    item.subtitle = AppConfig.Get <string> (String.Format ("Store.StoreItems.{0}.Text.Subtitle", purchaseID), item.subtitle);
    item.description = AppConfig.Get <string> (String.Format ("Store.StoreItems.{0}.Text.Description", purchaseID), item.description);

    this.cachedProducts [purchaseID] = item;

    return item;
  }

  public void RegisterPurchaseHandler (PurchaseHandler handler, string handlerID) {
    this.registeredHandlers [handlerID] = handler;
  }

  public void UnregisterPurchaseHandler (string handlerID) {
    this.registeredHandlers.Remove (handlerID);
  }

  // Private Instance Methods
  private PurchaseHandler GetHandlerForPurchaseID (string purchaseID) {
    string handlerID = AppConfig.Get <string> (String.Format ("Store.StoreItems.{0}.PurchaseHandler", purchaseID));

    if (handlerID == null) {
      Logger.Log ("Purchase item '" + purchaseID + "' does not have a handler configured. Please add it to Config.json");
      return null;
    }

    if (!this.registeredHandlers.ContainsKey (handlerID)) {
      Logger.Log ("Handler ID '" + handlerID + "' is not registered. Please register it by calling RegisterPurchaseHandler");
      return null;
    }

    return this.registeredHandlers [handlerID];
  }
}
