/*
 * Keeps a tk2d text label localized. While enabled it listens to LanguageManager's per-language
 * events and swaps in that language's font, plus optional scale and position. It then writes the
 * translated text for textKey. TextUpdateAll applies whatever LocalizationText currently reports,
 * covering a language set before this object was enabled.
 */
using UnityEngine;

public class LanguageSettings : MonoBehaviour
{

    /// <summary>
    /// Key looked up in LocalizationText to get the label's text.
    /// </summary>
    public string textKey;

    [Header("EN Font Settings")]
    public tk2dFontData fontForEN;
    public bool overwriteENFontScale;
    public bool overwriteENFontPosition;
    [Header("RU Font Settings")]
    public tk2dFontData fontForRU;
    public bool overwriteRUFontScale;
    public bool overwriteRUFontPosition;
    [Header("JP Font Settings")]
    public tk2dFontData fontForJP;
    public bool overwriteJPFontScale;
    public bool overwriteJPFontPosition;

    /// <summary>
    /// These apply only when the matching overwrite flag is set; otherwise the label keeps its
    /// current scale and position.
    /// </summary>
    public Vector3 ENFontScale;
    public Vector3 ENFontPosition;
    public Vector3 RUFontScale;
    public Vector3 RUFontPosition;
    public Vector3 JPFontScale;
    public Vector3 JPFontPosition;


    // Use this for initialization
    void Start()
    {
        TextUpdateAll();
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps disabled labels from reacting. Unity
    /// runs OnEnable before Start, so the first activation updates the text twice.
    /// </summary>
    void OnEnable()
    {
        LanguageManager.OnLanguageChangedEN += EN_Settings;
        LanguageManager.OnLanguageChangedRU += RU_Settings;
        LanguageManager.OnLanguageChangedJP += JP_Settings;
        TextUpdateAll();
    }

    void OnDisable()
    {
        LanguageManager.OnLanguageChangedEN -= EN_Settings;
        LanguageManager.OnLanguageChangedRU -= RU_Settings;
        LanguageManager.OnLanguageChangedJP -= JP_Settings;
    }

    void TextUpdateAll()
    {
        // An unrecognized language skips the font settings but still refreshes the text.
        switch (LocalizationText.GetLanguage())
        {
            case "EN":
                EN_Settings();
                break;
            case "RU":
                RU_Settings();
                break;
            case "JP":
                JP_Settings();
                break;
        }

        TextUpdate();
    }

    void TextUpdate(tk2dTextMesh label = null)
    {
        var text = LocalizationText.GetText(textKey);
        // A missing or empty translation leaves the label's existing text as it is.
        if(string.IsNullOrEmpty(text))
            return;
        
        if (label == null)
            label = GetComponent<tk2dTextMesh>();

        if (label == null)
            return;
		
   		label.text = text;
	}

    void EN_Settings()
    {
        tk2dTextMesh thisText;
        thisText = GetComponent<tk2dTextMesh>();
        // A null font leaves the label's current font in place.
        if (fontForEN != null)
            thisText.font = fontForEN;
        if (overwriteENFontScale == true)
            thisText.scale = ENFontScale;
        if (overwriteENFontPosition == true)
            this.gameObject.transform.localPosition = ENFontPosition;

        TextUpdate(thisText);
    }

    void RU_Settings()
    {
        tk2dTextMesh thisText;
        thisText = GetComponent<tk2dTextMesh>();
        if (fontForRU != null)
            thisText.font = fontForRU;
        if (overwriteRUFontScale == true)
            thisText.scale = RUFontScale;
        if (overwriteRUFontPosition == true)
            this.gameObject.transform.localPosition = RUFontPosition;

        TextUpdate(thisText);
    }

    void JP_Settings()
    {
        tk2dTextMesh thisText;
        thisText = GetComponent<tk2dTextMesh>();
        if (fontForJP != null)
            thisText.font = fontForJP;
        if (overwriteJPFontScale == true)
            thisText.scale = JPFontScale;
        if (overwriteJPFontPosition == true)
            this.gameObject.transform.localPosition = JPFontPosition;
        
        TextUpdate(thisText);
    }
}
