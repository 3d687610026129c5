using UnityEngine;

/// <summary>
/// A generic event mechanism for the library.
/// </summary>
public class LTEvent{
	/// <summary>
	/// A code to identify the specific event
	/// </summary>
	public int id;
	/// <summary>
	/// Optionally add some generic data to go along with the code to identify the event.
	/// </summary>
	public object data;
	
	/// <summary>
	/// Stores both values as given; data may be null.
	/// </summary>
	public LTEvent(int id, object data){
		this.id = id;
		this.data = data;
	}
}
