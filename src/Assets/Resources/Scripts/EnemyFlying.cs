/*
 * Steers a flying enemy that wanders or homes on the nearest target while bobbing on a sine wave.
 * Coroutines started in OnEnable refresh the target each second, switch between Random and Homing
 * by line of sight every half second, and pick animations each frame. UpdateCR turns
 * playerDirection into movementOffset, and the sign of playerDirection.x becomes
 * MovementDirectionSign.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class EnemyFlying : EnemyModel {
    
    
    /// <summary>
    /// Only bit 8 is set, so sight checks test layer 8 alone.
    /// </summary>
    private readonly LayerMask LEVEL_LAYER_MASK  = 1 << 8;

    
    
    /// <summary>
    /// Vertical steering added to the bob; in Random state it drifts randomly.
    /// </summary>
    private float followElement;
    /// <summary>
    /// Random bob phase in [0, 5] s so flyers do not move in step.
    /// </summary>
    private float timeDelay;
    
    private Vector3 playerDirection = Vector3.zero;
    
    
    /// <summary>
    /// Compares squared distances, which keep the same order without a square root. EnemyTargets
    /// needs at least one entry; entry 0 seeds the search and ties keep the earlier target.
    /// </summary>
    public static Transform ClosestPlayerTo( Vector3 aPosition ) {
        float dist = (aPosition -
            GamePlayController.Handler.EnemyTargets[0].XForm.position).
                sqrMagnitude;
        Transform closesPlayer = GamePlayController.Handler.EnemyTargets[0].XForm;
        for ( int i = 1; i < GamePlayController.Handler.EnemyTargets.Count; ++i ) {
            float auxDist = (aPosition -
                GamePlayController.Handler.EnemyTargets[i].XForm.position).
                    sqrMagnitude;
            if ( dist > auxDist ) {
                dist = auxDist;
                closesPlayer = GamePlayController.Handler.EnemyTargets[i].XForm;
            }
        }

        return closesPlayer;
    }

    protected override void Awake() {
        base.Awake();

        initialHealth = health = 50.0f;
        
        damageTakeAnimationTimeout = 0.2f;
        DIRECTION_CHANGE_TIMEOUT = 0.1f;
        
        SPEAK_TIMEOUT = 5.0f;

        // CheckDirection starts before UpdateCurrentTarget and reads target at once, so one must
        // exist already.
        target = ClosestPlayerTo( xForm.position ); 
        
        if ( anim ) {
            // Higher legacy Animation layers take precedence: die over hit-player over get-hit.
            anim[ animDie ].layer = 3;
            
            anim[ animHitPlayer ].layer = 2;
            
            anim[ animGetHit ].layer = 1;
        }
    }
    
    public override void OnEnable() {
        base.OnEnable();
        
        health = initialHealth;
        isDead = false;

        playerDirection = Vector3.zero;

        xForm.localScale = Vector3.one;
        enemyState = EnemyStates.Random;
        // Mathf.Sign maps zero or positive to 1 and negative to -1, so the heading is ±1.
        playerDirection.x = Mathf.Sign( UnityEngine.Random.Range( -1.0f, 1.0f ) );
        playerDirection.y = -1.0f;
        timeDelay = UnityEngine.Random.Range( 0.0f, 5.0f );

        StartCoroutine( CheckDirection() );
        StartCoroutine( UpdateCurrentTarget() );
        StartCoroutine( UpdateAnimations() );
        
        GamePlayController.Handler.OnFlyEnabled( this );
    }
    
    
    public override void ChangeDirectionLocal(int newDirection) {
        // Requests within 0.1 s of the last accepted change are dropped; setting playerDirection.x
        // keeps UpdateCR from reverting it.
        if (Time.time - lastDirectionChangeAt > DIRECTION_CHANGE_TIMEOUT) {
            lastDirectionChangeAt = Time.time;
            MovementDirectionSign = newDirection;
            playerDirection.x = MovementDirectionSign;
        }
    }
    
    
    public override void UpdateLocalScale() {
        if ( !xForm ) {
            xForm = transform;
        }
        
        // Flips facing by sign, keeping magnitude: sign 1 gives negative x scale. Skipped while in
        // a black hole.
        if ( !IsCoughtByBlackHole ) {
            xForm.localScale = new Vector3( - MovementDirectionSign * Mathf.Abs( xForm.localScale.x ),
                xForm.localScale.y,
                xForm.localScale.z
            );
        }
    }
    
    protected override void DirectionChange() {
        UpdateLocalScale();
    }
    
    
    
    private IEnumerator UpdateCurrentTarget() {
        while ( !isDead ) {
            target = ClosestPlayerTo( xForm.position );
            yield return new WaitForSeconds(1f);
        }
    }
    
    
    public IEnumerator UpdateCR() {
        while ( true ) {
            if ( !isDead ) {
                CheckIfEnemyHitColliders();

                // Bob of amplitude 0.5 and period 2π/3 ≈ 2.09 s replaces y each frame.
                playerDirection.y = 0.5f * Mathf.Sin( ( 3.0f * Time.time ) + timeDelay );

                if ( enemyState == EnemyStates.Random ) {
                    // Ceiling hit gives [-1, -0.5], ground gives [0.5, 1], otherwise a drift of up
                    // to 0.1 per frame with no bound.
                    if ((characterController.collisionFlags & CollisionFlags.Above) != 0) {
                        followElement = -0.5f + UnityEngine.Random.Range(-0.5f, 0.0f);
                    } else if (characterController.isGrounded) {
                        followElement = 0.5f + UnityEngine.Random.Range(0.0f, 0.5f);
                    } else {
                        followElement = followElement + UnityEngine.Random.Range(-.1f, .1f);
                    }
                } else {
                    // Climbs when below the target or grounded, else descends; with jitter the
                    // result lies in [0.4, 1.1] or [-1.1, -0.4].
                    if (xForm.position.y < target.position.y || characterController.isGrounded) {
                        followElement = 0.5f + UnityEngine.Random.Range(0.0f, 0.5f);
                    } else {
                        followElement = -0.5f + UnityEngine.Random.Range(-0.5f, 0.0f);
                    }
                    followElement = followElement + UnityEngine.Random.Range(-.1f, .1f);
                }
                
                // Moves by the offset built last frame; the one below applies next frame.
                colFlags = characterController.Move( movementOffset * Time.deltaTime );
                
                // Example: bob 0.2 plus followElement 0.7 gives 0.9, adding 0.9 × movementSpeed to
                // verticalSpeed.
                playerDirection.y += followElement;
                
                MovementDirectionSign = (int) Mathf.Sign( playerDirection.x );
                movementOffset = new Vector2(
                    MovementDirectionSign * movementSpeed,
                    verticalSpeed
                ) + ( Vector2.up * playerDirection.y * movementSpeed );
                
                UpdateLocalScale();
            }

            yield return null;
        }
    }
    
    private IEnumerator UpdateAnimations() {
        while ( true ) {
            // Rage mode always runs; otherwise Random walks, Homing runs, and other states start
            // no crossfade.
            if ( !IsInRageMode ) {
                if ( enemyState == EnemyStates.Random ) {
                    anim[ animWalk ].speed = currentAnimationSpeed;
                    anim.CrossFade( animWalk, 0.1f );
                } else if ( enemyState == EnemyStates.Homing ) {
                    anim[ animRun ].speed = currentAnimationSpeed;
                    anim.CrossFade( animRun, 0.1f );
                }
            } else {
                anim[ animRun ].speed = currentAnimationSpeed;
                anim.CrossFade( animRun, 0.1f );
            }
            
            yield return null;
        }
    }

    
    private bool PlayerInSight() {
        // Blocked when the target is inactive or a layer-8 collider lies between.
        if ( !target.gameObject.activeInHierarchy ||
            Physics.Linecast( xForm.position, target.position, LEVEL_LAYER_MASK ) ) {
            return false;
        }
        
        return true;
    }
    
    private IEnumerator CheckDirection() {
        while ( true ) {
            if ( enemyState == EnemyStates.Homing ) {
                // Homing faces the target's x (Sign gives +1 when level) and drops to Random with
                // a random heading once sight is lost.
                playerDirection.x = Mathf.Sign( target.position.x - xForm.position.x );
                if ( !PlayerInSight() ) {
                    enemyState = EnemyStates.Random;
                    playerDirection.x = Mathf.Sign( UnityEngine.Random.Range( -1.0f, 1.0f ) );
                }
            } else {
                if ( PlayerInSight() ) {
                    enemyState = EnemyStates.Homing;
                }
            }

            yield return new WaitForSeconds( 0.5f );
        }
    }

    //// RPC METHODS

    private void SetPlayerDirectionXToRPC( float aX ) {
        // UpdateCR turns this sign into MovementDirectionSign on its next step.
        playerDirection.x = aX;
    }
}
