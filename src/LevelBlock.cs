/*
 * A level segment spanning width units right and 30 units up from its transform position; a panner
 * fills in its template, panner, index and checkpoints when it spawns the block.
 */
using UnityEngine;

public class LevelBlock : MonoBehaviour
{
    public Theme theme;
    [HideInInspector]
    public int index;

    [HideInInspector]
    public LevelBlock template;

    [HideInInspector]
    public LevelPanner panner;

    [HideInInspector]
    public Checkpoint[] checkpoints;

    public float width = 10f;

    private void Update()
    {
        if ( panner && panner.isMainPanner && BuildConfig.DebugDrawEnabled )
        {
            // Only blocks of the main panner are labelled, and only when debug drawing is on. The
            // label is drawn grey, then red one pixel over, giving a shadow.
            Vector3 position = GetWorldBounds().center;

            string text = template.name + " - [" + index + "]";

            Vector3 winPos = Camera.main.WorldToScreenPoint( position + Vector3.forward );
            DebugDraw.DrawText( text, winPos, new Vector2( 150f, 50f ), Color.grey, 9, TextAnchor.MiddleLeft );
            winPos.y += 1;
            winPos.x += 1;
            DebugDraw.DrawText( text, winPos, new Vector2( 150f, 50f ), Color.red,  9, TextAnchor.MiddleLeft );
        }
    }

    public Bounds GetWorldBounds()
    {
        Bounds b  = GetBounds(); 
        Vector3 ls = b.size;

        // Moving the centre by half the size makes the box start at the block's position: width 10
        // at x 5 gives centre 10 and a span from 5 to 15.
        return new Bounds( transform.position + ls / 2f, ls );
    }

    //The bounds start at where the level block is positioned
    public Bounds GetBounds()
    {
        return new Bounds( Vector3.zero, new Vector3( width, 30, 0 ) );
    }

    private void OnDrawGizmos()
    {
        Bounds b  = GetBounds(); 
        Vector3 ls = new Vector3(b.size.x, b.size.y, 0);

        Gizmos.DrawWireCube( transform.position + ls / 2f, ls );
    }
}
