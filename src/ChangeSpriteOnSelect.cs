using UnityEngine;

/// <summary>
/// Swaps the sprite while the search input is selected (NGUI OnSelect); Submit puts the normal one
/// back when the search is cleared.
/// </summary>
class ChangeSpriteOnSelect : MonoBehaviour
{
	public UISprite Sprite;
	public string NormalSprite;
	public string SelectedSprite;

	void OnSelect(bool isSelected)
	{
		if (isSelected) {
			Sprite.spriteName = SelectedSprite;
		}
	}

	public void Submit()
	{
		Sprite.spriteName = NormalSprite;
	}
}
