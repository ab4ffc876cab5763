using UnityEngine;

/// <summary>
/// The music source of a run: plays MusicData.Current.Player through the AudioSource beside it and
/// keeps the run's clock. playTime is the time played on the frame clock plus Delay, the same sum
/// as PCMAudioPlayer.PlayTime (which counts on a stopwatch instead). Like that stopwatch, the clock
/// runs on past the song's end until Pause or Stop, while isPlaying turns false when the song ends.
/// </summary>
[RequireComponent(typeof(AudioSource))]
internal class AudioSourcePlus : MonoBehaviour
{
	public static AudioSourcePlus Current;

	/// <summary>
	/// Seconds added to the clock, ahead of the sound (e.g. the output latency).
	/// </summary>
	public float Delay;

	AudioSource _source;
	bool _running;
	float _played, _startedAt;
	float _fadeFrom, _fadeTo, _fadeTime, _fadeElapsed;
	bool _fading;

	static float Now { get { return Time.unscaledTime; } }

	static MediaTrackPlayer Player { get { return MusicData.Current == null ? null : MusicData.Current.Player; } }

	void Awake()
	{
		Current = this;
		_source = GetComponent<AudioSource>();
		_source.volume = Settings.MusicVolume;
		_source.mute = !Settings.MusicEnabled;
	}

	void OnDestroy()
	{
		Current = null;
	}

	void Update()
	{
		if (!_fading) {
			return;
		}
		_fadeElapsed += Time.unscaledDeltaTime;
		_fading = _fadeElapsed < _fadeTime;
		_source.volume = _fading ? Mathf.Lerp(_fadeFrom, _fadeTo, _fadeElapsed / _fadeTime) : _fadeTo;
	}

	/// <summary>
	/// Without a player (no decoded song) only the clock runs.
	/// </summary>
	public bool isPlaying
	{
		get { return _running && (Player == null || Player.IsPlaying); }
	}

	/// <summary>
	/// Seconds into the song.
	/// </summary>
	public float playTime
	{
		get { return (_running ? _played + Now - _startedAt : _played) + Delay; }
	}

	/// <summary>
	/// playTime over the song's duration, 0 to 1.
	/// </summary>
	public float PlayPercentage
	{
		get { return MusicData.Current == null || MusicData.Current.Duration <= 0 ? 0 : Mathf.Clamp01(playTime / MusicData.Current.Duration); }
	}

	/// <summary>
	/// The player's spectrum while the music plays (after SpectrumAnalyzer's InitSpectrum), else null.
	/// </summary>
	public float[] Spectrum
	{
		get { return isPlaying && Player != null ? Player.GetSpectrum() : null; }
	}

	/// <summary>
	/// Starts, or continues after Pause. Does nothing while already running: the AudioSource would
	/// restart the song.
	/// </summary>
	public void Play()
	{
		if (_running) {
			return;
		}
		_running = true;
		_startedAt = Now;
		if (Player != null) {
			Player.Play();
		}
	}

	public void Pause()
	{
		if (!_running) {
			return;
		}
		_played += Now - _startedAt;
		_running = false;
		if (Player != null) {
			Player.Pause();
		}
	}

	/// <summary>
	/// Back to the start of the song.
	/// </summary>
	public void Stop()
	{
		_running = false;
		_played = 0;
		if (Player != null) {
			Player.Stop();
		}
	}

	/// <summary>
	/// Ramps the music volume from where it is to volume over time seconds.
	/// </summary>
	public void FadeMusicTo(float volume, float time)
	{
		_fadeFrom = _source.volume;
		_fadeTo = volume;
		_fadeTime = time;
		_fadeElapsed = 0;
		_fading = time > 0;
		if (!_fading) {
			_source.volume = volume;
		}
	}
}
