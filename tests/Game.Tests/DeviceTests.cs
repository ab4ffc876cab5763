using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class DeviceTests : EngineTest
{
	public DeviceTests()
	{
		new GameObject("EntryPoint").AddComponent<WorkFactory>();
		var music = Path.Combine(DataPath, "Music");
		Directory.CreateDirectory(music);
		File.Copy(Path.Combine(AppContext.BaseDirectory, "Device", "tone-2s.mp3"), Path.Combine(music, "tone-2s.mp3"));
		Environment.SetEnvironmentVariable("GAME_MUSIC", music);
	}

	public override void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_MUSIC", null);
		base.Dispose();
	}

	[Fact]
	public void LibraryTrackDecodesToTheSamplesOfItsLength()
	{
		var library = Cache3.GetMediaLibrary();
		for (var i = 0; i < 600 && !library.IsCompleted; i++) {
			Frames(1);
			Thread.Sleep(1);
		}
		var track = Assert.Single(library.Result);
		Assert.Equal("tone-2s", track.Title);
		// The MP3 frames round 2 s of sound up to whole frames of 1152 samples.
		Assert.InRange(track.duration, 2f, 2.1f);

		var decoder = track.GetDecoder();
		Assert.IsType<AndroidAudioDecoder>(decoder);
		Assert.Equal(2, decoder.ChannelCount);
		Assert.Equal(16000, decoder.SampleRate);

		long count = 0;
		var done = new ManualResetEventSlim();
		decoder.StartDecode((short[] samples) => {
			count += samples.Length;
			if (samples.Length == 0) {
				done.Set();
			}
		});
		Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
		decoder.Dispose();

		// The track's length at 16 kHz stereo, as the decoder announced it, give or take one frame.
		Assert.Equal(decoder.SampleCount, count, 2 * 1152.0);
	}
}
