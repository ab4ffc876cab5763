/*
 * Turns FFT captures forwarded from Java into a float magnitude array exposed as data, and
 * replaces that array on every capture.
 */
using UnityEngine;

class AndroidVisualizerCallback : AndroidJavaProxy
{
    public float[] data;

    public AndroidVisualizerCallback() : base("com.meldenor.zalvora.VisualizerCallback") {



    }

    public void OnWaveFormDataCapture(AndroidJavaObject WaveData)
    {

    }

    public void onFftDataCapture(AndroidJavaObject FFTData)
    {
        byte[] FFT = FFTData.Get<byte[]>("Bytes");

        data = new float[FFT.Length / 2];
        
        for (int i = 0; i < data.Length; ++i)
        {
            int index = i * 2;
            // Each bin is a signed real and imaginary byte pair, so an n-byte capture yields n/2
            // values.
            int real = (sbyte)FFT[index];
            int imag = (sbyte)FFT[index + 1];


            float realSQ = real * real / (128 * 128.0f);
            float imagSQ = imag * imag / (128 * 128.0f);

            // The normalized squared magnitude is raised to about one third; for example, real 64
            // and imag 0 give 0.25, which becomes about 0.63.
            data[i] = Mathf.Pow((realSQ + imagSQ), 0.333333f);
        }
    }
} 
