/*
 * Runs the two-player online cooperative mode, where each peer collects its own muffin and a
 * surviving player revives a dead teammate by picking up that teammate's muffin or gift. Local
 * actions send their parameters through SteamController.SendBytesMessage and then call the same
 * RPC method directly, and incoming byte messages are parsed by the matching GC handlers into that
 * same call, so both peers run one code path with the same numbers. Muffin pickups are paired
 * through firstMuffinToSpawn: the first pickup is stored, and on the second the server announces
 * and spawns both replacements. deadPlayers, muffinsPerPlayer and the cached local player are
 * shared across these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerCOOPSTEAM : MultiplayerSTEAM
{

	/// <summary>
	/// Counts revives done by the local player through the muffin path; ComputeScore passes it to
	/// the revive achievement check and then resets it to zero.
	/// </summary>
	private int reviveCount;
	/// <summary>
	/// Best stored score for the loaded level, refreshed in ShowPerkSelectionMenu and shown beside
	/// the current score.
	/// </summary>
	private int maxScore;
	/// <summary>
	/// Cache for the LocalPlayerController property; it is filled on first use that finds a local
	/// player.
	/// </summary>
	private PlayerController localPlayerController;
	/// <summary>
	/// First pickup of a pair whose replacement spawn is still pending; null when no pickup is
	/// waiting to be paired.
	/// </summary>
	private MuffinToSPawn firstMuffinToSpawn;
	
	protected override void Awake()
	{
		base.Awake();
		
		// Set after base.Awake, so Instance refers to this object once Awake has finished.
		Instance = this;
	}
	
    /// <summary>
    /// The payload holds three string parameters parsed as x, y and z, in the order
    /// OnPlayerTouchedMuffin and OnPlayerCollectedGift write them.
    /// </summary>
    public void ReviveDeadPlayerGC(byte[] bytes)
    {
        string[] bytesToString = StringUtils.GetStringParamsFromBytes(bytes);

        ReviveDeadPlayerRPC(
                float.Parse(bytesToString[0]),
                float.Parse(bytesToString[1]),
                float.Parse(bytesToString[2]));
    }

    /// <summary>
    /// The payload is ignored; ownership and colours are derived locally from player indices and
    /// the server flag.
    /// </summary>
    public void ConfigureMuffinsGC(byte[] bytes)
    {
        ConfigureMuffinsRPC();
    }
	
	/// <summary>
	/// Parameter order matches PlayerTouchedMuffin's message: player ID, touched muffin pool index,
	/// new x, y, z, next muffin index, new character, spawn point index.
	/// </summary>
	public override void PlayerTouchedMuffinGC(byte[] bytes)
	{
        string[] bytesToString = StringUtils.GetStringParamsFromBytes(bytes);

		PlayerTouchedMuffinRPC(
				int.Parse(bytesToString[0]),
				int.Parse(bytesToString[1]),
                float.Parse(bytesToString[2]),
                float.Parse(bytesToString[3]),
                float.Parse(bytesToString[4]),
				int.Parse(bytesToString[5]),
				int.Parse(bytesToString[6]),
				int.Parse(bytesToString[7]));
	}
	
	/// <summary>
	/// Two parameters: the player ID and the gift's pool index.
	/// </summary>
	public void PlayerTouchedGiftGCCOOP(byte[] bytes)
	{
        string[] bytesToString = StringUtils.GetStringParamsFromBytes(bytes);
		
		PlayerTouchedGiftRPC(int.Parse(bytesToString[0]),
							 int.Parse(bytesToString[1]));
	}
	
	public override void SpawnMuffinRPC(int muffinType, int muffinIndex, float x, float y, float z, int spawnPointIndex)
	{
		DebugConsole.Log("Spawning Muffin: " + muffinType
						 +" position x: " + x 
						 + " y: " + y 
						 + " z: " + z
						 + " INDEX: " + spawnPointIndex
						 + " muffin Index: "  + muffinIndex);
		// Runs on both peers, either from a local call or from the SpawnMuffinGC message, with
		// identical arguments.
		inst.SpawnMuffin(muffinType, muffinIndex, x, y, z, spawnPointIndex);
	}
	
	/// <summary>
	/// Runs on both peers for each death. deadPlayers holds the count from before this death, so
	/// the first death takes the waiting-for-revive branch and a second death before any revive
	/// reaches ShowDeathScreen; for example the first death sees 0 and the teammate's later death
	/// sees 1.
	/// </summary>
	protected override void PlayerDiedRPC(int aPlayerID)
    {
        PlayerController currentPlayerDied = playerControllers[aPlayerID];

        currentPlayerDied.Alive = false;
        
        if (currentPlayerDied.IsLocal)
        {
	        // StopCoroutine with a name only stops coroutines started by name on that same
	        // component, so the name must match how it was started.
	        gc.StopCoroutine("DisplayPerkButtonWhenSlowdownIsAvailableAgain");
	        MuffinsGatheredWithoutEnemyKill = 0;

	        StartCoroutine("SendAchievements");
        }
		
		if (gc.ChristmasLevelLoaded)
		{
			currentPlayerDied.ShowSantaSack(false);
			
			ChangeChimneyState(false); 
		}

		// Removed from loadedPlayers here, so later code working on loaded players skips the dead
		// one.
		loadedPlayers.Remove(currentPlayerDied);
		
		if (deadPlayers > 0)
		{
			ShowDeathScreen();
			
			if (gc.HaloweenLevelLoaded && gc.Dracula)
			{
				gc.Dracula.PlayerDiedWhileAnimating();
			}
		}
		else
		{
			// Only the dying local peer respawns its carried gift, so exactly one peer sends
			// SpawnMuffinGC and both end up spawning it.
			if (gc.ChristmasLevelLoaded && currentPlayerDied.IsLocal)
			{
				MuffinScript muffin = inst.GetMuffinForPlayerController(currentPlayerDied);

				// The muffin is parented to the player only while being carried, so this test
				// means the gift was in the sack.
				if (muffin.transform.parent == currentPlayerDied.transform)
				{
					MuffinSpawnPoint mSpawnPoint = GetValidMuffinSpawnPositionWhenDie(muffin, true);
					Vector3 newMuffinPosition = GetSpawnPoint(mSpawnPoint);

					int muffinType = inst.GetMuffinTypeForPlayerController(currentPlayerDied);
					int spawnIndex = inst.muffinSpawnPositions.Items.IndexOf(mSpawnPoint);
					
					// Detached first so it stops following the player's transform before the
					// player is deactivated below.
					muffin.transform.parent = null;
					
					DebugConsole.Log("Spawning new muffin!!!");

                    SteamController.Instance.SendBytesMessage(
                        "SpawnMuffinGC",
                        StringUtils.GetBytesFromParams(
                        muffinType,
                        muffin.PoolIndex,
                        newMuffinPosition.x,
                        newMuffinPosition.y,
                        newMuffinPosition.z,
                        spawnIndex));			                   
										
					SpawnMuffinRPC(muffinType,
					               muffin.PoolIndex,
					               newMuffinPosition.x, newMuffinPosition.y, newMuffinPosition.z,
									spawnIndex);
				}
			}

			gc.textMultiplayerNotifications.gameObject.SetActive(true); 
			
			// A remote death means the local player survived and is told to pick up the teammate's
			// muffin; the muffin is unparented so it stays in the world.
			if (!currentPlayerDied.IsLocal)
			{
				MuffinScript muffin = inst.GetMuffinForPlayerController(currentPlayerDied);

				if(muffin.transform.parent == currentPlayerDied.transform)
				{
					muffin.transform.parent = null;
				}
			
				GeneralPurposeVariables.OtherPlayerDied = true;
				gc.textMultiplayerNotifications.SetText(Language.Instance.GetText("TEAMMATE_DIED") + "\n" + Language.Instance.GetText("PICK_UP_HIS_MUFFIN_TO_REVIVE_HIM"), true);
			}
			else
			{
				// The local player died: the pause view is opened and the player waits for the
				// teammate.
				gc.currCamera.EnterPauseMenu(true);
				gc.textMultiplayerNotifications.SetText(Language.Instance.GetText("WAITING_FOR_TEAMATE_TO_REVIVE"), true);
			}
		}
			
		// Incremented only after the branch above, so that check sees the count before this death.
		deadPlayers++;
		
		currentPlayerDied.Deactivate();
		// Deactivation comes before detonating the player's eggs and mines.
		currentPlayerDied.DetonateEggsAndMines();
	}
	
    /// <summary>
    /// Applies a pickup on both peers with the same arguments: feedback and character change for
    /// everyone, rewards only on the local peer, then LocalPlayerWithIDCollectedMuffin for scoring
    /// and respawn pairing.
    /// </summary>
    protected void PlayerTouchedMuffinRPC(int pID, int mID, float x, float y, float z, int newMID, int newCharacter, int spawnPointIndex)
    {
		PlayerController pc = playerControllers[pID];
        MuffinScript aMuffin = inst.GetMuffinForPlayerController(pc);

		// Notified only when a Diablo object is present in the level.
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
		
		// A Bull keeps its form and only records the new character as its previous type; every
		// other character switches weapon to the new character.
		if (pc.CurrentPlayerType.PlayerCharacterType == PlayerType.CharacterType.Bull)
		{
			( ( Bull )pc.CurrentPlayerType ).PreviousPlayerCharacterType = (PlayerType.CharacterType)newCharacter;
			
			if (pc.IsLocal)
			{
				Instantiator.Instance.SpawnFloatingText(aMuffin.transform.position + Vector3.up * 2.0f,
				                                        Language.Instance.GetText("CHARACTER_NAME_" + newCharacter));
			}
		}
		else
		{
			pc.ChangeWeaponRPC(newCharacter);
		}
		
        // Local rewards: a floating score of 30 and 30 XP per muffin, plus the first-muffin
        // achievement check.
        if (pc.IsLocal)
        {
			if (pc.characters[newCharacter].soundAppear)
			{
				VoiceManager.PlayLadyTaunt(pc.AudioSource, pc.characters[newCharacter].soundAppear); 
			}
			
            Instantiator.Instance.SpawnScoreText(aMuffin.transform.position, 30);

            if ( FirstMuffin() )
            {
				AchievementManager.AchFirstMuffinVersusCheck();
            }
			
			xpGathered += 30;
            muffinsGathered++;

            iTweenExtensions.PunchScale(gc.inGameMuffinIcon, Vector3.one * 0.06f, 1.0f, 0, true);
        }
		
		// The touched muffin's PoolIndex is passed as the muffin to deactivate, along with the
		// replacement data received from the sender.
		LocalPlayerWithIDCollectedMuffin(inst.GetMuffinTypeForPlayerController(pc),
										 newMID,
										 x, y, z,
										 aMuffin.PoolIndex, 
										 pc.PlayerID,
                                         spawnPointIndex);

        // Runs after xpGathered and muffinsGathered are updated, so the unlock check sees the new
        // totals.
        if (pc.IsLocal)
        {
            CheckIfUnlockOccured();
        }
    }	
	
    /// <summary>
    /// Revives the first player found dead at the given position and resets deadPlayers to 0, since
    /// after a revive nobody is dead.
    /// </summary>
    private void ReviveDeadPlayerRPC(float x, float y, float z)
    {
    	deadPlayers = 0;

		PlayerController dpc = GetDeadPlayerController();
		int pID = dpc.PlayerID;

		playerControllers[pID].SetPosition(new Vector3(x, y, z));

        playerControllers[pID].ActivateGO();
		
		// The revived local player gets music, the pause menu and hides the back-to-main-menu
		// button.
		if (dpc.IsLocal)
        {
			InitializeMusicManager();
			
			InitializePauseMenuController();
			
			gc.pauseMenuController.buttonBackToMainMenuFromMultiplayerGC.gameObject.SetActive(false);
        }
		
		// For a revived teammate, the other-player-died flag and notification are cleared, and
		// remote position syncing is turned off while WaitToTouchGround runs for that player.
		if (!dpc.IsLocal)
		{
			GeneralPurposeVariables.OtherPlayerDied = false;
            
            if (networkPlayerSyncGCForRemotePlayer)
			{
				networkPlayerSyncGCForRemotePlayer.SyncPosition = false;
			}
			
            StartCoroutine(WaitToTouchGround(dpc));

			gc.textMultiplayerNotifications.gameObject.SetActive(false);
		}
		
        // Particles are cleared before ShowAndSpawn, so effects from the death do not carry over.
        dpc.ClearParticles();
        dpc.ShowAndSpawn();

        // Stopping by name before starting keeps a single SyncPlayers coroutine; starting by name
        // twice would run two copies.
        if (dpc.IsLocal)
		{
			ShowGamePlayGui();
			
			StopCoroutine("SyncPlayers");
			StartCoroutine("SyncPlayers");
        }
		
		// Called for both local and remote revives with the revived player's ID.
		GodModeTimerRPC(pID);
    }

    /// <summary>
    /// Pool 0 belongs to player 0 and pool 1 to player 1; the colours are swapped between server
    /// and client, so the same pool is red on the server and blue on the client.
    /// AttachMuffinRadarDots uses the same swap.
    /// </summary>
    private void ConfigureMuffinsRPC()
    {
        inst.SetMuffinOwner(playerControllers[0], 0);
        inst.SetMuffinOwner(playerControllers[1], 1);

        if (isOnlineMultiplayerServer)
        {
            inst.SetMuffinColor(Color.red, 0);
            inst.SetMuffinColor(Color.blue, 1);
        }
        else
        {
            inst.SetMuffinColor(Color.blue, 0);
            inst.SetMuffinColor(Color.red, 1);
        }
    }
	
	/// <summary>
	/// The gift is attached to the carrier at zero local offset and hidden, and the sack is shown
	/// instead; BlinkLights is restarted by name so only one copy runs.
	/// </summary>
	public override void PlayerTouchedGiftRPC(int pID, int muffinID)
    {
        PlayerController pc = playerControllers[pID];
        SantaGiftScript gift = (SantaGiftScript) inst.GetMuffinForPlayerController(pc);

		pc.ShowSantaSack(true);		
		
        StopCoroutine("BlinkLights");
        StartCoroutine("BlinkLights");
		
		gift.SetCarrier(pc);
		gift.MakeInvisible(true);
        gift.transform.parent = pc.transform;
        gift.transform.localPosition = Vector3.zero;
    }
	
    /// <summary>
    /// Both arguments are ignored; the text always shows the local player's count and maxScore.
    /// </summary>
    [RPC]
    protected override void SetScoreRPC(int aPlayerID, int aScore)
    {
		int currMuffins = muffinsPerPlayer[gc.playerController];

		gc.pauseMenuController.currentScore.SetText(Language.Instance.GetText("SCORE") + " " + currMuffins + "   " + Language.Instance.GetText("HIGH_SCORE") + " " + maxScore, true);
	}

	/// <summary>
	/// Only the peer whose player touched the muffin acts. An own muffin is a normal pickup. A
	/// teammate's muffin counts only while that teammate is dead; it is credited to the owner and,
	/// outside Christmas levels, revives them one unit above the muffin. A living teammate's muffin
	/// is ignored.
	/// </summary>
	public override void OnPlayerTouchedMuffin(PlayerController aPC, MuffinScript aMuffin)
	{
		if (aPC.IsLocal)
        {
			if (aMuffin.Owner == aPC)
			{
				DebugConsole.LogRenrania(inst.GetMuffinTypeForPlayerController(aPC) + " type");
				PlayerTouchedMuffin(aMuffin, aPC, true);
			}
			else if (!aMuffin.Owner.Alive)
			{
				// pickUpItsOwn is false, so the new spawn point avoids the local player's muffin,
				// not the remote one's.
				PlayerTouchedMuffin(aMuffin, aMuffin.Owner, false);
				
				// In Christmas levels revival goes through OnPlayerCollectedGift.
				if (!gc.ChristmasLevelLoaded)
				{
					Vector3 playerPosition = aMuffin.transform.position + Vector3.up;
					
					SteamController.Instance.SendBytesMessage(
					    "ReviveDeadPlayerGC",
                        StringUtils.GetBytesFromParams(playerPosition.x, playerPosition.y, playerPosition.z));
					// Counted for the revive achievement; the gift revive path does not change
					// this counter.
					reviveCount++;
				
					ReviveDeadPlayerRPC(playerPosition.x, playerPosition.y, playerPosition.z);
				}
			}
		}
	}
	
	/// <summary>
	/// Handles gift collisions on the local peer. Collecting an own gift once sends and applies
	/// PlayerTouchedGiftRPC and sets PickedUp, so repeated collisions do nothing. Collecting a dead
	/// teammate's gift respawns that gift at a point away from the local muffin and revives the
	/// teammate one unit above where the gift was.
	/// </summary>
	public override void OnPlayerCollectedGift(PlayerController pc, SantaGiftScript gift)
	{
		if (pc.IsLocal)
        {
			if (gift.Owner == pc)
			{
				if (!gift.PickedUp)
				{
					// Turning off the drop component stops the gift's drop behaviour once it is
					// carried.
					gift.ObjectDropComponent.enabled = false;
					
					AudioUtils.PlaySoundClip(gift.GetComponent<AudioSource>(), gift.SoundPickup);
					
		            SteamController.Instance.SendBytesMessage(
		                "PlayerTouchedGiftGCCOOP",
		                StringUtils.GetBytesFromParams(pc.PlayerID, gift.PoolIndex));

					PlayerTouchedGiftRPC(pc.PlayerID, gift.PoolIndex);

					gift.PickedUp = true;
				}
			}
			else if (!gift.Owner.Alive)
			{
				Vector3 playerPosition = gift.transform.position + Vector3.up;
				
				MuffinScript muffin = inst.GetMuffinForPlayerController(gift.Owner);
				// false makes the chosen point differ from the local player's muffin spawn point.
				MuffinSpawnPoint mSpawnPoint = GetValidMuffinSpawnPositionWhenDie(muffin, false);
				Vector3 newMuffinPosition = GetSpawnPoint(mSpawnPoint);
				
				int muffinType = inst.GetMuffinTypeForPlayerController(gift.Owner);
				int spawnIndex = inst.muffinSpawnPositions.Items.IndexOf(mSpawnPoint);

                SteamController.Instance.SendBytesMessage(
                                "SpawnMuffinGC",
                                StringUtils.GetBytesFromParams(
                                muffinType,
                                muffin.PoolIndex,
                                newMuffinPosition.x,
                                newMuffinPosition.y,
                                newMuffinPosition.z,
                                spawnIndex));			                   

				SpawnMuffinRPC(muffinType,
				               muffin.PoolIndex,
				               newMuffinPosition.x, newMuffinPosition.y, newMuffinPosition.z,
								spawnIndex);

				AudioUtils.PlaySoundClip(gift.GetComponent<AudioSource>(), gift.SoundPickup);
				
				SteamController.Instance.SendBytesMessage(
					    "ReviveDeadPlayerGC",
				        StringUtils.GetBytesFromParams(
				        playerPosition.x,
				        playerPosition.y,
				        playerPosition.z));
				ReviveDeadPlayerRPC(playerPosition.x, playerPosition.y, playerPosition.z);
			}
		}
	}
	
	/// <summary>
	/// Delivery restores the gift's original parent, runs the normal muffin-touch path for scoring
	/// and respawn, and then the chimney entry, before clearing the carrier.
	/// </summary>
	public override void OnPlayerDeliveredGift(PlayerController pc, SantaGiftScript gift)
	{
		if (pc.IsLocal && pc)
        {
			gift.transform.parent = gift.MainParent;
			GamePlayController.Handler.OnPlayerTouchedMuffin(pc, gift);
			GamePlayController.Handler.OnPlayerEnterChimney(pc);
			
			gift.Carrier = null;
		}
	}
	
	/// <summary>
	/// canPressTapToStart is cleared at once so only the first press counts; ShowPerkSelectionMenu
	/// sets it again. The server sends the local count before every player's count is reset to 0.
	/// </summary>
	public override void OnButtonRestartPressed()
	{
		if (canPressTapToStart)
		{
			canPressTapToStart = false;
			
			deadPlayers = 0;
						
			if (isOnlineMultiplayerServer)
			{
                SteamController.Instance.SendBytesMessage(
                    "SetScoreGC",
                    StringUtils.GetBytesFromParams(0, muffinsPerPlayer[gc.playerController]));
			}
			
			StopCoroutine("WaitForRemotePlayerToBeReadyToRestart");
			StartCoroutine("WaitForRemotePlayerToBeReadyToRestart");
			
            foreach (PlayerController pc in playerControllers)
            {
                muffinsPerPlayer[pc] = 0;
            }
		}
	}
	
	/// <summary>
	/// Each awakened player is registered with a score of 0; radar dots are attached only to remote
	/// players.
	/// </summary>
	public override void OnPlayerHasAwaken(PlayerController aPlayerController)
	{
		playerControllers.Add(aPlayerController);
		
		if (!aPlayerController.IsLocal)
		{
			playerRadarDots.Add(gc.AttachRadarDotToTransform(aPlayerController.transform, gc.playerRadarDotTransform, gc.playerRadarDot));
		}
		
		muffinsPerPlayer.Add(aPlayerController, 0);
	}
	
    /// <summary>
    /// Re-arms the restart button, clears the remote ready flags and shows the perk menu with XP.
    /// The best score is stored per level, e.g. key "OnlineCoopScore3": stored 12 and current 15
    /// writes 15 and shows 15, while current 10 leaves 12 and shows 12.
    /// </summary>
    public override void ShowPerkSelectionMenu()
    {
		canPressTapToStart = true;
		
		readyToRestartForRemotePlayer = false;
        readyToRestartForRemotePlayerAck = false;
        
        gc.currCamera.EnterPauseMenu(true);
        gc.pauseMenuController.pauseCamera.enabled = true;

        gc.pauseMenuController.XpSet(xpGathered);
        gc.ShowGamePlayGUI(false);

        InitializeMusicManager();
        gc.pauseMenuController.ShowPerkSelectionMenu();

		string key = "OnlineCoopScore" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED;
		int currMuffins = muffinsPerPlayer[gc.playerController];
		int max = PrefsWriter.GetValue<int>(key, 0);

		if (max < currMuffins)
		{
			PrefsWriter.SetValue<int>(key, currMuffins);
			maxScore = currMuffins;
		}
		else
		{
			maxScore = max;
		}
		
		gc.pauseMenuController.scorePlayerRed.transform.parent.gameObject.SetActive(false);
		gc.pauseMenuController.currentScore.SetText(Language.Instance.GetText("SCORE") + " " + muffinsPerPlayer[gc.playerController] + "   " + Language.Instance.GetText("HIGH_SCORE") + " " + maxScore, true);
		
		gc.pauseMenuController.playerLevelText.transform.localPosition = gc.pauseMenuController.playerLevelTextPositionInMultiplayer.localPosition;
	}

    /// <summary>
    /// The loop does not stop at the first match, so the last local player in the list is cached;
    /// if none is local the field stays null and the search repeats on the next access.
    /// </summary>
    private PlayerController LocalPlayerController
    {
    	get
    	{
			if (localPlayerController == null)
			{
				foreach(PlayerController pc in playerControllers)
				{
					if (pc.IsLocal)
					{
						localPlayerController = pc;
					}
				}
			}
			
    		return localPlayerController;
    	}
    }

    /// <summary>
    /// Resets the lives UI position, picks the muffin icon material by level type (index 3 for
    /// Christmas, 6 for beanstalk, 0 otherwise) and hides the blue icon.
    /// </summary>
    public override void ShowGUI()
    {
        Transform playerLivesParent = gc.playerLivesUI[0].transform.parent;
        playerLivesParent.localPosition = gc.initialPlayerLivesParentPosition;
		
		if (gc.ChristmasLevelLoaded)
		{
			gc.inGameMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[3];
		}
		else if (gc.BeanStalkLevelLoaded)
		{
			gc.inGameMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[6];
		}
		else
		{
			gc.inGameMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[0];
		}
		
		gc.inGameMuffinIconBlue.SetActive(false);
    }
	
	/// <summary>
	/// Order matters: players and enemies are deactivated and muffins configured before the
	/// death-screen preparation, whose result decides the perk button state for the high-score
	/// display. Enemy spawning and syncing run only on the server.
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
		
		ConfigureMuffins();

		bool perkButtonDisplay = PrepareToEnterDeathScreen();

		ShowPerkSelectionMenu();
		
		ShowHighScoreIfNecessary(perkButtonDisplay);
		
		if (isOnlineMultiplayerServer)
		{
			StopCoroutine("SyncEnemies");
			StartCoroutine("SyncEnemies");
		}

		GeneralPurposeVariables.CanReceiveCloudUpdates = true;
	}

  	/// <summary>
  	/// Returns MuffinCountSet's result for the local player's count; ReadyToStartLevel passes it on
  	/// to ShowHighScoreIfNecessary.
  	/// </summary>
  	protected override bool PrepareToEnterDeathScreen()
    {
        return gc.pauseMenuController.MuffinCountSet(muffinsPerPlayer[gc.playerController]);

    }
	
	/// <summary>
	/// After half a second, picks a spawn point far from the local player, then one far from the
	/// remote player that differs from it, takes the next object from pools 0 and 1, sends both
	/// spawns, and waits the one-way lag before spawning locally, so both peers spawn at about the
	/// same moment.
	/// </summary>
	protected override IEnumerator SpawnMuffinCR()
	{
		yield return new WaitForSeconds(0.5f);

		MuffinSpawnPoint sp = GetFirstTimeValidMuffinSpawnPosition(LocalPlayerController, null);
		int spawnIndexlocal = inst.muffinSpawnPositions.Items.IndexOf(sp);
		Vector3 vLocal = GetSpawnPoint(sp);

		sp = GetFirstTimeValidMuffinSpawnPosition(RemotePlayerController, sp);
		int spawnIndexRemote = inst.muffinSpawnPositions.Items.IndexOf(sp);
		Vector3 vRemote = GetSpawnPoint(sp);
		
		int muffinIndexLocal = inst.muffinPools[0].GetNextObject().PoolIndex;
	
		int muffinIndexRemote = inst.muffinPools[1].GetNextObject().PoolIndex;

        SteamController.Instance.SendBytesMessage(
            "SpawnMuffinGC",
            StringUtils.GetBytesFromParams(0,
            muffinIndexLocal,
            vLocal.x,
            vLocal.y,
            vLocal.z,
            spawnIndexlocal));

        SteamController.Instance.SendBytesMessage(
            "SpawnMuffinGC",
            StringUtils.GetBytesFromParams(1,
            muffinIndexRemote,
            vRemote.x,
            vRemote.y,
            vRemote.z,
            spawnIndexRemote));
		
		yield return new WaitForSeconds(networkLag.GetOneWayLagInSeconds());
		
		SpawnMuffinRPC(0,
						 muffinIndexLocal,
						 vLocal.x, vLocal.y, vLocal.z,
						 spawnIndexlocal);

		SpawnMuffinRPC(1,
						 muffinIndexRemote,
						 vRemote.x, vRemote.y, vRemote.z,
						 spawnIndexRemote);
	}
	
	/// <summary>
	/// Radar colours follow the same server and client swap as ConfigureMuffinsRPC, so each pool's
	/// dot matches its muffin colour.
	/// </summary>
	protected override void AttachMuffinRadarDots()
	{
		if (isOnlineMultiplayerServer)
		{
			foreach(MuffinScript m in inst.muffinPools[0].Items)
			{
				gc.AttachRadarDotToTransform(m.transform, gc.muffinRadarDotTransform, gc.muffinRadarDotRed);
			}
	
			foreach(MuffinScript m in inst.muffinPools[1].Items)
			{
				gc.AttachRadarDotToTransform(m.transform, gc.muffinRadarDotTransform, gc.muffinRadarDotBlue);
			}
		}
		else
		{
			foreach(MuffinScript m in inst.muffinPools[1].Items)
			{
				gc.AttachRadarDotToTransform(m.transform, gc.muffinRadarDotTransform, gc.muffinRadarDotRed);
			}
	
			foreach(MuffinScript m in inst.muffinPools[0].Items)
			{
				gc.AttachRadarDotToTransform(m.transform, gc.muffinRadarDotTransform, gc.muffinRadarDotBlue);
			}		
		}

	}
	
	protected override void RestoreTextMultiplayerText()
	{
		gc.textMultiplayerNotifications.SetText(Language.Instance.GetText("WAITING_FOR_TEAMATE_TO_REVIVE"), true);
	}
	
	/// <summary>
	/// Clears any half-finished pair before the base restart, so a leftover pickup is not paired
	/// with the first pickup of the new round.
	/// </summary>
	protected override void RestartLevel()
	{
		firstMuffinToSpawn = null;
		base.RestartLevel();
	}
	
	/// <summary>
	/// Hides the touched muffin at once, picks a new spawn point and random character, takes the
	/// next index from pool 0, then sends the message and applies the same values locally.
	/// </summary>
	protected void PlayerTouchedMuffin(MuffinScript aMuffin, PlayerController aPC, bool pickUpItsOwn)
	{
        aMuffin.gameObject.SetActive(false);

        MuffinSpawnPoint mSpawnPoint = GetValidMuffinSpawnPosition(aMuffin, pickUpItsOwn);
        Vector3 newMuffinPosition = GetSpawnPoint(mSpawnPoint);
		
		int newMID = (int)GetNewRandomCharacterType(aPC); 

		int muffinIndex = inst.muffinPools[0].GetNextObject().PoolIndex;
        int spawnIndex = inst.muffinSpawnPositions.Items.IndexOf(mSpawnPoint);

        SteamController.Instance.SendBytesMessage(
        "PlayerTouchedMuffinGC",
        StringUtils.GetBytesFromParams(
        aPC.PlayerID,
        aMuffin.PoolIndex,
        newMuffinPosition.x,
        newMuffinPosition.y,
        newMuffinPosition.z,
        muffinIndex,
        newMID,
        spawnIndex));
        PlayerTouchedMuffinRPC(
            aPC.PlayerID,
            aMuffin.PoolIndex,
            newMuffinPosition.x, newMuffinPosition.y, newMuffinPosition.z,
            muffinIndex, newMID,
            spawnIndex);
    }

    /// <summary>
    /// Pairs pickups: the first stores its replacement in firstMuffinToSpawn; on the second the
    /// server spawns both, while the client only clears the stored one and waits for the server's
    /// messages. For example, pickups at spawn points 4 then 7 make the server send and spawn 4 and
    /// 7. Every pickup adds one to the player's score.
    /// </summary>
    protected void LocalPlayerWithIDCollectedMuffin(int muffinType, int muffinIndex, float x, float y, float z, int muffinToDeactivate, int aPlayerID, int spawnPointIndex)
    {
		// Element 0 of the pool for muffinType is the one deactivated here.
		MuffinScript deactiveM = inst.muffinPools[muffinType][0];
        deactiveM.gameObject.SetActive(false);

        if (firstMuffinToSpawn == null)
        {
        	DebugConsole.LogRenrania("LocalPlayerWithIDCollectedMuffin " + muffinType + " " + spawnPointIndex);
            firstMuffinToSpawn = new MuffinToSPawn(
                muffinType, x, y, z, inst.muffinSpawnPositions.Items[spawnPointIndex], spawnPointIndex);
        }
        else if (isOnlineMultiplayerServer)
        {
	        DebugConsole.LogRenrania("Spawn muffin " + muffinType + " " + spawnPointIndex);

            StartCoroutine(SpawnNextMuffin(muffinType, muffinIndex, x, y, z, spawnPointIndex));
        }
        else
        {
            firstMuffinToSpawn = null;
        }

        PlayerController player = playerControllers[aPlayerID];
        muffinsPerPlayer[player]++;
		
		UpdateInGameMuffinCount();
    }

    /// <summary>
    /// Sends both spawns, waits the one-way lag, then spawns them locally. Both use the same
    /// muffinIndex; the first takes type and position from firstMuffinToSpawn, the second from the
    /// arguments.
    /// </summary>
    protected IEnumerator SpawnNextMuffin(int muffinType, int muffinIndex, float x, float y, float z, int spawnPointIndex)
    {
        SteamController.Instance.SendBytesMessage(
            "SpawnMuffinGC",
            StringUtils.GetBytesFromParams(
            firstMuffinToSpawn.muffinType,
            muffinIndex,
            firstMuffinToSpawn.xPosition,
            firstMuffinToSpawn.yPosition,
            firstMuffinToSpawn.zPosition,
            firstMuffinToSpawn.index));
        SteamController.Instance.SendBytesMessage(
            "SpawnMuffinGC",
            StringUtils.GetBytesFromParams(
            muffinType,
            muffinIndex,
            x,
            y,
            z,
            spawnPointIndex));

        yield return new WaitForSeconds(networkLag.GetOneWayLagInSeconds());

        inst.SpawnMuffin(firstMuffinToSpawn.muffinType, muffinIndex,
						 firstMuffinToSpawn.xPosition, firstMuffinToSpawn.yPosition, firstMuffinToSpawn.zPosition,
						 firstMuffinToSpawn.index);
        inst.SpawnMuffin(muffinType, muffinIndex, x, y, z, spawnPointIndex);

        // Cleared only after both spawns, so the next pickup starts a new pair.
        firstMuffinToSpawn = null;
    }
	
	/// <summary>
	/// Flags the enemy spawner for reset, runs the COOP achievement checks with this round's totals
	/// and resets reviveCount for the next round.
	/// </summary>
	protected override void ComputeScore()
	{
		Instantiator.Instance.ResetEnemySpawner = true;
		AchievementManager.AchTotalMuffinCOOPCheck(muffinsGathered);
		AchievementManager.AchSingleMuffinCOOPCheck(muffinsGathered);
		AchievementManager.AchReviveCOOPCheck(reviveCount);
		
		reviveCount = 0;
	}

    public override void UpdateInGameMuffinCount()
    {
        // Shows 0 until both players are registered, since the local player's entry may not exist
        // before then.
        if (playerControllers.Count < 2)
        {
        	gc.inGameMuffinCount.SetText("0", true);
        }
        else
        {
        	gc.inGameMuffinCount.SetText(muffinsPerPlayer[gc.playerController].ToString(), true);
        }
    }

    private void ConfigureMuffins()
    {
        ConfigureMuffinsRPC();
    }
	
	/// <summary>
	/// In solo play both muffins turn yellow, and element 0 of the teammate's pool (pool 1 on the
	/// server, pool 0 on the client) is hidden before the base handling.
	/// </summary>
	protected override void GoSolo(string aMessage)
	{
		inst.SetMuffinColor(Color.yellow, 0);
		inst.SetMuffinColor(Color.yellow, 1);
		
		if (isOnlineMultiplayerServer)
		{
			DebugConsole.LogRenrania("Go Solo Server");
			inst.muffinPools[1][0].gameObject.SetActive(false);
		}
		else
		{
			inst.muffinPools[0][0].gameObject.SetActive(false);
		}
		
		base.GoSolo(aMessage);
	}

	/// <summary>
	/// Picks the next point from the muffin's current spawn point that differs from the other
	/// muffin's point.
	/// </summary>
	public MuffinSpawnPoint GetValidMuffinSpawnPositionWhenDie(MuffinScript muffin, bool pickedUpItsOwn)
    {
        return muffin.SpawnPoint.GetNextSpawnPointDifferentFromOtherMuffinPosition(
                GetOtherMuffinPosition(pickedUpItsOwn));
    }

    /// <summary>
    /// While a pair is pending, the new point must differ from the stored first spawn point instead
    /// of the other muffin's current point, so the two replacements never share a point.
    /// </summary>
    public MuffinSpawnPoint GetValidMuffinSpawnPosition(MuffinScript muffin, bool pickedUpItsOwn)
    {
        if (firstMuffinToSpawn != null)
        {
            return muffin.SpawnPoint.GetNextSpawnPointDifferentFromOtherMuffinPosition(
                firstMuffinToSpawn.spawnPoint);
        }
		else
		{
			return muffin.SpawnPoint.GetNextSpawnPointDifferentFromOtherMuffinPosition(
	                GetOtherMuffinPosition(pickedUpItsOwn));
		}
    }

    /// <summary>
    /// true returns the remote player's muffin spawn point, false the local player's.
    /// </summary>
    private MuffinSpawnPoint GetOtherMuffinPosition(bool pickedUpItsOwn)
    {
        MuffinSpawnPoint otherMuffinPos;
        if (pickedUpItsOwn)
        {
			otherMuffinPos = inst.GetMuffinForPlayerController(RemotePlayerController).SpawnPoint;
        }
        else
        {
			otherMuffinPos = inst.GetMuffinForPlayerController(LocalPlayerController).SpawnPoint;
        }
        return otherMuffinPos;
    }

    private PlayerController GetDeadPlayerController()
    {
        foreach (PlayerController pc in playerControllers)
        {
            if (!pc.Alive)
            {
                return pc;
            }
        }

        // If no player is dead, player 0 is returned.
        return playerControllers[0];
    }
	
	/// <summary>
	/// The list is ordered silver, gold, normal, so index 0 is silver, 1 gold and 2 normal.
	/// </summary>
	public override List<ObjectPool<MuffinScript>> OnPopulateMuffinsPool(ObjectPool<MuffinScript> normalMuffins, ObjectPool<MuffinScript> silverMuffins, ObjectPool<MuffinScript> goldMuffins)
	{
		List<ObjectPool<MuffinScript>> muffinsPool = new List<ObjectPool<MuffinScript>>();

		muffinsPool.Add(silverMuffins);
		muffinsPool.Add(goldMuffins);
		muffinsPool.Add(normalMuffins);
        
		return muffinsPool;
	}
	
    /// <summary>
    /// Random offset within the point's radius, flattened to x and y with z dropped; e.g. radius 2
    /// and unit vector (0.6, 0, 0.8) give offset (1.2, 0, 0).
    /// </summary>
    private Vector3 GetSpawnPoint(MuffinSpawnPoint sp)
    {
        Vector3 position = UnityEngine.Random.onUnitSphere * sp.spawnPointRadius;

        return sp.transform.position + new Vector3(position.x, position.y, 0);
    }
    
    /// <summary>
    /// With one spawn point it is returned directly. Otherwise farthest2 tracks the index of the
    /// largest squared distance and farthest1 the index that held the maximum before it. E.g.
    /// squared distances 4, 9, 1, 16 end with farthest2 = 3 and farthest1 = 1; if the first point
    /// is farthest, both stay 0.
    /// </summary>
    public MuffinSpawnPoint GetFirstTimeValidMuffinSpawnPosition(PlayerController pc, MuffinSpawnPoint sp)
    {
        Vector3 pcPosition = pc.transform.position;
        
        if (inst.muffinSpawnPositions.Items.Count == 1)
        {
            return inst.muffinSpawnPositions.Items[0];
        }
        
        int farthest1 = 0;
        float maxDistance1 = 0;
        int farthest2 = 0;

        for (int i = 0; i < inst.muffinSpawnPositions.Items.Count; i++)
        {
            if ((inst.muffinSpawnPositions.Items[i].transform.position - pcPosition).sqrMagnitude > maxDistance1)
            {
                maxDistance1 = (inst.muffinSpawnPositions.Items[i].transform.position - pcPosition).sqrMagnitude;
                farthest1 = farthest2;
                farthest2 = i; 
            }
        }
        
        // Without an excluded point, or when neither candidate is sp, one of the two is chosen at
        // random; otherwise the candidate that is not sp is returned.
        if (sp == null || (sp != null && inst.muffinSpawnPositions.Items[farthest2] != sp 
                            && inst.muffinSpawnPositions.Items[farthest1] != sp))
        {
            return UnityEngine.Random.Range(0, 2) == 0 ? inst.muffinSpawnPositions.Items[farthest2]
                                       : inst.muffinSpawnPositions.Items[farthest1];
        }
        else if (sp != null && inst.muffinSpawnPositions.Items[farthest2] == sp)
        {
            return inst.muffinSpawnPositions.Items[farthest1];
        }
        else if (sp != null && inst.muffinSpawnPositions.Items[farthest1] == sp)
        {
            return inst.muffinSpawnPositions.Items[farthest2];
        }

        return inst.muffinSpawnPositions.Items[farthest2];
    }
    
    /// <summary>
    /// Holds a stored replacement spawn: type, position, the spawn point object for exclusion
    /// checks and its index for the network message.
    /// </summary>
    private class MuffinToSPawn
    {
		public int muffinType;
        public float xPosition;
        public float yPosition;
        public float zPosition;
        public MuffinSpawnPoint spawnPoint;
		public int index;

        public MuffinToSPawn(int muffinType, float xPosition, float yPosition, float zPosition,
                             MuffinSpawnPoint spawnPoint, int index)
        {
        	this.muffinType = muffinType;

            this.xPosition = xPosition;
            this.zPosition = zPosition;
            this.yPosition = yPosition;

            this.spawnPoint = spawnPoint;
            
            this.index = index;
        }
    }
}
