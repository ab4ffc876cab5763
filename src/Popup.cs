using System;
using System.Collections;
using UnityEngine;
using MeldeNor.Advertisement;

/// <summary>
/// Class that implements a popup. 
/// Use this class to display messages like: warnings, info, yes/no choice.
/// </summary>
class Popup : MonoBehaviour
{
    /// Window
    public GameObject PopupWindow; // Window that will contain the other popup elements
    public UISprite Background; // This will carry the appropriate backgrund for the large and small popups

    /// Popup
    public static Popup Current;
    public UILabel Title; //This will display the title of the window
    public UILabel Message; // This will display the message of the window
    public event EventHandler<PopupClosedEventArgs> OnPopupClosed;

    /// Work
    public Work<string> Job;
    public UITweener[] Tweens; //Holds all the Tweens that apply to the popup

    /// Buttons
    public PopupButton[] Buttons; // Holds the buttons that will be created for the popup
    public LoadingRotation Loading;
    // Internal
    protected bool Tweening; //Whether the tween of the window is currently playing or not.
    protected bool closed;

    /// Input
    public BoxCollider Blocker;

    /// Popup Managment
    /// //When set to true the popup will immediately open when it is created.
    public bool AutoOpen = true;

    //Initializes the script
    protected void Awake()
    {
        // The popup that woke most recently becomes Current. PopupButton uses it as its parent
        // when no parent was assigned.
        Current = this;
    }

    protected void OnDestroy()
    {
        // Current is cleared only if it still refers to this popup, so destroying an older popup
        // leaves a newer one in place.
        if (Current == this)
        {
            Current = null;
        }
    }

    protected void Start()
    {
        if (AutoOpen)
        {
            Open();
        }
    }

    //If you wish to have the window open.
    public virtual void Open()
    {
        Tweening = true;
        if (Tweens != null && Tweens.Length > 0)
        {
            // Only the first tween's finish clears Tweening, so it should be the longest open
            // tween. The final true makes the delegate fire once.
            EventDelegate.Add(Tweens[0].onFinished, delegate()
            {
                Tweening = false;
            }, true);
            //Plays the animation that was assigned to Open.
            for (int i = 0; i < Tweens.Length; i++)
            {
                Tweens[i].Play(true);
            }
        }
        else
        {
            // With no tweens there is nothing to wait for, so a Close can go ahead at once.
            Tweening = false;
        }
    }

    /// <summary>
    /// This closes the popup with a key to be returned with the work.
    /// </summary>
    /// <param name="senderKey">The key that will be returned.</param>
    public virtual void ButtonClicked(string senderKey)
    {
        Close(senderKey);
    }

    /// <summary>
    /// This closes the popup with a key to be returned with the work.
    /// </summary>
    /// <param name="senderKey">The key that will be returned.</param>
    public virtual void Close(string senderKey)
    {
            // The close runs as work so it can first wait for an open animation that is still
            // playing.
            Work.Do(_Close(senderKey));
    }

    private IEnumerator _Close(string senderKey)
    {
        // Waits for the open animation to finsh
        while (this.Tweening)
        {
            yield return null;
        }

        // Input is blocked before the close tween so buttons cannot be pressed again while the
        // window fades out.
        BlockInput();
        EventDelegate.Callback finishClose = delegate()
        {
            // Unity destroys the object at the end of the frame, so the handlers below still
            // run. The event is cleared after it fires so it fires only once.
            Destroy(this.gameObject);
            EventHandler<PopupClosedEventArgs> handler = this.OnPopupClosed;
            if (handler != null)
            {
                handler(this, new PopupClosedEventArgs(senderKey));
                OnPopupClosed = null;
            }
        };
        if (Tweens != null && Tweens.Length > 0)
        {
            // Adding a delegate to destroy the object.
            // This was done to prevent the gameobject from being destroyed before animation is fully played
            EventDelegate.Add(Tweens[0].onFinished, finishClose, true);

            for (int i = 0; i < Tweens.Length; i++)
            {
                // Plays the animation that was assigned to Close.
                Tweens[i].Play(false);
            }
        }
        else
        {
            // With no tweens there is nothing to wait for, so the popup is destroyed at once.
            finishClose();
        }

        // Setting closed ends Loop, which completes the Job. The Job result is the key of the
        // button that closed the popup.
        closed = true;
        // This is where the return result for the work is activated.
        Job.Result = senderKey;
        yield return null;
    }

    public void BlockInput()
    {
        if (this.Blocker != null)
        {
            this.Blocker.enabled = true;
        }
    }

    public void UnblockInput()
    {
        if (this.Blocker != null)
        {
            this.Blocker.enabled = false;
        }
    }

    /// <summary>
    /// This ensures the waiting of a key response during a work it is used. 
    /// </summary>
    /// <returns></returns>
    public IEnumerator Loop()
    {
        // Polls once per frame until _Close marks the popup closed.
        while (!this.closed)
        {
            yield return null;
        }
    }
}

[Serializable]
public sealed class PopupClosedEventArgs : EventArgs
{
    public string key;

    public PopupClosedEventArgs(string key)
    {
        this.key = key;
    }
}
