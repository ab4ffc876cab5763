/*
 * Plays a track through a Java MusicPlayer object created over JNI, forwarding play, pause, stop,
 * volume and visualizer calls to it while keeping play state and elapsed time on the C# side.
 * Elapsed time comes from a Stopwatch, not from the Java player, so it counts only time between
 * the calls made through this class.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Diagnostics;

internal class AndroidAudioPlayer : MediaTrackPlayer
{	
	AndroidVisualizerCallback _cb;

	AndroidPlayerErrorCallback _errorCb;
	bool bundled;

	AndroidJavaObject _player;
	Stopwatch _playTime = new Stopwatch();
	bool _isPlaying;
	float _volume;

	public AndroidAudioPlayer(MediaTrack track, bool bundled)

	{
		this.bundled = bundled;
		_cb = new AndroidVisualizerCallback();
        _errorCb = new AndroidPlayerErrorCallback();

		// The local frame brackets the JNI work, so local references made while fetching the
		// current activity and building the player are released by the pop below.
		AndroidJNI.AttachCurrentThread();
		AndroidJNI.PushLocalFrame(0);

		AndroidJavaObject activity = null;
		using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			activity = player.GetStatic<AndroidJavaObject>("currentActivity");
		}

		_player = new AndroidJavaObject("com.meldenor.zalvora.MusicPlayer", track.assetURL, activity, bundled, _errorCb);

        AndroidJNI.PopLocalFrame(IntPtr.Zero);
		Track = track;
	}

	public override void InitSpectrum ()
	{
		var result = _player.Call<bool>("InitVisualizer", _cb);
		Utils.Printf("Spectrum init result: {0}", result);
	}

	public override bool CanPlay
	{
		get { return true; }
	}

	public override bool IsPlaying 
	{ 
		get { return _isPlaying; } 
	}

	/// <summary>
	/// Pause stops the stopwatch without resetting it, so a later Play resumes the count, while
	/// Stop resets it to zero.
	/// </summary>
	public override float PlayTime
	{
		get { return _playTime.ElapsedMilliseconds/1000f; }
	}

	public override float Volume
	{
		get { return _volume; }
		set { 
			_volume = value;
			_player.Call("SetVolume", _volume); 
		}
	}

    public override float VolumeRampTime 
	{ 
		get;
		set;
	}

	public override void Play()
	{
		_player.Call("Play");
		_isPlaying = true;
		_playTime.Start();
	}

	public override void Stop()
	{
		_player.Call("Stop");
		_isPlaying = false;
		_playTime.Stop();
		_playTime.Reset();
	}

	public override void Pause()
	{
        if (_isPlaying)
        {
		    _player.Call("Pause");
		    _playTime.Stop();
		    _isPlaying = false;
        }
	}

	/// <summary>
	/// Returns whatever array the visualizer callback currently holds; that callback is handed to
	/// the Java player only by InitSpectrum.
	/// </summary>
	public override float[] GetSpectrum()
	{
		return _cb.data;
	}

	public override void Dispose()
	{
        _player.Call("Dispose");
		_player.Dispose();
	}
	
	public override IEnumerator GetDecoder()
	{
		yield return Work.Exit(new AndroidAudioDecoder(Track, bundled));
	}
}
