/*
 * Runs the frog's tongue attack as one coroutine. PullTongueOut restarts WaitForActivation, which
 * plays the long-tongue animation, shows the line at full length and raycasts along it each frame
 * for a short phase, damaging each enemy once. If the owner is still alive, it requests camera
 * shake, shortens the line to the nearest environment hit within range, clears the hit list and
 * runs a second damage phase. It then hides the line and reports the hit count for the local
 * player's achievement check. The object deactivates at the end, and HideTongue cancels the attack
 * early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(LineRenderer))]
public class LaserScript : BaseWeapon {
	
	float shortTongueTime;
	float longTongueTime;

	float activateCameraShake;

	LineRenderer lineRenderer;
	public LineRendererDummyAnimation lineRendererDummyAnimator;
	private RaycastHit[] hits;
	
	readonly LayerMask layerMaskEnemies = 1 << 9;
	readonly LayerMask layerMaskEnvironment = 1 << 8;
	/// <summary>
	/// Reach used by ShowLine; it defaults to 10 until LoadWeaponProperties sets it from the Frog
	/// weapon range.
	/// </summary>
	float tongueMaxLength = 10f;
	
	RaycastHit hit;

	Animation anim;
	
	const string ANIM_LONG_TONGUE_ATTACK = "LongTongue";

	List<Transform> enemiesHit;

	/// <summary>
	/// Counts enemy hits across both phases of one attack; it is reset when an attack starts and
	/// after it is reported.
	/// </summary>
	int Stats_Kill_In_One;
	
	public override void LoadWeaponProperties(){
		DAMAGE = owner.characters[(int)PlayerType.CharacterType.Frog].WeaponDamage;

		TongueMaxLength = owner.characters[(int)PlayerType.CharacterType.Frog].WeaponRange;
	}
	
	void Awake () {
		xForm = gameObject.transform;
		enemiesHit = new List<Transform>();
		if(!lineRendererDummyAnimator){
			lineRendererDummyAnimator = GetComponent<LineRendererDummyAnimation>();
		}
		if(!lineRendererDummyAnimator){
			DebugMuffin.LogError("lineRendererDummyAnimator not found for frog tongue");
		}
		
		// Durations in seconds of the first and second damage phases.
		shortTongueTime = 0.73333335f;
		longTongueTime = 0.33333334f;

		activateCameraShake = 1f;

		anim = GetComponent<Animation>();
	}

	public float TongueMaxLength
	{
		set { tongueMaxLength = value; }
	}

	void SetAnimationWrapModes() {
		if (anim) {
			anim[ANIM_LONG_TONGUE_ATTACK].wrapMode = WrapMode.Once;
		}
	}

	void CrossFadeAnim(string animationName, float crossFadeTime) {
		anim[animationName].time = 0f;
		anim.CrossFade(animationName, crossFadeTime);
	}
	
	public void PullTongueOut () {
		// Coroutines cannot start on an inactive object, so the request is logged and dropped
		// instead.
		if (gameObject.activeInHierarchy) {
			StopCoroutine("WaitForActivation");
			StartCoroutine("WaitForActivation");
		} else {
			DebugMuffin.LogError("can't pull tongue out, because the tongue gameobject is inactive");
		}
		
	}
	
	public void HideTongue () {
		StopCoroutine("WaitForActivation");
		if(lineRendererDummyAnimator){
			lineRendererDummyAnimator.HideLine();
		}
		gameObject.SetActive(false);
	}

	public IEnumerator WaitForActivation () {
		Stats_Kill_In_One = 0;

		SetAnimationWrapModes();
		
		enemiesHit.Clear();
			
		anim[ANIM_LONG_TONGUE_ATTACK].time = 0;
		anim.Play(ANIM_LONG_TONGUE_ATTACK);
		
		// Waits one frame after starting the animation before the line is shown.
		yield return null;
	
		lineRendererDummyAnimator.ShowLine(tongueMaxLength);
		
		float timer = shortTongueTime;
		while(timer > 0f && owner.Alive){
			// The ray length is the horizontal distance between the line's ends, while the
			// direction is the full end-minus-start vector.
			CheckEnemiesWithLaserRaycast(lineRendererDummyAnimator.StartPointPosition, (lineRendererDummyAnimator.EndPointPosition - lineRendererDummyAnimator.StartPointPosition), Mathf.Abs(lineRendererDummyAnimator.StartPointPosition.x - lineRendererDummyAnimator.EndPointPosition.x));
			timer -= Time.deltaTime;
			yield return null;
		}

		if(owner.Alive == true) {
			GamePlayController.Handler.OnPlayerShootHeavyWeapon(OwnerID, new Vector2(activateCameraShake, WeaponTable.BIG_WEAPON_CAMERA_SHAKE_TIME));
			// Casts up to 100 units horizontally toward the end point; an environment hit nearer
			// than tongueMaxLength shortens the line, so a wall 6 units away with a maximum of 10
			// limits it to 6.
			if (Physics.Raycast(lineRendererDummyAnimator.StartPointPosition,
			                    (lineRendererDummyAnimator.EndPointPosition.x - lineRendererDummyAnimator.StartPointPosition.x)*Vector3.right,
			                    out hit,
			                    100,
			                    layerMaskEnvironment)) {
				if(hit.distance < tongueMaxLength){
					lineRendererDummyAnimator.LimitLineLength(hit.distance);
				}
			}
			
			timer = longTongueTime;
			// Clearing here lets enemies hit in the first phase be hit again in the second.
			enemiesHit.Clear();
			while(timer > 0f && owner.Alive){
				CheckEnemiesWithLaserRaycast(lineRendererDummyAnimator.StartPointPosition, (lineRendererDummyAnimator.EndPointPosition - lineRendererDummyAnimator.StartPointPosition), Mathf.Abs(lineRendererDummyAnimator.StartPointPosition.x - lineRendererDummyAnimator.EndPointPosition.x));
				timer -= Time.deltaTime;
				yield return null;
			}
			lineRendererDummyAnimator.HideLine();

			// Only the local player's attacks feed the achievement check.
			if (owner == GamePlayController.Instance.playerController)
			{
				AchievementManager.AchTongueKillInOneCheck(Stats_Kill_In_One);
				Stats_Kill_In_One = 0;				
			}			

		}
		gameObject.SetActive(false);
	}
	
	void CheckEnemiesWithLaserRaycast (Vector3 startPoz, Vector3 dir, float length) {
		// Skips the cast when both ends share an x position, since the length would then be zero.
		if(length > 0){
			Debug.DrawLine(startPoz, startPoz+dir, Color.red);
			hits = Physics.RaycastAll(startPoz, dir, length, layerMaskEnemies);
			if(hits != null){
				foreach(RaycastHit hit in hits){
					if(!enemiesHit.Contains(hit.transform)){
						Stats_Kill_In_One++;
						hit.transform.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, dir.x, PlayerType.CharacterType.Frog), SendMessageOptions.DontRequireReceiver);
						enemiesHit.Add(hit.transform);
					}
				}
			}		
		}
	}
}
