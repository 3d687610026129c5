using System.Collections.Generic;
using UnityEngine;

public class PurchasePlayerHandler : PurchaseHandler
{
	public override void FulfillPurchase( PurchaseItem purchase )
	{
		// Any player purchase turns ads off first, as a theme purchase does.
		GetContext().GetEventDispatcher().DispatchEvent<AdsDisabledEvent>(new AdsDisabledEvent());
		PlayerConfig.Set<bool>("AdsEnabled", false);
		
		if ( purchase == null || purchase.purchaseData == null )
			return;
		
		object obj;
		if ( !purchase.purchaseData.TryGetValue( "PlayerId", out obj ) )
			return;
		
		string playerID = obj as string;
		
		if ( playerID != null )
		{
			UnlockablesService service = GetContext().GetService<UnlockablesService>();
			
			if ( service == null )
			{
				Logger.Err( "No UnlockablesService to unlock player " + playerID );
				return;
			}
			
			service.UnlockPlayer( playerID );
		}
	}
	
	public override Dictionary<string, object> GetPurchaseData( string purchaseID )
	{
		// The purchase ID must be the ID of one of the unlockable players, or null is returned.
		UnlockablesService service = GetContext().GetService<UnlockablesService>();
		
		if ( service == null )
			return null;
		
		foreach ( UnlockablePlayer player in service.players )
		{
			if ( player.id == purchaseID )
			{
				return new Dictionary<string, object>()
				{
					{ "PlayerId", player.id }
				};
			}
		}
		
		return null;
	}
}
