/*
 * Runs the yeti's frost breath. LoadWeaponProperties copies range, damage and speed from the Yeti
 * character data onto every child particle emitter: range becomes particle lifetime and speed
 * becomes local y velocity. StartEmitting creates fresh frozen and hit lists and emits once.
 * EnemyCollisionTest samples every third main-emitter particle. Per breath it freezes and pushes
 * back each unfrozen enemy once, damages each already-frozen enemy once and resets each ice cube's
 * freeze length once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class FrostBreath : BaseWeaponEmitter {
	
	/// <summary>
	/// Both lists are replaced on every StartEmitting, so the once-per-breath rules start over with
	/// each breath.
	/// </summary>
	List<GameObject> enemiesFrozen;
	List<GameObject> enemiesHit;
	
	public ParticleEmitter mainEmitter;
	public float frostAttackDistance;
	float range;
	float speed;
	
	public override void StartEmitting () {
		enemiesFrozen = new List<GameObject>();
		enemiesHit = new List<GameObject>();
		EmitChildOnce();
	}
	
	public override void StopEmitting () {
		base.StopEmitting();
	}
	
	public override void LoadWeaponProperties(){
		base.LoadWeaponProperties();
		
		range = owner.characters[(int)PlayerType.CharacterType.Yeti].WeaponRange;
		DAMAGE = owner.characters[(int)PlayerType.CharacterType.Yeti].WeaponDamage;
		speed = owner.characters[(int)PlayerType.CharacterType.Yeti].WeaponSpeed;
		
		ParticleEmitter[] emitters = xForm.GetComponentsInChildren<ParticleEmitter>(true);
		
		foreach(ParticleEmitter emitter in emitters){
			// Lifetime spans range minus 0.2 up to range; for example range 3 gives 2.8 to 3
			// seconds.
			emitter.minEnergy = range-0.2f;
			emitter.maxEnergy = range;
			
			Vector3 vel = emitter.localVelocity;
			vel.y = speed;
			emitter.localVelocity = vel;
		}
	}
	
	IEnumerator EnemyCollisionTest () {
		while(gameObject.activeInHierarchy){
			Particle[] particles = mainEmitter.particles;
			for(int i = 0; i < particles.Length; i += 3){
				Collider[] colls = Physics.OverlapSphere(particles[i].position, frostAttackDistance);
				foreach(Collider col in colls){
					if(col.gameObject.layer == 9){
						EnemyModel enemy = col.gameObject.GetComponent<EnemyModel>();
						if(enemy != null){	
							float dir = 0f;
							if(owner.XForm.position.x < enemy.transform.position.x){
								dir = 1f;
							}else{
								dir = -1f;
							}
							
							// An enemy frozen by this breath is not also damaged by it, because
							// the damage branch excludes anything in enemiesFrozen.
							if(!enemiesFrozen.Contains(col.gameObject) && enemy.Frozen == false){
								// Each freeze counts toward the Yeti kill statistic, and the
								// freeze length is looked up by character level.
								owner.characters[(int)PlayerType.CharacterType.Yeti].STATS_KILL_COUNT ++;
								GamePlayController.Handler.OnFreezeEnemy(enemy, WeaponTable.FROST_LENGTH_YETI[owner.characters[(int)PlayerType.CharacterType.Yeti].CharacterLevel], owner);
								enemy.ForcePushback(new Vector2(WeaponTable.PUSHBACK[(int)PlayerType.CharacterType.Yeti], dir));
								enemiesFrozen.Add(col.gameObject);
							}else if(enemy.Frozen == true && !enemiesHit.Contains(col.gameObject) && !enemiesFrozen.Contains(col.gameObject)){
								enemy.ApplyDamage(new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.Yeti));
								enemiesHit.Add(col.gameObject);
							}
						}
					} else if(col.gameObject.layer == 25 && !enemiesHit.Contains(col.gameObject)){  //level - frost emitter
						IceCube iceCube = col.gameObject.GetComponent<IceCube>();
						if (iceCube) {
							iceCube.ResetFreezelength(); 
							enemiesHit.Add(col.gameObject);
						}
					}
				}
			}
			yield return null;
		
		}
	}
}
