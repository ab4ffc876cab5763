// Stand-in for the Google Play OBB downloader plugin: the expansion folder is the data folder and the main OBB is always present.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	public static string GetExpansionFilePath()
	{
		return Application.persistentDataPath;
	}

	// Creates an empty placeholder main.obb when the folder has none.
	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (expansionFilePath == null)
			return null;
		Directory.CreateDirectory(expansionFilePath);
		string path = Path.Combine(expansionFilePath, "main.obb");
		if (!File.Exists(path))
			File.WriteAllBytes(path, new byte[0]);
		return path;
	}

	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader: OBB fetch requested");
	}
}
