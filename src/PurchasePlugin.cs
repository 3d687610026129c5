/// <summary>
/// Defines what each platform store backend implements: setup, refresh of product data, purchase,
/// restore and product lookup. Outcomes come back through the public delegate fields rather than
/// return values. A caller subscribes to those fields, calls Init and then RefreshPurchaseData, and
/// reads products with GetProduct once refresh has reported success. Update is a per-frame hook
/// that does nothing unless overridden.
/// </summary>
public abstract class PurchasePlugin {
  public delegate void RefreshPurchaseDataDelegate ();
  public delegate void RefreshPurchaseDataFailedDelegate (string errorMessage);

  public delegate void PurchasesRestoredDelegate ();
  public delegate void PurchaseRestoreFailedDelegate (string errorMessage);

  public delegate void PurchaseCompletedDelegate (string purchaseID);
  public delegate void PurchaseFailedDelegate    (string purchaseID, string errorMessage);
  public delegate void PurchaseCancelledDelegate (string purchaseID);

  /// <summary>
  /// Each delegate starts as an empty method, so an implementation can invoke it with no
  /// subscribers and without a null check.
  /// </summary>
  public RefreshPurchaseDataDelegate purchaseDataRefreshedDelegate       = delegate {};
  public RefreshPurchaseDataFailedDelegate errorRefreshingPurchaseDataDelegate = delegate {};

  public PurchasesRestoredDelegate purchaseRestoredDelegate         = delegate {};
  public PurchaseRestoreFailedDelegate purchaseRestoreFailedDelegate    = delegate {};

  public PurchaseCompletedDelegate purchaseCompletedDelegate = delegate {};
  public PurchaseFailedDelegate purchaseFailedDelegate    = delegate {};
  public PurchaseCancelledDelegate purchaseCancelledDelegate = delegate {};

  protected PurchasePlugin () {}

  public abstract void Init ();

  public abstract void RefreshPurchaseData ();

  public abstract bool CanPurchase ();

  public abstract void RestorePurchases ();

  public abstract void PerformPurchase (string purchaseID);

  public abstract PurchaseItem GetProduct (string purchaseID);

  public virtual void Update () {}
}
