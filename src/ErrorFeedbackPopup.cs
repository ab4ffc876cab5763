/*
 * Fades an input-blocking error popup in; on close, it fades the popup out and then runs
 * OnPopupClosed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MeldeNor.Logic;
using MeldeNor.Networking;

class ErrorFeedbackPopup : MonoBehaviour
{
	public GameObject inputBlocker;
	public TweenAlpha Tween;
    public List<EventDelegate> OnPopupClosed = new List<EventDelegate>();

    /// <summary>
    /// Starts true, so close clicks are ignored until the opening tween sets it false. It is set
    /// true again before the reverse tween, so a second click during the fade-out does nothing.
    /// </summary>
    private bool closeButtonWasClicked = true;

	void Start ()
	{
		inputBlocker.SetActive (true);
		EventDelegate.Add(Tween.onFinished, () => closeButtonWasClicked = false);
		Tween.Play();
	}

    public void CloseButtonClick()
    {
        if (!closeButtonWasClicked)
        {
            EventDelegate.Add(Tween.onFinished, () => EventDelegate.Execute(OnPopupClosed));
            closeButtonWasClicked = true;
            Tween.Play(false);
        }
    }

}
