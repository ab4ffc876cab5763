// Stand-in for the Unity engine's Mathf (float maths helpers).
using System;
using System.Linq;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public const float Epsilon = float.Epsilon;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;

		public static float Sin(float f) => MathF.Sin(f);
		public static float Cos(float f) => MathF.Cos(f);
		public static float Tan(float f) => MathF.Tan(f);
		public static float Asin(float f) => MathF.Asin(f);
		public static float Acos(float f) => MathF.Acos(f);
		public static float Atan(float f) => MathF.Atan(f);
		public static float Atan2(float y, float x) => MathF.Atan2(y, x);
		public static float Exp(float f) => MathF.Exp(f);
		public static float Log(float f) => MathF.Log(f);
		public static float Log(float f, float p) => MathF.Log(f, p);
		public static float Log10(float f) => MathF.Log10(f);
		public static float Sqrt(float f) => MathF.Sqrt(f);
		public static float Pow(float f, float p) => MathF.Pow(f, p);
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int i) => Math.Abs(i);
		public static float Sign(float f) => f >= 0f ? 1f : -1f;
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Min(params float[] v) => v.Length == 0 ? 0f : v.Min();
		public static int Min(params int[] v) => v.Length == 0 ? 0 : v.Min();
		public static float Max(params float[] v) => v.Length == 0 ? 0f : v.Max();
		public static int Max(params int[] v) => v.Length == 0 ? 0 : v.Max();
		public static float Round(float f) => MathF.Round(f);
		public static int RoundToInt(float f) => (int)MathF.Round(f);
		public static float Floor(float f) => MathF.Floor(f);
		public static int FloorToInt(float f) => (int)MathF.Floor(f);
		public static float Ceil(float f) => MathF.Ceiling(f);
		public static int CeilToInt(float f) => (int)MathF.Ceiling(f);

		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
		public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
		public static float Repeat(float t, float length) => Clamp(t - MathF.Floor(t / length) * length, 0f, length);
		public static float PingPong(float t, float length) => length - Math.Abs(Repeat(t, length * 2f) - length);
		public static float MoveTowards(float current, float target, float maxDelta) =>
			Math.Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;

		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			t = t * t * (3f - 2f * t);
			return to * t + from * (1f - t);
		}

		public static bool IsPowerOfTwo(int v) => v > 0 && (v & (v - 1)) == 0;
		public static int NextPowerOfTwo(int v) => v <= 0 ? 0 : (int)System.Numerics.BitOperations.RoundUpToPowerOf2((uint)v);

		public static int ClosestPowerOfTwo(int v)
		{
			int next = NextPowerOfTwo(v), prev = next >> 1;
			return v - prev < next - v ? prev : next;
		}

		public static float DeltaAngle(float current, float target)
		{
			float d = Repeat(target - current, 360f);
			return d > 180f ? d - 360f : d;
		}

		public static float LerpAngle(float a, float b, float t) => a + DeltaAngle(a, b) * Clamp01(t);

		public static bool Approximately(float a, float b) =>
			Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);

		public static float SmoothDamp(float current, float target, ref float velocity, float smoothTime) =>
			SmoothDamp(current, target, ref velocity, smoothTime, Infinity, Time.deltaTime);

		public static float SmoothDamp(float current, float target, ref float velocity, float smoothTime, float maxSpeed) =>
			SmoothDamp(current, target, ref velocity, smoothTime, maxSpeed, Time.deltaTime);

		// Critically damped spring: approaches target without overshoot, velocity carried between calls.
		public static float SmoothDamp(float current, float target, ref float velocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Math.Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime, x = omega * deltaTime;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float maxChange = maxSpeed * smoothTime;
			float change = Clamp(current - target, -maxChange, maxChange);
			float origTarget = target;
			target = current - change;
			float temp = (velocity + omega * change) * deltaTime;
			velocity = (velocity - omega * temp) * exp;
			float result = target + (change + temp) * exp;
			if (origTarget - current > 0f == result > origTarget) {
				result = origTarget;
				velocity = 0f;
			}
			return result;
		}

		public static float SmoothDampAngle(float current, float target, ref float velocity, float smoothTime) =>
			SmoothDamp(current, current + DeltaAngle(current, target), ref velocity, smoothTime, Infinity, Time.deltaTime);

		// 2D gradient noise on a fixed permutation, mapped to [0, 1].
		static readonly byte[] s_Perm = MakePerm();

		static byte[] MakePerm()
		{
			byte[] p = new byte[512];
			for (int i = 0; i < 256; i++) p[i] = (byte)i;
			uint seed = 2463534242u;
			for (int i = 255; i > 0; i--) {
				seed ^= seed << 13;
				seed ^= seed >> 17;
				seed ^= seed << 5;
				int j = (int)(seed % (uint)(i + 1));
				(p[i], p[j]) = (p[j], p[i]);
			}
			Array.Copy(p, 0, p, 256, 256);
			return p;
		}

		static float Grad(int h, float x, float y)
		{
			switch (h & 7) {
				case 0: return x + y;
				case 1: return -x + y;
				case 2: return x - y;
				case 3: return -x - y;
				case 4: return x;
				case 5: return -x;
				case 6: return y;
				default: return -y;
			}
		}

		static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

		public static float PerlinNoise(float x, float y)
		{
			float fx = MathF.Floor(x), fy = MathF.Floor(y);
			int xi = (int)fx & 255, yi = (int)fy & 255;
			x -= fx;
			y -= fy;
			float u = Fade(x), v = Fade(y);
			byte[] p = s_Perm;
			int a = p[xi] + yi, b = p[xi + 1] + yi;
			float n0 = LerpUnclamped(Grad(p[a], x, y), Grad(p[b], x - 1f, y), u);
			float n1 = LerpUnclamped(Grad(p[a + 1], x, y - 1f), Grad(p[b + 1], x - 1f, y - 1f), u);
			// The result is clamped to [0, 1] here, whereas Unity's noise can come out slightly
			// below 0 or above 1.
			return Clamp01(0.5f + 0.5f * LerpUnclamped(n0, n1, v));
		}
	}
}
