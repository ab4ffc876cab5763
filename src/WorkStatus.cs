/// <summary>
/// Life cycle of a Work, after TaskStatus. A work that is never started keeps the default value,
/// so WaitingToRun shares it with Created: such a work still reads as Created, and MarkComplete
/// turns it into RanToCompletion so its Result can be read.
/// </summary>
internal enum WorkStatus
{
	Created = 0,
	WaitingToRun = Created,
	Running,
	RanToCompletion,
	Canceling,
	Canceled,
	Faulted,
	Halted
}
