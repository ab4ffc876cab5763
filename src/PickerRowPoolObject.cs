/// <summary>
/// A pooled row of the music picker.
/// </summary>
class PickerRowPoolObject : MonoPoolObject
{
	public TrackRowScript RowScript;

	/// <summary>
	/// Container names the rows in use by their place; a pooled row gives its name up.
	/// </summary>
	protected override void OnVirtualized()
	{
		name = "Pooled";
	}
}
