using UnityEngine;

/// <summary>
/// Usually, UISlider has the sprite of "progress forground". The problem with sliders is, OnValueChange method is not
/// called on Awake, so slider's anchors resize themselves to basically 0. If the parent of this slider is
/// disabled, the first OnValueChange comes when the parent is Enabled. So, when the scene is generated, sliders are in
/// a broken state.
/// 
/// This disables the rendering of sprites at the beginning, and fixes itself on OnValueChange.
/// </summary>
[ExecuteInEditMode]
public class UISliderSpriteDisabler : MonoBehaviour
{
    public UISlider Slider;

    /// <summary>
    /// Reads the slider that raised the notification through UIProgressBar.current. Exactly 0 hides
    /// the foreground, and any other value shows it again.
    /// </summary>
    public void OnValueChange()
    {
        if( UIProgressBar.current.value == 0.0f )
        {
            Slider.foregroundWidget.enabled = false;
        }
        else if( Slider.foregroundWidget.enabled == false )
        {
            Slider.foregroundWidget.enabled = true;
        }
    }
}
