/*
 * Keeps a fixed pool of star particles spread evenly along the track ahead of the ship. Start
 * emits the pool, samples the radius curve into a table and places each particle. Update then
 * moves each passed particle forward to the next free slot. The shared fields _lastDistance and
 * _lastIndex hold the furthest distance and track index placed so far. Particles ahead of the ship
 * are pushed outward by the curve as the ship nears them.
 */
using MeldeNor;
using System;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
class StarEmitter : MonoBehaviour
{
	public int[] MaxParticles;
	public float DistanceFromShip;
	[NonSerialized]
	public float MinDistance;
	public float MinRadius;
	public float MaxRadius;

	[NonSerialized]
	public float Position;

	public float CurrentSize;
	public float MinSize;
	public float MaxSize;

	public float MaxParticleLength;
	private ParticleSystem _self;

	public AnimationCurve Curve;

	ParticleSystem.Particle[] _cachedParticles;
	ParticleData[] _particleData;

	struct ParticleData
	{
		public float Distance;
		public Vector3 Position;
		public float Multiplier;
		public Vector3 Direction;
	}

	const int CURVESIZE = 1000;
	const float CAMERAPERSPECTIVE = 1.9198622f;

	float[] _curveValues = new float[CURVESIZE + 1];

	void Start()
	{
		// Particle count for the current quality level. Zero deactivates the object before any
		// setup, so Update never runs.
		int count = MaxParticles[QualitySettings.GetQualityLevel()];
		if (count == 0)
		{
			gameObject.SetActive(false);
			return;
		}
		// Gap between particles: for example, DistanceFromShip 1000 and 200 particles place them 5
		// units apart.
		MinDistance = DistanceFromShip / count;
		_self = transform.GetComponent<ParticleSystem>();
		_selfRenderer = transform.GetComponent<ParticleSystemRenderer>();

		// Infinite lifetime keeps the emitted particles alive; this script only moves them.
		_self.startLifetime = float.PositiveInfinity;
		_self.Emit(count);
		_cachedParticles = new ParticleSystem.Particle[count];
		_self.GetParticles(_cachedParticles);

		_lastDistance = DistanceFromShip;

		_particleData = new ParticleData[count];

		// Track distance of the last track point; no particle is moved to a slot beyond it.
		_lastTrackDistance = MusicData.Current.Palya.Distances[MusicData.Current.Palya.Count - 1];

		// Table of 1001 samples over 0..1, so entry i holds Curve at i/1000.
		for (int i = 0; i < _curveValues.Length; i++)
		{
			_curveValues[i] = Curve.Evaluate(i / (float)(_curveValues.Length - 1));
		}

		float lastIndex = 0;
		for (int i = 0; i < count; i++)
		{
			UpdatePositionAndSize(i, MinDistance * i, ref lastIndex);
			_cachedParticles[i].size = 5;
		}
	}

	public AnimationCurve SpeedSizeCurve;

	float _lastSize;
	float _lastDistance;
	float _lastIndex;
	float _lastTrackDistance;

	void Update()
	{
		_selfRenderer.lengthScale = Mathf.Lerp(1f, MaxParticleLength, SpeedSizeCurve.Evaluate(Ship.Current.NormalizedSpeed));

		var shipDistance = Ship.Current.Distance;
		var curveLength = _curveValues.Length - 1;
		for (int i = 0; i < _particleData.Length; i++)
		{
			// The ship has passed this particle. _lastDistance still grows when the new slot lies
			// past the track end, and in that case the particle keeps its old data.
			if (_particleData[i].Distance < shipDistance)
			{
				_lastDistance += MinDistance;
				if (_lastDistance < _lastTrackDistance)
				{
					UpdatePositionAndSize(i, _lastDistance, ref _lastIndex);
				}
			}
			else
			{
				_cachedParticles[i].position = UpdateParticle(ref _particleData[i], curveLength, shipDistance);
			}
		}
		_self.SetParticles(_cachedParticles, _particleData.Length);
	}

	void UpdatePositionAndSize(int i, float distance, ref float lastIndex)
	{
		var palyaData = MusicData.Current.Palya;
		lastIndex = palyaData.Distance2IndexSnap(distance, lastIndex);

		// Random angle in radians within plus or minus CAMERAPERSPECTIVE picks where around the
		// track the star sits.
		var rnd = UnityEngine.Random.Range(-CAMERAPERSPECTIVE, CAMERAPERSPECTIVE);

		_particleData[i].Position = palyaData.Index2PositionSnap(lastIndex);
		// Offset from the plain track point to the point returned when the angle's cosine and sine
		// are passed.
		_particleData[i].Direction = palyaData.Index2PositionSnap(lastIndex, Mathf.Cos(rnd), Mathf.Sin(rnd))
											- _particleData[i].Position;

		// Random extra radius from 0 to MaxRadius minus MinRadius, scaled later by the curve.
		_particleData[i].Multiplier = UnityEngine.Random.value * (MaxRadius - MinRadius);
		_particleData[i].Distance = distance;
	}

	Vector3 UpdateParticle(ref ParticleData data, int length, float currentShipDistance)
	{
		// Maps the distance ahead of the ship to a table index: for example, 250 ahead with
		// DistanceFromShip 1000 gives index 250. Math.Min caps the index at the table's end.
		var currentIndex = (data.Distance - currentShipDistance) / DistanceFromShip * length;
		var curveMulty = _curveValues[Math.Min((int)currentIndex, length)];
		// Radius runs from MinRadius up to MinRadius plus Multiplier, along the stored direction.
		return data.Position + data.Direction * (MinRadius + data.Multiplier * curveMulty);
	}

	private ParticleSystemRenderer _selfRenderer;
}
