namespace Extentions
{
	/// <summary>
	/// Which half of the screen a block of input covers.
	/// </summary>
	public enum BlockType
	{
		Left,
		Right,
		Both
	}
}
