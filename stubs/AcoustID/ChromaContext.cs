// Stand-in for AcoustID.NET's ChromaContext: a small deterministic fingerprint, one 32-bit int per frame of fed audio.
using System;
using System.Collections.Generic;

namespace AcoustID
{
	// Audio is mixed to mono and averaged down by Step; every Frame of those samples gives one int whose
	// bit b says whether band b+1 holds more energy than band b (33 log-spaced Goertzel bands).
	public class ChromaContext
	{
		const int Step = 4;
		const int Frame = 1024;
		const int Bands = 33;

		readonly List<int> fingerprint = new List<int>();
		readonly float[] frame = new float[Frame];
		readonly float[] coeffs = new float[Bands];
		int channels = 1;
		int channelIndex, stepIndex, filled;
		float channelSum, stepSum;

		public void Start(int sampleRate, int numChannels)
		{
			channels = Math.Max(1, numChannels);
			channelIndex = stepIndex = filled = 0;
			channelSum = stepSum = 0;
			fingerprint.Clear();
			double rate = Math.Max(1000, sampleRate) / (double)Step;
			double low = 80, high = Math.Min(5000, rate * 0.45);
			for (int b = 0; b < Bands; b++) {
				double freq = low * Math.Pow(high / low, b / (double)(Bands - 1));
				coeffs[b] = (float)(2 * Math.Cos(2 * Math.PI * freq / rate));
			}
		}

		public void Feed(short[] data, int length)
		{
			for (int k = 0; k < length; k++) {
				channelSum += data[k];
				if (++channelIndex < channels)
					continue;
				stepSum += channelSum / channels;
				channelSum = 0;
				channelIndex = 0;
				if (++stepIndex < Step)
					continue;
				frame[filled++] = stepSum / (Step * 32768f);
				stepSum = 0;
				stepIndex = 0;
				if (filled == Frame)
					ProcessFrame();
			}
		}

		public void Finish()
		{
			if (filled == 0)
				return;
			Array.Clear(frame, filled, Frame - filled);
			ProcessFrame();
		}

		public int[] GetRawFingerprint()
		{
			return fingerprint.ToArray();
		}

		void ProcessFrame()
		{
			double[] energy = new double[Bands];
			for (int b = 0; b < Bands; b++) {
				float c = coeffs[b], s1 = 0, s2 = 0;
				for (int n = 0; n < Frame; n++) {
					float s = frame[n] + c * s1 - s2;
					s2 = s1;
					s1 = s;
				}
				energy[b] = s1 * s1 + s2 * s2 - c * s1 * s2;
			}
			int bits = 0;
			for (int b = 0; b < Bands - 1; b++) {
				if (energy[b + 1] > energy[b])
					bits |= 1 << b;
			}
			fingerprint.Add(bits);
			filled = 0;
		}
	}
}
