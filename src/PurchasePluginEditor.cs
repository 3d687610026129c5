/*
 * Simulates a store without billing: refresh succeeds at once, purchases always complete
 * immediately, and each product is built from its ID with a fixed price.
 */
using UnityEngine;

public class PurchasePluginEditor : PurchasePlugin {
  public PurchasePluginEditor () {}

  public override void Init() {}

  public override void RefreshPurchaseData () {
    this.purchaseDataRefreshedDelegate ();
  }

  public override bool CanPurchase () {
    return true;
  }

  public override void RestorePurchases () {
    Logger.Log ("Restore Purchases");
  }

  public override void PerformPurchase (string purchaseID) {
    Debug.Log ("PERFORM PURCHASE: " + purchaseID);
    // Fires before returning; the manager has already recorded the pending purchase.
    this.purchaseCompletedDelegate (purchaseID);
  }

  public override PurchaseItem GetProduct (string purchaseID) {
    return new PurchaseItem (purchaseID) { title = purchaseID, price = "$0.87", description = "Test Purchase Description " + purchaseID };
  }
}
