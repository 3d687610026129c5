/*
 * Keeps the current language code and a table of texts that is loaded once, on the first lookup.
 * Later lookups reuse the table; SetLanguage only changes which inner table is read.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Texts by language ("EN", "RU", "JP") and key, from Resources/Localization/Texts.
/// </summary>
public static class LocalizationText
{
    private static string language = "EN";
    /// <summary>
    /// Null until the first lookup, never null afterwards; if loading fails it stays an empty
    /// table, so a missing resource is tried only once.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> texts;

    public static void SetLanguage(string newLanguage)
    {
        language = newLanguage;
    }

    public static string GetLanguage()
    {
        return language;
    }

    /// <summary>
    /// The text for key in the current language, or null when there is none.
    /// </summary>
    public static string GetText(string key)
    {
        LoadTexts();

        Dictionary<string, string> languageTexts;
        string text;
        // A language with no table, such as an unknown code, gives null for every key rather than
        // falling back to EN.
        if (key != null && language != null && texts.TryGetValue(language, out languageTexts) && languageTexts.TryGetValue(key, out text))
        {
            return text;
        }

        return null;
    }

    private static void LoadTexts()
    {
        if (texts != null)
        {
            return;
        }

        texts = new Dictionary<string, Dictionary<string, string>>();

        TextAsset resource = Resources.Load("Localization/Texts") as TextAsset;
        if (resource == null)
        {
            Logger.Err("Could not load localization texts at path Localization/Texts");
            return;
        }

        var loaded = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(resource.text);
        if (loaded != null)
        {
            texts = loaded;
        }
    }
}
