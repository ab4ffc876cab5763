/*
 * Builds the account tab of the settings screen, with three platform choices and a nickname entry.
 * Start restores the saved platform and the toggle that allows the platform user name, and hides
 * every choice when offline. Each platform button goes through SetControls. SetControls writes
 * Settings.SocialPlatform, shows one selector and widget, and sets InputBlocker when a needed
 * nickname is outside 3 to 16 characters. While blocked, tab presses open the popup and are
 * remembered, and the popup's skip and add buttons decide what happens next.
 */
using System;
using MeldeNor.Networking;
using UnityEngine;

/// <summary>
/// Account type tab: Facebook left, GameCenter middle, Zalvora right. It keeps
/// Settings.SocialPlatform, the selector sprites and the nickname entry in step. InputBlocker holds
/// the player here until a valid nickname is set.
/// </summary>
public class SocialPlatformBarScript : BarScript
{
    [SerializeField]
    private SliderToggleThumb EnableNameToggle;
    [SerializeField]
    private UISprite LeftSelector;
    [SerializeField]
    private UISprite MiddleSelector;
    [SerializeField]
    private UISprite RightSelector;
    [SerializeField]
    private UISprite SelectorBaseSides;
    [SerializeField]
    private UISprite SelectorBaseMiddle;
    [SerializeField]
    private UIWidget FacebookWidget;
    [SerializeField]
    private UIWidget GameCenterWidget;
    [SerializeField]
    private UIWidget ZalvoraWidget;
    [SerializeField]
    private GameObject GameCenterTab;
    [SerializeField]
    private UILabel ZalvoraNickNameLabel;
    [SerializeField]
    private UILabel FacebookNickNameLabel;
    [SerializeField]
    private GameObject FacebookNickNameGameObject;
    /// <summary>
    /// Minimum length passed to Utils.IsUserNameCorrect for the right-hand tab's nickname.
    /// </summary>
    [SerializeField]
    private int MinCharCount = 3;
    /// <summary>
    /// Set while a required nickname is missing or invalid. SettingsButtonPushed then opens the
    /// popup instead of switching tabs.
    /// </summary>
    [SerializeField]
    private bool InputBlocker;

    /// <summary>
    /// The platform whose controls were last applied. Update compares it with
    /// Settings.SocialPlatform to spot changes made elsewhere.
    /// </summary>
    private SocialPlatformType ActiveTab;
    [SerializeField]
    private GameObject BackButtonCollider;
    [SerializeField]
    private GameObject PopupGameObject;
    [SerializeField]
    private SettingsScreen Owner;

    public static SocialPlatformBarScript Current;
    /// <summary>
    /// Set by BackButtonPressedMethod and cleared by AddNickNameButton. SkipNickNameButton uses it
    /// to choose between leaving the screen and opening the remembered tab.
    /// </summary>
    private bool BackButtonPressed;
    /// <summary>
    /// The last tab pressed while blocked, which SkipNickNameButton opens.
    /// </summary>
    private TabButton savedPressButton;

    private void Awake()
    {
        Current = this;
    }

    private void OnDestroy()
    {
        Current = null;
    }

