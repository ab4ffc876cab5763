/*
 * Plays a clip through the shared AudioSource after downloading it with WWW from the track's asset
 * URL; both constructors start the same load, and CanPlay turns true once the clip reports ready.
 * Play time comes from a Stopwatch that Pause holds and Stop resets, so it counts only time
 * between these calls. GetDecoder waits for the clip, stores its length on the track and hands the
 * clip to the decoder.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;

internal class UnityAudioPlayer : MediaTrackPlayer
{
	AudioClip _ac;

	Stopwatch _timer = new Stopwatch();
	bool _canPlay;
	AudioSource _player
	{
		// Looked up on every access, so the player acts on whichever AudioSource the current
		// AudioSourcePlus carries.
		get { return AudioSourcePlus.Current.gameObject.GetComponent<AudioSource>(); }
	}

	public UnityAudioPlayer(MediaTrack track) : base()
	{
		Track = track;
		Work.Do(LoadFile(), true);
	}

	public UnityAudioPlayer(BundledMediaTrack track) : base()
	{
		Track = track;
		Work.Do(LoadFile(), true);
	}	
	float[] spectrumArray = new float[64];
	public override void InitSpectrum ()
	{
		
	}
	
	IEnumerator LoadFileFromResources()
	{
		var request = Resources.LoadAsync<AudioClip>(Track.assetURL);
		while (request.isDone == false)
		{
			yield return null;
		}
		_ac = (AudioClip)request.asset;
		_ac.LoadAudioData();
		while (_ac.isReadyToPlay == false)
		{
			yield return null;
		}
		_canPlay = true;
	}

	IEnumerator LoadFile()
	{
		var file = new WWW(Track.assetURL);
		while (file.isDone == false)
		{
			yield return null;
		}
		file.threadPriority = ThreadPriority.BelowNormal;
		// Requested as a 2D, non-streamed clip; the loop below still waits for isReadyToPlay
		// before CanPlay is set.
		_ac = file.GetAudioClip(false, false);
		while (_ac.isReadyToPlay == false)
		{
			yield return null;
		}
		_canPlay = true;
	}

	public override bool CanPlay 
	{ 
		get { return _canPlay; } 
	}
	
	public override bool IsPlaying 
	{ 
		get 
		{
			if (_player == null)
			{
				return false;
			}
            return _player.isPlaying;
			
		} 
	}

	public override float PlayTime
	{
		get { return _timer.ElapsedMilliseconds/1000f; }
	}

	public override void Play()
	{
		if (_player.clip != _ac)
		{
			_player.clip = _ac;			
		}
		_timer.Start();
        _player.Play();
	}

	public override void Stop()
	{
		_timer.Reset();
		_player.Stop();
	}

	public override void Pause()
	{
		_timer.Stop();
		_player.Pause();
	}

	public override float[] GetSpectrum()
	{
		// Reads 64 bins for channel 1 with a Hanning window into the reused array, so callers get
		// the same array each call.
		_player.GetSpectrumData(spectrumArray, 1, FFTWindow.Hanning);
        return spectrumArray;
	}

	public override float Volume
	{
		get { return _player.volume; }
		set { _player.volume = value; }
	}

	public override float VolumeRampTime { get; set; }

	public override IEnumerator GetDecoder()
	{
		while (_ac == null)
		{
			yield return null;	
		}
		while (_ac.isReadyToPlay == false)
		{
			yield return null;
		}

		Track.duration = _ac.length;

        yield return Work.Exit(new UnityAudioDecoder(Track, _ac));
	}

	public override void Dispose()
	{
		// Destroys the loaded clip at once; the shared AudioSource itself is left in place.
		Object.DestroyImmediate(_ac, false);
	}
}
