using UnityEngine;

/// <summary>
/// What the device platform (Android) offers the game.
/// </summary>
public class Platform
{
    private static Platform main;

    public static Platform Main
    {
        get
        {
            if (main == null)
            {
                main = new Platform();
            }
            return main;
        }
    }

    public static void Init()
    {
        Logger.Log("[Platform] Initialized for " + Application.platform);
    }

    /// <summary>
    /// Android's store has no trial to ask, so this answers as an unpaid store would: still a trial.
    /// </summary>
    public bool IsTrialMode()
    {
        return true;
    }

    public void ShowActivitySpinner()
    {
        Handheld.StartActivityIndicator();
    }

    public void HideActivitySpinner()
    {
        Handheld.StopActivityIndicator();
    }
}
