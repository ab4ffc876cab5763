/*
 * Scene controller published through the static Current. Start sets per-layer camera culling,
 * enables the ship and runs the start runway animation as work; once that finishes unpaused, a
 * popup is shown and its finish starts the music, and ShouldUpdate reports that music as playing.
 * PlayEndRunway plays the closing animation and reports the game finished. OnDestroy cancels the
 * pending start work and restores the time scale, while OnApplicationPause pauses audio and either
 * resets the tutorial flags back to the menu or opens the pause button.
 */
using LinqHack;
using System;
using System.Collections;
using UnityEngine;

public class Control : MonoBehaviour
{
    /// <summary>
    /// OMG a singeltron pointer
    /// </summary>
    public static Control Current;
    public PauseButton pb;
    [SerializeField]
    private float DefaultCullingDistance;
    [SerializeField]
    private float[] CullingDistances = new float[32];
    private Work _startWork;

    /// <summary>
    /// Returns true if the control should update and handle logic
    /// </summary>
    /// <value><c>true</c> if should update; otherwise, <c>false</c>.</value>
    public bool ShouldUpdate
    {
        get { return AudioSourcePlus.Current.isPlaying; }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        Current = this;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // Unity's layerCullDistances takes one distance per layer, 32 in all.
        if (CullingDistances.Length != 32)
        {
            throw new IndexOutOfRangeException("There need to be exactly 32 culling distances given.");
        }

        for (var i = 0; i < CullingDistances.Length; i++)
        {
            // A zero entry takes DefaultCullingDistance, so only the layers that differ need
            // setting.
            if (CullingDistances[i] == 0.0f)
            {
                CullingDistances[i] = DefaultCullingDistance;
            }
        }

        Camera.main.layerCullDistances = CullingDistances;
        // The far plane is the largest layer distance, so no layer's distance is cut short by it.
        Camera.main.farClipPlane = LinqUtils.Max<float>(CullingDistances);

        Ship.Current.Enable();
        _startWork = Work.Do(PlayStartRunway(), true);
    }

    /// <summary>
    /// Plays start runway.
    /// </summary>
    /// <returns>An iterator.</returns>
    public IEnumerator PlayStartRunway()
    {
        var ranim = TerrainManager.Current.StartRunway;
        ranim.Prepare();
        ranim.Play();
        // The do-while runs ManualUpdate at least once before checking Finished.
        do
        {
            ranim.ManualUpdate();
            yield return null;
        } while (!ranim.Finished);

        if (!PauseButton.Current.IsPaused)
        {
            // StartGame is registered as a one-shot callback, so it runs on the popup's next
            // finish only.
            EventDelegate.Add(PopupScreenManager.Current.OnFinished, StartGame, true);
            PopupScreenManager.Current.CreatePopupAtRunway();
        }
    }

    /// <summary>
    /// Activate for AudioSource
    /// </summary>
    private void StartGame()
    {
        // Pause is checked again because the game may be paused while the popup is up.
        if (!PauseButton.Current.IsPaused)
        {
            AudioSourcePlus.Current.Play();
        }
    }

    /// <summary>
    /// Plays the end runway.
    /// </summary>
    /// <returns>An iterator.</returns>
    public IEnumerator PlayEndRunway()
    {
        var ranim = TerrainManager.Current.EndRunway;
        ranim.Prepare();
        ranim.Play();

        // Unlike the start runway, an animation already finished gets no update here.
        while (!ranim.Finished)
        {
            ranim.ManualUpdate();
            yield return null;
        }

        try
        {
            // A failure in GameFinished is logged with this object as context instead of ending
            // the coroutine with an exception.
            IngameInfo.Current.GameFinished();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex, this);
        }
    }

    /// <summary>
    /// Destroys the scene properly.
    /// </summary>
    private void OnDestroy()
    {
        if (_startWork != null)
        {
            _startWork.Cancel();
        }

        Current = null;
        // Restores normal time so a changed time scale does not carry past this scene.
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Unity's OnApplicationPause
    /// </summary>
    /// <param name="paused">paused?</param>
    public void OnApplicationPause(bool paused)
    {
        Utils.Printf("OnApplcationPause: {0}", paused);

        if (Utils.InEditor)
        {
            return;
        }
        // Audio is paused on both pause and resume notifications.
        AudioSourcePlus.Current.Pause();
        // Until TutorialQuest is set, all five tutorial flags are marked done and the menu scene
        // is loaded instead of pausing.
        if (!Settings.Tutorial.TutorialQuest)
        {
            Settings.Tutorial.FirstStartup = true;
            Settings.Tutorial.Highscore = true;
            Settings.Tutorial.MediaPickerMusic = true;
            Settings.Tutorial.MusicTitleFix = true;
            Settings.Tutorial.TutorialQuest = true;
            movingscript.LoadScene(Scene.Menu);
            Cache3.GetActiveQuest();
        }
        else
        if (paused && !pb.IsPaused)
        {
            // Presses the pause button only when the app is being paused and the button is not
            // already paused.
            pb.OnPress(true);
        }
    }
}
