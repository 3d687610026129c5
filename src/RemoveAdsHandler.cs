/*
 * Turns ads off when this purchase is fulfilled and shows a completion message for new purchases.
 * It needs no purchase data, so GetPurchaseData returns an empty dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Cydalor.Core.UI;

public class RemoveAdsHandler : PurchaseHandler
{
	public override void FulfillPurchase( PurchaseItem purchase )
	{
		GetContext().GetEventDispatcher().DispatchEvent<AdsDisabledEvent>( new AdsDisabledEvent() );
        PlayerConfig.Set<bool>( "AdsEnabled", false );

        // Restored purchases skip the message, but ads are disabled either way.
        if ( !purchase.restored )
		{
			// AppConfig supplies the text, and the literals are the defaults.
			string title = AppConfig.Get<string>( "Store.PurchaseCompleteMessageTitle", "Purchase Complete" );
			string message = AppConfig.Get<string>( "Store.PurchaseFailedMessageTitle", "Your purchase has been\ncompleted successfully." );
			
			if ( title != null && message != null )
			{
				MessageMenu.Main.ShowMessage( title, message );
			}
		}
	}
	
	public override Dictionary<string, object> GetPurchaseData( string purchaseID )
	{
		return new Dictionary<string, object>();
	}
}
