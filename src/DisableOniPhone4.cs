/*
 * A component with an empty Awake and one public inspector flag.
 */
using UnityEngine;

public class DisableOniPhone4 : MonoBehaviour
{
    private void Awake()
    {
    }

    public bool   simalateIphone4 = false;
}
