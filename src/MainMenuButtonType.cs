/// <summary>
/// The buttons of the main menu's ring, by their index in EllipseRotation.Buttons.
/// </summary>
enum MainMenuButtonType
{
	SelectSong = 0,
	Store = 1,
	Toplist = 2,
	Settings = 3,
	Everyplay = 4
}
