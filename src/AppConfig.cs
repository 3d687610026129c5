/*
 * Keeps one process-wide config object behind static calls. Before Initialize runs, every Get
 * returns the caller's default. DownloadConfig is a coroutine that reads the URL key through that
 * same Get, fetches the URL with WWW and hands a parsed JSON object to the loaded config. Without
 * Initialize, the URL reads as null and the coroutine ends at once.
 */
using System;
using System.Collections;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// The app's config, loaded from a resource and optionally updated from a URL.
/// </summary>
public static class AppConfig
{
    private static Config config;

    public static void Initialize(string resourcePath)
    {
        config = Config.Load(resourcePath);
    }

    /// <summary>
    /// With no default, a missing config yields default(T): null for strings, 0 for numbers, false
    /// for bools.
    /// </summary>
    public static T Get<T>(string key)
    {
        return Get<T>(key, default(T));
    }

    public static T Get<T>(string key, T defaultValue)
    {
        if (config == null)
        {
            return defaultValue;
        }

        return config.Get<T>(key, defaultValue);
    }

    /// <summary>
    /// Fetches the config at General.ConfigUrl, when set, and applies it over the loaded one.
    /// </summary>
    public static IEnumerator DownloadConfig()
    {
        string url = Get<string>("General.ConfigUrl", null);
        if (string.IsNullOrEmpty(url))
        {
            yield break;
        }

        Logger.Log("Downloading config from " + url);

        WWW www = new WWW(url);
        // Yielding the WWW suspends the coroutine until the request finishes, so this must run as
        // a Unity coroutine.
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Logger.Err("Could not download config from " + url + ": " + www.error);
            yield break;
        }

        // JSON that parses but is not an object, such as an array, leaves json null through the as
        // cast; a thrown parse error also lands here, so it is logged twice.
        JSONClass json = null;
        try
        {
            json = JSON.Parse(www.text) as JSONClass;
        }
        catch (Exception e)
        {
            Logger.Err("Could not parse config from " + url + ": " + e.Message);
        }

        if (json == null)
        {
            Logger.Err("Downloaded config is not a JSON object: " + url);
            yield break;
        }

        config.ApplyUpdatedConfig(new Config(json));
        Logger.Log("Applied config from " + url);
    }
}
