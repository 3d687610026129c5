/*
 * Shows one product's price and text in its text meshes and starts that product's purchase through
 * the manager singleton. Start writes placeholder text first, then overwrites each field the
 * looked-up product supplies. Purchase shows the activity spinner. Whichever outcome the manager
 * then reports (completion, cancellation or failure) hides the spinner and is forwarded to this
 * component's public delegates.
 */
using Cydalor.Core;
using UnityEngine;

public class StoreItem : MonoBehaviour {
  public string purchaseID;

  public tk2dTextMesh priceText;
  public tk2dTextMesh titleText;
  public tk2dTextMesh subtitleText;
  public tk2dTextMesh descriptionText;

  /// <summary>
  /// Empty defaults let the callbacks below invoke these without null checks.
  /// </summary>
  public PurchaseManager.PurchaseCompletedDelegate onPurchaseCompletedDelegate = delegate {};
  public PurchaseManager.PurchaseCancelledDelegate  onPurchaseCancelledDelegate = delegate {};
  public PurchaseManager.PurchaseFailedDelegate  onPurchaseFailedDelegate    = delegate {};

  // MonoBehaviour
  private void Start () {
    PurchaseItem item = PurchaseManager.Main.GetProduct (this.purchaseID);

    // Placeholders go in first and stay wherever the product is null or lacks that value.
    if (this.priceText != null) {
      this.priceText.text = "--";
    }

    if (this.titleText != null) {
      this.titleText.text = "No Connection!";
    }

    if (this.subtitleText != null) {
      this.subtitleText.text = "--";
    }

    if (this.descriptionText != null) {
      this.descriptionText.text = string.Empty;
    }

    if (item != null) {
      if (this.priceText != null && item.price != null) {
        this.priceText.text = item.price;
      }

      if (this.titleText != null && item.title != null) {
        this.titleText.text = item.title;
      }

      if (this.subtitleText != null && item.subtitle != null) {
        this.subtitleText.text = item.subtitle;
      }

      if (this.descriptionText != null && item.description != null) {
        this.descriptionText.text = item.description;
      }
    }
  }

  public void Purchase () {
    // Nothing happens without a purchase ID, and the spinner is not shown.
    if (this.purchaseID != null) {
      Platform.Main.ShowActivitySpinner ();

      PurchaseManager.Main.Purchase (this.purchaseID, delegate (PurchaseItem item) {
        Platform.Main.HideActivitySpinner ();
        this.onPurchaseCompletedDelegate (item);
      }, delegate (PurchaseItem item) {
        Platform.Main.HideActivitySpinner ();
        this.onPurchaseCancelledDelegate (item);
      }, delegate (PurchaseItem item, string errorMessage) {
        Platform.Main.HideActivitySpinner ();
        this.onPurchaseFailedDelegate (item, errorMessage);
      });
    }
  }
}
