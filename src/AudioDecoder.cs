/*
 * Base decoder that holds the format a track decodes to. Subclasses override the two StartDecode
 * overloads, which do nothing by default, and use the PCM conversion helpers.
 */
using System;

class AudioDecoder : IDisposable
{
    public int SampleRate;

    public int ChannelCount;

    public int SampleCount;

    public MediaTrack Track;

    public AudioDecoder(MediaTrack track)
    {
        this.Track = track;
    }

    public virtual void StartDecode(Action<float[]> callback)
    {

    }

    public virtual void StartDecode(Action<short[]> callback)
    {

    }

    protected short ToShort(float pcm)
    {
        // This scales to the short range and clamps; for example, 1.5 gives 49150.5, which is
        // clamped to 32767.
        float converted = pcm * 32767f;
        if (converted > 32767f)
        {
            converted = 32767f;
        }
        else if (converted < -32768f)
        {
            converted = -32768f;
        }
        return (short)converted;
    }

    protected float ToFloat(short pcm)
    {
        // Dividing by 32768 maps -32768 to exactly -1.0 and 32767 to just under 1.0.
        return pcm * (1.0f / 32768.0f);
    }

    public virtual void Dispose()
    {

    }
}
