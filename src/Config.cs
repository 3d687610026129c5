/*
 * Turns a parsed SimpleJSON object into a tree of settings. At construction each child becomes a
 * nested Config for objects, an object[] for arrays, or the raw JSONData for leaves. Get checks
 * the requested type, then _Get follows a dotted path through nested Configs and converts the leaf
 * text on demand with ConvertJsonData. Results that differ from the default are cached per type
 * and key. ApplyUpdatedConfig overlays another Config's top-level keys and empties that cache, and
 * enumeration exposes top-level entries with leaves as strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using SimpleJSON;

public class Config : IEnumerable<KeyValuePair<string, object>>
{
    /// <summary>
    /// For array requests Get checks the element type against this list, so int[] passes while
    /// List&lt;int&gt; is rejected.
    /// </summary>
    private static Type[] allowedTypes = { typeof(int), typeof(float), typeof(bool), typeof(double), typeof(string), typeof(Config) };
    private Dictionary<string, object> mConfigDictionary = new Dictionary<string, object>();
    /// <summary>
    /// Keyed as "type full name:key", e.g. "System.Int32:audio.volume", so asking for the same key
    /// as int and as float caches two separate entries.
    /// </summary>
    private Dictionary<string, object> mConfigCache = new Dictionary<string, object>();

    public Config(JSONClass jsonData)
    {
        foreach (var kvp in jsonData.ChildsKvp)
        {
            // Leaves stay unparsed here and are converted only when a caller asks for a type.
            mConfigDictionary[kvp.Key] = ParseJsonNode(kvp.Value);
        }
    }

    public static Config Load(string configPath)
    {
        var resource = Resources.Load(configPath) as TextAsset;
        // Unity objects test false when null, so a missing resource or one that is not a TextAsset
        // takes the error branch.
        if (resource)
        {
            Logger.Log("Found config file at path " + configPath);
            var jsonNode = JSON.Parse(resource.text); 
            // A file whose root is an array or a scalar is rejected with null, just like a missing
            // file, so callers must null-check.
            if (!(jsonNode is JSONClass))
            {
                Logger.Err("Config file at path " + configPath + " is not a JSON object");
                return null;
            }
            var config = new Config(jsonNode as JSONClass);
            return config;
        }
        else
        {
            Logger.Err("Could not load config file at path " + configPath);
        }

        return null;
    }

    public T Get<T>(string key, T defaultValue)
    {
        string cacheKey = typeof(T).FullName + ":" + key;
        if (mConfigCache.ContainsKey(cacheKey))
        {
            return (T)mConfigCache[cacheKey];
        }
        else
        {
            // For non-array types GetElementType returns null, so the check falls back to T
            // itself.
            Type t = typeof(T).GetElementType();
            if (t == null) t = typeof(T);

            if (!allowedTypes.Contains(t))
            {
                throw new System.InvalidCastException("Config only supports int, float, bool, double, string, or Config values");
            }

            T value = _Get<T>(key, defaultValue);
            // Values equal to the default are not cached, so a missing key, or a stored value
            // equal to the default, is looked up again on every call.
            if (!Equals(value, defaultValue))
            {
                // Array results are cached by reference, so later calls return the same array
                // instance.
                mConfigCache.Add(cacheKey, value);
            }
            return value;
        }
    }

    /// <summary>
    /// A key such as "audio.music.volume" splits at its first dot into "audio" and "music.volume",
    /// and the rest is resolved by recursing into the nested Config.
    /// </summary>
    public T _Get<T>(string key, T defaultValue)
    {
        int dot = key.IndexOf('.');
        string firstComponent = key;
        string remainingPath = null;
        // A key that starts with a dot (dot == 0) is not split and is looked up whole.
        if (dot > 0)
        {
            firstComponent = key.Substring(0, dot);
            // TrimStart drops every leading dot, so "a..b" resolves the same as "a.b".
            remainingPath = key.Substring(dot).TrimStart(new char[] { '.' });
        }

        if (!string.IsNullOrEmpty(remainingPath))
        {
            if (mConfigDictionary.ContainsKey(firstComponent))
            {
                Config subConfig = mConfigDictionary[firstComponent] as Config;
                if (subConfig != null)
                {
                    // If the first part is missing or is not a nested Config, control falls
                    // through to the default.
                    return subConfig._Get<T>(remainingPath, defaultValue);
                }
            }
        }
        else
        {
            if (mConfigDictionary.ContainsKey(firstComponent))
            {
                object value = mConfigDictionary[firstComponent];

                if (value is JSONData)
                {
                    try
                    {
                        // ConvertJsonData returns the default when parsing fails and null for
                        // types it does not handle; casting that null to a value type throws,
                        // which is logged here and ends in the default.
                        return (T)ConvertJsonData(typeof(T), value as JSONData, defaultValue);
                    }
                    catch (System.Exception)
                    {
                        Logger.Err("Could not cast key to Value: " + key);
                    }
                }
                else if (value is object[])
                {
                    // Only array types reach the array-building code; t and subType are the same
                    // element type.
                    var t = typeof(T).GetElementType();
                    if (t != null)
                    {
                        object[] items = mConfigDictionary[firstComponent] as object[];
                        Type subType = typeof(T).GetElementType();
                        Array array = Array.CreateInstance(subType, items.Length);
                        for (int i=0; i<items.Length; i++)
                        {
                            var item = items[i];
                            if (item is JSONData)
                            {
                                array.SetValue(ConvertJsonData(t, item as JSONData, null), i);
                            }
                            else
                            {
                                // Nested Configs or arrays are stored unchanged, so they must
                                // match the element type.
                                array.SetValue(item, i);
                            }
                        }
                        try
                        {
                            return (T)(object)array;
                        } catch(System.Exception)
                        {
                            Logger.Err("Could not cast key to Array: " + key);
                        }
                    }
                    else
                    {
                        // A scalar type asked for an array-valued key logs this and returns the
                        // default.
                        Logger.Err("Requested item is array. Cannot cast away array qualifier.");
                    }
                }
                else
                {
                    try
                    {
                        // Reached for nested Config values and for null entries from unrecognised
                        // nodes; asking for a scalar type on a nested Config throws here and is
                        // logged.
                        return (T)mConfigDictionary[firstComponent];
                    }
                    catch (System.Exception)
                    {
                        Logger.Err("Could not cast key to Config: " + key);
                    }
                }
            }
        }

        // Also reached for missing keys, broken paths and every failure caught above.
        return defaultValue;
    }

    private object ConvertJsonData(Type type, JSONData data, object defaultValue)
    {
        if (type == typeof(int))
        {
            int v = 0;
            // Invariant culture makes "1.5" parse the same on every device locale; the Integer
            // style rejects "1.5" for int, which then yields the default.
            if (Int32.TryParse(data.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out v))
            {
                return v;
            }
            return defaultValue;
        }
        else if (type == typeof(float))
        {
            float v = 0;
            if (float.TryParse(data.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v))
            {
                return v;
            }
            return defaultValue;
        }
        else if (type == typeof(double))
        {
            double v = 0;
            if (double.TryParse(data.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v))
            {
                return v;
            }
            return defaultValue;
        }
        else if (type == typeof(bool))
        {
            bool v = false;
            // bool.TryParse accepts "true" or "false" in any letter case.
            if (bool.TryParse(data.Value, out v))
            {
                return v;
            }
            return defaultValue;
        }
        else if (type == typeof(string))
        {
            return data.Value;
        }
    
        // Config and any other type have no text conversion and yield null.
        return null;
    }

    private object ParseJsonNode(JSONNode node)
    {
        if (node is JSONClass)
        {
            return new Config(node as JSONClass);
        }
        else if (node is JSONArray)
        {
            JSONArray array = node as JSONArray;
            object[] rval = new object[array.Count];
            for (int i=0; i<array.Count; i++)
            {
                JSONNode item = array[i];
                rval[i] = ParseJsonNode(item);
            }
            return rval;
        }
        else if (node is JSONData)
        {
            return node;
        }
        else
        {
            // JSON node kinds other than object, array and leaf are stored as null.
            return null;
        }
    }

    /// <summary>
    /// The merge is shallow: each top-level key is replaced whole, so a nested Config is swapped
    /// out rather than merged, and the new values are the same objects that cfg holds.
    /// </summary>
    public void ApplyUpdatedConfig(Config cfg)
    {
        foreach (KeyValuePair<string, object> child in cfg.mConfigDictionary)
        {
            if (mConfigDictionary.ContainsKey(child.Key))
            {
                mConfigDictionary[child.Key] = child.Value;
            }
            else
            {
                mConfigDictionary.Add(child.Key, child.Value);
            }
        }

        // Without this, Get would keep returning values cached from before the update.
        mConfigCache.Clear();
    }

    /// <summary>
    /// Leaves are yielded as their string text, while nested Configs and arrays are yielded as
    /// stored, so array elements are still JSONData.
    /// </summary>
    public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
    {
        foreach (var kvp in mConfigDictionary)
        {
            if (kvp.Value is JSONData)
            {
                var jd = (JSONData)kvp.Value;
                yield return new KeyValuePair<string, object>(kvp.Key, jd.Value);
            }
            else
            {
                yield return new KeyValuePair<string, object>(kvp.Key, kvp.Value);
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }
}
