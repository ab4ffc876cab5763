// Stand-in for the Unity engine's AudioClip, AudioSource and FFTWindow: playback is a clock, streamed clips are read through their callbacks, no sound is made.
using System;
using System.Threading;

namespace UnityEngine
{
	public enum FFTWindow
	{
		Rectangular,
		Triangle,
		Hamming,
		Hanning,
		Blackman,
		BlackmanHarris
	}

	public class AudioClip : Object
	{
		public delegate void PCMReaderCallback(float[] data);
		public delegate void PCMSetPositionCallback(int position);

		public int samples { get; private set; }
		public int channels { get; private set; } = 2;
		public int frequency { get; private set; } = 44100;
		public float length { get { return frequency > 0 ? samples / (float)frequency : 0; } }
		/// <summary>
		/// Always true here, even for a clip whose data is not loaded; in Unity it reflects whether
		/// the clip's data has been loaded.
		/// </summary>
		public bool isReadyToPlay { get { return true; } }
		public PCMReaderCallback ReaderCallback { get; private set; }
		public PCMSetPositionCallback SetPositionCallback { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback = null, PCMSetPositionCallback pcmsetpositioncallback = null)
		{
			if (channels < 1 || frequency < 1 || lengthSamples < 0) {
				throw new ArgumentException("AudioClip.Create: bad length, channel count or frequency");
			}
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency,
				ReaderCallback = pcmreadercallback, SetPositionCallback = pcmsetpositioncallback };
		}

