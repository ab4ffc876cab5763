/*
 * Represents one settings tab button. Clicking a different tab kills and deselects the current
 * one, blocks input and springs the shared highlight to this button. It then shows and moves in
 * its content and colours it. The tab becomes Current, and input is unblocked, only when the move
 * tween finishes. Kill calls OnKill(false) at once, fades the content with AlphaTween and calls
 * OnKill(true) after the fade.
 */
using UnityEngine;

public class SettingsButton : MonoBehaviour
{
    public UITweener MoveTween;

    public TweenAlpha AlphaTween;

    public TweenColor ColorTween;

    public static SettingsButton Current;

    public BarScript Barscript;

    public void OnClick()
    {
        // Current is set only when the move tween ends, and input stays blocked until then.
        if (Current == this) return;
        if (Current != null)
        {
            Current.Kill();
            Current.Deselect();
        }
        SettingsBinding.Current.BlockInput();
        Utils.Play(SettingsBinding.Current.HighlightSpring, transform.localPosition);
        AlphaTween.gameObject.SetActive(true);
        MoveTween.PlayForward();
        Select();

        EventDelegate.Add(MoveTween.onFinished, () =>
        {
            SettingsBinding.Current.UnBlockInput();
            Current = this;
        }, true);
    }

    private void OnDestroy()
    {
        Current = null;
    }

    public void Deselect()
    {
        ColorTween.PlayReverse();
    }

    public void Select()
    {
        ColorTween.PlayForward();
    }

    public void Kill()
    {
        Barscript.OnKill(false);
        EventDelegate.Add(AlphaTween.onFinished, () =>
        {
            // Resetting both tweens and sampling alpha at 0 returns the tab to its starting state
            // for the next open.
            this.MoveTween.ResetToBeginning();
            this.AlphaTween.ResetToBeginning();
            this.AlphaTween.Sample(0, false);
            Barscript.OnKill(true);
        }, true);

        this.AlphaTween.PlayForward();
    }
}
