// Stand-in for the Unity engine's Application, Time, Screen and Debug, driven by the host's frame loop.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		public static string persistentDataPath { get { return Engine.DataPath; } }
		// On Android the path of the APK; here a name inside the data folder.
		public static string dataPath { get { return Path.Combine(Engine.DataPath, "base.apk"); } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Fixed at Android in this stub, whereas Unity reports the platform the player actually
		/// runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return Engine.Language; } }
		public static NetworkReachability internetReachability { get { return Engine.Reachability; } }
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";

		public static void LoadLevel(int index) { Engine.RequestLoad(index); }
		public static void LoadLevel(string name) { Engine.RequestLoad(Engine.SceneIndex(name)); }
		public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLoadAsync(index); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoadAsync(Engine.SceneIndex(name)); }
		/// <summary>
		/// Only writes the URL to the log here; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Write("OpenURL " + url); }
		public static void Quit() { Engine.QuitRequested = true; }
	}

	public static class Time
	{
		static Stopwatch clock = Stopwatch.StartNew();
		static float scaledDelta;
		internal static float levelLoad, fixedAccum;
		internal static bool inFixed;

		public static float time { get; private set; }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : scaledDelta; } }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		public static float timeSinceLevelLoad { get { return time - levelLoad; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		internal static void Advance(float delta)
		{
			frameCount++;
			unscaledDeltaTime = delta;
			unscaledTime += delta;
			scaledDelta = delta * timeScale;
			time += scaledDelta;
		}
		internal static void Reset()
		{
			clock = Stopwatch.StartNew();
			time = unscaledTime = unscaledDeltaTime = scaledDelta = levelLoad = fixedAccum = 0f;
			frameCount = 0;
			timeScale = 1f;
			inFixed = false;
		}
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height are fixed at 1280 by 720 and the refresh rate at 60, unlike Unity,
		/// which reports the real screen.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
	}

	// Every message is one line on standard output; other threads may log too.
	public static class Debug
	{
		static readonly object gate = new object();

		public static bool isDebugBuild { get { return true; } }
		internal static void Write(string line)
		{
			line = line.TrimEnd().Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", " | ");
			lock (gate) Console.Out.WriteLine(line);
		}
		static string Text(object message) { return message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture); }

		public static void Log(object message) { Write(Text(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Write("Warning: " + Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write("Error: " + Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception)
		{
			var lines = exception.ToString().Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains("InvokeStub_"));
			Write("Exception: " + string.Join("\n", lines));
		}
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(CultureInfo.InvariantCulture, format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(CultureInfo.InvariantCulture, format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(CultureInfo.InvariantCulture, format, args)); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
		public static void Break() { }
	}
}
