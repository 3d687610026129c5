using UnityEngine;

/// <summary>
/// Segment from p1 to p2; both default to Vector2.zero.
/// </summary>
public class LineSegment
{
	public Vector2 p1, p2;

	public LineSegment()
	{
	}

	/// <summary>
	/// True when the two segments meet, touching ends included.
	/// </summary>
	public bool Intersects( LineSegment segment )
	{
		// Each segment's ends lie on opposite sides of the other's line, or one end lies on the other segment.
		float d1 = Side( segment.p1, segment.p2, p1 );
		float d2 = Side( segment.p1, segment.p2, p2 );
		float d3 = Side( p1, p2, segment.p1 );
		float d4 = Side( p1, p2, segment.p2 );

		if( d1 * d2 < 0 && d3 * d4 < 0 )
		{
			return true;
		}

		return ( d1 == 0 && Within( segment.p1, segment.p2, p1 ) ) || ( d2 == 0 && Within( segment.p1, segment.p2, p2 ) )
			|| ( d3 == 0 && Within( p1, p2, segment.p1 ) ) || ( d4 == 0 && Within( p1, p2, segment.p2 ) );
	}

	// Positive when c lies counterclockwise of the line from a to b, negative when clockwise, zero when on it.
	private static float Side( Vector2 a, Vector2 b, Vector2 c )
	{
		return ( b.x - a.x ) * ( c.y - a.y ) - ( b.y - a.y ) * ( c.x - a.x );
	}

	// c, on the line through a and b, lies between them.
	private static bool Within( Vector2 a, Vector2 b, Vector2 c )
	{
		return Mathf.Min( a.x, b.x ) <= c.x && c.x <= Mathf.Max( a.x, b.x ) && Mathf.Min( a.y, b.y ) <= c.y && c.y <= Mathf.Max( a.y, b.y );
	}
}
