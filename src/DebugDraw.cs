using UnityEngine;

/// <summary>
/// Debug overlay drawing: text through GUI, shapes through debug lines.
/// </summary>
public static class DebugDraw
{
    private const int kCircleSegments = 24;

    /// <summary>
    /// position is in screen pixels from the bottom left, as WorldToScreenPoint gives.
    /// </summary>
    public static void DrawText( string text, Vector2 position, Vector2 size, Color color, int fontSize, TextAnchor anchor )
    {
        GUIStyle style = new GUIStyle();
        style.fontSize = fontSize;
        style.alignment = anchor;
        style.normal.textColor = color;

        // GUI counts y from the top of the screen.
        GUI.Label( new Rect( position.x, Screen.height - position.y, size.x, size.y ), text, style );
    }

    /// <summary>
    /// A circle of debug lines in the plane normal to normal.
    /// </summary>
    public static void DrawCircle( Vector3 center, float radius, Vector3 normal, Color color, float duration )
    {
        Vector3 n = normal.normalized;
        Vector3 side = Mathf.Abs( n.x ) < 0.9f ? Vector3.right : Vector3.up;
        Vector3 u = Vector3.Cross( n, side ).normalized;
        Vector3 v = Vector3.Cross( n, u );

        Vector3 previous = center + u * radius;

        for ( int i = 1; i <= kCircleSegments; i++ )
        {
            float angle = i * 2f * Mathf.PI / kCircleSegments;
            Vector3 point = center + ( u * Mathf.Cos( angle ) + v * Mathf.Sin( angle ) ) * radius;
            Debug.DrawLine( previous, point, color, duration );
            previous = point;
        }
    }
}
