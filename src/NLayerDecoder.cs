/*
 * Decodes MPEG audio with NLayer on a background thread. It reads about 10 ms of interleaved
 * samples per pass and passes them to a float or short callback, then sends an empty array as the
 * end marker. Dispose aborts the thread before disposing the reader.
 */
using System;
using NLayer;
using System.Threading;

class NLayerDecoder : AudioDecoder
{
    MpegFile reader;
    Thread decoderThread;

    public NLayerDecoder(MediaTrack track)
        : base(track)
    {
        reader = new MpegFile(track.assetURL);

        this.ChannelCount = reader.Channels;
        this.SampleRate = reader.SampleRate;

        Utils.Printf(reader.Length / (reader.Channels * sizeof(float)));
        // Length is divided by channels times four bytes to get frames, then doubled; for example,
        // 63,504,000 gives 15,876,000.
        SampleCount = (int)(reader.Length / (reader.Channels * sizeof(float))) * 2;
    }

    public override void StartDecode(Action<float[]> callback)
    {
        decoderThread = new Thread(new ParameterizedThreadStart(DecodeFloat));
        decoderThread.Start(callback);
    }

    public override void StartDecode(Action<short[]> callback)
    {
        decoderThread = new Thread(new ParameterizedThreadStart(DecodeShort));
        decoderThread.Start(callback);
    }


    void DecodeFloat(object objParam)
    {
        var callback = (Action<float[]>)objParam;

        // This reads 10 ms of samples times two; at 44100 Hz that is 882 floats.
        int arraySize = (int)(SampleRate / 100.0f) * 2;

        try
        {
            int readCount;
            float[] buffer = new float[arraySize];
            while ((readCount = reader.ReadSamples(buffer, 0, arraySize)) > 0)
            {
                callback(buffer);
            }

            if (buffer.Length != 0)
            {
                buffer = new float[0];
                callback(buffer);
            }


        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }

    void DecodeShort(object objParam)
    {
        var callback = (Action<short[]>)objParam;

        int arraySize = (int)(SampleRate / 100.0f) * 2;

        try
        {
            int readCount;
            float[] readBuffer = new float[arraySize];
            short[] outBuffer = null;

            while ((readCount = reader.ReadSamples(readBuffer, 0, arraySize)) > 0)
            {
                // A new short array is allocated per read and sized to readCount, so the last
                // partial read is not padded.
                outBuffer = new short[readCount];

                for (int i = 0; i < readCount; ++i)
                {
                    outBuffer[i] = ToShort(readBuffer[i]);
                }

                callback(outBuffer);

            }

            // The empty end marker is also sent when nothing could be read at all.
            if (outBuffer == null || outBuffer.Length != 0)
            {
                outBuffer = new short[0];
                callback(outBuffer);
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }

    public override void Dispose()
    {
        if (decoderThread != null)
        {
            // Joining after Abort ensures the thread has stopped before the reader it uses is
            // disposed.
            decoderThread.Abort();
            decoderThread.Join();
        }
        reader.Dispose();
    }
}
