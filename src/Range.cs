/*
 * Serializable pair of float bounds; range is max minus min, which is negative when min exceeds
 * max.
 */
using UnityEngine;

[System.Serializable]
public class Range 
{
	public float min, max;
	
	public Range(float min, float max)
	{
		this.min = min;
		this.max = max;
	}
	
	public float range
	{
		get { return max - min; }
	}
	
	public override string ToString ()
	{
		return string.Format ("(min: {0}, max: {1})", min, max);
	}

}
