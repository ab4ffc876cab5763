/*
 * Heat-based limiter: each use adds ValueGainPerUse, heat drains at ValueLossOverTime per second
 * while the music plays, and reaching Threshold locks the addon until the heat is back at exactly
 * 0.
 */
using System;
using UnityEngine;

public class OverheatLimit : AddonLimiter
{
	public float Threshold;
	
	public float ValueGainPerUse;
	
	public float ValueLossOverTime;
	
	bool _overheated;
	
	float _value;
	
	float _lastTimeChecked;

	float MaxValue;

	/// <summary>
	/// MaxValue is fixed here from the serialized values, e.g. Threshold 10 and gain 4 give 14;
	/// after three uses _value is 12, so the addon is overheated and Progress shows 12/14.
	/// </summary>
	void Awake()
	{
		MaxValue = Threshold + ValueGainPerUse;
	}

	public override bool IsAvailable()
	{
		ProcessOverheat();
		if (!_overheated) {
			return true;
		}
		return false;
	}
	
	public override void AddonUsed()
	{
		_value += ValueGainPerUse;
	}

	public override float Progress()
	{
		ProcessOverheat();
		return Mathf.InverseLerp(0, MaxValue, _value);
	}

	void ProcessOverheat()
	{
		// While the music is stopped, only the timestamp moves, so paused time is never counted as
		// cooling.
		if (!AudioSourcePlus.Current.isPlaying)
		{
			_lastTimeChecked = Time.timeSinceLevelLoad;
			return;
		}
		_value = Mathf.Clamp(_value - ValueLossOverTime * (Time.timeSinceLevelLoad - _lastTimeChecked), 0, MaxValue);
		_lastTimeChecked = Time.timeSinceLevelLoad;
		if(_value >= Threshold) {
			_overheated = true;
		}
		else if (_overheated && _value == 0)
		{
			_overheated = false;
		}
	}
}
