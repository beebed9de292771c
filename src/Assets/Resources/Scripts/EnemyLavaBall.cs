/*
 * Drives a lava-ball enemy that moves horizontally under gravity, spinning its ObjectRotator in
 * the travel direction and trailing flames. OnEnable resets its own state without calling
 * base.OnEnable, and Update moves it every frame while alive. Death spawns fragments and notifies
 * GamePlayController of the explosion and deactivation.
 */
using UnityEngine;


public class EnemyLavaBall : EnemyModel {
    public ObjectRotator objectRotator;
    
    public FragmentsBouncer fragmentsBouncer;
    
    public ParticleEmitter flamesTrail;
    
    private float initialRotateSpeed;

    private bool wasInAir;


    protected override void Awake() {
        // Read before base.Awake so the stored magnitude is the rotator's value at load.
        initialRotateSpeed = objectRotator.rotateSpeed;
        base.Awake();
        
        damageTakeAnimationTimeout = 0.2f;
        DIRECTION_CHANGE_TIMEOUT = 0.1f;
    }
    
    
    /// <summary>
    /// Empty override: slowdown requests from players have no effect.
    /// </summary>
    public override void MoveSlower(PlayerController pc) {
    }
    
    
    public override void ChangeDirectionLocal(int newDirection) {
        if (Time.time - lastDirectionChangeAt > DIRECTION_CHANGE_TIMEOUT) {
            lastDirectionChangeAt = Time.time;
            MovementDirectionSign = newDirection;
            // Spin sign follows heading so the ball turns the way it travels.
            objectRotator.rotateSpeed = initialRotateSpeed * MovementDirectionSign;
        }
    }
    
    public override void OnEnable() {
        IsCoughtByBlackHole = false;

        UpdateLocalScale();
        
        playersRecentlyHit.Clear();
        
        if ( flamesTrail ) {
            flamesTrail.ClearParticles();
            flamesTrail.emit = true;
        }
        
        // Health returns to 300 on every enable.
        initialHealth = 300.0f;
        health = initialHealth;
        isDead = false;

        objectRotator.rotateSpeed = initialRotateSpeed * MovementDirectionSign;
    }

    
    public override void SimpleDeactivate() {
        StopAllCoroutines();

        gameObject.SetActive( false );
        
        flamesTrail.emit = false;
    }
    
    public override void Die(WeaponTable.AttackInfo sendData) {
        GamePlayController.Handler.OnLavaBallExplode( this );

        // Fragments appear only on the first death, placed at the ball's pose and thrown with its
        // velocity.
        if ( !isDead && fragmentsBouncer ) {
            fragmentsBouncer.transform.position = xForm.position;
            fragmentsBouncer.transform.rotation = xForm.rotation;
            fragmentsBouncer.gameObject.SetActive( true );
            fragmentsBouncer.ExplodeFragments( characterController.velocity );
        }
        
        base.Die( sendData );

        // Reports deactivation only if base.Die left it dead and still active.
        if ( isDead && gameObject.activeInHierarchy ) {
            GamePlayController.Handler.OnEnemyDeactivated( this );
        }
    }


    public override void UpdateLocalScale ()
    {
        if ( !xForm ) {
            xForm = transform;
        }
        
        xForm.localScale = new Vector3(
            -MovementDirectionSign * 1,
            1,
            1
        );
    }
    
    private void Update() {
        if ( !IsDead ) {
            AddGravity();
            
            movementOffset = new Vector2( movementSpeed * MovementDirectionSign, verticalSpeed );
            
            colFlags = characterController.Move( movementOffset * Time.deltaTime );

            CheckIfEnemyHitColliders();
        }
    }

    protected void AddGravity() {
        // Grounded: a fixed one-frame gravity step keeps the controller pressed down so isGrounded
        // stays true. Airborne: speed accumulates; with gravity 20 and 0.02 s frames it falls 0.4
        // faster each frame.
        if ( characterController.isGrounded ) {
            if ( wasInAir ) {
                wasInAir = false;
            }
            
            verticalSpeed = -gravity * Time.deltaTime;
        } else {
            wasInAir = true;
            enemyState = EnemyStates.Falling;
            verticalSpeed -= gravity * Time.deltaTime;
        }
    }
}
