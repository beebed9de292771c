/*
 * Runs the dragon's flame jet from four particle emitters. StartEmitting fires one burst from all
 * four, rate-limited by the round-flames minimum emission. After that interval it turns all four
 * on continuously and starts a loop that sets the round and burning flames' world velocity along
 * the owner's current horizontal movement. EnemyCollisionTest samples every third round-flame
 * particle and damages enemy-layer colliders near it. For environment contacts far enough from the
 * emitter, it spawns a ground flame where a downward ray hits the environment.
 */
using UnityEngine;
using System.Collections;

public class FlamethrowerEmitter : BaseWeaponEmitter {
	/// <summary>
	/// Applied to the Dragon weapon damage; for example 20 becomes 22.
	/// </summary>
	private const float AIR_FLAMES_DAMAGE_MULTIPLIER = 1.1f;

	public ParticleEmitter roundFlamesEmitter;
	public ParticleEmitter burningFlamesEmitter;
	public ParticleEmitter glowBackgroundEmitter;
	public ParticleEmitter jetStartFlamesEmitter;
	
	
	/// <summary>
	/// Radius of the overlap test around each sampled particle and the length of the downward
	/// ground ray.
	/// </summary>
	public float fireAttackDistance;
	float roundFlamesEmission;
	float burningFlamesEmission;
	float glowBackgroundEmission;
	float jetStartFlameEmission;
	
	RaycastHit hitInfo;
	readonly LayerMask layerMaskEnvironment = 1 << 8;
	
	public override void LoadWeaponProperties(){
		xForm = transform;
		
		DAMAGE = owner.characters[(int)PlayerType.CharacterType.Dragon].WeaponDamage*AIR_FLAMES_DAMAGE_MULTIPLIER;
	}
	
	public override void StartEmitting () {
		// The single burst happens only when three conditions hold: continuous emission is off,
		// more than one interval (1 / minEmission) has passed since the last burst, and
		// singleEmitted is still false.
		if(roundFlamesEmitter.emit == false && Time.time - lastEmitTime > 1f/roundFlamesEmitter.minEmission && singleEmitted == false){
			// Saves each emitter's maximum rate and forces min and max to 1 for one Emit call.
			// Afterwards both min and max are restored to the saved maximum.
			roundFlamesEmission = roundFlamesEmitter.maxEmission;
			burningFlamesEmission = burningFlamesEmitter.maxEmission;
			glowBackgroundEmission = glowBackgroundEmitter.maxEmission;
			jetStartFlameEmission = jetStartFlamesEmitter.maxEmission;
			
			roundFlamesEmitter.maxEmission = 1;
			roundFlamesEmitter.minEmission = 1;
			burningFlamesEmitter.maxEmission = 1;
			burningFlamesEmitter.minEmission = 1;
			glowBackgroundEmitter.minEmission = 1;
			glowBackgroundEmitter.maxEmission = 1;
			jetStartFlamesEmitter.maxEmission = 1;
			jetStartFlamesEmitter.minEmission = 1;
			
			roundFlamesEmitter.Emit();
			burningFlamesEmitter.Emit ();
			glowBackgroundEmitter.Emit ();
			jetStartFlamesEmitter.Emit ();
			
			roundFlamesEmitter.maxEmission = roundFlamesEmission;
			roundFlamesEmitter.minEmission = roundFlamesEmission;
			burningFlamesEmitter.maxEmission = burningFlamesEmission;
			burningFlamesEmitter.minEmission = burningFlamesEmission;
			glowBackgroundEmitter.minEmission = glowBackgroundEmission;
			glowBackgroundEmitter.maxEmission = glowBackgroundEmission;
			jetStartFlamesEmitter.maxEmission = jetStartFlameEmission;
			jetStartFlamesEmitter.minEmission = jetStartFlameEmission;
			lastEmitTime = Time.time;
			singleEmitted = true;
		}
		StopCoroutine("DelayedEmitStart");
		StartCoroutine("DelayedEmitStart");
	}
	
	public override void StopEmitting () {
		StopCoroutine("DelayedEmitStart");
		base.StopEmitting();
	}
	
	IEnumerator DelayedEmitStart () {
		yield return new WaitForSeconds(1f/roundFlamesEmitter.minEmission);
		roundFlamesEmitter.emit = true;
		burningFlamesEmitter.emit = true;
		glowBackgroundEmitter.emit = true;
		jetStartFlamesEmitter.emit = true;
		
		// Started by name once emission turns on; it keeps following the owner's direction while
		// the object stays active.
		StartCoroutine("ChangeParticleSpeedBasedOnPlayerDirection");
	}
	
	IEnumerator ChangeParticleSpeedBasedOnPlayerDirection () {
		while(gameObject.activeInHierarchy){
			burningFlamesEmitter.worldVelocity = new Vector3(owner.CurrentXMovementDirection, 0f, 0f);
			roundFlamesEmitter.worldVelocity = new Vector3(owner.CurrentXMovementDirection, 0f, 0f);
			yield return null;
		}
	}
	
	IEnumerator EnemyCollisionTest () {
		while(gameObject.activeInHierarchy){
			Particle[] particles = roundFlamesEmitter.particles;
			// Only every third particle is tested, cutting overlap queries to about a third of the
			// particle count.
			for(int i = 0; i < particles.Length; i += 3){
				Collider[] colls = Physics.OverlapSphere(particles[i].position, fireAttackDistance);
				foreach(Collider col in colls){
					if(col.gameObject.layer == 9){//enemy
						float dir = 0f;
						if(col.transform.position.x < xForm.position.x){
							dir = -1;
						}else{
							dir = 1;
						}
						col.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.Dragon), SendMessageOptions.DontRequireReceiver);
					}else if(col.gameObject.layer == 8){//gameEnvironment
						// Ground flames need a particle farther than twice fireAttackDistance from
						// the emitter, since both sides are squared; with a distance of 1.5 the
						// threshold is 3 units.
						if((particles[i].position - xForm.position).sqrMagnitude > fireAttackDistance*fireAttackDistance*4f) {
							if (Physics.Raycast(particles[i].position, Vector3.down, out hitInfo, fireAttackDistance, layerMaskEnvironment)) {
								Instantiator.Instance.SpawnGroundFlame(hitInfo.point, owner);
							}
						}
					}
				}
			}
			yield return null;
		}
	}
}
