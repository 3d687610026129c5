/*
 * Empty class passed as the local notification to the schedule calls.
 */
using UnityEngine;
public class LocalNotification
{
}
