/*
 * Controls the settings screen. Open blocks input with the blocker colliders and plays a click.
 * Close blocks input and plays all Tweens backwards. When the longest tween finishes, Close hides
 * the screen, resets the highlight spring, unblocks input and clears both static Current fields.
 * Opening selects Buttons[0], or Buttons[3] when ShouldGoToOfflineHelp is set.
 */
using UnityEngine;

public class SettingsBinding : MonoBehaviour
{
    [SerializeField]
    private SettingsButton[] Buttons;
    [SerializeField]
    private BoxCollider[] Blockers;
    public SpringPosition HighlightSpring;
    public UITweener[] Tweens;

    public static bool ShouldGoToOfflineHelp;

    public static SettingsBinding Current = null;

    private UITweener LongestTween
    {
        get
        {
            // Index 0 is read unconditionally, so callers check that Tweens is not empty first.
            int longestTweenIndex = 0;
            for(int i = 1; i < this.Tweens.Length; i++)
            {
                if (this.Tweens[i].duration > this.Tweens[longestTweenIndex].duration)
                {
                    longestTweenIndex = i;
                }
            }
            return this.Tweens[longestTweenIndex];
        }
    }

    private UITweener ShortestTween
    {
        get
        {
            int shortestTweenIndex = 0;
            for (int i = 1; i < this.Tweens.Length; i++)
            {
                if (this.Tweens[i].duration < this.Tweens[shortestTweenIndex].duration)
                {
                    shortestTweenIndex = i;
                }
            }
            return this.Tweens[shortestTweenIndex];
        }
    }

    private void Awake()
    {
        Current = this;
    }

    private void OnDestroy()
    {
        Current = null;
    }

    public void Open()
    {
        // Re-registers this instance when Close or OnDestroy has cleared Current.
        if (Current == null)
        {
            Current = this;
        }
        BlockInput();

        PlayAudio.Current.Play(Sound.ClickSound);
    }

    private void HandleMainMenuFade()
    {
        gameObject.SetActive(true);
        PlayTweens(true);
        this.HandleOpen();
    }
    
    private void HandleOpen()
    {
        AdjustBackgroundTween(false);
        // Buttons[3] is opened for offline help, and the flag is cleared so the next open shows
        // Buttons[0].
        if(ShouldGoToOfflineHelp)
        {
            this.Buttons[3].OnClick();
            ShouldGoToOfflineHelp = false;
        }
        else
        {
            this.Buttons[0].OnClick();
        }
    }

    public void Close()
    {
        BlockInput();
        // The callback runs after the longest tween, so the screen stays visible until every tween
        // has played back.
        PlayTweens(false, () =>
        {
            gameObject.SetActive(false);
            HighlightSpring.enabled = false;
            this.HighlightSpring.transform.localPosition = Vector3.zero;
            this.AdjustBackgroundTween(true);
            this.UnBlockInput();
            SettingsButton.Current = null;
            SettingsBinding.Current = null;
        });
        // The current tab fades out alongside the closing tweens.
        SettingsButton.Current.Deselect();
        SettingsButton.Current.Kill();
    }

    private void AdjustBackgroundTween(bool Shorter)
    {
        if (Tweens == null || Tweens.Length <= 0) return;
        // Tweens[0] takes the shortest duration when closing and the longest when opening. With
        // durations 0.3, 0.5 and 0.2 it becomes 0.5 on open and 0.2 on close.
        if (Shorter)
        {
            this.Tweens[0].duration = ShortestTween.duration;
        }
        else
        {
            this.Tweens[0].duration = LongestTween.duration;
        }
    }

    private void PlayTweens(bool forward, EventDelegate.Callback Callback = null)
    {
        if (Tweens == null || Tweens.Length <= 0) return;
        var LongestTweenIndex = 0;
        for (var i = 0; i < Tweens.Length; i++)
        {
            // Strict greater-than keeps the first tween among equal longest durations.
            if (Tweens[i].duration > Tweens[LongestTweenIndex].duration)
                LongestTweenIndex = i;
            
            Tweens[i].Play(forward);
        }
        if (Callback != null)
            EventDelegate.Add(Tweens[LongestTweenIndex].onFinished, Callback, true);
    }

    public void BlockInput()
    {
        // Enabled blocker colliders stop clicks from reaching the screen while tweens run.
        for (var i = 0; i < this.Blockers.Length; i++)
        {
            Blockers[i].enabled = true;
        }
    }

    public void UnBlockInput()
    {
        for (var i = 0; i < this.Blockers.Length; i++)
        {
            Blockers[i].enabled = false;
        }
    }
}
