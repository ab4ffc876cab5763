/*
 * Declares the abstract contract for a track player: transport control, volume and ramp time,
 * playback state, spectrum sampling and disposal.
 */
using System;

abstract class MediaTrackPlayer : IDisposable
{

    protected MediaTrack Track;

    public abstract void Play();

    public abstract void Stop();

    public abstract void Pause();


    public abstract float Volume { get; set; }

    /// <summary>
    /// PCMAudioPlayer allocates its spectrum buffer here, so this must be called before
    /// GetSpectrum.
    /// </summary>
    public abstract void InitSpectrum(int size);

    public abstract bool CanPlay { get; }

    public abstract bool IsPlaying { get; }

    public abstract float PlayTime { get; }

    public abstract float VolumeRampTime { get; set; }

    public abstract void Dispose();

    public abstract float[] GetSpectrum();

}
