/*
 * Provides one button per language. The button whose LanguageValue matches the current
 * localization selects itself on Start. Clicking a different language selects that button, raises
 * LanguageBarScript's event and plays a click. A static field remembers the selected button so its
 * pulse light turns off when another is chosen.
 */
using System;
using UnityEngine;

public class LanguageSelectButton : MonoBehaviour
{
    [SerializeField]
    private string LanguageValue;
    [SerializeField]
    private PulseLight pulseLight;

    private static LanguageSelectButton Selected;

    private void Start()
    {
        // Case-insensitive match, so the localization language and the inspector value may differ
        // in case.
        if (Localization.language.ToLower().Equals(LanguageValue.ToLower()))
        {
            Select();
        }
    }

    private void OnClick()
    {
        Utils.Printf("The {0} language button was clicked", LanguageValue);
        if (!Localization.language.Equals(LanguageValue))
        {
            Select();
            // Select has just updated Settings.Language, so listeners receive the new language.
            LanguageBarScript.ChangedLanguage(Settings.Language);
            PlayAudio.Current.Play(Sound.ClickSound);
        }
    }

    private void Select()
    {
        if(Selected!=null)
        {
            Selected.Deselect();
        }
        this.pulseLight.TurnOn();
        Selected = this;
        bool changedLang = Localization.SelectLanguage(LanguageValue);
        if(changedLang)
        {
            // Parsing ignores case. LanguageValue must name a SystemLanguage member or Enum.Parse
            // throws.
            Settings.Language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage),
                                                LanguageValue,
                                                true);
            Utils.Printf("Settings.Language set to: {0}", Settings.Language.ToString());
        }
        Utils.Printf("Language changed successfully: {0}", changedLang);
    }

    private void Deselect()
    {
        this.pulseLight.TurnOff();
    }
}
