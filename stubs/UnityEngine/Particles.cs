// Stand-in for Unity's legacy particles: Emit() makes particles that fly straight with their velocity until their energy runs out; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Particle
	{
		public Vector3 position, velocity;
		public float energy;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minEmission = 50f, maxEmission = 50f, minEnergy = 3f, maxEnergy = 3f, minSize = 0.1f, maxSize = 0.1f;
		public Vector3 localVelocity, worldVelocity;
		readonly List<(Particle p, float at)> born = new List<(Particle, float)>();

		public void Emit()
		{
			int count = Mathf.RoundToInt(Random.Range(minEmission, maxEmission));
			for (int i = 0; i < count; i++)
				born.Add((new Particle { position = transform.position, velocity = transform.TransformDirection(localVelocity) + worldVelocity, energy = Random.Range(minEnergy, maxEnergy) }, Time.time));
		}

		public void ClearParticles() => born.Clear();

		// The live particles, moved along their velocity for their age.
		public Particle[] particles
		{
			get
			{
				born.RemoveAll(b => Time.time - b.at >= b.p.energy);
				return born.ConvertAll(b => new Particle { position = b.p.position + b.p.velocity * (Time.time - b.at), velocity = b.p.velocity, energy = b.p.energy - (Time.time - b.at) }).ToArray();
			}
		}
	}
}
