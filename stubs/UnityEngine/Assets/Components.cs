// Stand-in for the Unity engine's Collider, BoxCollider, ParticleSystem and ParticleEmitter (state only, no physics or simulation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger;

		public virtual Bounds bounds { get { return new Bounds(transform.position, new Vector3(0, 0, 0)); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		public override Bounds bounds { get { return AssetMath.TransformBox(transform.localToWorldMatrix, center, size); } }
	}

	// Keeps the emitted particles and play state; particles do not move or expire on their own.
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float size;
			public Color32 color;
			public float lifetime;
		}

		readonly List<Particle> _particles = new List<Particle>();

		public float startSize = 1;
		public float startLifetime = 5;
		public float startSpeed = 5;
		public Color startColor = new Color(1, 1, 1, 1);
		public int maxParticles = 1000;
		public bool isPlaying { get; private set; }
		public bool isPaused { get; private set; }
		public bool isStopped { get { return !isPlaying && !isPaused; } }
		public int particleCount { get { return _particles.Count; } }

		public void Play()
		{
			isPlaying = true;
			isPaused = false;
		}

		public void Pause()
		{
			isPaused = isPlaying;
			isPlaying = false;
		}

		public void Stop()
		{
			isPlaying = isPaused = false;
		}

		public void Clear()
		{
			_particles.Clear();
		}

		public void Emit(int count)
		{
			Vector3 at = transform != null ? transform.position : new Vector3(0, 0, 0);
			var c = new Color32 { r = (byte)(startColor.r * 255), g = (byte)(startColor.g * 255), b = (byte)(startColor.b * 255), a = (byte)(startColor.a * 255) };
			for (int i = 0; i < count && _particles.Count < maxParticles; i++) {
				// Emitted particles get zero velocity and no random variation; Unity's Emit sends
				// them out at startSpeed along the emission shape.
				_particles.Add(new Particle { position = at, size = startSize, color = c, lifetime = startLifetime });
			}
		}

		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, _particles.Count);
			_particles.CopyTo(0, particles, 0, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			_particles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++) {
				_particles.Add(particles[i]);
			}
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minSize = 0.1f;
		public float maxSize = 0.1f;
	}
}
