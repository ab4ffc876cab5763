/*
 * Analyses a decoder's short PCM output on two worker threads fed from the same decoded chunks.
 * One thread builds a loudness envelope with one RMS value per 10 ms. The other feeds an AcoustID
 * chroma context and stores a Base64 fingerprint on the track. GetTrackData starts decoding and
 * both threads, reports progress as the slower of the two, and returns the envelope once both set
 * their finished flags. An empty chunk ends both threads, and Dispose interrupts them.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Threading;
using System.Collections.Generic;

class PCMProcesser : IDisposable
{
    private Thread processerThread;
    private AudioDecoder _decoder;

    protected List<float> result = new List<float>();
    protected bool _processerFinished = false;
    protected bool _fingerprinterFinished = false;

    /// <summary>
    /// Each decoded chunk goes into both queues, so each consumer reads its own copy of the stream
    /// order.
    /// </summary>
    private BlockingQueue<short[]> processerFrames = new BlockingQueue<short[]>(1000, "trackData");
    private BlockingQueue<short[]> fingerprinterFrames = new BlockingQueue<short[]>(1000, "fingerPrinter");

    private short[] currentFrame = null;

    private AcoustID.ChromaContext fingerPrinter = new AcoustID.ChromaContext();
    private Thread fingerprintThread;
    private float fingerPrinterProcessedSamples = 0;

    public PCMProcesser(AudioDecoder decoder)
    {
        _decoder = decoder;
    }

    public bool Finished { get { return _processerFinished && _fingerprinterFinished; } }


    public IEnumerator GetTrackData()
    {
        _decoder.StartDecode(AddSamples);


        processerThread = new Thread(new ThreadStart(ProcessBuffers));
        processerThread.Start();

        fingerprintThread = new Thread(new ThreadStart(ProcessFingerprintData));
        fingerprintThread.Start();


        int samplesPerValue = (int)(_decoder.SampleRate / 100.0f) * _decoder.ChannelCount;
        // For example, 44100 Hz stereo gives 882 samples per value, and 15,876,000 samples give
        // 18,000 values, which is 180 s at 100 per second.
        float totalFrames = _decoder.SampleCount / (float)samplesPerValue;

        // Progress uses the slower consumer, and both counts are measured in 10 ms values.
        while (!Finished)
            yield return Work.SetProgress(Mathf.Min(result.Count, fingerPrinterProcessedSamples) / totalFrames);

        yield return Work.Exit(result.ToArray());
    }

    protected void AddSamples(short[] samples)
    {
        fingerprinterFrames.Enqueue(samples);
        processerFrames.Enqueue(samples);
    }

    void ProcessBuffers()
    {
        try
        {
            int rateDividerInt = (int)(_decoder.SampleRate / 100.0f);
            int rateDivider = rateDividerInt * _decoder.ChannelCount;
            // This folds the short-to-float scale and the channel average into one factor, so each
            // frame yields its mean absolute amplitude in the range 0 to 1.
            float inverseDividor = (1 / 32768.0f) * (1 / (float)_decoder.ChannelCount);

            int currentFramePosition = 0;

            Utils.Printf("Decoding {0} - {1} with {2}:\n\tChannel Count: {3}\n\tSample Rate:{4}\n\tBuffer Size:{5}\n\tDivider {6}",
                _decoder.Track.Artist, _decoder.Track.Title, this.GetType(), _decoder.ChannelCount, _decoder.SampleRate, rateDivider, inverseDividor);

            currentFrame = processerFrames.Dequeue();

            while (true)
            {
                int partialCount = 0;
                float sum = 0;

                while (rateDivider > partialCount)
                {
                    if (currentFramePosition >= currentFrame.Length)
                    {
                        currentFrame = processerFrames.Dequeue();

                        // An empty chunk is the decoder's end marker; a partly summed final window
                        // is dropped.
                        if (currentFrame.Length == 0)
                        {
                            Utils.Printf("PCMProcesser ProcessBuffers - CurrentFrame length is 0, processer finished. Processer frames count: {0}", processerFrames.Count);
                            _processerFinished = true;
                            return;
                        }

                        currentFramePosition = 0;
                    }

                    float sumVal = 0;
                    // This reads ChannelCount values with no bound check, so chunks must hold
                    // whole interleaved frames.
                    for (int i = currentFramePosition; i < currentFramePosition + _decoder.ChannelCount; i++)
                    {
                        sumVal += Mathf.Abs((int)(currentFrame[i]));
                    }
                    sumVal *= inverseDividor;

                    sum += sumVal * sumVal;

                    currentFramePosition += _decoder.ChannelCount;
                    partialCount += _decoder.ChannelCount;
                }

                // The result is the RMS over rateDividerInt frames; for example, a constant 16384
                // on both channels gives 0.5 for each frame and a value of 0.5.
                result.Add(Mathf.Sqrt(sum * (1.0f / (rateDividerInt))));
            }

        }
        catch (Exception)
        {
            // Nobody reads this queue any more; disposing it keeps AddSamples from blocking.
            processerFrames.Dispose();
            // Finished can still become true, so GetTrackData ends with whatever values were
            // produced before the exception.
            _processerFinished = true;
        }
    }

    void ProcessFingerprintData()
    {
        int rateDividerInt = (int)(_decoder.SampleRate / 100.0f);
        int rateDivider = rateDividerInt * _decoder.ChannelCount;

        try
        {
            fingerPrinter.Start(_decoder.SampleRate, _decoder.ChannelCount);

            while (true)
            {
                short[] samples = fingerprinterFrames.Dequeue();

                if (samples.Length == 0)
                    break;

                fingerPrinter.Feed(samples, samples.Length);
                // This is counted in the same 10 ms units as result.Count so that the two progress
                // figures are comparable.
                fingerPrinterProcessedSamples += samples.Length / (float)rateDivider;
            }

            fingerPrinter.Finish();
            int[] data = fingerPrinter.GetRawFingerprint();

            // Each int becomes four bytes in platform byte order; for example, 100 ints give 400
            // bytes and 536 Base64 characters.
            byte[] unitBytes = new byte[4 * data.Length];
            System.Buffer.BlockCopy(data, 0, unitBytes, 0, unitBytes.Length);

            _decoder.Track.Fingerprint = Convert.ToBase64String(unitBytes);

            // Also set after an exception, so Finished still becomes true; Fingerprint is then left
            // unset.
            _fingerprinterFinished = true;

        }
        catch (Exception)
        {
            fingerprinterFrames.Dispose();
            _fingerprinterFinished = true;
        }
    }


    public virtual void Dispose()
    {
        // An interrupt raises ThreadInterruptedException in a thread blocked in a wait, and the
        // catch blocks then dispose its queue and mark it finished. GetTrackData must have run
        // first, because both thread fields are null until then.
        processerThread.Interrupt();
        fingerprintThread.Interrupt();
    }

    protected short ToShort(float pcm)
    {
        // This scales to the short range and clamps; for example, -1.2 gives -39320.4, which is
        // clamped to -32768.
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
}
