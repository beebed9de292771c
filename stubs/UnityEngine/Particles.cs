// Stand-in for Unity's legacy particles: Emit() makes particles that fly straight with their velocity until their energy
// runs out; nothing is drawn. A WorldParticleCollider stops them at colliders.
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

		// The particle of the last read of particles, at its index, is gone.
		internal void Kill(int index) => born[index] = (new Particle { energy = -1f }, 0f);
	}

	// The legacy particle collisions, at each physics step: a live particle of the emitter on this object that is in
	// a collider of the layers collidesWith is gone and, with sendCollisionMessage, sends OnParticleCollision with
	// the collider's object to this object.
	public class WorldParticleCollider : Component
	{
		public bool sendCollisionMessage;
		public LayerMask collidesWith = -1;

		internal void Collide(Collider[] colliders)
		{
			var emitter = GetComponent<ParticleEmitter>();
			Particle[] particles = emitter.particles;
			for (int i = 0; i < particles.Length; i++)
				foreach (Collider c in colliders)
					if (c && c.enabled && (collidesWith & (1 << c.gameObject.layer)) != 0 && c.bounds.Intersects(new Bounds(particles[i].position, Vector3.zero)))
					{
						emitter.Kill(i);
						if (sendCollisionMessage)
							gameObject.SendMessage("OnParticleCollision", c.gameObject, SendMessageOptions.DontRequireReceiver);
						break;
					}
		}
	}
}
