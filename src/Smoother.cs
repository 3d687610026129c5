/*
 * Keeps a ring buffer of the last NumTimesteps vectors and returns their average after each Add.
 * ctr counts filled slots up to the capacity, and unfilled slots hold zero vectors, so dividing
 * the whole sum by ctr averages only the values added.
 */
using UnityEngine;

public class Smoother
{
	private int _mNumTimesteps;
	public int NumTimesteps
	{
		get { return _mNumTimesteps; }
		// Setting this replaces the buffer and resets both counters, which drops all history.
		set { _mNumTimesteps = value; _mValues = new Vector3[_mNumTimesteps]; currentIndex = 0; ctr = 0; }
	}
	
	private Vector3[] _mValues;
	
	private int currentIndex;
	private int ctr;
	
	public Smoother()
	{
		NumTimesteps = 10;
	}
	
	public Smoother(int numTimesteps)
	{
		NumTimesteps = numTimesteps;
	}
	
	public Vector3 Add(Vector3 newValue)
	{
		_mValues[currentIndex] = newValue;
		currentIndex++;
		if(currentIndex >= _mNumTimesteps)
		{
			currentIndex = 0;
		}
		
		ctr = Mathf.Min(_mNumTimesteps, ctr+1);
		
		return SmoothedValue();
	}
	
	public Vector3 SmoothedValue()
	{
		Vector3 total = new Vector3();
		foreach(Vector3 val in _mValues)
		{
			total += val;
		}
		
		// Example with 3 steps: adding x = 3, 6, 9 and then 12 overwrites slot 0, giving (12 + 6 +
		// 9) / 3 = 9.
		return total/ctr;
	}
}
