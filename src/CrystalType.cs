/// <summary>
/// A crystal pack's kind, kept in the item's parameter.
/// </summary>
public enum CrystalType
{
	Basic
}
