// The account's part of the menu: the first start (platform and nickname), the settings screen and its tabs, the offline mark.
using System;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	static readonly string[] AcLanguages = { "English", "Russian", "Turkish", "Portuguese" };

	static partial void MenuAccount(GameObject ui)
	{
		var menu = ui.GetComponentInChildren<MenuManager>(true);
		var login = AcLoginScreen(ui);
		if (menu != null) {
			// The menu opens here; MenuManager.Start goes to the main menu instead once a platform is chosen.
			menu.StartScreen = login;
		}
		var binding = AcSettingsScreen(ui, menu);

		var main = ui.GetComponentInChildren<MainMenu>(true);
		var ring = main != null ? main.rota : null;
		// The ring's settings button: its SwitchScreenButton opens Screens.Settings; SettingsOpen's binder holds input meanwhile.
		if (ring != null && ring.Buttons != null && ring.Buttons.Length > (int)MainMenuButtonType.Settings) {
			var open = ring.Buttons[(int)MainMenuButtonType.Settings].gameObject.AddComponent<SettingsOpen>();
			Set(open, "Binder", binding);
			open.ScaleAnimation = Tween<TweenScale>(open.gameObject, 0.2f);
			open.ScaleAnimation.to = new Vector3(1.1f, 1.1f, 1f);
		}
		var offline = Sprite(main != null ? main.gameObject : ui, "Offline Mode", "OfflineMode");
		Collider(offline.gameObject);
		offline.gameObject.AddComponent<OfflineModeSprite>();

		// The info popup of the help topics (SugoCollider): slides in, its text localized, its fill sized to the lines.
		var popup = new GameObject("PopUp");
		var slide = popup.AddComponent<TweenPosition>();
		slide.from = new Vector3(0, -400, 0);
		slide.duration = 0.3f;
		Text(popup, "Text", "").fontSize = 20;
		Sprite(popup, "GradFill", "GradFill");
		Resource("PopUp", popup);
	}

	// The first start: a ParentScreen whose child screens take the platform, then the nickname.
	static ParentScreen AcLoginScreen(GameObject ui)
	{
		var go = Obj("Login Screen", ui);
		var parent = go.AddComponent<ParentScreen>();
		var fb = go.AddComponent<FacebookLoginSequence>();
		var zal = go.AddComponent<ZalvoraLoginSequence>();
		fb.Parent = zal.Parent = parent;

		var choose = Obj("Choose", go);
		Text(choose, "Title", "*ChooseAccount*");
		Text(Button(choose, "Facebook", fb, "AskForNamePermission").gameObject, "Label", "Facebook");
		Text(Button(choose, "Zalvora", zal, "GetUsername").gameObject, "Label", "Zalvora");
		// SelectPlatformButton takes the platform at once: Game Center (hidden on this platform) and a guest Zalvora account.
		foreach (var p in new[] { SocialPlatformType.GameCenter, SocialPlatformType.Zalvora }) {
			var b = Button(choose, p == SocialPlatformType.Zalvora ? "Guest" : p.ToString(), null, null).gameObject;
			Text(b, "Label", p == SocialPlatformType.Zalvora ? "*Guest*" : "Game Center");
			b.AddComponent<SelectPlatformButton>().PlatformId = (int)p;
		}
		parent.DefaultScreen = choose;

		fb.AskPermission = Obj("Facebook Name", go);
		Text(fb.AskPermission, "Question", "*UseFacebookName*");
		Text(Button(fb.AskPermission, "Yes", fb, "AllowUsername").gameObject, "Label", "*Yes*");
		Text(Button(fb.AskPermission, "No", fb, "GetUsername").gameObject, "Label", "*No*");
		fb.UserNameInput = Obj("Facebook Nickname", go);
		Text(fb.UserNameInput, "Hint", "*TypeNickNameHere*");
		fb.Name = AcField(fb.UserNameInput, fb, "UsernameTyped", null);
		zal.UserNameInput = Obj("Zalvora Nickname", go);
		zal.Name = AcField(zal.UserNameInput, zal, "UsernameTyped", "*TypeNickNameHere*");
		fb.TypeEmail = Obj("Type Email", go);
		fb.Email = Label(fb.TypeEmail, "Email", "");
		fb.WaitForConnectionScreen = Obj("Wait", go);
		Text(fb.WaitForConnectionScreen, "Label", "*Connecting*");
		Button(fb.WaitForConnectionScreen, "Continue", fb, "LoginSuccessful");
		parent.BackButton = Button(go, "Back", parent, "BackButtonClick").gameObject;
		foreach (var hidden in new[] { fb.AskPermission, fb.UserNameInput, zal.UserNameInput, fb.TypeEmail, fb.WaitForConnectionScreen, parent.BackButton }) {
			hidden.SetActive(false);
		}
		return parent;
	}

	// The settings screen: tabs (TabButton, each showing its BarScript), a back button; SettingsBinding is what the menu's button opens.
	static SettingsBinding AcSettingsScreen(GameObject ui, MenuManager menu)
	{
		var go = Obj("Settings Screen", ui, typeof(UIPanel));
		var screen = go.AddComponent<SettingsScreen>();
		var fade = Tween<TweenAlpha>(go, 0.3f);
		fade.from = 0;
		screen.Tweens = new UITweener[] { fade };
		Text(go, "Title", "*Settings*");
		var back = Button(go, "Back", null, null).gameObject;
		Text(back, "Label", "*Back*");
		back.AddComponent<PreviousScreenButton>();
		screen.HighlightSpring = Add<SpringPosition>(go, "Highlight");
		screen.HighlightSpring.enabled = false;
		screen.LeftPanelCollider = Add<BoxCollider>(go, "Left Panel");
		screen.RightPanelCollider = Add<BoxCollider>(go, "Right Panel");
		screen.LeftPanelCollider.enabled = screen.RightPanelCollider.enabled = false;
		var tabs = Obj("Tabs", go);

		// The tab order is the one SettingsScreen and SettingsBinding know: the help (with the offline help) is the fourth.
		var audio = AcTab<AudioBarScript>(tabs, go, screen, "Sound");
		audio.MusicSlider = AcSlider(audio.gameObject, "Music", audio, "OnMusicSliderChange");
		audio.MusicPercent = Label(audio.gameObject, "Music Percent", "");
		audio.MusicVolumeIndicator = audio.MusicSlider.gameObject.AddComponent<OnPressPlaySound>();
		audio.MusicToggle = AcToggle(audio.gameObject, "Music On");
		audio.SoundSlider = AcSlider(audio.gameObject, "Effects", audio, "OnSoundSliderChange");
		audio.SoundPercent = Label(audio.gameObject, "Effects Percent", "");
		audio.SoundVolumeIndicator = audio.SoundSlider.gameObject.AddComponent<OnPressPlaySound>();
		audio.SoundToggle = AcToggle(audio.gameObject, "Effects On");

		var control = AcTab<ControlBarScript>(tabs, go, screen, "Controls");
		var c = control.gameObject;
		var tap = Button(c, "Tap", control, "TapButton");
		Text(tap.gameObject, "Label", "*Tap*");
		var tilt = Button(c, "Tilt", control, "TiltButton");
		Text(tilt.gameObject, "Label", "*Tilt*");
		Set(control, "LeftSelector", Sprite(c, "Left Selector", "Selector"));
		Set(control, "RightSelector", Sprite(c, "Right Selector", "Selector"));
		Set(control, "SelectorBase", Sprite(c, "Selector Base", "SelectorBase"));
		Set(control, "TapWidget", Text(c, "Tap Hint", "*TapHint*"));
		Set(control, "TiltWidget", Text(c, "Tilt Hint", "*TiltHint*"));
		Set(control, "TapColorTween", AcColorTween(tap.gameObject));
		Set(control, "TiltColorTween", AcColorTween(tilt.gameObject));
		var sens = AcSlider(c, "Sensitivity", null, null);
		var clamp = sens.gameObject.AddComponent<ToggleValueClamper>();
		clamp.Max = 1;
		clamp.Slider = sens;
		EventDelegate.Add(sens.onChange, new EventDelegate(clamp, "Clamp"));
		EventDelegate.Add(sens.onChange, new EventDelegate(control, "OnSensitivityChange"));
		Set(control, "SensSlider", sens);
		Set(control, "SensSliderValueClamper", clamp);
		Set(control, "MagnetToggle", AcToggle(c, "Magneto"));

		var language = AcTab<LanguageBarScript>(tabs, go, screen, "Language");
		foreach (var lang in AcLanguages) {
			var b = Button(language.gameObject, lang, null, null, lang).gameObject;
			var light = Tween<TweenColor>(Sprite(b, "Light", "Light").gameObject, 0.5f);
			var pulse = b.AddComponent<PulseLight>();
			Set(pulse, "pulseTween", light);
			Set(pulse, "From", new Color(1, 1, 1, 0.6f));
			Set(pulse, "To", Color.white);
			Set(pulse, "Disabled", new Color(1, 1, 1, 0));
			light.value = new Color(1, 1, 1, 0);
			Set(Set(b.AddComponent<LanguageSelectButton>(), "LanguageValue", lang), "pulseLight", pulse);
		}

		AcHelpBar(AcTab<HelpBarScript>(tabs, go, screen, "Help"));
		var account = AcTab<SocialPlatformBarScript>(tabs, go, screen, "Account");
		AcAccountBar(account, go, screen);

		screen.Buttons = tabs.GetComponentsInChildren<TabButton>(true);
		screen.ActiveTab = screen.Buttons[0];
		var binding = go.AddComponent<SettingsBinding>();
		Set(binding, "Buttons", new SettingsButton[0]);
		// Its blockers hold input while the screen opens: the menu's input blocker, which MenuManager releases after the change.
		Set(binding, "Blockers", menu != null && menu.InputBlocker != null ? new[] { menu.InputBlocker } : new BoxCollider[0]);
		binding.HighlightSpring = screen.HighlightSpring;
		binding.Tweens = screen.Tweens;
		return binding;
	}

	// A tab: the button (TabButton, its colour tween) and its bar, which fades out when left and slides in when chosen.
	static T AcTab<T>(GameObject tabs, GameObject screen, SettingsScreen owner, string name) where T : BarScript
	{
		var button = Button(tabs, name, null, null);
		Text(button.gameObject, "Label", "*" + name + "*");
		var tab = button.gameObject.AddComponent<TabButton>();
		tab.Owner = owner;
		tab.ColorTween = AcColorTween(button.gameObject);
		var bar = Obj(name + " Bar", screen, typeof(UIWidget));
		tab.Barscript = bar.AddComponent<T>();
		tab.AlphaTween = Tween<TweenAlpha>(bar, 0.2f);
		tab.AlphaTween.to = 0;
		tab.MoveTween = Tween<TweenPosition>(bar, 0.2f);
		tab.MoveTween.from = new Vector3(40, 0, 0);
		bar.SetActive(false);
		return (T)tab.Barscript;
	}

	// The help tab: the support line (version, server), topic buttons scrolling to their entry, the info icons.
	static void AcHelpBar(HelpBarScript help)
	{
		var h = help.gameObject;
		var support = Label(h, "Support", "").gameObject.AddComponent<HelpSupportDisplay>();
		Set(support, "VersionLocalizationKey", "*Version*");
		Set(support, "ServerAddressLocalizationKey", "*Server*");
		// The game's page, the one the like popup opens.
		var page = Button(h, "Facebook Page", null, null, "Facebook");
		page.gameObject.AddComponent<OpenURL>().URLToOpen = "https://m.facebook.com/meldenorltd";
		var view = Obj("Scroll View", h, typeof(UIPanel), typeof(UIScrollView));
		var table = Add<UITable>(view, "Table");
		var topics = new[] { "Controls", "Offline", "Account" };
		var labels = new UILabel[topics.Length];
		for (int i = 0; i < topics.Length; i++) {
			labels[i] = Text(table.gameObject, "Entry " + (i + 1), "*Help" + topics[i] + "*");
			var resizer = labels[i].gameObject.AddComponent<HelpTextResizer>();
			Set(resizer, "helpLabel", labels[i]);
			resizer.MinHeight = 120;
			int n = i + 1;
			var topic = Button(h, "Topic " + n, null, null);
			Text(topic.gameObject, "Label", "*Help" + topics[i] + "Title*");
			EventDelegate.Add(topic.onClick, () => help.ShowNthElement(n));
		}
		Set(help, "_scrollView", view.GetComponent<UIScrollView>());
		Set(help, "_scrollViewPanel", view.GetComponent<UIPanel>());
		Set(help, "_table", table);
		Set(help, "_labels", labels);

		var text = Obj("Help Text", h).AddComponent<HelpTextContainerBinding>();
		text.BindedPanel = Tween<TweenPosition>(text.gameObject, 0.3f);
		text.label = Text(text.gameObject, "Text", "");
		text.text = text.label.GetComponent<UILocalize>();
		text.title = Text(text.gameObject, "Title", "").GetComponent<UILocalize>();

		var info = Obj("Info", h);
		foreach (SugoItem item in Enum.GetValues(typeof(SugoItem))) {
			if (item != SugoItem.None) {
				var icon = Sprite(info, item.ToString(), item.ToString());
				Collider(icon.gameObject);
				icon.gameObject.AddComponent<SugoCollider>().thisItem = item;
			}
		}
	}

	// The account tab: the platform selector (Facebook left, Game Center middle, Zalvora right), the nicknames, the missing-nickname popup.
	static void AcAccountBar(SocialPlatformBarScript bar, GameObject screen, SettingsScreen owner)
	{
		var a = bar.gameObject;
		Set(bar, "Owner", owner);
		Text(Button(a, "Facebook", bar, "FacebookButton").gameObject, "Label", "Facebook");
		Set(bar, "GameCenterTab", Button(a, "GameCenter", bar, "GameCenterButton", "Game Center").gameObject);
		Text(Button(a, "Zalvora", bar, "ZalvoraButton").gameObject, "Label", "Zalvora");
		foreach (var s in new[] { "LeftSelector", "MiddleSelector", "RightSelector", "SelectorBaseSides", "SelectorBaseMiddle" }) {
			Set(bar, s, Sprite(a, s, s.StartsWith("SelectorBase") ? "SelectorBase" : "Selector"));
		}
		var fb = Add<UIWidget>(a, "Facebook Widget");
		Set(bar, "FacebookWidget", fb);
		Text(fb.gameObject, "Use Name", "*UseFacebookName*");
		Set(bar, "EnableNameToggle", AcToggle(fb.gameObject, "Use Facebook Name"));
		var nick = Obj("Facebook Nickname", fb.gameObject);
		Set(bar, "FacebookNickNameGameObject", nick);
		Set(bar, "FacebookNickNameLabel", AcField(nick, bar, "NickNameButton", null));
		Set(bar, "GameCenterWidget", Add<UIWidget>(a, "GameCenter Widget"));
		var zal = Add<UIWidget>(a, "Zalvora Widget");
		Set(bar, "ZalvoraWidget", zal);
		Set(bar, "ZalvoraNickNameLabel", AcField(zal.gameObject, bar, "ZalvoraNickNameOkButton", null));

		var popup = Obj("Nickname Popup", a);
		Text(popup, "Message", "*NickNameMissing*");
		Text(Button(popup, "Skip", bar, "SkipNickNameButton").gameObject, "Label", "*Skip*");
		Text(Button(popup, "Add", bar, "AddNickNameButton").gameObject, "Label", "*AddNickName*");
		popup.SetActive(false);
		Set(bar, "PopupGameObject", popup);
		// In front of the screen's back button while the nickname is missing.
		var blocker = Button(screen, "Back Blocker", bar, "BackButtonPressedMethod");
		blocker.gameObject.SetActive(false);
		Set(bar, "BackButtonCollider", blocker.gameObject);
	}

	// A text field and its OK button (Enter does the same). The label is the input's default text: a localized prompt (made first, so that
	// it is localized by then), or else what the label holds when the input starts.
	static UILabel AcField(GameObject parent, MonoBehaviour target, string method, string prompt)
	{
		var go = Obj("Nickname", parent);
		var label = prompt != null ? Text(go, "Label", prompt) : Label(go, "Label", "");
		var input = go.AddComponent<UIInput>();
		input.label = label;
		input.characterLimit = 16;
		Collider(go);
		EventDelegate.Add(input.onSubmit, new EventDelegate(target, method));
		Text(Button(parent, "OK", target, method).gameObject, "Label", "OK");
		return label;
	}

	// A slider with its skin (ends and middle); onChange calls target.method.
	static UISlider AcSlider(GameObject parent, string name, MonoBehaviour target, string method)
	{
		var go = Obj(name, parent);
		Text(go, "Label", "*" + name + "*");
		var skin = go.AddComponent<SliderSkin>();
		skin.LeftSide = Sprite(go, "Left", "SliderLeft");
		skin.Middle = Sprite(go, "Middle", "SliderMiddle").gameObject;
		skin.RightSide = Sprite(go, "Right", "SliderRight");
		skin.MiddleWidth = 180;
		var slider = go.AddComponent<UISlider>();
		slider.foregroundWidget = Sprite(go, "Fill", "SliderFill");
		skin.Slider = slider;
		Collider(go);
		if (target != null) {
			EventDelegate.Add(slider.onChange, new EventDelegate(target, method));
		}
		return slider;
	}

	// An on/off switch: a two-state slider whose thumb flips on a tap; a wider collider beside it hands its presses on.
	static SliderToggleThumb AcToggle(GameObject parent, string name)
	{
		var go = Obj(name, parent);
		var slider = go.AddComponent<UISlider>();
		slider.thumb = Sprite(go, "Thumb", "ToggleThumb").transform;
		Collider(go);
		var thumb = Set(go.AddComponent<SliderToggleThumb>(), "Slider", slider);
		thumb.Max = 1;
		thumb.Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		var area = Obj(name + " Area", parent, typeof(BoxCollider));
		Set(area.AddComponent<SliderToggleColliderExtender>(), "Thumb", thumb);
		return thumb;
	}


	static TweenColor AcColorTween(GameObject go)
	{
		var t = Tween<TweenColor>(go, 0.2f);
		t.from = new Color(0.5f, 0.5f, 0.5f);
		return t;
	}
}
