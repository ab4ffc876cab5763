using UnityEngine;

/// <summary>
/// One entry of the ingame position feedback: the text to show and the percentage needed to reach it.
/// </summary>
public struct IngamePositionData {

	/// <summary>
	/// A struct constructor that sets auto-properties must chain to this() first, so the backing
	/// fields are assigned before the setters run.
	/// </summary>
	public IngamePositionData(string key, float percentage) : this() {
		Key = key;
		Percentage = percentage;
	}

	public string Key { get; private set; } //The text shown for this position

	public float Percentage { get; private set; } //The percentage from which this position is reached

} //IngamePositionData
