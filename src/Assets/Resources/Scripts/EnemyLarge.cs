/*
 * Reuses EnemySmall behavior, raising starting health to 100 and setting speak timeout to four
 * seconds.
 */
using UnityEngine;


public class EnemyLarge : EnemySmall {
    protected override void Awake() {
        base.Awake();

        initialHealth = health = 100.0f;
        
        damageTakeAnimationTimeout = 0.2f;
        DIRECTION_CHANGE_TIMEOUT = 0.1f;
        
        SPEAK_TIMEOUT = 4.0f;
    }
}
