/*
 * Fires a particle-based electric attack, with emission rate and damage taken from the owner's
 * Mage character data. StartEmitting emits one particle at once, rate-limited by the emission
 * interval, then after one interval switches the main emitter and the sparks emitter to continuous
 * emission. Particle collisions with enemy-layer objects send damage, pushing toward whichever
 * side of the emitter the enemy stands on.
 */
using UnityEngine;
using System.Collections;

public class ElectricityEmitter : BaseWeaponEmitter {

	public ParticleEmitter energySparks;

	float EMISSION;
	float emissionOnBeginShoot;

	public override void LoadWeaponProperties(){
		xForm = transform;
		
		DAMAGE = owner.characters[(int)PlayerType.CharacterType.Mage].WeaponDamage;
		EMISSION = owner.characters[(int)PlayerType.CharacterType.Mage].WeaponEmissionRate;
		GetComponent<ParticleEmitter>().maxEmission = EMISSION;
		GetComponent<ParticleEmitter>().minEmission = EMISSION;
	}

	public override void StartEmitting(){
		//first the single electric ball is emitted from the emitter
		if(!singleEmitted && !GetComponent<ParticleEmitter>().emit && Time.time - lastEmitTime > 1f/EMISSION){
			emissionOnBeginShoot = xForm.GetComponent<ParticleEmitter>().maxEmission;
			xForm.GetComponent<ParticleEmitter>().minEmission = 1;
			xForm.GetComponent<ParticleEmitter>().maxEmission = 1;
			xForm.GetComponent<ParticleEmitter>().Emit();
			xForm.GetComponent<ParticleEmitter>().minEmission = emissionOnBeginShoot;
			xForm.GetComponent<ParticleEmitter>().maxEmission = emissionOnBeginShoot;
			lastEmitTime = Time.time;
			singleEmitted = true;
		}
		// Restarting by name means repeated calls postpone continuous emission by a full interval
		// each time.
		StopCoroutine("DelayedEmitStart");
		StartCoroutine("DelayedEmitStart");
	}

	IEnumerator DelayedEmitStart () {
		yield return new WaitForSeconds(1f/EMISSION);
		xForm.GetComponent<ParticleEmitter>().emit = true;
		energySparks.emit = true;
	}

	public override void StopEmitting () {
		// Cancels a pending delayed start so it cannot switch emission back on after this call.
		StopCoroutine("DelayedEmitStart");
		base.StopEmitting();
		energySparks.ClearParticles();
	}
		
	void OnParticleCollision (GameObject objectHit) {
		if(objectHit.layer == 9){ //layer = enemy
				
			if(transform.position.x < objectHit.transform.position.x){
				direction = 1f;
			}else{
				direction = -1f;
			}
			objectHit.gameObject.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, direction, PlayerType.CharacterType.Mage), SendMessageOptions.DontRequireReceiver);
		}
	}
}
