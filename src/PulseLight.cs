/*
 * Drives one TweenColor as an indicator light. TurnOn fades once from Disabled to From on the
 * build-up curve. Its one-shot finish callback then starts an endless From-To ping-pong on the
 * loop curve. TurnOff drops that callback and fades from the current colour back to Disabled.
 */
using UnityEngine;

public class PulseLight : MonoBehaviour
{
    [SerializeField]
    private Color From;

    [SerializeField]
    private Color To;
    
    [SerializeField]
    private Color Disabled;

    [SerializeField]
    private TweenColor pulseTween;

    [SerializeField]
    private AnimationCurve BuildUpCurve;

    [SerializeField]
    private AnimationCurve LoopCurve;

    public void TurnOn()
    {
        // The tween is stopped before its settings change, so it restarts cleanly from the new
        // start colour.
        pulseTween.enabled = false;

        pulseTween.from = this.Disabled;
        pulseTween.to = this.From;
        pulseTween.style = UITweener.Style.Once;
        pulseTween.animationCurve = this.BuildUpCurve;
        Utils.ActuallyResetToBeginning(this.pulseTween);        
        pulseTween.Play();

        // The true argument makes the callback one-shot, so the loop is set up once per TurnOn.
        EventDelegate.Add(pulseTween.onFinished, SetupAndPlay, true);        
    }

    private void SetFromAndTo()
    {
        this.pulseTween.from = From;
        this.pulseTween.to = To;
        this.pulseTween.style = UITweener.Style.PingPong;
        this.pulseTween.animationCurve = this.LoopCurve;
    }

    private void SetupAndPlay()
    {
        pulseTween.enabled = false;
        SetFromAndTo();
        Utils.ActuallyResetToBeginning(this.pulseTween);
        this.pulseTween.Play();
    }

    public void TurnOff()
    {
        EventDelegate.Set(pulseTween.onFinished, null);

        // Starting from the current value avoids a colour jump when turning off mid-pulse.
        this.pulseTween.from = this.pulseTween.value;
        this.pulseTween.to = Disabled;
        this.pulseTween.style = UITweener.Style.Once;
        this.pulseTween.animationCurve = this.BuildUpCurve;
        Utils.ActuallyResetToBeginning(this.pulseTween);
        this.pulseTween.Play();
    }
}
