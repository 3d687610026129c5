/*
 * Themed marker whose label shows a distance as a whole number; halves round to even, so 2.5 shows
 * 2.
 */
using UnityEngine;

public class PortalDistanceMarker : MonoBehaviour
{
    public Theme Theme;

    public tk2dTextMesh label;

    public void SetDistance( float distance )
    {
        if ( label != null )
        {
            label.text = Mathf.RoundToInt( distance ).ToString();
        }
    }
}
