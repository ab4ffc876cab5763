using UnityEngine;

/// <summary>
/// Settings of the music analysis that MusicData, MusicAnalyzer and RunwayData read.
/// </summary>
class MusicDataManager : MonoBehaviour
{
	public static MusicDataManager Current;

	/// <summary>
	/// Hands the loudness data to MusicData's export after an analysis.
	/// </summary>
	public bool ExportData;

	/// <summary>
	/// Track distance between the points put into the collision octree.
	/// </summary>
	public float CollisionSampleRate = 20f;

	void Awake()
	{
		Current = this;
	}

	void OnDestroy()
	{
		if (Current == this) {
			Current = null;
		}
	}
}
