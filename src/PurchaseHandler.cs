/*
 * Base for handlers that grant a completed purchase and supply per-product data.
 */
using System.Collections.Generic;

public abstract class PurchaseHandler : Cydalor.Core.CoreObject {
  protected PurchaseHandler () {}

  public abstract void FulfillPurchase (PurchaseItem purchase);

  public abstract Dictionary <string, object> GetPurchaseData (string purchaseID);

}