		public bool LoadAudioData()
		{
			// Nothing is loaded and the result is always true; Unity's LoadAudioData starts
			// loading the clip's audio data.
			return true;
		}
	}

	public class AudioSource : Behaviour
	{
		enum State { Stopped, Playing, Paused }

		const int RingFrames = 1 << 16;
		AudioClip _clip;
		// Play state belongs to this instance; a clone (Instantiate) starts stopped.
		[NonSerialized] readonly object _sync = new object();
		[NonSerialized] State _state;
		[NonSerialized] float _pos, _anchor;
		[NonSerialized] int _generation;
		[NonSerialized] long _readFrames;
		[NonSerialized] float[] _ring;

		public float volume = 1;
		public bool mute;
		public bool loop;

		// Host/test hooks: the last clip given to PlayOneShot, and how many frames the clip's reader has delivered.

		static float Now { get { return Time.unscaledTime; } }

		public AudioClip clip
		{
			get { return _clip; }
			set {
				if (value != _clip) {
					Stop();
					_clip = value;
				}
			}
		}

		float Position
		{
			get {
				if (_state == State.Playing && _clip != null) {
					float p = _pos + (Now - _anchor);
					if (!loop && p >= _clip.length) {
						_state = State.Stopped;
						_pos = 0;
						_generation++;
						return 0;
					}
					return p;
				}
				return _pos;
			}
		}

		public bool isPlaying
		{
			get {
				lock (_sync) {
					_ = Position; // ends a finished clip
					return _state == State.Playing;
				}
			}
		}

		public float time
		{
			get {
				lock (_sync) {
					float p = Position;
					return _clip != null && loop && _clip.length > 0 ? p % _clip.length : p;
				}
			}
			set { Seek(value); }
		}

		public int timeSamples
		{
			get { return _clip == null ? 0 : (int)(time * _clip.frequency); }
			set { Seek(_clip == null ? 0 : value / (float)_clip.frequency); }
		}

		void Seek(float seconds)
		{
			lock (_sync) {
				_pos = Math.Max(seconds, 0);
				_anchor = Now;
				_readFrames = _clip == null ? 0 : (long)(_pos * _clip.frequency);
				if (_clip != null && _clip.SetPositionCallback != null) {
					_clip.SetPositionCallback((int)_readFrames);
				}
			}
		}

		public void Play()
		{
			lock (_sync) {
				if (_clip == null) {
					return;
				}
				if (_state == State.Paused) {
					UnPause();
					return;
				}
				if (_state == State.Playing) {
					_pos = 0;
				}
				Seek(_pos);
				_state = State.Playing;
				StartPump();
			}
		}

		public void Pause()
		{
			lock (_sync) {
				_pos = Position;
				if (_state == State.Playing) {
					_state = State.Paused;
				}
			}
		}

		public void UnPause()
		{
			lock (_sync) {
				if (_state == State.Paused) {
					_state = State.Playing;
					_anchor = Now;
				}
			}
		}

		public void Stop()
		{
			lock (_sync) {
				_state = State.Stopped;
				_pos = 0;
				_readFrames = 0;
				_generation++;
			}
		}

		/// <summary>
		/// Empty body: the clip is neither heard nor timed, and isPlaying and time are unchanged;
		/// Unity plays the clip once alongside the current one.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1)
		{
		}

		// Pulls the clip's samples through its reader callback a little ahead of the play position, as
		// Unity's audio thread does; a reader that blocks only blocks this thread.
		void StartPump()
		{
			if (_clip == null || _clip.ReaderCallback == null) {
				return;
			}
			int generation = ++_generation;
			AudioClip clip = _clip;
			int ch = clip.channels;
			if (_ring == null || _ring.Length != RingFrames * ch) {
				_ring = new float[RingFrames * ch];
			}
			var thread = new Thread(() => {
				while (true) {
					long from, count;
					lock (_sync) {
						if (generation != _generation || _state == State.Stopped || !this) {
							return;
						}
						long target = (long)((Position + 0.25f) * clip.frequency);
						if (clip.samples == 0) {
							return;
						}
						long end = loop ? (_readFrames / clip.samples + 1) * clip.samples : clip.samples;
						from = _readFrames;
						count = Math.Min(Math.Min(target, end) - from, 4096);
						if (count > 0 && loop && from > 0 && from % clip.samples == 0 && clip.SetPositionCallback != null) {
							clip.SetPositionCallback(0);
						}
						if (!loop && from >= clip.samples) {
							return;
						}
					}
					if (count <= 0) {
						Thread.Sleep(10);
						continue;
					}
					var data = new float[count * ch];
					clip.ReaderCallback(data);
					lock (_sync) {
						if (generation != _generation || from != _readFrames) {
							continue;
						}
						for (long f = 0; f < count; f++) {
							Array.Copy(data, f * ch, _ring, (from + f) % RingFrames * ch, ch);
						}
						_readFrames = from + count;
					}
				}
			});
			thread.IsBackground = true;
			thread.Name = "AudioSource reader";
			thread.Start();
		}

		// The last n frames of one channel before the play position, scaled by the volume; zeros where nothing was read.
		float[] Recent(int n, int channel)
		{
			var result = new float[n];
			lock (_sync) {
				if (_clip == null || _ring == null || _state != State.Playing && _state != State.Paused) {
					return result;
				}
				int ch = _clip.channels, c = Math.Clamp(channel, 0, ch - 1);
				long end = Math.Min((long)(Position * _clip.frequency), _readFrames);
				float gain = mute ? 0 : volume;
				for (int i = 0; i < n; i++) {
					long f = end - n + i;
					if (f >= 0 && f >= _readFrames - RingFrames) {
						result[i] = _ring[f % RingFrames * ch + c] * gain;
					}
				}
			}
			return result;
		}

		public void GetOutputData(float[] samples, int channel)
		{
			Array.Copy(Recent(samples.Length, channel), samples, samples.Length);
		}

		// Magnitude spectrum of the last 2n samples (n = samples.Length) through the given window.
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			// Unity requires samples.Length to be a power of two from 64 to 8192; this stub takes
			// any length, rounding the transform size up to a power of two of at least twice the
			// length.
			int n = samples.Length, size = 1;
			while (size < 2 * n) {
				size <<= 1;
			}
			float[] input = Recent(size, channel);
			var re = new double[size];
			var im = new double[size];
			double wsum = 0;
			for (int i = 0; i < size; i++) {
				double w = Window(window, i, size);
				re[i] = input[i] * w;
				wsum += w;
			}
			Fft(re, im);
			for (int k = 0; k < n; k++) {
				samples[k] = (float)(2 * Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / Math.Max(wsum, 1e-9));
			}
		}

		static double Window(FFTWindow kind, int i, int size)
		{
			double x = 2 * Math.PI * i / (size - 1);
			switch (kind) {
				case FFTWindow.Triangle: return 1 - Math.Abs((i - (size - 1) / 2.0) / (size / 2.0));
				case FFTWindow.Hamming: return 0.54 - 0.46 * Math.Cos(x);
				case FFTWindow.Hanning: return 0.5 - 0.5 * Math.Cos(x);
				case FFTWindow.Blackman: return 0.42 - 0.5 * Math.Cos(x) + 0.08 * Math.Cos(2 * x);
				case FFTWindow.BlackmanHarris: return 0.35875 - 0.48829 * Math.Cos(x) + 0.14128 * Math.Cos(2 * x) - 0.01168 * Math.Cos(3 * x);
				default: return 1;
			}
		}

		// In-place iterative radix-2 FFT.
		static void Fft(double[] re, double[] im)
		{
			int n = re.Length;
			for (int i = 1, j = 0; i < n; i++) {
				int bit = n >> 1;
				for (; (j & bit) != 0; bit >>= 1) {
					j ^= bit;
				}
				j |= bit;
				if (i < j) {
					(re[i], re[j]) = (re[j], re[i]);
					(im[i], im[j]) = (im[j], im[i]);
				}
			}
			for (int len = 2; len <= n; len <<= 1) {
				double a = -2 * Math.PI / len;
				for (int i = 0; i < n; i += len) {
					for (int k = 0; k < len / 2; k++) {
						double wr = Math.Cos(a * k), wi = Math.Sin(a * k);
						int p = i + k, q = p + len / 2;
						double xr = re[q] * wr - im[q] * wi, xi = re[q] * wi + im[q] * wr;
						re[q] = re[p] - xr;
						im[q] = im[p] - xi;
						re[p] += xr;
						im[p] += xi;
					}
				}
			}
		}
	}
}
