// Stand-in for NGUI's Localization: key lookup from a shipped Localization.csv / Localization.txt, else the key itself.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Localization
{
	// Indexing a missing key gives the key itself (one entry per language), so callers never see a missing-key exception.
	public class Table : Dictionary<string, string[]>
	{
		public new string[] this[string key]
		{
			get {
				string[] v;
				return TryGetValue(key, out v) ? v : new string[] { key };
			}
			set { base[key] = value; }
		}
	}

	public static Action onLocalize;
	static Table mDictionary;
	static string[] mLanguages;
	// The chosen language is kept in memory, as NGUI does: the game saves its own int under the same prefs key.
	static string mLanguage;

	public static Table dictionary { get { Load(); return mDictionary; } }

	public static string[] knownLanguages { get { Load(); return mLanguages; } }

	public static string language
	{
		get { return mLanguage ?? PlayerPrefs.GetString("Language", knownLanguages[0]); }
		set { SelectLanguage(value); }
	}

	static void Load()
	{
		if (mDictionary != null) {
			return;
		}
		mDictionary = new Table();
		mLanguages = new string[] { "English" };
		// Looked for next to the program, then in the data folder.
		foreach (string dir in new string[] { Path.Combine(AppContext.BaseDirectory, "Localization"), AppContext.BaseDirectory, Application.persistentDataPath }) {
			string csv = Path.Combine(dir ?? "", "Localization.csv"), txt = Path.Combine(dir ?? "", "Localization.txt");
			if (File.Exists(csv)) {
				LoadCsv(File.ReadAllLines(csv));
				return;
			}
			if (File.Exists(txt)) {
				foreach (string line in File.ReadAllLines(txt)) {
					int eq = line.IndexOf('=');
					if (eq > 0 && !line.StartsWith("//")) {
						mDictionary[line.Substring(0, eq).Trim()] = new string[] { line.Substring(eq + 1).Trim().Replace("\\n", "\n") };
					}
				}
				return;
			}
		}
	}

	// First row: KEY,Language1,Language2,...; then one row per key. Fields may be quoted with "" escapes.
	static void LoadCsv(string[] lines)
	{
		for (int i = 0; i < lines.Length; ++i) {
			List<string> cells = SplitCsv(lines[i]);
			if (i == 0) {
				mLanguages = cells.GetRange(1, cells.Count - 1).ToArray();
			} else if (cells.Count > 1 && cells[0].Length > 0) {
				mDictionary[cells[0]] = cells.GetRange(1, cells.Count - 1).ConvertAll(s => s.Replace("\\n", "\n")).ToArray();
			}
		}
	}

	static List<string> SplitCsv(string line)
	{
		List<string> cells = new List<string>();
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; ++i) {
			char c = line[i];
			if (quoted) {
				if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') {
					sb.Append('"');
					++i;
				} else if (c == '"') {
					quoted = false;
				} else {
					sb.Append(c);
				}
			} else if (c == '"') {
				quoted = true;
			} else if (c == ',') {
				cells.Add(sb.ToString());
				sb.Length = 0;
			} else {
				sb.Append(c);
			}
		}
		cells.Add(sb.ToString());
		return cells;
	}

	// Without a file any language is accepted (texts stay the keys); with one, only the languages of its header.
	public static bool SelectLanguage(string lang)
	{
		Load();
		if (string.IsNullOrEmpty(lang) || (mDictionary.Count > 0 && Array.IndexOf(mLanguages, lang) < 0)) {
			return false;
		}
		PlayerPrefs.SetString("Language", lang);
		mLanguage = lang;
		if (onLocalize != null) {
			onLocalize();
		}
		return true;
	}

	public static bool Exists(string key) { return dictionary.ContainsKey(key); }

	public static string Get(string key)
	{
		string[] values;
		if (key == null || !dictionary.TryGetValue(key, out values)) {
			return key;
		}
		int i = Math.Max(0, Array.IndexOf(mLanguages, language));
		return i < values.Length && !string.IsNullOrEmpty(values[i]) ? values[i] : values[0];
	}
}

// Stand-in for NGUI's UILocalize: shows Localization.Get(key) on its label (or sprite name) and follows language changes.
public class UILocalize : MonoBehaviour
{
	public string key;
	bool mStarted;

	public string value
	{
		set {
			UILabel lbl = GetComponent<UILabel>();
			if (lbl != null) {
				lbl.text = value;
				return;
			}
			UISprite sp = GetComponent<UISprite>();
			if (sp != null) {
				sp.spriteName = value;
			}
		}
	}

	void OnEnable()
	{
		Localization.onLocalize += OnLocalize;
		if (mStarted) {
			OnLocalize();
		}
	}

	void OnDisable() { Localization.onLocalize -= OnLocalize; }

	void Start()
	{
		mStarted = true;
		UILabel lbl = GetComponent<UILabel>();
		if (string.IsNullOrEmpty(key) && lbl != null) {
			key = lbl.text;
		}
		OnLocalize();
	}

	void OnLocalize()
	{
		if (!string.IsNullOrEmpty(key)) {
			value = Localization.Get(key);
		}
	}
}
