using UnityEngine;

/// <summary>
/// The "no results" notice of the toplist. It slides in and out with the rows: the tween sits on a
/// child, so a finished callback can destroy the notice through UITweener.current's parent.
/// </summary>
internal class NoResultTween : MonoBehaviour
{
	public TweenPosition Tween;
	/// <summary>
	/// How far off centre the notice starts or ends, e.g. the width of a row.
	/// </summary>
	public float Distance = 1000f;

	// Start and end x per index, in Distances: 0 enters from the right and 1 leaves to the left
	// (rows moving left); 2 leaves to the right and 3 enters from the left (rows moving right).
	static readonly float[,] Moves = { { 1f, 0f }, { 0f, -1f }, { 0f, 1f }, { -1f, 0f } };

	public void Play(int index, EventDelegate.Callback onFinished)
	{
		Vector3 p = Tween.transform.localPosition;
		Tween.from = new Vector3(Moves[index, 0] * Distance, p.y, p.z);
		Tween.to = new Vector3(Moves[index, 1] * Distance, p.y, p.z);
		if (onFinished != null) {
			EventDelegate.Add(Tween.onFinished, onFinished, true);
		}
		Tween.tweenFactor = 0f;
		Tween.Sample(0f, false);
		Tween.Play(true);
	}
}
