/*
 * Opens a popup configured in the inspector, and every method creates it with the same title,
 * message and flags. ShowAndWait yields each frame until the popup's Job reports canceled, so a
 * coroutine can wait on it.
 */
using UnityEngine;
using System.Collections;

class ShowPopup : OpenCondition
{
    public string Title, Message;
    public bool AutoOpen, ShowLoading;

    public void ShowDelegate()
    {
        PopupBinder.Create(Title, Message, AutoOpen, ShowLoading);
    }

    public Popup Show()
    {
        return PopupBinder.Create(Title, Message, AutoOpen, ShowLoading);
    }

    public IEnumerator ShowAndWait()
    {
        var currentPopup = PopupBinder.Create(Title, Message, AutoOpen, ShowLoading);

        for (; ; )
        {
            if (currentPopup.Job.IsCanceled) break;
            yield return null;
        }
    }
}
