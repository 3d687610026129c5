using System;
using UnityEngine;
using Cydalor.Core;
using GooglePlayGames;

/// <summary>
/// Sign-in and achievements through Google Play Games.
/// </summary>
public class SocialGameServices : SingletonBehaviour<SocialGameServices>
{
    public void Init()
    {
        PlayGamesPlatform.Activate();
    }

    /// <summary>
    /// A successful sign-in is remembered, so the next boot signs in silently.
    /// </summary>
    public void SignIn(Action<bool> done, bool silent)
    {
        PlayGamesPlatform.Instance.Authenticate((bool success) =>
        {
            Logger.Log("[SocialGameServices] Sign in " + (success ? "succeeded" : "failed"));

            if (success)
            {
                PlayerPrefs.SetInt("RequestedUserSignIn", 1);
                PlayerPrefs.Save();
            }

            if (done != null)
            {
                done(success);
            }
        }, silent);
    }

    public void LogAchievement(string achievementID)
    {
        LogAchievementProgress(achievementID, 1f);
    }

    /// <summary>
    /// progress runs from 0 to 1.
    /// </summary>
    public void LogAchievementProgress(string achievementID, float progress)
    {
        PlayGamesPlatform.Instance.ReportProgress(achievementID, progress * 100.0, (bool success) =>
        {
            if (!success)
            {
                Logger.Warn("[SocialGameServices] Could not report achievement " + achievementID);
            }
        });
    }
}
