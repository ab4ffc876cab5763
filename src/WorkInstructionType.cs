/// <summary>
/// Kinds of work instruction; Exit is first, so it is the default value.
/// </summary>
internal enum WorkInstructionType
{
	Exit,
	Halt,
	Work,
	Fork,
	Join,
	Progress,
	Null
}
