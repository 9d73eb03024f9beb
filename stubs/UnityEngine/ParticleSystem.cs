// Stand-in for UnityEngine.ParticleSystem (Unity engine): keeps its settings and a list of live particles that are emitted (by Emit or by the emission rate while playing), age and move in scaled time, and die after their lifetime; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		/// <summary>One particle; it moves at its velocity and dies when the time it has left runs out.</summary>
		public struct Particle
		{
			public Vector3 position;
			public float rotation;
			public float size;
			internal Vector3 velocity;
			internal float lifetime;
		}

		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public float startRotation;
		public float startDelay;
		public float duration = 5f;
		internal bool loop = true;
		internal int maxParticles = 1000;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		List<Particle> particles = new List<Particle>();
		bool begun;
		bool playing;
		float systemTime;
		float emitDebt;
		float lastUpdate = -1f;

		/// <summary>Brings the particles up to the current time: ages, moves and removes them, and emits at the rate while playing.</summary>
		void Advance()
		{
			if (!begun)
			{
				begun = true;
				playing = gameObject.activeInHierarchy;
				lastUpdate = Time.time;
				return;
			}
			float dt = Time.time - lastUpdate;
			lastUpdate = Time.time;
			if (dt <= 0f)
				return;
			for (int i = particles.Count - 1; i >= 0; i--)
			{
				Particle p = particles[i];
				p.lifetime -= dt;
				if (p.lifetime <= 0f)
				{
					particles.RemoveAt(i);
					continue;
				}
				p.position += p.velocity * dt;
				particles[i] = p;
			}
			if (!playing)
				return;
			float before = systemTime;
			systemTime += dt;
			float from = Mathf.Max(before, startDelay);
			float to = loop ? systemTime : Mathf.Min(systemTime, startDelay + duration);
			if (enableEmission && emissionRate > 0f && to > from)
			{
				emitDebt += (to - from) * emissionRate;
				int count = (int)emitDebt;
				emitDebt -= count;
				Emit(count);
			}
		}

		public int particleCount
		{
			get
			{
				Advance();
				return particles.Count;
			}
		}

		public void Play()
		{
			Advance();
			if (!playing || !loop && systemTime >= startDelay + duration && particles.Count == 0)
			{
				systemTime = 0f;
				emitDebt = 0f;
			}
			playing = true;
		}

		/// <summary>Stops emitting; the particles live on to the end of their lifetime.</summary>
		public void Stop()
		{
			Advance();
			playing = false;
		}

		public void Clear()
		{
			Advance();
			particles.Clear();
		}

		/// <summary>Adds particles at the system's position, moving along its forward axis at the start speed.</summary>
		public void Emit(int count)
		{
			if (!begun)
				Advance();
			Vector3 origin = transform.position;
			Vector3 velocity = transform.forward * startSpeed;
			for (int i = 0; i < count && particles.Count < maxParticles; i++)
			{
				Particle p = new Particle();
				p.position = origin;
				p.velocity = velocity;
				p.rotation = startRotation;
				p.size = startSize;
				p.lifetime = startLifetime;
				particles.Add(p);
			}
		}

		/// <summary>Copies the live particles into the array; returns how many were copied.</summary>
		public int GetParticles(Particle[] particles)
		{
			Advance();
			int n = Mathf.Min(particles.Length, this.particles.Count);
			for (int i = 0; i < n; i++)
				particles[i] = this.particles[i];
			return n;
		}

		/// <summary>Replaces the live particles with the first size of the array (those with no lifetime left die at the next step).</summary>
		public void SetParticles(Particle[] particles, int size)
		{
			Advance();
			this.particles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++)
				this.particles.Add(particles[i]);
		}
	}
}
