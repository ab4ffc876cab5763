/// <summary>
/// The build indexes of the scenes. None is the launcher, which no switch goes back to.
/// </summary>
public enum Scene
{
	None = 0,
	Menu = 1,
	Game = 2,
	Loading = 3
}
