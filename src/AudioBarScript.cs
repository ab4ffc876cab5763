/*
 * Mirrors the stored audio settings in an options bar. Start copies the music and sound volumes
 * into two sliders, their percent labels and the press-to-play volume indicators, and after one
 * frame loads the two enable toggles. From then on, slider and toggle changes are written straight
 * back to Settings.
 */
using UnityEngine;
using System.Collections;

class AudioBarScript : BarScript
{
    public UILabel MusicPercent;
    public UILabel SoundPercent;

    public UISlider MusicSlider;
    public UISlider SoundSlider;

    public SliderToggleThumb MusicToggle;
    public SliderToggleThumb SoundToggle;

    public OnPressPlaySound SoundVolumeIndicator;
    public OnPressPlaySound MusicVolumeIndicator;

    IEnumerator Start()
    {
        MusicSlider.value = Settings.MusicVolume;
        SoundSlider.value = Settings.SoundEffectsVolume;

        // P0 formats a 0..1 fraction as a whole percent, so 0.75 becomes "75%" or "75 %" depending
        // on culture.
        MusicPercent.text = Settings.MusicVolume.ToString("P0");
        SoundPercent.text = Settings.SoundEffectsVolume.ToString("P0");

        SoundVolumeIndicator.Volume = Settings.SoundEffectsVolume;
        MusicVolumeIndicator.Volume = Settings.MusicVolume;

		yield return null;
		MusicSlider.ForceUpdate();
		SoundSlider.ForceUpdate();

        MusicToggle.value = Settings.MusicEnabled;
        SoundToggle.value = Settings.SoundEnabled;

        // The handlers are attached only after the toggles receive their stored values, so those
        // first assignments never reach this class's handlers.
        MusicToggle.OnValueChange += HandleOnMusicToggleChanged;
        SoundToggle.OnValueChange += HandleOnSoundToggleChanged;
    }

    private void HandleOnSoundToggleChanged(object sender, ToggleChangedEventArgs e)
    {
        Settings.SoundEnabled = e.Value;
    }

    private void HandleOnMusicToggleChanged(object sender, ToggleChangedEventArgs e)
    {
        Settings.MusicEnabled = e.Value;
    }

    /// <summary>
    /// Reads UIProgressBar.current, the NGUI slider that is raising its change event, so this is
    /// only correct when the music slider itself invokes it.
    /// </summary>
    public void OnMusicSliderChange()
    {
        Settings.MusicVolume = UIProgressBar.current.value;
        MusicPercent.text = UIProgressBar.current.value.ToString("P0");

        MusicVolumeIndicator.Volume = UIProgressBar.current.value;
    }

    public void OnSoundSliderChange()
    {
        Settings.SoundEffectsVolume = UIProgressBar.current.value;
        SoundPercent.text = UIProgressBar.current.value.ToString("P0");

        SoundVolumeIndicator.Volume = UIProgressBar.current.value;
    }
}
