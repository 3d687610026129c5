using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug overlay drawing: text through GUI, shapes through debug lines.
/// </summary>
public static class DebugDraw
{
    private const int kCircleSegments = 24;

    private static DebugDrawGUI gui;

    /// <summary>
    /// position is in screen pixels from the bottom left, as WorldToScreenPoint gives.
    /// </summary>
    public static void DrawText( string text, Vector2 position, Vector2 size, Color color, int fontSize, TextAnchor anchor )
    {
        GUIStyle style = new GUIStyle();
        style.fontSize = fontSize;
        style.alignment = anchor;
        style.normal.textColor = color;

        if ( gui == null )
        {
            GameObject go = new GameObject( "DebugDraw" );
            UnityEngine.Object.DontDestroyOnLoad( go );
            gui = go.AddComponent<DebugDrawGUI>();
        }

        // GUI counts y from the top of the screen. GUI calls are only allowed inside OnGUI, so the label waits for the next one.
        Rect rect = new Rect( position.x, Screen.height - position.y, size.x, size.y );
        gui.labels.Add( () => GUI.Label( rect, text, style ) );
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

/// <summary>
/// Draws the labels that DebugDraw was given since the last OnGUI, once each.
/// </summary>
public class DebugDrawGUI : MonoBehaviour
{
    public readonly List<Action> labels = new List<Action>();

    private void OnGUI()
    {
        foreach ( Action label in labels )
        {
            label();
        }

        labels.Clear();
    }
}
