using UnityEngine;

/// <summary>
/// A tab of the music picker. A tap shows the tracks of its filter; the active tab is highlighted.
/// </summary>
class PickerFilterButton : MonoBehaviour
{
	/// <summary>
	/// Saved as an int in prefs; Song (0) is the default tab.
	/// </summary>
	public enum FilterType
	{
		Song,
		Artist,
		Recent,
		Bundled
	}

	public FilterType Type;
	public TweenColor Tween;

	private static PickerFilterButton _highlighted;

	/// <summary>
	/// The search box restores the saved tab in its Awake, so this runs after it.
	/// </summary>
	void Start()
	{
		if (Type == MediaPickerSearchBox.FilterMode) {
			Highlight();
		}
	}

	void OnDestroy()
	{
		if (_highlighted == this) {
			_highlighted = null;
		}
	}

	void OnClick()
	{
		if (Type == MediaPickerSearchBox.FilterMode) {
			return;
		}
		PlayAudio.Current.Play(Sound.ClickSound);
		Highlight();
		PickerManager.Current.SetFilter(Type);
	}

	private void Highlight()
	{
		if (_highlighted != null) {
			_highlighted.Tween.Play(false);
		}
		_highlighted = this;
		Tween.Play(true);
	}
}
