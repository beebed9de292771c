/*
 * Gnome shotgun built on legacy particle emitters. StartEmitting clears the hit list, restarts a
 * collision coroutine and fires the main and child emitters. While the object is active, the
 * coroutine checks a 0.4-unit sphere around every live particle each frame and damages each
 * enemy-layer object once per shot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShotgunEmitter : BaseWeaponEmitter {
	public ParticleEmitter[] childParticleEmitters;

	/// <summary>
	/// Objects already damaged by the current shot, kept by GameObject so that several colliders on
	/// one enemy still count once.
	/// </summary>
	List<GameObject> enemiesHit = new List<GameObject>();
	
	public override void LoadWeaponProperties() {
		xForm = transform;
		
		DAMAGE = owner.characters[(int)PlayerType.CharacterType.Gnome].WeaponDamage;
		RANGE = owner.characters[(int)PlayerType.CharacterType.Gnome].WeaponRange;
		
		// set the main velocity
		GetComponent<ParticleEmitter>().localVelocity = new Vector3(0f, RANGE, 0f);
	}
	
	IEnumerator EnemyCollisionTest()
	{
		ParticleEmitter pEmitter = GetComponent<ParticleEmitter>();
		
		while(this.gameObject.activeInHierarchy) {
			Particle[] particles = pEmitter.particles;
			for(int i = 0; i < particles.Length; i++) {
				// This OverlapSphere has no layer mask, so it returns every nearby collider, and
				// the layer 9 test below picks out the enemies.
				Collider[] colls = Physics.OverlapSphere(particles[i].position, 0.4f);
				foreach(Collider col in colls) {
					if(col.gameObject.layer == 9 && !enemiesHit.Contains(col.gameObject)) {
						enemiesHit.Add(col.gameObject);
						float dir = 0;
						if(col.transform.position.x < xForm.position.x) {
							dir = -1;
						}
						else {
							dir = 1;
						}
						col.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.Gnome), SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			yield return null;
		}
	}
	
	public override void StartEmitting()
	{
		StopCoroutine("EnemyCollisionTest");
		// Clearing between the stop and the restart lets each new shot hit every enemy once again.
		enemiesHit.Clear();
		StartCoroutine("EnemyCollisionTest");
		if(GetComponent<ParticleEmitter>())
			GetComponent<ParticleEmitter>().Emit();
		foreach(ParticleEmitter eachEmitter in childParticleEmitters) {
			eachEmitter.Emit();
		}
	}
}
