// Stand-in for the Unity engine's Input (keys, mouse, touches, accelerometer, gyroscope; fed by the host) and TouchScreenKeyboard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds only some of Unity's key codes.
	/// </summary>
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public class Gyroscope
	{
		internal Vector3 gravityValue;
		internal Quaternion attitudeValue = Quaternion.identity;
		public bool enabled { get; set; }
		// Zero while the gyroscope is off, as on a device.
		public Vector3 gravity { get { return enabled ? gravityValue : Vector3.zero; } }
		public Quaternion attitude { get { return enabled ? attitudeValue : Quaternion.identity; } }
	}

	public class TouchScreenKeyboard
	{
		public static bool hideInput { get; set; }
	}

	public static class Input
	{
		static readonly object gate = new object();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), nextDown = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>(), release = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static bool mouse, mouseWas, nextMouse;
		static Vector2 mousePos, nextMousePos;
		static Touch[] touchList = new Touch[0];

		public static Vector3 acceleration { get; internal set; }
		public static Gyroscope gyro { get; } = new Gyroscope();
		public static bool multiTouchEnabled { get; set; } = true;

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(Key(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Key(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Key(name)); }
		/// <summary>
		/// An unknown name gives KeyCode.None and so false, where Unity throws an
		/// ArgumentException. Unity's arrow names "up", "down", "left" and "right" do not parse
		/// here.
		/// </summary>
		static KeyCode Key(string name)
		{
			KeyCode k;
			if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			return Enum.TryParse(name.Replace(" ", ""), true, out k) ? k : KeyCode.None;
		}

		/// <summary>
		/// Only button 0 is reported, while Unity also reports the right (1) and middle (2)
		/// buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouse; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouse && !mouseWas; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !mouse && mouseWas; }
		public static Vector3 mousePosition { get { return new Vector3(mousePos.x, mousePos.y, 0f); } }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }

		internal static void SetKey(KeyCode key, bool isDown)
		{
			lock (gate) {
				if (isDown && held.Add(key)) nextDown.Add(key);
				else if (!isDown && held.Remove(key)) nextUp.Add(key);
			}
		}
		internal static void Press(KeyCode key)
		{
			lock (gate) {
				SetKey(key, true);
				release.Add(key);
			}
		}
		internal static void SetMouse(Vector2 position, bool isDown)
		{
			lock (gate) {
				nextMousePos = position;
				nextMouse = isDown;
			}
		}

		internal static void BeginFrame()
		{
			lock (gate) {
				foreach (var k in down) if (release.Remove(k) && held.Remove(k)) nextUp.Add(k);
				down = new HashSet<KeyCode>(nextDown);
				up = new HashSet<KeyCode>(nextUp);
				nextDown.Clear();
				nextUp.Clear();
				var last = mousePos;
				mouseWas = mouse;
				mouse = nextMouse;
				mousePos = nextMousePos;
				// The mouse stands in for a single touch, with fingerId 0. Unity does not turn a
				// desktop mouse into touches.
				if (!mouse && !mouseWas) {
					touchList = new Touch[0];
					return;
				}
				bool moved = mousePos.x != last.x || mousePos.y != last.y;
				var phase = !mouseWas ? TouchPhase.Began : !mouse ? TouchPhase.Ended : moved ? TouchPhase.Moved : TouchPhase.Stationary;
				var delta = phase == TouchPhase.Began ? new Vector2(0f, 0f) : new Vector2(mousePos.x - last.x, mousePos.y - last.y);
				touchList = new[] { new Touch { position = mousePos, deltaPosition = delta, deltaTime = Time.unscaledDeltaTime, tapCount = 1, phase = phase } };
			}
		}
		internal static void Reset()
		{
			lock (gate) {
				held.Clear();
				nextDown.Clear();
				nextUp.Clear();
				release.Clear();
				down.Clear();
				up.Clear();
				mouse = mouseWas = nextMouse = false;
				touchList = new Touch[0];
				acceleration = Vector3.zero;
				gyro.enabled = false;
				gyro.gravityValue = Vector3.zero;
				gyro.attitudeValue = Quaternion.identity;
			}
		}
	}
}
