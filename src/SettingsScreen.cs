/// <summary>
/// The settings screen's tabs. Tab presses go through the account bar (SocialPlatformBarScript),
/// which may hold them back while its nickname is unfinished and later opens them here.
/// </summary>
class SettingsScreen : TabScreen
{
	/// <summary>
	/// The help tab, where the offline help is; the tab order is the one SettingsBinding uses.
	/// </summary>
	private const int OfflineHelpTab = 3;

	private bool _opening;

	public void OpenTabByButton(TabButton button)
	{
		_opening = true;
		button.OnClick();
		_opening = false;
	}

	public override bool OnTabButtonPress(TabButton pressedButton)
	{
		if (!_opening && SocialPlatformBarScript.Current != null) {
			SocialPlatformBarScript.Current.SettingsButtonPushed(pressedButton);
			return false;
		}
		return base.OnTabButtonPress(pressedButton);
	}

	protected override void HandleOpen()
	{
		if (SettingsBinding.ShouldGoToOfflineHelp && Buttons.Length > OfflineHelpTab) {
			SettingsBinding.ShouldGoToOfflineHelp = false;
			SetActiveTabByIndex(OfflineHelpTab);
		}
		base.HandleOpen();
	}
}
