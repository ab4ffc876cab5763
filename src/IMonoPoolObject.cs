/// <summary>
/// Hooks a pooled object implements for moving into and out of the virtualized state.
/// </summary>
internal interface IMonoPoolObject
{
	void VirtualizeObject();
	void DevirtualizeObject();
}
