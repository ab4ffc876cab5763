using System.Collections;
using UnityEngine;

/// <summary>
/// The main menu: its button ring and its music, and the store badge once the store items are in.
/// </summary>
class MainMenu : MonoBehaviour
{
	public static MainMenu Current;

	public EllipseRotation rota;
	/// <summary>
	/// The menu music; Settings changes its volume and mute while the menu is up.
	/// </summary>
	public AudioSource BGM;
	/// <summary>
	/// The "new" badge of the store button; StoreScreen fades it out when the store opens.
	/// </summary>
	public TweenAlpha StoreBadge;

	void Awake()
	{
		Current = this;
		// Every menu load starts with the ring free to turn.
		menuRotationCollider.isLocked = false;
	}

	void OnDestroy()
	{
		Current = null;
	}

	// Each menu load may bring an offer or the like prompt (PopupScreenManager rolls and throttles).
	void Start()
	{
		PopupScreenManager.Current.CreatePopupAtMainMenu();
		if (BGM == null) {
			return;
		}
		BGM.volume = Settings.MusicVolume;
		BGM.mute = !Settings.MusicEnabled;
		if (!BGM.isPlaying) {
			BGM.Play();
		}
	}

	// A Work, not a coroutine: items may load while the main menu screen is closed (inactive).
	public void AfterItemsLoaded()
	{
		Work.Do(ShowStoreBadge());
	}

	/// <summary>
	/// AssetManager records this load's new item ids right after AfterItemsLoaded, so they are read a
	/// frame later. -1 is the "no new item" marker.
	/// </summary>
	IEnumerator ShowStoreBadge()
	{
		yield return null;
		var newItems = Settings.NewItemArray;
		StoreScreen.NewItemInStore = newItems != null && System.Array.Exists(newItems, id => id != -1);
		if (StoreScreen.NewItemInStore) {
			StoreBadge.Play(true);
		}
	}
}
