// Stand-in for the Android side of the Unity player: UnityPlayer.currentActivity and the parts of the activity src asks for.
using System;

namespace Device
{
	[JavaClass("com.unity3d.player.UnityPlayer")]
	public class UnityPlayer
	{
		public static readonly Activity currentActivity = new Activity();
	}

	public class Activity
	{
		public const string PackageName = "com.meldenor.zalvora";
		// Derived from the game's GameVersion 1208 (Cache3.cs); the real manifest is not in the sources.
		public const string VersionName = "1.2.08";

		readonly ContentResolver _resolver = new ContentResolver();
		readonly PackageManager _packageManager = new PackageManager();

		public ContentResolver getContentResolver()
		{
			return _resolver;
		}

		public string getPackageName()
		{
			return PackageName;
		}

		public PackageManager getPackageManager()
		{
			return _packageManager;
		}
	}

	// The media library behind it is MusicRetriever's music folder.
	public class ContentResolver
	{
	}

	public class PackageManager
	{
		public PackageInfo getPackageInfo(string packageName, int flags)
		{
			if (packageName != Activity.PackageName)
				throw new InvalidOperationException("PackageManager.NameNotFoundException: " + packageName);
			return new PackageInfo { packageName = packageName, versionName = Activity.VersionName };
		}
	}

	public class PackageInfo
	{
		public string packageName;
		public string versionName;
	}
}
