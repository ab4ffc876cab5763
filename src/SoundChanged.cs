/*
 * Binds a menu slider to one setting chosen by Type. At start it loads the stored value into the
 * slider and a percentage label, and three handlers write changes back to Settings.
 */
using UnityEngine;
using System;
using MeldeNor.Networking;

/// <summary>
/// Handles slider movements in the menu
/// </summary>
[RequireComponent(typeof(UISlider))]
class SoundChanged : MonoBehaviour
{
    /// <summary>
    /// The percentage label
    /// </summary>
    [SerializeField]
    private UILabel Percentage;
        /// <summary>
    /// The slider
    /// </summary>
    [SerializeField]
    private UISlider slider;



    /// <summary>
    /// Selects which setting Start reads; a value outside the enum falls through to the sound
    /// effects volume.
    /// </summary>
    public SliderType Type;

    /// <summary>
    /// Initializes the slider
    /// </summary>
    void Start()
    {
        if (Percentage == null)
        {
            // Falls back to a child named Percentage when no label is assigned in the inspector.
            Percentage = this.transform.FindChild("Percentage").GetComponent<UILabel>();
        }

        var volume = 0f;

        switch (this.Type)
        {
            default:
            case (SliderType.Sound):
                volume = Settings.SoundEffectsVolume;
                break;
            case (SliderType.Music):
                volume = Settings.MusicVolume;
                break;
            case (SliderType.Sensitivity):
                volume = Settings.Sensitivity;
                break;
        }

        slider.sliderValue = volume;
        // P0 shows a whole percentage, so 0.75 reads as 75 percent.
        Percentage.text = volume.ToString("P0");
    }

    private void OnMusicSliderChange()
    {
        // Writes the value of the progress bar that raised the current event, but builds the label
        // from this component's own slider.
        var value = UIProgressBar.current.value;
        Settings.MusicVolume = value;
        Percentage.text = slider.sliderValue.ToString("P0");
    }

    private void OnSoundSliderChange()
    {
        var value = UIProgressBar.current.value;
        Settings.SoundEffectsVolume = value;
        Percentage.text = slider.sliderValue.ToString("P0");
    }

    private void OnSensitivityChange()
    {
        var value = UIProgressBar.current.value;
        Settings.Sensitivity = value;
        Percentage.text = slider.sliderValue.ToString("P0");
    }

    public enum SliderType
    {
        Sound,
        Music,
        Sensitivity
    }
}
