/*
 * Decodes a track through a Java decoder object and streams the samples to a callback, either as
 * raw shorts or converted to floats. The constructor builds the Java decoder from the current
 * activity and reads its channel count and sample rate. A StartDecode overload stores the callback
 * and hands DecodeAsync to the Java side as a runnable. DecodeAsync keeps reading until an empty
 * read or until Dispose clears the shared run flag.
 */
using System;
using UnityEngine;

internal class AndroidAudioDecoder : AudioDecoder
{
#region Decode variables

	/// <summary>
	/// This is the minimum float chunk size. A read longer than this enlarges the chunk to the
	/// read's length.
	/// </summary>
	const int BufferSize = 16384;
	AndroidJavaObject javaDecoder;

	// Callbacks for playback pass
	Action<float[]> floatCallback;
	Action<short[]> shortCallback;

#endregion

#region Constructor and destructor

	public AndroidAudioDecoder(MediaTrack track, bool bundled) : base(track)
	{
		AndroidJavaObject playerActivityContext = null;
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			playerActivityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
		}

		javaDecoder = new AndroidJavaObject("com.meldenor.zalvora.MediaDecoder",
			playerActivityContext,
			track.assetURL,
			bundled);

		ChannelCount = javaDecoder.Get<int>("ChannelCount");
		SampleRate = javaDecoder.Get<int>("SampleRate");
		// For example, 3.5 s at 44100 Hz gives ceil(3.5 × 44100 × 2) = 308700.
		SampleCount = Mathf.CeilToInt(track.duration * SampleRate * 2);
	}

	/// <summary>
	/// Starts true and is set false only by Dispose. Both decode loops and the final callback check
	/// it.
	/// </summary>
	bool _interruptFlagNegated = true;

#endregion

#region Decoding

	public override void StartDecode(Action<float[]> callback)
	{
		floatCallback = callback;

		StartDecode(new AndroidJavaRunnable(DecodeAsync));
	}
	
	public override void StartDecode(Action<short[]> callback)
	{
		shortCallback = callback;

		StartDecode(new AndroidJavaRunnable(DecodeAsync));
	}

	void DecodeAsync()
	{
		short[] tempBuffer = null;

		// Playback doesn't need to convert to floats so pass straight through
		if (floatCallback == null)
		{
			do
			{
				// Each read sits in its own JNI local frame, so the array references from repeated
				// reads are released instead of piling up.
				AndroidJNI.PushLocalFrame(0);

				tempBuffer = javaDecoder.Call<short[]>("ReadNextSamples");

				AndroidJNI.PopLocalFrame(IntPtr.Zero);

				// The final empty array is passed on as well, which tells the callback that the
				// stream has ended.
				shortCallback(tempBuffer);
			}
			while (tempBuffer.Length > 0 && _interruptFlagNegated);
		}
		else
		{
			// Index into the float buffer
			var buferIndex = 0;

			// Samples index (initial value indicate uninitialized state)
			int tempSampleIndex = -1;

			// Samples buffer
			float[] floats = null;

			do
			{
				// A new read is needed only when the previous one is used up. The -1 start forces
				// the first read.
				if (tempBuffer == null || tempSampleIndex >= tempBuffer.Length || tempSampleIndex < 0)
				{
					AndroidJNI.PushLocalFrame(0);

					tempBuffer = javaDecoder.Call<short[]>("ReadNextSamples");

					AndroidJNI.PopLocalFrame(IntPtr.Zero);

					tempSampleIndex = 0;
				}

				// A fresh array is allocated after each delivered chunk, so a callback keeps its
				// array without it being overwritten. For example, with 10000-short reads the
				// first chunk gets 10000 plus 6384 samples and is delivered, and the next chunk
				// starts with the remaining 3616.
				if (floats == null || buferIndex == 0 || buferIndex >= floats.Length)
				{
					// The buffer must be at least as large as a single read
					int nextFloatsSize = Math.Max(BufferSize, tempBuffer.Length);
					floats = new float[nextFloatsSize];

					buferIndex = 0;
				}

				for ( ; tempSampleIndex < tempBuffer.Length && buferIndex < floats.Length; ++buferIndex, ++tempSampleIndex)
					floats[buferIndex] = ToFloat(tempBuffer[tempSampleIndex]);

				// On the empty end-of-stream read, a partly filled chunk is zero-padded to full
				// length and delivered.
				if (tempBuffer.Length == 0 && buferIndex != 0)
				{
					for (int i = buferIndex; i < floats.Length; ++i)
						floats[i] = 0;

					floatCallback(floats);
				}

				if (buferIndex == floats.Length && _interruptFlagNegated)
					floatCallback(floats);
			}
			while (tempBuffer.Length > 0 && _interruptFlagNegated);

			// and finish with an empty call
			if(_interruptFlagNegated)
                floatCallback(new float[0]);
		}
	}

	public void StartDecode(AndroidJavaRunnable runnable)
	{
		javaDecoder.Call("StartDecode", runnable);
	}
	
#endregion

#region Disposal

	public override void Dispose()
	{
        UnityEngine.Debug.Log("ANDROIDAUDIODECODER: GIFF STACKTRACE");

		// The flag is cleared before the Java decoder is disposed, so running loops stop
		// delivering callbacks.
		_interruptFlagNegated = false;
		javaDecoder.Call("Dispose");
		javaDecoder.Dispose();
	}
	
#endregion
}
