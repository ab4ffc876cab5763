/// <summary>
/// Told by a VisibilitySignaller, passed as source, that what it watches became invisible.
/// </summary>
internal interface IVisibilityTarget
{
	void SignalInvisible(VisibilitySignaller source);
}
