/*
 * A dropped mine weapon: it falls through an ObjectDrop component, and on landing it either plays
 * a landing sound or reports that it fell into a hole. When an enemy-layer collider enters its
 * trigger, it checks for level geometry in the way and, if clear, reports the explosion to
 * GamePlayController.Handler along with a camera shake. The blast itself runs only when
 * StartExplosion is called. The blast damages every enemy-layer collider within RANGE times a
 * fixed multiplier, counts them for an achievement check when the local player owns the mine,
 * spawns a particle effect and deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class MineScript : BaseWeapon {

	/// <summary>
	/// Scales RANGE into the OverlapSphere radius used in Explode; the particle effect in Explode
	/// still receives the unscaled RANGE.
	/// </summary>
	private const float EFFECT_RADIUS_MULTIPLIER = 7.5070424f; 

	private readonly LayerMask layerMaskEnemies = 1 << 9;
	private readonly LayerMask layerMaskLevel = 1 << 8;
	private int Stats_Kill_In_One = 0;

	public AudioClip landSound;
	public AudioClip explodeSound;

	private ObjectDrop objectDropComponent;

	private float activateCameraShake;

	public override void LoadWeaponProperties() {
		// 200 dmg default
		DAMAGE = 200f;
		// RANGE comes from the owner's Unicorn character data, so owner has to be set, for example
		// through SetPlayerController, before this runs.
		RANGE = owner.characters[(int)PlayerType.CharacterType.Unicorn].WeaponRange;
	}

	public void SetPlayerController(PlayerController aPC) {
		owner = aPC;
	}
	
	void Awake()
	{
		xForm = transform;
		objectDropComponent = GetComponent<ObjectDrop>();
        // The land handler is subscribed once for the life of the object, so it fires again on
        // every landing after the mine is re-enabled.
        objectDropComponent.onLand += OnLandOccured;
		if(!objectDropComponent) {
			DebugMuffin.LogError("Add ObjectDrop component to the mine");
		}
		activateCameraShake = 2.0f;
	}
	
	void OnLandOccured(object sender, System.EventArgs args)
	{
		ObjectDrop odComp = (ObjectDrop)sender;
		// A landing on a collider tagged FallOffTrigger counts as falling into a hole and is
		// reported instead of playing the land sound.
		if(odComp.hitCollider.tag.Equals("FallOffTrigger"))
			GamePlayController.Handler.OnPoopFeltInHole(this);
		else
			AudioUtils.PlayClipAtPoint(landSound, xForm.position);
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
		// The drop is re-enabled with zero bounce on every activation, so a reused mine falls
		// again from wherever it was placed.
		objectDropComponent.enabled = true;
        objectDropComponent.BounceForce = Vector3.zero;
	}
	
	void OnTriggerEnter(Collider col)
	{
		// Only layer 9, the same layer as layerMaskEnemies, can set the mine off; anything else
		// just logs and returns.
		if(col.gameObject.layer != 9) {
			DebugMuffin.Log("shit felt through here");
			return;	
		}
		if(this.gameObject.activeInHierarchy) {
			// achievement stuff
			if(objectDropComponent.enabled && owner == GamePlayController.Instance.playerController) {
				AchievementManager.AchDropPoopCheck();
			}
			if(NotBlockedByWall(col)) {
				// The handler receives the owner and PoolIndex; the damage itself is applied only
				// later in Explode, which StartExplosion starts.
				GamePlayController.Handler.OnMineExploded(owner, PoolIndex);
				GamePlayController.Handler.OnPlayerShootHeavyWeapon(OwnerID, new Vector2(activateCameraShake, WeaponTable.BIG_WEAPON_CAMERA_SHAKE_TIME));
			}
		}
	}
	
	bool NotBlockedByWall(Collider col)
	{
		// An enemy at greater x within a 1.5 slope skips the wall check: mine at (0,0) and enemy
		// at (2,2) gives 2 * 1.5 = 3 > 2, so true. An enemy at (-2,0) gives -3 > 0, false, and
		// falls through to the linecast.
		if(-(xForm.position.x - col.transform.position.x) * 1.5f > Mathf.Abs(xForm.position.y - col.transform.position.y))
			return true;
		
		if(Physics.Linecast(xForm.position, col.transform.position, layerMaskLevel))
			return false;
		
		return true;
	}

	public void StartExplosion() {
		StartCoroutine("Explode");
	}
	
	IEnumerator Explode()
	{
		if(explodeSound){
			AudioUtils.PlayClipAtPoint(explodeSound, xForm.position);
		}
		Collider[] colls = Physics.OverlapSphere(xForm.position, RANGE * EFFECT_RADIUS_MULTIPLIER, layerMaskEnemies);

		Stats_Kill_In_One = 0;
		
		foreach(Collider col in colls) {
			// Every collider returned counts toward the kill-in-one stat, whether or not the
			// damage actually kills it.
			Stats_Kill_In_One++;
			float dir = 0;
			// dir tells the victim which side the blast came from: -1 when the enemy is left of
			// the mine, 1 otherwise, including equal x.
			if(col.transform.position.x < xForm.position.x) {
				dir = -1;
			}
			else {
				dir = 1;
			}
			col.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.Unicorn), SendMessageOptions.DontRequireReceiver);
		}
		if(owner == GamePlayController.Instance.playerController) {
			AchievementManager.AchPoopKillInOneCheck(Stats_Kill_In_One);
			Stats_Kill_In_One = 0;
		}
		Instantiator.Instance.SpawnParticleEffect(xForm.position + Vector3.up, Instantiator.ParticleSpawnType.UnicornPoopExplosion, RANGE);
		// All the work happens in the first frame; deactivating the object happens before the
		// coroutine's single yield.
		gameObject.SetActive(false);

		yield return null;
	}
}
