// Stand-in for NGUI's UITweener and the tweens src uses: they run over frames in Update and fire onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>
	/// NGUI's Method enum also has BounceIn and BounceOut, which this stub lacks, so only these
	/// four easings exist here.
	/// </summary>
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mStartTime, mLastTime;
	float mDirection = 1f;
	float mFactor;

	public float amountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * mDirection; } }

	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

	float now { get { return ignoreTimeScale ? Time.unscaledTime : Time.time; } }

	protected virtual void Start() { Update(); }

	protected virtual void OnDisable() { mStarted = false; }

	// Time is measured from the tween's own last step, so an extra call in the same frame does not advance it.
	protected virtual void Update()
	{
		float time = now;
		if (!mStarted) {
			mStarted = true;
			mStartTime = time + delay;
			mLastTime = time;
		}
		if (time < mStartTime) {
			mLastTime = time;
			return;
		}
		float delta = time - System.Math.Max(mLastTime, mStartTime);
		mLastTime = time;
		mFactor += amountPerDelta * delta;
		if (style == Style.Loop && (mFactor > 1f || mFactor < 0f)) {
			mFactor -= Mathf.Floor(mFactor);
		} else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f)) {
			mFactor = mFactor > 1f ? 1f - (mFactor - Mathf.Floor(mFactor)) : -mFactor - Mathf.Floor(-mFactor);
			mDirection = -mDirection;
		}
		if (style == Style.Once && (duration == 0f || (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f))) {
			mFactor = mDirection > 0f ? 1f : 0f;
			Sample(mFactor, true);
			enabled = false;
			Finish();
		} else {
			Sample(mFactor, false);
		}
	}

	// As in NGUI, a tween that finishes again inside its own onFinished (e.g. played back at its end) does not re-notify.
	void Finish()
	{
		if (current == this) {
			return;
		}
		UITweener before = current;
		current = this;
		try {
			EventDelegate.Execute(onFinished);
		} finally {
			current = before;
		}
	}

	public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }
	public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }
	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }
	public void RemoveOnFinished(EventDelegate del) { EventDelegate.Remove(onFinished, del); }

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		switch (method) {
		case Method.EaseIn:
			val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
			break;
		case Method.EaseOut:
			val = Mathf.Sin(0.5f * Mathf.PI * val);
			break;
		case Method.EaseInOut:
			// This EaseInOut is a cosine curve. NGUI's EaseInOut uses val - sin(2π·val)/2π
			// instead, so values in between differ: at a factor of 0.25 this gives about 0.146,
			// while NGUI gives about 0.091.
			val = 0.5f - 0.5f * Mathf.Cos(Mathf.PI * val);
			break;
		}
		// An empty curve (no keys) counts as linear, like NGUI's default curve.
		OnUpdate(animationCurve != null && animationCurve.length > 0 ? animationCurve.Evaluate(val) : val, isFinished);
	}

	public void Play() { Play(true); }
	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public virtual void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		if (!enabled) {
			enabled = true;
			mStarted = false;
		}
		Update();
	}

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void Toggle()
	{
		mDirection = mFactor > 0f ? -mDirection : 1f;
		enabled = true;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	UIRect mRect;

	UIRect rect
	{
		get {
			if (mRect == null) {
				mRect = GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>();
			}
			return mRect;
		}
	}

	public float value { get { return rect != null ? rect.alpha : 1f; } set { if (rect != null) rect.alpha = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color value
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : Color.white; }
		// Only a UIWidget is tinted here, and without one the setter does nothing. NGUI's
		// TweenColor also drives a Light or a renderer's material.
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }
}

public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;

	public int value
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.height : 0; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.height = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.RoundToInt(Mathf.Lerp(from, to, factor)); }
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Vector3.Lerp(from, to, factor); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Vector3.Lerp(from, to, factor); }
}

// Moves between two transforms' world positions and local scales (rotation is not tweened).
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;
	Vector3 mStartPos, mStartScale;
	bool mCached;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null) {
			return;
		}
		if (!mCached) {
			mCached = true;
			mStartPos = transform.position;
			mStartScale = transform.localScale;
		}
		transform.position = Vector3.Lerp(from != null ? from.position : mStartPos, to.position, factor);
		transform.localScale = Vector3.Lerp(from != null ? from.localScale : mStartScale, to.localScale, factor);
	}
}

// Stand-in for NGUI's SpringPosition: eases localPosition towards target each frame, then disables itself.
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPosition current;
	public Vector3 target;
	public float strength = 10f;
	public bool ignoreTimeScale;
	public OnFinished onFinished;
	float mLastTime = -1f;

	void OnEnable() { mLastTime = -1f; }

	void Update()
	{
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
		float delta = mLastTime < 0f ? 0f : time - mLastTime;
		mLastTime = time;
		Vector3 pos = transform.localPosition;
		pos = Vector3.Lerp(pos, target, 1f - (float)System.Math.Exp(-strength * delta));
		float dx = pos.x - target.x, dy = pos.y - target.y, dz = pos.z - target.z;
		// This stub stops at a fixed squared distance of 0.01. NGUI's SpringPosition instead takes
		// its threshold from the squared distance at the start times 0.001, so it scales with the
		// move.
		if (dx * dx + dy * dy + dz * dz < 0.01f) {
			pos = target;
			enabled = false;
			transform.localPosition = pos;
			current = this;
			if (onFinished != null) {
				onFinished();
			}
			current = null;
		} else {
			transform.localPosition = pos;
		}
	}
}
