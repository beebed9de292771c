/*
 * A rolling pumpkin thrown by the PumpKing character. Until it explodes, Update applies gravity
 * each frame, moves a CharacterController horizontally by direction times SPEED, and accelerates
 * SPEED from initialSpeed up to 1.3 times that while spinning the ObjectRotator faster. It also
 * reports side hits made on the ground to the handler. PumpkinTriggerScript on the rotator damages
 * enemies and lowers Health. When Health drops below zero, Explode damages nearby enemies, gives
 * the PumpKing its head back, shakes the camera and fades the trail before deactivating. OnEnable
 * reads the speed and health that LoadWeaponProperties sets.
 */
using UnityEngine;
using System.Collections;

public class Pumpkin : BaseWeapon {
	/// <summary>
	/// Explosion radius grows by this much per ammo level, so level 2 adds 0.6 to
	/// PUMPKIN_EXPLOSION_RADIUS; it is also the trail time for the first level.
	/// </summary>
	private const float EXPLOSION_RADIUS_DIFF = 0.3f;
	
	/// <summary>
	/// Minimum seconds between accepted direction changes, set to 0.1 in Awake.
	/// </summary>
	private float DIRECTION_CHANGE_TIMEOUT;
	private float lastDirectionChangeAt = -1;
	
	public ObjectRotator objectRotator;
	
	public float gravity = 0f;
	
	private PumpkinTriggerScript triggerComponent;
	private TrailRenderer trailRenderer;
	
	public AudioClip explodeSound;
	
	private float CAMERA_SHAKE;
	
	private float initialHealt;
	
	private float health;
	
	public float MovementDirectionSign {
		get { return direction; }
		set {
			direction = value;
		}
	}
	
	public float Health {
		get { return health; }
		set {
			health = value;
			// Only a value below zero explodes; a value of exactly zero does not.
			if(health < 0) {
				Explode();
			}
		}
	}
	
	void Awake() {
		xForm = transform;
		initialRotationSpeed = objectRotator.rotateSpeed;
		triggerComponent = objectRotator.GetComponent<PumpkinTriggerScript>();
		trailRenderer = objectRotator.GetComponent<TrailRenderer>();
		characterController = GetComponent<CharacterController>();
		DIRECTION_CHANGE_TIMEOUT = 0.1f;
	}

	bool hadExploded;
	
	public override void OnEnable() {
		// Uses the level last stored in ammoLevel, so a reused pumpkin keeps its previous level
		// unless SetPumpkinProperties is called again.
		SetPumpkinProperties(ammoLevel);
		
		base.OnEnable();
		triggerComponent.Dangerous4LocalPlayer = false;
		hadExploded = false;
		
		wasInAir = false;
		
		// It rolls opposite to the sign of its x scale: a scale.x of 1 gives direction -1.
		direction = -Mathf.Sign(xForm.localScale.x);
		
		// The rotator spins at the initial rotation speed with the sign opposite to the movement
		// direction.
		objectRotator.rotateSpeed = -MovementDirectionSign * initialRotationSpeed;
		verticalSpeed = 0f;
		
		health = initialHealt;
		
		SPEED = initialSpeed;
		// rotationSpeed starts at initialSpeed; while the pumpkin accelerates, Update replaces it
		// with the rotator's absolute speed, and ChangeDirectionLocal reads it.
		rotationSpeed = initialSpeed;
		objectRotator.GetComponent<Renderer>().enabled = true;
	}
	
