/*
 * The GC-suffixed methods match by name the messages sent here through TestGCWithRPC and read
 * their byte payloads. On each restart the Climb coroutine starts over. On the server it resets
 * the level modules, tells the peers to reset and waits for an acknowledgement before spawning the
 * first module. Then, each frame, every peer reports its local player's new best height, and the
 * server spawns a module whenever BeanstalkClimb.ModuleDue agrees.
 */
using System.Collections;
using UnityEngine;

// Online versus on the Beanstalk: each player's tally rises to the height he climbs (muffins still count), so
// MultiPlayerGC's race holds; the server spawns the level's modules for both.
public class MultiPlayerGCBeanstalk : MultiPlayerGC
{
    /// <summary>
    /// The payload is the player ID and then the tally; the height is applied before the death is
    /// recorded.
    /// </summary>
    public void PlayerDiedBSGC(byte[] bytes)
    {
        SetRemoteHeightGC(bytes);
        PlayerDiedRPC(int.Parse(StringUtils.GetStringParamsFromBytes(bytes)[0]));
    }

    public void SetRemoteHeightGC(byte[] bytes)
    {
        string[] buffer = StringUtils.GetStringParamsFromBytes(bytes);
        SetHeight(playerControllers[int.Parse(buffer[0])], int.Parse(buffer[1]));
    }

    public void ResetToInitialStateGC(byte[] bytes)
    {
        gc.LevelModuleController.ResetToInitialState();
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("ResetToInitialStateAckGC", new byte[1]);
    }

    /// <summary>
    /// This sets the flag Climb waits on; acks from several peers set the same flag, so the first
    /// one ends the wait.
    /// </summary>
    public void ResetToInitialStateAckGC(byte[] bytes)
    {
        resetToInitialStateAckGC = true;
    }

    public void SpawnPlatformGC(byte[] bytes)
    {
        // Spawns the module index the server chose, so both sides build the same level.
        gc.LevelModuleController.SpawnModule(int.Parse(StringUtils.GetStringFromBytes(bytes)));
    }

    public void ForceEnterDeathScreenGC(byte[] bytes)
    {
        DeactivatePlayers();
        ShowDeathScreen();
    }

    public override void SpawnLevelModule()
    {
        // Passes -1 and sends the index SpawnModule returns, so every peer spawns that same
        // module.
        int moduleIndex = gc.LevelModuleController.SpawnModule(-1);
        TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SpawnPlatformGC", StringUtils.GetBytesFromString(moduleIndex.ToString()));
    }

    public override void OnPlayerDied(PlayerController aPC)
    {
        // Only a local death is announced; remote deaths arrive through PlayerDiedBSGC, with the
        // tally so the height is set first.
        if (aPC.IsLocal)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("PlayerDiedBSGC", StringUtils.GetBytesFromParams(aPC.PlayerID, muffinsPerPlayer[aPC]));
            PlayerDiedRPC(aPC.PlayerID);
        }
    }

    protected override void RestartLevel()
    {
        base.RestartLevel();
        // Stopping first keeps a single Climb running across restarts.
        StopCoroutine("Climb");
        StartCoroutine("Climb");
    }

    private IEnumerator Climb()
    {
        if (isOnlineMultiplayerServer)
        {
            gc.LevelModuleController.ResetToInitialState();
            TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("ResetToInitialStateGC", new byte[1]);
            // Clearing the flag after the wait makes the next restart wait for a fresh ack.
            while (!resetToInitialStateAckGC)
            {
                yield return null;
            }
            resetToInitialStateAckGC = false;
            SpawnLevelModule();
        }
        while (true)
        {
            PlayerController pc = gc.playerController;
            int height = BeanstalkClimb.Height(pc);
            // Only a new best height is sent. Example: tally 7 and height 9 sends 9, while a drop
            // to 5 sends nothing.
            if (height > muffinsPerPlayer[pc])
            {
                TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SetRemoteHeightGC", StringUtils.GetBytesFromParams(pc.PlayerID, height));
                SetHeight(pc, height);
            }
            if (isOnlineMultiplayerServer && BeanstalkClimb.ModuleDue(playerControllers))
            {
                SpawnLevelModule();
            }
            yield return null;
        }
    }

    // the one climbing past a fallen opponent ends the round for both
    private void SetHeight(PlayerController pc, int height)
    {
        // Heights not above the current tally are ignored, so repeated or late messages change
        // nothing.
        if (height <= muffinsPerPlayer[pc])
        {
            return;
        }
        if (pc.IsLocal)
        {
            muffinsGathered = height;
        }
        muffinsPerPlayer[pc] = height;
        if (maxCollectedMuffins < height)
        {
            maxCollectedMuffins = height;
            // Only the local peer sends the end message, and it applies that message to itself
            // directly as well.
            if (deadPlayers > 0 && pc.IsLocal)
            {
                TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("ForceEnterDeathScreenGC", new byte[1]);
                ForceEnterDeathScreenGC(null);
            }
        }
        UpdateInGameMuffinCount();
    }
}
