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

	public bool Intersects( LineSegment segment )
	{
		return false;
	}
}