	public void Explode() {
		// hadExploded limits Explode to one run per activation, even if Health keeps dropping; it
		// also stops Update from moving the pumpkin.
		if(!hadExploded) {
			if(explodeSound)
				AudioUtils.PlayClipAtPoint(explodeSound, xForm.position);
			
			hadExploded = true;
			((PumpKing)owner.characters[(int)PlayerType.CharacterType.PumpKing]).PutbackHead();
			
			// The mask 1 << 9 limits the blast to enemy-layer colliders, and each takes a fixed
			// 200 damage, separate from DAMAGE.
			Collider[] hitByExplosion = Physics.OverlapSphere(xForm.position, WeaponTable.PUMPKIN_EXPLOSION_RADIUS + explosionSizeDiff, 1 << 9);
			
			foreach(Collider col in hitByExplosion) {
				col.gameObject.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(
					200f, owner, direction, PlayerType.CharacterType.PumpKing
				), SendMessageOptions.DontRequireReceiver);
			}
			
			GamePlayController.Handler.OnPlayerShootHeavyWeapon(owner, new Vector2(CAMERA_SHAKE, 0.1f));
			
			Instantiator.Instance.SpawnParticleEffect(xForm.position, Instantiator.ParticleSpawnType.PumpkinExplosion, 1f + explosionSizeDiff);
			// Only the rotator's renderer is hidden; the object stays active until FadeTrail has
			// shrunk the trail.
			objectRotator.GetComponent<Renderer>().enabled = false;
			StopCoroutine("FadeTrail");
			StartCoroutine("FadeTrail");
		}
	}
	
	IEnumerator FadeTrail()
	{
		while(trailRenderer.time > 0) {
			// Trail time falls by 3 per second, so a 0.8 second trail is gone after about 0.27
			// seconds, and then the object deactivates.
			trailRenderer.time -= 3f * Time.deltaTime;
			yield return null;
		}
		this.gameObject.SetActive(false);
	}
	
	public void ChangeDirectionLocal(float newDirection) {
		// Calls that come within DIRECTION_CHANGE_TIMEOUT of the last accepted change are ignored.
		if(Time.time - lastDirectionChangeAt > DIRECTION_CHANGE_TIMEOUT) {
			lastDirectionChangeAt = Time.time;
			MovementDirectionSign = newDirection;
			objectRotator.rotateSpeed = rotationSpeed * newDirection;
		}
	}
	
	public override void LoadWeaponProperties() {
		// triggerComponent is fetched here as well in case this runs before Awake has cached it.
		if(triggerComponent == null) {
			triggerComponent = objectRotator.GetComponent<PumpkinTriggerScript>();
		}
		this.DAMAGE = owner.characters[(int)PlayerType.CharacterType.PumpKing].WeaponDamage;
		CAMERA_SHAKE = WeaponTable.PUMPKIN_LAND_CAMERA_SHAKE;
		
		// Health starts from the character's WeaponRange value.
		initialHealt = owner.characters[(int)PlayerType.CharacterType.PumpKing].WeaponRange;
		
		initialSpeed = 13;		
		acceleration = 0.7f;
		
		// maxSpeed is 13 * 1.3 = 16.9; with acceleration 0.7, Update adds 13 * 0.7 = 9.1 per
		// second, so the cap is reached after about 0.43 seconds.
		maxSpeed = initialSpeed * 1.3f;
		
		// Init keeps only the damage and the owner from this AttackInfo.
		triggerComponent.Init(new WeaponTable.AttackInfo(DAMAGE, owner, direction, PlayerType.CharacterType.PumpKing), this);
	}
	
	public void SetPumpkinProperties(int level) {
		ammoLevel = level;
		
		explosionSizeDiff = level * EXPLOSION_RADIUS_DIFF;
		// Trail length by level: FirstLevel 0.3 s, SecondLevel 0.8 s, and 0.1 s for any other
		// level.
		switch(level) {
		default:
			if(trailRenderer)
				trailRenderer.time = 0.1f;
			break;
		case (int)PumpkinWeaponParticleProperties.WeaponLevel.FirstLevel:
			if(trailRenderer)
				trailRenderer.time = EXPLOSION_RADIUS_DIFF;
			break;
		case (int)PumpkinWeaponParticleProperties.WeaponLevel.SecondLevel:
			if(trailRenderer)
				trailRenderer.time = 0.8f;
			break;	
		}
	}
	
	float explosionSizeDiff;
	
	int ammoLevel;

	private CharacterController characterController;
	private CollisionFlags colFlags;
	private float verticalSpeed;
	float initialTrailTime;
	Vector2 movementOffset;
	
	private bool wasInAir = false;
	
	private float initialRotationSpeed, maxSpeed, initialSpeed, rotationSpeed, acceleration;
	
	void Update() {
		if(!hadExploded) {
			AddGravity();

			movementOffset = new Vector2(SPEED * direction, verticalSpeed);
		
			colFlags = characterController.Move(movementOffset * Time.deltaTime);
			
			CheckIfItHitColliders();

			if(SPEED < maxSpeed) {
				// The clamp keeps SPEED between initialSpeed and maxSpeed; at 13 with 0.016 s
				// frames it rises by about 0.146 per frame.
				SPEED = Mathf.Clamp(SPEED + initialSpeed * acceleration * Time.deltaTime, initialSpeed, maxSpeed);
				objectRotator.rotateSpeed += -direction * initialRotationSpeed * acceleration * Time.deltaTime;
				rotationSpeed = Mathf.Abs(objectRotator.rotateSpeed);
			}
		}
	}

	private void CheckIfItHitColliders() {
		// A side collision counts only while grounded; it arms the trigger against the owner and
		// gives the handler the reversed direction.
		if(((int)colFlags & (int)CollisionFlags.Sides) != 0 &&
			characterController.isGrounded)
		{
			triggerComponent.Dangerous4LocalPlayer = true;
			GamePlayController.Handler.OnPumpkinHitCollider(this, -MovementDirectionSign);
		}
	}
	
	void AddGravity()
	{
		if(characterController.isGrounded) {
			if(wasInAir) {
				wasInAir = false;
				LandCameraShake(verticalSpeed);
			}
			// On the ground, vertical speed is reset to one frame of gravity so the controller
			// keeps pressing into the floor.
			verticalSpeed = -gravity * Time.deltaTime;
		}
		else {
			wasInAir = true;
			verticalSpeed -= gravity * Time.deltaTime;
		}
	}
	
	void LandCameraShake(float verticalVelocity) {
		// The threshold grows with frame time: at 0.016 s the landing speed must exceed 2, and at
		// 0.008 s it must exceed 1.
		if(Mathf.Abs(verticalVelocity) > 1 * (Time.deltaTime/0.008f)) {
			// A landing shakes the camera at a third of CAMERA_SHAKE for 0.05 seconds.
			GamePlayController.Handler.OnPlayerShootHeavyWeapon(owner, new Vector2(CAMERA_SHAKE/3, 0.05f));
		}
	}
}
