/*
 * Runs one player character on a Unity CharacterController. Each Update while alive reads
 * movementVector (x steers, y above zero means jump held), applies jump and gravity, makes one
 * controller.Move, and keeps the returned CollisionFlags that the grounded, ceiling and side
 * checks read afterwards. The characters array holds one PlayerType per CharacterType slot, and
 * only currentPlayerType is shown, swapped by ChangeWeaponLocal. ActivePerk flags change speed,
 * jumping and how hits and fire are survived. Hits go TouchedByEnemy → SavedByPerk →
 * StartKillPlayerRPC → KillPlayer/DeadFall, and GamePlayController.Handler is told at each stage.
 * Awake must run before ShowAndSpawn, which must run before the player is alive and moving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour { 

    /// <summary>
    /// Numbering starts at 1, so Idle is 1 and Other is 6, and default(AnimState) is 0, which names
    /// no member. The chosen state is mirrored onto the current PlayerType by SwitchAnimationState.
    /// </summary>
    public enum AnimState
    {
        Idle=1,
        Running,
        Falling,
        Dizzy,
        StartCharging,
        Other
    }

    private const float MAX_FALLDOWN_LENGTH = 2f;

    /// <summary>
    /// Per-life counters: ShowAndSpawn sets both to zero, ApplyPerkHopper raises the first and the
    /// mid-air branch of ApplyJump raises the second.
    /// </summary>
    public int Stats_Hopper_Kill_Count;
    public int Stats_Double_Jump_Count;

    public List<PlayerType.CharacterType> unlockedCharacters;

    /// <summary>
    /// Set through SetPlayerIDRPC or PlayerID. It orders the versus player list, selects this
    /// controller in the *GC methods and is passed to handler callbacks.
    /// </summary>
    private int playerID;

    /// <summary>
    /// Indexed by the integer value of PlayerType.CharacterType. InitCharacters hands each entry
    /// its own index as its type, and fixed slots (Bull, Yeti, Bird, Unicorn) are read directly, so
    /// the array order must follow the enum. Entries may be null, and most loops check for that.
    /// </summary>
    public PlayerType[] characters;
    /// <summary>
    /// Holds the character meshes. DeactivateCharactersChilds resets its children, and
    /// PlayLandAnimation punches its scale.
    /// </summary>
    public GameObject transformTweenParent;
    public ParticleEmitter muffinPickEffect;
    public TrailRenderer speedTrailRenderer;
    public GameObject prestigeCrownPrince;
    public GameObject prestigeCrownKing;
    public GameObject prestigeCrownDarkLord;
    public GameObject prestigeCrownEmperor;
    public Transform ammoSpawnPosition;
    public Transform lowerAmmoSpawnPosition;
    /// <summary>
    /// Awake detaches it to the scene root, so projectiles under it no longer move with the player.
    /// </summary>
    public Transform weaponProjectilesParent;
    /// <summary>
    /// PositionShadow places and scales it every frame. Its x scale at Awake counts as full size.
    /// </summary>
    public Transform groundShadow;
    public Renderer blobAura;
    public ParticleEmitter stunParticles;

    /// <summary>
    /// Base ground speed. currSpeed is derived from it: ×1.1 with perk slot 5, a further ×1.3 while
    /// the bull charges.
    /// </summary>
    public float runspeed = 13f;
    public float inAirAccel = 13f;
    public float gravity = 70f;
    public float maxFallSpeed = 40f;
    public float speedSmooth = 30f;
    /// <summary>
    /// Takeoff speed is sqrt(2·height·gravity). With the defaults that is sqrt(2·2·70) = sqrt(280)
    /// ≈ 16.7 units/s, giving a 2-unit apex without hold.
    /// </summary>
    public float height = 2f;
    /// <summary>
    /// While jump stays held, ApplyGravity skips gravity until y reaches takeoff height plus this
    /// value, 3 units by default.
    /// </summary>
    public float extraHeight = 3f;

    /// <summary>
    /// ApplyJump refuses a grounded jump within this many seconds after the last one.
    /// </summary>
    public float repeatTime = 0.15f;
    /// <summary>
    /// A grounded jump needs the input seen within this many seconds. Update stamps lastButtonTime
    /// just before ApplyJump, so the press that calls it always passes.
    /// </summary>
    public float jumpTimeout = 0.1f;

    /// <summary>
    /// SavedByPerk ignores hits for this many seconds after InjuryTime.
    /// </summary>
    public float injuryImmunityTime = 2f;
    public float injuryHitBack = 50f;
    /// <summary>
    /// Starts at -10 so no immunity window is open at start: at Time.time 0 the gap is 10, well
    /// past 2.
    /// </summary>
    public float InjuryTime = -10f;
    /// <summary>
    /// Starting knockback force used by HitBack for the Bull. Every other character uses
    /// injuryHitBack.
    /// </summary>
    public float bullHitBack = 20f;
    /// <summary>
    /// ShowAndSpawn reloads it from the Health property, and each hit saved by an extra life takes
    /// one.
    /// </summary>
    int extraLifesAvailable = 1;
    /// <summary>
    /// At most one mid-air jump with perk slot 2. It refills on landing from a jump and on spawn.
    /// </summary>
    int extraJumpsAvailabe = 1;
    /// <summary>
    /// Cleared by knockback, stun, death and the bull effect. While false, Update ignores
    /// horizontal input and ApplyGravity treats jump as released.
    /// </summary>
    public bool controllable = false;
    public Transform particlesParent;
    /// <summary>
    /// y also scales grounded takeoff speed in ApplyJump. With y = 0.5, takeoff halves to ≈8.4 and
    /// the base apex quarters from 2 to 0.5 units.
    /// </summary>
    public Vector2 movementVector;

    /// <summary>
    /// Only x is set each frame from input. After a landing it may be replaced by the normalized
    /// ground velocity.
    /// </summary>
    Vector3 direction = Vector3.zero;
    /// <summary>
    /// Horizontal velocity while airborne. It is cleared on the ground and when the controller hits
    /// a side.
    /// </summary>
    Vector3 inAirVelocity = Vector3.zero;
    bool jumpEnable = true;
    /// <summary>
    /// Reset to -10 after every jump, so the jumpTimeout window closes until the input is stamped
    /// again.
    /// </summary>
    float lastButtonTime = -10f;
    float lastJumpTime = -1f;
    Vector2 position2D = Vector2.zero;
    Vector3 pos = Vector3.zero;

    float bullRageModeMultiplier = 1f;
    bool shouldApplyGravity = true;

    /// <summary>
    /// jumpStartButton is what triggers the mid-air jump. It is cleared on any grounded jump
    /// attempt, after a double jump, on landing from a jump and at spawn.
    /// </summary>
    public bool shootButton;
    public bool jumpStartButton;
   
	public AudioClip jumpSound;
	public AudioClip landSound;
    public AudioClip stunnedSound;
    public AudioClip transformSound;
	public AudioClip getHitSound;
    public AudioClip soundDie;
    /// <summary>
    /// Set to characters[0] in Awake and switched to the Knight by ShowAndSpawn. Most methods use
    /// it without a null check.
    /// </summary>
    PlayerType currentPlayerType;

	/// <summary>
	/// Stores the id, re-sorts the versus handler's playerControllers ascending by id and names the
	/// object from the network player info. The cast makes this valid only when Handler is a
	/// MultiPlayerVersus; any other handler type throws InvalidCastException. Remote players get
	/// blue capes, santa bags and aura, and the local player gets a red aura.
	/// </summary>
	[UnityEngine.RPC]
    void SetPlayerIDRPC(int aID) {  
        this.playerID = aID;
        ((MultiPlayerVersus)GamePlayController.Handler).playerControllers.Sort((PlayerController a, PlayerController b) => Comparer<int>.Default.Compare(a.PlayerID, b.PlayerID));
        name = PrefsWriter.networkPlayersInfo[aID].serverName + aID;
        if (IsRemote) {
            foreach (PlayerType child in characters) {
                child.capeMesh.GetComponent<Renderer>().material.SetColor("_Color", Color.blue);
                if (child.santaBagMesh) {
                    child.santaBagMesh.GetComponent<Renderer>().material.SetColor("_Color", Color.blue);
                }
            }

            if (blobAura) {
                blobAura.material.SetColor("_TintColor", Color.blue);
            }
        } else {
            if (blobAura) {
                blobAura.material.SetColor("_TintColor", Color.red);
            }
        }
    }

    public int PlayerID {
        get {
            return playerID;
        }
        set {
            playerID = value;
        }
    }

    public bool Controllable {
        get {
            return controllable;
        }
        set {
            controllable = value;
        }
    }

    public PlayerType CurrentPlayerType {
        get {
            return currentPlayerType;
        }
    }

    private bool godMode = false;

    public bool GodMode {
        get {
            return godMode;
        }
        set {
            godMode = value;
        }
    }

    private bool hadFirstJumped = false;

    public bool HadFirstJumped {
        get {
            return hadFirstJumped;
        }
    }

    private int prestigeModeLevel = 0;

    public int PrestigeModeLevel {
        get {
            return prestigeModeLevel;
        }
        set {
            prestigeModeLevel = value;
        }
    }

    private bool alive = false;

    public bool Alive {
        get {
            return alive;
        }
        set {
            alive = value;
        }
    }

    bool[] activePerk;

    /// <summary>
    /// Created lazily as six false flags. Slots read here: 1 hopper stomp, 2 double jump, 4 fire
    /// survival, 5 speed boost with trail.
    /// </summary>
    public bool[] ActivePerk {
        get {
            if (activePerk == null) {
                activePerk = new bool[6];
            }
            return activePerk;
        }
    }

    float stepOnDamage;

    public int ExtraLifesAvailable {
        get {
            return extraLifesAvailable;
        }
        set {
            extraLifesAvailable = value;
        }
    }

    private AudioSource audioSource;
    /// <summary>
    /// Falls back to a GetComponent lookup. The AudioSource property below returns the field only,
    /// so it stays null until Awake has run.
    /// </summary>
    public AudioSource CachedAudioSource {
        get {
            if (audioSource == null) {
                audioSource = GetComponent<AudioSource>();
            }
            return audioSource;
        }
    }

    /// <summary>
    /// Taken from CollisionFlags.Below of the latest Move. UpdateMovementDirection therefore sees
    /// the previous frame's value.
    /// </summary>
    private bool controllerTouchingGround;

    public bool TouchingGround {
        get {
            return controllerTouchingGround;
        }
    }

    /// <summary>
    /// Starts as Falling, so the first ground contact plays the land animation. ChangeWeaponLocal
    /// reapplies it to the new character.
    /// </summary>
    AnimState animationState = AnimState.Falling;

    bool stunned;

    public bool Stunned {
        get {
            return stunned;
        }
    }
    public AudioSource AudioSource {
        get
        {
            return audioSource;
        }
    }

    public CharacterController Controller {
        get {
            return controller;
        }
    }

    float inputDirections;
    /// <summary>
    /// Ground speed for this frame, |input| × currSpeed, and zero while airborne.
    /// </summary>
    float speed;
    float currSpeed;

    public float CurrentXSPeed {
        get {
            return currSpeed;
        }
    }
    float currAirSpeed;
    /// <summary>
    /// Set by the Move calls in Update and ApplyWeaponRecoil. HitBack's Move does not update it.
    /// </summary>
    CollisionFlags CollFlag;

    float inAirTime = 0f;
    float initialShadowScale;
    /// <summary>
    /// isJumping lasts from Jumped until a landing that is not against a side. reachApex latches
    /// once per jump. lastJumpHeight is the takeoff y used for the hold limit.
    /// </summary>
    bool isJumping = false;
    bool reachApex = false;
    float lastJumpHeight = 0f;

    public void ClearParticles() {
		currentPlayerType.ClearParticles ();
    }

    public float MovementDirection {
        get {
            return movementVector.x;
        }
        set {
            movementVector.x = value;
        }
    }

    public float Direction {
        get {
            return direction.x;
        }
    }

    public PlayerType.CharacterType CurrentPlayerCharacterType {
        get {
            return currentPlayerType.PlayerCharacterType;
        } 
    }

    float verticalVelocity;

    public float VerticalVelocity {
        get {
            return verticalVelocity;
        }

        set {
            verticalVelocity = value;
        }
    }

    /// <summary>
    /// For RainbowMan, the reuse count is level + 1 clamped to 1..3: level 0 gives 1, level 1 gives
    /// 2, level 2 or more gives 3.
    /// </summary>
    public void RefrshSkillTime() {
        if (currentPlayerType.PlayerCharacterType == PlayerType.CharacterType.RainbowMan) {
            ((MrRainbow)currentPlayerType).NukeReuseCount = Mathf.Clamp(currentPlayerType.CharacterLevel + 1, 1, 3);
        }
    }

    private bool bullCharging;

    /// <summary>
    /// Acts only when the value changes. Turning on recomputes base speeds, multiplies them by 1.3
    /// and caps them at 18: runspeed 13 gives 16.9, but with perk 5, 13·1.1·1.3 = 18.59 is capped
    /// to 18. Turning off restores base speeds and zeroes movementVector.x, so the player stops
    /// until new input arrives.
    /// </summary>
    public bool BullCharging {
        get {
            return bullCharging;
        }
        set {
            if (value != bullCharging) {  
                if (value) {
                    if (ActivePerk[5]) {
                        currSpeed = runspeed * 1.1f;
                        currAirSpeed = inAirAccel * 1.1f;
                    } else {
                        currSpeed = runspeed;
                        currAirSpeed = inAirAccel;
                    }
                    bullCharging = value;
                    currSpeed *= 1.3f;
                    currAirSpeed *= 1.3f;
                    currSpeed = Mathf.Clamp(currSpeed, 0f, 18f);
                    currAirSpeed = Mathf.Clamp(currAirSpeed, 0f, 18f);
                } else {
                    bullCharging = value;
                    if (ActivePerk[5]) {
                        currSpeed = runspeed * 1.1f;
                        currAirSpeed = inAirAccel * 1.1f;
                    } else {
                        currSpeed = runspeed;
                        currAirSpeed = inAirAccel;
                    }
                    movementVector.x = 0f;
                }
            }
        }
    }

    CharacterController controller;
    
    /// <summary>
    /// Deactivate and then ActivateGO leave the object active, with each character child's own
    /// children hidden and no coroutines running. The projectile parent is detached before the
    /// object is renamed. Awake also hands the capsule radius to GamePlayController and sets up 3D
    /// audio with linear rolloff to 40 units. It needs groundShadow, the CharacterController and
    /// the AudioSource assigned, or it throws.
    /// </summary>
    public void Awake() {

        Deactivate();
        ActivateGO();
        UnparentWeapons();
        controller = gameObject.GetComponent<CharacterController>();
        GamePlayController.Instance.PlayerControllerRadius = controller.radius;
        InitCharacters();
        // If slot 0 is empty, currentPlayerType stays null until something assigns it, and
        // ShowAndSpawn's ChangeWeaponLocal would then fail.
        if (characters[0]) {
			currentPlayerType = characters [0];
        }
        xForm = transform;
        currSpeed = runspeed;
        direction = transform.TransformDirection(Vector3.forward);
        initialShadowScale = groundShadow.localScale.x;
        audioSource = gameObject.GetComponent<AudioSource>();
        audioSource.bypassEffects = true;

        audioSource.maxDistance = 40f;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        GamePlayController.Handler.OnPlayerHasAwaken(this);
        shouldApplyGravity = true;
        name = GetType().ToString();
    }

    /// <summary>
    /// Each non-null slot is initialized as the type equal to its index. PumpKing alone fires from
    /// the lower spawn point.
    /// </summary>
    public void InitCharacters() {
        for (int i = 0; i < characters.Length; i++) {
            if (characters[i]) {
                if (characters[i].PlayerCharacterType == PlayerType.CharacterType.PumpKing) {
                    characters[i].Initialize((PlayerType.CharacterType)i, lowerAmmoSpawnPosition, this);
                } else {
                    characters[i].Initialize((PlayerType.CharacterType)i, ammoSpawnPosition, this);
                }
            }
        }
    }

    public void UnparentWeapons() {
        // The player's current name is appended, so calling this again adds the name a second
        // time.
        weaponProjectilesParent.name = weaponProjectilesParent.name + " " + name;
        weaponProjectilesParent.parent = null;
    }

    public void ClearParticlesAndShow() {
        ClearParticles();
        ShowAndSpawn();
    }

    /// <summary>
    /// Tells the handler first. Then exactly one crown is shown for levels 1–4, and none for 0,
    /// negatives or anything above 4. Only the emperor crown may be unassigned; the other three are
    /// used without null checks.
    /// </summary>
    void CheckPrestigeMode() {
        GamePlayController.Handler.OnSetPrestigeMode(this);
        switch (prestigeModeLevel) {
            case 1:
                prestigeCrownPrince.SetActive(true);
                prestigeCrownKing.SetActive(false);
                prestigeCrownDarkLord.SetActive(false);
                if (prestigeCrownEmperor) {
                    prestigeCrownEmperor.SetActive(false);
                }
                break;
            case 2:
                prestigeCrownPrince.SetActive(false);
                prestigeCrownKing.SetActive(true);
                prestigeCrownDarkLord.SetActive(false);
                if (prestigeCrownEmperor) {
                    prestigeCrownEmperor.SetActive(false);
                }
                break;
            case 3:
                prestigeCrownPrince.SetActive(false);
                prestigeCrownKing.SetActive(false);
                prestigeCrownDarkLord.SetActive(true);
                if (prestigeCrownEmperor) {
                    prestigeCrownEmperor.SetActive(false);
                }
                break;
            case 4:
                prestigeCrownPrince.SetActive(false);
                prestigeCrownKing.SetActive(false);
                prestigeCrownDarkLord.SetActive(false);
                if (prestigeCrownEmperor) {
                    prestigeCrownEmperor.SetActive(true);
                }
                break;
            default:
                prestigeCrownPrince.SetActive(false);
                prestigeCrownKing.SetActive(false);
                prestigeCrownDarkLord.SetActive(false);
                if (prestigeCrownEmperor) {
                    prestigeCrownEmperor.SetActive(false);
                }
                break;
        }
    }

    void PlayLandAnimation() {
		currentPlayerType.AnimationPlayLand();
        // Resetting the scale and stopping the named tween first keeps a new punch from stacking
        // on one still running. Squash depth is clamp01((v/25)²)·0.5, so v = -25 gives 0.5 and v =
        // -12.5 gives 0.125.
        transformTweenParent.transform.localScale = Vector3.one;
        iTween.StopByName(transformTweenParent, "playerFallBounce");
		iTweenExtensions.PunchScale(transformTweenParent, Vector3.up * -Mathf.Clamp01(Mathf.Abs(VerticalVelocity / 25f * (VerticalVelocity / 25f))) * 0.5f, 1f, 0f, "playerFallBounce");
    }

    void PlayJumpAnimation() {
		currentPlayerType.AnimationPlayJump();
        AudioUtils.PlaySoundClip(audioSource, jumpSound);
    }

    void SwitchAnimationState(AnimState newAnimationState) {
        animationState = newAnimationState;
		currentPlayerType.CurrentAnimationState = newAnimationState;
    }

    /// <summary>
    /// Setting stunned keeps Update from replacing StartCharging with Running, Idle or Falling.
    /// </summary>
    public void EnterBullJapaneseEffect() {
        controllable = false;
        stunned = true;
        SwitchAnimationState(AnimState.StartCharging);
    }

    public void ExitBullJapaneseEffect() {
        stunned = false;
        controllable = true;
    }

    /// <summary>
    /// Reaches the Bull slot directly, whichever character is current.
    /// </summary>
    public void ForceExitJapaneseEffect(bool forceZoomOutCamera) {
        ((Bull)characters[(int)PlayerType.CharacterType.Bull]).ForceStopBullJapaneseEffect(forceZoomOutCamera);
    }

    /// <summary>
    /// Returns true when the hit is survived. Checks run in order: god mode, then a current Bull
    /// (every hit handed to ApplyPerkBullHit), then the hopper stomp, then the immunity window
    /// after InjuryTime, and last an extra life, which needs a non-null enemy. The extra-life
    /// branch is the only one that opens a new immunity window.
    /// </summary>
    public bool SavedByPerk(EnemyModel killerEnemy) {
        bool wasSaved = false;
        if(godMode) {
            wasSaved = true;
        } else if (currentPlayerType.PlayerCharacterType == PlayerType.CharacterType.Bull) {
            ((Bull)currentPlayerType).ApplyPerkBullHit(killerEnemy);
            wasSaved = true;
        } else {
            wasSaved = ApplyPerkHopper(killerEnemy);

            if(!wasSaved) {
                if (Time.time - InjuryTime < injuryImmunityTime) {
                    wasSaved = true;
                } else {
                    if ((extraLifesAvailable > 0) && killerEnemy != null) {
                        ApplyPerkSavedByExtraLife(killerEnemy);
                        wasSaved = true;
                    }
                }
            }
        }
        return wasSaved;
    }

    /// <summary>
    /// Uses one life, refreshes the UI and opens the immunity window by stamping InjuryTime.
    /// Knockback goes away from the enemy: a player left of it gets dir -1. Because HitBack clears
    /// controllable, a second saved hit during knockback does not start another one.
    /// </summary>
    private void ApplyPerkSavedByExtraLife(EnemyModel killerEnemy) {
        extraLifesAvailable -= 1;
        GamePlayController.Instance.UpdateExtraLivesUI(extraLifesAvailable);
        InjuryTime = Time.time;
        AudioUtils.PlaySoundClip(audioSource, getHitSound);
        Instantiator.Instance.SpawnParticleEffect(xForm.position + Vector3.up, Instantiator.ParticleSpawnType.EnemyImpactSmall, 1);
        float dir = 0f;
        if (xForm.position.x < killerEnemy.XForm.position.x) {
            dir = -1f;
        } else {
            dir = 1f;
        }
        if (Alive) {
            if (controllable) {
                StartCoroutine("HitBack", dir);
            }

            GamePlayController.Handler.OnPlayerTurnEdgesRedForImmunity(injuryImmunityTime, playerID);
        }
    }

    /// <summary>
    /// Counts as a stomp when the vertical gap × 1.6 is at least the horizontal gap. Standing 1
    /// unit above an enemy 1.5 units to the side passes (1.6 ≥ 1.5), but 2 units to the side fails.
    /// A player below the enemy gives a negative left side and never passes. Lava balls are
    /// excluded. A stomp deals 30 damage and bounces the player with a full-strength jump.
    /// </summary>
    private bool ApplyPerkHopper(EnemyModel killerEnemy) {
        if (ActivePerk[1]) {
            // Only look at vertical kills when it comes to our hopper perk
            if (((xForm.position.y - killerEnemy.XForm.position.y) * 1.6f >= Mathf.Abs(xForm.position.x - killerEnemy.XForm.position.x)) && !(killerEnemy is EnemyLavaBall)) {
                Stats_Hopper_Kill_Count++;
                // perk kills the enemy upon contact
                killerEnemy.ApplyDamage(new WeaponTable.AttackInfo(30, this, direction.x, PlayerType.CharacterType.Unknown));
                HoppJumpRPC();

                GamePlayController.Handler.OnEnemyInRageMode(killerEnemy.EnemyType(), killerEnemy.PoolIndex);
                GamePlayController.Handler.OnPlayerShootHeavyWeapon(this, new Vector2(1, 0.1f));
                return true;
            }
        }
        return false;
    }

    [UnityEngine.RPC]
    public void StartHitBackRPC(float dir) {
        StartCoroutine(HitBack(dir));
    }

    /// <summary>
    /// Pushes the player away and upward by the same amount each frame, decaying force by Lerp with
    /// factor 10·dt. At 60 fps it shrinks about 17% a frame, so 50 falls under 0.5 after roughly 26
    /// frames (≈0.42 s). At the end it sets controllable to true. With StopMovingByItself set, the
    /// force still decays but no move happens.
    /// </summary>
    IEnumerator HitBack(float dir) {  
        bool apply = true;
        controllable = false;
        float force = 0f;
        if (currentPlayerType.PlayerCharacterType == PlayerType.CharacterType.Bull) {
            force = bullHitBack;
        } else {
            force = injuryHitBack;
        }
        while (apply) {
            if (!StopMovingByItself) {
                controller.Move(dir * Vector3.right * force * Time.deltaTime + Vector3.up * force * Time.deltaTime);
            }
            force = Mathf.Lerp(force, 0f, 10f * Time.deltaTime);
            if (force < 0.5f) {
                apply = false;
            }
            yield return null;
        }
        controllable = true;
    }

    /// <summary>
    /// Pulls each slot's level from GamePlayController by its index and refreshes that slot's
    /// weapon stats.
    /// </summary>
    public void UpdateCharacterLevelsLocal() {
        for (int i = 0; i < characters.Length; i++) {
            if (characters[i]) {
                characters[i].CharacterLevel = GamePlayController.Instance.GetCharacterLevel((PlayerType.CharacterType)i);
                characters[i].UpdateWeaponStats();
            }
        }
    }

    /// <summary>
    /// Distance from the last downward ray hit. It keeps its old value on frames with no hit within
    /// 10 units.
    /// </summary>
    float distance2Ground;

    public float Distance2Ground {
        get {
            return distance2Ground;
        }
    }

    /// <summary>
    /// Casts down up to 10 units against layer 8 only. The shadow sits 0.1 above the hit point at
    /// the player's z, and its scale falls linearly with distance: 0 gives full size, 2.5 gives
    /// half, 5 or more gives zero. With no hit it is scaled to zero until the next hit. The loop
    /// ends when the object is deactivated, and ShowAndSpawn restarts it.
    /// </summary>
    IEnumerator PositionShadow() {
        LayerMask mask = 1 << 8;
        while (gameObject.activeInHierarchy) {
            RaycastHit hit;
            if (Physics.Raycast(xForm.position, -Vector3.up, out hit, 10f, mask)) {
                distance2Ground = hit.distance;
                groundShadow.position = new Vector3(groundShadow.position.x, -hit.distance + 0.1f + xForm.position.y, xForm.position.z);
                groundShadow.localScale = Vector3.one * Mathf.Clamp01((5f - hit.distance) / 5f) * initialShadowScale;
            } else {
                groundShadow.localScale *= 0f;
            }
            yield return null;
        }
    }

    Transform xForm;

    /// <summary>
    /// Covers access before Awake has cached the transform. Most methods here read the field
    /// directly.
    /// </summary>
    public Transform XForm {
        get {
            if (xForm == null) {
                DebugMuffin.LogWarning("xform was null");
                xForm = transform;
            }
            return xForm;
        }
    }

    /// <summary>
    /// Waits for DeadFall to finish before resetting the material, stopping weapons and reporting
    /// the death.
    /// </summary>
    public IEnumerator KillPlayer() {  
        controllable = false;
        AnimationPlayDie();
        GamePlayController.Handler.OnDeadFall(playerID);
        yield return StartCoroutine("DeadFall");
        currentPlayerType.ResetCharacterMaterial();
        currentPlayerType.StopShooting();
        GamePlayController.Handler.OnPlayerDied(this);
    }

    public void AnimationPlayDie() {
        currentPlayerType.AnimationPlayDie();
    }

    /// <summary>
    /// After a 1/30 s wait, the body starts upward at sqrt(180) ≈ 13.4 units/s and loses 30/s each
    /// second. It peaks after ≈0.45 s, 3 units up, while drifting along local -z at 3/s. It stops
    /// once no camera renders the mesh, or after 1.5 s, when it is about 13.6 units below its
    /// start.
    /// </summary>
    IEnumerator DeadFall() {
        yield return new WaitForSeconds(0.033333335f);
        float verticalSpeedLocal = Mathf.Sqrt(180f);
        float timer = 0f;
        while (currentPlayerType.playerMesh.GetComponent<Renderer>().isVisible && timer <= 1.5f) {
            verticalSpeedLocal -= 30f * Time.deltaTime;
            Vector3 offset = (verticalSpeedLocal * Vector3.up - 3f * Vector3.forward) * Time.deltaTime;
            xForm.Translate(offset);
            timer += Time.deltaTime;
            yield return null;
        }
    }
 
    /// <summary>
    /// Clearing Alive first makes Update stop moving the player, and later TouchedByEnemy, Stun and
    /// FallInFire calls are ignored. The object is reactivated because coroutines cannot start on
    /// an inactive GameObject. Leftover ice walls, eggs and mines are cleared before the death
    /// coroutine runs.
    /// </summary>
    [UnityEngine.RPC]
    public void StartKillPlayerRPC() {
        GamePlayController.Instance.HideAllExtraLives();
        AudioUtils.PlaySoundClip(audioSource, soundDie);
        Instantiator.Instance.SpawnParticleEffect(xForm.position + Vector3.up, Instantiator.ParticleSpawnType.EnemyImpactLarge, 1);
        StopMovingByItself = false;

        Alive = false;
        currentPlayerType.StopShooting();
        currentPlayerType.ResetCharacterMaterial();
        this.gameObject.SetActive(true);
        DetonateEggsAndMines();
        StartCoroutine("KillPlayer");
    }

    /// <summary>
    /// Reads fixed slots, so the Yeti slot (as a SnowMan), the Bird slot and the Unicorn slot must
    /// all be filled.
    /// </summary>
    public void DetonateEggsAndMines() {
       ((SnowMan)characters[(int)PlayerType.CharacterType.Yeti]).ClearIceWalls();
       characters[(int)PlayerType.CharacterType.Bird].DetonateEggs();
       characters[(int)PlayerType.CharacterType.Unicorn].DetonateMines();
    }

    /// <summary>
    /// Ignored once dead. An unsaved hit records the killer in kill stats, hides the extra-life UI
    /// and ends in StartKillPlayerRPC on every branch. The single-player path with no revive used
    /// yet also sets StopMovingByItself beforehand.
    /// </summary>
    public void TouchedByEnemy(EnemyModel killerEnemy) { 
        if (Alive && !SavedByPerk(killerEnemy)) {
            UpdateKillStats(killerEnemy);
            GamePlayController.Instance.HideAllExtraLives();
            bool skipRevive = false;
            int GuideItemState = ToolsFun.GetInstance().GetGuideItemState(0);
            if (skipRevive || GuideItemState == 1) {
                StartKillPlayerRPC();
            } else {
                bool hadRevived = GamePlayController.Instance.GetHadRevive();
                if (PrefsWriter.PlayMode == PlayMode.SinglePlayer && !hadRevived) {
                    StopMovingByItself = true;
                    StartKillPlayerRPC();
                } else {
                    StartKillPlayerRPC();
                }
            }
        }

    }

    /// <summary>
    /// Enemy types 0, 1 and 2 each raise their own counter. Any other type is not counted.
    /// </summary>
    private void UpdateKillStats(EnemyModel killerEnemy) {
        switch (killerEnemy.EnemyType()) {
            case 0:
                AchievementManager.STATS_KILL_COUNT_ENEMY_SMALL++;
                break;
            case 1:
                AchievementManager.STATS_KILL_COUNT_ENEMY_LARGE++;
                break;
            case 2:
                AchievementManager.STATS_KILL_COUNT_ENEMY_FlYING++;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Restarting the coroutine by name resets the 2-second timer when the player is already
    /// stunned.
    /// </summary>
    [UnityEngine.RPC]
    public void Stun() {
        if (Alive) {
            AudioUtils.PlayClipAtPoint(stunnedSound, xForm.position);
            StopCoroutine("StunnedCR");
            StartCoroutine("StunnedCR");
        }
    }

    /// <summary>
    /// Leaves the Dizzy state in place. Once stunned is cleared, Update's grounded branch switches
    /// back to Running or Idle. A Bull then starts its own SafetyTimeout coroutine.
    /// </summary>
    IEnumerator StunnedCR() {
        controllable = false;
        stunParticles.gameObject.SetActive(true);
        stunParticles.emit = true;

        stunned = true;
        currentPlayerType.StopShooting();
        SwitchAnimationState(AnimState.Dizzy);
        yield return new WaitForSeconds(2f);

        stunned = false;
        stunParticles.emit = false;
        controllable = true;
        if (currentPlayerType.PlayerCharacterType == PlayerType.CharacterType.Bull) {
            ((Bull)currentPlayerType).StartCoroutine("SafetyTimeout");
        }
    }

    /// <summary>
    /// Also clears hadFirstJumped and stops every coroutine, including PositionShadow, knockback
    /// and stun timers.
    /// </summary>
    public void Deactivate() {
        gameObject.SetActive(false);
        DeactivateCharactersChilds();
        hadFirstJumped = false;
        StopAllCoroutines();
    }

    /// <summary>
    /// Each direct child of the tween parent is enabled and all of its own children disabled, so no
    /// character mesh stays visible until ShowMesh is called.
    /// </summary>
    void DeactivateCharactersChilds() {
        for (int i = 0; i < transformTweenParent.transform.childCount; i++) {
            Transform transform = transformTweenParent.transform.GetChild(i);
            transform.gameObject.SetActive(true);
            for (int j = 0; j < transform.transform.childCount; j++) {
                transform.transform.GetChild(j).gameObject.SetActive(false);
            }
        }
    }

    public void ActivateGO() {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Acts only when id matches this player's id.
    /// </summary>
    public void DeactivatePlayerControllerGC(int id) {
        if (playerID.Equals(id)) {
            DeactivateCharactersChilds();
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Must run after the frame's Move, since it only reads the stored flags.
    /// </summary>
    public void CheckIfGrounded() {
        if ((CollFlag & CollisionFlags.Below) != 0) {
            controllerTouchingGround = true;
        } else {
            controllerTouchingGround = false;
        }
    }

    public bool HitCeiling() {
        if ((CollFlag & CollisionFlags.Above) != 0) {
            return true;
        }
        return false;
    }

    bool StuckInSideofPlatform() {
        if ((CollFlag & CollisionFlags.Sides) != 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Jump counts as held only while controllable. Gravity is skipped during a held, still-rising
    /// jump below takeoff + extraHeight with no ceiling hit, so the player rises at constant
    /// takeoff speed. With defaults that is ≈16.7/s until 3 units up. On the ground, velocity
    /// resets to one frame of gravity (-70/60 ≈ -1.17 at 60 fps) instead of accumulating. Falling
    /// speed is capped at -maxFallSpeed.
    /// </summary>
    public void ApplyGravity() {
        bool jumpButton = movementVector.y > 0f;
        if (!controllable) {
            jumpButton = false;
        }

        if (isJumping && !reachApex && VerticalVelocity <= 0f) {
            reachApex = true;
        }
        bool flag = isJumping && VerticalVelocity > 0f && jumpButton && base.transform.position.y < lastJumpHeight + extraHeight && !HitCeiling();
        if (!flag) {
            if (controller.isGrounded) {
                VerticalVelocity = -gravity * Time.deltaTime;
            } else {
                VerticalVelocity -= gravity * Time.deltaTime;
            }
            VerticalVelocity = Mathf.Max(VerticalVelocity, -maxFallSpeed);
        }

        // A ceiling hit before the apex turns velocity into a small fall and latches reachApex, so
        // this happens once per jump.
        if (HitCeiling() && !reachApex) {
            VerticalVelocity = -gravity * Time.deltaTime;
            reachApex = true;
        }
        
    }

    /// <summary>
    /// Update calls this only when y &gt; 0 and controllable. The grounded branch always consumes
    /// jumpStartButton, even when repeatTime blocks the jump. The other branch covers any airborne
    /// moment, including walking off an edge. It spends the single extra jump at full takeoff speed
    /// regardless of movementVector.y.
    /// </summary>
    void ApplyJump() {
        if (!isJumping && controllerTouchingGround) {
            jumpStartButton = false;
            if (lastJumpTime + repeatTime > Time.time) {
                return;
            }
            
            if (jumpEnable && Time.time < lastButtonTime + jumpTimeout) {
                VerticalVelocity = Mathf.Sqrt(2 * height * gravity) * movementVector.y;
                Jumped();
            }
        } else if (ActivePerk[2] && jumpStartButton) {
            if (extraJumpsAvailabe > 0) {
                Stats_Double_Jump_Count++;
                VerticalVelocity = Mathf.Sqrt(2 * height * gravity);
                Jumped();
                extraJumpsAvailabe -= 1;
                jumpStartButton = false;
            }
        }
    }
    
    [UnityEngine.RPC]
    public void HoppJumpRPC() {
        VerticalVelocity = Mathf.Sqrt(2 * height * gravity);
        Jumped();
    }

    /// <summary>
    /// Shared by every jump path. It records takeoff height and time that ApplyGravity and
    /// ApplyJump read.
    /// </summary>
    void Jumped() {
        hadFirstJumped = true;
        isJumping = true;
        reachApex = false;
        lastJumpHeight = transform.position.y;
        lastJumpTime = Time.time;
        lastButtonTime = -10f;
        PlayJumpAnimation();
    }

    /// <summary>
    /// On the ground, horizontal motion is direction × speed. In the air, ground speed is zero and
    /// motion comes from inAirVelocity = x × currAirSpeed, which becomes zero when pressed against
    /// a side. Every airborne frame switches to Falling unless stunned.
    /// </summary>
    void UpdateMovementDirection() {
        inputDirections = movementVector.x;
        if (!controllable) {
            inputDirections = 0f;
        }
        direction = new Vector3(inputDirections, 0f, 0f);
        if (controllerTouchingGround) {
            speed = Mathf.Abs(inputDirections) * currSpeed;
            inAirTime = 0f;
        } else {
            if (!stunned) {
                SwitchAnimationState(AnimState.Falling);
            }
            
            inAirTime += Time.deltaTime;
            inAirVelocity = direction * currAirSpeed;
            speed = 0f;
            if (StuckInSideofPlatform()) {
                inAirVelocity = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Pushes opposite to facing: looking left moves +x. The CollisionFlags from that push are
    /// stored, so the side check right after sees it and holds a wall-pressed player at -2 vertical
    /// speed.
    /// </summary>
    public void ApplyWeaponRecoil() {
        if (!StopMovingByItself) {
            if (currentPlayerType.WeaponRecoil > 0f) {
                if (currentPlayerType.LookingLeft()) {
                    CollFlag = controller.Move(Vector3.right * currentPlayerType.WeaponRecoil * Time.deltaTime);
                } else {
                    CollFlag = controller.Move(-Vector3.right * currentPlayerType.WeaponRecoil * Time.deltaTime);
                }
            }
        }

        if (StuckInSideofPlatform()) {
            VerticalVelocity = -2f;
        }
    }

    /// <summary>
    /// Set-only. A press starts shooting only when controllable and not already shooting. A release
    /// stops with a 0.3 s delay, and only if shooting.
    /// </summary>
    public bool ShootButton {
        set {
            shootButton = value;
            if (value) {
                if (controllable && !currentPlayerType.IsShooting) {
                    currentPlayerType.StartShooting();
                }
            } else {
				if (currentPlayerType.IsShooting)
                {
					currentPlayerType.StopShootingDelayed(0.3f);
                }
            }
        }
    }

    public void UnicornShootAmmo(Vector3 position) {
        ((Unicorn)currentPlayerType).Shoot(position);
    }

    /// <summary>
    /// Over 0.3 s, accelerating ramps both speeds linearly up by 30%: 13 reaches 14.95 halfway and
    /// 16.9 at the end, with no 18 cap here. Decelerating ramps down to base speed (×1.1 with perk
    /// 5), then clears BullCharging, whose setter resets speeds and zeroes input only if it was
    /// still true, and asks the trail to turn off.
    /// </summary>
    IEnumerator AccelerateBull(bool accelerate) {
        float initGroundSpeed = currSpeed;
        float initAirSpeed = currAirSpeed;
        float timer = 0f;
        float delay = 0.3f;
        if (accelerate) {
            float targetGroundSpeedDiff = initGroundSpeed * (1.3f - 1f);
            float targetAirSpeedDiff = initAirSpeed * (1.3f - 1f);
            while (timer < delay) {
                currAirSpeed = initAirSpeed + targetAirSpeedDiff * timer / delay;
                currSpeed = initGroundSpeed + targetGroundSpeedDiff * timer / delay;
                timer += Time.deltaTime;
                yield return null;
            }
            currSpeed = initGroundSpeed + targetGroundSpeedDiff;
            currAirSpeed = initAirSpeed + targetAirSpeedDiff;
        } else {
            float targetGroundSpeedDiff;
            float targetAirSpeedDiff;   
            if (ActivePerk[5]) {
                targetGroundSpeedDiff = initGroundSpeed - runspeed * 1.1f;
                targetAirSpeedDiff = initAirSpeed - inAirAccel * 1.1f;
            } else {
                targetGroundSpeedDiff = initGroundSpeed - runspeed;
                targetAirSpeedDiff = initAirSpeed - inAirAccel;
            }
            while (timer < delay) {
                currAirSpeed = initAirSpeed - targetAirSpeedDiff * timer / delay;
                currSpeed = initGroundSpeed - targetGroundSpeedDiff * timer / delay;
                timer += Time.deltaTime;
                yield return null;
            }
            currSpeed = initGroundSpeed - targetGroundSpeedDiff;
            currAirSpeed = initAirSpeed - targetAirSpeedDiff;
            BullCharging = false;
            SetPlayerSpeedTrailEnabled(false);
        }
        
    }
    
    /// <summary>
    /// Plays the current character's shootLoopSound once, 0.8 s after starting.
    /// </summary>
    IEnumerator PlayReloadSound() {
        yield return new WaitForSeconds(0.8f);
        audioSource.PlayOneShot(currentPlayerType.shootLoopSound);
    }

    public int CurrentWeaponIndex {
        get {
            return currentWeaponIndex;
        }
    }

    int currentWeaponIndex;

    [UnityEngine.RPC]
    public void ChangeWeaponRPC(int newCharacterType) {
        if (newCharacterType < 0 || newCharacterType >= characters.Length || !characters[newCharacterType]) {
            return;
        }
        ChangeWeaponLocal((PlayerType.CharacterType)newCharacterType);
    }

    /// <summary>
    /// Stops the old character's weapon and sound and hides its mesh. Achievement checks on the old
    /// character run only when the object is active, because a coroutine cannot start otherwise.
    /// The new character's facing is forced to match the old one. Switching to Bull records the
    /// previous type unless it was already Bull. The slot must be non-null; unlike the RPC, this
    /// method does not check.
    /// </summary>
    public void ChangeWeaponLocal(PlayerType.CharacterType newCharacterType) {
        currentPlayerType.StopShooting();
        audioSource.Stop();
        currentPlayerType.HideMesh();
        if (gameObject.activeInHierarchy) {
            StartCoroutine(GamePlayController.Instance.PlayerAchievementChecks(currentPlayerType));
        }
        bool lookingLeft = currentPlayerType.LookingLeft();
        PlayerType oldPlayerType = currentPlayerType;
		currentPlayerType = characters [(int)newCharacterType];
        if (newCharacterType == PlayerType.CharacterType.RainbowMan) {
            ((MrRainbow)currentPlayerType).NukeReuseCount = Mathf.Clamp(currentPlayerType.CharacterLevel + 1, 1, 3);
        }

        if (newCharacterType == PlayerType.CharacterType.Bull) {
            if (oldPlayerType.PlayerCharacterType != PlayerType.CharacterType.Bull) {
                ((Bull)currentPlayerType).PreviousPlayerCharacterType = oldPlayerType.PlayerCharacterType;
            }
        }

        if (currentPlayerType.LookingLeft() && !lookingLeft) {
            currentPlayerType.LookRight();
        }
        if (!currentPlayerType.LookingLeft() && lookingLeft) {
            currentPlayerType.LookLeft();
        }
        currentPlayerType.ShowMesh();
        currentPlayerType.CurrentAnimationState = animationState;
        SpawnMuffinPickupEffect();
    }

    /// <summary>
    /// x of the last frame's combined velocity before deltaTime scaling, covering both ground and
    /// air parts.
    /// </summary>
    float currentXMovementDirection;
    public float CurrentXMovementDirection {
        get {
            return currentXMovementDirection;
        }
    }

    /// <summary>
    /// When true, Update, HitBack and recoil skip controller.Move and facing changes, but
    /// velocities are still computed.
    /// </summary>
    public bool StopMovingByItself {
        get;
        set;
    }

    /// <summary>
    /// The order matters: jump input, then direction and speed, then gravity, then one Move, and
    /// only then the flag-based checks that read its result. The particle parent is turned 180° on
    /// y when facing right. A frame with no input keeps the previous facing.
    /// </summary>
    void Update() {
        if (Alive) {
            if (movementVector.y > 0f && controllable) {
                lastButtonTime = Time.time;
                ApplyJump();
            }
            UpdateMovementDirection();
            if (shouldApplyGravity) {
                ApplyGravity();
            }
            Vector3 velocity = direction * speed + new Vector3(0, VerticalVelocity, 0f) + inAirVelocity;
            currentXMovementDirection = velocity.x;
            velocity *= Time.deltaTime;
            if (!StopMovingByItself) {
                CollFlag = controller.Move(velocity);
            }
            CheckIfGrounded();
            CheckBullRageStun();
            if (!StopMovingByItself) {
                if (direction.x < 0) {
                    currentPlayerType.LookLeft();
                } else if (direction.x > 0) {
                    currentPlayerType.LookRight();
                }
            }

            if (currentPlayerType.LookingLeft()) {
                particlesParent.localEulerAngles = Vector3.zero;
            } else {
                particlesParent.localEulerAngles = new Vector3(0, 180, 0);
            }

            if (controllerTouchingGround) {
                // Landing threshold scales with frame time: at 60 fps it is 2·(0.0167/0.008) ≈
                // 4.17, which the grounded gravity reset of ≈-1.17 stays under. The land animation
                // and sound play only when coming out of Falling.
                if ( Mathf.Abs(VerticalVelocity) < 2 * (Time.deltaTime / 0.008f)) {
                    if (animationState == AnimState.Falling) {
                        PlayLandAnimation();
                        AudioUtils.PlaySoundClip(audioSource, landSound);
                    }
                    if (Mathf.Abs(controller.velocity.x) > 0 && !stunned) {
                        SwitchAnimationState(AnimState.Running);
                    } else if(!stunned) {
                        SwitchAnimationState(AnimState.Idle);
                    }
                }
                inAirVelocity = Vector3.zero;
                // A jump ends on landing unless the player is pressed against a side. The double
                // jump refills only with perk 2. Since inAirVelocity was just zeroed, the new
                // direction comes from ground velocity, and only when its squared magnitude
                // exceeds 0.01.
                if (isJumping && !StuckInSideofPlatform()) {
                    jumpStartButton = false;
                    if (GamePlayController.Instance && ActivePerk[2]) {
                        extraJumpsAvailabe = 1;
                    }
                    isJumping = false;
                    Vector3 vector3 = direction * this.speed + this.inAirVelocity;
                    if (vector3.sqrMagnitude > 0.01f) {
                        this.direction = vector3.normalized;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs every frame that a charging bull touches a side, so the handler may be told several
    /// times. The bool passed to the stars effect is true when moving right.
    /// </summary>
    void CheckBullRageStun() {
        if (bullCharging && ((CollFlag & CollisionFlags.Sides) != 0)) {
            if (movementVector.x > 0) {
                Instantiator.Instance.SpawnStarsHitEffect(xForm.position + Vector3.up, true);
            } else {
                Instantiator.Instance.SpawnStarsHitEffect(xForm.position + Vector3.up, false);
            }
            GamePlayController.Handler.OnPlayerStun(playerID);
        }
    }

    /// <summary>
    /// The getter touches XForm first, so the cache is filled before xForm is read. The setter
    /// keeps the current z.
    /// </summary>
    public Vector2 Position {
        get {
            position2D.x = XForm.position.x;
            position2D.y = xForm.position.y;
            return position2D;
        }
        set {
            pos = xForm.position;
            pos.x = value.x;
            pos.y = value.y;
            xForm.position = pos;
        }
    }


    private bool isLocal = false;
    /// <summary>
    /// Uses NetworkView ownership when that component exists. Otherwise it is the opposite of
    /// isLocal, which defaults to false, so the player counts as remote.
    /// </summary>
    public bool IsRemote {
        get {
            if (NView != null) { 
                return !NView.isMine;
            }
            return !isLocal;
        }
    }

    public bool IsLocal {
        get {
            return isLocal;
        }
        set {
            isLocal = value;
        }
    }

    public void SetPosition(Vector3 aPosition) {
        xForm.position = aPosition;
    }

    /// <summary>
    /// Must be started as a coroutine. Edges turn red for the same length, and godMode is cleared
    /// at the end even if ShowAndSpawn already cleared it.
    /// </summary>
    public IEnumerator GodModeTimer(float length) {
        godMode = true;
        TurnEdgesRedForImmunity(length);
        yield return new WaitForSeconds(length);
        
        godMode = false;
    }

    /// <summary>
    /// Resets stun visuals, activates the player and always switches to the Knight. Rage multiplier
    /// and extra lives are read from GamePlayController properties, with lives rounded (0.6 gives
    /// 1). Alive and controllable are set near the end. PositionShadow restarts by name, so only
    /// one copy runs. The handler is told last.
    /// </summary>
    public void ShowAndSpawn() {
        stunParticles.gameObject.SetActive(false);
        stunParticles.emit = false;
        transformTweenParent.gameObject.SetActive(true);
        gameObject.SetActive(true);
        groundShadow.gameObject.SetActive(true);
		ChangeWeaponLocal (PlayerType.CharacterType.Knight);
        currentPlayerType.ShowMesh();
        CheckPrestigeMode();
        bullRageModeMultiplier = GamePlayController.Instance.GetPropertyValue(PlayerType.CharacterType.Bull, 1);
        extraLifesAvailable = Mathf.RoundToInt(GamePlayController.Instance.GetPropertyValue(PlayerType.CharacterType.Health, 0));
        GamePlayController.Handler.UpdateCharacterLevels(this);
        if(ActivePerk[2]) {
            extraJumpsAvailabe = 1;
        }
        if (ActivePerk[5]) {
            SetPlayerSpeedTrailEnabled(true);
        } else {
            SetPlayerSpeedTrailEnabled(false);
        }
        Alive = true;
        controllable = true;
        godMode = false;
        stunned = false;
        jumpStartButton = false;
        Stats_Hopper_Kill_Count = 0;
        Stats_Double_Jump_Count = 0;
        StopCoroutine("PositionShadow");
        StartCoroutine("PositionShadow");
        SwitchAnimationState(AnimState.Falling);
        VerticalVelocity = 0f;
        // Speeds are reset only when GamePlayController.Instance tests true.
        if (GamePlayController.Instance) {
            if (ActivePerk[5]) {
                currSpeed = 1.1f * runspeed;
                currAirSpeed = 1.1f * inAirAccel;
            } else {
                currSpeed = runspeed;
                currAirSpeed = inAirAccel;
            }
        }
        GamePlayController.Handler.OnPlayerHasLoaded(this);
    }

    /// <summary>
    /// Acts only when id matches this player's id.
    /// </summary>
    public void SimpleShowGC(int id) {
        if (playerID.Equals(id)) {
            ShowAndSpawn();
        }
    }

    /// <summary>
    /// Enabling always shows the trail. Disabling hides it only when perk 5 is off and
    /// GlobalEnemyPerkSlowdown is exactly 1, so either condition keeps it visible.
    /// </summary>
    public void SetPlayerSpeedTrailEnabled(bool aValue) {
        if (aValue) {
            speedTrailRenderer.gameObject.SetActive(true);
        } else if (!ActivePerk[5] && GamePlayController.Instance.GlobalEnemyPerkSlowdown == 1f) {
            speedTrailRenderer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Tints both the pickup burst and the speed trail with the current character's colour. Either
    /// may be unassigned.
    /// </summary>
    public void SpawnMuffinPickupEffect() {
        if (muffinPickEffect) {
			muffinPickEffect.GetComponent<Renderer> ().material.SetColor ("_TintColor", currentPlayerType.muffinPickupEffectColor);
            muffinPickEffect.gameObject.SetActive(true);
            muffinPickEffect.Emit();
        }
        if (speedTrailRenderer) {
			speedTrailRenderer.material.SetColor ("_TintColor", currentPlayerType.muffinPickupEffectColor);
        }
    }

    /// <summary>
    /// aPoolIndex indexes the Unicorn slot's projectile pool. Only mines active in the hierarchy
    /// explode.
    /// </summary>
    public void DetonateMine(int aPoolIndex) {
        MineScript lMine = characters[(int)PlayerType.CharacterType.Unicorn].weaponProjectiles[aPoolIndex].GetComponent<MineScript>();
        if (lMine.gameObject.activeInHierarchy) {
            lMine.StartExplosion();
        }
    }

    [UnityEngine.RPC]
    void LoadAmmoByIndexRPC(int aIndex) {
        currentPlayerType.LoadAmmoByIndex(aIndex);
    }

    public void LoadAmmoByIndex(int aIndex) {
        // RPCMode.All sends to every peer, this one included, so the local player also loads ammo
        // through the RPC.
        NView.RPC("LoadAmmoByIndexRPC", UnityEngine.RPCMode.All, aIndex);
    }

    public bool ShouldApplyGravity {
        get {
            return shouldApplyGravity;
        }
        set {
            shouldApplyGravity = value;
        }
    }

    public float BullRageModeMultiplier {
        get {
            return bullRageModeMultiplier;
        }
    }

    NetworkView cachedNetworkView;
    public NetworkView NView {
        get {
            if (cachedNetworkView == null) {
                cachedNetworkView = GetComponent<NetworkView>();
            }
            return cachedNetworkView;
        }
    }

    /// <summary>
    /// The parameter shadows the field of the same name, so the caller's duration is used.
    /// </summary>
    public void TurnEdgesRedForImmunity(float injuryImmunityTime) {
        CurrentPlayerType.TurnEdgesRedForImmunity(injuryImmunityTime);
    }

    // Called when the player character has fallen in the fire
    internal void FallInFire(Vector3 respawnPosition) {
        // With perk 4, the handler gets the respawn position, except when LEVEL_ACTUALLY_LOADED is
        // 11. Otherwise the fire achievement is checked and the player dies through the same
        // branches as TouchedByEnemy.
        if (Alive) {
            if (ActivePerk[4] && GamePlayController.Instance.LEVEL_ACTUALLY_LOADED != 11) {
                GamePlayController.Handler.OnPlayerControllerSurvivedFire(this, respawnPosition);
            } else {
                AchievementManager.AchFeltInFireCheck(1);
                bool skipRevive = false;
                int GuideItemState = ToolsFun.GetInstance().GetGuideItemState(0);
                if (skipRevive || GuideItemState == 1) {
                    StartKillPlayerRPC();
                } else {
                    bool hadRevived = GamePlayController.Instance.GetHadRevive();
                    if (PrefsWriter.PlayMode == PlayMode.SinglePlayer && !hadRevived) {
                        StopMovingByItself = true;
                        StartKillPlayerRPC();
                    } else {
                        StartKillPlayerRPC();
                    }
                }
            }
        }
    }

    [UnityEngine.RPC]
    internal void SetPerkActive(int aIndex, bool aVal) {
        if (aIndex < 0 || aIndex >= ActivePerk.Length) {
            return;
        }
        ActivePerk[aIndex] = aVal;
    }

    bool showingSantaSack = false;

    /// <summary>
    /// Stores the flag and forwards it to the current character only.
    /// </summary>
    public void ShowSantaSack(bool value) {
        showingSantaSack = value;
        currentPlayerType.ShowSantaSack(value);
    }

    public bool ShowingSantaSack {
        get {
            return showingSantaSack;
        }
    }
}
