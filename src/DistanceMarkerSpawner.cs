/*
 * Places a marker ahead of the player, just past the right edge of the camera, showing the
 * remaining distance to the heaven portal. SpawnMarker returns null when any of several gates
 * fails: no winnable characters, a failed random roll, no marker for the current theme, a portal
 * that is too close, or no level block to attach to. A spawned marker is parented to a block of
 * the main panner so it scrolls with the level.
 */
using Cydalor.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DistanceMarkerSpawner : CoreBehaviour
{
    [SerializeField]
    private List<PortalDistanceMarker> markers;

    [SerializeField]
    private float yOffset;

    [SerializeField]
    private float spawnAhead = 8f;

    [SerializeField]
    private float xBuffer = 3;

    /// <summary>
    /// Set in Awake, so the last instance to wake replaces any earlier one.
    /// </summary>
    public static DistanceMarkerSpawner Instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        Instance = this;
    }

    public PortalDistanceMarker SpawnMarker()
    {
        UnlockablesService unlockablesService = GetContext().GetService<UnlockablesService>();

        if ( unlockablesService.HasWinnableCharacters == false )
        {
            return null;
        }

        float chance = AppConfig.Get<float>("Gameplay.Heaven.MarkerChance", 0.25f);

        // A roll above the configured chance skips spawning, so the default of 0.25 spawns on
        // about a quarter of calls.
        if ( Random.Range( 0f, 1f ) > chance )
        {
            return null;
        }

        PlayerLevelService playerLevelService = GetContext().GetService<PlayerLevelService>();
        Theme currentTheme = GetContext().GetService<GameplayService>().Theme;

        PortalDistanceMarker[] possibleMarkers = markers.Where( marker => marker.Theme == currentTheme || marker.Theme == Theme.Any ).ToArray();

        if ( possibleMarkers.Length == 0 )
        {
            return null;
        }

        GameplayService gs = GetContext().GetService<GameplayService>();

        Vector3 portalPosition = gs.player.transform.position;
        // Until the portal opens, its position is projected from the player by the distance the
        // level service reports; once it is open, the real portal position is used.
        portalPosition.x += playerLevelService.DistanceToHeavenPortal;

        if ( gs.IsHeavenPortalOpen )
        {
            portalPosition = gs.HeavenPortal.transform.position;
        }

        Vector3 spawnPosition = gs.player.transform.position;

        spawnPosition.x += spawnAhead;

        Vector3 vpp = spawnPosition;
        vpp.x -= xBuffer;

        // Steps the spawn point right by spawnAhead until a point xBuffer short of it is at or
        // past the right viewport edge. With the player at 0, spawnAhead 8, xBuffer 3 and the
        // right edge at world x 10, it tests 5, then 13, and spawns at 16.
        while ( Camera.main.WorldToViewportPoint( vpp ).x < 1f )
        {
            spawnPosition.x += spawnAhead;

            vpp = spawnPosition;
            vpp.x -= xBuffer;
        }

        float distanceToPortal = portalPosition.x - spawnPosition.x;

        if ( distanceToPortal < AppConfig.Get<float>("Gameplay.Heaven.MarkerMinDistance", 5f) )
        {
            return null;
        }

        int blockIndex = 0;
        LevelBlock block = LevelPanner.MainPanner.GetBlock( blockIndex );

        // Finds the first block, counting from the left, whose origin lies right of the spawn
        // point; block ends up null when there is none.
        while ( block != null )
        {
            if ( block.transform.position.x > spawnPosition.x )
            {
                break;
            }

            blockIndex++;
            block = LevelPanner.MainPanner.GetBlock( blockIndex );
        }

        if ( block == null )
        {
            return null;
        }

        int markerIndex = Random.Range( 0, possibleMarkers.Length );

        PortalDistanceMarker marker = Instantiate( possibleMarkers[ markerIndex ] );
        marker.transform.position = spawnPosition;
        // Parenting keeps the world position, so the marker stays where it was placed and then
        // pans with the block.
        marker.transform.SetParent( block.transform, true );
        marker.SetDistance( distanceToPortal );
        return marker;
    }
}
