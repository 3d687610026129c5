/*
 * PropertyAttribute that stores a minimum and a maximum limit for the field it marks.
 */
using UnityEngine;

public class MinMaxRangeAttribute : PropertyAttribute 
{
	public float minLimit, maxLimit;
	
	public MinMaxRangeAttribute(float minLimit, float maxLimit)
	{
		this.minLimit = minLimit;
		this.maxLimit = maxLimit;
	}
}
