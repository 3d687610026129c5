using UnityEngine;

/// <summary>
/// Marks a level block's oil cave.
/// </summary>
public class OilCave : MonoBehaviour
{
}
