/*
 * Makes a UISlider behave as a two-state toggle between Min and Max. On press it stops any running
 * animation and records the value. On release, a tap that moved less than 0.1 animates to the
 * opposite end, while a drag snaps to the end on its side of 0.5. Lerp eases the slider along
 * Curve over Speed seconds, then raises OnValueChange with whether it landed on Max.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
sealed class ToggleChangedEventArgs : EventArgs
{
    private bool _value;

    public bool Value
    {
        get { return this._value;}
    }

    public ToggleChangedEventArgs(bool value)
    {
        this._value = value;
    }
}

class SliderToggleThumb : MonoBehaviour
{
    [SerializeField]
    private UISlider Slider;

    [Range(0.0000001f, float.MaxValue)]
    public float Speed = 0.5f;

    [Range(0f, 1f)]
    public float Min;
    [Range(0f, 1f)]
    public float Max;
    public AnimationCurve Curve;

    private float pressVal;
    private Work LerpWork;


    public bool value {
        get
        {
            // The toggle reads true when the slider is nearer Max than Min. With Min 0, Max 1 and
            // value 0.6, it is true.
            bool toggleVal = Mathf.Abs(Slider.value - this.Max) < Mathf.Abs(Slider.value - this.Min);
            return toggleVal;
        }
        set {
            Slider.value = value ? Max : Min; }
    }

    public void OnPress(bool pressed)
    {
        if (!pressed)
        {
            // A move under 0.1 counts as a tap and flips the thumb. With Min 0 and Max 1, a value
            // of 0.2 animates to Max.
            if(Mathf.Abs(this.Slider.value - this.pressVal) < 0.1)
            {
                this.LerpWork = Work.Do(Lerp(this.Slider.value, this.Slider.value > 0.5f ? this.Min : this.Max), true);                
            }
            else{
                // After a drag, a value of 0.5 or more goes to Max and 0.45 goes to Min.
                var currVal = Slider.value >= .5f;
                this.LerpWork = Work.Do(Lerp(this.Slider.value, currVal ? this.Max : this.Min), true);
            }
        }
        else
        {
            if (this.LerpWork != null)
            {
                LerpWork.Cancel();
            }
            this.pressVal = this.Slider.value;
        }
    }

    public event EventHandler<ToggleChangedEventArgs> OnValueChange;

    private void FireOnChangedEvent(bool value)
    {
        if(this.OnValueChange != null)
        {
            this.OnValueChange(this, new ToggleChangedEventArgs(value));
        }
    }

    IEnumerator Lerp(float from, float to)
    {
        // from is the current slider value, so lerp starts at 0.
        float lerp = Mathf.InverseLerp(from, to, this.Slider.value);
        while (lerp <= 1f)
        {
            // With Speed 0.5 at 60 frames per second, each frame adds about 0.033, so the run
            // lasts about 30 frames. The last step evaluates Curve slightly past 1.
            lerp += Time.deltaTime / this.Speed;
            var curveLerpedValue = Curve.Evaluate(lerp);
            var val = Mathf.Lerp(from, to, curveLerpedValue);
            this.Slider.value = val;
            yield return null;
        }
        // The event reports true only when the slider ends approximately at Max.
        FireOnChangedEvent(Utils.Approximately(this.Max, this.Slider.value));
    }
}
