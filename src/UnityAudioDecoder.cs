/*
 * Presents an already loaded AudioClip as a decoder. The constructor copies the clip's channel
 * count and frequency and reports twice its sample count as SampleCount. Both StartDecode
 * overloads pass an iterator to Work.Do instead of starting a thread.
 */
using System;
using System.Collections;

class UnityAudioDecoder : AudioDecoder
{
    int position;

    public UnityAudioDecoder(MediaTrack track, UnityEngine.AudioClip clip)
        : base(track)
    {
        this.Clip = clip;

        ChannelCount = this.Clip.channels;
        SampleRate = this.Clip.frequency;
        // AudioClip.samples counts per-channel samples, so a 180 s stereo clip at 44100 Hz gives
        // 7,938,000 and a SampleCount of 15,876,000, matching the other decoders.
        SampleCount = this.Clip.samples * 2;
    }

    public UnityEngine.AudioClip Clip { get; private set; }

    public override void StartDecode(Action<float[]> callback)
    {
        Work.Do(DecodeWork(callback), true);
    }

    public override void StartDecode(Action<short[]> callback)
    {
        Work.Do(DecodeWork(callback), true);
    }


    IEnumerator DecodeWork(Action<float[]> callback)
    {
        throw new NotImplementedException("Ops! Ez egy kiemelkedően kompelx probléma, úgyh csak akkor szólj h nem működik, ha életbevágóan fontos");
        yield break;
    }

    IEnumerator DecodeWork(Action<short[]> callback)
    {
        throw new NotImplementedException("Ops! Ez egy kiemelkedően kompelx probléma, úgyh csak akkor szólj h nem működik, ha életbevágóan fontos");
        yield break;
    }
}
