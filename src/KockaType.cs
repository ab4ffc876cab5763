/// <summary>
/// The kind of a cube: Jo is good, Gonosz is bad.
/// </summary>
public enum KockaType
{
	None,
	Jo,
	Gonosz
}
