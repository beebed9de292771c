/*
 * Abstract MonoBehaviour base for game modes that caches the GamePlayController, PrefsKeeper and
 * Instantiator singletons in Awake, and every later method depends on those cached references.
 * When a LevelSetUp arrives, OnLevelSetupReady copies the level's optional objects onto the
 * controller, hands its pools to the Instantiator and attaches radar dots to pooled enemies and
 * muffins. RestartLevel resets music, pause menu, boss, muffins and scores in a fixed order, then
 * starts player setup coroutines and shows the gameplay GUI once loading ends. Counters for the
 * fail-safe, the muffin achievement and rage mode live here, while subclasses implement the many
 * abstract callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseGameMode : MonoBehaviour, IGameMode, IGameModeEventsHandler
{
    /// <summary>
    /// Write-only. Setting true zeroes the fail-safe muffin counter before storing the flag;
    /// setting false only stores it, and the counter keeps its value.
    /// </summary>
    public bool FailSafeReset
    {
        set
        {
            if (value)
            {
                muffinsGatheredWithoutEnemyDead = 0;
            }

            failSafeReset = value;
        }
    }

    /// <summary>
    /// Kills every active enemy with a 1000-damage attack credited to the local player. The loop
    /// runs from the last index down, so it stays valid even if Die removes the enemy from
    /// activeEnemies.
    /// </summary>
    public void KillAllEnemies()
    {
        for (int index = inst.activeEnemies.Count - 1; index >= 0; index--)
        {
            inst.activeEnemies[index].Die(
                new WeaponTable.AttackInfo(1000, gc.playerController, -1, PlayerType.CharacterType.Unknown)
            );
        }
    }

    /// <summary>
    /// Maps the player's prestige level to the title of the next rank: 0 gives PRINCE, 1 KING, 2
    /// DARK_LORD. Every other value, including 3, 4 and negatives, falls to EMPEROR.
    /// </summary>
    public string NextPrestigeModeTitle()
    {
        switch (gc.playerController.PrestigeModeLevel)
        {
            case 0:
                return Language.Instance.GetText("PRINCE");
            case 1:
                return Language.Instance.GetText("KING");
            case 2:
                return Language.Instance.GetText("DARK_LORD");
            default:
                return Language.Instance.GetText("EMPEROR");
        }
    }

    /// <summary>
    /// Shifted one step from NextPrestigeModeTitle: level n returns the title that level n-1 would
    /// get as its next rank, so level 3 gives DARK_LORD. Level 0 and any value outside 1..4 return
    /// the CHARACTER_NAME_0 text.
    /// </summary>
    public string CurrentPrestigeModeTitle()
    {
        switch (gc.playerController.PrestigeModeLevel)
        {
            case 1:
                return Language.Instance.GetText("PRINCE");
            case 2:
                return Language.Instance.GetText("KING");
            case 3:
                return Language.Instance.GetText("DARK_LORD");
            case 4:
                return Language.Instance.GetText("EMPEROR");
            default:
                return Language.Instance.GetText("CHARACTER_NAME_0");
        }
    }

    /// <summary>
    /// Any assigned value of 30 or more queues the fail-safe pop-up and shows it. Each further
    /// assignment while the count stays at 30 or above, such as 30 then 31, queues another. In this
    /// class the counter is zeroed only through FailSafeReset.
    /// </summary>
    protected int MuffinsGatheredWithoutEnemyDead
    {
        get { return muffinsGatheredWithoutEnemyDead; }
        set
        {
            muffinsGatheredWithoutEnemyDead = value;
            if (muffinsGatheredWithoutEnemyDead >= 30)
            {
                GamePlayController.Instance.popUpSystem.AddSimpleMessage(Language.Instance.GetText("FAILSAFE_TRIGGERED"),
                    OnFailSafeTriggeredDismissMessage, GamePlayController.Instance.popUpSystem.popupSimple, false);
                GamePlayController.Instance.popUpSystem.ShowAllMessages();
            }
        }
    }

    /// <summary>
    /// Positive values are passed to the achievement check each time they are set. Zero or negative
    /// values are only stored.
    /// </summary>
    public int MuffinsGatheredWithoutEnemyKill
    {
        get { return muffinsGatheredWithoutEnemyKill; }
        set
        {
            muffinsGatheredWithoutEnemyKill = value;
            if (muffinsGatheredWithoutEnemyKill > 0)
            {
                AchievementManager.AchMuffinsWihoutKillsCheck(muffinsGatheredWithoutEnemyKill);
            }
        }
    }

    /// <summary>
    /// Runs when the fail-safe pop-up is dismissed. It saves the loaded level index as LevelToLoad
    /// and, when a camera exists, its zoom under a key such as "ZoomValue_3" for level 3. Both are
    /// written before LoadLevelGamePlay starts the reload.
    /// </summary>
    private void OnFailSafeTriggeredDismissMessage(object sender, EventArgs args)
    {
        gc.popUpSystem.HidePopUpMessage();
        PrefsWriter.SetValue<int>("LevelToLoad", GamePlayController.Instance.LEVEL_ACTUALLY_LOADED);
        if (gc.currCamera)
        {
            prefsKeeper.SetValueCSPM<float>("ZoomValue_" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED,
                gc.currCamera.ZoomInPercent);
        }

        ApplicationTools.LoadLevelGamePlay();
    }

    #region abstract interface methods

    /// <summary>
    /// Score values that ResetPlayerPoints sets to zero on every restart. Each subclass decides how
    /// they are stored and displayed.
    /// </summary>
    public abstract int MuffinsGathered { get; set; }
    public abstract float HeightReached { get; set; }
    public abstract int MuffinsGatheredToChangeFormation { get; }
    public abstract List<PlayerController> EnemyTargets { get; }
    public abstract int XpGathered { get; set; }
    public abstract void UpdateInGameMuffinCount();

    public abstract void ReadyToStartLevel();

    public abstract void OnEnemyDeactivated(EnemyModel enemyModel);
    public abstract void OnInstantiatorSpawnedEnemy(int enemyType, int enemyPoolIndex, int spawnPointIndex,
        bool angryEnemy);
    public abstract void OnEnemyReceivedFatalDamage(EnemyModel enemyModel, WeaponTable.AttackInfo sendData);
    public abstract void OnMineExploded(PlayerController ownerID, int PoolIndex);

    #region callbacks

    #region game object callbacks

    public abstract void OnPlayerDied(PlayerController aPC);
    public abstract void OnEnemyHitCollider(EnemyModel enemyModel, int newDir);
    public abstract void OnNetworkSyncScriptAwake(MonoBehaviour networkPlayerSync);
    public abstract void OnPlayerControllerSurvivedFire(PlayerController aPlayerController, Vector3 respawnPosition);

    public abstract void OnPlayerHitByEnemy(EnemyModel aEnemy, PlayerController aPC);

    public abstract void OnPlayerTouchedMuffin(PlayerController aPC, MuffinScript aMuffin);
    public abstract void OnChangeRoleButtonPressed(PlayerController aPC);

    public abstract void OnPlayerTouchedGift(PlayerController aPc, SantaGiftScript gift);

    #endregion

    #region singleton handled callbacks

    #region GamePlayController

    public abstract void OnPlayerTurnEdgesRedForImmunity(float injuryImmunityTime, int playerId);

    public abstract void OnButtonRestartPressed();

    #endregion

    public abstract void OnLavaBossKilled();

    public abstract void OnPlayerFallThroughHole(PlayerController aPlayerController, Vector3 respawnPosition);

    public abstract void OnEnemyKilled(bool mustDeactivate, PlayerController pc, EnemyModel aEnemy);

    public abstract void OnButtonPausePressed(object sender, EventArgs ea);

    public abstract void OnButtonForceDisconnectPressed(object sender, EventArgs ea);

    public abstract void OnEnemyFallThroughHole(EnemyModel aEnemy);

    public abstract void SpawnLevelModule();

    public abstract void OnPlayerHasAwaken(PlayerController playerController);

    public abstract void OnPlayerShootHeavyWeapon(PlayerController aPlayer, Vector2 shakeData);

    public abstract void OnShakeCameraVertical(PlayerController aPlayer, Vector2 shakeData);

    public abstract void OnMuffinFallThroughHole(MuffinScript muffinScript);

    public abstract void OnFinishedUpdatingXPBar(PauseMenuController pauseMenuController, int displayPlayerLevel);

    public abstract void OnCharacterUpgradeMenuPressed(PauseMenuController pauseMenuController);

    public abstract void OnPlayerChangeWeapon(int newCharacterType,int playerID);

    public abstract void OnPlayerStun(int playerID);

    public abstract void OnFreezeEnemy(EnemyModel enemy, float frostLength, PlayerController owner);

    public abstract void OnSpawnIceWall(Vector3 position, int characterLvl, PlayerController owner);

    public abstract bool IsPlayerInSuddenDeathZone();

    public abstract void OnGodModeTimer(PlayerController player);

    public abstract void OnEnemyInRageMode(int enemyType, int poolIndex);

    #endregion

    #endregion

    #endregion


    #region Monobehaviour methods

    /// <summary>
    /// Caches the singletons that every other method in this class reads through gc, prefsKeeper
    /// and inst, so none of them may run before Awake. Overrides must call this base version. It
    /// also hides the bad-connection icon at mode start.
    /// </summary>
    protected virtual void Awake()
    {
        gc = GamePlayController.Instance;
        prefsKeeper = gc.PrefKeeper;
        inst = Instantiator.Instance;
        gc.badConnectionIcon.gameObject.SetActive(false);
    }

    #endregion

    protected GamePlayController gc;
    protected PrefsKeeper prefsKeeper;
    protected Instantiator inst;

    /// <summary>
    /// Backing store for MuffinsGatheredWithoutEnemyDead; reaching 30 triggers the fail-safe
    /// pop-up.
    /// </summary>
    private int muffinsGatheredWithoutEnemyDead;

    private int muffinsGatheredWithoutEnemyKill;
    protected bool inSlowDownByPerk;

    /// <summary>
    /// Written by the FailSafeReset setter.
    /// </summary>
    public bool failSafeReset = false;

    #region abstract

    #region waiting callbacks

    /// <summary>
    /// Coroutines supplied by each mode: RestartLevel runs InitPlayers and waits on
    /// WaitToLoadPlayersCoroutine, and StartSpawningMuffins runs SpawnFirstMuffin.
    /// </summary>
    protected abstract System.Collections.IEnumerator InitPlayers();

    protected abstract void DeactivateEnemies();

    protected abstract System.Collections.IEnumerator SpawnFirstMuffin();

    protected abstract string GetMuffinCountText();

    protected abstract System.Collections.IEnumerator WaitToLoadPlayersCoroutine();

    #endregion

    public abstract void InitializePerks();
    public abstract void ShowPerkSelectionMenu();

    #endregion

    #region virtual

    /// <summary>
    /// Backing field for KillCount. While rage mode is on it also drives the rage progress bar.
    /// </summary>
    protected int killCount;
    /// <summary>
    /// Filled lazily by NView.
    /// </summary>
    private NetworkView netView;

    public abstract void OnButtonBackToMenuPressed();

    public abstract void OnBananaHitPlayer(PlayerController playerController, BoomerangScript boomerangScript);

    public abstract void OnPumkinHitPlayer(PlayerController playerController, Pumpkin pumpkinScript);

    public abstract void OnHidePopUpMessage(PopUpSystem popUpSystem);

    public abstract void OnbuttonQuitYesPressed(object sender, EventArgs ea);

    public abstract void OnFlyEnabled(EnemyFlying enemyFlying);

    public abstract void UpdateCharacterLevels(PlayerController playerController);

    /// <summary>
    /// Empty default hooks; the base class does nothing when they are called.
    /// </summary>
    public virtual void ShowRoleChoice()
    {
    }

    public virtual void ChangeRoleByTpye(PlayerController aPC, PlayerType.CharacterType roleType)
    {
    }

    public abstract void OnUpdateRageProgressBar(float value, Bull aBull);

    public abstract System.Collections.IEnumerator OnBlinkOneRound(Bull bull,float blinkLength);


    public abstract bool ShouldNOTSpawnNewEnemies();

    public abstract void OnLavaBallExplode(EnemyLavaBall enemyLavaBall);

    public abstract void OnPumpkinHitCollider(Pumpkin pumpkin, float p);

    public abstract void OnPlayerEnterPortal(PlayerController pc, Portal portal);

    public abstract void OnPlayerEnterChimney(PlayerController pc);

    #region callbacks

    /// <summary>
    /// Order matters here. Controller setup runs first, then the pools are handed over and
    /// PopulateArrays runs. The radar loops below read inst's enemy and muffin pools only after
    /// that.
    /// </summary>
    public virtual void OnLevelSetupReady(LevelSetUp aLevelSetUp)
    {
        InitializeGamePlayController(aLevelSetUp);
        InitializeEnemyPools(aLevelSetUp);
        AttachMuffinRadarDots();
        foreach (var enemyPool in inst.enemyPools)
        {
            foreach (EnemyModel enemyModel in enemyPool.Items)
            {
                // EnemyLarge instances get the large radar dot. Every other enemy model in the
                // pools gets the small one.
                if (enemyModel is EnemyLarge)
                {
                    gc.AttachRadarDotToTransform(enemyModel.transform, gc.enemyLargeRadarDotTransform,
                        gc.enemyLargeRadarDot);
                }
                else
                {
                    gc.AttachRadarDotToTransform(enemyModel.transform, gc.enemyRadarDotTransform, gc.enemySmallRadarDot);
                }
            }
        }
    }

    /// <summary>
    /// Only muffinPools[0] gets radar dots. Items in any other muffin pool get none unless an
    /// override adds them.
    /// </summary>
    protected virtual void AttachMuffinRadarDots()
    {
        foreach (MuffinScript muffin in inst.muffinPools[0].Items)
        {
            gc.AttachRadarDotToTransform(muffin.transform, gc.muffinRadarDotTransform, gc.muffinRadarDot);
        }
    }

    /// <summary>
    /// Saves the level under the enum name of playerType, or under the number as text if no enum
    /// member has that value. Only level 1 of types 0 and 17 shows an unlock pop-up; other levels
    /// are only saved.
    /// </summary>
    public virtual void OnCharacterLevelUpdate(int playerType, int level)
    {
        prefsKeeper.SetValueCSPM("" + (PlayerType.CharacterType)playerType, level);
        if (playerType == 0 && level == 1)
        {
            GamePlayController.Instance.popUpSystem.AddSimpleMessage(
                Language.Instance.GetText("KNIGHT_HEAVY_ATTACK_ENABLED"),
                GamePlayController.Handler.OnPopUpHideOnClickClicked, GamePlayController.Instance.popUpSystem.popupSimple,
                false);
            GamePlayController.Instance.popUpSystem.ShowAllMessages();
        }
        else if (playerType == 17 && level == 1)
        {
            GamePlayController.Instance.popUpSystem.AddSimpleMessage(Language.Instance.GetText("YETI_WALL_ENABLED"),
                GamePlayController.Handler.OnPopUpHideOnClickClicked, GamePlayController.Instance.popUpSystem.popupSimple,
                false);
            GamePlayController.Instance.popUpSystem.ShowAllMessages();
        }
    }

    public virtual void OnButtonForceDisconnectInLoadingScreedPressed(object sender, EventArgs ea)
    {
    }

    /// <summary>
    /// Stores the perk level in prefs, using the perk string as the key.
    /// </summary>
    public virtual void OnWritePerksToPrefs(string perk, int level)
    {
        prefsKeeper.SetValueCSPM(perk, level);
    }

    public virtual void OnRestoreTimeScale()
    {
        RestoreTimeScale();
    }

    /// <summary>
    /// Sets normal time scale. If the local player is alive, it gives back control. Otherwise it
    /// shows the text about waiting for the opponent to finish the round.
    /// </summary>
    protected void RestoreTimeScale()
    {
        Time.timeScale = 1;
        if (gc.playerController.Alive)
        {
            gc.playerController.controllable = true;
        }
        else
        {
            RestoreTextMultiplayerText();
        }
    }

    protected virtual void RestoreTextMultiplayerText()
    {
        gc.textMultiplayerNotifications.SetText(Language.Instance.GetText("WAITING_FOR_OPPONENT_TO_FINISH_ROUND"), true);
    }

    /// <summary>
    /// Works only when the level supplied a lava boss; InitializeGamePlayController sets gc.Diablo
    /// only in that case.
    /// </summary>
    public virtual void OnDiabloHasDied()
    {
        if (gc.Diablo)
        {
            gc.Diablo.SwitchState(LavaBoss.BossState.Die);
        }
    }

    public virtual void OnUpdateRemoteLevelStatus(string level, int value)
    {
    }

    /// <summary>
    /// Starts the coroutine by name on gc. The string is not checked at compile time, so renaming
    /// CountDownAndStartGame breaks this call silently.
    /// </summary>
    public virtual void OnResumeGamePrepare()
    {
        gc.StartCoroutine("CountDownAndStartGame");
    }

    public virtual void OnUnicornShootAmmo(Unicorn unicorn, Vector3 position)
    {
        unicorn.Shoot(position);
    }

    /// <summary>
    /// Copies the prestige level saved in prefs onto the given player.
    /// </summary>
    public virtual void OnSetPrestigeMode(PlayerController pc)
    {
        pc.PrestigeModeLevel = prefsKeeper.PlayerMode;
    }

    /// <summary>
    /// Hides the current pop-up and stops the narrator voice on the shared audio source.
    /// </summary>
    public virtual void OnPopUpHideOnClickClicked(object sender, EventArgs args)
    {
        UnityEngine.Debug.Log("disable popup ui");
        gc.popUpSystem.HidePopUpMessage();
        VoiceManager.StopLadyVoice(gc.oldLadyAudioSource);
    }

    /// <summary>
    /// Null means no lag figure is available. Networked modes can override this.
    /// </summary>
    public virtual float? GetNetworkLag()
    {
        return null;
    }

    #endregion

    #region General methods

    /// <summary>
    /// With rage mode on and a player that is not a Bull, the bar shows killCount*multiplier/50.
    /// For example, multiplier 2 and 25 kills gives 1.0, which turns a living player into a Bull
    /// and zeroes both bar and count. While the player is a Bull, assignments are ignored,
    /// including the zero from ResetPlayerPoints. A dead player can pass the threshold without
    /// switching. With rage mode off, the value is just stored.
    /// </summary>
    public int KillCount
    {
        set
        {
            if (gc.RageModeEnabled)
            {
                if (gc.playerController.CurrentPlayerType.PlayerCharacterType != PlayerType.CharacterType.Bull)
                {
                    killCount = value;
                    gc.RageProgressBar.UpdateProgressBar(killCount*gc.playerController.BullRageModeMultiplier/50f);
                    if (killCount * gc.playerController.BullRageModeMultiplier >= 50f && gc.playerController.Alive)
                    {
                        GamePlayController.Handler.OnPlayerChangeWeapon((int)PlayerType.CharacterType.Bull, gc.playerController.PlayerID);
                        gc.RageProgressBar.UpdateProgressBar(0);
                        killCount = 0;
                    }
                }
            }
            else
            {
                killCount = value;
            }
        }
        get { return killCount; }
    }

    /// <summary>
    /// Looks up the NetworkView on first use and caches it. If none exists, null is returned and
    /// the lookup repeats on each access.
    /// </summary>
    protected NetworkView NView
    {
        get
        {
            if (netView == null)
            {
                netView = GetComponent<NetworkView>();
            }

            return netView;
        }
    }

    /// <summary>
    /// Default waits one frame and does nothing else.
    /// </summary>
    protected virtual System.Collections.IEnumerator ChangeGameSpeedCR(float slowdownTime, float enemySlowSpeed,
        bool slowedDownByPerk)
    {
        yield return null;
    }

    public virtual void ShowGUI()
    {
        gc.inGameMuffinIconBlue.SetActive(false);
    }

    public virtual void ResetInGameMuffinCount()
    {
        gc.inGameMuffinCount.SetText("0", true);
    }

    /// <summary>
    /// Empty default; the base class does not change game speed.
    /// </summary>
    public virtual void ChangeGameSpeed(float slowdownTime, float enemySlowSpeed, bool slowedDownByPerk, int playerID = 0)
    {
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so with Time.timeScale at 0 the sound never plays until
    /// time resumes.
    /// </summary>
    protected System.Collections.IEnumerator PlaySoundDelayed(float delay, AudioClip soundClip, Vector3 position)
    {
        yield return new WaitForSeconds(delay);
        AudioUtils.PlayClipAtPoint(soundClip, position);
    }

    /// <summary>
    /// Each optional object is copied only when the level provides it, so gc keeps its earlier
    /// value otherwise. The chimney pair is copied only when both halves exist.
    /// </summary>
    protected virtual void InitializeGamePlayController(LevelSetUp aLevelSetUp)
    {
        if (aLevelSetUp.moduleController)
        {
            gc.LevelModuleController = aLevelSetUp.moduleController;
        }

        if (aLevelSetUp.santaIsComingAnime)
        {
            gc.SantaIsComingAnime = aLevelSetUp.santaIsComingAnime;
            gc.SantaIsComingAnime.gameObject.SetActive(false);
        }

        if (aLevelSetUp.ChimneyON && aLevelSetUp.ChimneyOFF)
        {
            gc.ChimneyON = aLevelSetUp.ChimneyON;
            gc.ChimneyOFF = aLevelSetUp.ChimneyOFF;
        }

        if (aLevelSetUp.playerTeleportPoint)
        {
            gc.PlayerTeleportPoint = aLevelSetUp.playerTeleportPoint;
        }

        if (aLevelSetUp.doorAnimation)
        {
            gc.DoorAnimation = aLevelSetUp.doorAnimation;
        }

        if (aLevelSetUp.doubleRainbow)
        {
            gc.DoubleRainbowEffect = aLevelSetUp.doubleRainbow;
        }

        if (aLevelSetUp.soundSantaComing)
        {
            gc.SoundSantaIsComing = aLevelSetUp.soundSantaComing;
        }

        if (aLevelSetUp.soundDoorSlam)
        {
            gc.SoundDoorSlam = aLevelSetUp.soundDoorSlam;
        }

        if (aLevelSetUp.spawnerParticleEmitter1)
        {
            Instantiator.Instance.spawnerParticleEmitter[0] = aLevelSetUp.spawnerParticleEmitter1;
            // GetChild(0) requires the emitter to have at least one child. The child's
            // ParticleEmitter fills the Once slot only if it has one.
            ParticleEmitter sparticle1 =
                aLevelSetUp.spawnerParticleEmitter1.transform.GetChild(0).GetComponent<ParticleEmitter>();
            if (sparticle1)
            {
                Instantiator.Instance.spawnerParticleEmitterOnce[0] = sparticle1;
            }
        }

        if (aLevelSetUp.spawnerParticleEmitter2)
        {
            Instantiator.Instance.spawnerParticleEmitter[1] = aLevelSetUp.spawnerParticleEmitter2;
            ParticleEmitter sparticle2 =
                aLevelSetUp.spawnerParticleEmitter2.transform.GetChild(0).GetComponent<ParticleEmitter>();
            if (sparticle2)
            {
                Instantiator.Instance.spawnerParticleEmitterOnce[1] = sparticle2;
            }
        }

        // Uses the saved muffin total to decide whether the Bull is unlocked.
        gc.CheckIfBullUnlocked(prefsKeeper.MuffinCount);

        gc.InititializePlayerSpawnPositions(aLevelSetUp.playerSpawnPointsPool);

        if (aLevelSetUp.cameraLimitLeft)
        {
            gc.currCamera.CameraLimitLeftPoint = aLevelSetUp.cameraLimitLeft;
        }

        if (aLevelSetUp.cameraLimitDown)
        {
            gc.currCamera.CameraLimitDownPoint = aLevelSetUp.cameraLimitDown;
        }

        if (aLevelSetUp.cameraLimitUp)
        {
            gc.currCamera.CameraLimitUpPoint = aLevelSetUp.cameraLimitUp;
        }

        if (aLevelSetUp.cameraZoomOutPoint)
        {
            gc.currCamera.zoomOutPoint = aLevelSetUp.cameraZoomOutPoint;
        }

        // Runs after the limit and zoom-out points are assigned, so the zoom uses this level's
        // bounds.
        gc.currCamera.ZoomOutToScreenExtents();
        
        if (aLevelSetUp.lavaBallsPool)
        {
            Instantiator.Instance.lavaRocksPool = aLevelSetUp.lavaBallsPool;
        }

        if (aLevelSetUp.lavaBoss)
        {
            gc.Diablo = aLevelSetUp.lavaBoss;
        }

        // Assigned without a check and dereferenced on the next line, so every LevelSetUp must
        // supply a music manager. Gameplay audio plays from the camera's AudioSource.
        gc.musicManager = aLevelSetUp.musicManager;
        gc.musicManager.gamePlayAudioSource = gc.currCamera.GetComponent<AudioSource>();
        gc.MaxEnemiesAtATime = aLevelSetUp.maxEnemiesAtATime;
    }

    /// <summary>
    /// Pools and spawn-point pools are assigned without checks, so a missing one in the setup
    /// overwrites the Instantiator's value with null.
    /// </summary>
    protected void InitializeEnemyPools(LevelSetUp aLevelSetUp)
    {
        Instantiator.Instance.bigEnemiesPool = aLevelSetUp.bigEnemiesPool;
        Instantiator.Instance.smallEnemiesPool = aLevelSetUp.smallEnemiesPool;
        Instantiator.Instance.flyingEnemiesPool = aLevelSetUp.flyingEnemiesPool;
        Instantiator.Instance.enemySpawnPositionsPool = aLevelSetUp.enemySpawnPositionsPool;
        Instantiator.Instance.muffinSpawnPositionsPool = aLevelSetUp.muffinSpawnPointsPool;

        // Christmas levels replace the three muffin pools with gift pools before PopulateArrays
        // runs, so the arrays are built from the gifts.
        if (gc.ChristmasLevelLoaded)
        {
            Instantiator.Instance.normalMuffinsPool = aLevelSetUp.XmasGiftPool;
            Instantiator.Instance.goldMuffinsPool = aLevelSetUp.GoldXmasGiftPool;
            Instantiator.Instance.silverMuffinsPool = aLevelSetUp.SilverXmasGiftPool;
        }

        Instantiator.Instance.PopulateArrays();
    }

    /// <summary>
    /// Returns the pools in the order normal, silver, gold. Overrides that reorder them change what
    /// sits at index 0.
    /// </summary>
    public virtual List<ObjectPool<MuffinScript>> OnPopulateMuffinsPool(ObjectPool<MuffinScript> normalMuffins,
        ObjectPool<MuffinScript> silverMuffins, ObjectPool<MuffinScript> goldMuffins)
    {
        List<ObjectPool<MuffinScript>> list = new List<ObjectPool<MuffinScript>>();
        list.Add(normalMuffins);
        list.Add(silverMuffins);
        list.Add(goldMuffins);
        return list;
    }

    /// <summary>
    /// Clears the other-player flags, deactivates enemies, and resets music, pause menu, boss,
    /// muffins and points before perks. Both coroutines start in the same frame. The GUI waits only
    /// on WaitToLoadPlayersCoroutine, not on InitPlayers.
    /// </summary>
    protected virtual void RestartLevel()
    {
        InitializeOtherPlayerVariables();
        DeactivateEnemies();
        InitializePlayerIndependentStuff();
        InitializePerks();
        StartCoroutine(InitPlayers());
        StartCoroutine(WaitForPlayersToInitialize());
    }

    private void InitializeOtherPlayerVariables()
    {
        GeneralPurposeVariables.OtherPlayerResumedGame = false;
        GeneralPurposeVariables.OtherPlayerDied = false;
    }

    protected virtual void ResumeGamePlay(int value)
    {
    }

    private System.Collections.IEnumerator WaitForPlayersToInitialize()
    {
        // Yielding the started coroutine suspends this one until the nested coroutine finishes.
        yield return StartCoroutine(WaitToLoadPlayersCoroutine());


        ShowGamePlayGui();
    }

    /// <summary>
    /// ResetPlayerPoints runs last and also restores Time.timeScale to 1.
    /// </summary>
    protected void InitializePlayerIndependentStuff()
    {
        InitializeMusicManager();
        InitializePauseMenuController();
        DiabloResetStats();
        InitializeMuffins();
        ResetPlayerPoints();
    }

    public virtual void OnPlayerHasLoaded(PlayerController aPlayerController)
    {
    }

    /// <summary>
    /// Reactivates the boss object before resetting its stats, in case it was disabled the previous
    /// round.
    /// </summary>
    protected void DiabloResetStats()
    {
        if (gc.Diablo)
        {
            gc.Diablo.gameObject.SetActive(true);
            gc.Diablo.ResetStats();
        }
    }

    /// <summary>
    /// Default returns the world origin; modes that spawn muffins override this.
    /// </summary>
    public virtual Vector3 GetValidMuffinSpawnPosition()
    {
        return Vector3.zero;
    }

    /// <summary>
    /// Guards against a second spawn loop. The coroutine runs on the Instantiator, so it belongs to
    /// that object and not to this mode.
    /// </summary>
    public virtual void StartSpawningEnemies()
    {
        if (!inst.StartedSpawningEnemies)
        {
            Instantiator.Instance.StartCoroutine(Instantiator.Instance.SpawnEnemiesCR(gc.MaxEnemiesAtATime, 1.5f));
        }
        else
        {
            DebugMuffin.LogWarning("tried to start spawning enemies more than once");
        }
    }

    public virtual void StartSpawningMuffins()
    {
        StartCoroutine(SpawnFirstMuffin());
    }

    /// <summary>
    /// Resets the on-screen counter and deactivates every muffin in the gold, normal and silver
    /// pools, so a restart begins with none visible.
    /// </summary>
    protected void InitializeMuffins()
    {
        ResetInGameMuffinCount();
        foreach (MuffinScript muffin in Instantiator.Instance.goldMuffins.Items)
        {
            muffin.gameObject.SetActive(false);
        }

        foreach (MuffinScript muffin in Instantiator.Instance.normalMuffins.Items)
        {
            muffin.gameObject.SetActive(false);
        }

        foreach (MuffinScript muffin in Instantiator.Instance.silverMuffins.Items)
        {
            muffin.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Outside single-player mode, items are disabled after the GUI is shown.
    /// </summary>
    protected void ShowGamePlayGui()
    {
        gc.ShowGamePlayGUI(true);

        if (PrefsWriter.PlayMode != PlayMode.SinglePlayer)
        {
            gc.SetItemEnable(false);
        }
    }

    /// <summary>
    /// Logs a different event name depending on whether the boss is saved as dead. The level name
    /// key is looked up by casting the loaded level index to GConst.Level.
    /// </summary>
    protected void GoogleLogPageView()
    {
        if (prefsKeeper.DiabloDead)
        {
            Analytics.logEvent("LEVELD", "LEVEL_NAME", GConst.levelInfo[(GConst.Level)gc.LEVEL_ACTUALLY_LOADED].levelNameKey);
        }
        else
        {
            Analytics.logEvent("LEVEL", "LEVEL_NAME", GConst.levelInfo[(GConst.Level)gc.LEVEL_ACTUALLY_LOADED].levelNameKey);
        }

    }

    /// <summary>
    /// Each check reads its counters before they are zeroed, so the next round starts from zero.
    /// AchKillSpecificEnemy takes no arguments and runs before the static death counters are
    /// cleared; moving the resets above it would change what it sees.
    /// </summary>
    protected void AchievementsCheck()
    {
        AchievementManager.AchDoubleJumpCountCheck(gc.playerController.Stats_Double_Jump_Count);
        gc.playerController.Stats_Double_Jump_Count = 0;

        AchievementManager.AchKillSpecificEnemy();
        AchievementManager.STATS_DEAD_COUNT_ENEMY_SMALL = 0;
        AchievementManager.STATS_DEAD_COUNT_ENEMY_LARGE = 0;
        AchievementManager.STATS_DEAD_COUNT_ENEMY_FLYING = 0;

        AchievementManager.AchMonsterHopperKillCheck(gc.playerController.Stats_Hopper_Kill_Count);
        gc.playerController.Stats_Hopper_Kill_Count = 0;
        AchievementManager.STATS_DEAD_COUNT_ENEMY_SMALL_ANGRY = 0;
        AchievementManager.STATS_DEAD_COUNT_ENEMY_LARGE_ANGRY = 0;
        AchievementManager.STATS_DEAD_COUNT_ENEMY_FLYING_ANGRY = 0;

        AchievementManager.STATS_KILL_COUNT_ENEMY_SMALL = 0;
        AchievementManager.STATS_KILL_COUNT_ENEMY_LARGE = 0;
        AchievementManager.STATS_KILL_COUNT_ENEMY_FlYING = 0;
    }

    /// <summary>
    /// Returns the view to gameplay: the pause camera and grayscale effect are turned off, perks
    /// are saved and the perk menu is hidden.
    /// </summary>
    protected void InitializePauseMenuController()
    {
        gc.pauseMenuController.pauseCamera.enabled = false;
        gc.pauseMenuController.mainCameraGrayscaleEffect.enabled = false;
        gc.pauseMenuController.WritePerksToPrefs();
        gc.pauseMenuController.HidePerkSelectionMenu();
        gc.currCamera.ExitPauseMenu(true);
    }

    protected void InitializeMusicManager()
    {
        // Stopping first ensures only one fade coroutine is running when it is restarted by name.
        gc.musicManager.StopCoroutine("FadeGameplayMusic");
        gc.musicManager.StartCoroutine("FadeGameplayMusic", true);
    }

    public void ResetPlayerPoints()
    {
        XpGathered = 0;
        MuffinsGathered = 0;
        HeightReached = 0;
        KillCount = 0;
        Time.timeScale = 1;
    }

    /// <summary>
    /// Removes the mine from play by deactivating its object.
    /// </summary>
    public virtual void OnPoopFeltInHole(MineScript mineScript)
    {
        mineScript.gameObject.SetActive(false);
    }

    public virtual void OnDeadFall(int playerId)
    {
    }

    public virtual void OnButtonBackToMenuFromGCPressed()
    {
    }

    /// <summary>
    /// Pushes the player prefs, then yields one frame.
    /// </summary>
    public virtual System.Collections.IEnumerator SendPlayerPrefs()
    {
        iCloudPrefsManager.SetPlayerPrefs();
        yield return null;
    }

    /// <summary>
    /// Flickers the chimney and always ends lit. The waits add up to 0.66 seconds of scaled time.
    /// It needs both chimney objects, which are set only when the level supplied them.
    /// </summary>
    protected System.Collections.IEnumerator BlinkLights()
    {
        ChangeChimneyState(true);
        yield return new WaitForSeconds(0.05f);
        ChangeChimneyState(false);
        yield return new WaitForSeconds(0.1f);
        ChangeChimneyState(true);
        yield return new WaitForSeconds(0.1f);
        ChangeChimneyState(false);
        yield return new WaitForSeconds(0.01f);
        ChangeChimneyState(true);
        yield return new WaitForSeconds(0.1f);
        ChangeChimneyState(false);
        yield return new WaitForSeconds(0.3f);
        ChangeChimneyState(true);
    }

    /// <summary>
    /// Keeps exactly one of the two chimney objects active.
    /// </summary>
    protected void ChangeChimneyState(bool on)
    {
        if (on)
        {
            gc.ChimneyON.SetActive(true);
            gc.ChimneyOFF.SetActive(false);
        }
        else
        {
            gc.ChimneyON.SetActive(false);
            gc.ChimneyOFF.SetActive(true);
        }
    }

    #endregion

    #region callbacks

    /// <summary>
    /// The PickedUp check makes repeat touches do nothing. The flag is set only after the drop
    /// component is disabled, the sound is played and the handler is notified.
    /// </summary>
    public virtual void OnPlayerCollectedGift(PlayerController pc, SantaGiftScript gift)
    {
        if (gift.PickedUp == false)
        {
            gift.ObjectDropComponent.enabled = false;
            AudioUtils.PlaySoundClip(gift.GetComponent<AudioSource>(), gift.SoundPickup);
            GamePlayController.Handler.OnPlayerTouchedGift(pc, gift);
            gift.PickedUp = true;
        }
    }

    /// <summary>
    /// A null player is ignored. A delivered gift returns to its main parent and is credited as a
    /// muffin, which works because SantaGiftScript converts to MuffinScript. Then the chimney
    /// handler runs and the carrier is cleared.
    /// </summary>
    public virtual void OnPlayerDeliveredGift(PlayerController pc, SantaGiftScript gift)
    {
        if (pc != null)
        {
            gift.transform.parent = gift.MainParent;
            GamePlayController.Handler.OnPlayerTouchedMuffin(pc, gift);
            GamePlayController.Handler.OnPlayerEnterChimney(pc);
            gift.Carrier = null;
        }
    }

    public virtual void OnChangePlayerSpawnPosition(int i, Vector3 position)
    {
    }

    /// <summary>
    /// Moves the current spawn point to the matching point of the next module. Both modules need a
    /// muffin spawn point at this index.
    /// </summary>
    public virtual void OnChangeMUffinSpawnPosition(int index, LevelModuleController instance, LevelModule nextModule, LevelModule currentModule)
    {
        instance.muffinSpawnPoints[index].transform.position = nextModule.muffinSpawnPoints[index].transform.position;
    }

    #endregion

    #endregion
}
