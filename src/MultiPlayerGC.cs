/*
 * Runs a two-player online versus round on top of the base game mode. A gameplay event on this
 * side is usually sent to the peer as a named message with string-encoded parameters, and the
 * matching RPC method is then called here with the same values. Incoming messages arrive at the
 * handlers ending in GC, which parse the byte payload and call that RPC on the static Instance.
 * Setup and restart steps wait on flag pairs (the peer's ready signal plus its acknowledgement)
 * that coroutines poll. The server side drives enemy spawning and timed muffin spawns, and
 * per-player muffin counts decide who survives a death and who wins each round.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using UnityEngine;

public class MultiPlayerGC : BaseGameMode
{
    private const float DIST_THRESHOLD = 3f;
    /// <summary>
    /// Multiplied by Time.deltaTime in OnPlayerTouchedMuffin and OnPlayerTouchedGift to get the
    /// squared-distance cutoff for two players touching a pickup together; at 60 fps that is 450 ×
    /// 0.0167 ≈ 7.5, so players closer than about 2.7 units count as together.
    /// </summary>
    private const float DIST_THRESHOLD_SQR = 450f;

    /// <summary>
    /// Set in Awake; every byte handler routes its parsed call through this reference rather than
    /// through the receiving object.
    /// </summary>
    public static MultiPlayerGC Instance;

    public System.Collections.Generic.List<PlayerController> playersThatAreReady = new System.Collections.Generic.List<PlayerController>();
    /// <summary>
    /// Filled in awaken order by OnPlayerHasAwaken and later sorted by PlayerID in SortPlayers, so
    /// that an index equals a PlayerID; every RPC that takes a player ID indexes this list
    /// directly, and several methods assume exactly two entries at indices 0 and 1.
    /// </summary>
    public System.Collections.Generic.List<PlayerController> playerControllers = new System.Collections.Generic.List<PlayerController>();
    /// <summary>
    /// Players added as they finish loading and removed when they die; the second entry triggers
    /// the finished-loading message to the peer.
    /// </summary>
    public System.Collections.Generic.List<PlayerController> loadedPlayers = new System.Collections.Generic.List<PlayerController>();

    /// <summary>
    /// Displayed and then post-incremented by ShowRoundNumber, so the first round shown is the
    /// starting value 0; a finished match sets it back to 1.
    /// </summary>
    protected int roundNumber;
    /// <summary>
    /// Experience of the local player only: 30 per muffin touched plus each killed enemy's
    /// XPPoints.
    /// </summary>
    protected int xpGathered;
    /// <summary>
    /// Count for the local player only; ComputeScore compares it with the remote player's entry in
    /// muffinsPerPlayer to decide the round.
    /// </summary>
    protected int muffinsGathered;
    protected float heightReached;
    /// <summary>
    /// Deaths in the current round; reset to 0 when players finish loading and when restart is
    /// pressed. A value above 0 means one player is already out, so the next death or a new leading
    /// count from the survivor ends the round.
    /// </summary>
    protected int deadPlayers;
    /// <summary>
    /// Per-player muffin counts for the round, covering both the local and the remote player; an
    /// entry is added for each player on awaken, so lookups throw KeyNotFoundException for a
    /// controller that never awoke here.
    /// </summary>
    protected System.Collections.Generic.Dictionary<PlayerController, int> muffinsPerPlayer = new System.Collections.Generic.Dictionary<PlayerController, int>();
    /// <summary>
    /// Highest per-player count in the round; a dying player below it loses at once, and a player
    /// reaching it wins the round in ComputeScore.
    /// </summary>
    protected int maxCollectedMuffins;
    /// <summary>
    /// Rounds won per player in the current match; cleared for both players once one reaches
    /// matchesNeededToWin.
    /// </summary>
    protected System.Collections.Generic.Dictionary<PlayerController, int> versusWins = new System.Collections.Generic.Dictionary<PlayerController, int>();
    protected int matchesNeededToWin = 3;
    // Spawning
    protected System.Collections.Generic.List<RadarDot> playerRadarDots = new System.Collections.Generic.List<RadarDot>();

    // Network lag counters
    protected MultiPlayerGC.NetworkLag networkLag = new MultiPlayerGC.NetworkLag(5);

    /// <summary>
    /// Set before a new ChangeGameSpeedCR starts so an older running one breaks out without
    /// restoring normal speed; the new coroutine clears it after its first frame.
    /// </summary>
    private bool gameSpeedChangingInterupted = false;
    /// <summary>
    /// Enemies may target either player, so both controllers are returned.
    /// </summary>
    public override System.Collections.Generic.List<PlayerController> EnemyTargets
    {
        get
        {
            return playerControllers;
        }
    }
    public override int XpGathered
    {
        get
        {
            return xpGathered;
        }
        set
        {
            xpGathered = value;
        }
    }
    public override int MuffinsGathered
    {
        get
        {
            return muffinsGathered;
        }
        set
        {
            muffinsGathered = value;
        }
    }
    public override float HeightReached
    {
        get
        {
            return heightReached;
        }
        set
        {
            heightReached = value;
        }
    }
    /// <summary>
    /// Adds both players' counts, for example 3 and 5 give 8; a controller missing from
    /// muffinsPerPlayer throws here.
    /// </summary>
    public override int MuffinsGatheredToChangeFormation
    {
        get
        {
            int sum = 0;
            foreach (PlayerController pc in playerControllers)
            {
                sum += muffinsPerPlayer[pc];
            }
            return sum;
        }
    }
    /// <summary>
    /// Milliseconds since the Unix epoch when the latest ping was sent.
    /// </summary>
    private double pingRequestTime = 0;
    /// <summary>
    /// Milliseconds since the Unix epoch when the latest echoed ping came back.
    /// </summary>
    private double pingResponseTime = 0;
    /// <summary>
    /// Most recent single round-trip sample in milliseconds, before averaging.
    /// </summary>
    private float lastNetworkLag = 0;
    /// <summary>
    /// Reused per enemy record in GetEnemiesVariables and cleared before each one.
    /// </summary>
    private List<object> enemyValues = new List<object>();
    /// <summary>
    /// Reused for the single player record in GetPlayerVariables and cleared before each write.
    /// </summary>
    private List<object> playerValues = new List<object>();
    /// <summary>
    /// Length in seconds of each frame-counting interval in Update.
    /// </summary>
    public float updateInterval = 0.5F;
    static float averageNetworkLag = 0;
    /// <summary>
    /// Read from prefs in Awake with a default of true; the side holding true spawns enemies,
    /// schedules muffin spawns and decides pickups when both players touch together.
    /// </summary>
    protected bool isOnlineMultiplayerServer = false;

    /// <summary>
    /// Captured in Awake from gc.playerController before CreatePlayer replaces that field with a
    /// live instance, so the remote player is always instantiated from the original prefab.
    /// </summary>
    PlayerController pcPrefab;

    /// <summary>
    /// Sync component of the remote player, stored by OnNetworkSyncScriptAwake; its SyncPosition is
    /// turned off during teleports and respawns so stale updates do not pull the player back, and
    /// turned on again once grounded.
    /// </summary>
    public NetworkPlayerSyncGC networkPlayerSyncGCForRemotePlayer;
    /// <summary>
    /// True only between ShowPerkSelectionMenu and the first restart press, so one press starts the
    /// restart handshake once.
    /// </summary>
    protected bool canPressTapToStart;

    /// <summary>
    /// Recreated on every GetEnemiesVariables call; the buffer is read before the stream is closed.
    /// </summary>
    MemoryStream enemyMemoryStream;
    JsonWriter enemyWritter;
    /// <summary>
    /// Set when at least one non-null active enemy was written, so an empty sync produces no
    /// message.
    /// </summary>
    private bool thereAreActiveEnemies;

    MemoryStream playerMemoryStream;
    JsonWriter playerWritter;

    /// <summary>
    /// Peer's loaded signal; WaitToLoadPlayersCoroutine needs both this and otherPlayerHasLoadedAck
    /// before clearing them.
    /// </summary>
    protected bool otherPlayerHasLoaded = false;
    /// <summary>
    /// Set when the peer reports it is ready for enemies, cleared by RestartLevel;
    /// ShouldNOTSpawnNewEnemies blocks spawning while it is false.
    /// </summary>
    bool readyToSpawnEnemies = false;

    /// <summary>
    /// Set when the peer asks to restart; paired with readyToRestartForRemotePlayerAck in
    /// WaitForRemotePlayerToBeReadyToRestart.
    /// </summary>
    protected bool readyToRestartForRemotePlayer = false;

    private bool instantiateRemotePlayer;
    private float accum;
    private int frames;
    private float timeleft;

	protected override void Awake ()
    {
        // base.Awake runs first and gc is only read after it, at the end of this method.
        base.Awake();
        Instance = this;
        // The pref decides once per scene load which side acts as server.
        isOnlineMultiplayerServer = PrefsWriter.GetValue<bool>("OnlineMultiplayerServer", true);
        if (isOnlineMultiplayerServer)
            DebugConsole.Log(GetType() + " isOnlineMultiplayer server true");
        else
            DebugConsole.Log(GetType() + " isOnlineMultiplayer server false");

        // Lag measuring runs for the whole life of this component.
        StartCoroutine(ComputeNetworkLag());
        // Taken before any player is created so it still refers to the prefab.
        pcPrefab = gc.playerController;
    }

    /// <summary>
    /// Waits 5 seconds, then pings once a second; the bad-connection icon shows when the averaged
    /// one-way lag reaches 0.2 s, i.e. an average round trip of 400 ms or more, and is left
    /// unchanged while the pause menu is open.
    /// </summary>
    protected IEnumerator ComputeNetworkLag()
    {
        yield return new WaitForSeconds(5);
        while (true)
        {
            PingRequest();
            if (!gc.InPauseMenu)
                gc.badConnectionIcon.gameObject.SetActive(networkLag.GetOneWayLagInSeconds() >= 0.2f);
            yield return new WaitForSeconds(1);
        }
    }
    public float LastNetworkLag
    {
        get
        {
            return lastNetworkLag;
        }
    }
    /// <summary>
    /// Returns the averaged one-way lag, half the mean round trip, in milliseconds despite the
    /// property name.
    /// </summary>
    public double AverageNetworkLag
    {
        get
        {
            return networkLag.GetOneWayLagInMiliseconds();
        }
    }
    /// <summary>
    /// Sends the current epoch time as text; the peer echoes it unchanged and Response subtracts it
    /// from its own clock, so only this device's clock is used and the peers need no clock
    /// agreement.
    /// </summary>
    public void PingRequest()
    {
        TimeSpan span = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0));
        pingRequestTime = span.TotalMilliseconds;
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("PingReceived", StringUtils.GetBytesFromString(pingRequestTime.ToString()));
    }
    /// <summary>
    /// Message entry point for the echoed ping; forwards to the live Instance.
    /// </summary>
    public void PingResponse(byte[] s)
    {
        Instance.Response(s);
    }
    /// <summary>
    /// Round trip equals now minus the echoed send time; for example sent at 1000.0 and back at
    /// 1180.0 gives 180 ms, which the window halves to 90 ms one-way once averaged.
    /// </summary>
    void Response(byte[] pingReqTime)
    {
        TimeSpan span=(DateTime.UtcNow-new DateTime(1970, 1, 1, 0, 0, 0));
        pingResponseTime=span.TotalMilliseconds;
        // The payload is the decimal text written by PingRequest; double.Parse throws on any other
        // content.
        lastNetworkLag=(float)(pingResponseTime-double.Parse(StringUtils.GetStringFromBytes(pingReqTime)));
        
        networkLag.Enqueue(lastNetworkLag);
    }

    /// <summary>
    /// Echoes the peer's timestamp back as-is so the peer can time its own round trip.
    /// </summary>
    public void PingReceived(byte[] s)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("PingResponse", s);
    }

    /// <summary>
    /// The index equals PlayerID only after SortPlayers; the local player is skipped because its
    /// own unlock code already added the character before calling this.
    /// </summary>
    [RPC]
    void LocalPlayerWithIDUnlockedNewCharRPC(int aID, int aChar)
    {
        PlayerController pcWithAC = playerControllers[aID];
        if (!pcWithAC.IsLocal)
        {
            pcWithAC.unlockedCharacters.Add((PlayerType.CharacterType)aChar);
        }
    }

    /// <summary>
    /// Rejects out-of-range indices such as the -1 OnCharacterLevelUpdate sends when no character
    /// matches, and skips the local player whose levels are set locally.
    /// </summary>
    [RPC]
    void SetCharacterLevelRPC(int aPlayerID, int aCharacterIndex, int aLevel)
    {
        PlayerController pc = playerControllers[aPlayerID];
        if (aCharacterIndex < pc.characters.Length && aCharacterIndex >= 0 && !pc.IsLocal)
        {
            pc.characters[aCharacterIndex].CharacterLevel = aLevel;
            // Weapon stats are refreshed right after the level change so damage follows the new
            // level.
            pc.characters[aCharacterIndex].UpdateWeaponStats();
        }
    }


    /// <summary>
    /// Both branches mark any running slowdown as interrupted before starting a new one; only the
    /// player who triggered it gets isLocal true, which toggles the perk button and speed trail.
    /// slowedDownByPerk is always true from here.
    /// </summary>
    [RPC]
    public void ChangeGameSpeedRPC(float slowdownTime, float enemySlowSpeed, int playerID)
    {

        if (playerID == gc.playerController.PlayerID)
        {
            gameSpeedChangingInterupted = true;
            StartCoroutine(ChangeGameSpeedCR(slowdownTime, enemySlowSpeed, true, true));
        }
        else
        {
            gameSpeedChangingInterupted = true;
            StartCoroutine(ChangeGameSpeedCR(slowdownTime, enemySlowSpeed, true, false));
        }
    }
    [RPC]
    public void UnicornShootAmmoRPC(Vector3 position)
    {
        // Acts on the remote player's controller, since only a local unicorn's shots are sent.
        RemotePlayerController.UnicornShootAmmo(position);
    }

    [RPC]
    public void CountDownAndStartGameRPC()
    {
        // Clears the resumed flag so the next pause needs a fresh resume from the peer before the
        // countdown can start again.
        GeneralPurposeVariables.OtherPlayerResumedGame = false;
        gc.StartCoroutine("CountDownAndStartGame");
    }

    [RPC]
    public void UpdateRemoteLevelStatusRPC(string level, int value)
    {
        RemotePrefs.UpdateLevelStatus(level, value);
    }

    [RPC]
    public void DiabloHasDied()
    {
        // The boss may not exist on this level, so it is checked before switching state.
        if (gc.Diablo)
        {
            gc.Diablo.SwitchState(LavaBoss.BossState.Die);
        }
    }

    [RPC]
    public void RestoreTimeScaleRPC()
    {
        RestoreTimeScale();
    }

    [RPC]
    public void OtherPlayerResumedGameRPC(int value)
    {
        // 1 means the peer resumed; any other value means it did not.
        GeneralPurposeVariables.OtherPlayerResumedGame = value == 1;
    }

    [RPC]
    public void EnemyInRageModeRPC(int enemyType, int poolIndex)
    {
        // Pools are indexed by enemy type, then pool index, matching the pair sent by
        // OnEnemyInRageMode.
        Instantiator.Instance.enemyPools[enemyType][poolIndex].IsInRageMode = true;
    }

    void SendPerkToPeers(string perk, int value)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("PerkUpdateGC", StringUtils.GetBytesFromParams(perk, value));
    }

    [RPC]
    public void PerkUpdateRPC(string perk, int value)
    {
        RemotePrefs.UpdatePerk(perk, value);
    }

    [RPC]
    public void CharacterLevelUpdateRPC(int playerType, int level)
    {
        RemotePrefs.UpdateCharacterLevel((PlayerType.CharacterType)playerType, level);
    }

    [RPC]
    public void StunRPC(int playerID)
    {
        PlayerController pc = playerControllers[playerID];
        // Dead players ignore stuns that arrive late.
        if (pc.Alive)
        {
            playerControllers[playerID].Stun();
        }
    }

    [RPC]
    public void PlayerChangeWeaponRPC(int newCharacterType, int playerID)
    {
        PlayerController pc = playerControllers[playerID];
        // A weapon change for a dead player is dropped.
        if (pc.Alive)
        {
            playerControllers[playerID].ChangeWeaponRPC(newCharacterType);
        }
    }

    [RPC]
    public void FreezeEnemyRPC(int enemyType, int enemyIndex, float frostLength, int playerID)
    {
        PlayerController pc = playerControllers[playerID];
        EnemyModel em = Instantiator.Instance.enemyPools[enemyType][enemyIndex];
        // Type 1 means a large enemy and gets the large cube; 0 and 2 get the small cube, matching
        // the encoding in OnFreezeEnemy. The owner's current character is cast to SnowMan, so it
        // must be that character when the message arrives.
        if (enemyType == 1)
        {
            ((SnowMan)pc.CurrentPlayerType).SpawnLargeIceCube(em, frostLength, pc);
        }
        else
        {
            ((SnowMan)pc.CurrentPlayerType).SpawnSmallIceCube(em, frostLength, pc);
        }
    }

    [RPC]
    public void SpawnIceWallRPC(Vector3 position, int charLvl, int pcID)
    {
        // The owner's current character is cast to SnowMan, the same requirement as
        // FreezeEnemyRPC.
        PlayerController pc = playerControllers[pcID];
        ((SnowMan)pc.CurrentPlayerType).SpawnIceWall(position, charLvl);
    }

    [RPC]
    public void PlayerBlinkBlinkRPC(int characterType, int playerID)
    {
        PlayerController pc = playerControllers[playerID];
        if (pc.Alive)
        {
            pc.StartCoroutine("BlinkBlink", (PlayerType.CharacterType)characterType);
        }
    }

    [RPC]
    public void DeactivateEnemyRPC(int enemyType, int poolIndex)
    {
        // Deactivated and also removed from the active list so SyncEnemies and
        // DeactivateAllEnemies stop seeing it.
        Instantiator.Instance.enemyPools[enemyType][poolIndex].SimpleDeactivate();
        Instantiator.Instance.activeEnemies.Remove(Instantiator.Instance.enemyPools[enemyType][poolIndex]);
    }

    [RPC]
    public void KillFallEnemyRPC(int enemyType, int poolIndex, int playerID, float damage, float direction, int weaponType)
    {
        // A kill for an enemy already inactive, for example after both sides reported it, only
        // logs a warning.
        if (Instantiator.Instance.enemyPools[enemyType][poolIndex].gameObject.activeInHierarchy)
        {
            // Rebuilds the attack from the sent fields so Die receives the same damage, direction
            // and weapon on both sides.
            WeaponTable.AttackInfo sendData = new WeaponTable.AttackInfo(damage, playerControllers[playerID], direction, (PlayerType.CharacterType)weaponType);
            Instantiator.Instance.enemyPools[enemyType][poolIndex].Die(sendData);
        }
        else
        {
            DebugMuffin.LogWarning(Instantiator.Instance.enemyPools[enemyType][poolIndex].name + " is deactivated but has received message to kill fall");
        }
    }

    [RPC]
    public void SpawnEnemyRPC(int enemyType, int enemyPoolIndex, int spawnPoint, int enemyMovementDirection, bool isAngry)
    {
        Instantiator.Instance.SpawnEnemySimple(enemyType, enemyPoolIndex, spawnPoint, enemyMovementDirection, isAngry);
    }

    /// <summary>
    /// The picked muffin is deactivated before the new one spawns; SpawnMuffinCR passes 0 as the
    /// muffin to deactivate.
    /// </summary>
    [RPC]
    public virtual void SpawnMuffinRPC(int muffinType, int muffinIndex, float x, float y, float z, int muffinToDeactivate)
    {
        // first deactivate the one that was picked
        Instantiator.Instance.DeactivateMuffin(muffinToDeactivate);

        Instantiator.Instance.SpawnMuffin(muffinType, muffinIndex, x, y, z);
    }

    /// <summary>
    /// Runs on both sides with the dying player's ID. A player behind maxCollectedMuffins loses the
    /// round at once; a player at or above it dies and waits while the other keeps playing. For
    /// example red 4, blue 6: red dying ends the round; blue dying first lets red continue, and red
    /// passing 6 later ends it through LocalPlayerWithIDCollectedMuffin.
    /// </summary>
    [RPC]
    protected virtual void PlayerDiedRPC(int aPlayerID)
    {
        PlayerController pc = playerControllers[aPlayerID];

        if (pc.IsLocal)
        {
            // Stops sending this player's state because it is no longer alive.
            StopCoroutine("SyncPlayers");
            gc.StopCoroutine("DisplayPerkButtonWhenSlowdownIsAvailableAgain");
            MuffinsGatheredWithoutEnemyKill = 0;

            // Started by name so it can be stopped by name; it waits one frame before sending.
            StartCoroutine("SendAchievements");
        }
        if (gc.ChristmasLevelLoaded)
        {
            pc.ShowSantaSack(false);
            ChangeChimneyState(false);
        }

        // Removed so a later load of this player can be counted again.
        loadedPlayers.Remove(pc);

        // if the player didn't catch up to the current highest muffin count, die
        if (muffinsPerPlayer[pc] < maxCollectedMuffins)
        {
            // The loser is deactivated on the peer as well as here, because DeactivatePlayerRPC
            // also clears Alive.
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("DeactivatePlayerGC", StringUtils.GetBytesFromString(aPlayerID.ToString()));
            DeactivatePlayerRPC(aPlayerID);

            // Every player's eggs and mines are detonated when the round ends.
            foreach (PlayerController playerController in playerControllers)
            {
                playerController.DetonateEggsAndMines();
            }
            ShowDeathScreen();
        }
        // survive.
        else
        {
            // check whether we already died
            if (deadPlayers > 0)
            {
                // A second death ends the round whatever the counts are.
                ShowDeathScreen();
            }
            else
            {
                // On the gift level the carried gift is parented to its carrier; if the first
                // pooled gift sits on the dying player, the server spawns a fresh first pickup.
                if (gc.ChristmasLevelLoaded && isOnlineMultiplayerServer && inst.muffinPools[0][0].transform.parent == pc.transform)
                {
                    StartCoroutine(SpawnFirstMuffin());
                }

                gc.textMultiplayerNotifications.gameObject.SetActive(true);
                if (!pc.IsLocal)
                {
                    GeneralPurposeVariables.OtherPlayerDied = true;
                    // Level 9 uses the gifts wording instead of the collect wording.
                    if (gc.LEVEL_ACTUALLY_LOADED == 9)
                        gc.textMultiplayerNotifications.SetText(Language.Instance.GetText("OPPONENT_DIED") + "\n" + Language.Instance.GetText("DELIVER_MORE_GIFTS_THAN_YOUR_OPPONENT"));
                    else
                        gc.textMultiplayerNotifications.SetText(Language.Instance.GetText("OPPONENT_DIED") + "\n" + Language.Instance.GetText("COLLECT_MORE_THAN_YOUR_OPPONENT"));
                }
                else
                {
                    // The surviving local player, still ahead, is locked in the pause view until
                    // the other player finishes.
                    gc.currCamera.EnterPauseMenu(true); // Lock racket here
                    gc.textMultiplayerNotifications.SetText(Language.Instance.GetText("WAITING_FOR_OPPONENT_TO_FINISH_ROUND"));
                }
            }
        }
        // Counted after the branches so the checks above see the number of deaths before this one.
        deadPlayers++;
        pc.Deactivate();
        pc.DetonateEggsAndMines();
    }

    /// <summary>
    /// Waits one frame so cached achievements are sent after the death handling above.
    /// </summary>
    private IEnumerator SendAchievements()
    {
        yield return null;
        AchievementManager.SendCachedAchivements();
    }

    [RPC]
    public void DeactivatePlayerRPC(int playerID) // called in non-local
    {
        // Only the local player stops its own outgoing sync.
        if (playerControllers[playerID].IsLocal)
        {
            StopCoroutine("SyncPlayers");
        }
        playerControllers[playerID].Deactivate();
        // Alive is cleared here because the caller may be a message rather than a normal death.
        playerControllers[playerID].Alive = false;
    }

    [RPC]
    public void ActivatePlayerRPC(int playerID)
    {
        // Spawn points are indexed by PlayerID.
        Vector3 spawnPosition = gc.playerSpawnPositions[playerID].position;
        playerControllers[playerID].SetPosition(spawnPosition);
        playerControllers[playerID].ActivateGO();
        // When every player object is active on this side, the peer is told; InitPlayers waits for
        // that signal through WaitToActivatePlayersCoroutine.
        bool allPlayersAreActive = true;
        foreach (PlayerController playerController in playerControllers)
        {
            if (!playerController.gameObject.activeInHierarchy)
            {
                allPlayersAreActive = false;
            }
        }
        if (allPlayersAreActive)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("OtherPlayerFinishedActivatingGC", new byte[1]);
        }
    }

    [RPC]
    public void EnemyChangedDirectionRPC(int enemyType, int poolIndex, int direction)
    {
        Instantiator.Instance.enemyPools[enemyType][poolIndex].ChangeDirectionLocal(direction);
    }

    /// <summary>
    /// Returns an IEnumerator, so callers wrap it in StartCoroutine. Position sync for the remote
    /// player is paused before the teleport and, through WaitToTouchGround, resumed once the player
    /// lands.
    /// </summary>
    [RPC]
    public IEnumerator RespawnAtPositionRPC(int playerID, Vector3 position)
    {
        PlayerController pc = playerControllers[playerID];

        if (networkPlayerSyncGCForRemotePlayer != null && !pc.IsLocal)
        {
            networkPlayerSyncGCForRemotePlayer.SyncPosition = false;
        }
        pc.XForm.position = position;
        if (!pc.IsLocal)
            yield return StartCoroutine(WaitToTouchGround(pc));
    }

    [RPC]
    public void GodModeTimerRPC(int playerID)
    {
        // Restarts the 1.5 second god mode window, so a second call extends it rather than
        // stacking.
        PlayerController pc = playerControllers[playerID];
        if (pc.Alive && pc.gameObject.activeInHierarchy)
        {
            pc.StopCoroutine("GodModeTimer");
            pc.StartCoroutine("GodModeTimer", 1.5f);
        }
    }

    [RPC]
    public void MineExplodedRPC(int playerID, int poolIndex)
    {
        playerControllers[playerID].DetonateMine(poolIndex);
    }

    [RPC]
    public void DiabloStartLaughingRPC()
    {
        gc.Diablo.StartLaughing();
    }

    /// <summary>
    /// Runs on both sides with identical values, so both show the same new muffin and character. A
    /// Bull keeps its form and stores the next character for later; any other character switches at
    /// once. Sound, score text, XP and unlock checks only happen for the local player.
    /// </summary>
    [RPC]
    protected virtual void PlayerTouchedMuffinRPC(int pID, int mID, float x, float y, float z, int newMID, int newCharacter)
    {
        PlayerController pc = playerControllers[pID];
        // The touched muffin comes from the first muffin pool by the index the toucher sent.
        MuffinScript ms = inst.muffinPools[0][mID];

        if (gc.Diablo)
        {
            gc.Diablo.OneMuffinWasPicked();
        }

        if (gc.ChristmasLevelLoaded)
        {
            pc.ShowSantaSack(false);
            ChangeChimneyState(false);
        }

        AudioUtils.PlaySoundClip(pc.AudioSource, pc.transformSound);

        // A Bull does not switch weapons here; the chosen character is stored as its previous type
        // instead.
        if (pc.CurrentPlayerType.PlayerCharacterType == PlayerType.CharacterType.Bull)
        {
            ((Bull)pc.CurrentPlayerType).PreviousPlayerCharacterType = (PlayerType.CharacterType)newCharacter;
            if (pc.IsLocal)
            {
                Instantiator.Instance.SpawnFloatingText(ms.transform.position + Vector3.up * 2f, Language.Instance.GetText("CHARACTER_NAME_" + newCharacter));
            }
        }
        else
        {
            pc.ChangeWeaponRPC(newCharacter);
        }

        if (pc.IsLocal)
        {
            if ((bool)pc.characters[newCharacter].soundAppear)
            {
                VoiceManager.PlayLadyTaunt(pc.AudioSource, pc.characters[newCharacter].soundAppear);
            }
        }

        if (pc.IsLocal)
        {
            Instantiator.Instance.SpawnScoreText(ms.transform.position, 30);
            // Checked before the count increment below, so it is true only for the very first
            // muffin of the round by either player.
            if (FirstMuffin())
            {
                AchievementManager.AchFirstMuffinVersusCheck();
            }
            // Matches the 30 shown by the score text above.
            xpGathered += 30;
            muffinsGathered++;
            iTweenExtensions.PunchScale(gc.inGameMuffinIcon, Vector3.one * 0.06f, 1f, 0f);
        }
        // The touched muffin's pool index is the one to deactivate, and newMID is the one to spawn
        // next at the sent position.
        LocalPlayerWithIDCollectedMuffin(0, newMID, x, y, z, ms.PoolIndex, pc.PlayerID);

        if (pc.IsLocal)
        {
            CheckIfUnlockOccured();
        }
    }

    [RPC]
    public void PlayerTurnEdgesRedForImmunityRPC(float injuryImmunityTime, int playerId)
    {
        PlayerController pc = playerControllers[playerId];
        if (pc.Alive)
        {
            pc.TurnEdgesRedForImmunity(injuryImmunityTime);
        }
    }

    [RPC]
    void RemotePlayerIsReadyToRestartRPC()
    {
        readyToRestartForRemotePlayer = true;
    }

    /// <summary>
    /// Runs on both sides. A living player sees the pause menu; a dead one only gets a waiting
    /// text. Time stops in every case, including when the pause menu is already open.
    /// </summary>
    [RPC]
    void PausePressedRPC()
    {
        if (!gc.InPauseMenu)
        {
            if (gc.playerController.Alive)
            {
                gc.musicManager.StopCoroutine("FadeGameplayMusic");
                gc.musicManager.StopMusic();
                gc.pauseMenuController.pauseCamera.enabled = true;
                gc.pauseMenuController.mainCameraGrayscaleEffect.enabled = true;
                gc.pauseMenuController.ShowPauseMenu(true);
                gc.StopCoroutine("RealTimePause");
                gc.ShowGamePlayGUI(false);
            }
            else
            {
                gc.textMultiplayerNotifications.SetText("WAITING_OTHER_TO_RESUME");
            }
        }
        Time.timeScale = 0;
    }

    [RPC]
    public void ThrowABallOnBossHeadRPC()
    {
        gc.Diablo.ThrowABallOnBossHead();
    }

    [RPC]
    public void SetRemotePrestigeModeRPC(int prestigeMode)
    {
        RemotePrefs.PrestigeMode = prestigeMode;
    }

    [RPC]
    public void ClearParticlesAndShowRPC()
    {
        foreach (PlayerController playerController in playerControllers)
        {
            playerController.ClearParticlesAndShow();
        }
    }

    [RPC]
    public void OtherPlayerFinishedLoadingRPC()
    {
        // Acknowledges so the sender's WaitToLoadPlayersCoroutine can pass its ack check.
        otherPlayerHasLoaded = true;
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("OtherPlayerFinishedLoadingAckGC", new byte[1]);
    }

    [RPC]
    public void OtherPlayerFinishedActivatingRPC()
    {
        // Acknowledges so the sender's WaitToActivatePlayersCoroutine can pass its ack check.
        GeneralPurposeVariables.OtherPlayerFinishedActivating = true;
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("OtherPlayerFinishedActivatingAckGC", new byte[1]);
    }

    /// <summary>
    /// Applies the six perk slots, 0 to 5, to each player: the local one from its own prefs and the
    /// remote one from values the peer sent earlier through PerkUpdateGC; a slot is active when its
    /// stored value is exactly 1.
    /// </summary>
    [RPC]
    void InitializePerksRPC()
    {
        foreach (PlayerController pc in playerControllers)
        {
            if (pc.IsLocal)
            {
                for (int i = 0; i < 6; i++)
                {
                    string perkKey = "PERK_" + i;
                    pc.SetPerkActive(i, prefsKeeper.GetValueCSPM<int>(perkKey, 0) == 1);
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    string perkKey = "PERK_" + i;
                    pc.SetPerkActive(i, RemotePrefs.GetPerkValue(perkKey) == 1);
                }
            }
        }
    }

    [RPC]
    public void InitPlayerRPC(int playerId)
    {
        PlayerController pc = playerControllers[playerId];
        // Only the remote player waits for the ground before its sync resumes.
        if (!pc.IsLocal)
        {
            StartCoroutine(WaitToTouchGroundInitPlayers(pc));
        }
        pc.ClearParticles();
        pc.ShowAndSpawn();
    }

    /// <summary>
    /// The sender ignores its own request; the other player gets an allow or deny prompt whose
    /// answers are OnAllowClicked and OnNotAllowClicked.
    /// </summary>
    [RPC]
    void RequestApprovalForChangingLevelRPC(int aID)
    {
        if (aID != gc.playerController.PlayerID)
        {
            gc.popUpSystem.AddPrestigeConfirmWithButtonsMessage(Language.Instance.GetText("ALLOW_QUESTION"), Language.Instance.GetText("OTHER_PLAYER_WANTS_TO_CHANGE_LEVEL"), OnAllowClicked, OnNotAllowClicked, gc.popUpSystem.popupWithDescriptionAndConfirmButtons, gc.soundPop);
            gc.popUpSystem.ShowAllMessages();
        }
    }

    /// <summary>
    /// The ID is that of the player who refused, so the refuser skips this and the requester hides
    /// its waiting status and sees the refusal.
    /// </summary>
    [RPC]
    void NotAllowLevelSelectRPC(int aID)
    {
        if (gc.playerController.PlayerID != aID)
        {
            gc.popUpSystem.HideStatusMessage();
            gc.popUpSystem.AddSimpleMessage(Language.Instance.GetText("NOT_APPROVED"), OnDisconnectPopUpHideOnClickClicked, gc.popUpSystem.popupSimple);
            gc.popUpSystem.ShowAllMessages();
        }
    }

    /// <summary>
    /// Adds this session's play time in minutes to the stored total for the level, keyed by level
    /// index minus one; for example 90 seconds since load adds 1.5. Perks and camera zoom are saved
    /// before the main menu loads.
    /// </summary>
    [RPC]
    void LoadLevelMainMenuRPC()
    {
        gc.popUpSystem.HidePopUpMessage();
        float oldTime = PrefsWriter.GetValue<float>("time" + (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1), 0);
        PrefsWriter.SetValue<float>("time" + (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1), (Time.timeSinceLevelLoad / 60f) + oldTime);
        gc.pauseMenuController.WritePerksToPrefs();
        if (gc.currCamera)
        {
            prefsKeeper.SetValueCSPM<float>("ZoomValue_" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, gc.currCamera.ZoomInPercent);
        }
        ApplicationTools.LoadLevelMainMenu(true);
    }

    /// <summary>
    /// The stars face left when the banana is left of the player, otherwise right, and the player
    /// is stunned; the looping spin sound is stopped first.
    /// </summary>
    [RPC]
    void OnBananaHitPlayerRPC(int aPID, int aBananaID)
    {
        PlayerController pc = playerControllers[aPID];
        // Projectiles are indexed inside the hit player's Monkey character by the banana's pool
        // index.
        BoomerangScript boomerangScript = pc.characters[(int)PlayerType.CharacterType.Monkey].weaponProjectiles[aBananaID].GetComponent<BoomerangScript>();
        AudioUtils.StopLoopingSound(boomerangScript.GetComponent<AudioSource>(), boomerangScript.spinSound);
        
        if (boomerangScript.transform.position.x - pc.XForm.position.x < 0)
            Instantiator.Instance.SpawnStarsHitEffect(pc.XForm.position + 1f * Vector3.up, true);
        else
            Instantiator.Instance.SpawnStarsHitEffect(pc.XForm.position + 1f * Vector3.up, false);
        pc.Stun();
    }

    [RPC]
    void OnPumpkinHitPlayerRPC(int aPID, int aPumpkinID)
    {
        PlayerController pc = playerControllers[aPID];
        // Projectiles are indexed inside the hit player's PumpKing character by the pumpkin's pool
        // index.
        Pumpkin pumpkinScript = pc.characters[(int)PlayerType.CharacterType.PumpKing].weaponProjectiles[aPumpkinID].GetComponent<Pumpkin>();
        
        // Same direction rule as the banana: a pumpkin to the left of the player gives true.
        if (pumpkinScript.transform.position.x - pc.XForm.position.x < 0)
            Instantiator.Instance.SpawnStarsHitEffect(pc.XForm.position + 1f * Vector3.up, true);
        else
            Instantiator.Instance.SpawnStarsHitEffect(pc.XForm.position + 1f * Vector3.up, false);
        pc.Stun();
    }

    [RPC]
    void PauseRemoteGameBecauseLocalPlayerUnlockedSomethingRPC(int aPlayerID)
    {
        // The player who unlocked something skips this, and a player already in the pause menu
        // gets no extra status.
        if (aPlayerID != gc.playerController.PlayerID && !gc.InPauseMenu)
        {
            gc.popUpSystem.ShowStatusMessage(Language.Instance.GetText("WAITING_FOR_OTHER_PLAYER_TO_ENJOY_HIS_NEW_UNLOCK"));
        }
    }

    [RPC]
    void ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpRPC(int aPlayerID)
    {
        if (aPlayerID != gc.playerController.PlayerID && !gc.InPauseMenu)
        {
            gc.popUpSystem.HideStatusMessage();
        }
    }

    [RPC]
    void HidePopUpRPC(int aPID)
    {
        // With the pause menu open, only the player who sent the hide request closes the window;
        // otherwise it closes on both sides.
        if (gc.popUpSystem.WindowCurrentlyShowing)
        {
            if (!gc.InPauseMenu || aPID ==gc.playerController.PlayerID)
            {
                gc.popUpSystem.WindowCurrentlyShowing.ClearAllEvents();
                iTween.ScaleTo(gc.popUpSystem.WindowCurrentlyShowing.gameObject, Vector3.zero, gc.popUpSystem.fadeTime, true, gc.popUpSystem.gameObject, "OnCompleteFadeOut");
            }
        }
    }

    [RPC]
    public void DeadFallRPC(int playerID)
    {
        // Only the remote copy is animated here; the local player runs its own death fall.
        PlayerController pc = playerControllers[playerID];
        if (!pc.IsLocal)
        {
            pc.Controllable = false;
            pc.AnimationPlayDie();
            if (networkPlayerSyncGCForRemotePlayer != null)
            {
                // Sync is stopped so position updates do not fight the fall animation.
                networkPlayerSyncGCForRemotePlayer.SyncPosition = false;
            }
            pc.StartCoroutine("DeadFall");
        }
    }
    [RPC]
    void ExplodeLavaBallRPC(int aType, int aIndex)
    {
        // Assumes the pooled entry is a lava ball; dead balls or balls without a fragment object
        // do not explode.
        EnemyLavaBall lavaBall = (EnemyLavaBall)Instantiator.Instance.enemyPools[aType][aIndex];
        if (!lavaBall.IsDead && lavaBall.fragmentsBouncer)
        {
            lavaBall.fragmentsBouncer.transform.position = lavaBall.XForm.position;
            lavaBall.fragmentsBouncer.transform.rotation = lavaBall.XForm.rotation;
            lavaBall.fragmentsBouncer.gameObject.SetActive(true);
            // Fragments inherit the ball's current velocity.
            lavaBall.fragmentsBouncer.ExplodeFragments(lavaBall.CharacterController.velocity);
        }
    }

    /// <summary>
    /// Stores the score for one player, then redraws both: red shows the local player, blue the
    /// remote one.
    /// </summary>
    [RPC]
    protected virtual void SetScoreRPC(int aPlayerID, int aScore)
    {
        versusWins[playerControllers[aPlayerID]] = aScore;
        gc.pauseMenuController.scorePlayerRed.SetText(versusWins[gc.playerController].ToString());
        gc.pauseMenuController.scorePlayerBlue.SetText(versusWins[RemotePlayerController].ToString());
    }

    public void PlayerChangeWeaponGC(byte[] bytes)
    {
        // Parameters arrive as strings in the order the sender gave to GetBytesFromParams, here
        // character type then player ID.
        string[] aParam = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.PlayerChangeWeaponRPC(int.Parse(aParam[0]), int.Parse(aParam[1]));
    }

    public void StunGC(byte[] bytes)
    {
        Instance.StunRPC(int.Parse(StringUtils.GetStringFromBytes(bytes)));
    }

    public void PerkUpdateGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.PerkUpdateRPC(buffer[0], int.Parse(buffer[1]));
    }

    public void GodModeTimerGC(byte[] bytes)
    {
        Instance.GodModeTimerRPC(int.Parse(StringUtils.GetStringFromBytes(bytes)));
    }

    public void EnemyInRageModeGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.EnemyInRageModeRPC(int.Parse(buffer[0]), int.Parse(buffer[1]));
    }

    public void RestoreTimeScaleGC(byte[] bytes)
    {
        Instance.RestoreTimeScaleRPC();
    }

    public void DiabloHasDiedGC(byte[] bytes)
    {
        Instance.DiabloHasDied();
    }

    public void UpdateRemoteLevelStatusGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.UpdateRemoteLevelStatusRPC(buffer[0], int.Parse(buffer[1]));
    }

    public void OtherPlayerResumedGameGC(byte[] bytes)
    {
        Instance.OtherPlayerResumedGameRPC(int.Parse(StringUtils.GetStringFromBytes(bytes)));
    }

    public void CountDownAndStartGameGC(byte[] bytes)
    {
        Instance.CountDownAndStartGameRPC();
    }

    public void UnicornShootAmmoGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        // Three floats in x, y, z order, as sent by OnUnicornShootAmmo.
        Vector3 position = new Vector3(float.Parse(buffer[0]), float.Parse(buffer[1]), float.Parse(buffer[2]));
        Instance.UnicornShootAmmoRPC(position);
    }

    public void CharacterLevelUpdateGC(byte[] data)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(data);
        Instance.CharacterLevelUpdateRPC(int.Parse(buffer[0]), int.Parse(buffer[1]));
    }

    public void SetRemotePrestigeModeGC(byte[] bytes)
    {
        Instance.SetRemotePrestigeModeRPC(int.Parse(StringUtils.GetStringFromBytes(bytes)));
    }

    public void InstantiatePlayerControllerGC(byte[] bytes)
    {
        Instance.InstantiatePlayerController(StringUtils.GetStringFromBytes(bytes));
    }

    public void PlayerDiedGC(byte[] bytes)
    {
        Instance.PlayerDiedRPC(int.Parse(StringUtils.GetStringFromBytes(bytes)));
    }

    public void KillFallEnemyGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.KillFallEnemyRPC(int.Parse(buffer[0]), int.Parse(buffer[1]), int.Parse(buffer[2]), float.Parse(buffer[3]), float.Parse(buffer[4]), int.Parse(buffer[5]));
    }

    public void RespawnAtPositionGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        // Element 0 is the player ID and elements 1 to 3 the position, as sent by
        // PlayerSurvivedFire, OnPlayerEnterPortal and OnPlayerEnterChimney.
        Vector3 position = new Vector3(float.Parse(buffer[1]), float.Parse(buffer[2]), float.Parse(buffer[3]));
        // Started as a coroutine because the RPC waits for the remote player to land.
        StartCoroutine(Instance.RespawnAtPositionRPC(int.Parse(buffer[0]), position));
    }

    public void MineExplodedGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.MineExplodedRPC(int.Parse(buffer[0]), int.Parse(buffer[1]));
    }

    public void FreezeEnemyGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.FreezeEnemyRPC(int.Parse(buffer[0]), int.Parse(buffer[1]), float.Parse(buffer[2]), int.Parse(buffer[3]));
    }

    public void SpawnIceWallGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Vector3 position = new Vector3(float.Parse(buffer[0]), float.Parse(buffer[1]), float.Parse(buffer[2]));
        Instance.SpawnIceWallRPC(position, int.Parse(buffer[3]), int.Parse(buffer[4]));
    }

    public void DiabloStartLaughingGC(byte[] bytes)
    {
        Instance.DiabloStartLaughingRPC();
    }

    public void DeadFallGC(byte[] bytes)
    {
        Instance.DeadFallRPC(int.Parse(StringUtils.GetStringFromBytes(bytes)));
    }

    public virtual void PlayerTouchedMuffinGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        // Seven values in the order PlayerTouchedMuffin sends them: player, touched muffin, x, y,
        // z, next muffin, new character.
        Instance.PlayerTouchedMuffinRPC(int.Parse(buffer[0]), int.Parse(buffer[1]), float.Parse(buffer[2]), float.Parse(buffer[3]), float.Parse(buffer[4]), int.Parse(buffer[5]), int.Parse(buffer[6]));
    }

    public void PlayerTurnEdgesRedForImmunityGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.PlayerTurnEdgesRedForImmunityRPC(float.Parse(buffer[0]), int.Parse(buffer[1]));
    }

    public void PausePressedGC(byte[] bytes)
    {
        Instance.PausePressedRPC();
    }

    public void HidePopUpGC(byte[] bytes)
    {
        Instance.HidePopUpRPC(int.Parse(StringUtils.GetStringFromBytes(bytes)));
    }

    public void OnBananaHitPlayerGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.OnBananaHitPlayerRPC(int.Parse(buffer[0]), int.Parse(buffer[1]));
    }

    public void OnPumpkinHitPlayerGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.OnPumpkinHitPlayerRPC(int.Parse(buffer[0]), int.Parse(buffer[1]));
    }

    public void ChangeGameSpeedGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.ChangeGameSpeedRPC(float.Parse(buffer[0]), float.Parse(buffer[1]), int.Parse(buffer[2]));
    }

    public void SpawnMuffinGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.SpawnMuffinRPC(int.Parse(buffer[0]), int.Parse(buffer[1]), float.Parse(buffer[2]), float.Parse(buffer[3]), float.Parse(buffer[4]), int.Parse(buffer[5]));
    }

    public void ThrowABallOnBossHeadGC(byte[] bytes)
    {
        Instance.ThrowABallOnBossHeadRPC();
    }

    public void ActivatePlayerGC(byte[] bytes)
    {
        int id = int.Parse(StringUtils.GetStringFromBytes(bytes));
        Instance.ActivatePlayerRPC(id);
    }

    public void OtherPlayerFinishedActivatingGC(byte[] bytes)
    {
        Instance.OtherPlayerFinishedActivatingRPC();
    }

    public void InitPlayerGC(byte[] bytes)
    {
        Instance.InitPlayerRPC(int.Parse(StringUtils.GetStringFromBytes(bytes)));
    }

    public void RequestApprovalForChangingLevelGC(byte[] bytes)
    {
        Instance.RequestApprovalForChangingLevelRPC(int.Parse(StringUtils.GetStringFromBytes(bytes)));
    }

    public void LoadLevelMainMenuGC(byte[] bytes)
    {
        Instance.LoadLevelMainMenuRPC();
    }

    public void ClearParticlesAndShowGC(byte[] bytes)
    {
        Instance.ClearParticlesAndShowRPC();
    }

    public void ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpGC(byte[] bytes)
    {
        Instance.ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpRPC(int.Parse(StringUtils.GetStringFromBytes(bytes)));
    }

    public void NotAllowLevelSelectGC(byte[] bytes)
    {
        Instance.NotAllowLevelSelectRPC(int.Parse(StringUtils.GetStringFromBytes(bytes)));
    }

    public void PauseRemoteGameBecauseLocalPlayerUnlockedSomethingGC(byte[] bytes)
    {
        Instance.PauseRemoteGameBecauseLocalPlayerUnlockedSomethingRPC(int.Parse(StringUtils.GetStringFromBytes(bytes)));
    }

    public void DeactivateEnemyGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.DeactivateEnemyRPC(int.Parse(buffer[0]), int.Parse(buffer[1]));
    }

    public void RemotePlayerIsReadyToRestartGC(byte[] bytes)
    {
        Instance.RemotePlayerIsReadyToRestartRPC();
        // Acknowledges each restart request; the sender keeps repeating until it sees this.
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("RemotePlayerIsReadyToRestartAckGC", new byte[1], false);
    }
    public void RemotePlayerIsReadyToRestartAckGC(byte[] bytes)
    {
        // Second half of the restart handshake checked by WaitForRemotePlayerToBeReadyToRestart.
        readyToRestartForRemotePlayerAck = true;
    }

    public void OtherLevelSetupReadyGC(byte[] bytes)
    {
        GeneralPurposeVariables.OtherLevelSetupReady = true;
        // Acknowledges so the peer's WaitToLoadLevel can pass its ack check.
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("OtherLevelSetupReadyAckGC", new byte[1]);
    }

    public void DeactivateEnemiesGC(byte[] bytes)
    {
        Instance.DeactivateAllEnemies();
    }

    public void OtherPlayerFinishedLoadingGC(byte[] bytes)
    {
        Instance.OtherPlayerFinishedLoadingRPC();
    }

    public void InitializePerksGC(byte[] bytes)
    {
        Instance.InitializePerksRPC();
    }
    public void LocalPlayerWithIDUnlockedNewCharGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.LocalPlayerWithIDUnlockedNewCharRPC(int.Parse(buffer[0]), int.Parse(buffer[1]));
    }

    public void SetCharacterLevelGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.SetCharacterLevelRPC(int.Parse(buffer[0]), int.Parse(buffer[1]), int.Parse(buffer[2]));
    }

    public void DeactivatePlayerGC(byte[] bytes)
    {
        Instance.DeactivatePlayerRPC(int.Parse(StringUtils.GetStringFromBytes(bytes)));
    }
    bool otherLevelSetupReadyAck = false;
    public void OtherLevelSetupReadyAckGC()
    {
        // Set when the peer acknowledges this side's level-setup message.
        otherLevelSetupReadyAck = true;
    }
    public void OtherPlayerReadyToSpawnEnemiesGC()
    {
        // Enables enemy spawning through ShouldNOTSpawnNewEnemies.
        readyToSpawnEnemies = true;
    }

    public void ExplodeLavaBallGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.ExplodeLavaBallRPC(int.Parse(buffer[0]), int.Parse(buffer[1]));
    }

    public void StartKillPlayerGC(byte[] bytes)
    {
        // Kills the remote player's copy after it fell through a hole on its own side.
        RemotePlayerController.StartKillPlayerRPC();
    }

    public void SetScoreGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        Instance.SetScoreRPC(int.Parse(buffer[0]), int.Parse(buffer[1]));
    }

    public void ApplicationPauseOrFocusGC(byte[] bytes)
    {
        // True means the peer paused or lost focus; false means it is back and the waiting status
        // is hidden.
        bool state = bool.Parse(StringUtils.GetStringFromBytes(bytes));
        if (state)
        {
            gc.popUpSystem.ShowStatusMessage(Language.Instance.GetText("WAITING_FOR_OTHER_PLAYER_TO_CONTINUE_PLAYING"));
        }
        else
        {
            gc.popUpSystem.HideStatusMessage();
        }
    }

    bool otherPlayerFinishActivatingAck = false;
    public void OtherPlayerFinishedActivatingAckGC(byte[] bytes)
    {
        otherPlayerFinishActivatingAck = true;
    }

    protected bool otherPlayerHasLoadedAck = false;
    public void OtherPlayerFinishedLoadingAckGC(byte[] bytes)
    {
        otherPlayerHasLoadedAck = true;
    }

    protected bool resetToInitialStateAckGC = false;

    /// <summary>
    /// Takes a string because the disconnect is sent with SendMessageToAllPeersWithString.
    /// </summary>
    public void DisconnectFromGameGC(string s)
    {
        gc.LoadingScreenObject.ShowErrorMessage(Language.Instance.GetText("OTHER_PLAYER_HAS_DISCONNECTED"), OnLoadMainMenu);
    }

    public void BackToMenuGC(byte[] bytes)
    {
        gc.popUpSystem.AddSimpleMessage(Language.Instance.GetText("PLAYER_DISCONNECTED") + "\n" + Language.Instance.GetText("BACK_TO_MAIN_MENU"), OnLoadMainMenu, gc.popUpSystem.popupSimple);
        gc.popUpSystem.ShowAllMessages();
    }
    public void DeactivatePortalsGC(byte[] bytes)
    {
        Instance.DeactivatePortals();
    }
    public void PlayerTouchedGiftGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        // Applied directly without the Instance redirect used by the other handlers.
        PlayerTouchedGiftRPC(int.Parse(buffer[0]), int.Parse(buffer[1]));
    }



    protected bool readyToRestartForRemotePlayerAck = false;
    public void OnLoadMainMenu(object sender, EventArgs args)
    {
        if (gc.LoadingScreenObject)
        {
            // The loading screen object is destroyed before the main menu loads.
            Destroy(gc.LoadingScreenObject.gameObject);
        }
        ApplicationTools.LoadLevelMainMenu(false);
    }

    #region PublicEvents

    /// <summary>
    /// The local player's sync component is destroyed, while the remote player's is kept with
    /// position sync off until loading finishes. Enemy sync components send updates only for
    /// enemies owned here. Sync components of the other two types are destroyed together with their
    /// NetworkView.
    /// </summary>
    public override void OnNetworkSyncScriptAwake(MonoBehaviour networkSync)
    {
        {
            if (networkSync is NetworkPlayerSyncGC)
            {
                NetworkPlayerSyncGC aSyncPlayer = (NetworkPlayerSyncGC)networkSync;
                if (aSyncPlayer.PC.IsLocal)
                {
                    Destroy(aSyncPlayer);
                }
                else
                {
                    networkPlayerSyncGCForRemotePlayer = aSyncPlayer;
                    networkPlayerSyncGCForRemotePlayer.SyncPosition = false;
                    aSyncPlayer.name += "(Remote)";
                }
            }
            else if (networkSync is NetworkEnemySyncGC)
            {
                NetworkEnemySyncGC aSyncEnemy = (NetworkEnemySyncGC)networkSync;

                if (aSyncEnemy.EnemyModel.IsLocal)
                {
                    aSyncEnemy.SendUpdates = true;
                }
                else
                {
                    aSyncEnemy.name += "(Remote)";
                    aSyncEnemy.SendUpdates = false;
                }
            }
            else if (networkSync is NetworkPlayerSync || networkSync is NetworkEnemySync)
            {
                Destroy(networkSync);
                Destroy(networkSync.GetComponent<NetworkView>());
            }
        }
    }
    public override void OnCharacterUpgradeMenuPressed(PauseMenuController pauseMenuController)
    {
        pauseMenuController.ShowCharacterUpgradeMenu(true);
        pauseMenuController.HidePerkSelectionMenu();
        pauseMenuController.ShowPauseMenu(false);
        pauseMenuController.scrollListCamera.gameObject.SetActive(true);
    }

    /// <summary>
    /// Sends first, then applies here, the pattern used by most events below so both sides make the
    /// same change.
    /// </summary>
    public override void OnPlayerChangeWeapon(int newCharacterType, int playerID)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("PlayerChangeWeaponGC", StringUtils.GetBytesFromParams(newCharacterType, playerID));
        PlayerChangeWeaponRPC(newCharacterType, playerID);
    }

    public override void OnPlayerStun(int playerID)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("StunGC", StringUtils.GetBytesFromString(playerID.ToString()));
        StunRPC(playerID);
    }

    /// <summary>
    /// The peer gets the disconnect notice and this side shows the same error screen.
    /// </summary>
    public override void OnButtonForceDisconnectInLoadingScreedPressed(object sender, EventArgs ea)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithString("DisconnectFromGameGC", String.Empty);
        DisconnectFromGameGC(string.Empty);
    }

    /// <summary>
    /// Stores the perk through the base class, then sends it so the peer's RemotePrefs stays
    /// current.
    /// </summary>
    public override void OnWritePerksToPrefs(string perk, int value)
    {
        base.OnWritePerksToPrefs(perk, value);
        SendPerkToPeers(perk, value);
    }

    public override void OnGodModeTimer(PlayerController player)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("GodModeTimerGC", StringUtils.GetBytesFromString(player.PlayerID.ToString()));
        GodModeTimerRPC(player.PlayerID);
    }

    public override void OnEnemyInRageMode(int enemyType, int poolIndex)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("EnemyInRageModeGC", StringUtils.GetBytesFromParams(enemyType, poolIndex));
        EnemyInRageModeRPC(enemyType, poolIndex);
    }

    public override void OnRestoreTimeScale()
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("RestoreTimeScaleGC", new byte[1]);
        RestoreTimeScaleRPC();
    }

    public override void OnDiabloHasDied()
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("DiabloHasDiedGC", new byte[1]);
        DiabloHasDied();
    }

    public override void OnUpdateRemoteLevelStatus(string level, int value)
    {
        // Only sends; the local unlock was already stored by the caller.
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("UpdateRemoteLevelStatusGC", StringUtils.GetBytesFromParams(level, value));
    }

    /// <summary>
    /// Tells the peer this side resumed. If the opponent is dead, the countdown starts here alone.
    /// If the peer already resumed, both start the countdown; otherwise this side waits and the
    /// peer starts both countdowns when it resumes and sees this side's flag.
    /// </summary>
    public override void OnResumeGamePrepare()
    {
        // value 1 = regular resume - regular resume sends value 1 so when the other players wants to know if the other player resumed, it sends value 1 and we know it did
        ResumeGamePlay(1);
        if (GeneralPurposeVariables.OtherPlayerDied)
        {
            gc.StartCoroutine("CountDownAndStartGame");
        }
        else
        {
            if (GeneralPurposeVariables.OtherPlayerResumedGame)
            {
                TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("CountDownAndStartGameGC", new byte[1]);
                CountDownAndStartGameRPC();
            }
            else
            {
                gc.ShowWaitingMessage();
            }
        }
    }

    public override void OnUnicornShootAmmo(Unicorn unicorn, Vector3 position)
    {
        // Only the owner's side fires and sends the shot; the peer replays it on its remote
        // player.
        if (unicorn.Owner.IsLocal)
        {
            base.OnUnicornShootAmmo(unicorn, position);
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("UnicornShootAmmoGC", StringUtils.GetBytesFromParams(position.x, position.y, position.z));
        }
    }

    public override void OnCharacterLevelUpdate(int playerType, int level)
    {
        base.OnCharacterLevelUpdate(playerType, level);
        SendCharacterLevelToPeers(playerType, level);
        // Finds the index in the local characters array whose type matches; it stays -1 when none
        // matches, which SetCharacterLevelRPC rejects.
        int characterIndex = -1;
        for (int i = 0; i < gc.playerController.characters.Length; i++)
        {
            if (playerType == (int)gc.playerController.characters[i].PlayerCharacterType)
            {
                characterIndex = i;
                break;
            }

        }
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SetCharacterLevelGC", StringUtils.GetBytesFromParams(gc.playerController.PlayerID, characterIndex, level));
        // The direct call changes nothing on this side because SetCharacterLevelRPC skips the
        // local player; the peer applies the level to its remote copy.
        SetCharacterLevelRPC(gc.playerController.PlayerID, characterIndex, level);
    }

    public override void OnLavaBossKilled()
    {
        gc.popUpSystem.AddSimpleMessage(Language.Instance.GetText("STORY_END_TEXT"), OnStoryEndPopupDismissed, gc.popUpSystem.popupSimple);
        gc.popUpSystem.ShowAllMessages();
    }

    public override void OnMuffinFallThroughHole(MuffinScript muffinScript)
    {
        DebugMuffin.LogError("a muffin felt into the pit");
        // Only the server handles it, counting it as a touch by the remote player so the muffin is
        // replaced on both sides.
        if (isOnlineMultiplayerServer)
        {
            PlayerTouchedMuffin(muffinScript, RemotePlayerController);
        }
    }

    public override void OnFinishedUpdatingXPBar(PauseMenuController pauseMenuController, int displayPlayerLevel)
    {
    }

    public override void OnPlayerDied(PlayerController aPC)
    {
        // Only the dying player's own side reports a death, which prevents a double count in
        // deadPlayers.
        if (aPC.IsLocal)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("PlayerDiedGC", StringUtils.GetBytesFromString(aPC.PlayerID.ToString()));
            PlayerDiedRPC(aPC.PlayerID); // call it directly
        }
    }

    public override void OnEnemyDeactivated(EnemyModel enemyModel)
    {
        // Both sides deactivate the same pooled enemy by type and index.
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("DeactivateEnemyGC", StringUtils.GetBytesFromParams(enemyModel.EnemyType(), enemyModel.PoolIndex));
        DeactivateEnemyRPC(enemyModel.EnemyType(), enemyModel.PoolIndex);
    }

    public override void OnEnemyReceivedFatalDamage(EnemyModel enemyModel, WeaponTable.AttackInfo sendData)
    {
        // Sends the attack fields so the peer can rebuild the same AttackInfo.
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("KillFallEnemyGC", StringUtils.GetBytesFromParams(enemyModel.EnemyType(), enemyModel.PoolIndex, sendData.weaponOwner.PlayerID, sendData.damage, sendData.direction, (int)sendData.weaponType));
        KillFallEnemyRPC(enemyModel.EnemyType(), enemyModel.PoolIndex, sendData.weaponOwner.PlayerID, sendData.damage, sendData.direction, (int)sendData.weaponType);
    }

    public override void OnEnemyHitCollider(EnemyModel enemyModel, int newDir)
    {
        // Direction changes are applied here only, with no message.
        if (enemyModel.gameObject.activeInHierarchy)
            enemyModel.ChangeDirectionLocal(newDir);
    }
    public override void OnInstantiatorSpawnedEnemy(int enemyType, int enemyPoolIndex, int spawnPointIndex, bool angryEnemy)
    {
        // Normal case - spawn the enemy that the current player spawned locally
        if (isOnlineMultiplayerServer)
        {
            SpawnEnemyCR(spawnPointIndex, enemyType, enemyPoolIndex, angryEnemy);
        }
    }

    public override void OnPlayerControllerSurvivedFire(PlayerController aPlayerController, Vector3 respawnPosition)
    {
        StartCoroutine(PlayerSurvivedFire(aPlayerController, respawnPosition));
    }

    public override void OnMineExploded(PlayerController ownerID, int poolIndex)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("MineExplodedGC", StringUtils.GetBytesFromParams(ownerID.PlayerID, poolIndex));
        MineExplodedRPC(ownerID.PlayerID, poolIndex);
    }

    public override void OnFreezeEnemy(EnemyModel enemy, float frostLength, PlayerController owner)
    {
        // Encoded as 1 for large, 0 for small and 2 for flying, matching FreezeEnemyRPC; any other
        // enemy kind sends 0 without spawning a cube here.
        int enemyType = 0;
        if (owner.IsLocal)
        {
            if (enemy is EnemyLarge)
            {
                ((SnowMan)owner.CurrentPlayerType).SpawnLargeIceCube(enemy, frostLength, owner);
                enemyType = 1;
            }
            else if (enemy is EnemySmall)
            {
                ((SnowMan)owner.CurrentPlayerType).SpawnSmallIceCube(enemy, frostLength, owner);
                enemyType = 0;
            }
            else if (enemy is EnemyFlying)
            {
                ((SnowMan)owner.CurrentPlayerType).SpawnSmallIceCube(enemy, frostLength, owner);
                enemyType = 2;
            }
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("FreezeEnemyGC", StringUtils.GetBytesFromParams(enemyType, enemy.PoolIndex, frostLength, owner.PlayerID));
        }
    }

    public override void OnSpawnIceWall(Vector3 position, int characterLvl, PlayerController owner)
    {
        if (owner.IsLocal)
        {
            ((SnowMan)owner.CurrentPlayerType).SpawnIceWall(position, characterLvl);
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SpawnIceWallGC", StringUtils.GetBytesFromParams(position.x, position.y, position.z, characterLvl, owner.PlayerID));
        }
    }

    public override void OnPlayerHitByEnemy(EnemyModel aEnemy, PlayerController aPC)
    {
        // Only the hit player's own side handles the hit and its effects.
        if (aPC.IsLocal)
        {
            if (gc.Diablo)
            {
                TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("DiabloStartLaughingGC", new byte[1]);
                DiabloStartLaughingRPC(); // uses diablo from gc
            }
            if (aEnemy.Anim)
            {
                // The hit animation is rewound so it plays from the start even if it is already
                // playing.
                aEnemy.Anim["HitPlayer"].time = 0f;
                aEnemy.Anim.Play("HitPlayer");
            }
            aPC.TouchedByEnemy(aEnemy);
        }
    }
    void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Unity calls this on pause and resume; the pause state is sent so the peer can show or hide
    /// its waiting message.
    /// </summary>
    IEnumerator OnApplicationPause(bool pause)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("ApplicationPauseOrFocusGC", StringUtils.GetBytesFromParams(pause));
        yield return null;
    }

    IEnumerator OnApplicationFocus(bool focus)
    {
        // Focus is inverted so losing focus is sent as paused true.
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("ApplicationPauseOrFocusGC", StringUtils.GetBytesFromParams(!focus));
        yield return null;
    }

    public override void OnChangeRoleButtonPressed(PlayerController aPC)
    {
        // Dead players cannot change role; the change is applied locally without a message.
        if (aPC.Alive)
        {
            AudioUtils.PlaySoundClip(aPC.AudioSource, aPC.transformSound);
            PlayerType.CharacterType newCharType = GetNewRandomCharacterType(aPC);
            if (gc.ChristmasLevelLoaded)
            {
                aPC.ShowSantaSack(false);
            }
            if (aPC.CurrentPlayerType.PlayerCharacterType == PlayerType.CharacterType.Bull)
            {
                ((Bull)aPC.CurrentPlayerType).PreviousPlayerCharacterType = newCharType;
            }
            else
            {
                aPC.ChangeWeaponLocal(newCharType);
            }

            if ((bool)aPC.characters[(int)newCharType].soundAppear)
            {
                VoiceManager.PlayLadyTaunt(aPC.AudioSource, aPC.characters[(int)newCharType].soundAppear);
            }
        }
    }
    /// <summary>
    /// When both players are within the cutoff, for example at 60 fps a squared distance of 5 is
    /// under 7.5, only the server decides the pickup so both clients do not claim it; otherwise
    /// only the toucher's own side decides it.
    /// </summary>
    public override void OnPlayerTouchedMuffin(PlayerController aPC, MuffinScript aMuffin)
    {
        float distSqr = (playerControllers[0].XForm.position - playerControllers[1].XForm.position).sqrMagnitude;
        //We have a threshold defining whether players are too close together
        //Then it doesn't matter which of the two touched the muffin, but we should
        //still pick the object on this client.
        if (distSqr <= DIST_THRESHOLD_SQR * Time.deltaTime)
        {
            if (isOnlineMultiplayerServer)
            {
                PlayerTouchedMuffin(aMuffin, aPC);
            }
        }
        else if (aPC.IsLocal)
        {
            PlayerTouchedMuffin(aMuffin, aPC);
        }
    }

    /// <summary>
    /// Hides the muffin at once, then picks the next spawn position, the next pooled muffin and the
    /// new character here, sends them and applies the same values locally so both sides agree.
    /// </summary>
    protected virtual void PlayerTouchedMuffin(MuffinScript aMuffin, PlayerController aPC)
    {
        aMuffin.gameObject.SetActive(false);
        Vector3 validSpawnPosition = GetValidMuffinSpawnPosition();
        int newPlayerCharacter = (int)GetNewRandomCharacterType(aPC);
        int newMuffinToActivate = inst.muffinPools[0].GetNextObject().PoolIndex;
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("PlayerTouchedMuffinGC", StringUtils.GetBytesFromParams(aPC.PlayerID, aMuffin.PoolIndex, validSpawnPosition.x, validSpawnPosition.y, validSpawnPosition.z, newMuffinToActivate, newPlayerCharacter));
        PlayerTouchedMuffinRPC(aPC.PlayerID, aMuffin.PoolIndex, validSpawnPosition.x, validSpawnPosition.y, validSpawnPosition.z, newMuffinToActivate, newPlayerCharacter);
    }

    public override void OnPlayerTurnEdgesRedForImmunity(float injuryImmunityTime, int playerId)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("PlayerTurnEdgesRedForImmunityGC", StringUtils.GetBytesFromParams(injuryImmunityTime, playerId));
        PlayerTurnEdgesRedForImmunityRPC(injuryImmunityTime, playerId);
    }

    public override void OnButtonRestartPressed()
    {
        // A press is only taken once per death screen.
        if (canPressTapToStart)
        {
            canPressTapToStart = false;
            deadPlayers = 0;
            // The server pushes both scores so the client's display matches before restarting.
            if (isOnlineMultiplayerServer)
            {
                foreach (PlayerController pc in playerControllers)
                {
                    TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SetScoreGC", StringUtils.GetBytesFromParams(pc.PlayerID, versusWins[pc]));
                }
            }
            // Stopped before starting so a second run never overlaps.
            StopCoroutine("WaitForRemotePlayerToBeReadyToRestart");
            StartCoroutine("WaitForRemotePlayerToBeReadyToRestart");
        }
    }
    public override void OnPlayerFallThroughHole(PlayerController aPlayerController, Vector3 respawnPosition)
    {
        if (aPlayerController.IsLocal)
        {
            // The honey perk turns a fall into a respawn at the given position.
            if (aPlayerController.ActivePerk[(int)GConst.Perk.Honey])
            {
                OnPlayerControllerSurvivedFire(aPlayerController, respawnPosition);
            }
            else
            {
                AchievementManager.AchFeltInFireCheck(  1);
                // The peer kills this player's remote copy while the local one starts its own
                // kill.
                TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("StartKillPlayerGC", new byte[1]);
                aPlayerController.StartKillPlayerRPC();
            }
        }
    }

    public override void OnEnemyKilled(bool mustDeactivate, PlayerController pc, EnemyModel aEnemy)
    {
        // XP, kill counts and score text only count kills by the local player.
        if (pc.IsLocal)
        {
            xpGathered += aEnemy.XPPoints;
            Instantiator.Instance.SpawnScoreText(aEnemy.XForm.position, aEnemy.XPPoints);
            MuffinsGatheredWithoutEnemyKill = 0;
            gc.playerController.CurrentPlayerType.STATS_KILL_COUNT++;
            KillCount++;
        } 
    }

    public override void OnPlayerShootHeavyWeapon(PlayerController aPlayer, Vector2 shakeData)
    {
        if (aPlayer.IsLocal)
        {
            gc.currCamera.StartShaker(shakeData);
        }
    }

    public override void OnShakeCameraVertical(PlayerController aPlayer, Vector2 shakeData)
    {
        if (aPlayer.IsLocal)
        {
            gc.currCamera.StartShaker(shakeData);
        }
    }

    public override void OnEnemyFallThroughHole(EnemyModel aEnemy)
    {
        if (aEnemy.IsLocal)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("DeactivateEnemyGC", StringUtils.GetBytesFromParams(aEnemy.EnemyType(), aEnemy.PoolIndex));
            DeactivateEnemyRPC(aEnemy.EnemyType(), aEnemy.PoolIndex);
            if (aEnemy is EnemyLavaBall)
            {
                // A fallen lava ball hits the boss while at most one player is dead and the boss
                // exists.
                if (deadPlayers <= 1 && gc.Diablo)
                {
                    TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("ThrowABallOnBossHeadGC", new byte[1]);
                    ThrowABallOnBossHeadRPC();
                }
            }
            else
            {
                // Other enemies respawn at once as angry, at a random spawn index from -1 to 1,
                // since the integer Range excludes its upper bound.
                GamePlayController.Handler.OnInstantiatorSpawnedEnemy(aEnemy.EnemyType(), aEnemy.PoolIndex, UnityEngine.Random.Range(-1, 2), true);
            }
        }
    }

    public override void OnLevelSetupReady(LevelSetUp aLevelSetUp)
    {
        base.OnLevelSetupReady(aLevelSetUp);

        // When both layouts exist the hard one is destroyed and the easy one shown.
        if (aLevelSetUp.easyLevelLayout && aLevelSetUp.hardLevelLayout)
        {
            Destroy(aLevelSetUp.hardLevelLayout);
            aLevelSetUp.easyLevelLayout.SetActive(true);
        }
        // The peer needs the prestige mode before players are set up.
        SendPrestigeMode(prefsKeeper.PlayerMode);
        StartCoroutine(InitialWaitForPlayersToInitialize());
        UpdateInGameMuffinCount();
    }

    public override void OnButtonPausePressed(object sender, System.EventArgs ea)
    {
        // Only a living player outside the pause menu can pause both sides.
        if (!gc.InPauseMenu && gc.playerController.Alive)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("PausePressedGC", new byte[1]);
            PausePressedRPC();
        }
    }

    public override void OnPlayerHasAwaken(PlayerController aPlayerController)
    {
        // Dictionary.Add throws if the same controller awakens twice.
        playerControllers.Add(aPlayerController);
        versusWins.Add(aPlayerController, 0);
        muffinsPerPlayer.Add(aPlayerController, 0);
    }

    public override void OnPlayerHasLoaded(PlayerController aPlayerController)
    {
        aPlayerController.blobAura.gameObject.SetActive(true);
        loadedPlayers.Add(aPlayerController);
        // When the second player finishes loading, the radar dot templates are destroyed and the
        // peer is told.
        if (loadedPlayers.Count > 1)
        {
            if (gc.playerRadarDotTransform)
            {
                Destroy(gc.playerRadarDotTransform.gameObject);
                Destroy(gc.playerRadarDotTransform.gameObject);
                Destroy(gc.enemyLargeRadarDotTransform.gameObject);
                Destroy(gc.enemyRadarDotTransform.gameObject);
                Destroy(gc.muffinRadarDotTransform.gameObject);
            }
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("OtherPlayerFinishedLoadingGC", new byte[1]);
        }
    }

    public override void OnButtonForceDisconnectPressed(object sender, EventArgs ea)
    {
        gc.popUpSystem.HideStatusMessage();
        gc.popUpSystem.HidePopUpMessage();
        Disconnect();
    }



    public override void OnHidePopUpMessage(PopUpSystem popUpSystem)
    {
        // Only sent while a message is actually showing.
        if (popUpSystem.ShowingMessage)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("HidePopUpGC", StringUtils.GetBytesFromString(gc.playerController.PlayerID.ToString()));
            HidePopUpRPC(gc.playerController.PlayerID);
        }
    }
    public override void OnDeadFall(int playerId)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("DeadFallGC", StringUtils.GetBytesFromString(playerId.ToString()));
        DeadFallRPC(playerId);
    }

    public override void OnbuttonQuitYesPressed(object sender, EventArgs ea)
    {
        gc.popUpSystem.HidePopUpMessage();

        // Play time is stored only when stats debugging is on.
        if (DebugMuffin.StatsDebugEnabled())
        {
            float oldTime = PrefsWriter.GetValue<float>("time" + (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1), 0);
            PrefsWriter.SetValue<float>("time" + (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1), (Time.timeSinceLevelLoad / 60f) + oldTime);
        }
        gc.pauseMenuController.WritePerksToPrefs(); 
        Disconnect();
        if (gc.currCamera)
        {
            prefsKeeper.SetValueCSPM<float>("ZoomValue_" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, gc.currCamera.ZoomInPercent);
        }
        // Removes this component and its NetworkView before loading the main menu.
        RemoveSelfAsComponent();
        ApplicationTools.LoadLevelMainMenu(false);
    }

    public override void OnFlyEnabled(EnemyFlying enemyFlying)
    {
        // Only the owning side runs the flying logic; the peer follows through enemy sync.
        if (enemyFlying.IsLocal)
        {
            enemyFlying.StartCoroutine(enemyFlying.UpdateCR());
        }
    }

    public override void OnBananaHitPlayer(PlayerController playerController, BoomerangScript boomerangScript)
    {
        // Reported by the side where the hit player is the remote copy.
        if (!playerController.IsLocal)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("OnBananaHitPlayerGC", StringUtils.GetBytesFromParams(playerController.PlayerID, boomerangScript.PoolIndex));
            OnBananaHitPlayerRPC(playerController.PlayerID, boomerangScript.PoolIndex);
        }
    }

    public override void OnPumkinHitPlayer(PlayerController playerController, Pumpkin pumpkinScript)
    {
        if (!playerController.IsLocal)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("OnPumpkinHitPlayerGC", StringUtils.GetBytesFromParams(playerController.PlayerID, pumpkinScript.PoolIndex));
            OnPumpkinHitPlayerRPC(playerController.PlayerID, pumpkinScript.PoolIndex);
        }
    }

    public override void OnPumpkinHitCollider(Pumpkin pumpkin, float p)
    {
        pumpkin.ChangeDirectionLocal(p);
    }

    public override IEnumerator OnBlinkOneRound(Bull bull, float blinkLength)
    {
        if (bull.Owner.IsLocal)
        {
            // Only the owner's side runs the blink.
            yield return bull.StartCoroutine(bull.BlinkOneRoundSimple(blinkLength));
        }
    }

	public override bool ShouldNOTSpawnNewEnemies ()
	{
		// No enemies spawn while any player object is inactive or before the peer has reported it
		// is ready.
		foreach(PlayerController pc in playerControllers)
		{
			if(!pc.gameObject.activeInHierarchy)
			{
				return true;
			}
		}
		return !readyToSpawnEnemies;
	}

    public override void OnLavaBallExplode(EnemyLavaBall enemyLavaBall)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("ExplodeLavaBallGC", StringUtils.GetBytesFromParams(enemyLavaBall.EnemyType(), enemyLavaBall.PoolIndex));
        ExplodeLavaBallRPC(enemyLavaBall.EnemyType(), enemyLavaBall.PoolIndex);
    }

    public override void OnButtonBackToMenuFromGCPressed()
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("BackToMenuGC", new byte[1]);
        BackToMenuGC(new byte[1]);
    }

    public override void OnUpdateRageProgressBar(float value, Bull aBull)
    {
        // Only the local Bull drives the on-screen rage bar.
        if (aBull.Owner.IsLocal)
        {
            gc.RageProgressBar.UpdateProgressBar(value);
        }
    }

    public override void OnSetPrestigeMode(PlayerController pc)
    {
        // The remote player takes the level the peer sent through SetRemotePrestigeModeGC.
        if (!pc.IsLocal)
        {
            pc.PrestigeModeLevel = RemotePrefs.PrestigeMode;
        }
        else
        {
            pc.PrestigeModeLevel = prefsKeeper.PlayerMode;
        }
    }


    #endregion

    protected override void InitializeGamePlayController(LevelSetUp aLevelSetUp)
    {
        base.InitializeGamePlayController(aLevelSetUp);
        if (aLevelSetUp.ropeOverPit)
        {
            // The rope over the pit is hidden in versus.
            aLevelSetUp.ropeOverPit.gameObject.SetActive(false);
        }
    }

    public override void SpawnLevelModule()
    {
        DebugMuffin.LogWarning("Beanstalk GC not loaded");
    }

    /// <summary>
    /// The first call picks the spawn point nearest the two players' midpoint, within a squared
    /// distance of 10000 (100 units). Later calls move on from the current point using the position
    /// of the player farther from it. The result is offset inside the point's radius in x and y
    /// only; for radius 2 and a unit-sphere sample (0.6, 0, 0.8) the offset is (1.2, 0) and z keeps
    /// the point's value.
    /// </summary>
    public override Vector3 GetValidMuffinSpawnPosition()
    {
        if (!inst.CurrentMuffinSpawnPoint)
        {
            if (inst.muffinSpawnPositions.Items.Count > 0)
            {
                float minDistSqr = 10000f;
                int closestIndex = -1;
                Vector3 playersCenter = (playerControllers[0].transform.position + playerControllers[1].transform.position) / 2f;
                for (int i = 0; i < inst.muffinSpawnPositions.Items.Count; i++)
                {
                    if ((inst.muffinSpawnPositions.Items[i].transform.position - playersCenter).sqrMagnitude < minDistSqr)
                    {
                        minDistSqr = (inst.muffinSpawnPositions.Items[i].transform.position - playersCenter).sqrMagnitude;
                        closestIndex = i;
                    }
                }
                if (closestIndex != -1)
                {
                    inst.CurrentMuffinSpawnPoint = inst.muffinSpawnPositions[closestIndex];
                }
                else
                {
                    DebugMuffin.LogError("muffin spawning can't find distance to player");
                }
            }
            else
            {
                DebugMuffin.LogError("no muffin spawn points initialized");
            }
        }
        else if ((playerControllers[0].transform.position - inst.CurrentMuffinSpawnPoint.transform.position).sqrMagnitude < (playerControllers[1].transform.position - inst.CurrentMuffinSpawnPoint.transform.position).sqrMagnitude)
        {
            inst.CurrentMuffinSpawnPoint = inst.CurrentMuffinSpawnPoint.GetNextSpawnPointFarthestFromPoint(playerControllers[1].transform.position);
        }
        else
        {
            inst.CurrentMuffinSpawnPoint = inst.CurrentMuffinSpawnPoint.GetNextSpawnPointFarthestFromPoint(playerControllers[0].transform.position);
        }
        Vector3 offset = UnityEngine.Random.onUnitSphere * inst.CurrentMuffinSpawnPoint.spawnPointRadius;
        return inst.CurrentMuffinSpawnPoint.transform.position + new Vector3(offset.x, offset.y, 0f);
    }

    public override void ChangeGameSpeed(float slowdownTime, float enemySlowSpeed, bool slowedDownByPerk, int playerID = 0)
    {
        // Sends first and applies here, so both sides slow enemies for the same time.
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("ChangeGameSpeedGC", StringUtils.GetBytesFromParams(slowdownTime, enemySlowSpeed, playerID));
        ChangeGameSpeedRPC(slowdownTime, enemySlowSpeed, playerID);
    }

    protected override void ResumeGamePlay(int value)
    {
        // The peer stores this value as OtherPlayerResumedGame; 1 marks a regular resume.
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("OtherPlayerResumedGameGC", StringUtils.GetBytesFromString(value.ToString()));
    }

    public override void ShowPerkSelectionMenu()
    {
        // Opens the restart button and clears both restart handshake flags before the next round.
        canPressTapToStart = true;
        readyToRestartForRemotePlayer = false;
        readyToRestartForRemotePlayerAck = false;
        gc.currCamera.EnterPauseMenu(true);
        gc.pauseMenuController.pauseCamera.enabled = true;
        gc.pauseMenuController.XpSet(xpGathered);
        gc.ShowGamePlayGUI(false);
        InitializeMusicManager();
        gc.pauseMenuController.ShowPerkSelectionMenu();
        gc.pauseMenuController.currentScore.transform.parent.gameObject.SetActive(false);
        // Red shows the local player's match wins and blue the remote player's.
        gc.pauseMenuController.scorePlayerRed.SetText(versusWins[gc.playerController].ToString());
        gc.pauseMenuController.scorePlayerBlue.SetText(versusWins[RemotePlayerController].ToString());
        gc.pauseMenuController.playerLevelText.transform.localPosition = gc.pauseMenuController.playerLevelTextPositionInMultiplayer.localPosition;
    }

    protected override void RestartLevel()
    {
        // Enemies stay blocked until the peer reports ready again after the restart.
        readyToSpawnEnemies = false;
        StopCoroutine("SyncPlayers");
        if (networkPlayerSyncGCForRemotePlayer)
        {
            networkPlayerSyncGCForRemotePlayer.enabled = false;
        }
        base.RestartLevel();
    }

    public override void ShowGUI()
    {
        // The lives display moves to its multiplayer position.
        Transform livesParent = gc.playerLivesUI[0].transform.parent;
        livesParent.position = gc.playerLivesPositionInMultiplayer.position;
        // The muffin icon materials are picked by array index per level theme, and the blue icon
        // for the remote count is shown.
        if (gc.ChristmasLevelLoaded)
        {
            gc.inGameMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[4];
            gc.inGameMuffinIconBlue.GetComponent<Renderer>().material = gc.muffinIconMaterials[5];
            gc.highscoreMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[3];
        }
        else if (gc.BeanStalkLevelLoaded)
        {
            gc.inGameMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[7];
            gc.inGameMuffinIconBlue.GetComponent<Renderer>().material = gc.muffinIconMaterials[8];
            gc.highscoreMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[6];
        }
        else
        {
            gc.inGameMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[1];
            gc.inGameMuffinIconBlue.GetComponent<Renderer>().material = gc.muffinIconMaterials[2];
            gc.highscoreMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[0];
        }
        gc.inGameMuffinIconBlue.SetActive(true);
    }

    public override void ResetInGameMuffinCount()
    {
        // Two lines: local count above remote count, the same layout as UpdateInGameMuffinCount.
        gc.inGameMuffinCount.SetText("0\n0");
    }

    /// <summary>
    /// Players are deactivated and, on the server, spawning starts and enemies are cleared before
    /// the death screen and perk menu are shown. Only the server then starts sending enemy state.
    /// </summary>
    public override void ReadyToStartLevel()
    {
        if (gc.TutorialGUIManager)
        {
            gc.TutorialGUIManager.DeactivateAndDestroy();
        }
        DeactivatePlayers();
        if (isOnlineMultiplayerServer)
        {
            StartSpawningEnemies();
        }
        DeactivateEnemies();
        bool newHighScore = PrepareToEnterDeathScreen();
        ShowPerkSelectionMenu();
        ShowHighScoreIfNecessary(newHighScore);
        if (isOnlineMultiplayerServer)
        {
            StartCoroutine("SyncEnemies");
        }
        GeneralPurposeVariables.CanReceiveCloudUpdates = true;
    }

    /// <summary>
    /// Sends all active enemy states once per second from the server; a tick with no enemies sends
    /// nothing.
    /// </summary>
    public IEnumerator SyncEnemies()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            byte[] enemiesVariables = GetEnemiesVariables();
            if (enemiesVariables != null)
            {
                TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("UpdateEnemyVariablesGC", enemiesVariables, false);
            }
        }
    }

    /// <summary>
    /// Sends the local player's state about 15 times a second, every 0.0666 s, while it is alive.
    /// </summary>
    public IEnumerator SyncPlayers()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.0666f);
            byte[] playerVariables = GetPlayerVariables();
            if (playerVariables != null)
            {
                TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("UpdatePlayerVariablesGC", playerVariables, false);
            }
        }
    }

    public void UpdatePlayerVariables(byte[] s)
    {
        // Ignored until the remote player's sync component exists.
        if (networkPlayerSyncGCForRemotePlayer)
        {
            networkPlayerSyncGCForRemotePlayer.UpdatePlayerVariables(s);
        }
    }

    /// <summary>
    /// The payload is a run of JSON arrays [poolIndex, enemyType, x, y, direction] written by
    /// GetEnemiesVariables. Each is read in turn and applied to the pooled enemy; values are parsed
    /// through ToString because they are deserialized as objects.
    /// </summary>
    public void UpdateEnemyVariables(byte[] s)
    {
        JsonReader reader = new JsonReader(new MemoryStream(s));
        bool done = false;
        while (!done)
        {
            try
            {
                object[] values = reader.Deserialize<object[]>();
                int poolIndex = int.Parse(values[0].ToString());
                int enemyType = int.Parse(values[1].ToString());
                inst.enemyPools[enemyType][poolIndex].UpdateEnemyVariables(float.Parse(values[2].ToString()), float.Parse(values[3].ToString()), int.Parse(values[4].ToString()));
            }
            catch (Exception)
            {
                // The first exception ends the loop, so reading stops once no further array can be
                // read.
                done = true;
            }
        }
    }

    /// <summary>
    /// Writes one array per non-null active enemy into a fresh stream and returns null when none
    /// was written, so SyncEnemies skips sending.
    /// </summary>
    private byte[] GetEnemiesVariables()
    {
        enemyMemoryStream = new MemoryStream();
        enemyWritter = new JsonWriter(enemyMemoryStream);
        thereAreActiveEnemies = false;
        for (int i = 0; i < inst.activeEnemies.Count; i++)
        {
            EnemyModel enemy = inst.activeEnemies[i];
            enemyValues.Clear();
            if (enemy != null)
            {
                thereAreActiveEnemies = true;
                int poolIndex = enemy.PoolIndex;
                int enemyType = enemy.EnemyType();
                Vector2 position = enemy.Position;
                enemyValues.Add(poolIndex);
                enemyValues.Add(enemyType);
                enemyValues.Add(position.x);
                enemyValues.Add(position.y);
                enemyValues.Add(enemy.MovementDirectionSign);
                enemyWritter.Write(enemyValues);
            }
        }
        if (thereAreActiveEnemies)
        {
            enemyWritter.TextWriter.Flush();
            // GetBuffer returns the stream's underlying array.
            byte[] data = enemyMemoryStream.GetBuffer();
            enemyMemoryStream.Close();
            return data;
        }
        return null;
    }

    /// <summary>
    /// Writes x, y, movement x, movement y and both button states as one array; returns null for a
    /// dead player so nothing is sent.
    /// </summary>
    private byte[] GetPlayerVariables()
    {
        if (gc.playerController.Alive)
        {
            Vector3 position = gc.playerController.Position;
            Vector2 movement = gc.playerController.movementVector;
            playerMemoryStream = new MemoryStream();
            playerWritter = new JsonWriter(playerMemoryStream);
            playerValues.Clear();
            playerValues.Add(position.x);
            playerValues.Add(position.y);
            playerValues.Add(movement.x);
            playerValues.Add(movement.y);
            playerValues.Add(gc.playerController.shootButton);
            playerValues.Add(gc.playerController.jumpStartButton);
            playerWritter.Write(playerValues);
            playerWritter.TextWriter.Flush();
            byte[] data = playerMemoryStream.GetBuffer();
            playerMemoryStream.Close();
            return data;
        }
        return null;
    }

    /// <summary>
    /// Shows the round number, then waits for the peer's loaded signal and its acknowledgement,
    /// clears both, starts muffins, turns remote position sync on and starts sending player state.
    /// Finally it tells the peer enemies may spawn and resets the death count.
    /// </summary>
    protected override IEnumerator WaitToLoadPlayersCoroutine()
    {
        yield return StartCoroutine(ShowRoundNumber());
        while (!otherPlayerHasLoaded || !otherPlayerHasLoadedAck)
        {
            yield return null;
        }
        otherPlayerHasLoaded = false;
        otherPlayerHasLoadedAck = false;
        StartSpawningMuffins();
        if (networkPlayerSyncGCForRemotePlayer)
        {
            networkPlayerSyncGCForRemotePlayer.enabled = true;
            networkPlayerSyncGCForRemotePlayer.SyncPosition = true;
        }
        // Stopped before starting so only one sync loop runs.
        StopCoroutine("SyncPlayers");
        StartCoroutine("SyncPlayers");
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("OtherPlayerReadyToSpawnEnemiesGC", new byte[1]);
        deadPlayers = 0;
    }

    protected IEnumerator ShowRoundNumber()
    {
        gc.inGameMessageTextCentered.gameObject.SetActive(true);
        // Post-increment shows the current round and advances the counter for the next one.
        gc.inGameMessageTextCentered.SetText(Language.Instance.GetText("ROUND") + roundNumber++);
        // The text stays for about 1 second of scaled time.
        float timer = 1f;
        while (timer > 0f)
        {
            timer -= Time.deltaTime;
            yield return null;
        }
        gc.inGameMessageTextCentered.gameObject.SetActive(false);
    }

    public override void InitializePerks()
    {
        // Only sends; the perk values are applied when InitializePerksGC arrives.
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("InitializePerksGC", new byte[1]);
    }

    protected override IEnumerator SpawnFirstMuffin()
    {
        // Only the server spawns the first muffin; the client gets it through SpawnMuffinGC.
        if (isOnlineMultiplayerServer)
        {
            yield return StartCoroutine(SpawnMuffinCR());
        }
    }

    /// <summary>
    /// The remote sync is first reset to the remote player's spawn point. The server activates
    /// every player on both sides, waits until the peer reports all active and acknowledged, then
    /// initializes each player on both sides; the client only waits for the activation handshake.
    /// </summary>
    protected override IEnumerator InitPlayers()
    {
        foreach (PlayerController playerController in playerControllers)
        {
            if (networkPlayerSyncGCForRemotePlayer && !playerController.IsLocal)
            {
                Vector3 spawnPosition = gc.playerSpawnPositions[playerController.PlayerID].position;
                networkPlayerSyncGCForRemotePlayer.ResetPosition((Vector2)spawnPosition);
            }
        }
        if (isOnlineMultiplayerServer)
        {
            foreach (PlayerController playerController in playerControllers)
            {
                TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("ActivatePlayerGC", StringUtils.GetBytesFromString(playerController.PlayerID.ToString()));
                ActivatePlayerRPC(playerController.PlayerID);
            }
            yield return StartCoroutine(WaitToActivatePlayersCoroutine());
            foreach (PlayerController playerController in playerControllers)
            {
                TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("InitPlayerGC", StringUtils.GetBytesFromString(playerController.PlayerID.ToString()));
                InitPlayerRPC(playerController.PlayerID);
            }
        }
        else
        {
            yield return StartCoroutine(WaitToActivatePlayersCoroutine());
        }
    }

    protected override void DeactivateEnemies()
    {
        // Only the server clears enemies, on both sides.
        if (isOnlineMultiplayerServer)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("DeactivateEnemiesGC", new byte[1]);
            DeactivateAllEnemies();
        }
    }

    protected override string GetMuffinCountText()
    {
        return muffinsGathered + "/ max : " + maxCollectedMuffins;
    }

    public override void OnButtonBackToMenuPressed()
    {
        // The request goes to the peer, while the local call only returns because the ID is this
        // player's own.
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("RequestApprovalForChangingLevelGC", StringUtils.GetBytesFromString(gc.playerController.PlayerID.ToString()));
        RequestApprovalForChangingLevelRPC(gc.playerController.PlayerID);
        gc.popUpSystem.ShowStatusMessage(Language.Instance.GetText("WAITING_FOR_OTHER_PLAYER_TO_APPROVE"));
    }

    /// <summary>
    /// After half a second the server picks a position and muffin, sends them, then waits one
    /// averaged one-way lag before spawning locally so both appear at about the same time; with a
    /// 90 ms one-way lag the local spawn follows the send by 0.09 s.
    /// </summary>
    protected virtual IEnumerator SpawnMuffinCR()
    {
        yield return new WaitForSeconds(0.5f);
        Vector3 validSpawnPosition = GetValidMuffinSpawnPosition();
        int muffinIndex = inst.muffinPools[0].GetNextObject().PoolIndex;
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SpawnMuffinGC", StringUtils.GetBytesFromParams(0, muffinIndex, validSpawnPosition.x, validSpawnPosition.y, validSpawnPosition.z, 0));
        yield return new WaitForSeconds(networkLag.GetOneWayLagInSeconds());
        SpawnMuffinRPC(0, muffinIndex, validSpawnPosition.x, validSpawnPosition.y, validSpawnPosition.z, 0);
    }

    /// <summary>
    /// Runs on both sides for every pickup. The picked muffin is removed, the server schedules the
    /// next one, and the player's count rises. A new maximum reached while a player is already dead
    /// ends the round for the collector through DeactivatePlayerRPC and ShowDeathScreen.
    /// </summary>
    protected virtual void LocalPlayerWithIDCollectedMuffin(int muffinType, int muffinIndex, float x, float y, float z, int muffinToDeactivate, int aPlayerID)
    {
        inst.DeactivateMuffin(muffinToDeactivate);
        if (isOnlineMultiplayerServer)
        {
            StartCoroutine(SpawnNextMuffin(muffinIndex, x, y, z));
        }
        PlayerController pc = playerControllers[aPlayerID];
        muffinsPerPlayer[pc]++;
        // A tie with the current maximum does not raise it; only a strictly higher count does.
        if (maxCollectedMuffins < muffinsPerPlayer[pc])
        {
            maxCollectedMuffins = muffinsPerPlayer[pc];
            if (deadPlayers > 0)
            {
                DeactivatePlayerRPC(aPlayerID);
                ShowDeathScreen();
            }
        }
        UpdateInGameMuffinCount();
    }

    /// <summary>
    /// Sends the next muffin to the peer, then waits one averaged one-way lag before spawning it
    /// here so both appear together.
    /// </summary>
    protected virtual IEnumerator SpawnNextMuffin(int muffinIndex, float x, float y, float z)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SpawnNextMuffinGC", StringUtils.GetBytesFromParams(muffinIndex, x, y, z));
        yield return new WaitForSeconds(networkLag.GetOneWayLagInSeconds());
        inst.SpawnMuffin(0, muffinIndex, x, y, z);
    }

    public void SpawnNextMuffinGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        inst.SpawnMuffin(0, int.Parse(buffer[0]), float.Parse(buffer[1]), float.Parse(buffer[2]), float.Parse(buffer[3]));
    }

    /// <summary>
    /// Slows enemy animation and, for a perk, lowers the music pitch. After one frame it clears the
    /// interrupt flag and counts down the slowdown time; if another call interrupts, this one exits
    /// without restoring anything and the newer coroutine handles the restore.
    /// </summary>
    protected IEnumerator ChangeGameSpeedCR(float slowdownTime, float enemySlowSpeed, bool slowedDownByPerk, bool isLocal)
    {
        gc.SetGlobalEnemyAnimationSpeed(enemySlowSpeed, slowedDownByPerk);
        if (slowedDownByPerk)
        {
            gc.musicManager.FadePitch(0.5f, 0.5f);
            if (isLocal)
            {
                gc.inputController.SetPerkButtonActive(false);
                gc.playerController.SetPlayerSpeedTrailEnabled(true);
            }
        }
        foreach (EnemyModel enemy in Instantiator.Instance.activeEnemies)
        {
            enemy.RefreshEnemyAnimationSpeed();
        }
        // The one-frame wait lets the caller's interrupt flag reach the previous coroutine before
        // this one clears it.
        yield return null;
        gameSpeedChangingInterupted = false;
        float timer = slowdownTime;
        while (timer > 0f)
        {
            if (gameSpeedChangingInterupted)
            {
                break;
            }
            timer -= Time.deltaTime;
            yield return null;
        }
        if (!gameSpeedChangingInterupted)
        {
            gc.SetGlobalEnemyAnimationSpeed(1f, slowedDownByPerk);
            if (slowedDownByPerk)
            {
                gc.musicManager.FadePitch(1f, 0.5f);
                if (isLocal)
                {
                    gc.playerController.SetPlayerSpeedTrailEnabled(false);
                }
            }
            foreach (EnemyModel enemy in Instantiator.Instance.activeEnemies)
            {
                enemy.RefreshEnemyAnimationSpeed();
            }
        }
    }

    protected virtual void ShowDeathScreen()
    {
        // The pause camera is on once the death screen is shown, so a second call does not score
        // the round twice.
        if (!gc.pauseMenuController.pauseCamera.enabled)
        {
            bool newHighScore = PrepareToEnterDeathScreen();
            // Scoring runs after PrepareToEnterDeathScreen records the muffin count and before the
            // perk menu opens.
            ComputeScore();
            AchievementManager.EnemyLoadingTipsUpdate();
            AchievementManager.PlayerDeadLoadingTipsUpdate(gc.playerController.CurrentPlayerType);
            AchievementManager.PlayerKillLoadingTipsUpdate(gc.playerController.CurrentPlayerType);
            AchievementsCheck();
            ShowPerkSelectionMenu();
            ShowHighScoreIfNecessary(newHighScore);
            if (gc.ChristmasLevelLoaded)
            {
                gc.playerController.ShowSantaSack(false);
                ChangeChimneyState(false);
            }
        }
    }

    /// <summary>
    /// With two players, returns whichever entry is not the local controller; with fewer it logs
    /// and returns the local controller.
    /// </summary>
    protected PlayerController RemotePlayerController
    {
        get
        {
            if (playerControllers.Count > 1)
            {
                if (gc.playerController == playerControllers[0])
                {
                    return playerControllers[1];
                }
                else
                {
                    return playerControllers[0];
                }
            }
            else
            {
                DebugMuffin.LogWarning("THIS SHOULD NEVER BE CALLED HERE - there are no more players in player controllers,"
                    + " i.e. it is singleplayer mode and we still want to get the remote player - check it out !!!!");
                return gc.playerController;
            }
        }
    }

    public void OnStoryEndPopupDismissed(object sender, EventArgs args)
    {
        gc.popUpSystem.HidePopUpMessage();
    }

    /// <summary>
    /// Equal counts give a draw and no round win. Otherwise the local player wins if its count
    /// equals the maximum; for example local 7, remote 5, max 7 is a local win. Each player at the
    /// maximum gains a round, reaching matchesNeededToWin shows the match result and resets all
    /// wins, and every count plus the maximum is reset.
    /// </summary>
    protected virtual void ComputeScore()
    {
        bool needsToSetRounds = false;

        // The local count is compared with the remote player's stored count.
        if (muffinsGathered == muffinsPerPlayer[RemotePlayerController])
        {
            gc.popUpSystem.AddSimpleMessage(Language.Instance.GetText("DRAW"), OnGoingSoloDismiss, gc.popUpSystem.popupSimple);
            gc.popUpSystem.ShowAllMessages();
            needsToSetRounds = true;
        }
        else
        {
            string statusMessage = string.Empty;
            if (muffinsGathered == maxCollectedMuffins)
            {
                if (gc.LEVEL_ACTUALLY_LOADED == 9)
                    statusMessage = Language.Instance.GetText("YOU_WIN_THIS_ROUND_GIFTS");
                else
                    statusMessage = Language.Instance.GetText("YOU_WIN_THIS_ROUND");
            }
            else
            {
                if (gc.LEVEL_ACTUALLY_LOADED == 9)
                    statusMessage = Language.Instance.GetText("YOU_LOST_THIS_ROUND_GIFTS");
                else
                    statusMessage = Language.Instance.GetText("YOU_LOST_THIS_ROUND");
            }

            gc.popUpSystem.AddSimpleMessage(statusMessage, OnGoingSoloDismiss, gc.popUpSystem.popupSimple);

            gc.popUpSystem.ShowAllMessages();
        }

        // The enemy spawner restarts for the next round.
        Instantiator.Instance.ResetEnemySpawner = true;

        foreach (var entry in playerControllers)
        {
            // The draw flag stops any win from being counted.
            if (!needsToSetRounds && muffinsPerPlayer[entry] == maxCollectedMuffins)
            {
                versusWins[entry]++;
                if (versusWins[entry] >= matchesNeededToWin)
                {
                    string popupMessage;
                    if (entry.IsLocal)
                    {
                        popupMessage = Language.Instance.GetText("YOU_WIN");
                        AchievementManager.AchConsecutiveVersusCheck( 1);
                      int wins =AchievementManager.AchTotalVersusCheck( 1);
                      Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalOnlineVersusWins, wins);
                    }
                    else
                    {
                        popupMessage = Language.Instance.GetText("YOU_LOSE");
                        AchievementManager.AchConsecutiveVersusCheckReset();
                    }
					// The result popup offers rematch, new stage or quit.
					gc.popUpSystem.AddPopupWithButtonsMessage(popupMessage, new EventHandler[] { OnRematchClicked, OnNewStageClicked, this.OnbuttonQuitYesPressed }, gc.popUpSystem.popupWithThreeButtons, gc.soundPop);
                    gc.popUpSystem.ShowAllMessages();
                    foreach (var entry2 in playerControllers)
                    {
                        versusWins[entry2] = 0;
                    }
                    roundNumber = 1;

                }
            }
            muffinsPerPlayer[entry] = 0;
        }

        maxCollectedMuffins = 0;
		AchievementManager.AchTotalOnlineCheck (1);
    }

    protected void OnRematchClicked(object sender, EventArgs ea)
    {
        gc.popUpSystem.HidePopUpMessage();
    }

    protected void OnNewStageClicked(object sender, EventArgs ea)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("LoadLevelMainMenuGC", new byte[1]);
        LoadLevelMainMenuRPC();
    }

    /// <summary>
    /// Switches to single-player mode. With a loading screen or on the beanstalk level the scene
    /// reloads instead. Otherwise this component is replaced by a SinglePlayer handler that takes
    /// over the muffin count and targets only the local player; the remote player is destroyed and
    /// the menus are reset for solo play.
    /// </summary>
    protected virtual void GoSolo(string aMessage)
    {
        PrefsWriter.PlayMode = PlayMode.SinglePlayer;
        if (gc.LoadingScreenObject)
        {
            PrefsWriter.goingSoloMessage = aMessage;
            Application.LoadLevel(Application.loadedLevel);
            return;
        }
        else if (gc.BeanStalkLevelLoaded)
        {
            Application.LoadLevel(Application.loadedLevel);
            return;
        }

        if (gc.pauseMenuController.buttonRestart.gameObject.activeInHierarchy)
        {
            gc.pauseMenuController.buttonRestart.buttonText.SetText("TAP_HERE_TO_START");
            gc.pauseMenuController.buttonLevelUpCharacters.gameObject.SetActive(true);
            gc.pauseMenuController.buttonLevelSelect.gameObject.SetActive(true);
            gc.pauseMenuController.notificationBadge.gameObject.SetActive(true);
        }
        gc.pauseMenuController.mainCameraGrayscaleEffect.enabled = false;
        gc.popUpSystem.HideStatusMessage();
        foreach (RadarDot dot in playerRadarDots)
        {
            Destroy(dot.gameObject);
        }
        RemoveSelfAsComponent();
        gc.eventsHandler = base.gameObject.AddComponent<SinglePlayer>();
        gc.eventsHandler.MuffinsGathered = muffinsGathered;
        gc.eventsHandler.EnemyTargets.Clear();
        gc.eventsHandler.EnemyTargets.Add(gc.playerController);

        // The client starts spawning here because only the server was spawning before.
        if (!isOnlineMultiplayerServer)
        {
            StartSpawningEnemies();
        }

        Instantiator.Instance.DestroyEnemyNetworkViews();
        foreach (PlayerController playerController in playerControllers)
        {
            // The remote player object is destroyed, while the local player keeps its object and
            // loses only its sync component.
            if (playerController != gc.playerController && playerController != null)
            {
                Destroy(playerController.gameObject);
            }
            if (playerController == gc.playerController)
            {
                Destroy(playerController.GetComponent<NetworkPlayerSyncGC>());
            }
        }
        gc.popUpSystem.AddSimpleMessage(aMessage, OnGoingSoloDismiss, gc.popUpSystem.popupSimple);
        gc.popUpSystem.ShowAllMessages();
        gc.pauseMenuController.ShowCharacterUpgradeMenu(false);
        gc.pauseMenuController.ShowPauseMenu(false);
        gc.pauseMenuController.ShowConfirmQuitMenu(false);
        gc.pauseMenuController.ShowOptionsMenu(false);
        gc.pauseMenuController.ShowButtonPositioningMenu(false);
        gc.pauseMenuController.ShowBuyPointsMenu(false);
        gc.inGameMessageTextCentered.gameObject.SetActive(false);

        gc.pauseMenuController.ShowHelp(false);
        // A dead player lands in the perk menu; a living one returns to the game view.
        if (!gc.playerController.Alive)
        {
            gc.ShowGamePlayGUI(false);
            gc.currCamera.EnterPauseMenu(true);
            gc.pauseMenuController.pauseCamera.enabled = true;
            gc.pauseMenuController.ShowPerkSelectionMenu();
            gc.pauseMenuController.ShowBuyPointsMenu(false);
        }
        else
        {
            gc.pauseMenuController.pauseCamera.enabled = false;
            gc.ShowGamePlayGUI(true);
        }
        gc.pauseMenuController.currentScore.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Despite the name this runs at once. It resolves the spawn point and direction, randomizes
    /// direction on the Halloween level and on the Christmas level's spawn index 1, and on
    /// Halloween picks spawn point 0 when the local player is left of x = 0, else 1. The peer
    /// spawns the enemy as remote and this side as local.
    /// </summary>
    private void SpawnEnemyCR(int spawnPointIndex, int enemyType, int enemyPoolIndex, bool angryEnemy)
    {
        int enemyMovementDirection = 0;
        int tempSpawnPoint = Instantiator.Instance.GetSpawnPointIndexAndMovementDirection(spawnPointIndex, out enemyMovementDirection);

        if (GamePlayController.Instance.HaloweenLevelLoaded || (GamePlayController.Instance.ChristmasLevelLoaded && spawnPointIndex == 1))
        {
            // A value above 0 on Range(-1, 1) gives direction 1, otherwise -1, roughly half each.
            if (UnityEngine.Random.Range(-1f, 1f) > 0)
            {
                enemyMovementDirection = 1;
            }
            else
            {
                enemyMovementDirection = -1;
            }
        }
        if (GamePlayController.Instance.HaloweenLevelLoaded)
        {
            if (GamePlayController.Instance.playerController.XForm.position.x < 0)
            {
                tempSpawnPoint = 0;
            }
            else
            {
                tempSpawnPoint = 1;
            }
        }
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SpawnEnemyRemoteGC", StringUtils.GetBytesFromParams(enemyType, enemyPoolIndex, tempSpawnPoint, enemyMovementDirection, angryEnemy));
        SpawnEnemyLocalGC(enemyType, enemyPoolIndex, tempSpawnPoint, enemyMovementDirection, angryEnemy);
    }
    #region PopUpWindowsEvents
    protected void OnGoingSoloDismiss(object sender, System.EventArgs args)
    {
        gc.popUpSystem.HidePopUpMessage();
    }

    protected void OnDisconnectPopUpHideOnClickClicked(object sender, System.EventArgs args)
    {
        gc.popUpSystem.HidePopUpMessage();
    }


    #endregion
    /// <summary>
    /// Shows a 20% online bonus on top of the gathered XP; 150 XP gives Mathf.RoundToInt(180 - 150)
    /// = 30 bonus with a percent label of 20. Nothing is animated when the bonus is 0.
    /// </summary>
    private IEnumerator UpdateXPBarMultiplayer(PauseMenuController pauseMenuController, int displayPlayerLevel)
    {
        int multiplierXp = Mathf.RoundToInt(xpGathered * (1f + 0.2f) - xpGathered);
        int percent = Mathf.RoundToInt(100f * 0.2f);
        int currentPlayerLevel = displayPlayerLevel;
        if (multiplierXp > 0)
        {
            pauseMenuController.AnimateMultiplierMessage(multiplierXp, "+" + percent + "% Online Multiplier");
            yield return pauseMenuController.StartCoroutine(pauseMenuController.UpdateXPBar(currentPlayerLevel, multiplierXp));
            pauseMenuController.StopAnimateMultiplierMessage();
        }
    }

    /// <summary>
    /// Hides the menu buttons and repeats the restart request every 0.2 s until the peer has both
    /// asked to restart and acknowledged this side, then clears both flags and restarts. A
    /// back-to-menu button appears if the wait runs past 15 seconds.
    /// </summary>
    private IEnumerator WaitForRemotePlayerToBeReadyToRestart()
    {
        StopCoroutine("ShowGoToMainMenuButton");
        StartCoroutine("ShowGoToMainMenuButton");
        gc.pauseMenuController.buttonLevelUpCharacters.gameObject.SetActive(false);
        gc.pauseMenuController.buttonLevelSelect.gameObject.SetActive(false);
        gc.pauseMenuController.notificationBadge.gameObject.SetActive(false);
        gc.pauseMenuController.ouyaSymbolRestartU.gameObject.SetActive(false);
        gc.pauseMenuController.buttonRestart.buttonText.SetText("WAITING_FOR_OTHER_PLAYERS");
        while (!readyToRestartForRemotePlayer || !readyToRestartForRemotePlayerAck)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("RemotePlayerIsReadyToRestartGC", new byte[1],false);
            yield return new WaitForSeconds(0.2f);
        }
        StopCoroutine("ShowGoToMainMenuButton");
        gc.pauseMenuController.buttonBackToMainMenuFromMultiplayerGC.gameObject.SetActive(false);

        readyToRestartForRemotePlayer = false;
        readyToRestartForRemotePlayerAck = false;
        RestartLevel();
    }

    private IEnumerator ShowGoToMainMenuButton()
    {
        // After 15 seconds of waiting the way back to the menu is offered.
        yield return new WaitForSeconds(15);
        gc.pauseMenuController.buttonBackToMainMenuFromMultiplayerGC.gameObject.SetActive(true);
    }

    public override void UpdateInGameMuffinCount()
    {
        // Before both players exist the display shows zeros, because RemotePlayerController needs
        // two entries.
        if (playerControllers.Count < 2)
        {
            gc.inGameMuffinCount.SetText("0\n0");
        }
        else
        {
            // Local count on the first line, remote count on the second.
            gc.inGameMuffinCount.SetText(muffinsPerPlayer[gc.playerController] + "\n" + muffinsPerPlayer[RemotePlayerController]);
        }
    }

    private void SendCharactersLevelToPeers()
    {
        DebugConsole.Log("Send characters. Count = " + gc.playerController.unlockedCharacters.Count);
        // Treats each index from 0 up to the number of unlocked characters as a character type and
        // sends its level.
        for (int i = 0; i < gc.playerController.unlockedCharacters.Count; i++)
        {
            SendCharacterLevelToPeers(i, gc.GetCharacterLevel((PlayerType.CharacterType)i));
        }
        // The Bull's level is also sent once the player's stored muffins exceed its unlock
        // requirement.
        if (prefsKeeper.MuffinCount > gc.pauseMenuController.characterUpgradeMenus[(int)PlayerType.CharacterType.Bull].muffinsRequiredToUnlock)
        {
            DebugConsole.Log(" + 1");
            SendCharacterLevelToPeers((int)PlayerType.CharacterType.Bull, gc.GetCharacterLevel(PlayerType.CharacterType.Bull));
        }
    }

    private void SendCharacterLevelToPeers(int playerType, int level)
    {
        byte[] bytes = StringUtils.GetBytesFromParams(playerType, level);
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("CharacterLevelUpdateGC", bytes);
    }

    private void SendPrestigeMode(int value)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SetRemotePrestigeModeGC", StringUtils.GetBytesFromString(value.ToString()));
    }

    protected void CreateRemotePlayer()
    {
        // The peer instantiates a remote player using this side's connection index as its ID.
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("InstantiatePlayerControllerGC", StringUtils.GetBytesFromString(prefsKeeper.ConnectionOrderIndex.ToString()));
    }

    /// <summary>
    /// Setup order for both sides: wait for the level handshake, create the local player and ask
    /// the peer to create its remote copy, then wait for both to load. After that it sends unlocks
    /// and levels, sorts players by ID, colours them and applies perks before the loading screen is
    /// released.
    /// </summary>
    protected virtual IEnumerator InitialWaitForPlayersToInitialize()
    {
        if (gc.LoadingScreenObject)
        {
            gc.LoadingScreenObject.ShowWaitingForOtherPlayers();
            gc.LoadingScreenObject.StartCoroutine("ShowForceDisconnect");
        }

        yield return StartCoroutine(WaitToLoadLevel());

        CreatePlayer(gc.playerController);
        CreateRemotePlayer();
        gc.SetPrefsForLocalUnlockedCharacters();
        InitializePlayerIndependentStuff();
        yield return StartCoroutine(WaitToLoadPlayersCoroutine());
        SetCharacterProperties();

        // Sorting must happen before the first RPC that indexes playerControllers by PlayerID.
        SortPlayers();

        SetPlayersAura();

        InitializePerks();

        if (gc.LoadingScreenObject)
        {
            gc.LoadingScreenObject.LevelWasLoaded(true);
        }
        else
        {
            DebugMuffin.LogWarning("no loading screen found");
            // Without a loading screen the level starts directly.
            ReadyToStartLevel();
        }
    }

    protected void SetCharacterProperties()
    {
        // Sends each unlocked character; the local call does nothing because the RPC skips the
        // local player.
        foreach (PlayerType.CharacterType key in gc.playerController.unlockedCharacters)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("LocalPlayerWithIDUnlockedNewCharGC", StringUtils.GetBytesFromParams(gc.playerController.PlayerID, (int)key));
            LocalPlayerWithIDUnlockedNewCharRPC(gc.playerController.PlayerID, (int)key);
        }
        // Sends the level of every character slot by index, so the peer's copy matches this
        // player.
        for (int i = 0; i < gc.playerController.characters.Length; i++)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SetCharacterLevelGC", StringUtils.GetBytesFromParams(gc.playerController.PlayerID, i, gc.playerController.characters[i].CharacterLevel));
            SetCharacterLevelRPC(gc.playerController.PlayerID, i, gc.playerController.characters[i].CharacterLevel);
        }
    }

    public IEnumerator WaitToLoadLevel()
    {
        // Signals this side is set up, then waits for the peer's acknowledgement and the peer's
        // own setup signal before clearing both for the next use.
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("OtherLevelSetupReadyGC", new byte[1]);
        while (!otherLevelSetupReadyAck || !GeneralPurposeVariables.OtherLevelSetupReady)
        {
            yield return null;
        }
        otherLevelSetupReadyAck = false;
        GeneralPurposeVariables.OtherLevelSetupReady = false;
    }

    protected virtual void ShowHighScoreIfNecessary(bool newHighScore)
    {
        if (newHighScore)
        {
            // The stored level high score and its star count are shown in the popup.
            int displayScore = prefsKeeper.LevelHighScore;
            int stars = DifficultyManager.StarsToShowBasedOnLevelHighscore(GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, displayScore);
            gc.popUpSystem.AddHighScoreMessage(stars, displayScore,
                                              Language.LevelNumberLanguageOrder(Language.Instance.GetText( GConst.levelInfo[(GConst.Level)gc.LEVEL_ACTUALLY_LOADED].levelNameKey), " ",
                                                                                Language.Instance.GetText("SCENE")) + ":",
                                              displayScore.ToString(),
                                              OnPopUpHideOnClickClicked,
                                              GamePlayController.Instance.popUpSystem.popupHighScore,
                                              gc.popUpSystem.soundAchivement);
            gc.popUpSystem.ShowAllMessages();
        }
    }

    protected virtual bool PrepareToEnterDeathScreen()
    {
        // Returns the pause menu's answer to setting the count, used as the new-high-score flag.
        return gc.pauseMenuController.MuffinCountSet(muffinsGathered);
    }

    protected void DeactivatePlayers()
    {
        foreach (var entry in playerControllers)
        {
            entry.Deactivate();
        }
    }


    public void ClearParticlesAndShow()
    {
        StartCoroutine(ClearParticlesAndShowCR());
    }

    private IEnumerator ClearParticlesAndShowCR()
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("ClearParticlesAndShowGC", new byte[1]);
        // Sends first, then waits one averaged one-way lag so the effect shows on both sides at
        // about the same time.
        yield return new WaitForSeconds(networkLag.GetOneWayLagInSeconds());
        ClearParticlesAndShowRPC();
    }

    protected IEnumerator WaitToActivatePlayersCoroutine()
    {
        // Waits for the peer's all-active signal and its acknowledgement, then clears both for the
        // next round.
        while (!GeneralPurposeVariables.OtherPlayerFinishedActivating || !otherPlayerFinishActivatingAck)
        {
            yield return null;
        }
        GeneralPurposeVariables.OtherPlayerFinishedActivating = false;
        otherPlayerFinishActivatingAck = false;
    }

    /////////////// REMOVING ETC

    public void RemoveSelfAsComponent()
    {
        // Removes the multiplayer component and its NetworkView from the game object.
        Destroy(this);
        Destroy(GetComponent<NetworkView>());
    }

    /// <summary>
    /// Checks level and character unlocks after a local pickup; a level or character unlocks only
    /// when the count equals its requirement exactly, so it fires on the one muffin that reaches
    /// it.
    /// </summary>
    protected void CheckIfUnlockOccured()
    {
        // Stored muffins plus this round's count are passed on.
        gc.CheckIfBullUnlocked(prefsKeeper.MuffinCount + muffinsGathered);

        string destinationSceneUnlock = "LevelUnlocked" +
                                         GConst.levelInfo[(GConst.Level)(gc.LEVEL_ACTUALLY_LOADED + 1)].sceneName;

        // The next level unlocks when this round's count equals its requirement, it is not already
        // unlocked, and the level two below the current one is unlocked.
        if (gc.LEVEL_ACTUALLY_LOADED - 2 < GConst.levelInfo.Count &&
            muffinsGathered == DifficultyManager.MuffinsRequierdToUnlockLevel(gc.LEVEL_ACTUALLY_LOADED + 1) 
            && !prefsKeeper.GetLevelUnlock(destinationSceneUnlock))
        {
                //requirement to unlock this level: unlock previous level(if it is not the first level)
                if (GamePlayController.Instance.PrefKeeper.
                    GetLevelUnlock("LevelUnlocked" +
                                   GConst.levelInfo[(GConst.Level)(gc.LEVEL_ACTUALLY_LOADED - 2)].sceneName))
                {
                    prefsKeeper.SetValueCSPM(destinationSceneUnlock, true);
                    prefsKeeper.SetLevelUnlock(destinationSceneUnlock, true);
                    // Tells the peer so its RemotePrefs records the same unlock.
                    OnUpdateRemoteLevelStatus(destinationSceneUnlock, 1);
                    Texture levelUnlockedTexture = gc.levelThumbsMaterials[gc.LEVEL_ACTUALLY_LOADED - 2].GetTexture("_MainTex");
                    string description = Language.Instance.GetText(GConst.levelInfo[(GConst.Level)(gc.LEVEL_ACTUALLY_LOADED - 1)].levelNameKey) + Language.Instance.GetText("LEVEL_UNLOCKED");
                    gc.popUpSystem.AddLevelUnlockedMessage(levelUnlockedTexture, gc.LEVEL_ACTUALLY_LOADED - 1, description, OnSynchedPopUpHideOnClickClicked, OnDisplayingMessage, gc.popUpSystem.popupLevelUnlocked, gc.popUpSystem.soundUnlock);
                    Analytics.logEvent("LEVEL", GConst.levelInfo[(GConst.Level)gc.LEVEL_ACTUALLY_LOADED].levelNameKey,
                                                          "UNLOCK", "MUFFIN UNLOCK",
                                                          GConst.levelInfo[(GConst.Level)(gc.LEVEL_ACTUALLY_LOADED + 1)].levelNameKey);
                }
        }

        int nCharacters = GConst.UNLOCK_ORDER.Length;
        gc.UnlockedCharacterIndex = -1;
        int muffinCount = prefsKeeper.MuffinCount + muffinsGathered;
        // Starts at position 4 of the unlock order, leaving the first four entries out of this
        // check.
        for (int i = 4; i < nCharacters; i++)
        {
            if (muffinCount == gc.pauseMenuController.characterUpgradeMenus[(int)GConst.UNLOCK_ORDER[i]].muffinsRequiredToUnlock)
            {
                // bull is unlocked in the level up characters menu
                if (GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.Bull && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.Health && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.PerkSlots)
                {
                    // In demo mode only order positions below the demo limit unlock.
                    if (!GConst.DemoModeCharacters || i < GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX)
                    {
                        gc.UnlockedCharacterIndex = (int)GConst.UNLOCK_ORDER[i];
                        string destinationSceneUnlockC = "CharacterUnlocked" + GConst.UNLOCK_ORDER[i];
                        prefsKeeper.SetValueCSPM(destinationSceneUnlockC, true);
                        prefsKeeper.SetCharacterUnlock(destinationSceneUnlockC, true);
                        gc.playerController.unlockedCharacters.Add(GConst.UNLOCK_ORDER[i]);
                        //notify other players:

                        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("LocalPlayerWithIDUnlockedNewCharGC", StringUtils.GetBytesFromParams(gc.playerController.PlayerID, gc.UnlockedCharacterIndex));
                        // The direct call does nothing for the local player; the peer adds the
                        // character to its remote copy.
                        LocalPlayerWithIDUnlockedNewCharRPC(gc.playerController.PlayerID, gc.UnlockedCharacterIndex);
                    }
                }
                // Runs for every matching entry, passing UnlockedCharacterIndex, which holds -1
                // when the entry was skipped above.
                OnCharacterLevelUpdate(gc.UnlockedCharacterIndex, 0);

                // Only characters ordered before Yeti get an unlock popup.
                if ((int)GConst.UNLOCK_ORDER[i] < (int)PlayerType.CharacterType.Yeti)
                {

                    Texture characterTexture = ResourceLoader.LoadCharacterTexture(GConst.UNLOCK_ORDER[i], false);
                    Texture characterThumbTexture = ResourceLoader.LoadCharacterTexture(GConst.UNLOCK_ORDER[i], true);

                    if (characterThumbTexture == null || characterTexture == null)
                    {
                        DebugMuffin.LogError("Resource textures not found for character images, for: " + GConst.UNLOCK_ORDER[i]);
                    }
                    else
                    {
                        string description = Language.Instance.GetText("CHARACTER_NAME_" + (int)GConst.UNLOCK_ORDER[i]) + " " + Language.Instance.GetText("UNLOCKED");
                        bool shouldUpdateRemotelyUnlockStatusFlag = true;
                        // In demo mode, characters past the limit are shown without updating the
                        // remote unlock status.
                        if (GConst.DemoModeCharacters && i >= GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX)
                        {
                            shouldUpdateRemotelyUnlockStatusFlag = false;
                        }
                        gc.popUpSystem.AddCharacterUnlockWithDescriptionMessage(characterTexture,
                                                                                (int)GConst.UNLOCK_ORDER[i],
                                                                                characterThumbTexture,
                                                                                Language.Instance.GetText("CHARACTER_DESCRIPTION_" + (int)GConst.UNLOCK_ORDER[i]),
                                                                                description,
                                                                                OnSynchedPopUpHideOnClickClicked,
                                                                                OnDisplayingMessage,
                                                                                gc.popUpSystem.popupWithThumbAndDescription,
                                                                                gc.popUpSystem.soundUnlock,
                                                                                shouldUpdateRemotelyUnlockStatusFlag);
                    }
                }
            }
        }
        gc.popUpSystem.ShowAllMessages();
    }

    private void OnSynchedPopUpHideOnClickClicked(object sender, System.EventArgs args)
    {
        gc.popUpSystem.HidePopUpMessage();
        // Resumes the peer only outside the pause menu and while this component still exists.
        if (!GamePlayController.Instance.InPauseMenu && this != null)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpGC", StringUtils.GetBytesFromString(gc.playerController.PlayerID.ToString()));
            ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpRPC(gc.playerController.PlayerID);
        }
    }

    /// <summary>
    /// Instantiates the local player at the spawn point for this side's connection index, which
    /// also becomes its PlayerID, then deactivates and respawns it so it starts clean.
    /// </summary>
    public void CreatePlayer(PlayerController aPlayerController)
    {
        gc.playerController = (PlayerController)Instantiate(aPlayerController, gc.playerSpawnPositions[prefsKeeper.ConnectionOrderIndex].position, Quaternion.identity);
        gc.playerController.PlayerID = prefsKeeper.ConnectionOrderIndex;
        gc.playerController.IsLocal = true;
        gc.playerController.ClearParticles();
        gc.playerController.Deactivate();
        gc.playerController.ShowAndSpawn();
    }

    /// <summary>
    /// True when no player has a muffin yet; players missing from the dictionary are skipped.
    /// </summary>
    protected bool FirstMuffin()
    {
        foreach (PlayerController pc in playerControllers)
        {
            if (muffinsPerPlayer.ContainsKey(pc))
            {
                if (muffinsPerPlayer[pc] > 0)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Resets the remote sync to the player's current position, waits until it touches ground, then
    /// resumes position sync.
    /// </summary>
    protected IEnumerator WaitToTouchGround(PlayerController pc)
    {
        if (networkPlayerSyncGCForRemotePlayer != null)
        {
            networkPlayerSyncGCForRemotePlayer.ResetPosition(pc.Position);
        }
        while (!pc.TouchingGround)
        {
            yield return null;
        }
        if (networkPlayerSyncGCForRemotePlayer != null)
        {
            networkPlayerSyncGCForRemotePlayer.SyncPosition = true;
        }
    }

    /// <summary>
    /// Same as WaitToTouchGround but leaves position sync off; WaitToLoadPlayersCoroutine turns it
    /// on later.
    /// </summary>
    private IEnumerator WaitToTouchGroundInitPlayers(PlayerController pc)
    {
        if (networkPlayerSyncGCForRemotePlayer != null)
        {
            networkPlayerSyncGCForRemotePlayer.ResetPosition(pc.Position);
        }
        while (!pc.TouchingGround)
        {
            yield return null;
        }
    }

    private void OnAllowClicked(object sender, EventArgs ea)
    {
        // Allowing the change loads the main menu on both sides, as choosing a new stage does.
        OnNewStageClicked(sender, ea);
    }

    private void OnNotAllowClicked(object sender, EventArgs ea)
    {
        // Refusing closes the prompt and tells the requester; the local call only returns because
        // the ID is this player's own.
        gc.popUpSystem.HidePopUpMessage();
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("NotAllowLevelSelectGC", StringUtils.GetBytesFromString(gc.playerController.PlayerID.ToString()));
        NotAllowLevelSelectRPC(gc.playerController.PlayerID);
    }

    public static void Disconnect()
    {
    }

    public void OnDisplayingMessage(object sender, System.EventArgs args)
    {
        // Outside the pause menu the peer is shown a waiting status while this player reads the
        // unlock popup.
        if (!GamePlayController.Instance.InPauseMenu)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("PauseRemoteGameBecauseLocalPlayerUnlockedSomethingGC", StringUtils.GetBytesFromString(gc.playerController.PlayerID.ToString()));
            PauseRemoteGameBecauseLocalPlayerUnlockedSomethingRPC(gc.playerController.PlayerID);
        }
    }
    public override void UpdateCharacterLevels(PlayerController playerController)
    {
        // Only the local player updates its own levels; remote levels come from
        // SetCharacterLevelRPC.
        if (playerController.IsLocal)
        {
            playerController.UpdateCharacterLevelsLocal();
        }
    }

    /// <summary>
    /// Copies the unlocked list, removes the current character (or, for a Bull, its stored previous
    /// one) and picks at random from the rest; unlocked [A, B, C] with B current gives Range(0, 2)
    /// over [A, C]. With one unlocked character it returns that one. A local player with a fresh
    /// unlock gets the unlocked character instead.
    /// </summary>
    public PlayerType.CharacterType GetNewRandomCharacterType(PlayerController aPC)
    {
        System.Collections.Generic.List<PlayerType.CharacterType> list =
                                new System.Collections.Generic.List<PlayerType.CharacterType>(aPC.unlockedCharacters);
        if (aPC.IsLocal)
        {
            if (gc.UnlockedCharacterIndex == -1)
            {
                int randomIndex = 0;
                if (aPC.unlockedCharacters.Count > 1)
                {
                    if (aPC.CurrentPlayerCharacterType != PlayerType.CharacterType.Bull)
                    {
                        list.Remove(aPC.CurrentPlayerCharacterType);
                        randomIndex = UnityEngine.Random.Range(0, list.Count);
                    }
                    else
                    {
                        list.Remove(((Bull)aPC.CurrentPlayerType).PreviousPlayerCharacterType);
                        randomIndex = UnityEngine.Random.Range(0, list.Count);
                    }
                }
                // With one unlocked character, index 0 returns it even if it is the current one.
                return list[randomIndex];
            }
            else
            {
                return (PlayerType.CharacterType)gc.UnlockedCharacterIndex;
            }
        }
        else
        {
            // The remote branch uses the same rule without the fresh-unlock case.
            int randomIndex = 0;
            if (aPC.unlockedCharacters.Count > 1)
            {
                if (aPC.CurrentPlayerCharacterType != PlayerType.CharacterType.Bull)
                {
                    list.Remove(aPC.CurrentPlayerCharacterType);
                    randomIndex = UnityEngine.Random.Range(0, list.Count);
                }
                else
                {
                    list.Remove(((Bull)aPC.CurrentPlayerType).PreviousPlayerCharacterType);
                    randomIndex = UnityEngine.Random.Range(0, list.Count);
                }
            }          
            return list[randomIndex];
        }
    }

    public void Start()
    {
        // The first interval starts at full length.
        timeleft = updateInterval;
    }
    public void Update()
    {
        // Counts frames and sums timeScale divided by deltaTime each frame; every updateInterval
        // seconds, 0.5 by default, the timer and both counters restart.
        timeleft -= Time.deltaTime;
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - start new interval
        if (timeleft <= 0.0)
        {
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }

    public void OnDestroy()
    {

    }

    protected void OnPlayerDisconnectedGC(string data)
    {
        gc.popUpSystem.HidePopUpMessage();
        // A peer disconnect switches this side to solo play with an explanatory message.
        GoSolo(Language.Instance.GetText("PLAYER_DISCONNECTED_GOING_SOLO"));
    }

    /// <summary>
    /// Tells the peer to respawn the player and start god mode, waits one averaged one-way lag,
    /// then does both here so the two sides act together.
    /// </summary>
    private IEnumerator PlayerSurvivedFire(PlayerController aPlayerController, Vector3 respawnPosition)
    {
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("RespawnAtPositionGC", StringUtils.GetBytesFromParams(aPlayerController.PlayerID, respawnPosition.x, respawnPosition.y, respawnPosition.z));
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("GodModeTimerGC", StringUtils.GetBytesFromString(aPlayerController.PlayerID.ToString()));
        yield return new WaitForSeconds(networkLag.GetOneWayLagInSeconds());
        StartCoroutine(RespawnAtPositionRPC(aPlayerController.PlayerID, respawnPosition));
        GodModeTimerRPC(aPlayerController.PlayerID);
    }

    #region PopUpWindowsEvents

    public override void OnPopUpHideOnClickClicked(object sender, System.EventArgs args)
    {
        gc.popUpSystem.HidePopUpMessage();
    }
    #endregion

    public void SpawnEnemyRemoteGC(byte[] bytes)
    {
        string[] aParam = StringUtils.GetStringParamsFromBytes(bytes);
        // Parses type, pool index, spawn point, direction and angry flag in the order SpawnEnemyCR
        // sent them.
        EnemyModel em = Instantiator.Instance.SpawnEnemySimple(
                                        int.Parse(aParam[0]),
                                        int.Parse(aParam[1]),
                                        int.Parse(aParam[2]),
                                        int.Parse(aParam[3]),
                                        bool.Parse(aParam[4]));

        // Marked remote so this side does not send updates for it.
        em.IsLocal = false;
    }

    public void SpawnEnemyLocalGC(int enemyType, int enemyPoolIndex, int tempSpawnPoint, int movementDirection, bool angryEnemy)
    {
        EnemyModel em = Instantiator.Instance.SpawnEnemySimple(enemyType, enemyPoolIndex, tempSpawnPoint, movementDirection, angryEnemy);
        // Marked local so this side owns and sends its updates.
        em.IsLocal = true;
    }

    protected void SortPlayers()
    {
        // Orders by PlayerID so that, with IDs 0 and 1, an index equals a PlayerID; awakened order
        // [1, 0] becomes [0, 1].
        playerControllers.Sort(delegate (PlayerController a, PlayerController b){
            return Comparer<int>.Default.Compare(a.PlayerID, b.PlayerID);
        });
    }

    /// <summary>
    /// Colours the remote player's capes, sacks and aura blue and the local player's aura red,
    /// matching the score colours.
    /// </summary>
    protected void SetPlayersAura()
    {
        foreach (PlayerController pc in playerControllers)
        {
            if (!pc.IsLocal)
            {
                foreach (PlayerType p in pc.characters)
                {
                    p.capeMesh.GetComponent<Renderer>().material.SetColor("_Color", Color.blue);
                    if (p.santaBagMesh)
                    {
                        p.santaBagMesh.GetComponent<Renderer>().material.SetColor("_Color", Color.blue);
                    }
                }
                if (pc.blobAura)
                    pc.blobAura.material.SetColor("_TintColor", Color.blue);
            }
            else if (pc.blobAura)
            {
                pc.blobAura.material.SetColor("_TintColor", Color.red);
            }
        }
    }

    /// <summary>
    /// Creates the peer's player at the spawn point for the sent ID, marks it remote, attaches a
    /// radar dot and respawns it clean.
    /// </summary>
    public void InstantiatePlayerController(string id)
    {
        int playerId = int.Parse(id);
        PlayerController pc = (PlayerController)Instantiate(pcPrefab, gc.playerSpawnPositions[playerId].position, Quaternion.identity);
        pc.IsLocal = false;
        pc.PlayerID = playerId;
        playerRadarDots.Add(gc.AttachRadarDotToTransform(pc.gameObject.transform, gc.playerRadarDotTransform, gc.playerRadarDot));
        pc.Deactivate();
        pc.ShowAndSpawn();
        pc.ClearParticles();
    }

    public override float? GetNetworkLag()
    {
        // Returns the latest single round-trip sample rather than the averaged value.
        return LastNetworkLag;
    }
    /// <summary>
    /// Walks backwards because each step removes an entry from the same list; the final Clear
    /// leaves it empty either way.
    /// </summary>
    private void DeactivateAllEnemies()
    {
        for (int i = Instantiator.Instance.activeEnemies.Count - 1; i >= 0; i--)
        {
            int poolIndex = Instantiator.Instance.activeEnemies[i].PoolIndex;
            int enemyType = Instantiator.Instance.activeEnemies[i].EnemyType();
            Instantiator.Instance.enemyPools[enemyType][poolIndex].SimpleDeactivate();
            Instantiator.Instance.activeEnemies.Remove(Instantiator.Instance.enemyPools[enemyType][poolIndex]);
        }
        Instantiator.Instance.activeEnemies.Clear();
    }

    public override void OnPlayerEnterPortal(PlayerController pc, Portal portal)
    {
        // Only the entering player's side handles the portal, the respawn and god mode, on both
        // sides at once.
        if (pc.IsLocal)
        {
            Vector3 position = portal.destinationPortal.transform.position;

            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("DeactivatePortalsGC", new byte[1]);
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("RespawnAtPositionGC", StringUtils.GetBytesFromParams(pc.PlayerID, position.x, position.y, position.z));
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("GodModeTimerGC", StringUtils.GetBytesFromString(pc.PlayerID.ToString()));

            DeactivatePortals();
            StartCoroutine(RespawnAtPositionRPC(pc.PlayerID, position));
            GodModeTimerRPC(pc.PlayerID);
        }
    }

    public override void OnPlayerEnterChimney(PlayerController pc)
    {
        if (pc.IsLocal)
        {
            if (gc.PlayerTeleportPoint)
            {
                // Keeps the player's own z and takes x and y from the teleport point.
                Vector3 position = new Vector3(gc.PlayerTeleportPoint.transform.position.x, gc.PlayerTeleportPoint.transform.position.y, pc.transform.position.z);
                TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("RespawnAtPositionGC", StringUtils.GetBytesFromParams(pc.PlayerID, position.x, position.y, position.z));
                TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("GodModeTimerGC", StringUtils.GetBytesFromString(pc.PlayerID.ToString()));

                StartCoroutine(RespawnAtPositionRPC(pc.PlayerID, position));
                GodModeTimerRPC(pc.PlayerID);
            }
            // The door animation is rewound so it plays from the start.
            if (gc.DoorAnimation)
            {
                gc.DoorAnimation["Take 001"].time = 0f;
                gc.DoorAnimation.Play();
            }
        }
    }

    public void DeactivatePortals()
    {
        foreach (Portal portal in gc.Portals)
        {
            portal.StartDeactivationTimer();
        }
    }

    public override bool IsPlayerInSuddenDeathZone()
    {
        return false;
    }

    public override void OnPlayerTouchedGift(PlayerController aPc, SantaGiftScript gift)
    {
        // Same closeness rule as muffins: when both players are within the cutoff only the server
        // decides, otherwise only the toucher's side.
        float distSqr = (playerControllers[0].XForm.position - playerControllers[1].XForm.position).sqrMagnitude;
        //We have a threshold defining whether players are too close together
        //Then it doesn't matter which of the two touched the gift, but we should
        //still pick the object on this client.
        if (distSqr <= DIST_THRESHOLD_SQR * Time.deltaTime)
        {
            if (isOnlineMultiplayerServer)
            {
                PlayerTouchedGiftRPC(aPc.PlayerID, gift.PoolIndex);
                TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("PlayerTouchedGiftGC", StringUtils.GetBytesFromParams(aPc.PlayerID, gift.PoolIndex));
            }
        }
        else if (aPc.IsLocal)
        {
            PlayerTouchedGiftRPC(aPc.PlayerID, gift.PoolIndex);
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("PlayerTouchedGiftGC", StringUtils.GetBytesFromParams(aPc.PlayerID, gift.PoolIndex));
        }
    }

    /// <summary>
    /// Runs on both sides: shows the carrier's sack, restarts the light blinking and parents the
    /// hidden gift to the carrier at its origin. PlayerDiedRPC checks that parent to know whether
    /// the dying player carried it.
    /// </summary>
    [RPC]
    public virtual void PlayerTouchedGiftRPC(int pID, int muffinID)
    {
        PlayerController pc = playerControllers[pID];
        // Gifts share the first muffin pool and are cast to the gift type.
        SantaGiftScript ms = (SantaGiftScript)inst.muffinPools[0][muffinID];
        pc.ShowSantaSack(true);
        StopCoroutine("BlinkLights");
        StartCoroutine("BlinkLights");
        ms.SetCarrier(pc);
        ms.MakeInvisible(true);
        ms.transform.parent = pc.transform;
        ms.transform.localPosition = Vector3.zero;
    }
    

    /// <summary>
    /// Fixed-size window of round-trip samples in milliseconds that keeps a running total, so each
    /// new sample updates the averages without summing the whole queue.
    /// </summary>
    public class NetworkLag : Queue<float>
    {
        private int maxCapacity;
        private float totalValue;
        private float averageLagInMiliseconds;
        private float averageLagInSeconds;
        private float oneWayLagInMiliseconds;
        private float oneWayLagInSeconds;

        /// <summary>
        /// The base queue is sized to the window so it does not grow.
        /// </summary>
        public NetworkLag(int maxCapacity) : base(maxCapacity)
        {
            this.maxCapacity = maxCapacity;
        }

        /// <summary>
        /// Hides Queue.Enqueue: at capacity the oldest sample is dropped and subtracted first. With
        /// a window of 5 holding 100, 120, 140, 160 and 180 (total 700), adding 200 drops 100 and
        /// leaves a total of 800. Calls through a Queue&lt;float&gt; reference bypass this method.
        /// </summary>
        public new void Enqueue(float value)
        {
            if (this.Count >= maxCapacity)
            {
                float dequeuedValue = base.Dequeue();
                totalValue -= dequeuedValue;
            }
            base.Enqueue(value);
            totalValue += value;
            ComputeAverageValue();
        }

        /// <summary>
        /// Divides the total by the current count; the total of 800 over 5 samples gives a 160 ms
        /// average, 80 ms one-way, and 0.16 and 0.08 in seconds. Before any sample arrives all
        /// values stay 0.
        /// </summary>
        void ComputeAverageValue()
        {
            averageLagInMiliseconds = totalValue / Count;
            oneWayLagInMiliseconds = averageLagInMiliseconds / 2f;
            averageLagInSeconds = averageLagInMiliseconds / 1000f;
            oneWayLagInSeconds = oneWayLagInMiliseconds / 1000f;
        }

        public float GetAverageLagInMiliseconds()
        {
            return averageLagInMiliseconds;
        }

        public float GetAverageLagInSeconds()
        {
            return averageLagInSeconds;
        }

        public float GetOneWayLagInMiliseconds()
        {
            return oneWayLagInMiliseconds;
        }

        public float GetOneWayLagInSeconds()
        {
            return oneWayLagInSeconds;
        }
    }
}
