/*
 * Forwards log, warning and error messages to Unity's Debug log at the matching severity.
 */
using UnityEngine;

public static class Logger
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void Warn(string message)
    {
        Debug.LogWarning(message);
    }

    public static void Err(string message)
    {
        Debug.LogError(message);
    }
}
