/*
 * Component exposing the current playback time, read from AudioSourcePlus.Current.playTime, as a
 * distance and an index through MusicData.Current.Palya; its move, rotation and Unity callback
 * methods have empty bodies.
 */
using UnityEngine;

public class ZalvoraBehaviour : MonoBehaviour {

	/// <summary>
	/// 位置偏移量
	/// </summary>
	public Vector3 PositionOffset = Vector3.zero;
	/// <summary>
	/// 角度偏移量
	/// </summary>
	public Vector3 RotationOffset = Vector3.zero;

    public void MoveToTime(float time)
    {
    }

    public float Distance
    {
        get { return MusicData.Current.Palya.Time2Distance(AudioSourcePlus.Current.playTime); }
    }

    public void MoveToDistance(float time)
    {
    }

    public int Index
    {
        // Mathf.RoundToInt rounds halves to even, so an IndexF of 2.5 gives 2.
        get { return Mathf.RoundToInt(MusicData.Current.Palya.Time2Index(AudioSourcePlus.Current.playTime)); }
    }


    public float IndexF
    {
        get { return MusicData.Current.Palya.Time2Index(AudioSourcePlus.Current.playTime); }
    }

    public void UpdateRotation()
    {
    }

	void Start () {
		
	}
	
	void Update () {
		
	}
}
