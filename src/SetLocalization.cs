/*
 * Fungus command that picks a language code from the device's system language and makes it the
 * active Fungus localization before continuing.
 */
using UnityEngine;
using Fungus;

[CommandInfo("Narrative", "Auto set localization", "Set localization automatically")]
public class SetLocalization : Command {

    public Localization localization;

    public override void OnEnter()
    {
        localization.SetActiveLanguage(getSystemLanguage(), false);
        Debug.Log(getSystemLanguage());
        Continue();
    }

    private string getSystemLanguage()
    {
        string languageCode = string.Empty;
        string currentLanguageName = Application.systemLanguage.ToString();

        // English, Russian and Spanish map to their own codes. Ukrainian and Belarusian use RU,
        // and every other language falls back to EN.
        if (currentLanguageName.Equals("English"))
            languageCode = "EN";

        else if (currentLanguageName.Equals("Russian"))
            languageCode = "RU";

        else if (currentLanguageName.Equals("Spanish"))
            languageCode = "ES";

        else if (currentLanguageName.Equals("Ukrainian"))
        {
            languageCode = "RU";
        }
        else if (currentLanguageName.Equals("Belarusian"))
        {
            languageCode = "RU";
        }
        else
            languageCode = "EN";

        return languageCode;
    }
}
