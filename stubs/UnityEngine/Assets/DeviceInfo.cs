// Stand-in for the Unity engine's QualitySettings and SystemInfo, describing the host machine.
using System;
using System.IO;

namespace UnityEngine
{
	public static class QualitySettings
	{
		static int _level = 2;

		public static string[] names = { "Low", "Medium", "High", "VeryHigh" };
		public static int vSyncCount = 1;
		public static int antiAliasing;

		public static int GetQualityLevel()
		{
			return _level;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
		{
			_level = Math.Clamp(index, 0, names.Length - 1);
		}
	}

	public static class SystemInfo
	{
		static string _id;

		public static string deviceModel { get { return string.IsNullOrEmpty(Environment.MachineName) ? "Host" : Environment.MachineName; } }
		public static string deviceName { get { return deviceModel; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
		/// <summary>
		/// The graphics device name, graphics memory size, gyroscope support and image-effect
		/// support are fixed values here; Unity reports what the running device has.
		/// </summary>
		public static string graphicsDeviceName { get { return "Stand-in renderer"; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static bool supportsGyroscope { get { return true; } }
		public static bool supportsImageEffects { get { return true; } }

		// A random id kept in the data folder, so it is stable for that folder.
		public static string deviceUniqueIdentifier
		{
			get {
				if (_id == null) {
					string path = Path.Combine(Application.persistentDataPath, "device_id.txt");
					try {
						_id = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
						if (_id.Length == 0) {
							_id = Guid.NewGuid().ToString("N");
							Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
							File.WriteAllText(path, _id);
						}
					} catch (IOException) {
						_id = Guid.NewGuid().ToString("N");
					}
				}
				return _id;
			}
		}
	}
}
