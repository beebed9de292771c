/*
 * Drives one playable character's weapon, ammo, animation and look. Initialize caches the owner
 * and the Animation component, picks reload, recoil, shake and clip-name defaults by
 * CharacterType, then assigns CharacterLevel, whose setter reapplies level-dependent ammo visuals
 * and animation layers. Firing goes StartShooting → AnimateShoot and ShootAmmo → LoadAmmo →
 * FlipProjectileHorizontally, and StopShooting or StopShootingDelayed ends it; the shooting flag,
 * lastShootTime and loadedAmmo are shared across these calls. ShowMesh starts a per-frame
 * coroutine that plays clips for the state the owner writes into CurrentAnimationState, and
 * HideMesh stops it with every other coroutine, so Initialize must run before either.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Base component for every character; members are virtual, and Initialize and
/// UpdateWeaponsBasedOnCharacterLevel cast this to SnowMan or Panda for those types, so those types
/// must be backed by those subclasses.
/// </summary>
public class PlayerType : MonoBehaviour
{

	/// <summary>
	/// Optional clips: each is looked up on anim before use, and callers fall back to the idle or
	/// air clip when it is absent.
	/// </summary>
	private const string animDie = "Die";
	private const string animDizzy = "Dizzy";
	private const string animStartCharging = "StartCharging";
	
	protected const string animHeavyShoot = "SuperShot";
	
    /// <summary>
    /// Initialize, UpdateWeaponStats, ShootAmmo and UpdateWeaponsBasedOnCharacterLevel switch on
    /// this value; a value with no case in a switch keeps the field defaults or falls to that
    /// switch's default branch.
    /// </summary>
    public enum CharacterType
    {
	Knight,
        Gnome,
        Mage,
        Archer,
        Cyclops,
        NinjaKitty,
        Dragon,
        Monkey,
        Unicorn,
        Zombie,
        Grizzly,
        Bird,
        Frog,
        RainbowMan,
        Bull,
        PumpKing,
        Panda,
	Yeti,
	Health,
	PerkSlots,
	Unknown
    }
    /// <summary>
    /// HideInInspector keeps these counters out of the Inspector, but Unity still serializes them
    /// as public fields.
    /// </summary>
    [HideInInspector]
    public int STATS_USE_COUNT;
    [HideInInspector]
    public int STATS_DEAD_COUNT;

    public Color muffinPickupEffectColor = Color.white;
    /// <summary>
    /// Parent whose children are the pooled projectiles; for Frog this transform is itself the
    /// ammo, and LoadAmmo hands it out directly.
    /// </summary>
    public Transform weaponProjectilesPool;
    /// <summary>
    /// Built in Initialize only when weaponProjectilesPool is set and the type is not Frog;
    /// otherwise it stays null, and DetonateMines, DetonateEggs and LoadAmmoByIndex need it.
    /// </summary>
    public ObjectPool<Transform> weaponProjectiles;
    public BaseWeaponEmitter weaponParticleBaseWeaponEmitter;
    /// <summary>
    /// Indexed by the zero-based character level in UpdateWeaponsBasedOnCharacterLevel; a level
    /// past the end wraps to index 0.
    /// </summary>
    public Material[] ammoMaterials;
    /// <summary>
    /// Holds the Animation component, and the sign of its local scale x encodes facing: positive
    /// means left, negative means right.
    /// </summary>
    public Transform meshParentTransform;
    public GameObject playerMesh;
    public GameObject capeMesh;
    public GameObject santaBagMesh;
    public GameObject boneStructure;
    /// <summary>
    /// When set, the shoot and land clips animate only this bone subtree, so the rest of the body
    /// keeps its running or idle pose.
    /// </summary>
    public Transform shootUpperMixingTransform;
    public AudioClip shootSound;
    public AudioClip shootLoopSound;

    public AudioClip soundAppear;



    /// <summary>
    /// Write-only; the owner sets it, and AnimationUpdateState reads it every frame to choose a
    /// clip.
    /// </summary>
    public PlayerController.AnimState CurrentAnimationState {	set { currentAnimationState = value; }	}
    PlayerController.AnimState currentAnimationState = PlayerController.AnimState.Idle;

    int sTATS_KILL_COUNT;
    /// <summary>
    /// The renderer's shared material captured in Initialize before any tinting;
    /// ResetCharacterMaterial puts it back after ChangeCharacterMaterialProperties has swapped in a
    /// per-renderer copy.
    /// </summary>
    protected Material initialCharactersMaterial;

    private CharacterType playerType;

    private float currWeaponSpeed;
    private float currWeaponDamage;
    protected float currWeaponRange;
    private float currWeaponEmissionRate;

    /// <summary>
    /// Base egg impulse for Bird; ShootAmmo mirrors x by facing, adds random offsets and scales the
    /// whole vector by 20.
    /// </summary>
    private Vector3 eggThrowForce = WeaponTable.EGG_THROW_FORCE;

    /// <summary>
    /// -1 means not yet set, so the first assignment in Initialize differs from it and runs the
    /// setter's update work.
    /// </summary>
    protected int characterLevel = -1;
    /// <summary>
    /// The setter reapplies ammo visuals and animation layers only when the value changes;
    /// assigning the same level again does nothing. It does not call UpdateWeaponStats.
    /// </summary>
    public int CharacterLevel { get { return characterLevel; } set
	{
	    if (characterLevel != value)
	    {
		characterLevel = value;
		UpdateWeaponsBasedOnCharacterLevel(characterLevel);
		AnimationsInit();
	    }
	} }


#region Life cycle
    //CALLED ON CHARACTER TYPE AND IS NEW INSTANCE
    public virtual void Initialize(CharacterType aPlayerType, Transform aAmmoSpawnPosition, PlayerController aOwner)
    {
        // Owner is stored first because the Frog laser, the pool and the emitter below all receive
        // it.
        owner = aOwner;
        anim = meshParentTransform.GetComponent<Animation>();

        // Captured here, before any effect tints the mesh, so ResetCharacterMaterial always has
        // the untinted material to return to.
        initialCharactersMaterial = playerMesh.GetComponent<Renderer>().sharedMaterial;

        // A missing Animation is only logged; execution continues, and later clip lookups on anim
        // will then fail.
        if (anim == null)
        {
            DebugMuffin.LogError("Animation not set up on: " + meshParentTransform.name);
        }

        playerType = aPlayerType;

        // Cyclops spawns ammo at the emitter's own transform; every other type uses the spawn
        // point passed in.
        if (playerType == CharacterType.Cyclops)
        {
            ammoSpawnPosition = weaponParticleBaseWeaponEmitter.transform;
        }
        else
        {
            ammoSpawnPosition = aAmmoSpawnPosition;
        }
        // Defaults
        switch (playerType)
        {
            // Reload time is in seconds and is compared with Time.fixedTime gaps in StartShooting;
            // Knight's 0.2 allows at most one shot every 0.2 s.
            case CharacterType.Knight:
                currWeaponReloadTime = 0.2f;
                currWeaponAutomatic = false;
                currWeaponCameraShake = 0;
                currWeaponRecoil = 0;
                break;
            // Clip names are set here, before CharacterLevel is assigned below, because that
            // setter calls AnimationsInit, which configures these clips by name.
            case CharacterType.Gnome:
                currWeaponReloadTime = 0.8f;
                currWeaponAutomatic = false;
                currWeaponCameraShake = 1.5f;
                currWeaponRecoil = 20;
                AnimIdle = "Idle_Gnome";
                animRun = "Run_Gnome";
                animJump = "Jump_Gnome";
                animLand = "Land_Gnome";
                AnimShoot = "Shoot_Gnome";
                animAir = "Air_Gnome";
                break;
            case CharacterType.Mage:
                currWeaponReloadTime = 0.1f;
                currWeaponAutomatic = true;
                currWeaponCameraShake = 1;
                currWeaponRecoil = 3;
                AnimIdle = "Mage_Idle";
                animRun = "Mage_Run";
                animJump = "Mage_Jump";
                animLand = "Mage_Land";
                AnimShoot = "Mage_Shoot";
                animAir = "Mage_Air";
                // The shoot clip loops so it keeps playing while automatic fire is held;
                // StopShooting stops it because its wrap mode is not Once.
                anim[AnimShoot].wrapMode = WrapMode.Loop;
                break;
            case CharacterType.Archer:
                currWeaponReloadTime = 0.1f;
                currWeaponAutomatic = false;
                currWeaponCameraShake = 0;
                currWeaponRecoil = 0;
                AnimIdle = "Archer_Idle";
                animRun = "Archer_Run";
                animJump = "Archer_Jump";
                animLand = "Archer_Land";
                AnimShoot = "Archer_Shoot";
                animAir = "Archer_Air";
                break;
            case CharacterType.Cyclops:
                // Cyclops sets no reload time here; UpdateWeaponStats supplies it from the level
                // table.
                currWeaponSpeed = 40;
                currWeaponAutomatic = false;
                currWeaponCameraShake = 1;
                currWeaponRecoil = 0;
                break;
            case CharacterType.NinjaKitty:
                currWeaponReloadTime = 0.8f;
                currWeaponAutomatic = false;
                currWeaponCameraShake = 1;
                currWeaponRecoil = 5;
                AnimIdle = "Ninja_Idle";
                animRun = "Ninja_Run";
                animJump = "Ninja_Jump";
                animLand = "Ninja_Land";
                AnimShoot = "Ninja_Shoot";
                animAir = "Ninja_Air";
                break;
            case CharacterType.Dragon:
                // A reload time of 0 with automatic fire lets every StartShooting call pass the
                // reload gate.
                currWeaponReloadTime = 0;
                currWeaponAutomatic = true;
                currWeaponCameraShake = 0;
                currWeaponRecoil = 0;
                AnimShoot = "ShootLoop";

                break;
            case CharacterType.Monkey:
                // Monkey has no reload default; UpdateWeaponStats derives it as 1 divided by a
                // level property.
                currWeaponAutomatic = false;
                currWeaponCameraShake = 0;
                currWeaponRecoil = 0;
                break;
            case CharacterType.Unicorn:
                currWeaponAutomatic = false;
                currWeaponCameraShake = 0;
                currWeaponRecoil = 0;
                break;
            case CharacterType.Zombie:
                currWeaponReloadTime = 0;
                currWeaponAutomatic = true;
                currWeaponCameraShake = 1.5f;
                currWeaponRecoil = 4;
                AnimShoot = "ShootLoop";

                break;
            case CharacterType.Bird:
                currWeaponReloadTime = 1f;
                currWeaponAutomatic = false;
                currWeaponCameraShake = 0;
                currWeaponRecoil = 0;
                break;
            case CharacterType.Frog:
                currWeaponReloadTime = 1.5f;
                currWeaponAutomatic = false;
                currWeaponCameraShake = 0;
                currWeaponRecoil = 5;
                // The laser script on the pool transform gets the owner here, because Frog skips
                // the ObjectPool that passes the owner to other types.
                if (weaponProjectilesPool != null)
                {
                    LaserScript laserScript = weaponProjectilesPool.GetComponent<LaserScript>();
                    if (laserScript)
                        laserScript.SetOwner(aOwner);
                }

                break;
            // Bull leaves currWeaponAutomatic unset, so it keeps the bool default false and
            // follows the single-shot path.
            case CharacterType.Bull:
                AnimShoot = "Charge";
                currWeaponReloadTime = 0;
                currWeaponCameraShake = 0;
                break;
            case CharacterType.PumpKing:
                AnimShoot = "PumpkinShoot";
                currWeaponReloadTime = 0.5f;
                currWeaponAutomatic = false;
                currWeaponCameraShake = 0;
                currWeaponRecoil = 0;
                break;
            case CharacterType.Panda:
                AnimIdle = "Idle";
                animRun = "Run";
                animJump = "Jump";
                animLand = "Land";
                AnimShoot = "LayDown";
                animAir = "Air";
                currWeaponReloadTime = 1;
                currWeaponAutomatic = false;
                currWeaponCameraShake = 0.4f;
                currWeaponRecoil = 0;
                break;
            case CharacterType.Yeti:
                AnimIdle = "Idle";
                animRun = "Run";
                animJump = "Jump";
                animLand = "Land";
                AnimShoot = "Shoot";
                animAir = "Air";
                ((SnowMan) this).AnimBuildWall = "BuildWall";
                // BuildWall shares layer 3 with the shoot clip; the cast on the line above
                // requires a Yeti to be a SnowMan, and any other class throws
                // InvalidCastException.
                anim["BuildWall"].layer = 3;
                // Yeti's damage is fixed here; UpdateWeaponStats changes only its speed and range.
                currWeaponDamage = 25;    
                currWeaponReloadTime = 0.8f;
                currWeaponAutomatic = false;                
                currWeaponCameraShake = 0;
                currWeaponRecoil = 5;
                break;
        }

        // Must come after the clip names above are chosen, since the setter's AnimationsInit
        // configures the clips those names refer to.
        CharacterLevel = GamePlayController.Instance.GetCharacterLevel (playerType);

        if (weaponProjectilesPool && playerType != CharacterType.Frog) //The laser pool is only a simple pool transform with the laser children
        {
            // The pool wraps the children of weaponProjectilesPool and receives the owner.
            weaponProjectiles = new ObjectPool<Transform>(weaponProjectilesPool, aOwner);
        }
        if (weaponParticleBaseWeaponEmitter)
        {
            weaponParticleBaseWeaponEmitter.SetOwner(aOwner);
        }
    }

    /// <summary>
    /// Clears particles already emitted, for types that have an emitter.
    /// </summary>
    public void ClearParticles()
    {
        if (weaponParticleBaseWeaponEmitter)
        {
            weaponParticleBaseWeaponEmitter.ClearParticles();
        }
    }
    /// <summary>
    /// Changes the shared material itself, so every renderer using it changes; the reset then drops
    /// any per-renderer tinted copy so the mesh shows the new outline.
    /// </summary>
    public void SetStandardCharacterOutlineColor(Color outlineColor)
    {
        initialCharactersMaterial.SetColor("_OutlineColor", outlineColor);
	ResetCharacterMaterial();
    }
#endregion

    public PlayerController Owner { get { return owner; } }

    public int STATS_KILL_COUNT { get { return sTATS_KILL_COUNT; } set { sTATS_KILL_COUNT = value; } }

    public float WeaponSpeed { get { return currWeaponSpeed; } }

    public float WeaponDamage { get { return currWeaponDamage; } }

    public float WeaponRange { get { return currWeaponRange; } }
    public float WeaponEmissionRate { get { return currWeaponEmissionRate; } }


    //  SHOOT

    protected Transform loadedAmmo;
    protected Transform LoadedAmmo { get { return loadedAmmo; } }
    public float WeaponRecoil { get { return currWeaponRecoil; } }

    public float WeaponCameraShake { get { return currWeaponCameraShake; } }

    public CharacterType PlayerCharacterType { get { return playerType; } }

    public bool WeaponIsAutomatic { get { return currWeaponAutomatic; } }
    protected float currWeaponReloadTime;
    /// <summary>
    /// Public setter lets other code change the fire gate used by StartShooting and the effect
    /// interval used by AutomaticShootEffectsCR.
    /// </summary>
    public float WeaponReloadTime
    {
        get { return currWeaponReloadTime; }
        set { currWeaponReloadTime = value; }
    }


    protected bool currWeaponAutomatic;
    protected float currWeaponCameraShake;

    protected float currWeaponRecoil;


    /// <summary>
    /// Time.fixedTime of the last accepted shot; StartShooting compares against it to enforce the
    /// reload time.
    /// </summary>
    protected float lastShootTime;

    protected Transform ammoSpawnPosition;

    protected PlayerController owner;
    protected Animation anim;
    /// <summary>
    /// True from the first accepted shot until StopShooting or StopShootingDelayedCR clears it;
    /// single-shot types refuse new shots while it is set.
    /// </summary>
    protected bool shooting;

    public bool IsShooting
    {
        get { return shooting; }
        set { shooting = value; }
    }


    // animaions var
    protected string AnimShoot { get { return animShoot; } set { animShoot = value; } }
    protected string AnimIdle { get { return animIdle; } set { animIdle = value; } }
    /// <summary>
    /// Default clip names, overwritten per type in Initialize; AnimShoot and AnimIdle are also
    /// changed by subclasses and UpdateWeaponsBasedOnCharacterLevel.
    /// </summary>
    string animRun = "Run";
    string animJump = "Jump";
    string animAir = "Air";
    string animLand = "Land";
    string animIdle = "Idle";
    string animShoot = "Shoot";

    //OVERRIDE WITH STUNNED ANIMATION IF EXISTS

    #region Animations functions
    public void AnimationPlayStunned()
    {
        // The Animation indexer yields null for a missing clip, so these checks pick Dizzy when
        // present, otherwise idle, otherwise nothing.
        if (anim[animDizzy])
            anim.CrossFade(animDizzy, 0.1f);
        else if (anim[animIdle])
            anim.CrossFade(animIdle, 0.1f);
    }



    /// <summary>
    /// Same fallback scheme as the stunned clip: StartCharging if present, otherwise idle.
    /// </summary>
    public void AnimationPlayStartCharging()
    {
        if (anim[animStartCharging])
            anim.CrossFade(animStartCharging, 0.1f);
        else if (anim[animIdle])
            anim.CrossFade(animIdle, 0.1f);
    }
    #endregion





    #region Orientation functions
    /// <summary>
    /// Positive x scale means facing left, which is the scale LookLeft sets.
    /// </summary>
    public bool LookingLeft()
    {
        if (meshParentTransform.localScale.x > 0)
            return true;
        else
            return false;
    }



    public void LookRight()
    {
        // Negative x mirrors the mesh to face right; y and z are kept.
        meshParentTransform.localScale = new Vector3(-1, meshParentTransform.localScale.y, meshParentTransform.localScale.z);
    }



    public void LookLeft()
    {
        // Resets all three axes to 1, not only x.
        meshParentTransform.localScale = Vector3.one;
    }
    #endregion


    /////////////////////////////// SHOOT ANIMATIONLOGIC
    ///
    #region Shooting functions	
    public virtual void StartShooting()
    {
        DebugMuffin.Log("StartShooting shoot amor");
        // Reload gate: with a reload time of 0.8 and the last shot at 10.0, a call at 10.5 does
        // nothing and a call at 10.9 fires.
        if (Time.fixedTime - lastShootTime > WeaponReloadTime)
        {
            // Cancels a pending delayed stop so renewed fire during the Mage or Dragon stop delay
            // is not cut off.
            StopCoroutine("StopShootingDelayedCR");

            if (currWeaponAutomatic)
            {
                // Automatic fire refreshes the timestamp on every accepted call, while sounds
                // start only on the first press, when shooting is still false.
                lastShootTime = Time.fixedTime;
                if (!IsShooting)
                {
                    if (shootSound)
                    {
                        AudioUtils.PlaySoundClip(owner.CachedAudioSource, shootSound);
                    }
                    if (shootLoopSound)
                    {
                        AudioUtils.PlayLoopingSound(owner.CachedAudioSource, shootLoopSound);
                    }

                }

                shooting = true;

                AnimateShoot();

                // Restarting instead of starting again keeps exactly one effects loop running.
                StopCoroutine("AutomaticShootEffectsCR");
                StartCoroutine("AutomaticShootEffectsCR");
                ShootAmmo();
                

            }
            else
            {
                // Single-shot types fire only while shooting is false; shooting stays true until
                // StopShooting, so the owner must stop between shots.
                if (!IsShooting)
                {
                    lastShootTime = Time.fixedTime;
                    if (shootSound)
                    {
                        AudioUtils.PlaySoundClip(owner.CachedAudioSource, shootSound);
                    }
                    if (shootLoopSound)
                    {
                        // For single-shot types the loop clip is played once as a delayed
                        // follow-up sound rather than as a loop.
                        StopCoroutine("PlayReloadSound");
                        StartCoroutine("PlayReloadSound");
                    }

                    // Packs shake strength into x and its duration, the reload time, into y for
                    // the gameplay handler.
                    Vector2 cameraShakeData = new Vector2(WeaponCameraShake, WeaponReloadTime );
                    GamePlayController.Handler.OnPlayerShootHeavyWeapon(owner, cameraShakeData);

                    AnimateShoot();
                    ShootAmmo();
                    owner.ApplyWeaponRecoil();
                    shooting = true;
                }
            }
        }
    }


    /// <summary>
    /// Repeats camera shake and recoil every reload interval while shooting stays true; with a
    /// reload time of 0, as for Dragon and Zombie, it repeats with no added delay. The loop ends
    /// when shooting is cleared or StopShooting stops the coroutine.
    /// </summary>
    System.Collections.IEnumerator AutomaticShootEffectsCR()
    {
        while (shooting)
        {
            Vector2 cameraShakeData = new Vector2(WeaponCameraShake, WeaponReloadTime);

			GamePlayController.Handler.OnPlayerShootHeavyWeapon (owner, cameraShakeData);

			owner.ApplyWeaponRecoil ();
			yield return new WaitForSeconds (currWeaponReloadTime);
			
		}
	}



    /// <summary>
    /// Looping shooters pass false so a clip already playing is not restarted on each automatic
    /// call; every other type restarts its shoot clip.
    /// </summary>
    protected void AnimateShoot()
    {
        switch (playerType)
        {
            case CharacterType.Dragon:
            case CharacterType.Zombie:
            case CharacterType.Mage:
            case CharacterType.Frog:
                //disable override
                AnimationPlayShoot(false);
                break;
            default:
                AnimationPlayShoot(true);
                break;
        }

    }


    /// <summary>
    /// Waits 0.8 s after a single shot, then plays the clip as a one-shot at the owner's position.
    /// </summary>
    IEnumerator PlayReloadSound()
    {
        yield return new WaitForSeconds(0.8f);
        AudioUtils.PlayClipAtPoint(shootLoopSound, owner.XForm.position);
    }




    /// <summary>
    /// Only Mage and Dragon stop after a delay; every other type stops at once. If the object is
    /// inactive the call does nothing, since a coroutine cannot start there.
    /// </summary>
    public void StopShootingDelayed(float delay)
    {
        switch (playerType)
        {
            case CharacterType.Mage:
            case CharacterType.Dragon:
                if (gameObject.activeInHierarchy)
                {
                    StopCoroutine("StopShootingDelayedCR");
                    StartCoroutine("StopShootingDelayedCR", delay);
                }
                break;
            default:
                StopShooting();
                break;

        }
    }

    /// <summary>
    /// Clears shooting at once so the effects loop ends, while the emitter and the shoot clip run
    /// until the delay passes; a StartShooting call in between cancels this coroutine.
    /// </summary>
    IEnumerator StopShootingDelayedCR(float stopDelay)
    {
        shooting = false;
        yield return new WaitForSeconds(stopDelay);
        StopShooting();
    }




    public virtual void StopShooting()
    {
        StopCoroutine("StopShootingDelayedCR");

        // Only these three types have their emitter stopped here.
        switch (playerType)
        {
            case CharacterType.Dragon:
            case CharacterType.Zombie:
            case CharacterType.Mage:
                weaponParticleBaseWeaponEmitter.StopEmitting();
                break;
        }

        StopCoroutine("AutomaticShootEffectsCR");

        if (shootLoopSound)
        {
            AudioUtils.StopLoopingSound(Owner.CachedAudioSource, shootLoopSound);
        }

        // Clips with wrap mode Once end by themselves; looping or clamped shoot clips must be
        // stopped explicitly.
        if (anim[AnimShoot].wrapMode != WrapMode.Once)
        {
            anim.Stop(AnimShoot);
        }

        shooting = false;
    }
    #endregion

    /////////////////// OTHER SHIT

    #region Mesh show/hide
    public virtual void ShowMesh()
    {
        // Activates the meshes and the parent; the Santa sack follows the owner's flag instead of
        // always showing.
        playerMesh.gameObject.SetActive(true);
        capeMesh.gameObject.SetActive(true);
        boneStructure.gameObject.SetActive(true);
        meshParentTransform.gameObject.SetActive(true);

        if (owner && santaBagMesh)
            santaBagMesh.gameObject.SetActive(owner.ShowingSantaSack);

        if (weaponParticleBaseWeaponEmitter)
        {
            weaponParticleBaseWeaponEmitter.gameObject.SetActive(true);
            // Dragon and Yeti restart the emitter's collision coroutine by name every time the
            // mesh is shown.
            if (playerType == CharacterType.Dragon || playerType == CharacterType.Yeti)
            {
                weaponParticleBaseWeaponEmitter.StartCoroutine("EnemyCollisionTest");
            }
        }
        // Reapplies layers and mixing so clips play correctly after the object was inactive; anim
        // and owner must already be set by Initialize.
        AnimationsInit();
        
        // Restarting keeps a single state loop running even when ShowMesh is called repeatedly.
        StopCoroutine("AnimationUpdateState");
        StartCoroutine("AnimationUpdateState");

    }






    public virtual void HideMesh()
    {
        // Also ends effects, flashing and any pending delayed stop, so a StopShootingDelayedCR in
        // progress never reaches StopShooting.
        StopAllCoroutines();

	// Restores the shared material so the character reappears untinted even if a blink was cut
	// off.
	ResetCharacterMaterial();

        // Frog's tongue lives on the pool transform and is hidden separately from the meshes.
        if (playerType == CharacterType.Frog && weaponProjectilesPool != null)
        {
            LaserScript laserScript = weaponProjectilesPool.GetComponent<LaserScript>();
            if (laserScript)
                laserScript.HideTongue();
        }

        // meshParentTransform stays active here although ShowMesh activates it.
        playerMesh.gameObject.SetActive(false);
        capeMesh.gameObject.SetActive(false);
        if (santaBagMesh)
        {
            santaBagMesh.gameObject.SetActive(false);
        }
        boneStructure.gameObject.SetActive(false);
    }

    #endregion

    #region Powerups functions
    /// <summary>
    /// Reads property index 0 or 1 for the current level; what each index means depends on the
    /// type, e.g. Knight uses 1 for speed and 0 for damage, while Cyclops uses 0 for range and 1
    /// for reload time. Types without a case keep their current values.
    /// </summary>
    public virtual void UpdateWeaponStats()
    {
        switch (playerType)
        {
            case CharacterType.Knight:
                currWeaponSpeed = GamePlayController.Instance.GetPropertyValue(CharacterType.Knight, 1, characterLevel);
                currWeaponDamage = GamePlayController.Instance.GetPropertyValue(CharacterType.Knight, 0, characterLevel);
                break;
            case CharacterType.Gnome:
                currWeaponDamage = GamePlayController.Instance.GetPropertyValue(CharacterType.Gnome, 0, characterLevel);
                currWeaponRange = GamePlayController.Instance.GetPropertyValue(CharacterType.Gnome, 1, characterLevel);
                break;
            case CharacterType.Mage:
                currWeaponEmissionRate = GamePlayController.Instance.GetPropertyValue(CharacterType.Mage, 1, characterLevel);
                currWeaponDamage = GamePlayController.Instance.GetPropertyValue(CharacterType.Mage, 0, characterLevel);
                break;
            case CharacterType.Archer:
                currWeaponSpeed = GamePlayController.Instance.GetPropertyValue(CharacterType.Archer, 1, characterLevel);
                currWeaponDamage = GamePlayController.Instance.GetPropertyValue(CharacterType.Archer, 0, characterLevel);
                break;
            case CharacterType.Cyclops:
                currWeaponRange = GamePlayController.Instance.GetPropertyValue(CharacterType.Cyclops, 0, characterLevel);
                currWeaponReloadTime = GamePlayController.Instance.GetPropertyValue(CharacterType.Cyclops, 1, characterLevel);
                break;
            case CharacterType.NinjaKitty:
                currWeaponSpeed = GamePlayController.Instance.GetPropertyValue(CharacterType.NinjaKitty, 1, characterLevel);
                currWeaponDamage = GamePlayController.Instance.GetPropertyValue(CharacterType.NinjaKitty, 0, characterLevel);
                break;
            case CharacterType.Dragon:
                currWeaponDamage = GamePlayController.Instance.GetPropertyValue(CharacterType.Dragon, 0, characterLevel);
                break;
            case CharacterType.Monkey:
                currWeaponDamage = GamePlayController.Instance.GetPropertyValue(CharacterType.Monkey, 0, characterLevel);
                // Reload time is the reciprocal of the property: a value of 2 gives 0.5 s between
                // shots.
                currWeaponReloadTime = 1 / GamePlayController.Instance.GetPropertyValue(CharacterType.Monkey, 1, characterLevel);
                break;
            case CharacterType.Zombie:
                currWeaponDamage = GamePlayController.Instance.GetPropertyValue(CharacterType.Zombie, 0, characterLevel);
                currWeaponSpeed = GamePlayController.Instance.GetPropertyValue(CharacterType.Zombie, 1, characterLevel);
                break;
            case CharacterType.Grizzly:
                // A property of 5 gives 10 / 5 = 2 s; a property of 0 gives infinity in float
                // division, so the reload gate never opens.
                currWeaponReloadTime = 10 / GamePlayController.Instance.GetPropertyValue(CharacterType.Grizzly, 0, characterLevel);
                break;
            case CharacterType.Bird:
                currWeaponDamage = GamePlayController.Instance.GetPropertyValue(CharacterType.Bird, 0, characterLevel);
                currWeaponRange = GamePlayController.Instance.GetPropertyValue(CharacterType.Bird, 1, characterLevel);
                break;
            case CharacterType.Frog:
                currWeaponDamage = GamePlayController.Instance.GetPropertyValue(CharacterType.Frog, 0, characterLevel);
                currWeaponRange = GamePlayController.Instance.GetPropertyValue(CharacterType.Frog, 1, characterLevel);
                break;
            case CharacterType.PumpKing:
                currWeaponDamage = GamePlayController.Instance.GetPropertyValue(CharacterType.PumpKing, 0, characterLevel);
                currWeaponRange = GamePlayController.Instance.GetPropertyValue(CharacterType.PumpKing, 1, characterLevel);
                break;
            case CharacterType.Panda:
                currWeaponDamage = GamePlayController.Instance.GetPropertyValue(CharacterType.Panda, 0, characterLevel);
                currWeaponRange = GamePlayController.Instance.GetPropertyValue(CharacterType.Panda, 1, characterLevel);
                break;
	        case CharacterType.Yeti:
        		currWeaponSpeed = GamePlayController.Instance.GetPropertyValue (CharacterType.Yeti, 0, characterLevel);
        		currWeaponRange = GamePlayController.Instance.GetPropertyValue (CharacterType.Yeti, 1, characterLevel);
        		break;
        }

    }

    /// <summary>
    /// Resets any earlier tint, then restarts the flashing coroutine; it is skipped while the
    /// object is inactive.
    /// </summary>
    public void TurnEdgesRedForImmunity(float injuryImmunityTime)
    {
        ResetCharacterMaterial();

        StopCoroutine("TurnEdgesRedForImmunityCR");
        if (gameObject.activeInHierarchy)
            StartCoroutine("TurnEdgesRedForImmunityCR", injuryImmunityTime);
    }


    /// <summary>
    /// Tints yellow, waits for the whole blink sequence, then restores the shared material.
    /// </summary>
    IEnumerator TurnEdgesRedForImmunityCR(float injuryImmunityTime)
    {
        ChangeCharacterMaterialProperties(Color.yellow, Color.yellow);
        StopCoroutine("BlinkEdgeYellow");
        yield return StartCoroutine("BlinkEdgeYellow", injuryImmunityTime);
        ResetCharacterMaterial();
    }


    /// <summary>
    /// Four on/off cycles, each half lasting blinkLength / 8, so the total is blinkLength: 2 s
    /// gives 0.25 s on and 0.25 s off, four times.
    /// </summary>
    public System.Collections.IEnumerator BlinkEdgeYellow(float blinkLength)
    {
        for (short i = 0; i < 4; i++)
        {
            ChangeCharacterMaterialProperties(
                Color.yellow,
                Color.yellow
                );
            yield return new WaitForSeconds(blinkLength / 8);
            ResetCharacterMaterial();
            yield return new WaitForSeconds(blinkLength / 8);
        }
    }


    /// <summary>
    /// Does nothing before Initialize has captured the material.
    /// </summary>
    public virtual void ResetCharacterMaterial()
    {
        if (initialCharactersMaterial != null)
	{
            playerMesh.GetComponent<Renderer>().sharedMaterial = initialCharactersMaterial;
	}
    }


    /// <summary>
    /// Renderer.material makes a per-renderer copy the first time it is read, so the tint never
    /// touches the shared material that ResetCharacterMaterial restores.
    /// </summary>
    public virtual void ChangeCharacterMaterialProperties(Color newTintColor, Color newOutlineColor)
    {
        playerMesh.GetComponent<Renderer>().material.color = newTintColor;
        playerMesh.GetComponent<Renderer>().material.SetColor("_OutlineColor", newOutlineColor);
    }
    #endregion

    #region Weapon upgrade
    /// <summary>
    /// Every clip named by AnimShoot, animJump, animLand, AnimIdle and animRun must exist on anim,
    /// because only Die is checked before its lookup. Higher layers win in the legacy Animation
    /// system: Die at 10 overrides shoot at 3, which overrides jump and land at 2 and the idle and
    /// run clips on layer 0.
    /// </summary>
    protected virtual void AnimationsInit()
    {
        if (anim)
        {
            if (shootUpperMixingTransform)
            {
                // Restricts shoot and land to the bone subtree, recursively including children, so
                // legs can keep running underneath.
                anim[AnimShoot].AddMixingTransform(shootUpperMixingTransform, true);
                anim[animLand].AddMixingTransform(shootUpperMixingTransform, true);
            }

            if (anim[animDie])
            {
                anim[animDie].layer = 10;
            }
            anim[AnimShoot].layer = 3;
            anim[animJump].layer = 2;
            anim[animLand].layer = 2;

            // Idle and run loop, since AnimationUpdateState only cross-fades into them and does
            // not restart them.
            anim[AnimIdle].wrapMode = WrapMode.Loop;
            anim[animRun].wrapMode = WrapMode.Loop;
        }
    }




    //  method to trigger mines with obstacles    
    ///////////////////////////// ITEMS
    ///


    public void DetonateMines()
    {

        MineScript mine;
        // Only active pooled items are in flight; each one with a MineScript explodes. The pool
        // must exist, which Initialize ensures only when a projectile parent is set.
        foreach (Transform weap in weaponProjectiles.Items)
        {
            if (weap.gameObject.activeInHierarchy)
            {
                mine = weap.GetComponent<MineScript>();
                if (mine)
                    mine.StartExplosion();
            }
        }
    }



    /// <summary>
    /// Same walk as DetonateMines, but it starts each active egg's Explode coroutine by name.
    /// </summary>
    public void DetonateEggs()
    {
        EggScript egg;
        foreach (Transform weap in weaponProjectiles.Items)
        {
            if (weap.gameObject.activeInHierarchy)
            {
                egg = weap.GetComponent<EggScript>();
                if (egg)
                    egg.StartCoroutine("Explode");
            }
        }
    }

    protected virtual void UpdateWeaponsBasedOnCharacterLevel(int lvl)
    {
        switch (playerType)
        {
            case CharacterType.Grizzly:

                // lvl is zero-based, so lvl + 1 picks the clip for levels 1 to 3; lvl 1 gives
                // AttackL2, and any other level keeps the current clip.
                switch (lvl + 1)
                {
                    case 1:
                        AnimShoot = "Shoot";
                        break;
                    case 2:
                        AnimShoot = "AttackL2";
                        break;
                    case 3:
                        AnimShoot = "AttackL3";
                        break;
                }
                break;
            case CharacterType.Monkey:
                if (weaponProjectilesPool)
                {

                    // Boomerang trails take the one-based level.
                    foreach (Transform t in weaponProjectilesPool)
                    {
                        BoomerangScript boomer = t.GetComponent<BoomerangScript>();
                        if (boomer)
                        {
                            boomer.SetTrailProperties(lvl + 1);
                        }
                    }

                }

                break;
            case CharacterType.Gnome:
                // Guard shared by most cases: no materials, or a null slot for this level, leaves
                // the visuals unchanged; a level beyond the array wraps to 0. With 3 materials,
                // lvl 5 uses index 0, and lvl 1 with slot 1 empty returns early.
                if (ammoMaterials.Length == 0 || (lvl < ammoMaterials.Length && ammoMaterials[lvl] == null))
                    return;

                if (lvl >= ammoMaterials.Length)
                    lvl = 0;

                if (weaponParticleBaseWeaponEmitter)
                {
                    weaponParticleBaseWeaponEmitter.SetMaterial(ammoMaterials[lvl]);
                    // Uses lvl after wrapping: lvl 2 gives 0.3 + 0.2 = 0.5.
                    weaponParticleBaseWeaponEmitter.SetParticleSize(0.3f + (lvl * 0.1f));
                }
                break;
            case CharacterType.Cyclops:
                if (ammoMaterials.Length == 0 || (lvl < ammoMaterials.Length && ammoMaterials[lvl] == null))
                    return;

                if (lvl >= ammoMaterials.Length)
                    lvl = 0;

                if (weaponParticleBaseWeaponEmitter)
                {
                    // Copies only the _TintColor of the level material onto the emitter's renderer
                    // and onto its first child's, which must exist.
                    weaponParticleBaseWeaponEmitter.GetComponent<ParticleEmitter>().GetComponent<Renderer>().material.SetColor("_TintColor", ammoMaterials[lvl].GetColor("_TintColor"));
                    weaponParticleBaseWeaponEmitter.transform.GetChild(0).GetComponent<ParticleEmitter>().GetComponent<Renderer>().material.SetColor("_TintColor", ammoMaterials[lvl].GetColor("_TintColor"));
                }

                if (weaponProjectilesPool)
                {
                    // Projectiles without their own renderer take the material on their first
                    // child instead.
                    foreach (Transform t in weaponProjectilesPool)
                    {
                        if (t.GetComponent<Renderer>())
                        {
                            t.GetComponent<Renderer>().material = ammoMaterials[lvl];
                        }
                        else if (t.childCount != 0)
                        {
                            if (t.GetChild(0).GetComponent<Renderer>())
                            {
                                t.GetChild(0).GetComponent<Renderer>().material = ammoMaterials[lvl];
                            }
                        }
                    }
                }

                break;
            case CharacterType.PumpKing:
                if (ammoMaterials.Length == 0 || (lvl < ammoMaterials.Length && ammoMaterials[lvl] == null))
                    return;

                if (lvl >= ammoMaterials.Length)
                    lvl = 0;

                TrailRenderer tr;
                foreach (Transform t in weaponProjectilesPool)
                {
                    // Pumpkins take the zero-based level for their own settings, and the first
                    // child's trail gets the level material.
                    Pumpkin pumpkin = t.GetComponent<Pumpkin>();
                    if (pumpkin)
                        pumpkin.SetPumpkinProperties(lvl);
                    if (t.GetChild(0))
                    {
                        if ((tr = t.GetChild(0).GetComponent("TrailRenderer") as TrailRenderer))
                        {
                            tr.material = ammoMaterials[lvl];
                        }
                    }
                }
                break;
            case CharacterType.NinjaKitty:
                if (ammoMaterials.Length == 0 || (lvl < ammoMaterials.Length && ammoMaterials[lvl] == null))
                    return;

                if (lvl >= ammoMaterials.Length)
                    lvl = 0;

                TrailRenderer tr2;
                // Only the trail on each star's first child changes; the star mesh keeps its
                // material.
                foreach (Transform t in weaponProjectilesPool)
                {
                    if (t.GetChild(0))
                    {
                        if ((tr2 = t.GetChild(0).GetComponent("TrailRenderer") as TrailRenderer))
                        {
                            tr2.material = ammoMaterials[lvl];
                        }
                    }
                }

                break;
            case CharacterType.Frog:
                if (ammoMaterials.Length == 0 || (lvl < ammoMaterials.Length && ammoMaterials[lvl] == null))
                    return;

                if (lvl >= ammoMaterials.Length)
                    lvl = 0;

                // Frog's pool transform is the tongue, so its own renderer receives the material.
                if (weaponProjectilesPool && weaponProjectilesPool.GetComponent<Renderer>())
                {
                    weaponProjectilesPool.GetComponent<Renderer>().material = ammoMaterials[lvl];
                }
                break;
            case CharacterType.Panda:
                // The cast runs before the material guard, so a Panda-typed character must be a
                // Panda instance even when no materials are set.
                Panda pandaPlayer = (Panda)this;

                if (ammoMaterials.Length == 0 || (lvl < ammoMaterials.Length && ammoMaterials[lvl] == null))
                    return;

                if (lvl >= ammoMaterials.Length)
                    lvl = 0;

                if (pandaPlayer && pandaPlayer.slamTrailRenderer)
                {
                    pandaPlayer.slamTrailRenderer.material = ammoMaterials[lvl];
                }
                break;
            case CharacterType.Yeti:
                // As with Panda, the SnowMan cast happens before the guard returns.
                SnowMan sn = (SnowMan)this;

                if (ammoMaterials.Length == 0 || (lvl < ammoMaterials.Length && ammoMaterials[lvl] == null))
                    return;

                if (lvl >= ammoMaterials.Length)
                    lvl = 0;

                if (sn && sn.weaponParticleBaseWeaponEmitter)
                {
                    sn.weaponParticleBaseWeaponEmitter.GetComponent<ParticleEmitter>().GetComponent<Renderer>().material = ammoMaterials[lvl];

                }
                break;
            default:
                // Types without a case above restyle pooled projectiles when a pool exists,
                // otherwise the emitter's material.
                if (ammoMaterials.Length == 0 || (lvl < ammoMaterials.Length && ammoMaterials[lvl] == null))
                    return;

                if (lvl >= ammoMaterials.Length)
                    lvl = 0;

                if (weaponProjectilesPool)
                {
                    foreach (Transform t in weaponProjectilesPool)
                    {
                        if (t.GetComponent<Renderer>())
                        {
                            t.GetComponent<Renderer>().material = ammoMaterials[lvl];
                        }
                        else if (t.childCount != 0)
                        {
                            if (t.GetChild(0).GetComponent<Renderer>())
                            {
                                t.GetChild(0).GetComponent<Renderer>().material = ammoMaterials[lvl];
                            }
                        }
                    }
                }
                else if (weaponParticleBaseWeaponEmitter)
                {
                    weaponParticleBaseWeaponEmitter.SetMaterial(ammoMaterials[lvl]);
                }
                break;
        }
    }

    #endregion

    #region AB TEST FUNC
    /// <summary>
    /// LoadAmmo first readies the next pooled projectile, inactive, at the spawn point and facing
    /// the same way as the character; each case then activates or emits. Emitter-only types never
    /// touch loadedAmmo, which may be null for them.
    /// </summary>
    protected virtual void ShootAmmo()
    {
        LoadAmmo();
        switch (playerType)
        {
            case CharacterType.Knight:
                loadedAmmo.gameObject.SetActive(true);
                break;
            case CharacterType.NinjaKitty:
                // Fires level + 1 stars. Star i is moved by a random amount in ±0.2 × i from the
                // spawn height, so the first is never offset; each later star is slowed by 10 %
                // per index, so stars 1 and 2 fly at 90 % and 80 % of WeaponSpeed. The trailing
                // LoadAmmo leaves one inactive star loaded after the last pass.
                for (int i = 0; i < characterLevel + 1; i++)
                {
                    loadedAmmo.position = new Vector3(loadedAmmo.position.x,
                        loadedAmmo.position.y + UnityEngine.Random.Range(-0.2f, 0.2f) * i,
                        loadedAmmo.position.z
                        );
                    loadedAmmo.gameObject.SetActive(true);
                    if (i != 0)
                        loadedAmmo.SendMessage("SetSpeed", WeaponSpeed - WeaponSpeed * i * 0.1f, SendMessageOptions.DontRequireReceiver);
                    LoadAmmo();
                }
                break;
            case CharacterType.Monkey:
                loadedAmmo.gameObject.SetActive(true);
                break;
            case CharacterType.Cyclops:
                // Cyclops both emits particles and launches a pooled projectile.
                weaponParticleBaseWeaponEmitter.StartEmitting();
                loadedAmmo.gameObject.SetActive(true);
                break;
            case CharacterType.Archer:
                loadedAmmo.gameObject.SetActive(true);
                // Archer fires two arrows: the second is flipped against LookingLeft, so it and
                // its Direction point opposite to the first.
                LoadAmmo();
                if (loadedAmmo)
                {
                    FlipProjectileHorizontally(!LookingLeft());
                    loadedAmmo.gameObject.SetActive(true);
                }
                break;
            case CharacterType.Gnome:
            case CharacterType.Mage:
            case CharacterType.Dragon:
            case CharacterType.Zombie:
	    case CharacterType.Yeti:
                weaponParticleBaseWeaponEmitter.StartEmitting();
                break;
            case CharacterType.Frog:
                loadedAmmo.gameObject.SetActive(true);
                // For Frog loadedAmmo is the pool transform; the message goes to it without
                // requiring a receiver.
                loadedAmmo.SendMessage("PullTongueOut", SendMessageOptions.DontRequireReceiver);
                break;
            case CharacterType.Bird:
                // Fires level + 1 eggs. The first egg uses no offsets; each later egg uses offsets
                // picked at the end of the previous pass: spawn y in 0 to 0.5, z in ±0.3, force x
                // in ±0.7, and force y growing by 0.4 per egg, so egg 2 gets 0.4 and egg 3 gets
                // 0.8.
                float spawnYOffset = 0;
                float randomForceXOffset = 0;
                float randomForceYOffset = 0;
                float spawnZOffset = 0;
                for (int i = 0; i < characterLevel + 1; i++)
                {
                    loadedAmmo.position = new Vector3(loadedAmmo.position.x,
                        loadedAmmo.position.y + spawnYOffset,
                        loadedAmmo.position.z + spawnZOffset
                        );
                    // Zeroes velocity so a reused pooled egg does not add its old motion to the
                    // new impulse.
                    loadedAmmo.GetComponent<Rigidbody>().velocity = Vector3.zero;
                    loadedAmmo.gameObject.SetActive(true);
                    if (LookingLeft())
                        loadedAmmo.GetComponent<Rigidbody>().AddForce(new Vector3(-eggThrowForce.x + randomForceXOffset,
                        eggThrowForce.y + randomForceYOffset,
                        eggThrowForce.z) * 20, ForceMode.Impulse);
                    else
                        loadedAmmo.GetComponent<Rigidbody>().AddForce(new Vector3(eggThrowForce.x - randomForceXOffset,
                        eggThrowForce.y + randomForceYOffset,
                        eggThrowForce.z) * 20, ForceMode.Impulse);

                    spawnYOffset = UnityEngine.Random.Range(0, 0.5f);
                    randomForceYOffset = (i + 1) * 0.4f;
                    randomForceXOffset = UnityEngine.Random.Range(-0.7f, 0.7f);
                    spawnZOffset = UnityEngine.Random.Range(-0.3f, 0.3f);
                    LoadAmmo();
                }
                break;
            case CharacterType.PumpKing:
                loadedAmmo.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Like LoadAmmo but takes a specific pool slot and skips the Bird height adjustment; the pool
    /// must exist.
    /// </summary>
    public void LoadAmmoByIndex(int aIndex)
    {        
        loadedAmmo = weaponProjectiles[aIndex];
        loadedAmmo.gameObject.SetActive(false);
        loadedAmmo.transform.position = ammoSpawnPosition.position;
        FlipProjectileHorizontally(LookingLeft());
    }

    protected void LoadAmmo()
    {
        loadedAmmo = null;
        // Frog reuses the pool transform as-is, with no reposition or flip.
        if (playerType == CharacterType.Frog)
            loadedAmmo = weaponProjectilesPool;
        else
        {
            // Without a projectile parent loadedAmmo stays null, and the block below is skipped.
            if (weaponProjectilesPool)
                loadedAmmo = weaponProjectiles.GetNextObject();

            if (loadedAmmo != null)
            {
                loadedAmmo.gameObject.SetActive(false);
                loadedAmmo.transform.position = ammoSpawnPosition.position;
                // Bird eggs spawn 0.2 above the character's root height instead of at the spawn
                // point's height.
                if (playerType == CharacterType.Bird)
                    loadedAmmo.transform.position = new Vector3(loadedAmmo.transform.position.x,
                    0.2f + base.transform.position.y,
                    loadedAmmo.transform.position.z);
                FlipProjectileHorizontally(LookingLeft());
            }
        }
    }


    /// <summary>
    /// Runs every frame from ShowMesh until HideMesh stops all coroutines. Idle cross-fades only
    /// when not already playing, while Running cross-fades every frame; states without a case
    /// change nothing.
    /// </summary>
    IEnumerator AnimationUpdateState()
    {
	while (true)
    	{
		switch (currentAnimationState)
		{
		    case PlayerController.AnimState.Idle:
		        if (anim[animIdle] && !anim.IsPlaying(animIdle))
		            anim.CrossFade(animIdle, 0.1f);
		        break;
		    case PlayerController.AnimState.Running:
		        if (anim[animRun])
		            anim.CrossFade(animRun, 0.1f);
		        break;
		    case PlayerController.AnimState.Dizzy:
		        AnimationPlayStunned();
		        break;
		    case PlayerController.AnimState.StartCharging:
		        AnimationPlayStartCharging();
		        break;
		    case PlayerController.AnimState.Falling:
			AnimationPlayAir ();
		        break;
		}
            yield return null;
        }

    }


    /// <summary>
    /// The first switch makes the projectile's x scale positive when facing left and negative when
    /// facing right, matching meshParentTransform; the second sets BaseWeapon.Direction to -1 for
    /// left and 1 for right on the listed types. loadedAmmo must be non-null.
    /// </summary>
    protected void FlipProjectileHorizontally(bool lookingLeft)
    {
        //Pseudo return for characters that does not use direction
        switch (playerType)
        {
            case CharacterType.NinjaKitty:
            case CharacterType.Monkey:
            case CharacterType.Bird:
                break;
            default:
                if (lookingLeft)
                {
                    if (loadedAmmo.localScale.x < 0)
                    {
                        loadedAmmo.transform.localScale = new Vector3(-loadedAmmo.localScale.x,
                            loadedAmmo.localScale.y, loadedAmmo.localScale.z);
                    }
                }
                else
                {
                    if (loadedAmmo.localScale.x > 0)
                    {
                        loadedAmmo.transform.localScale = new Vector3(-loadedAmmo.localScale.x,
                            loadedAmmo.localScale.y, loadedAmmo.localScale.z);
                    }
                }
                break;
        }


        switch (playerType)
        {
            case CharacterType.Knight:
            case CharacterType.Mage:
            case CharacterType.Archer:
            case CharacterType.Cyclops:
            case CharacterType.NinjaKitty:
            case CharacterType.Monkey:
            case CharacterType.Grizzly:
                BaseWeapon weap = loadedAmmo.GetComponent<BaseWeapon>();

                if (weap)
                {
                    if (lookingLeft)
                    {
                        weap.Direction = -1;
                    }
                    else
                    {
                        weap.Direction = 1;
                    }
                }
                break;
            default:
                //THIS TYPES HAS TO BE DONE IN THEIR OWN DIRECTION SCRIPT
                break;
        }
    }


    /// <summary>
    /// Air does not interrupt a jump clip still playing, so the jump finishes before the air clip
    /// fades in.
    /// </summary>
    private void AnimationPlayAir()
    {
        if (anim && anim[animAir] && !anim.IsPlaying(animJump))
            anim.CrossFade(animAir);
    }

    public void AnimationPlayLand()
    {


        // Stops air and jump only when both clips exist, then rewinds land so it always starts
        // from its first frame.
        if (anim && anim[animLand])
        {
            if (anim[animAir] && anim[animJump])
            {
                anim.Stop(animAir);
                anim.Stop(animJump);
            }
            anim[animLand].time = 0.0f;
            anim.Play(animLand);
        }
    }

    public void AnimationPlayJump()
    {
        if (anim && anim[animJump])
        {
            // Rewinding to 0 restarts the jump even if it is already playing.
            anim[animJump].time = 0.0f;
            anim.Play(animJump);
        }


    }

    void AnimationPlayShoot(bool overrideShootingInProgress)
    {
        if (anim && anim[AnimShoot])
        {

            // With override true the clip restarts on every call; with false it starts only when
            // not already playing.
            if (overrideShootingInProgress || !anim.IsPlaying(animShoot))
            {
                anim[AnimShoot].time = 0.0f;
                anim.Play(AnimShoot);
            }
        }
    }


    public void AnimationPlayDie()
    {
        if (anim)
        {
            // Without a Die clip the air clip is used as the death pose.
            if (anim[animDie])
                anim.Play(animDie);
            else if (anim[animAir])
                anim.Play(animAir);
        }

    }

    public void StopAnimDie()
    {
        if (anim && anim[animDie])
        {
            // Stops only the Die clip; other clips are left as they are.
            anim.Stop(animDie);
        }
    }
    #endregion

    /// <summary>
    /// Shows or hides the sack by the flag, independently of the owner's ShowingSantaSack that
    /// ShowMesh reads.
    /// </summary>
    internal void ShowSantaSack(bool add)
    {
        if (santaBagMesh)
            santaBagMesh.gameObject.SetActive(add);


    }
}
