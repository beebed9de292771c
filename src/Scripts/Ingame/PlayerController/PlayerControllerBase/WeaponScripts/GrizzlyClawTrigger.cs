/*
 * Applies a short claw hit. Activate moves and enables the trigger, clears the hit list and
 * restarts a half-second loop. Each frame the loop damages enemy-layer colliders within the
 * collider's radius, each collider at most once per activation, and when the time runs out it
 * deactivates the object. The collider itself is disabled in Awake, so hits come from the overlap
 * queries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GrizzlyClawTrigger : BaseWeapon {
	
	float triggerRadius;
	List<Collider> enemiesHit;
	
	readonly LayerMask layerMaskEnemies = 1 << 9;
	readonly LayerMask layerMaskLevel = 1 << 8;

	public override void LoadWeaponProperties(){
		DAMAGE = 50f;
	}
	
	public void SetPlayerController(PlayerController aPC){
		owner = aPC;
	}

	void Awake () {
		enemiesHit = new List<Collider>();
		xForm = transform;
		SphereCollider collider = (SphereCollider)GetComponent<Collider>();
		triggerRadius = collider.radius;
		GetComponent<Collider>().enabled = false;
	}
	
	public void Activate	(Vector3 newPosition){
		xForm.position = newPosition;
		Activate();
	}
	
	public void Activate () {
		gameObject.SetActive(true);
		enemiesHit.Clear();
		StopCoroutine("DeactivateTrigger");
		StartCoroutine("DeactivateTrigger");
	}
	
	IEnumerator DeactivateTrigger () {
		float timer = 0.5f;
		while(timer > 0f){
			Collider[] colls = Physics.OverlapSphere(xForm.position, triggerRadius, layerMaskEnemies);
			foreach(Collider col in colls){
				if(!enemiesHit.Contains(col) && NotBlockedByWall(col)){
					float dir = 0f;
					if(col.transform.position.x < xForm.position.x){
						dir = -1;
					}else{
						dir = 1;
					}
					enemiesHit.Add(col);
					col.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.Panda), SendMessageOptions.DontRequireReceiver);
				}
			}
			timer -= Time.deltaTime;
			yield return null;
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A mostly sideways enemy counts as reachable without a ray when the horizontal gap times 1.5
	/// exceeds the vertical gap; dx 2 and dy 2.5 give 3 &gt; 2.5. Otherwise a linecast against the
	/// level layer blocks the hit.
	/// </summary>
	bool NotBlockedByWall(Collider col){
		if(Mathf.Abs(xForm.position.x - col.transform.position.x) * 1.5f > Mathf.Abs(xForm.position.y - col.transform.position.y)){
			return true;
		}
		if(Physics.Linecast(xForm.position, col.transform.position, layerMaskLevel)){
			return false;
		}
		return true;
	}
}
