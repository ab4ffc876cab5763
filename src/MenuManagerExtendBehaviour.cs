using System.Collections;
using UnityEngine;

/// <summary>
/// The menu scene's companion of MenuManager. Other scenes set one of the Open flags before they
/// load the menu; once the menu has opened its start screen, the flagged screen is opened.
/// </summary>
class MenuManagerExtend : MonoBehaviour
{
	public static MenuManagerExtend Current;

	public static bool OpenStore;
	public static bool OpenToplist;
	public static bool OpenPicker;

	/// <summary>
	/// The 3D camera of the menu, switched on by popups that show models.
	/// </summary>
	public Camera PerspectiveCamera;
	/// <summary>
	/// Shown for players without a profile picture.
	/// </summary>
	public Texture2D NoUserImage;

	void Awake()
	{
		Current = this;
	}

	void OnDestroy()
	{
		Current = null;
	}

	IEnumerator Start()
	{
		var screens = MenuManager.Current.Screens;
		// Store wins over toplist, toplist over picker.
		var target = OpenStore ? screens.Store : OpenToplist ? screens.Toplist : OpenPicker ? screens.Picker : null;
		OpenStore = OpenToplist = OpenPicker = false;
		if (target == null) {
			yield break;
		}
		// Opened after the start screen, so "back" returns to it.
		while (MenuManager.Current.ActiveScreen == null) {
			yield return null;
		}
		Work.Do(MenuManager.Current.ChangeScreen(target), true);
	}
}
