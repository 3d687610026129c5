/*
 * Holds one store product's display text, price, restored flag and handler-supplied data, keyed by
 * its purchase ID.
 */
using System.Collections.Generic;

public class PurchaseItem {
  public string purchaseID;
  public string price;
  public string title;
  public string subtitle;
  public string description;

  public bool restored;

  public Dictionary <string, object> purchaseData;

  public PurchaseItem (string aPurchaseID) {
    this.purchaseID = aPurchaseID;
  }
}
