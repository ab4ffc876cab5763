/*
 * Keeps a UISlider's value between Min and Max whenever Clamp is called. ExecuteInEditMode lets
 * the component also run in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ToggleValueClamper : MonoBehaviour
{
    [Range(0f, 1f)]
    public float Min;
    [Range(0f, 1f)]
    public float Max;
    public UISlider Slider;

    public void Clamp()
    {
        this.Slider.value = Mathf.Clamp(this.Slider.value, this.Min, this.Max);
    }
}
