/*
 * Drives a thrown egg that explodes when it comes within reach of an active enemy, or once its
 * rigidbody slows below a speed threshold after a half-second grace period. An explosion requests
 * camera shake, plays a sound and damages every enemy-layer collider within RANGE, pushing each
 * away from the side of the egg it lies on. It then spawns a particle effect and deactivates the
 * egg. OnEnable clears hadExploded and starts the speed check, which loops while the object stays
 * active.
 */
using UnityEngine;
using System.Collections;

public class EggScript : BaseWeapon {
	public AudioClip explodeSound;
	
	readonly LayerMask layerMaskEnemies = 1 << 9;

	float activateCameraShake;

	/// <summary>
	/// Compared against velocity.sqrMagnitude, so 2.5 corresponds to a speed of about 1.58 units
	/// per second.
	/// </summary>
	float sqrExplodeVelocity;

	float colliderRadius;

	bool hadExploded;

	public override void LoadWeaponProperties(){
		DAMAGE = owner.characters[(int)PlayerType.CharacterType.Bird].WeaponDamage;
		RANGE = owner.characters[(int)PlayerType.CharacterType.Bird].WeaponRange;
	}
	
	void Awake () {
		activateCameraShake = 2f;
		sqrExplodeVelocity = 2.5f;
		xForm = gameObject.transform;
		colliderRadius = gameObject.GetComponent<SphereCollider>().radius;
	}

	public override void OnEnable () {
		base.OnEnable();
		hadExploded = false;
		StartCoroutine(DistanceCheck());
	}
	
	void FixedUpdate () {
		// The enemy proximity test runs every physics step; once Explode deactivates the object,
		// FixedUpdate stops being called.
		if(HasHitEnemy()){
			StartCoroutine(Explode());
		}
	}
		
	IEnumerator DistanceCheck () {
		//wait a little...
		yield return new WaitForSeconds(0.5f);

		while (gameObject.activeInHierarchy) {
			if(xForm.GetComponent<Rigidbody>().velocity.sqrMagnitude < sqrExplodeVelocity && hadExploded == false){
				StartCoroutine(Explode());
			}
			yield return null;
		}
	}
	
	bool HasHitEnemy () {
		float distance = 0f;
		float distanceTest = 0f;

		foreach(EnemyModel e in Instantiator.Instance.activeEnemies){
			// Squared distance from the enemy's CharacterController centre, in world space, to the
			// egg. It is tested against the squared sum of both radii plus 0.8: radii 0.5 and 0.3
			// give 0.64 + 0.8 = 1.44, so the egg triggers within 1.2 units.
			distance = Vector3.SqrMagnitude(e.XForm.TransformPoint(e.CharacterController.center) - xForm.position);
			distanceTest = (e.CharacterController.radius + colliderRadius) * (e.CharacterController.radius + colliderRadius);
			if(distanceTest + 0.8f > distance){
				return true;
			}
		}
		return false;
	}
	
	public IEnumerator Explode(){
		GamePlayController.Handler.OnPlayerShootHeavyWeapon(OwnerID, new Vector2(activateCameraShake, WeaponTable.BIG_WEAPON_CAMERA_SHAKE_TIME));

		AudioUtils.PlayClipAtPoint(explodeSound, xForm.position);

		Collider[] colls = Physics.OverlapSphere(xForm.position, RANGE, layerMaskEnemies);
		
		foreach(Collider col in colls){
			float dir = 0f;
			
			if(col.transform.position.x < xForm.position.x){
				dir = -1;
			}else{
				dir = 1;
			}
			col.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.Bird), SendMessageOptions.DontRequireReceiver);
		}
		Instantiator.Instance.SpawnParticleEffect(xForm.position, Instantiator.ParticleSpawnType.EggExplosion);
		gameObject.SetActive(false);
		hadExploded = true;
		yield return null;
	}
}
