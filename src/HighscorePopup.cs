/// <summary>
/// Details of one toplist entry. Its DeleteGameButton is shown only on the local player's own game.
/// </summary>
internal class HighscorePopup : Popup
{
	public void Init(Highscore2 data)
	{
		Title.text = string.IsNullOrEmpty(data.UserName) && data.Player != null ? data.Player.userName : data.UserName;
		Message.text = string.Format("#{0}  {1}\n{2} - {3}\n{4:yyyy-MM-dd}", data.Position, data.Score, data.Track.Artist, data.Track.Title, data.Date);
		bool own = data.PlayerId == MusiLocalUser.LocalUser.id;
		foreach (PopupButton button in Buttons) {
			button.ParentPopup = this;
			var delete = button as DeleteGameButton;
			if (delete != null) {
				delete.SetData(data);
				delete.gameObject.SetActive(own);
			}
		}
	}
}
