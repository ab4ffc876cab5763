/*
 * Plays a track through a streaming AudioClip that pulls decoded float chunks on demand. The
 * decoder thread pushes chunks into a queue. Unity's read callback drains that queue into each
 * requested buffer, spanning chunk boundaries recursively and filling silence after the empty end
 * marker. Playback, volume and spectrum go through the AudioSource of AudioSourcePlus.Current, and
 * a stopwatch tracks play time.
 */
using System;
using UnityEngine;
using System.Diagnostics;

class PCMAudioPlayer : MediaTrackPlayer
{
    AudioClip _ac;
    AudioDecoder _decoder;

    /// <summary>
    /// This queue decouples the decoder thread from Unity's audio read callback, with a capacity of
    /// eight chunks.
    /// </summary>
    BlockingQueue<float[]> _buffer = new BlockingQueue<float[]>(blockingQueueSize, "DecoderQueue");
    int totalCopiedSamples = 0;
    int totalRealSamples = 0;
    float[] _tempBuffer = null;
    int _lastPosition = 0;
    const int blockingQueueSize = 8;

    public Stopwatch _timer = new Stopwatch();

    bool _canPlay;

    public FFTWindow SpectrumQuality = FFTWindow.Hanning;

    float[] spectrumArray;

    public PCMAudioPlayer(MediaTrack track)
    {
        _decoder = track.GetDecoder();

        _decoder.StartDecode(obj => _buffer.Enqueue(obj));

        // The clip length is per-channel samples; for example, 15,876,000 divided by 2 channels
        // gives 7,938,000, which is 180 s at 44100 Hz.
        _ac = AudioClip.Create(_decoder.Track.assetURL,
                        _decoder.SampleCount / _decoder.ChannelCount,
                        _decoder.ChannelCount,
                        _decoder.SampleRate,
                        true,
                        OnAudioRead);
        Utils.Printf(_ac);
        _canPlay = true;

        this.Track = track;
    }




    void OnAudioRead(float[] data)
    {
        CopySamplesRecursive(data, 0);
    }

    void CopySamplesRecursive(float[] data, int offset)
    {
        // This stops filling once Dispose has disposed the queue.
        if (_buffer == null || _buffer.IsDisposed)
            return;

        if (_tempBuffer == null)
        {
            _lastPosition = 0;
            // When no chunk is pending, the next one is taken from the queue and reading restarts
            // at its beginning.
            _tempBuffer = _buffer.Dequeue();
            if (_tempBuffer == null || _buffer.IsDisposed)
                return;


            totalRealSamples += _tempBuffer.Length;
        }

        // The empty end-marker chunk stays as _tempBuffer, so this call and every later call fill
        // the rest of the buffer with silence.
        if (_tempBuffer.Length == 0)
        {
            for (int i = offset; i < data.Length; ++i)
            {
                data[i] = 0;
            }
            return;
        }


        // If the current chunk can fill the rest of the request, this copies that much and keeps
        // the chunk for the next call.
        if (_tempBuffer.Length - _lastPosition >= data.Length - offset)
        {
            Array.Copy(_tempBuffer,
                        _lastPosition,
                        data,
                        offset,
                        data.Length - offset);
            totalCopiedSamples += data.Length - offset;
            _lastPosition += data.Length - offset;
        }
        else
        {
            // Otherwise the chunk's remainder is copied and the next chunk fills from the new
            // offset; for example, 2048 samples left for a 4096-sample request recurse at offset
            // 2048.
            int completedData = _tempBuffer.Length - _lastPosition;

            Array.Copy(_tempBuffer,
                _lastPosition,
                data,
                offset,
                completedData);

            totalCopiedSamples += completedData;

            _tempBuffer = null;

            CopySamplesRecursive(data, completedData + offset);
        }
    }

    public override void InitSpectrum(int size)
    {
        spectrumArray = new float[size];
    }

    AudioSource _player
    {
        // The AudioSource is looked up on each access and is null while AudioSourcePlus.Current is
        // null.
        get { return AudioSourcePlus.Current == null ? null : AudioSourcePlus.Current.gameObject.GetComponent<AudioSource>(); }
    }


    public override bool CanPlay { get { return _canPlay; } }

    public override bool IsPlaying
    {
        get
        {
            if (_player == null)
                return false;

            return _player.isPlaying;
        }
    }

    /// <summary>
    /// Play time is the stopwatch's elapsed seconds plus the current source's Delay.
    /// </summary>
    public override float PlayTime { get { return _timer.ElapsedMilliseconds / 1000.0f + AudioSourcePlus.Current.Delay; } }

    public override void Play()
    {
        _player.clip = _ac;
        _player.Play();
        _timer.Start();
    }

    public override void Stop()
    {
        _timer.Reset();
        if (_player != null)
            _player.Stop();
    }

    /// <summary>
    /// The stopwatch is stopped without a reset, so a later Play continues counting; Stop resets it
    /// to zero.
    /// </summary>
    public override void Pause()
    {
        _timer.Stop();
        _player.Pause();
    }

    public override float[] GetSpectrum()
    {
        _player.GetSpectrumData(spectrumArray, 1, SpectrumQuality);
        for (int i = 0; i < spectrumArray.Length; ++i)
        {
            // Values are divided by the music volume so the spectrum does not shrink with volume;
            // 0.5 doubles them, and 0 is replaced by 0.00001 to avoid dividing by zero.
            spectrumArray[i] *= 1.0f / (Settings.MusicVolume == 0 ? 0.00001f : Settings.MusicVolume);
        }
        return spectrumArray;
    }

    public override float Volume
    {
        get { return _player.volume; }
        set { _player.volume = value; }
    }

    public override float VolumeRampTime { get; set; }


    public override void Dispose()
    {
        this.Stop();
        // Disposing the queue makes the read callback return early from now on.
        _buffer.Dispose();
        _decoder.Dispose();
    }
}
