// Stand-in for Prime31's P31Prefs: typed preferences kept in UnityEngine.PlayerPrefs (dictionaries as JSON text).
using System.Collections;
using UnityEngine;

public static class P31Prefs
{
	public static bool hasKey(string key) { return PlayerPrefs.HasKey(key); }

	public static int getInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }

	public static void setInt(string key, int value) { PlayerPrefs.SetInt(key, value); }

	public static float getFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }

	public static void setFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }

	public static string getString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }

	public static void setString(string key, string value) { PlayerPrefs.SetString(key, value); }

	public static bool getBool(string key, bool defaultValue) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }

	public static void setBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

	public static Hashtable getDictionary(string key, Hashtable defaultValue)
	{
		Hashtable stored = PlayerPrefs.HasKey(key) ? MiniJSON.jsonDecode(PlayerPrefs.GetString(key, null)) as Hashtable : null;
		return stored ?? defaultValue;
	}

	public static void setDictionary(string key, IDictionary value) { PlayerPrefs.SetString(key, MiniJSON.jsonEncode(value)); }

	/// <summary>
	/// Only saves PlayerPrefs; on iOS, Prime31's P31Prefs synchronizes with iCloud key-value
	/// storage.
	/// </summary>
	public static void synchronize() { PlayerPrefs.Save(); }
}
