/*
 * Applies and saves the game language, then announces the change through one static event per
 * language. Main holds the most recently awakened instance so other scripts can reach it.
 */
using UnityEngine;

public class LanguageManager : MonoBehaviour
{

    public delegate void LanguageChangedAction();
    public static event LanguageChangedAction OnLanguageChangedEN;
    public static event LanguageChangedAction OnLanguageChangedRU;
    public static event LanguageChangedAction OnLanguageChangedJP;

    public static LanguageManager Main;

    void Awake()
    {
        Main = this;
        // Restores the saved choice on load. If no value is stored, or it is not EN, RU or JP, no
        // language is set and no event fires.
        if (PlayerPrefs.GetString("Selected Language") == "EN")
        {
            Language_EN();
        }

        if (PlayerPrefs.GetString("Selected Language") == "RU")
        {
            Language_RU();
        }

        if (PlayerPrefs.GetString("Selected Language") == "JP")
        {
            Language_JP();
        }
    }


    public void Language_EN()
    {
        LocalizationText.SetLanguage("EN");
        PlayerPrefs.SetString("Selected Language", "EN");
        // The null check skips raising the event when it has no subscribers.
        if (OnLanguageChangedEN != null)
        {
            OnLanguageChangedEN();
        }
    }

    public void Language_RU()
    {
        LocalizationText.SetLanguage("RU");
        PlayerPrefs.SetString("Selected Language", "RU");
        if (OnLanguageChangedRU != null)
        {
            OnLanguageChangedRU();
        }
    }

    public void Language_JP()
    {
        LocalizationText.SetLanguage("JP");
        PlayerPrefs.SetString("Selected Language", "JP");
        if (OnLanguageChangedJP != null)
        {
            OnLanguageChangedJP();
        }
    }


}
