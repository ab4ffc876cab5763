/*
 * A quest button whose visibility follows network status and the local user's quest. Awake
 * subscribes to NetworkController status changes and to the click event, and OnDestroy removes
 * both. Going Online fades the button in and starts WaitForQuest, which plays the activation tween
 * once a non-empty quest arrives. A data or wifi status without Online fades the button out and
 * disables its collider. When the object is inactive, the tweens are set straight to their end
 * values instead of being played.
 */
using System.Collections;
using MeldeNor.Networking;
using UnityEngine;

public class QuestButton : Button
{
    [SerializeField]
    private TweenAlpha activateTween;

    [SerializeField]
    private QuestScreenManager QuestScreen;

    [SerializeField]
    private TweenAlpha ButtonAlpha;

    private Collider ButtonCollider;

    //Initialize the script
    protected override void Awake()
    {
        ButtonCollider = GetComponent<Collider>();
        // Paired with RemoveMethod in OnDestroy.
        NetworkController.SubsribeMethod(HandleNetworkStatusChange);
        base.Awake();
        Click += ButtonClicked;
    }

    void OnDestroy()
    {
        Click -= ButtonClicked;
        NetworkController.RemoveMethod(HandleNetworkStatusChange);
    }

    void HandleNetworkStatusChange()
    {
        switch(NetworkController.Current.Status)
        {
            //Use Case: App is started offline, no need for the button on offline
            case NetworkStatus.Offline:
                ButtonCollider.enabled = true;
                return;
            case NetworkStatus.DataConnected:
            case NetworkStatus.DataAndWifiConnected:
            case NetworkStatus.WifiConnected:
                // On an inactive object, the tweens are snapped to their start values rather than
                // played.
                if (gameObject.activeInHierarchy)
                {
                    ButtonAlpha.Play(false);
                    SetInActive();
                }
                else
                {
                    ButtonAlpha.value = ButtonAlpha.from;
                    activateTween.value = activateTween.from;
                }
                ButtonCollider.enabled = false;
                break;
            case NetworkStatus.Online:
                ButtonCollider.enabled = true;
                if (gameObject.activeInHierarchy)
                {
                    ButtonAlpha.Play(true);
                }
                else
                {
                    ButtonAlpha.value = ButtonAlpha.to; 
                }
                // Runs as a separate Work job, so the quest wait does not hold up status handling.
                Work.Do(WaitForQuest());
                break;
        }
    }

    /// <summary>
    /// Waits for the quest to be taken from the server and displays the button accordingly.
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitForQuest()
    {
        // Null means the quest is not loaded yet; Quest.Empty means it loaded with no quest, and
        // then the button stays unactivated.
        while (MusiLocalUser.LocalUser.UserQuest == null)
        {
            yield return null;
        }
        
        if (MusiLocalUser.LocalUser.UserQuest != Quest.Empty)
        {
            if (gameObject.activeInHierarchy)
            {
                SetActive();
            }
            else
            {
                activateTween.value = activateTween.to;
            }
        }
    }

    private void SetActive()
    {
        activateTween.Play(true);
    }

    private void SetInActive()
    {
        activateTween.Play(false);
    }
    private void ButtonClicked(object sender, System.EventArgs e)
    {
        QuestScreen.Open();
    }
}
