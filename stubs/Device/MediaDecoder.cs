// Stand-in for the game's Java plugin class com.meldenor.zalvora.MediaDecoder: MP3 (NLayer) and 16-bit PCM WAV to 16-bit samples.
using System;
using System.IO;
using NLayer;
using UnityEngine;

namespace Device
{
	[JavaClass("com.meldenor.zalvora.MediaDecoder")]
	public class MediaDecoder
	{
		// The APK's assets folder, where bundled songs live.
		public static string AssetsFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "assets");

		const int ChunkFrames = 4096;

		public int ChannelCount;
		public int SampleRate;

		readonly object _lock = new object();
		MpegFile _mp3;
		Stream _wav;
		long _wavLeft;

		public MediaDecoder(Activity context, string path, bool bundled)
		{
			string file = bundled ? BundledPath(path) : path;
			if (!File.Exists(file))
				throw new FileNotFoundException((bundled ? "Bundled asset " : "Audio file ") + file + " not found", file);
			if (AudioFile.IsWav(file)) {
				int bits;
				_wav = AudioFile.OpenWav(file, out SampleRate, out ChannelCount, out bits, out _wavLeft);
				if (bits != 16) {
					_wav.Dispose();
					throw new NotSupportedException("Only 16-bit PCM WAV is decoded, not " + bits + "-bit: " + file);
				}
			} else {
				_mp3 = new MpegFile(file);
				SampleRate = _mp3.SampleRate;
				ChannelCount = _mp3.Channels;
			}
		}

		// src passes "assets/Musics/<root>Music.mp3", a path inside the APK.
		public static string BundledPath(string path)
		{
			if (path.StartsWith("assets/"))
				path = path.Substring("assets/".Length);
			return System.IO.Path.Combine(AssetsFolder, path);
		}

		public void StartDecode(AndroidJavaRunnable runnable)
		{
			JavaUtils.StartRunnable(runnable);
		}

		// The next interleaved samples, a new array each time; empty at the end or after Dispose.
		public short[] ReadNextSamples()
		{
			lock (_lock) {
				if (_mp3 != null) {
					var floats = new float[ChunkFrames * ChannelCount];
					int count = 0, read = 1;
					while (count < floats.Length && read > 0) {
						read = _mp3.ReadSamples(floats, count, floats.Length - count);
						count += read;
					}
					var samples = new short[count];
					for (int i = 0; i < count; i++)
						samples[i] = (short)Math.Clamp(Math.Round(floats[i] * 32767f), -32768, 32767);
					return samples;
				}
				if (_wav != null) {
					var bytes = new byte[(int)Math.Min(ChunkFrames * ChannelCount * 2, _wavLeft)];
					int filled = 0, read = 1;
					while (filled < bytes.Length && read > 0) {
						read = _wav.Read(bytes, filled, bytes.Length - filled);
						filled += read;
					}
					_wavLeft -= filled;
					var samples = new short[filled / 2];
					Buffer.BlockCopy(bytes, 0, samples, 0, samples.Length * 2);
					return samples;
				}
				return new short[0];
			}
		}

		public void Dispose()
		{
			lock (_lock) {
				if (_mp3 != null)
					_mp3.Dispose();
				if (_wav != null)
					_wav.Dispose();
				_mp3 = null;
				_wav = null;
			}
		}
	}
}
