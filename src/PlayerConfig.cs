/*
 * Static front end over one user settings manager. Load creates it on first use on a GameObject
 * that survives scene loads, initialises it to save each change immediately, loads, and then fires
 * LoadComplete once. The other methods just forward, so they need Load to have run first.
 */
using UnityEngine;
using System;
using Cydalor.Core.UserSettings;

public class PlayerConfig
{
    private static UserSettingsManager _userSettingsManager;
    private static Type[] allowedTypes = { typeof(int), typeof(float), typeof(bool), typeof(double), typeof(string), typeof(long) };

    public static System.Action LoadComplete;
    private static System.Action lp;
    
    public static void Load()
    {
        Debug.Log("LOADING PLAYER CONFIG");

        // The default store stays "Remote", and every Set flushes its store.
        UserSettingsConfig config = new UserSettingsConfig
        {
            SaveImmediatelyByDefault = true
        };

        if (_userSettingsManager == null)
        {
            GameObject go = new GameObject("UserSettingsManager");
            GameObject.DontDestroyOnLoad(go);
            _userSettingsManager = go.AddComponent<UserSettingsManager>();
        }

        // Runs on every Load, replacing the drivers and dropping pending changes.
        _userSettingsManager.UserSettingsInit(config);
                
        _userSettingsManager.Load(ConflictResolutionPolicy.TakeNewest).Then(() =>
        {
            if(LoadComplete != null)
            {
                LoadComplete();
                // Cleared after firing, so listeners must subscribe again for a later load.
                LoadComplete = null;
            }
        });
    }

    public static bool IsSet(string key)
    {
        return _userSettingsManager.HasKey(key);
    }

    public static T Get<T>(string key, T defaultValue)
    {
        return _userSettingsManager.Get<T>(key, defaultValue);
    }

    public static void Set<T>(string key, T value)
    {
        _userSettingsManager.Set(key, value);
    }

    public static void Unset(string key)
    {
        _userSettingsManager.ClearKey(key);
    }

    public static void Save()
    {
        _userSettingsManager.Save();
    }

    public static void Sync()
    {
    }

    public static void ClearAll()
    {
        _userSettingsManager.ClearAll();
    }
}
