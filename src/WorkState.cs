/// <summary>
/// What the interpreter's enumerator produced on its last step.
/// </summary>
internal enum WorkState
{
	// null was yielded
	Yield,
	// a WorkInstruction or a Work was yielded
	Instruction,
	// anything else was yielded
	Object,
	// MoveNext returned false
	Finished
}
