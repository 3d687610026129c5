/*
 * Forwards language picks to LanguageManager.Main, so a LanguageManager must have run Awake first.
 */
using UnityEngine;

public class LanguageSelection : MonoBehaviour {

    void SwichToLanguage_EN()
    {
        LanguageManager.Main.Language_EN();
    }

    void SwichToLanguage_RU()
    {
        LanguageManager.Main.Language_RU();
    }

    void SwichToLanguage_JP()
    {
        LanguageManager.Main.Language_JP();
    }
}
