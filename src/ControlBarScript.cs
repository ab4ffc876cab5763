/*
 * Drives the control settings bar: a sensitivity slider, a magnet toggle and a tap/tilt selector,
 * each reading from and writing back to Settings. Start loads the stored values into the widgets
 * and subscribes to the toggle. The slider calls OnSensitivityChange from its change event. The
 * tap and tilt buttons go through SetControls, which updates Settings.controlMode and the selector
 * visuals together.
 */
using System;
using UnityEngine;

public class ControlBarScript : BarScript
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null once this bar is destroyed.
    /// </summary>
    public static ControlBarScript Current;

    [SerializeField] private UISlider SensSlider;
    [SerializeField] private SliderToggleThumb MagnetToggle;

    #region ResetDefault
    [SerializeField] private ToggleValueClamper SensSliderValueClamper;
    #endregion
    #region Swaping
    [SerializeField] private UISprite LeftSelector;
    [SerializeField] private UISprite RightSelector;
    [SerializeField] private UISprite SelectorBase;
    [SerializeField] private UIWidget TapWidget;
    [SerializeField] private TweenColor TapColorTween;
    [SerializeField] private UIWidget TiltWidget;
    [SerializeField] private TweenColor TiltColorTween; 
    #endregion

    private void Awake()
    {
        Current = this;
    }

    private void OnDestroy()
    {
        Current = null;
    }

	// Use this for initialization
	private void Start ()
	{
		// Settings.Sensitivity is stored as a 0..1 fraction and mapped into the clamper's range;
		// e.g. Min 1, Max 5 and a stored 0.5 give a slider value of 3.
		SensSlider.value = Mathf.Lerp(SensSliderValueClamper.Min, SensSliderValueClamper.Max, Settings.Sensitivity);
	    MagnetToggle.value = Settings.Magneto;
        
        MagnetToggle.OnValueChange += OnMagnetToggleChanged;
	    switch (Settings.controlMode)
	    {
	        case ControlMode.Tap:
	            SetControls(true);
	            break;
            case ControlMode.Tilt:
                SetControls(false);
	            break;
	        default:
	            throw new ArgumentOutOfRangeException();
	    }
	}

    void OnMagnetToggleChanged(object sender, ToggleChangedEventArgs e)
    {
        Settings.Magneto = e.Value;
    }

    /// <summary>
    /// OnValueChange event from Locomotion slider
    /// </summary>
    public void OnSensitivityChange()
    {
        // Reverses the mapping in Start, turning the slider value back into a 0..1 fraction; a
        // value outside Min..Max is clamped by InverseLerp.
        Settings.Sensitivity = Mathf.InverseLerp(SensSliderValueClamper.Min, SensSliderValueClamper.Max,
            SensSlider.value);
    }



    /// <summary>
    /// Action when tap is pressed
    /// </summary>
    public void TapButton()
    {
        if (Settings.controlMode != ControlMode.Tap)
        {
            SetControls(true);
        }
        TiltColorTween.Play(false);
    }

    /// <summary>
    /// Action when tilt button is pressed
    /// </summary>
    public void TiltButton()
    {
		//default settings or clicked button again
        if (Settings.controlMode != ControlMode.Tilt)
        {
            SetControls(false);
        }
        TapColorTween.Play(false);
    }

    private void SetControls(bool tap)
    {
        // Every selector widget is set from the one flag, so the visuals match the stored mode.
        Settings.controlMode = tap ? ControlMode.Tap : ControlMode.Tilt;
        PlayAudio.Current.Play(Sound.ClickSound);
        LeftSelector.alpha = tap ? 1f : 0f;
        RightSelector.alpha = tap ? 0f : 1f;
        SelectorBase.flip = tap ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally;
        SelectorBase.ParentHasChanged();
        SelectorBase.MarkAsChanged();
        TapWidget.alpha = tap ? 1f : 0f;
        TapColorTween.Play(tap);
        TiltWidget.alpha = tap ? 0f : 1f;
        TiltColorTween.Play(!tap);
    }
}
