/// <summary>
/// StartGameButton
/// 
/// Handles the starting of the game, checks that all assetbundles are downloaded etc.
/// </summary>
using MeldeNor.Logic;
using MeldeNor.Networking;
using System;
using System.Collections;
using UnityEngine;

public class StartGameButton : MonoBehaviour
{
    #region Fields (9)

    /// <summary>
    /// The title key
    /// </summary>
    private const string TitleKey = "*WaitItemsToDownload*";
    /// <summary>
    /// Set in Awake and cleared in OnDestroy. It is null while no button exists.
    /// </summary>
    public static StartGameButton Current;
    private LoadingRotation Loading;
    /// <summary>
    /// The loading prefab
    /// </summary>
    public LoadingRotation Prefab;
    /// <summary>
    /// The alphamanager for the lower menu panels
    /// </summary>
    public TweenAlpha[] Panels;
    public TweenColor Tween;

    private static bool _gamecenterLoaded;

    /// <summary>
    /// Is the song ready
    /// </summary>
    private bool _isSongReady;

    #endregion Fields

    #region Events and Delegates (1)

    /// <summary>
    /// Event to reinit difficulty, public due to static access demands
    /// </summary>
    public static event Action DifficultyReInit;

    #endregion Events and Delegates

    #region Methods (4)

    /// <summary>
    /// Write the current instance
    /// </summary>
    void Awake()
    {
        Current = this;
    }

    /// <summary>
    /// Called on start, waits until all items are loaded
    /// </summary>
    /// <returns></returns>
    IEnumerator OnClick()
    {
        // Clicks are ignored until Enable has been called.
        if (!this._isSongReady)
        {
            yield break;
        }

        Work.Do(OpenWhenItemsUnlocked(), true);
    }

    IEnumerator OpenWhenItemsUnlocked()
    {
        // When offline, or once items have loaded or failed to load, the game starts at once. A
        // failed item load does not block play.
        if (NetworkController.Current.Status == NetworkStatus.Online)
        {
            if (!AssetManager.Current.ItemsLoaded && !AssetManager.Current.ItemLoadFailed)
            {
                var popup = PopupBinder.Create(Localization.Get(StartGameButton.TitleKey), string.Empty, true, true);

                while (true)
                {
                    // Closing the popup yields Work.Halt() instead of starting the game.
                    if (popup.Job.IsCompleted && popup.Job.Result == "Close")
                    {
                        yield return Work.Halt();
                    }

                    // Polled once per frame until loading finishes or fails.
                    if (AssetManager.Current.ItemsLoaded || AssetManager.Current.ItemLoadFailed)
                    {
                        PlayGame();
                        // The popup is cancelled only after the game start has been requested.
                        popup.Job.Cancel();
                        yield break;
                    }

                    yield return null;
                }
            }
            else
            {
                PlayGame();
            }
        }
        else
        {
            PlayGame();
        }

        yield return null;
    }

    private void PlayGame()
    {
        PlayAudio.Current.Play(Sound.ClickSound);
        // Network events are cleared before switching to the ingame scene.
        NetworkController.Current.ClearEvents();
        MenuManager.Current.StartIngame();
    }


    /// <summary>
    /// Called when [game object destroy].
    /// </summary>
    void OnDestroy()
    {
        StartGameButton.Current = null;
    }
    #endregion Methods

    /// <summary>
    /// Enable and Disable gate OnClick through _isSongReady and play the tween forward or back to
    /// match.
    /// </summary>
    public void Enable()
    {
        this._isSongReady = true;
        this.Tween.Play(true);
    }
    public void Disable()
    {
        this._isSongReady = false;
        this.Tween.Play(false);
    }
}
