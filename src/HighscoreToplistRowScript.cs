using UnityEngine;

/// <summary>
/// One toplist row: place, name and score of a Highscore2. ToplistContainer colours Background for
/// the local player's row and slides the row with Tween.
/// </summary>
internal class HighscoreToplistRowScript : RowScript<Highscore2>
{
	public string PlayerId;
	public UISprite Background;
	public TweenPosition Tween;
	public UILabel PlaceLabel;
	public UILabel ScoreLabel;

	Color _background;

	void Awake()
	{
		_background = Background.color;
	}

	public override void SetProps(Highscore2 hs, Container c, int listIndex)
	{
		base.SetProps(hs, c, listIndex);
		// A reused row drops the own-row colour; the container sets it again if needed.
		Background.color = _background;
		PlayerId = hs.PlayerId;
		PlaceLabel.text = hs.Position.ToString();
		label.text = string.IsNullOrEmpty(hs.UserName) && hs.Player != null ? hs.Player.userName : hs.UserName;
		ScoreLabel.text = hs.Score.ToString();
	}
}
