/*
 * A marker component holding one public passed flag.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    public bool passed;
}
