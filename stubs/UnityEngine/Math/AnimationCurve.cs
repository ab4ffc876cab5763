// Stand-in for the Unity engine's AnimationCurve and Keyframe (cubic Hermite curves; WrapMode is in Assets/Animation.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keyframes here carry no tangent weights, so every curve is evaluated as plain Hermite, while
	/// Unity also supports weighted tangents.
	/// </summary>
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		readonly List<Keyframe> m_Keys = new List<Keyframe>();

		public WrapMode preWrapMode = WrapMode.ClampForever;
		public WrapMode postWrapMode = WrapMode.ClampForever;

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set {
				m_Keys.Clear();
				if (value != null) m_Keys.AddRange(value);
				m_Keys.Sort((p, q) => p.time.CompareTo(q.time));
			}
		}

		public int length => m_Keys.Count;
		public Keyframe this[int index] => m_Keys[index];

		public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
		{
			float s = t1 != t0 ? (v1 - v0) / (t1 - t0) : 0f;
			return new AnimationCurve(new Keyframe(t0, v0, 0f, s), new Keyframe(t1, v1, s, 0f));
		}

		public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) =>
			new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));

		// Returns the new key's index, or -1 when a key already sits at that time.
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
			if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
			m_Keys.Insert(i, key);
			return i;
		}

		// The new key gets a smooth tangent: the slope between its neighbours (or to its one neighbour).
		public int AddKey(float time, float value)
		{
			int i = AddKey(new Keyframe(time, value));
			if (i < 0) return i;
			Keyframe k = m_Keys[i];
			Keyframe p = i > 0 ? m_Keys[i - 1] : k, n = i < m_Keys.Count - 1 ? m_Keys[i + 1] : k;
			float s = n.time != p.time ? (n.value - p.value) / (n.time - p.time) : 0f;
			k.inTangent = k.outTangent = s;
			m_Keys[i] = k;
			return i;
		}

		public int MoveKey(int index, Keyframe key)
		{
			Keyframe old = m_Keys[index];
			m_Keys.RemoveAt(index);
			int i = AddKey(key);
			if (i < 0) {
				m_Keys.Insert(index, old);
				return index;
			}
			return i;
		}

		public void RemoveKey(int index) { m_Keys.RemoveAt(index); }

		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0) return 0f;
			if (n == 1) return m_Keys[0].value;
			float t0 = m_Keys[0].time, t1 = m_Keys[n - 1].time;
			if (time < t0) time = Wrap(time, t0, t1, preWrapMode);
			else if (time > t1) time = Wrap(time, t0, t1, postWrapMode);
			if (time <= t0) return m_Keys[0].value;
			if (time >= t1) return m_Keys[n - 1].value;
			int lo = 0, hi = n - 1;
			while (hi - lo > 1) {
				int mid = (lo + hi) >> 1;
				if (m_Keys[mid].time <= time) lo = mid;
				else hi = mid;
			}
			return Hermite(m_Keys[lo], m_Keys[hi], time);
		}

		static float Wrap(float time, float t0, float t1, WrapMode mode)
		{
			float len = t1 - t0;
			if (mode == WrapMode.Loop) return t0 + Mathf.Repeat(time - t0, len);
			if (mode == WrapMode.PingPong) return t0 + len - Math.Abs(Mathf.Repeat(time - t0, len * 2f) - len);
			return Mathf.Clamp(time, t0, t1);
		}

		static float Hermite(Keyframe a, Keyframe b, float time)
		{
			float dt = b.time - a.time;
			float m0 = a.outTangent * dt, m1 = b.inTangent * dt;
			if (float.IsInfinity(m0) || float.IsInfinity(m1)) return a.value;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * m1;
		}
	}
}