    private void Start()
    {
        // AllowUsername is stored as 1 or 0. Setting the toggle value moves the slider directly
        // and raises no OnValueChange, since that fires only at the end of a thumb animation.
        EnableNameToggle.value = Settings.AllowUsername == 1 ? true : false;
        EnableNameToggle.OnValueChange += OnEnableNameToggleChanged;

        switch (Settings.SocialPlatform)
        {
            case SocialPlatformType.Facebook:
                this.SetControls(SocialPlatformType.Facebook);
                if (Settings.AllowUsername == 1)
                {
                    this.FacebookNickNameGameObject.SetActive(false);
                }
                break;

            case SocialPlatformType.GameCenter:
                this.SetControls(SocialPlatformType.GameCenter);
                break;

            case SocialPlatformType.Zalvora:
                this.SetControls(SocialPlatformType.Zalvora);
                break;

            case SocialPlatformType.NotYet:
            case SocialPlatformType.None:
                // NotYet and None get the offline layout without changing the saved platform. Any
                // other unhandled value throws.
                this.SetOfflineMode(false);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // The GameCenter tab is hidden after the saved platform is applied, even when GameCenter
        // is that platform.
        this.GameCenterTab.SetActive(false);

        // When not online, every selector and widget is hidden, blocking and the back collider are
        // turned off, and the platform becomes None. ActiveTab is set to None as well, so Update
        // does not reapply a platform.
        if (NetworkController.Current.Status != NetworkStatus.Online)
        {
            this.SelectorBaseSides.alpha = 0;
            this.SelectorBaseMiddle.alpha = 0;
            this.RightSelector.alpha = 0;
            this.MiddleSelector.alpha = 0;
            this.LeftSelector.alpha = 0;
            this.FacebookWidget.alpha = 0;
            this.ZalvoraWidget.alpha = 0;
            this.GameCenterWidget.alpha = 0;
            this.InputBlocker = false;
            this.BackButtonCollider.SetActive(false);
            Settings.SocialPlatform = SocialPlatformType.None;
            this.ActiveTab = SocialPlatformType.None;
        }
    }

    private void Update()
    {
        // Runs every frame. If other code changes Settings.SocialPlatform, an error popup shows
        // and the controls follow the new value. SetControls then sets ActiveTab, so this fires
        // once per change.
        if (this.ActiveTab != Settings.SocialPlatform)
        {
            PopupBinder.Create(Localization.Get("Error"), Localization.Get("*ErrorExistingAccount*"), true);
            this.SetControls(Settings.SocialPlatform);
        }
    }

    private void OnEnableNameToggleChanged(object sender, ToggleChangedEventArgs e)
    {
        // With the toggle on, the active platform's local user name becomes the nickname, and the
        // entry, blocker and back collider are removed. With it off, the entry shows its
        // placeholder and the player is held until a nickname is confirmed.
        Settings.AllowUsername = e.Value ? 1 : 0;
        if (e.Value)
        {
            Settings.Username = SocialConnect.Current.ActivePlatform.LocalUser.userName;
        }
        this.FacebookNickNameGameObject.SetActive(!e.Value);
        this.InputBlocker = !e.Value;
        this.BackButtonCollider.SetActive(!e.Value);
        if (string.IsNullOrEmpty(Settings.Username) || !e.Value)
        {
            this.FacebookNickNameLabel.text = Localization.Get("*TypeNickNameHere*");
        }
        else
        {
            this.FacebookNickNameLabel.text = Settings.Username;
        }

    }

    public void FacebookButton()
    {
        // Pressing the platform already saved does nothing, which also skips SetControls' click
        // sound.
        if (Settings.SocialPlatform != SocialPlatformType.Facebook)
        {
            this.SetControls(SocialPlatformType.Facebook);
        }
    }

    public void BackButtonPressedMethod()
    {
        this.BackButtonPressed = true;
        // The back press is remembered and the nickname popup opens. SkipNickNameButton later
        // reads the flag to decide whether to leave the screen.
        if (!this.PopupGameObject.activeSelf)
        {
            this.PopupGameObject.SetActive(true);
        }
    }

    public void GameCenterButton()
    {
        if (Settings.SocialPlatform != SocialPlatformType.GameCenter)
        {
            this.SetControls(SocialPlatformType.GameCenter);
        }
    }

    public void ZalvoraButton()
    {
        // The warning shows only on the first Zalvora press, since the flag is saved in
        // Settings.
        if (!Settings.MusiloginPopupShown)
        {
            PopupBinder.Create(Localization.Get("*Warning*"), Localization.Get("*MusiLoginWarning*"), true);
            Settings.MusiloginPopupShown = true;
        }
        if (Settings.SocialPlatform != SocialPlatformType.Zalvora)
        {
            this.SetControls(SocialPlatformType.Zalvora);
            // The label shows the saved nickname only if it passes IsUserNameCorrect with
            // MinCharCount, and the placeholder otherwise. This replaces the text SetControls just
            // set from its plain 3-to-16 length check.
            if (string.IsNullOrEmpty(Settings.Username) || !Utils.IsUserNameCorrect(Settings.Username, this.MinCharCount))
            {
                this.ZalvoraNickNameLabel.text = Localization.Get("*TypeNickNameHere*");
            }
            else
            {
                this.ZalvoraNickNameLabel.text = Settings.Username;
            }
        }
    }

    public void ZalvoraNickNameOkButton()
    {
        // The placeholder text itself is rejected even if it passes the name check, so confirming
        // without typing keeps the player blocked and reopens the popup.
        if (!Utils.IsUserNameCorrect(this.ZalvoraNickNameLabel.text, this.MinCharCount) ||
            this.ZalvoraNickNameLabel.text == Localization.Get("*TypeNickNameHere*"))
        {
            this.InputBlocker = true;
            this.BackButtonCollider.SetActive(true);
            if (!this.PopupGameObject.activeSelf)
            {
                this.PopupGameObject.SetActive(true);
            }
        }
        else
        {
            // A valid nickname is saved, and the block and back collider are lifted.
            Settings.Username = ZalvoraNickNameLabel.text;
            this.BackButtonCollider.SetActive(false);
            this.InputBlocker = false;
        }
    }

    public void SettingsButtonPushed(TabButton pressedButton)
    {
        // While blocked, the press is held in savedPressButton and the popup opens. Only
        // SkipNickNameButton later opens that tab.
        if (this.InputBlocker)
        {
            if (!this.PopupGameObject.activeSelf)
            {
                this.PopupGameObject.SetActive(true);
            }
            this.savedPressButton = pressedButton;
        }
        else
        {
            Owner.OpenTabByButton(pressedButton);
        }
    }

    public void NickNameButton()
    {
        // The minimum length here is the literal 3. A rejected entry is reset to the placeholder
        // and blocking is turned on.
        if (this.FacebookNickNameLabel.text == Localization.Get("*TypeNickNameHere*") ||
            !Utils.IsUserNameCorrect(this.FacebookNickNameLabel.text, 3))
        {
            this.InputBlocker = true;
            this.BackButtonCollider.SetActive(true);
            this.FacebookNickNameLabel.text = Localization.Get("*TypeNickNameHere*");
        }
        else
        {
            Settings.Username = this.FacebookNickNameLabel.text;
            this.BackButtonCollider.SetActive(false);
            this.InputBlocker = false;
        }
    }

    /// <summary>
    /// Skipping switches to Zalvora and then continues. A pending back press returns to the
    /// previous screen, otherwise the remembered tab opens.
    /// </summary>
    public void SkipNickNameButton()
    {
        this.PopupGameObject.SetActive(false);
        // Switching to the right-hand platform clears InputBlocker only when the saved nickname
        // has 3 to 16 characters. Otherwise blocking stays on.
        this.SetControls(SocialPlatformType.Zalvora);
        if (this.BackButtonPressed)
        {
            // A pending back press takes precedence over the remembered tab, and the screen change
            // runs as a job.
            Work.Do(MenuManager.Current.ChangeScreen(MenuManager.Current.PreviousScreen, true), true);
        }
        else if (this.savedPressButton != null)
        {
            this.Owner.OpenTabByButton(savedPressButton);
        }
    }



    public void AddNickNameButton()
    {
        // Choosing to add a nickname forgets the back press, so a later skip opens the remembered
        // tab instead of leaving.
        this.BackButtonPressed = false;
        this.PopupGameObject.SetActive(false);
    }

    /// <summary>
    /// Hides all selectors and widgets and lifts blocking. The saved platform becomes None only
    /// when changeActivePlatform is true, and Start passes false.
    /// </summary>
    private void SetOfflineMode(bool changeActivePlatform)
    {
        this.SelectorBaseSides.alpha = 0;
        this.SelectorBaseMiddle.alpha = 0;
        this.RightSelector.alpha = 0;
        this.MiddleSelector.alpha = 0;
        this.LeftSelector.alpha = 0;
        this.FacebookWidget.alpha = 0;
        this.ZalvoraWidget.alpha = 0;
        this.GameCenterWidget.alpha = 0;
        this.InputBlocker = false;
        this.BackButtonCollider.SetActive(false);
        if (changeActivePlatform)
        {
            Settings.SocialPlatform = SocialPlatformType.None;
        }
    }

    private void SetControls(SocialPlatformType newPlatform)
    {
        switch (newPlatform)
        {
            case SocialPlatformType.Facebook:
                // When the platform user name is allowed, no nickname is needed. Otherwise
                // AllowUsername is written as 0 and the stored nickname must have 3 to 16
                // characters. For example, a 2-letter name shows the placeholder and blocks input.
                if (Settings.AllowUsername == 1)
                {
                    this.InputBlocker = false;
                    this.BackButtonCollider.SetActive(false);
                    this.FacebookNickNameGameObject.SetActive(false);
                }
                else
                {
                    Settings.AllowUsername = 0;
                    if (Settings.Username == null || Settings.Username.Length < 3 ||
                        Settings.Username.Length > 16)
                    {
                        this.FacebookNickNameLabel.text = Localization.Get("*TypeNickNameHere*");
                        this.InputBlocker = true;
                        this.BackButtonCollider.SetActive(true);
                    }
                    else
                    {
                        this.FacebookNickNameLabel.text = Settings.Username;
                        this.InputBlocker = false;
                        this.BackButtonCollider.SetActive(false);
                    }
                }

                Settings.SocialPlatform = SocialPlatformType.Facebook;

                this.LeftSelector.alpha = 1;
                this.MiddleSelector.alpha = 0;
                this.RightSelector.alpha = 0;

                this.FacebookWidget.alpha = 1;
                this.GameCenterWidget.alpha = 0;
                this.ZalvoraWidget.alpha = 0;
                break;

            case SocialPlatformType.GameCenter:
                // GameCenter needs no nickname, so blocking is always lifted.
                this.InputBlocker = false;
                this.BackButtonCollider.SetActive(false);


                Settings.SocialPlatform = SocialPlatformType.GameCenter;

                this.LeftSelector.alpha = 0;
                this.MiddleSelector.alpha = 1;
                this.RightSelector.alpha = 0;

                this.FacebookWidget.alpha = 0;
                this.GameCenterWidget.alpha = 1;
                this.ZalvoraWidget.alpha = 0;
                break;

            case SocialPlatformType.Zalvora:
                this.InputBlocker = false;

                this.BackButtonCollider.SetActive(false);

                Settings.SocialPlatform = SocialPlatformType.Zalvora;

                this.LeftSelector.alpha = 0;
                this.MiddleSelector.alpha = 0;
                this.RightSelector.alpha = 1;

                this.FacebookWidget.alpha = 0;
                this.GameCenterWidget.alpha = 0;
                this.ZalvoraWidget.alpha = 1;
                // Same 3-to-16 length rule as the Facebook case, so a 17-character name shows the
                // placeholder and blocks input.
                if (Settings.Username == null || Settings.Username.Length < 3 || Settings.Username.Length > 16)
                {
                    this.ZalvoraNickNameLabel.text = Localization.Get("*TypeNickNameHere*");
                    this.InputBlocker = true;
                    this.BackButtonCollider.SetActive(true);
                }
                else
                {
                    this.ZalvoraNickNameLabel.text = Settings.Username;
                    this.InputBlocker = false;
                    this.BackButtonCollider.SetActive(false);
                }

                break;
        }

        // The click plays on every call, including the restore in Start and the correction in
        // Update.
        PlayAudio.Current.Play(Sound.ClickSound);
        // The two outer platforms share one sides sprite, flipped horizontally for the right-hand
        // one. GameCenter and any unmatched platform show the middle base instead.
        if (newPlatform == SocialPlatformType.Facebook || newPlatform == SocialPlatformType.Zalvora)
        {
            this.SelectorBaseSides.alpha = 1;
            this.SelectorBaseMiddle.alpha = 0;
            this.SelectorBaseSides.flip = newPlatform == SocialPlatformType.Facebook
                                        ? UIBasicSprite.Flip.Nothing
                                        : UIBasicSprite.Flip.Horizontally;
            // Both calls make the sprite refresh so the new flip is drawn.
            this.SelectorBaseSides.ParentHasChanged();
            this.SelectorBaseSides.MarkAsChanged();
        }
        else
        {
            this.SelectorBaseSides.alpha = 0;
            this.SelectorBaseMiddle.alpha = 1;
        }
        // Recorded last so Update sees the applied platform and stays quiet.
        this.ActiveTab = newPlatform;
    }
}
