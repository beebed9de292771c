/*
 * Base component for game-mode logic. On Awake it caches the GamePlayController and Instantiator
 * singletons in protected fields, then exposes virtual hooks for gameplay, UI and network events
 * that a concrete mode overrides. Nearly every hook is an empty no-op, so a subclass handles only
 * the events it needs. OnPlayerDied instead logs a warning when it is left unoverridden. The two
 * default queries return null targets and zero lag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class GameModeEventsHandler : MonoBehaviour
{
    /// <summary>
    /// Filled in Awake; it stays null until Awake has run, so earlier calls see no controller.
    /// </summary>
    protected GamePlayController gc;

    protected Instantiator inst;

    /// <summary>
    /// Abstract, so each concrete mode must report its own count.
    /// </summary>
    public abstract int MuffinsGathered { get; }

    /// <summary>
    /// Subclasses overriding Awake should call base.Awake, or gc and inst remain unset.
    /// </summary>
    protected virtual void Awake()
    {
        this.gc = GamePlayController.Instance;
        this.inst = Instantiator.Instance;
    }

    public virtual void OnEnemyDeactivated(EnemyModel enemyModel)
    {
    }

    public virtual void OnInstantiatorSpawnedEnemy(int enemyType, int enemyPoolIndex, int spawnPointIndex, bool angryEnemy)
    {
    }

    public virtual void OnEnemyReceivedFatalDamage(EnemyModel enemyModel, WeaponTable.AttackInfo sendData)
    {
    }

    public virtual void OnMineExploded(PlayerController ownerID, int PoolIndex)
    {
    }

    /// <summary>
    /// Only logs the runtime type of the mode, so a mode that omits an override keeps running
    /// without handling the death.
    /// </summary>
    public virtual void OnPlayerDied(PlayerController aPC)
    {
        DebugMuffin.LogWarning(GetType() + " should override OnPlayerDied ");
    }

    public virtual void OnEnemyHitCollider(EnemyModel enemyModel, int newDir)
    {
    }

    public virtual void OnNewCharacterUnlockedAnyButtonPressed(object sender, EventArgs ea)
    {
    }

    public virtual void OnNewLevelUnlockedCenterButtonPressed(object sender, EventArgs ea)
    {
    }

    public virtual void OnNewLevelUnlockedBackgroundButtonPressed(object sender, EventArgs ea)
    {
    }

    public virtual void OnNetworkSyncScriptAwake(MonoBehaviour networkPlayerSync)
    {
    }

    public virtual void OnPlayerControllerSurvivedFire(PlayerController aPlayerController, Vector3 respawnPosition)
    {
    }

    public virtual void OnPlayerHitByEnemy(EnemyModel aEnemy, PlayerController aPC)
    {
    }

    public virtual void OnPlayerCollectedMuffin(PlayerController aPC, MuffinScript aMuffin)
    {
    }

    public virtual void OnPlayerShootManualWeapon(PlayerController aPlayerController)
    {
    }

    public virtual void OnButtonRestartPressed()
    {
    }

    public virtual void OnPlayerFallThroughHole(PlayerController aPlayerController, Vector3 respawnPosition)
    {
    }

    public virtual void OnEnemyKilled(bool mustDeactivate, PlayerController pc, EnemyModel aEnemy)
    {
    }

    public virtual void OnButtonPausePressed(object sender, EventArgs ea)
    {
    }

    public virtual void OnEnemyFallThroughHole(EnemyModel aEnemy)
    {
    }

    public virtual void OnLevelSetupReady(LevelSetUp aLevelSetUp)
    {
    }

    public virtual void OnPlayerHasAwaken(PlayerController playerController)
    {
    }

    public virtual void OnButtonUsePerkPressed(object sender, EventArgs ea)
    {
    }

    public virtual void OnPlayerShootHeavyWeapon(PlayerController aPlayer, Vector2 shakeData)
    {
    }

    internal virtual void OnMuffinFallThroughHole(MuffinScript muffinScript)
    {
    }

    public virtual void OnFinishedUpdatingXPBar(PauseMenuController pauseMenuController, int displayPlayerLevel)
    {
    }

    /// <summary>
    /// Returns null rather than an empty list, so callers relying on the base value must check for
    /// null.
    /// </summary>
    public virtual List<PlayerController> EnemyTargets
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Reports zero unless a mode overrides it with a real measurement.
    /// </summary>
    public virtual double GetNetworkLag()
    {
        return 0.0;
    }

    public virtual void OnCharacterUpgradeMenuPressed(PauseMenuController pauseMenuController)
    {
    }
}
