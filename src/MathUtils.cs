/*
 * Angle helpers. NormalizeAngle360 wraps degrees into [0, 360), and SignedAngle returns the
 * counterclockwise-positive angle in radians from one 2D vector to another. The GetAngleWedgeIndex
 * overloads split the circle into equal wedges and report which wedge holds an angle; the shorter
 * overloads use offset 0 and tolerance 1.
 */
using UnityEngine;

public static class MathUtils
{
	public static float NormalizeAngle360( float angleInDegrees )
	{
		// C# % keeps the sign, so -30 stays -30 and becomes 330 below.
		angleInDegrees %= 360;
		if( angleInDegrees < 0 )
		{
			angleInDegrees += 360;
		}
		return angleInDegrees;
	}

	public static float SignedAngle( Vector2 from, Vector2 to )
	{
		float cross = from.x * to.y - from.y * to.x;
		return Mathf.Atan2( cross, Vector2.Dot( from, to ) );
	}

	public static int GetAngleWedgeIndex( float angle, int numWedgeSegments )
	{
		return GetAngleWedgeIndex( angle, numWedgeSegments, 0 );
	}
	public static int GetAngleWedgeIndex( float angle, int numWedgeSegments, float angleOffset )
	{
		return GetAngleWedgeIndex( angle, numWedgeSegments, angleOffset, 1f );
	}
	public static int GetAngleWedgeIndex( float angle, int numWedgeSegments, float angleOffset, float tolerance )
	{
		float deviation = 0f;
		return GetAngleWedgeIndex( angle, numWedgeSegments, angleOffset, tolerance, out deviation );
	}
	public static int GetAngleWedgeIndex( float angle, int numWedgeSegments, float angleOffset, float tolerance, out float deviation )
	{
		angle -= angleOffset;
		angle = NormalizeAngle360( angle );
		float wedgeAngle = 360f / numWedgeSegments;
		float halfWedgeAngle = wedgeAngle / 2f;
		for( int i = 0; i < numWedgeSegments; ++i )
		{
			float wedgeLower = wedgeAngle * i;
			// Both bounds are inclusive, so an angle exactly on a boundary goes to the
			// lower-numbered wedge.
			if( angle >= wedgeLower && angle <= wedgeLower + wedgeAngle )
			{
				float c1 = wedgeLower;
				float c2 = wedgeLower + halfWedgeAngle;
				
				if( angle > c2 )
				{
					c1 = c2 + halfWedgeAngle;
				}
				
				// Deviation is 0 at the wedge centre and 1 at either edge. For 4 wedges and angle
				// 100 the wedge is 90..180, and deviation is 1 - 10/45 ≈ 0.78, which tolerance 1
				// accepts.
				deviation = 1 - Mathf.InverseLerp( c1, c2, angle );
				
				if( tolerance - deviation >= 0 )
				{
					return i;
				}
				else
				{
					break;
				}
			}
		}
		deviation = 1f;
		return -1;
	}	
}
