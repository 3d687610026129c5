/*
 * Fulfils a theme purchase. It dispatches AdsDisabledEvent and stores AdsEnabled as false, then
 * unlocks the theme whose id GetPurchaseData placed under ThemeId. GetPurchaseData removes "Theme"
 * from the purchase id and accepts what remains only if it matches a Theme enum name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PurchaseThemeHandler : PurchaseHandler
{
	public override void FulfillPurchase( PurchaseItem purchase )
	{
		GetContext().GetEventDispatcher().DispatchEvent<AdsDisabledEvent>(new AdsDisabledEvent());
		PlayerConfig.Set<bool>("AdsEnabled", false);
		
		// Missing data, a missing key or a non-string value end fulfilment after ads are already
		// turned off.
		if ( purchase.purchaseData == null )
			return;
		
		object obj;
		if ( !purchase.purchaseData.TryGetValue( "ThemeId", out obj ) )
			return;
		
		string themeID = obj as string;
		
		if ( themeID != null )
		{
			UnlockablesService service = GetContext().GetService<UnlockablesService>();
			service.UnlockTheme( themeID );
		}
	}
	
	public override Dictionary<string, object> GetPurchaseData( string purchaseID )
	{
		string[] themeNames = Enum.GetNames( typeof( Theme ) );
		
		// Replace removes every occurrence of "Theme", not only a leading one.
		string themeID = purchaseID.Replace( "Theme", string.Empty );
		
		if ( Array.IndexOf( themeNames, themeID ) == -1 )
			return null;
		
		return new Dictionary<string, object>()
		{
			{ "ThemeId", themeID }	
		};
	}
}
