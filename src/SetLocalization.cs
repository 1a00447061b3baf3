using UnityEngine;
using Fungus;

[CommandInfo("Narrative", "Auto set localization", "Set localization automatically")]
public class SetLocalization : Command {

    public Localization localization;

    public override void OnEnter()
    {
        // Language codes must match the column names in the Localization table.
        localization.SetActiveLanguage(getSystemLanguage(), false);
        Debug.Log(getSystemLanguage());
        Continue();
    }

    private string getSystemLanguage()
    {
        string nackTemp = string.Empty;
        // Matching uses the SystemLanguage enum names, for example "Russian".
        string currentLanguageName = Application.systemLanguage.ToString();

        if (currentLanguageName.Equals("English"))
            nackTemp = "EN";

        else if (currentLanguageName.Equals("Russian"))
            nackTemp = "RU";

        else if (currentLanguageName.Equals("Spanish"))
            nackTemp = "ES";

        else if (currentLanguageName.Equals("Ukrainian"))
        {
            // Ukrainian and Belarusian devices get the Russian text.
            nackTemp = "RU";
        }
        else if (currentLanguageName.Equals("Belarusian"))
        {
            nackTemp = "RU";
        }
        else
            nackTemp = "EN";

        return nackTemp;
    }
}
