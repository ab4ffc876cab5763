/// <summary>
/// How a pool disables its idle objects: the whole GameObject, or only the script.
/// </summary>
public enum DisableMode
{
	GameObject,
	Script
}
