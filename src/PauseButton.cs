/*
 * Toggles the paused state from a button press, pausing and resuming the music and recording, and
 * swaps which colliders take input: the pause button while playing, the resume, restart and quit
 * buttons while paused.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour
{
    public bool IsPaused = false;

    [SerializeField] private RunwayAnimation _startAnimation;
    [SerializeField] GameObject PauseMenuRoot;
    [SerializeField] TweenScale PulseTween;
    [SerializeField] UITweener[] PauseMenuTweens;
    public static PauseButton Current;

    void Awake()
    {
        Current = this;
    }

    void Start()
    {
        // Reversing on every finish makes the pulse tween run back and forth.
        EventDelegate.Add(PulseTween.onFinished, () => PulseTween.PlayReverse());
        PulseTween.PlayForward();
    }

    void OnDestroy()
    {
        Current = null;
    }

    public void ManageColliders()
    { 
        SetColliders(IsPaused);
    }

    public void SetColliders(bool enable)
    {
        // enable true means paused: this collider goes off and the menu buttons' colliders go on.
        this.GetComponent<Collider>().enabled = !enable;
        ResumeButton.Current.GetComponent<Collider>().enabled = enable;
        RestartButton.Current.GetComponent<Collider>().enabled = enable;
        QuitButton.Current.GetComponent<Collider>().enabled = enable;
    }

    public void PlayTweens(bool play)
    {
        foreach (var tween in PauseMenuTweens)
        {
            tween.Play(play);
        }
    }

    public void OnPress(bool pressed)
    {
        // Recording is paused on each press before the checks; presses are ignored when the
        // tutorial quest flag is false or the end-game screen is shown.
        EveryplayController.Instance.PauseRecording();
        Utils.Printf("EndGameShown = {0}", EndGameScreenManager.Current.EndGameShown);
        if (!Settings.Tutorial.TutorialQuest || EndGameScreenManager.Current.EndGameShown)
        {
            return;
        }

        if (pressed)
        {
            PlayAudio.Current.Play(Sound.ClickSound);
            Pause();
            PlayTweens(true);
        }
    }

    public void Pause()
    {
        if (!IsPaused)
        {
            this.GetComponent<Collider>().enabled = false;
            AudioSourcePlus.Current.Pause();
            IsPaused = true;
        }
        else
        {
            this.GetComponent<Collider>().enabled = true;
            // Music resumes only once the start animation has finished.
            if (_startAnimation.Finished)
            {
                AudioSourcePlus.Current.Play();
            }
            IsPaused = false;
            EveryplayController.Instance.ResumeRecording();
        }

        ManageColliders();
    } 
}
