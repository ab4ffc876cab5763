/// <summary>
/// A pooled row of the music picker.
/// </summary>
class PickerRowPoolObject : MonoPoolObject
{
	public TrackRowScript RowScript;
}
