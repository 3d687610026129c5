using System.Collections.Generic;
using System.Linq;
using Cydalor.Core;
using UnityEngine;

/// <summary>
/// The players and themes that can be unlocked; what is unlocked is kept in PlayerConfig.
/// </summary>
public class UnlockablesService : Service<UnlockablesService>
{
    public List<UnlockablePlayer> players = new List<UnlockablePlayer>();

    /// <summary>
    /// True while a player that can be won is still locked.
    /// </summary>
    public bool HasWinnableCharacters
    {
        get { return players.Any( p => p.winnable && !IsPlayerUnlocked( p.id ) ); }
    }

    public void UnlockTheme( string themeID )
    {
        Logger.Log( "[UnlockablesService] Unlocking theme " + themeID );
        PlayerConfig.Set<bool>( "ThemeUnlocked." + themeID, true );
    }

    public void UnlockPlayer( string id )
    {
        Logger.Log( "[UnlockablesService] Unlocking player " + id );
        PlayerConfig.Set<bool>( "PlayerUnlocked." + id, true );
    }

    /// <summary>
    /// A random locked player (only one that can be won, when asked), or null.
    /// </summary>
    public UnlockablePlayer GetRandomNewPlayer( bool onlyWinnable )
    {
        return PickRandom( players.Where( p => !IsPlayerUnlocked( p.id ) && ( p.winnable || !onlyWinnable ) ).ToList() );
    }

    /// <summary>
    /// A random unlocked player, or null.
    /// </summary>
    public UnlockablePlayer GetRandomOldPlayer()
    {
        return PickRandom( players.Where( p => IsPlayerUnlocked( p.id ) ).ToList() );
    }

    private bool IsPlayerUnlocked( string id )
    {
        return PlayerConfig.Get<bool>( "PlayerUnlocked." + id, false );
    }

    private UnlockablePlayer PickRandom( List<UnlockablePlayer> candidates )
    {
        if ( candidates.Count == 0 )
        {
            return null;
        }

        return candidates[ Random.Range( 0, candidates.Count ) ];
    }
}
