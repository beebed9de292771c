/*
 * Damage trigger for the Panda slam. Activate, optionally moving the object first, sets DAMAGE,
 * enables the object and restarts DeactivateTrigger. DeactivateTrigger first hits enemies within 1
 * unit, then for 0.2 seconds casts horizontal rays of length range each frame, damaging and
 * pushing back each enemy collider once, with damage falling off by distance, and then deactivates
 * the object. ActivateAirCollisionCheck separately runs an endless coroutine that casts two short
 * downward rays each frame until it is turned off. owner must be set through SetPlayerController
 * before either path runs, since both read owner.Alive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PandaSlamTrigger : BaseWeapon {
	
	/// <summary>
	/// Colliders already damaged in the current slam, shared by the radial pass and both ray sweeps
	/// so each enemy is hit only once.
	/// </summary>
	private List<Collider> enemiesHit;
	
	private readonly LayerMask layerMaskEnemies = 1 << 9;
	private readonly LayerMask layerMaskLevel = 1 << 8;
	
	public override void LoadWeaponProperties() {
		
	}
	
	public void SetPlayerController(PlayerController aPC) {
		owner = aPC;
	}
	
	void Awake() {
		enemiesHit = new List<Collider>();
		xForm = transform;
	}

	public void Activate(Vector3 newPosition, float range, float damage) {
		xForm.position = newPosition;
		Activate(range, damage);
	}

/******************************************************************/
	public void ActivateAirCollisionCheck(bool activate, float damage) {
		if(activate) {
			DAMAGE = damage;
			gameObject.SetActive(true);
			StopCoroutine("AirCasting");
			StartCoroutine("AirCasting");
		}
		else {
			StopCoroutine("AirCasting");
		}
	}
	
	/// <summary>
	/// Same as the overload above, but keeps the current DAMAGE.
	/// </summary>
	public void ActivateAirCollisionCheck(bool activate) {
		if(activate) {
			gameObject.SetActive(true);
			StopCoroutine("AirCasting");
			StartCoroutine("AirCasting");
		}
		else {
			StopCoroutine("AirCasting");
		}
	}
	
	/// <summary>
	/// Loops every frame until stopped by ActivateAirCollisionCheck(false) or by the object being
	/// deactivated.
	/// </summary>
	IEnumerator AirCasting() {
		while(true) {
			RaycastHit hit;

			// Two rays start 0.5 units left and right of the trigger and reach 1 unit down. There
			// is no hit list here, so an enemy under a ray is damaged again every frame, with
			// direction 0.
			Physics.Raycast(xForm.position - Vector3.right * 0.5f, Vector3.down, out hit, 1f, layerMaskEnemies);
			// A missed raycast leaves hit empty, so hit.transform is null and nothing is damaged.
			if(hit.transform && owner.Alive)
				hit.transform.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, 0f, PlayerType.CharacterType.Panda), SendMessageOptions.DontRequireReceiver);

			Physics.Raycast(xForm.position + Vector3.right * 0.5f, Vector3.down, out hit, 1f, layerMaskEnemies);			
			if(hit.transform && owner.Alive)
				hit.transform.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, 0f, PlayerType.CharacterType.Panda), SendMessageOptions.DontRequireReceiver);

			yield return null;
		}
	}	
	
/******************************************************************/
	
	public void Activate(float range, float damage) {
		DAMAGE = damage;
		gameObject.SetActive(true);
		enemiesHit.Clear();
		StopCoroutine("DeactivateTrigger");
		StartCoroutine("DeactivateTrigger", range);
	}
	
	IEnumerator DeactivateTrigger(float range) {
		enemiesHit = new List<Collider>();
		// The first pass catches enemies within 1 unit of the impact point, and they take full
		// DAMAGE.
		Collider[] cols = Physics.OverlapSphere(xForm.position, 1f, layerMaskEnemies);
		foreach(Collider col in cols) {
			if(!enemiesHit.Contains(col) && NotBlockedByWall(col)) {
				float dir = 0f;
				if(col.transform.position.x < xForm.position.x) {
					dir = -1f;
				}
				else {
					dir = 1f;
				}
				
				enemiesHit.Add(col);
				EnemyModel victim = col.transform.GetComponent<EnemyModel>();
				if(victim && !victim.isDead && owner.Alive) {
					// ForcePushback receives a force of 50 together with the side of the slam the
					// enemy is on.
					victim.ForcePushback(new Vector2(50, dir));
					victim.ApplyDamage(new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.Panda));
				}
			}
		}
		
		// The sweeps repeat for 0.2 seconds of frames, so enemies that cross the lines just after
		// impact are still hit once.
		float timer = 0.2f;
		while(timer > 0f) {
			RaycastHit[] hitsL = Physics.RaycastAll(xForm.position, Vector3.left, range, layerMaskEnemies);
			RaycastHit[] hitsR = Physics.RaycastAll(xForm.position, Vector3.right, range, layerMaskEnemies);
			Debug.DrawLine(xForm.position, xForm.position + Vector3.left * range);
			Debug.DrawLine(xForm.position, xForm.position + Vector3.right * range);
			foreach(RaycastHit hit in hitsR) {
				if(!enemiesHit.Contains(hit.collider) && NotBlockedByWall(hit.collider)) {
					float dir = 0f;
					if(hit.collider.transform.position.x < xForm.position.x) {
						dir = -1f;
					}
					else {
						dir = 1f;
					}
					
					enemiesHit.Add(hit.collider);
					EnemyModel victim = hit.transform.GetComponent<EnemyModel>();
					if(victim && !victim.isDead && owner.Alive) {
						victim.ForcePushback(new Vector2(50, dir));
						// Damage falls off linearly along the ray: with range 10 and DAMAGE 100,
						// an enemy hit at distance 4 takes 100 * (10 - 4) / 10 = 60.
						victim.ApplyDamage(new WeaponTable.AttackInfo(DAMAGE * (range - hit.distance) / range, owner, dir, PlayerType.CharacterType.Panda));
					}
				}
			}
			foreach(RaycastHit hit in hitsL) {
				if(!enemiesHit.Contains(hit.collider) && NotBlockedByWall(hit.collider)) {
					float dir = 0f;
					if(hit.collider.transform.position.x < xForm.position.x) {
						dir = -1f;
					}
					else {
						dir = 1f;
					}
					enemiesHit.Add(hit.collider);
					EnemyModel victim = hit.transform.GetComponent<EnemyModel>();
					if(victim && !victim.isDead && owner.Alive) {
						victim.ForcePushback(new Vector2(50, dir));
						victim.ApplyDamage(new WeaponTable.AttackInfo(DAMAGE * (range - hit.distance) / range, owner, dir, PlayerType.CharacterType.Panda));
					}
				}
			}
			timer -= Time.deltaTime;
			yield return null;
		}
		// Deactivating also stops any AirCasting coroutine still running on this object.
		gameObject.SetActive(false);
	}
	
	bool NotBlockedByWall(Collider col)
	{
		// Any level-layer collider between the trigger and the enemy's pivot blocks the hit.
		if(Physics.Linecast(xForm.position, col.transform.position, layerMaskLevel))
			return false;
		
		return true;
	}
}
