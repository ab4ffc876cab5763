// Stand-in for the game's Java plugin class com.meldenor.zalvora.MusicRetriever: the device's music library is the folder GAME_MUSIC.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Device
{
	[JavaClass("com.meldenor.zalvora.MusicRetriever")]
	public class MusicRetriever
	{
		public int arraySize;
		public MusicItem CurrentItem;

		List<MusicItem> _items = new List<MusicItem>();
		int _next;

		public MusicRetriever(ContentResolver resolver)
		{
		}

		public void GetMusicLibrary2()
		{
			_items = Scan(Environment.GetEnvironmentVariable("GAME_MUSIC"));
			arraySize = _items.Count;
			_next = 0;
			CurrentItem = null;
		}

		public void Next2()
		{
			CurrentItem = _next < _items.Count ? _items[_next++] : null;
		}

		// The .mp3 and .wav files under the folder (with subfolders), by path; unreadable files are left out.
		public static List<MusicItem> Scan(string folder)
		{
			var items = new List<MusicItem>();
			if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
				return items;
			var files = Directory.EnumerateFiles(Path.GetFullPath(folder), "*", SearchOption.AllDirectories)
				.Where(f => f.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
				.OrderBy(f => f, StringComparer.Ordinal);
			foreach (string file in files) {
				try {
					string title, artist;
					AudioFile.ReadTags(file, out title, out artist);
					items.Add(new MusicItem {
						Title = title ?? Path.GetFileNameWithoutExtension(file),
						Artist = artist ?? "Unknown",
						Path = file,
						Duration = AudioFile.DurationMs(file),
						Id = StableId(file)
					});
				} catch (Exception e) {
					UnityEngine.Debug.LogWarning("MusicRetriever: skipped " + file + ": " + e.Message);
				}
			}
			return items;
		}

		// Like MediaStore's _ID, the same file keeps its id between scans (FNV-1a of the path).
		static long StableId(string path)
		{
			ulong hash = 14695981039346656037;
			foreach (char c in path)
				hash = (hash ^ c) * 1099511628211;
			return (long)(hash & long.MaxValue);
		}
	}

	public class MusicItem
	{
		public string Artist;
		public string Title;
		public string Path;
		public long Duration;
		public long Id;
	}
}
