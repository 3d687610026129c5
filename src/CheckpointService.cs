/*
 * Tracks which level checkpoints the player has passed and where the most recent one is, kept in
 * the same scrolling frame as the level. While enabled it listens to the player's spawn and move
 * events. A spawn marks checkpoints already within reach as passed and starts tracking. Each later
 * move shifts the stored position left by the moved distance, then marks newly reached
 * checkpoints, records the latest one and notifies listeners. Checkpoints come from the static
 * LevelPanner.AllCheckpoints, which panners fill as blocks spawn.
 */
using Cydalor.Core;
using UnityEngine;

public class CheckpointService : Service<CheckpointService>
{
    public delegate void CheckpointPassed( Checkpoint cp );
    /// <summary>
    /// Starts as an empty lambda so OnPlayerMoved can invoke it without a null check when nothing
    /// has subscribed.
    /// </summary>
    public static CheckpointPassed onCheckpointPassedDelegate = (Checkpoint a) => {};

    /// <summary>
    /// World position of the most recent checkpoint, or of the spawn point; it is a plain vector
    /// that does not move with the level blocks, so OnPlayerMoved shifts it by hand.
    /// </summary>
    private Vector3  lastCheckpoint;

    private GameObject checkpointIndicator;

    private const float kCheckpointBuffer = 1f;

    /// <summary>
    /// False until the first spawn, so moves before then only shift positions and pass no
    /// checkpoints.
    /// </summary>
    private bool updateCheckpoints;

    private Player player;

    protected override void OnEnable()
    {
        base.OnEnable();

        Player.onSpawnedDelegate    += OnPlayerSpawned;
        Player.onPlayerMovedDelegate += OnPlayerMoved;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Player.onSpawnedDelegate -= OnPlayerSpawned;
        Player.onPlayerMovedDelegate   -= OnPlayerMoved;
    }

    public void Reset()
    {
        Destroy( checkpointIndicator );
        checkpointIndicator = null;
    }

    private void OnPlayerSpawned( Player player )
    {
        this.player = player;
        updateCheckpoints = true;

        lastCheckpoint = player.transform.position;

        foreach ( Checkpoint cp in LevelPanner.AllCheckpoints )
        {
            if ( player != null && cp.passed == false )
            {
                // Uses >= where OnPlayerMoved uses >; with the buffer of 1, a checkpoint at x 10
                // counts as passed here once the player is at x 9. These are marked silently, with
                // no event and no change to lastCheckpoint.
                if ( player.transform.position.x >= cp.transform.position.x - kCheckpointBuffer )
                {
                    cp.passed = true;
                }
            }
        }
    }

    private void OnPlayerMoved( Player p, float distance )
    {
        lastCheckpoint += Vector3.left * distance;

        if ( checkpointIndicator )
        {
            Vector3 pos = checkpointIndicator.transform.position;
            pos +=  Vector3.left * distance;
            checkpointIndicator.transform.position = pos;
        }

        if ( updateCheckpoints == false )
        {
            return;
        }

        foreach ( Checkpoint cp in LevelPanner.AllCheckpoints )
        {
            if ( player != null && cp.passed == false )
            {
                // Several checkpoints can pass in one move; lastCheckpoint ends up at the last of
                // them in list order.
                if ( player.transform.position.x  > cp.transform.position.x - kCheckpointBuffer )
                {
                    cp.passed = true;
                    lastCheckpoint = cp.transform.position;
                    SetIndicator( cp );
                    onCheckpointPassedDelegate( cp );
                }
            }
        }
    }

    /**
     * if offset is greater than zero, we won't return the next checkpoint, we'll skip ahead by the offset amount.
     */
    public Vector3 GetNextCheckpointPosition( int offset = 0 )
    {
        bool insert = false;

        foreach ( Checkpoint cp in LevelPanner.AllCheckpoints )
        {
            if ( insert == false )
            {
                // insert latches true at the first unpassed checkpoint in list order lying right
                // of the player. Every checkpoint after it in the list, passed or not, is then
                // counted against offset, so offset 1 returns the second one from that point.
                // Vector3.zero comes back when no player is set or the list runs out.
                insert = player != null && cp.passed == false && player.transform.position.x < cp.transform.position.x;
            }

            if ( insert == true )
            {
                if ( offset > 0 )
                {
                    offset--;
                    continue;
                }

                return cp.transform.position;
            }
        }

        return Vector3.zero;
    }

    public Vector3 GetLastCheckpointPosition()
    {
        return lastCheckpoint;
    }

    public float GetDistanceFromLastCheckpoint( Vector3 position )
    {
        // Signed difference along x only: a position at 12 with the checkpoint at 20 gives -8, and
        // a position at 25 gives 5.
        float distance = position.x - lastCheckpoint.x;

        if ( lastCheckpoint.x > position.x )
        {
            distance = -( lastCheckpoint.x - position.x );
        }

        return distance;
    }

	private void SetIndicator( Checkpoint cp )
    {
        // Schedules the existing indicator for destruction after three seconds; the field keeps
        // its reference until Reset clears it.
        if ( checkpointIndicator )
        {
            Destroy( checkpointIndicator, 3f );
        }
    }

    public void DebugDrawCheckpoints()
    {
        // The marker sits at the checkpoint's x with fixed y 15 and z 3, and the label goes at its
        // screen point shifted by 3 and 10 pixels.
        Vector3 pos = new Vector3( lastCheckpoint.x, 15f, 3f );
        DebugDraw.DrawCircle( pos, 0.3f, Vector3.forward, Color.red, 1f );
        DebugDraw.DrawText( "Checkpoint", ( Camera.main.WorldToScreenPoint( pos ) + new Vector3( 3f, 10f ) ), new Vector2( 100f, 50f ), Color.red, 7,
            TextAnchor.MiddleLeft );
    }
}
