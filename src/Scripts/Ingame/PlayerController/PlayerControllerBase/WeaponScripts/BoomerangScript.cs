/*
 * Moves a boomerang along x each physics step and sorts what it touches by layer. Enemies take
 * damage. The first wall contact reverses its direction and spin, but only while the global enemy
 * slowdown is exactly 1; any other wall contact stops the spin sound and deactivates it. A
 * banana-layer collider reports a hit to the gameplay handler once arming has elapsed. OnEnable
 * resets the moving and wall flags, starts the looping spin sound and restarts the arming timer,
 * so each reactivation behaves as a fresh throw.
 */
using UnityEngine;
using System.Collections;

public class BoomerangScript : BaseWeapon {
	
	public TrailRenderer trailLeft;
	public TrailRenderer trailRight;
	public ObjectRotator rotatorr;
	
	public AudioClip spinSound;
	
	bool moving;
	bool hitWall = false;
	bool armed = false;
	
	AudioSource audioSource = null;

	/// <summary>
	/// Seconds after enabling before banana-layer contacts count; ArmedTimer clears armed at its
	/// start and sets it after this delay.
	/// </summary>
	float ARME_WEAPON_TIMEOUT = 0.1f;

	public override void LoadWeaponProperties(){
		DAMAGE = owner.characters[(int)PlayerType.CharacterType.Monkey].WeaponDamage;
		SPEED = 25f;
	}
	
	/// <summary>
	/// Levels 2 and 3 enable both trails with lengths of 0.12 s and 0.24 s; any other level
	/// disables them. Nothing changes unless both trail renderers are assigned.
	/// </summary>
	public void SetTrailProperties(int level)
	{
		switch (level) {
		case 2:
			if(trailLeft != null && trailRight != null) {
				trailLeft.enabled = true;
				trailRight.enabled = true;
				trailLeft.time = 0.12f;
				trailRight.time = 0.12f;
			}
			break;
		case 3:
			if(trailLeft != null && trailRight != null) {
				trailLeft.enabled = true;
				trailRight.enabled = true;
				trailLeft.time = 0.24f;
				trailRight.time = 0.24f;
			}
			break;
		default:
			if(trailLeft != null && trailRight != null){
				trailLeft.enabled = false;
				trailRight.enabled = false;
			}
			break;
		}
	}

	void Awake () {
		xForm = gameObject.transform;
		audioSource = gameObject.GetComponent<AudioSource>();
	}
		
	public override void OnEnable () {
		
		base.OnEnable();
		moving = true;
		hitWall = false;

		AudioUtils.PlayLoopingSound(audioSource, spinSound);

		// Stopping by name before starting keeps a single timer running, so re-enabling within 0.1
		// s restarts the arming window instead of letting an older timer arm early.
		StopCoroutine("ArmedTimer");
		StartCoroutine("ArmedTimer");
	}

	IEnumerator ArmedTimer () {
		armed = false;

		yield return new WaitForSeconds(ARME_WEAPON_TIMEOUT);

		armed = true;
	}
	
	void FixedUpdate () {
		if(moving){
			// direction is a signed scalar on the x axis; at SPEED 25 with a 0.02 s physics step
			// the boomerang moves 0.5 units per step.
			xForm.position = xForm.position + direction*Vector3.right*SPEED*Time.deltaTime;
		}
	}
	
	void OnTriggerEnter(Collider col){
		switch(col.gameObject.layer){
			case 9: //enemy
				Instantiator.Instance.SpawnParticleEffect(xForm.position, Instantiator.ParticleSpawnType.EnemyImpactSmall);
				col.gameObject.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, direction, PlayerType.CharacterType.Monkey), SendMessageOptions.DontRequireReceiver);
				break;
			
			case 8: //env
				// A wall reverses the boomerang only once per throw, and only when
				// GlobalEnemySlowdown equals 1; otherwise the contact ends the throw.
				if(hitWall == false && GamePlayController.Instance.GlobalEnemySlowdown == 1f){
					direction = -direction;
					hitWall = true;
					rotatorr.rotateSpeed = -rotatorr.rotateSpeed;
				} else {
					AudioUtils.StopLoopingSound(audioSource, spinSound);

					moving = false;
					gameObject.SetActive(false);
				}
				break;

			case 10: // banana
				if (armed)
				{
					GamePlayController.Handler.OnBananaHitPlayer(col.GetComponent<PlayerController>(), this);
				}
				break;
		}
	}
}
