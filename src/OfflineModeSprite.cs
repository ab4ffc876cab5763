using MeldeNor.Networking;
using UnityEngine;

/// <summary>
/// The offline-mode mark. A tap opens the settings on the offline help, unless a tutorial hint has
/// turned that off.
/// </summary>
class OfflineModeSprite : MonoBehaviour
{
	public bool GoToSettings = true;

	void Start()
	{
		NetworkController.SubsribeMethod(HandleNetworkStatusChange);
	}

	void OnDestroy()
	{
		NetworkController.RemoveMethod(HandleNetworkStatusChange);
	}

	// Shown only while the game is not Online.
	void HandleNetworkStatusChange()
	{
		gameObject.SetActive(NetworkController.Current.Status != NetworkStatus.Online);
	}

	void OnClick()
	{
		if (!GoToSettings) {
			return;
		}
		SettingsBinding.ShouldGoToOfflineHelp = true;
		Work.Do(MenuManager.Current.ChangeScreen(MenuManager.Current.Screens.Settings), true);
	}
}
