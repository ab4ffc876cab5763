/*
 * Decodes a track on iOS through native XCode calls on a background thread and passes the samples
 * to a callback. The constructor opens a native reader on the escaped asset URL and records its
 * format. The float path repacks native short buffers into fresh float chunks of at least
 * BufferSize samples and pads the last chunk with zeros. The short path forwards each native
 * buffer as it is. Both paths send an empty array as the end marker and close the native reader
 * when their loop ends, including after an exception. Dispose only raises the interrupt flag,
 * which the decode loop checks on its next pass.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;

/// <summary>
/// Use for IOS, buils with XCode framework.
/// </summary>
class AppleAudioDecoder : AudioDecoder
{
    /// <summary>
    /// This is the minimum float chunk size; a native buffer larger than this sets the chunk size
    /// to its own length instead.
    /// </summary>
    const int BufferSize = 16384;
    private Guid id = Guid.NewGuid();

    IntPtr _readerPtr;
    IntPtr _outputPtr;

    public AppleAudioDecoder(MediaTrack track)
        :base(track)
    {
        Utils.Printf("Creating new guid for track: {0}  - {1}", track.Title, id.ToString());


        var mediaData = XCode.InitBufferReader(Uri.EscapeUriString(Track.assetURL));

        _readerPtr = mediaData.readerPtr;
        _outputPtr = mediaData.outputPtr;

        SampleRate = (int)mediaData.sampleRate;
        ChannelCount = mediaData.channelCount;
        // For example, 180 s at 44100 Hz gives 15,876,000, which PCMAudioPlayer divides by
        // ChannelCount to size its clip.
        SampleCount = Mathf.FloorToInt(Track.duration * SampleRate * 2);
    }

    Thread decoderThread;
    /// <summary>
    /// This is set by Dispose and polled by both decode loops, so decoding stops at the next loop
    /// check rather than at once.
    /// </summary>
    bool _interrupt = false;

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

    private void DecodeFloat(object param)
    {
        try
        {
            short[] inputData= null;
            float[] outputData = null;

            var outIndex = 0;
            // Starting at -1 forces a native read on the first pass.
            var inIndex = -1;

            var callback = (Action<float[]>)param;
            Utils.Printf("StartDecodeE - {0}", id.ToString());

            while (true)
            {
                if (_interrupt)
                {
                    Utils.Printf("Interrupting {0}", id.ToString());
                    break;
                }


                // Input is refilled only when the current native buffer has been fully consumed;
                // for example, four 4096-sample buffers fill one 16384-sample chunk before the
                // callback runs.
                if (inputData == null || inIndex >= inputData.Length || inIndex < 0)
                {
                    BufferData bufferData = XCode.readBuffer(_outputPtr);
                    var bufferLength = bufferData.bufferLength;

                    // The loop ends only when the reader is exhausted and no partly filled chunk
                    // remains; a partial chunk is padded and sent first, and the next pass then
                    // exits here.
                    if (bufferLength <= 0 && (outputData == null || outIndex == outputData.Length))
                    {
                        Utils.Printf("Exiting Decode loop for {0}", id.ToString());
                        callback(new float[0]);
                        break;//exit while;
                    }

                    if (bufferLength > 0)
                    {
                        inputData = new short[bufferLength];
                        Marshal.Copy(bufferData.dataPointer, inputData, 0, bufferLength);
                        // The native sample buffer is released only after its contents have been
                        // copied into managed memory.
                        XCode.CfRelease(bufferData.sbRef);
                    }
                    else
                    {
                        // An empty input marks the end of data while a chunk is still partly
                        // filled, which triggers the zero padding below.
                        inputData = new short[0];
                    }

                  
                    inIndex = 0;

                }


                // A new array is allocated after each full chunk, so an array that was handed to
                // the callback is never written to again.
                if (outputData == null || outIndex == 0 || outIndex >= outputData.Length)
                {
                    int buffSize = Math.Max(BufferSize, inputData.Length);
                    outputData = new float[buffSize];
                    outIndex = 0;
                }



                for (; inIndex < inputData.Length && outIndex < outputData.Length; ++outIndex, ++inIndex)
                {
                    outputData[outIndex] = ToFloat(inputData[inIndex]);
                }

                // This pads the final partial chunk with silence so that every chunk sent before
                // the end marker has full length.
                if (inputData.Length == 0 && outIndex != 0)
                {
                    for (; outIndex < outputData.Length; ++outIndex)
                    {
                        outputData[outIndex] = 0;
                    }
                }

                if (_interrupt)
                    break;

                if (outIndex == outputData.Length && !_interrupt)
                {
                    callback(outputData);
                }
            }


        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }

        Utils.Printf("XCode.CloseReader(); {0}", id.ToString());
        // This is reached after a normal end, an interrupt or a logged exception, so the native
        // reader is closed in every case.
        XCode.CloseReader(_readerPtr, _outputPtr);

    }

    private void DecodeShort(object param)
    {
        try
        {
            var callback = (Action<short[]>)param;

            int bufferLength = 0;
            while (true)
            {
                if (_interrupt)
                    break;

                BufferData bufferData = XCode.readBuffer(_outputPtr);
                bufferLength = bufferData.bufferLength;

                if (bufferLength <= 0)
                {
                    callback(new short[0]);
                    break;
                }

                short[] readBuffer = new short[bufferLength];
                Marshal.Copy(bufferData.dataPointer, readBuffer, 0, bufferLength);
                XCode.CfRelease(bufferData.sbRef);

                if (_interrupt)
                    break;

                callback(readBuffer);
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }

        Utils.Printf("XCode.CloseReader(); {0}", id.ToString());
        XCode.CloseReader(_readerPtr, _outputPtr);



    }

    public override void Dispose()
    {
        Utils.Printf("AppleAudioDecoder.Dispose()  {0}", id.ToString());
        // The decode thread sees this flag on its next pass and closes the native reader itself.
        _interrupt = true;
    }
    
}
