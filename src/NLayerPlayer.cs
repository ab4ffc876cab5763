/*
 * Plays an MPEG file decoded by NLayer through the shared AudioSource: a streamed AudioClip pulls
 * samples from the MpegFile through read and seek callbacks. Playback state comes from the shared
 * source, while play time is kept by a Stopwatch that Pause holds and Stop resets. GetDecoder
 * waits for the clip, records its length on the track and returns a decoder for it.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;

internal class NLayerPlayer : MediaTrackPlayer
{
	AudioClip _ac;
	NLayer.MpegFile reader;

	Stopwatch _timer = new Stopwatch();
	bool _canPlay;
	AudioSource _player
	{
		// Looked up on every access, so the player acts on whichever AudioSource the current
		// AudioSourcePlus carries.
		get { return AudioSourcePlus.Current.gameObject.GetComponent<AudioSource>(); }
	}

	public NLayerPlayer(MediaTrack track) : base()
	{
		Track = track;
		reader = new NLayer.MpegFile(track.assetURL);
		Work.Do(LoadFileFromStreamingAssets(), true);
	}
	float[] spectrumArray = new float[64];
	
	public override void InitSpectrum ()
	{
		
	}

	IEnumerator LoadFileFromStreamingAssets()
	{
		// Created as streamed, so Unity asks OnAudioRead for samples as it needs them instead of
		// decoding the whole file up front.
		_ac = AudioClip.Create(Track.assetURL, (int)reader.SampleCount, reader.Channels, reader.SampleRate, true, OnAudioRead, OnAudioSetPosition);
		
		while (_ac.isReadyToPlay == false)
		{
			yield return null;
		}
		_canPlay = true;
	}
	
	void OnAudioRead(float[] data) 
	{
		// Fills the whole buffer Unity passes in, reading from the reader's current position.
		reader.ReadSamples(data, 0, data.Length);
	}

	void OnAudioSetPosition(int newPosition) 
	{
        reader.Position = (long)newPosition;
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
		// The shared source is given this player's clip unless it already holds it.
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
		
		yield return Work.Exit(new NLayerDecoder(Track));
	}

	public override void Dispose()
	{
		reader.Dispose();
	}
}
