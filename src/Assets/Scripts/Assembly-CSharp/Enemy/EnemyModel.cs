/*
 * Defines pooled enemies and the spawn formations that schedule them. EnemyModel holds the
 * behaviour every enemy shares: health and damage, pushback forces, rage tint and speed scaling,
 * per-player contact checks in FixedUpdate, death, and the shrink watcher that ends in the
 * handler's OnEnemyDeactivated. EnemySmall adds grounded movement with gravity, a landing squash
 * tween and a per-frame animation state loop. Awake caches components once, and OnEnable resets
 * per-spawn state each time the pooled object is reused. EnemyFormation steps through timed spawn
 * entries, and EnemyFormationPool picks formations in order or at random.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
public class EnemyModel:IndexedPoolItem
{
	protected const string animGetHit="GetHit";
	protected const string animDie="Die";
	protected const string animWalk="Walk";
	protected const string animHitPlayer="HitPlayer";
	protected const string animRun="Run";
	public AudioClip evaporateSound;
	public AudioClip landSound;
	public AudioClip hitSound;
	public Color angryColor=Color.red;
	public AudioClip[]voices;
	public float damageTakeAnimationTimeout=0.2f;
	protected float initialHealth;
	public float initialMovementSpeed=5f;
	public float angryMovementSpeed=7f;
	/// <summary>
	/// Live horizontal speed used for movement. SetEnemySpeedTo rebuilds it from the configured
	/// speeds, while SlowDownAndDie and MoveSlower only lower it.
	/// </summary>
	protected float movementSpeed=5f;
	public float gravity;
	public Renderer monsterRenderer;
	public Transform boneParent;
	public GameObject transformTween;
	public Transform[]leftSpawnPositions;
	public Transform[]rightSpawnPositions;
	protected Animation anim;
	protected float verticalSpeed;
	/// <summary>
	/// Expected to be -1 or 1, since it multiplies movementSpeed and flips localScale.x.
	/// </summary>
	protected int movementDirectionSign=-1;
	protected float lastDirectionChangeAt;
	/// <summary>
	/// Minimum seconds between accepted direction changes in ChangeDirectionLocal.
	/// </summary>
	protected float DIRECTION_CHANGE_TIMEOUT=0.3f;
	protected float health;
	protected float currentSpeed;
	protected float currentAnimationSpeed=1f;
	protected int xpPoints=1;
	protected EnemyStates enemyState;
	private const float DEAD_FALL_HEIGHT=2f;
	private const float DEAD_FALL_GRAVITY=30f;
	private const float MAX_FALL_IN_HOLE_SPEED=4f;
	protected Vector2 movementOffset;
	protected Transform xForm;
	public Transform target;
	protected CharacterController characterController;
	protected bool inRageMode;
	public bool isDead;
	/// <summary>
	/// Centre of the random pause between voices: Speaker waits 0.5x to 1.5x of it, so 3 gives 1.5
	/// to 4.5 seconds.
	/// </summary>
	protected float SPEAK_TIMEOUT;
	private bool isDying;
	protected Material sharedMaterial;
	/// <summary>
	/// Stored squared, as (enemy radius + player radius)², so FixedUpdate can compare it with a
	/// squared distance without a square root.
	/// </summary>
	private float distanceToPlayer;
	private float initialAnimationSpeed=1f;
	private float lastDamageTookAt;
	private bool isCoughtByBlackHole;
	private float speedBeforeSlowingDown=1f;
	protected CollisionFlags colFlags;
	/// <summary>
	/// Players touched within the last 0.5 s, so one contact is reported once rather than on every
	/// physics step.
	/// </summary>
	public List<PlayerController>playersRecentlyHit=new List<PlayerController>();
	
	public enum EnemyStates{
		Walking,
		Falling,
		Landing,
		Homing,
		Random
	}

	private NetworkView cachedNetworkView;
	public bool Frozen{ get; set; }
	public float InitialHealth {
		get {
			return initialHealth;
		}
	}
	public Animation Anim {
		get {
			return anim;
		}
	}
	
	public float Health {
		get {
			return health;
		}
	}
	
	/// <summary>
	/// The setter fires DirectionChange on every assignment, even an unchanged value. A 0 is logged
	/// but still stored.
	/// </summary>
	public int MovementDirectionSign {
		get { 
			return movementDirectionSign;
		}
		set {
			if (value == 0) {
				DebugMuffin.LogError ("Ilegal value 0 set to movement direction");
			}
			movementDirectionSign = value;
			DirectionChange ();
		}
	}
	
	protected virtual void DirectionChange ()
	{
	}
	
	public CharacterController CharacterController {
		get {
			return characterController;
		}
	}
	
	/// <summary>
	/// Caches the renderer's shared material on first read so rage mode can later restore it.
	/// </summary>
	protected Material SharedMaterial {
		get {
			if (sharedMaterial) {
				return sharedMaterial;
			}
			sharedMaterial = monsterRenderer.sharedMaterial;
			return sharedMaterial;
		}
	}
	
	/// <summary>
	/// Returns the configured base speed, not movementSpeed, so global or black-hole slowdowns are
	/// not reflected.
	/// </summary>
	public float CurrentSpeed {
		get {
			if (inRageMode) {
				return angryMovementSpeed;
			}
			return initialMovementSpeed;
		}
	}
	
	/// <summary>
	/// EnemyLarge is worth 2 and every other kind 1, doubled in rage: an angry large enemy gives 4.
	/// </summary>
	public int XPPoints {
		get {
			if (this is EnemyLarge) {
				xpPoints = 2;
			} else {
				xpPoints = 1;
			}
			if (inRageMode) {
				return xpPoints * 2;
			}
			return xpPoints;
		}
	}
	
	public bool IsInRageMode {
		get {
			return inRageMode;
		}
		// SharedMaterial is read before renderer.material, because reading .material swaps in a
		// per-renderer copy. Caching first keeps the original, which the false branch puts back.
		set { 
			inRageMode = value;
			if (inRageMode) {
				if (GamePlayController.Instance.eventsHandler is SinglePlayer) {
					Instantiator.Instance.SpawnFireTrail (transform, 0.2f);
				}
				sharedMaterial = SharedMaterial;
				monsterRenderer.material.SetColor ("_Color", angryColor);
			} else {
				monsterRenderer.sharedMaterial = SharedMaterial;
			}
		}
	}
	public bool IsDead {
		get {
			return isDead;
		}
	}

	public bool IsCoughtByBlackHole {
		get {
			return isCoughtByBlackHole;
		}
		// Clearing the flag also stops the string-started shrink watcher from GetCaughtByBlackHole
		// or Die.
		set { 
			isCoughtByBlackHole = value;
			if (!value) {
				StopCoroutine ("CheckScaleDeactivation");
			}
		}
	}
	
	/// <summary>
	/// Resets per-spawn state for pool reuse: re-enables the collider Die disabled, clears the
	/// black-hole flag (which also stops its watcher), recent hits and slow factor. The voice loop
	/// starts only when clips exist.
	/// </summary>
	public virtual void OnEnable ()
	{
		GetComponent<Collider> ().enabled = true;
		initialAnimationSpeed = 1f;
		IsCoughtByBlackHole = false;
		UpdateLocalScale ();
		if (voices.Length > 0) {
			StartCoroutine ("Speaker");
		}
		playersRecentlyHit.Clear ();
		SpeedBeforeSlowingDown = 1f;
	}
	
	public float InitialAnimationSpeed {
		set { 
			initialAnimationSpeed = value;
		}
	}
	
	private IEnumerator Speaker ()
	{
		while (gameObject.activeInHierarchy) {
			// Plays a random clip at the enemy's position and repeats until the object becomes
			// inactive.
			VoiceManager.Instance.PlayVoiceWithTimeout (voices [UnityEngine.Random.Range (0, voices.Length)], xForm.position);
			float waitTime = UnityEngine.Random.Range (SPEAK_TIMEOUT * 0.5f, SPEAK_TIMEOUT * 1.5f);
			yield return new WaitForSeconds (waitTime);
		}
	}
	
	public bool IsLocal { get; set; }
	
	public virtual void UpdateLocalScale ()
	{
	}
	
	/// <summary>
	/// Only non-lava-ball enemies faster than 4 are affected. Speed 7 with slowdowns 0.5 and 1
	/// becomes 2, while a speed of 3 stays 3.
	/// </summary>
	public void SlowDownAndDie ()
	{
		if (!(this is EnemyLavaBall) && movementSpeed > 4) {
			movementSpeed = 4 * GamePlayController.Instance.GlobalEnemySlowdown * GamePlayController.Instance.GlobalEnemyPerkSlowdown;
		}
	}
	
	public void RefreshEnemyAnimationSpeed ()
	{
		SetEnemySpeedTo (GamePlayController.Instance.GlobalEnemySlowdown);
	}
	
	/// <summary>
	/// Speed is the rage or normal base times speedPercent, initialAnimationSpeed and the perk
	/// slowdown. Angry 7 at 0.5, 1, 1 gives 3.5 with animation speed 0.5. The first of the five
	/// known clips found playing is replayed so the new speed applies at once.
	/// </summary>
	public void SetEnemySpeedTo (float speedPercent)
	{
		if (inRageMode) {
			movementSpeed = angryMovementSpeed;
		} else {
			movementSpeed = initialMovementSpeed;
		}
		movementSpeed *= speedPercent * initialAnimationSpeed * GamePlayController.Instance.GlobalEnemyPerkSlowdown;
		currentAnimationSpeed = speedPercent * initialAnimationSpeed * GamePlayController.Instance.GlobalEnemyPerkSlowdown;
		if (!anim) {
			anim = transformTween.GetComponent<Animation> ();
		}
		if (anim) {
			if (anim.IsPlaying (animWalk)) {
				anim [animWalk].speed = currentAnimationSpeed;
				anim.Play (animWalk);
			} else if (anim.IsPlaying (animRun)) {
				anim [animRun].speed = currentAnimationSpeed;
				anim.Play (animRun);
			} else if (anim.IsPlaying (animDie)) {
				anim [animDie].speed = currentAnimationSpeed;
				anim.Play (animDie);
			} else if (anim.IsPlaying (animGetHit)) {
				anim [animGetHit].speed = currentAnimationSpeed;
				anim.Play (animGetHit);
			} else if (anim.IsPlaying (animHitPlayer)) {
				anim [animHitPlayer].speed = currentAnimationSpeed;
				anim.Play (animHitPlayer);
			}
		}
	}

	public float SpeedBeforeSlowingDown {
		get {
			return speedBeforeSlowingDown;
		}
		set {
			speedBeforeSlowingDown = value;
		}
	}
	
	public float CurrentAnimationSpeed {
		get {
			return currentAnimationSpeed;
		}
	}
	
	/// <summary>
	/// The GetHit clip is throttled by damageTakeAnimationTimeout and skipped at animation speed 0,
	/// but health drops on every call. At zero or below, the handler decides what follows.
	/// Otherwise an impact effect spawns for the listed weapons, and pushback happens when the
	/// attack direction is nonzero and differs from the enemy's: an enemy moving -1 hit with
	/// direction 1 is pushed.
	/// </summary>
	public void ApplyDamage (WeaponTable.AttackInfo sendData)
	{
		if (Time.time - lastDamageTookAt > damageTakeAnimationTimeout) {
			lastDamageTookAt = Time.time;
			if (anim && currentAnimationSpeed > 0) {
				anim [animGetHit].speed = currentAnimationSpeed;
				anim.Play (animGetHit);
			}
		}
		health -= sendData.damage;
		if (hitSound) {
			VoiceManager.Instance.PlayVoice (hitSound, xForm.position);
		}
		
		if (health <= 0) {
			GamePlayController.Handler.OnEnemyReceivedFatalDamage (this, sendData);
		} else {
			switch (sendData.weaponType) {
			case PlayerType.CharacterType.Gnome:
			case PlayerType.CharacterType.Unicorn:
			case PlayerType.CharacterType.Zombie:
			case PlayerType.CharacterType.Grizzly:
			case PlayerType.CharacterType.Bird:
			case PlayerType.CharacterType.Frog:
			case PlayerType.CharacterType.Bull:
			case PlayerType.CharacterType.PumpKing:
				// Effect sits half a unit along x against the attack direction, one unit up, at z
				// 0.
				Instantiator.Instance.SpawnParticleEffect (new Vector3 (xForm.position.x - sendData.direction * 0.5f, xForm.position.y + 1, 0), Instantiator.ParticleSpawnType.EnemyImpactSmall, 1f);
				break;
			case PlayerType.CharacterType.Mage:
				Instantiator.Instance.SpawnParticleEffect (new Vector3 (xForm.position.x - sendData.direction * 0.5f, xForm.position.y + 1, 0), Instantiator.ParticleSpawnType.ElectricitySparks, 1f);
				break;
			}
			if (MovementDirectionSign != sendData.direction && !(this is EnemyLavaBall) && sendData.direction != 0) {
				Pushback (sendData);
			}    
		}

	}
	
	/// <summary>
	/// x carries the magnitude and y the sign. With magnitude 10, speed 5 and matching sign 1, the
	/// force is 5. The controller is lifted 0.5 first, and any running ApplyForce is replaced so
	/// forces never stack.
	/// </summary>
	public void ForcePushback (Vector2 pushbackData)
	{
		float magnitude = pushbackData.x;
		float sign = pushbackData.y;
		Vector3 force;
		if (MovementDirectionSign == sign) {
			force = new Vector3 (sign * (magnitude - movementSpeed), 0, 0);//cancel enemy movement in that direction
		} else {
			force = new Vector3 (sign * magnitude, 0, 0);
		}
    
		characterController.Move (Vector3.up * 0.5f);
		StopCoroutine ("ApplyForce");
		StartCoroutine ("ApplyForce", force);
	} 

	/// <summary>
	/// Rebuilds AttackInfo from plain values. pID indexes the playerControllers of the local COOP
	/// handler in that mode, otherwise of the versus handler.
	/// </summary>
	[RPC]
	private void PushBackRPC(float dmg, int pID, float dir, int weaponType){
		if (PrefsWriter.PlayMode == PlayMode.MultiplayerCOOPLocal) {
			Pushback (new WeaponTable.AttackInfo (dmg, ((MultiPlayerCOOPLocal)GamePlayController.Handler).playerControllers [pID], dir, (PlayerType.CharacterType)weaponType));//sent from who shot the arrow
		} else {
			Pushback (new WeaponTable.AttackInfo (dmg, ((MultiPlayerVersus)GamePlayController.Handler).playerControllers [pID], dir, (PlayerType.CharacterType)weaponType));//sent from who shot the arrow
		}
	}
		
	public void Pushback (WeaponTable.AttackInfo sendData)
	{
		// Magnitude comes from a per-weapon table indexed by the weapon type's int value; zero or
		// less means no push.
		float magnitude = WeaponTable.PUSHBACK [(int)sendData.weaponType];
		Vector3 force = new Vector3 (sendData.direction * magnitude, 0, 0);
		if (magnitude > 0) {
			StopCoroutine ("ApplyForce");
			StartCoroutine ("ApplyForce", force);
		}
	}
	
	/// <summary>
	/// Each frame moves by force·dt, then lerps the force toward zero by 10·dt. At 60 fps, 10
	/// decays to about 8.3, then 6.9, and so on, stopping once its squared length falls below 0.5
	/// or the object goes inactive.
	/// </summary>
	private IEnumerator ApplyForce (Vector3 force)
	{
		bool apply = true;
		while (gameObject.activeInHierarchy && apply) {
			characterController.Move (force * Time.deltaTime);
			force = Vector3.Lerp (force, Vector3.zero, 10 * Time.deltaTime);
			if (force.sqrMagnitude < 0.5f) {
				apply = false;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Codes: large 1, small 0, flying 2, lava ball 3, any other kind 0. Tests run in this order,
	/// so a type matching more than one gets the first.
	/// </summary>
	public int EnemyType(){
		int enemyType=0;
		if (this is EnemyLarge) {
			enemyType=1;
		} else if (this is EnemySmall) {
			enemyType=0;
		} else if (this is EnemyFlying) {
			enemyType=2;
		} else if (this is EnemyLavaBall) {
			enemyType=3;
		}
		return enemyType;
	}
	
	public virtual void ChangeDirectionLocal (int newDirection)
	{
	}
	
	/// <summary>
	/// Each call multiplies speed again, so two calls leave 4 %, then starts the shrink watcher.
	/// </summary>
	public virtual void MoveSlower (PlayerController pc)
	{
		movementSpeed *= 0.2f;
		GetCaughtByBlackHole (pc);
	}
	
	private void GetCaughtByBlackHole (PlayerController pc)
	{
		StartCoroutine ("CheckScaleDeactivation", pc);
		IsCoughtByBlackHole = true;
	}
	
	/// <summary>
	/// Reads and writes only x and y; z is kept.
	/// </summary>
	public Vector2 Position {
		get {
			Vector2 v = Vector2.zero;
			v.x = xForm.position.x;
			v.y = xForm.position.y;
			return v;
		}
		set { 
			Vector3 _v = xForm.position;
			_v.x = value.x;
			_v.y = value.y;
			xForm.position = _v;
		}
	}
	
	/// <summary>
	/// Falls back to transform when read before Awake has cached it.
	/// </summary>
	public Transform XForm {
		get {
			if (xForm == null) {
				xForm = transform;
			}
			return xForm;
		}
	}
	
	
	/// <summary>
	/// Random configured spawn point, or null when none are set.
	/// </summary>
	public Transform LeftSpawnPoz {
		get {
			if (leftSpawnPositions.Length > 0) {
				return leftSpawnPositions [UnityEngine.Random.Range (0, leftSpawnPositions.Length)];
			}
			return null;
		}
	}
	
	public Transform RightSpawnPoz {
		get {
			if (rightSpawnPositions.Length > 0) {
				return rightSpawnPositions [UnityEngine.Random.Range (0, rightSpawnPositions.Length)];
			}
			return null;
		}
	}
	
	/// <summary>
	/// Caches components, seeds vertical speed with one frame of gravity, and derives the direction
	/// from localScale.z (z 1 gives -1) through the setter so DirectionChange fires. Radii 0.5 and
	/// 0.4 give a contact threshold of 0.81.
	/// </summary>
	protected virtual void Awake ()
	{
		xForm = transform;
		anim = transformTween.GetComponent<Animation> ();
		characterController = gameObject.GetComponent<CharacterController> ();
		verticalSpeed = -gravity * Time.deltaTime;
		movementSpeed = initialMovementSpeed;
		MovementDirectionSign = -((int)xForm.localScale.z);
		enemyState = EnemyStates.Falling;
		if (GamePlayController.Instance.PlayerControllerRadius == 0) {
			DebugMuffin.LogError ("player controller not initialized yet");
		}
		distanceToPlayer = characterController.radius + GamePlayController.Instance.PlayerControllerRadius;
		distanceToPlayer *= distanceToPlayer;

	}


	/// <summary>
	/// Skipped while dead, caught or frozen. Each active target player whose controller centre lies
	/// within the contact distance and who is not in the recent list is reported once. The removal
	/// coroutine starts only while active because Unity cannot start coroutines on an inactive
	/// object; OnEnable clears the list anyway.
	/// </summary>
	private void FixedUpdate ()
	{
		if (!IsDead && !IsCoughtByBlackHole && !Frozen) {
			foreach (PlayerController pc in GamePlayController.Handler.EnemyTargets) {
				if (pc.gameObject.activeInHierarchy && 
					Vector3.SqrMagnitude (XForm.TransformPoint (EnemyCharacterController.center) - pc.transform.TransformPoint (pc.Controller.center)) < DistanceToPlayer
					&& !playersRecentlyHit.Contains (pc)) {
					GamePlayController.Handler.OnPlayerHitByEnemy (this, pc);
					playersRecentlyHit.Add (pc);
					if (gameObject.activeInHierarchy) {
						StartCoroutine (RemoveRecentlyHitPlayer (pc));
					}
				}
			}
		}

	}
	public IEnumerator RemoveRecentlyHitPlayer (PlayerController playerToRemove)
	{
		yield return new WaitForSeconds (0.5f);
		playersRecentlyHit.Remove (playerToRemove);
	}
	
	/// <summary>
	/// Uses the flags from the latest CharacterController.Move and reports a side hit with the
	/// reversed direction.
	/// </summary>
	protected void CheckIfEnemyHitColliders ()
	{
		if ((colFlags & CollisionFlags.Sides) != 0) {
			GamePlayController.Handler.OnEnemyHitCollider (this, -MovementDirectionSign);
		}
	}

	public void SetPoolIndexTo(int aIndex){
		PoolIndex = aIndex;
	}
	/// <summary>
	/// Marks the enemy dead and stops every coroutine before hiding it; AdDeactivate below only
	/// clears arrows and hides, leaving isDead unchanged.
	/// </summary>
	public virtual void SimpleDeactivate(){
		GamePlayController.Handler.FailSafeReset = true;
		isDead = true;
		StopAllCoroutines ();
		ClearStickyArrows ();
		gameObject.SetActive (false);
	}

	public void AdDeactivate(){
		ClearStickyArrows ();
		gameObject.SetActive (false);
	}
	/// <summary>
	/// Runs once per life, guarded by isDead. Kill stats count only when the local player's
	/// controller is the weapon owner. Animation, collider, coroutine and arrow steps run only when
	/// an Animation exists: StopAllCoroutines ends Speaker, ApplyForce and the animation loop
	/// before the shrink watcher restarts with the killer for credit.
	/// </summary>
	public virtual void Die (WeaponTable.AttackInfo sendData)
	{
		if (!isDead) {
			isDying = true;
			if (sendData.weaponOwner == GamePlayController.Instance.playerController) {
				if (this is EnemyLarge) {
					AchievementManager.STATS_DEAD_COUNT_ENEMY_LARGE++;
					if (inRageMode) {
						AchievementManager.STATS_DEAD_COUNT_ENEMY_LARGE_ANGRY++;
					}
				} else if (this is EnemySmall) {
					AchievementManager.STATS_DEAD_COUNT_ENEMY_SMALL++;
					if (inRageMode) {
						AchievementManager.STATS_DEAD_COUNT_ENEMY_SMALL_ANGRY++;
					}
				} else if (this is EnemyFlying) {
					AchievementManager.STATS_DEAD_COUNT_ENEMY_FLYING++;
					if (inRageMode) {
						AchievementManager.STATS_DEAD_COUNT_ENEMY_FLYING_ANGRY++;
					}
				}
			}
			isDead = true;
			SpawnDeathEffect (sendData.weaponType);
			if (anim) {
				anim.Stop ();
				anim [animDie].time = 0;
				anim [animDie].speed = currentAnimationSpeed;
				anim.Play (animDie);
				GetComponent<Collider> ().enabled = false;
				StopAllCoroutines ();
				StartCoroutine ("CheckScaleDeactivation", sendData.weaponOwner);
				ClearStickyArrows ();
			}					
			if (evaporateSound) {
				AudioUtils.PlayClipAtPoint (evaporateSound, xForm.position);
			} else {
				DebugMuffin.LogWarning ("Add disappear sound to Enemy");
			}
			GamePlayController.Handler.OnEnemyKilled (false, sendData.weaponOwner, this);
			GamePlayController.Handler.FailSafeReset = true;
		}
	}
	
	/// <summary>
	/// Weapon types not listed spawn no death effect.
	/// </summary>
	protected void SpawnDeathEffect (PlayerType.CharacterType killerPlayerType)
	{
		switch (killerPlayerType) {
		case PlayerType.CharacterType.Knight:
		case PlayerType.CharacterType.Gnome:
		case PlayerType.CharacterType.Archer:
		case PlayerType.CharacterType.NinjaKitty:
		case PlayerType.CharacterType.Monkey:
		case PlayerType.CharacterType.Zombie:
		case PlayerType.CharacterType.Grizzly:
		case PlayerType.CharacterType.Frog:
			Instantiator.Instance.SpawnParticleEffect (xForm.position + Vector3.up, Instantiator.ParticleSpawnType.EnemyImpactLarge, 1);
			break;
		case PlayerType.CharacterType.Mage:
			Instantiator.Instance.SpawnParticleEffect (xForm.position + Vector3.up, Instantiator.ParticleSpawnType.EnemyImpactLarge, 1);
			Instantiator.Instance.SpawnParticleEffect (xForm.position + Vector3.up, Instantiator.ParticleSpawnType.ElectricitySparks, 1);
			break;
		case PlayerType.CharacterType.RainbowMan:
			Instantiator.Instance.SpawnRainbowTrail (xForm.position);
			break;
		}
	}
	
	/// <summary>
	/// Arrows are unparented and hidden, including inactive ones, so none stay attached when the
	/// enemy is pooled and reused.
	/// </summary>
	protected void ClearStickyArrows ()
	{
		//reset all stickyArrows on dead
		Component[]childStickyArrows=gameObject.GetComponentsInChildren (typeof(StickyArrow),true);
		foreach (Component stickyArrow in childStickyArrows) {
			stickyArrow.transform.parent = null;
			stickyArrow.gameObject.SetActive (false);
		}
	}
	
	/// <summary>
	/// Records the squared scales of the bone parent and the root, then for up to 3 seconds reports
	/// when either falls below a tenth. With a start of (1,1,1), squared 3, that means a uniform
	/// scale under about 0.316. Kill credit goes to pc only while caught by a black hole. The final
	/// report runs if the timer runs out first.
	/// </summary>
	private IEnumerator CheckScaleDeactivation (PlayerController pc)
	{
		float initScale = boneParent.localScale.sqrMagnitude;
		float outerInitScale = xForm.localScale.sqrMagnitude;
		float timer = 3f;
		while (gameObject.activeInHierarchy && timer > 0) {
			if (boneParent.localScale.sqrMagnitude < initScale / 10 || xForm.localScale.sqrMagnitude < outerInitScale / 10) {
				if (IsCoughtByBlackHole) {
					GamePlayController.Handler.OnEnemyKilled (false, pc, this);		
				}
				GamePlayController.Handler.OnEnemyDeactivated (this);
			}
			timer -= Time.deltaTime;
			yield return null;
		}
		if (IsCoughtByBlackHole) {
			GamePlayController.Handler.OnEnemyKilled (false, pc, this);		
		}
		GamePlayController.Handler.OnEnemyDeactivated (this);
	}
	
	/// <summary>
	/// Editor markers: left spawn points magenta, right ones cyan.
	/// </summary>
	private void OnDrawGizmos ()
	{
		Gizmos.color = Color.magenta;
		for (int i = 0; i < leftSpawnPositions.Length; i++) {
			Gizmos.DrawWireSphere (leftSpawnPositions [i].position, 0.1f);
		}
		Gizmos.color = Color.cyan;
		for (int i = 0; i < rightSpawnPositions.Length; i++) {
			Gizmos.DrawWireSphere (rightSpawnPositions [i].position, 0.1f);
		}
	}

	/// <summary>
	/// Smooths toward the received position by 5·dt per frame, about 8 % at 60 fps. On a direction
	/// change it applies the local change first, then forces the sign and scale.
	/// </summary>
	public void UpdateEnemyVariables (float positionX, float positionY, int movementDirection)
	{
		Position = Vector2.Lerp (Position, new Vector2 (positionX, positionY), Time.deltaTime * 5);
		if (movementDirection != MovementDirectionSign) { 
			ChangeDirectionLocal (movementDirection);
			MovementDirectionSign = movementDirection;
			UpdateLocalScale();
		}
	}

	/// <summary>
	/// Cached once found, with its group set a single time; when the component is missing the
	/// lookup repeats on each read.
	/// </summary>
	public NetworkView NView {
		get {
			if (cachedNetworkView == null) {
				cachedNetworkView = GetComponent<NetworkView> ();
				if (cachedNetworkView != null) {
					cachedNetworkView.group = 10;//Send Enemies position
				}
			}
			return cachedNetworkView;
		}
	}
 
	public void SetInitialMovementDirection(int aMovementDirection){
		MovementDirectionSign = aMovementDirection;
		ChangeDirectionLocal(aMovementDirection);
	}

	public float DistanceToPlayer {
		get {
			return distanceToPlayer;
		}
	}

	public CharacterController EnemyCharacterController {
		get { return characterController; }
	}


}


/// <summary>
/// Ground enemy with 50 health that walks, falls under gravity, squashes on landing and drives its
/// own animation states.
/// </summary>
public class EnemySmall : EnemyModel
{
	protected const string animLand="Land";
	protected const string animAir="Air";
	public float landScaleTweenStrength=-0.5f;
	public float landScaleTweenTime=1;
	private bool wasInAir;
	private bool firstFall=true;
	protected override void Awake ()
	{
		base.Awake ();
		SPEAK_TIMEOUT = 3;
		initialHealth = health = 50;
		damageTakeAnimationTimeout = 0.2f;
		DIRECTION_CHANGE_TIMEOUT = 0.1f;
	}
	
	/// <summary>
	/// Within the timeout a new direction is ignored: at 0.1 s, a second call 0.05 s later does
	/// nothing. The scale is refreshed either way.
	/// </summary>
	public override void ChangeDirectionLocal (int newDirection)
	{
		if (Time.time - lastDirectionChangeAt > DIRECTION_CHANGE_TIMEOUT) {
			lastDirectionChangeAt = Time.time;
			MovementDirectionSign = newDirection;
		}
		UpdateLocalScale ();
	}
	
	/// <summary>
	/// Per-frame state loop. Grounded after Falling plays Land and its sound, waits 0.2 s, then
	/// becomes Landing. Landing switches to Run in rage or Walk otherwise and becomes Walking.
	/// Airborne plays Air and becomes Falling.
	/// </summary>
	private IEnumerator ChangeAnimation ()
	{
		while (true) {
			if (enabled) {
				if (characterController.isGrounded) {
					//STATE LANDING
					if (enemyState == EnemyStates.Falling) {
						if (anim) {
							anim [animLand].speed = currentAnimationSpeed;
							anim.CrossFade (animLand, 0.1f);
							if (landSound) {
								AudioUtils.PlayClipAtPointWithPitchAndVolume (landSound, xForm.position, 1, 0.3f);
							} else {
								DebugMuffin.LogWarning ("Add land sound to  enemy");
							}
						}
						yield return new WaitForSeconds (0.2f);
						enemyState = EnemyStates.Landing;
					}
					//STATE STANDING
					if (enemyState == EnemyStates.Landing) {
						if (anim) {
							if (IsInRageMode) {
								anim [animRun].speed = currentAnimationSpeed;
								anim.CrossFade (animRun, 0.1f);
							} else {
								anim [animWalk].speed = currentAnimationSpeed;
								anim.CrossFade (animWalk, 0.1f);
							}
						}               
						enemyState = EnemyStates.Walking;
					}    
				} else {
					//STATE FALLING
					if (anim) {
						anim [animAir].speed = currentAnimationSpeed;
						anim.CrossFade (animAir);
					}
					enemyState = EnemyStates.Falling;
				}
			}
			yield return null;
		}
	}
	
	
	/// <summary>
	/// Restores health and the first-fall flags and sends the enemy down fast. Layers make Die
	/// outrank HitPlayer, which outranks GetHit and the base clips. The animation loop restarts on
	/// every enable.
	/// </summary>
	public override void OnEnable ()
	{
		base.OnEnable ();
		health = initialHealth;
		wasInAir = true;
		firstFall = true;
		isDead = false;
		verticalSpeed = -50;//first fall should send it down
		if (anim) {
			anim [animDie].layer = 3;
			anim [animHitPlayer].layer = 2;
			anim [animGetHit].layer = 1;
		}
		StartCoroutine (ChangeAnimation());
	}
	
	/// <summary>
	/// x scale is the negated direction: moving -1 gives scale x 1. It is left alone while caught
	/// so the black-hole shrink is not overwritten.
	/// </summary>
	public override void UpdateLocalScale ()
	{
		if (!xForm) {
			xForm = transform;
		}
		if (!IsCoughtByBlackHole) {
			xForm.localScale = new Vector3 (-MovementDirectionSign, 1, 1);
		}
	}
	
	
	/// <summary>
	/// Moves only while alive. firstFall is cleared after the first move so AddGravity ignores a
	/// grounded reading on the spawn frame.
	/// </summary>
	private void Update ()
	{
		if (!IsDead) {
			AddGravity ();
			movementOffset = new Vector2 (movementSpeed * MovementDirectionSign, verticalSpeed);
			colFlags = characterController.Move (movementOffset * Time.deltaTime);
			CheckIfEnemyHitColliders ();
			firstFall = false;
		}
	}
	
	/// <summary>
	/// On the first grounded frame after air it bounces, then keeps a one-step downward speed so
	/// the controller stays pressed to the ground. In the air, speed keeps accelerating downward.
	/// </summary>
	protected void AddGravity ()
	{
		if (characterController.isGrounded && !firstFall) {
			if (wasInAir) {
				wasInAir = false;
				ApplyBounce (verticalSpeed);
			}
			verticalSpeed = -gravity * Time.deltaTime;
		} else {
			wasInAir = true;
			enemyState = EnemyModel.EnemyStates.Falling;
			verticalSpeed -= gravity * Time.deltaTime;
		}
	}
	
	/// <summary>
	/// The threshold scales with frame time: 2·(0.016/0.008) = 4 at 60 fps. Strength is (v/25)²
	/// clamped to 1 times landScaleTweenStrength, so v -12.5 gives 0.25·-0.5 = -0.125 on y. Scale
	/// is reset and the previous named tween stopped so bounces never stack.
	/// </summary>
	protected void ApplyBounce (float verticalVelocity)
	{
		if (Mathf.Abs (verticalVelocity) > 2 * (Time.deltaTime / 0.008f) && !IsCoughtByBlackHole) {
			transformTween.transform.localScale = Vector3.one;
			iTween.StopByName (transformTween, "enemyFallBounce");
			iTweenExtensions.PunchScale (transformTween, Vector3.up * Mathf.Clamp01 (Mathf.Abs (verticalVelocity / 25 * (verticalVelocity / 25))) * landScaleTweenStrength, landScaleTweenTime, 0, "enemyFallBounce");
		}
	}
}
/// <summary>
/// One spawn entry; a spawnTimeout of -1 marks the entry after which GetNextGroup starts over.
/// </summary>
public struct EnemyFormationElement
{
	public EnemyFormationElement (int enemyT, int spawnP, float spawnT)
	{
		enemyType = enemyT;
		spawnTimeout = spawnT;
		spawnPointIndex = spawnP;
	}
	public int enemyType;
	public float spawnTimeout;
	public int spawnPointIndex;
}
public class EnemyFormation
{
	private List<EnemyFormationElement> formationGroups;
	private int index;
	
	public EnemyFormation ()
	{
		formationGroups = new List<EnemyFormationElement> ();
	}
	
	public void AddGroup (EnemyFormationElement fgroup)
	{
		formationGroups.Add (fgroup);
	}
	
	/// <summary>
	/// Returns the current entry and advances, except after a -1 entry, which resets to 0. [a, b,
	/// c(-1)] yields a, b, c, a, b, c. Without a -1 entry, reading past the end logs and returns a
	/// zeroed element.
	/// </summary>
	public EnemyFormationElement GetNextGroup ()
	{
		if (index >= formationGroups.Count) {
			DebugMuffin.LogError ("EnemyFormation index exceeds group nr");
			return new EnemyFormationElement ();
		}
		EnemyFormationElement item = formationGroups [index];
		if (item.spawnTimeout != -1) {
			index++;
			return item;
		} else {
			index = 0;
			return item;
		}
	}
	
	public List<EnemyFormationElement> Items {
		get {
			return formationGroups;
		}
	}
	
}


public class EnemyFormationPool
{
	private List<EnemyFormation> formationList;
	private float timeoutBetweenFormations;
	private int currIndex;
	public EnemyFormationPool (List<EnemyFormation> list, float timeoutF)
	{
		formationList = list;
		timeoutBetweenFormations = timeoutF;
	}
	
	public EnemyFormationPool (EnemyFormation[] array, float timeoutF)
	{
		formationList = array.ToList<EnemyFormation> ();
		timeoutBetweenFormations = timeoutF;
	}
	
	public EnemyFormationPool ()
	{
		formationList = new List<EnemyFormation> ();
	}
	
	public void AddFormation (EnemyFormation formation)
	{
		formationList.Add (formation);
	}
	
	public void SetTimeoutBetweenFormations (float timeoutF)
	{
		this.timeoutBetweenFormations = timeoutF;
	}
	
	/// <summary>
	/// With more than one formation it rerolls until the pick differs from the last. Because
	/// currIndex starts at 0, the first pick is never index 0. An empty list makes the indexing
	/// throw.
	/// </summary>
	public EnemyFormation GetNextRandomFormation ()
	{
		int attempt = UnityEngine.Random.Range (0, formationList.Count);
		if (formationList.Count > 1) {
			while (attempt == currIndex) { //grab a new one which is not prev
				attempt = UnityEngine.Random.Range (0, formationList.Count);
			}
		}
		currIndex = attempt;
		return formationList [currIndex];
	}
	
	/// <summary>
	/// Increments before reading, so a fresh pool first returns index 1, or 0 when it holds a
	/// single formation.
	/// </summary>
	public EnemyFormation GetNextFormation ()
	{
		currIndex++;
		if (currIndex >= formationList.Count) {
			currIndex = 0;
		}
		return formationList [currIndex];
	}
	
	/// <summary>
	/// Formations with 4, 5 and 6 entries give 5. An empty list divides 0 by 0 and yields NaN.
	/// </summary>
	public float GetAverageEnemiesNumberPerFormation ()
	{
		int total = 0;
		int i;
		for (i=0; i<formationList.Count; i++) {
			total += formationList [i].Items.Count;
		}
		return (float)total / (float)i;
	}
	
	
	public List<EnemyFormation> Items {
		get {
			return formationList;
		}
	}
	
	public int Index {
		get {
			return currIndex;
		}
	}
	
	public float FormationSpawnTimeout {
		get {
			return timeoutBetweenFormations;
		}
	}
	
	/// <summary>
	/// Divides by the number of entries counted, not formations: [1, 2, -1] and [3, -1] give
	/// (1+2+3)/3 = 2. No counted entries yields NaN.
	/// </summary>
	public float GetAverageTimeoutsPerFormation ()
	{
		float totalT = 0;
		int totalFormations = 0;
		for (int i=0; i<formationList.Count; i++) {
			EnemyFormation form = formationList [i];
			for (int j=0; j<form.Items.Count-1; j++) {//the last one shall not be calculated
				EnemyFormationElement element = form.Items [j];
				totalT += (element.spawnTimeout);
				totalFormations++;
			}
		}
		return totalT / totalFormations;
	}
}
