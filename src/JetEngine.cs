/*
 * Scales engine particle size, particle lifetime and light intensity with one input value,
 * measured against the particle settings cached at Start.
 */
using System.Linq;
using UnityEngine;

public class JetEngine : MonoBehaviour
{
	public ParticleSystem[] Engines;

    public Light[] Lights;
	public Vector2 LightClamp;
	
	private ParticleTemplate[] originals;

	public float Boost;
	
    public float MaxValue;
    public float minLength;

    public AnimationCurve LightIntensity;

	/// <summary>
	/// Caches each engine's starting size and lifetime once; AddNewValue scales from these, so
	/// Start must run before it is called.
	/// </summary>
	private void Start()
	{
		originals = new ParticleTemplate[Engines.Length];
		for (int i = 0; i < Engines.Length; i++)
		{
			var engine = Engines[i];
			originals[i] = new ParticleTemplate(engine.startSize, engine.startLifetime);
		}
	}

	public void AddNewValue(float value)
	{
		// Normalizes value*Boost over 0..MaxValue into 0..1. With Boost 2, MaxValue 10 and value 3
		// this gives 0.6, and any value of 5 or more gives 1.
		var clampedValue = Mathf.InverseLerp(0, MaxValue, value * Boost);

		for (int i = 0; i < Engines.Length; i++)
		{
			var engine = Engines[i];
			var original = originals[i];

            engine.startSize = clampedValue * original.Size;
            // At value 0 the size falls to zero, but the lifetime never drops below minLength.
            engine.startLifetime = Mathf.Max(clampedValue * original.Length, minLength);
		}

		// The normalized value is remapped into LightClamp.x..LightClamp.y before the curve is
		// sampled. For example, 0.6 with a clamp of (0.2, 1) samples the curve at 0.68.
		var desiredIntensity = LightIntensity.Evaluate(
		    Mathf.Lerp(LightClamp.x, LightClamp.y, clampedValue));

        for (int i = 0; i < Lights.Length; i++)
        {
            Lights[i].intensity = desiredIntensity;
        }
	}



	private class ParticleTemplate
	{
		public float Size;
		public float Length;

		public ParticleTemplate(float size, float length)
		{
			Size = size;
			Length = length;
		}
	}
}
