/// <summary>
/// Saved as an int; 0, the default, is Tap.
/// </summary>
public enum ControlMode
{
	Tap,
	Tilt,
	Swipe
}
