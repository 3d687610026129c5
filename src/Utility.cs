/*
 * Static helpers that report the platform from Unity's Application and Input, and scale screen
 * positions by the Screen size.
 */
using UnityEngine;

public static class Utility {
    
    public static bool UnityRemoteDetected()
    {
        // Touches reported while running in the OSX or Windows editor are taken as a sign of a
        // remote device.
        if (IsEditor() && Input.touchCount > 0)
            return true;
        
        return false;
    }

    public static bool IsTouchScreenDevice()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            return true;

        return false;
    }

    public static bool IsEditor()
    {
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            return true;

        return false;
    }
    
    /// <summary>
    /// Divides by the pixel size, e.g. (960,270) on a 1920x1080 screen gives (0.5,0.25).
    /// </summary>
    public static Vector2 NormalizeScreenCoordinate(Vector2 coord)
    {
        coord.x = coord.x / Screen.width;
        coord.y = coord.y / Screen.height;
        
        return coord;
    }
}
