/*
 * Cooldown limiter that is available once more than UseInterval seconds have passed since the last
 * use. Progress falls from 1 to 0, e.g. UseInterval 5 with 2 seconds elapsed gives 0.6.
 */
using UnityEngine;

/// <summary>
/// Limitálás addon-használathoz. Cooldown
/// </summary>
public class TimeLimit : AddonLimiter
{
	/// <summary>
	/// Milyen gyorsan használható újból.
	/// </summary>
	public float UseInterval;
	private float _lastTimeUsed = -999999f;

	public override bool IsAvailable()
	{
		if (Time.timeSinceLevelLoad - this._lastTimeUsed > this.UseInterval)
		{
			return true;
		}
		return false;
	}

	public override void AddonUsed()
	{
		_lastTimeUsed = Time.timeSinceLevelLoad;
	}

	public override float Progress()
	{
		// While the music is stopped, each Progress call shifts the last use forward by the frame
		// time, so the cooldown pauses.
		if (!AudioSourcePlus.Current.isPlaying)
		{
			_lastTimeUsed += Time.deltaTime;
		}
		return Mathf.Clamp01(Mathf.InverseLerp(UseInterval, 0, Time.timeSinceLevelLoad - _lastTimeUsed));
	}
}
