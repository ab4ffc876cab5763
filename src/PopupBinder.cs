/*
 * Builds popups from prefabs and wires them into the game. Each factory instantiates a prefab
 * under a UI root. InitPopup then fills the title and message through Localization, can add a
 * loading spinner, attaches close handlers, and starts a Work job that waits on the popup's Loop
 * until it closes. While a popup is open, the main menu's rota is flagged as having a menu opened,
 * and a close handler clears that flag. Dialogues also bind two buttons and, in the game scene,
 * move onto the reward camera.
 */
using System;
using MeldeNor.Advertisement;
using UnityEngine;

class PopupBinder : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; the static factories read their prefabs through it, so they need a live
    /// binder in the scene.
    /// </summary>
    public static PopupBinder Current;

    public Popup PopupPrefab;
    public Popup LoadingPopupPrefab;
    public GameObject LoadingPrefab;
    public HighscorePopup HighscorePopupPrefab;
    public Popup DialoguePrefab;

    private void Awake()
    {
        Current = this;
    }
    #region Binding
    public static Popup CreateLoadingPopup(string Title, string Message)
    {
        Popup p;

        // With no UIRoot in the scene, reading transform on the null result throws.
        Transform parent = ((UIRoot)FindObjectOfType(typeof(UIRoot))).transform;

        p =
            Utils.InstantiateScript<Popup>(Current.LoadingPopupPrefab, Vector3.zero, default(Quaternion), null, parent);
        p.name = "Popup";

        // The loading popup always opens at once and shows the spinner in place of a message.
        p = InitPopup(p, Title, Message, showloading: true, autoOpen: true);
        return p;
    }

    public static Popup Create(string Title, string Message, bool autoOpen = true, bool showloading = false, params EventHandler<PopupClosedEventArgs>[] closeHandlers)
    {
        Debug.Log("POPUPBINDERDEBUG: Created popup");
        Popup p;

        Transform parent = ((UIRoot)FindObjectOfType(typeof(UIRoot))).transform;

        p = Utils.InstantiateScript<Popup>(Current.PopupPrefab, Vector3.zero, default(Quaternion), null, parent);
        p.name = "Popup";

        p = InitPopup(p, Title, Message, autoOpen, showloading, closeHandlers);
        return p;
    }

    /// <summary>
    /// Shared setup for Create, CreateLoadingPopup and CreateDialogue; returns the same popup it
    /// was given.
    /// </summary>
    private static Popup InitPopup(Popup p, string Title, string Message, bool autoOpen = true, bool showloading = false, EventHandler<PopupClosedEventArgs>[] closeHandlers = null)
    {
        if (MainMenu.Current != null && MainMenu.Current.rota != null)
        {
            // Blocks pausing while the popup is up; the handler added below resets this when the
            // popup closes.
            MainMenu.Current.rota.AMenuIsOpened = true;
        }

        //shift popup inside quad to make sure it's above scoretable
        Utils.SetLocalPosition(p.transform, z: -200);

        //setting the detail of popup
        p.AutoOpen = autoOpen;

        // Message and title are localization keys; a null message leaves the label empty, and a
        // null title hides the title object instead.
        if(Message != null)
            p.Message.text = Localization.Get(Message);
        else
            p.Message.text = string.Empty;

        if (Title == null)
            p.Title.gameObject.SetActive(false);
        else
            p.Title.text = Localization.Get(Title);

        if(showloading)
        {
            // The spinner replaces the message text, and the label takes the spinner's height.
            p.Message.text = string.Empty; //no message for loading popup, only a spinner

            p.Loading = GameObject.Instantiate(Current.LoadingPrefab).GetComponent<LoadingRotation>();
            p.Loading.transform.parent = p.PopupWindow.transform;
            p.Loading.transform.localScale = Vector3.one;
            p.Loading.Anchor.widgetContainer = p.Background;
            p.Loading.Anchor.relativeOffset.y = 0.05f;
            Utils.SetLocalPosition(p.Loading.transform, z: 0);

            p.Message.overflowMethod = UILabel.Overflow.ClampContent;
            p.Message.height = p.Loading.Widget.height;

            p.Loading.Play();

        }

        // Handlers added here run before the rota reset below, because event handlers run in the
        // order they were subscribed.
        if (closeHandlers != null && closeHandlers.Length > 0)
        {
            for (int i = 0; i < closeHandlers.Length; i++)
            {
                p.OnPopupClosed += closeHandlers[i];
            }
        }

        p.OnPopupClosed += delegate(object sender, PopupClosedEventArgs e)
        {
            //unlock user's ability to pause the game
            if (MainMenu.Current != null && MainMenu.Current.rota != null)
            {
                MainMenu.Current.rota.AMenuIsOpened = false;
            }
        };

        // The job finishes when Loop sees the popup closed; cancelling the job closes the popup
        // with a null key.
        p.Job = Work.Do<string>(p.Loop()).OnCancel(delegate(object sender, CancelEventArgs e)
        {
            p.Close(null);
        });

        return p;
    }

    public static Popup CreateDialogue(string Title, string Message, string optionOneKey, string optionTwoKey,
        EventHandler optionOnePressed = null, EventHandler optionTwoPressed = null, bool autoOpen = true, EventHandler<PopupClosedEventArgs>[] closeHandlers = null)
    {
        Popup p;

        Transform parent = ((UIRoot)FindObjectOfType(typeof(UIRoot))).transform;

        p = Utils.InstantiateScript<Popup>(Current.DialoguePrefab, Vector3.zero, default(Quaternion), null, parent);
        p.name = "DialogPopup";

        // The return value is ignored because InitPopup hands back the same instance.
        InitPopup(p, Title, Message, autoOpen, false, closeHandlers);

        // Removing before adding means the same handler is never subscribed twice on this button.
        p.Buttons[0].Click -= optionOnePressed;
        p.Buttons[0].Click += optionOnePressed;
        p.Buttons[0].LocalizationScript.key = optionOneKey;
        Utils.Localize(p.Buttons[0].LocalizationScript);

        p.Buttons[1].Click -= optionTwoPressed;
        p.Buttons[1].Click += optionTwoPressed;
        p.Buttons[1].LocalizationScript.key = optionTwoKey;
        Utils.Localize(p.Buttons[1].LocalizationScript);

        if (movingscript.CurrentLevel == Scene.Game)
        {
            var rewardCamera = InGameRewardScreenFix.Current.RewardCamera;
            bool wasActive = rewardCamera.gameObject.activeSelf;
            // The reward camera is switched on only if it was off, and is then switched off again
            // when the popup closes, so an already active camera is left as it was.
            if (!wasActive)
            {
                InGameRewardScreenFix.Current.EnableRewardCamera();
                p.OnPopupClosed += delegate(object sender, PopupClosedEventArgs e)
                {
                    InGameRewardScreenFix.Current.DisableRewardCamera();
                };
            }

            // Reparenting under the reward camera, moving to the UI layer and retargeting every
            // anchor and stretch makes the dialogue lay out against that camera.
            p.transform.parent = rewardCamera.transform;
            Utils.SetLocalPosition(p.transform, z: 100); //Prevent popup not to hide the backdrop of in-game reward screens
            Utils.SetLayerRecursively(p.gameObject, LayerMask.NameToLayer("UI"));

            UIAnchor[] anchors = p.GetComponentsInChildren<UIAnchor>();
            foreach (var anchor in anchors)
            {
                anchor.uiCamera = rewardCamera;
            }

            UIStretch[] stretches = p.GetComponentsInChildren<UIStretch>();
            foreach (var stretch in stretches)
            {
                stretch.uiCamera = rewardCamera;
            }
        }

        return (p);
    }
  
    /// <summary>
    /// This creates the popup that is displayed when the client's app version is not
    /// supported by the server.
    /// </summary>
    /// <returns></returns>
    public static Popup CreateNotSupportedVersionPopup()
    {
        Popup p = PopupBinder.Create("*VersionNotSupportedTitle*", "*VersionNotSupportedMessage*");
        // The message label gets a collider and underline markup so it acts as a clickable link
        // that opens the URL set below.
        NGUITools.AddWidgetCollider(p.Message.gameObject);
        p.Message.text = string.Format("[u]{0}[-]", p.Message.text);
        p.Message.supportEncoding = true;
        OpenURL url = NGUITools.AddMissingComponent<OpenURL>(p.Message.gameObject);
        string LinkToGooglePlayStore = "http://play.google.com/store/apps/details?id=com.meldenor.zalvora";      
        url.URLToOpen = LinkToGooglePlayStore;
        return p;
    }
    #endregion
    #region Highscore Popup
    public static HighscorePopup CreateHighscorePopup(Highscore2 Data, EventHandler<PopupClosedEventArgs>[] closeHandlers = null)
    {
        HighscorePopup p;
        // Uses the first registered UIRoot rather than a scene search.
        Transform parent = UIRoot.list[0].transform;

        p = Utils.InstantiateScript<HighscorePopup>(Current.HighscorePopupPrefab, Vector3.zero, default(Quaternion), null, parent);
        p.AutoOpen = true;
        
        Utils.SetLocalPosition(p.transform, z: -600); //to make sure popup is in front of the scoreboard

        if (closeHandlers != null && closeHandlers.Length > 0)
        {
            for (int i = 0; i < closeHandlers.Length; i++)
            {
                p.OnPopupClosed += closeHandlers[i];
            }
        }

        //initializes the class
        p.Init(Data);

        // The same wait-and-cancel job as in InitPopup; this path never sets or clears the rota
        // flag.
        p.Job = Work.Do<string>(p.Loop()).OnCancel(delegate(object sender, CancelEventArgs e)
        {
            p.Close(null);
        });

        return p;
    }
    #endregion

    private void OnDestroy()
    {
        Current = null;
    }
}
