/// <summary>
/// Easy, Normal and Hard are the indexes of the per-difficulty arrays and the numbers the server
/// uses. VeryEasy is a difficulty of its own.
/// </summary>
public enum Difficulty
{
	Easy = 0,
	Normal = 1,
	Hard = 2,
	VeryEasy = 3
}
