/*
 * Starts and stops a set of legacy particle emitters together.
 */
using UnityEngine;

public class ParticleSystemActivator : MonoBehaviour {
	public ParticleEmitter[] particleEmitters;
	public bool[] emmiterIsOneShot;

	/// <summary>
	/// Activate this instance.
	/// </summary>
	public void Activate () {
		if (particleEmitters.Length > 0) {
			for (int i = 0; i < particleEmitters.Length; i++) {
				// emmiterIsOneShot runs parallel to particleEmitters and needs an entry for every
				// emitter. One-shot emitters get a single burst instead of continuous emission.
				if(emmiterIsOneShot[i]){
					particleEmitters [i].Emit ();	
				}
				else{
					particleEmitters [i].emit = true;	
				}
			}
		}
	}

	/// <summary>
	/// Deactivate this instance.
	/// </summary>
	public void Deactivate () {
		if (particleEmitters.Length > 0) {
			for (int i = 0; i < particleEmitters.Length; i++) {
				particleEmitters [i].emit = false;
			}
		}
	}
}
