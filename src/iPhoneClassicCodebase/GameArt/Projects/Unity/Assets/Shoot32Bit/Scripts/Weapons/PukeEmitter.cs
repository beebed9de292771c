/*
 * Zombie puke weapon built on legacy particle emitters. LoadWeaponProperties reads damage and
 * speed from the owner's Zombie character data, then scales the main emitter's emission and the
 * candy child emitters' velocity and emission in proportion to that speed. Enemy hits come from
 * particle collisions. StartEmitting can fire one single particle while the emitter is idle, then
 * restarts the EmitChild coroutine.
 */
using UnityEngine;

public class PukeEmitter : BaseWeaponEmitter {
	public ParticleEmitter[] candyEmitters;
	public float[] emitterEmissions;
	private float localVelocity;
	
	public override void LoadWeaponProperties() {
		xForm = transform;

		DAMAGE = owner.characters[(int)PlayerType.CharacterType.Zombie].WeaponDamage;
		localVelocity = owner.characters[(int)PlayerType.CharacterType.Zombie].WeaponSpeed;
		
		// set the main velocity
		GetComponent<ParticleEmitter>().localVelocity = new Vector3(0f, localVelocity, 0f);
		// Emission is proportional to speed: at a WeaponSpeed equal to
		// LOCAL_VELOCITY_ZOMBIE_PUKE_INITAL the rate is EMISSION_ZOMBIE_PUKE_INITIAL, and at
		// double that speed it is double, rounded to an int.
		GetComponent<ParticleEmitter>().maxEmission =
			Mathf.RoundToInt(WeaponTable.EMISSION_ZOMBIE_PUKE_INITIAL * localVelocity / WeaponTable.LOCAL_VELOCITY_ZOMBIE_PUKE_INITAL);
		
		// Equal min and max give the main emitter a fixed emission rate.
		GetComponent<ParticleEmitter>().minEmission = GetComponent<ParticleEmitter>().maxEmission;
		
		foreach(ParticleEmitter candyEmitter in candyEmitters) {
			candyEmitter.localVelocity = new Vector3(0, 
				WeaponTable.LOCAL_VELOCITY_CANDY_INITIAL * localVelocity / WeaponTable.LOCAL_VELOCITY_ZOMBIE_PUKE_INITAL,
				0);
			candyEmitter.minEmission = Mathf.RoundToInt(WeaponTable.EMISSION_CANDY_INITIAL * localVelocity / WeaponTable.LOCAL_VELOCITY_ZOMBIE_PUKE_INITAL);
			// Candy emitters get a spread of exactly one between their min and max emission.
			candyEmitter.maxEmission = candyEmitter.minEmission + 1;
		}
	}
	
	void OnParticleCollision(GameObject objectHit)
	{
		if(objectHit.layer == 9) {
			// direction points away from the emitter: 1 when the enemy is to the right, -1
			// otherwise.
			if(transform.position.x < objectHit.transform.position.x) {
				direction = 1;
			}
			else {
				direction = -1;
			}
			objectHit.gameObject.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, direction, PlayerType.CharacterType.Zombie), SendMessageOptions.DontRequireReceiver);	
		}
	}
	
	public override void StartEmitting()
	{
		// The last slot holds the main emitter's rate while it is swapped out below.
		emitterEmissions = new float[candyEmitters.Length + 1];
		// One particle is fired only when continuous emission is off, more than one emission
		// interval has passed since the last one (1 / 20 = 0.05 s at a rate of 20), and
		// singleEmitted is not set.
		if(!GetComponent<ParticleEmitter>().emit && 
			Time.time - lastEmitTime > 1f / GetComponent<ParticleEmitter>().minEmission &&
			!singleEmitted) {
			emitterEmissions[emitterEmissions.Length - 1] =GetComponent<ParticleEmitter>().minEmission;
			// Min and max are set to 1 around Emit() so it fires a single particle, then the saved
			// rate is restored.
			GetComponent<ParticleEmitter>().minEmission = 1;
			GetComponent<ParticleEmitter>().maxEmission = 1;
			GetComponent<ParticleEmitter>().Emit();
			GetComponent<ParticleEmitter>().minEmission = emitterEmissions[emitterEmissions.Length - 1];
			GetComponent<ParticleEmitter>().maxEmission = emitterEmissions[emitterEmissions.Length - 1];
			lastEmitTime = Time.time;
			singleEmitted = true;
		}
		StopCoroutine("EmitChild");
		StartCoroutine("EmitChild");
	}
}
