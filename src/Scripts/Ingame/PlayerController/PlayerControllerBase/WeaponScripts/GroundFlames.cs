/*
 * Burns enemies standing in a ground fire, dealing Dragon weapon damage times 0.9. Activate starts
 * the particle effect and a loop. Every burnFrequency seconds for flameBurnTime seconds, the loop
 * damages all enemy-layer colliders within burnRadius. It then waits one more second and
 * deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class GroundFlames : BaseWeapon {
	private const float GROUND_FLAMES_DAMAGE_MULTIPLIER = 0.9f;

	public float flameBurnTime = 1.5f;
	public float burnFrequency = 0.2f;
	public float burnRadius = 2f;
	
	ParticleSystemActivator particleSystemActivator;
	readonly LayerMask layerMaskEnemies = 1 << 9;
	
	void Awake () {
		particleSystemActivator = GetComponent<ParticleSystemActivator>();
		xForm = transform;
	}
	
	public override void LoadWeaponProperties(){
		DAMAGE = owner.characters[(int)PlayerType.CharacterType.Dragon].WeaponDamage*GROUND_FLAMES_DAMAGE_MULTIPLIER;
	}
	
	public void Activate () {
		particleSystemActivator.Activate();
		StartCoroutine(CheckIfEnemiesAreInFlames());
	}
	
	IEnumerator CheckIfEnemiesAreInFlames () {
		float timer = flameBurnTime;
		while (timer > 0f) {
			Debug.DrawLine(xForm.position, xForm.TransformPoint(Vector3.up*burnRadius), Color.cyan);
			Collider[] colls = Physics.OverlapSphere(xForm.position, burnRadius, layerMaskEnemies);
			foreach(Collider col in colls){
				float dir = 0f;
				if(col.transform.position.x < xForm.position.x){
					dir = -1;
				}else{
					dir = 1;
				}
				
				col.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.Dragon), SendMessageOptions.DontRequireReceiver);
			}
			// Counts down by burnFrequency rather than measured time: with 1.5 and 0.2 the loop
			// runs 8 ticks (1.5, 1.3, down to 0.1), so an enemy staying in range is hit up to 8
			// times.
			timer -= burnFrequency;
			yield return new WaitForSeconds(burnFrequency);
		}
		// Damage has already stopped during this final one-second wait, after which the object is
		// deactivated.
		yield return new WaitForSeconds(1f);
		gameObject.SetActive(false);
	}
}
