/*
 * Language tab of the settings bar, whose static LanguageChanged event announces a newly chosen
 * language to any listener.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class LanguageBarScript : BarScript
{
    #region Delegates
    public delegate void CurrentLanguageChangedHandler(SystemLanguage NewSelectedLanguage);
    #endregion

    #region Events

    /// <summary>
    /// Starting with an empty handler lets ChangedLanguage raise the event without a null check,
    /// even with no subscribers.
    /// </summary>
    public static event CurrentLanguageChangedHandler LanguageChanged =
        (newLanguage) => { };

    #endregion

    #region Static Methods

    public static void ChangedLanguage(SystemLanguage newLanguage)
    {
        LanguageChanged(newLanguage);
    }
    #endregion

}
