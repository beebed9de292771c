/*
 * Runs the online two-player cooperative mode. Each player owns one muffin, and a teammate can
 * revive a dead partner by picking up the partner's muffin or, on Christmas levels, the partner's
 * gift. A local action is broadcast to peers through TestGCWithRPC.SendMessageToAllPeersWithBytes
 * as string parameters and then applied locally by the matching RPC method. Incoming messages
 * reach the *GC methods, which parse the parameters and call the same RPC methods. Muffin respawns
 * are paired through firstMuffinToSpawn: the first pickup stores a spawn, and the second pickup
 * makes the server broadcast and spawn both. The best score for each level is stored through
 * PrefsWriter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

internal class MultiPlayerCOOPGC : MultiPlayerGC {

	/// <summary>
	/// Counts revives done from this peer by picking up a dead teammate's muffin. ComputeScore
	/// passes it to the revive achievement check and then resets it.
	/// </summary>
	private int reviveCount = 0;
	/// <summary>
	/// Best stored score for the loaded level. ShowPerkSelectionMenu refreshes it, and it is shown
	/// beside the current score.
	/// </summary>
	private int maxScore = 0;

	/// <summary>
	/// Cache filled lazily by LocalPlayerController.
	/// </summary>
	private PlayerController localPlayerController = null;

	/// <summary>
	/// Holds the first of a pair of collected muffins whose respawn is still pending. Null means
	/// nothing is pending.
	/// </summary>
	private MuffinToSPawn firstMuffinToSpawn = null;

	/// <summary>
	/// Pending spawn record. index is the position of spawnPoint in
	/// inst.muffinSpawnPositions.Items, so peers can rebuild the spawn point from an int.
	/// </summary>
	private class MuffinToSPawn
	{
		public int muffinType;
		public float xPosition, yPosition, zPosition;
		public MuffinSpawnPoint spawnPoint;
		public int index;

		public MuffinToSPawn(int muffinType, float xPosition, float yPosition, float zPosition, MuffinSpawnPoint spawnPoint, int index)
		{
			this.muffinType = muffinType;
			this.xPosition = xPosition;
			this.zPosition = zPosition;
			this.yPosition = yPosition;
			this.spawnPoint = spawnPoint;
			this.index = index;
		}
	}

	#region SEND OF GC
	protected override void Awake()
	{
		base.Awake();
		// Set after base.Awake so the static instance ends up pointing at this cooperative
		// controller.
		MultiPlayerGC.Instance = this;
	}

	public void ReviveDeadPlayerGC(byte[] bytes)
	{
		string[] parameters = StringUtils.GetStringParamsFromBytes(bytes);
		// Parameters are x, y and z of the revive position, as sent by OnPlayerTouchedMuffin and
		// OnPlayerCollectedGift.
		ReviveDeadPlayerRPC(float.Parse(parameters[0]), float.Parse(parameters[1]), float.Parse(parameters[2]));
	}

	/// <summary>
	/// The payload is ignored because every peer assigns muffin owners and colours on its own.
	/// </summary>
	public void ConfigureMuffinsGC(byte[] bytes)
	{
		ConfigureMuffinsRPC();
	}

	public override void PlayerTouchedMuffinGC(byte[] bytes)
	{
		string[] parameters = StringUtils.GetStringParamsFromBytes(bytes);
		// Parameter order follows the send in PlayerTouchedMuffin: player ID, touched muffin pool
		// index, x, y, z, new muffin index, new character, spawn point index.
		PlayerTouchedMuffinRPC(int.Parse(parameters[0]), int.Parse(parameters[1]), float.Parse(parameters[2]), float.Parse(parameters[3]), float.Parse(parameters[4]), int.Parse(parameters[5]), int.Parse(parameters[6]), int.Parse(parameters[7]));
	}

	public void PlayerTouchedGiftGCCOOP(byte[] bytes)
	{
		string[] parameters = StringUtils.GetStringParamsFromBytes(bytes);
		// Parameters are the player ID and the gift pool index.
		PlayerTouchedGiftRPC(int.Parse(parameters[0]), int.Parse(parameters[1]));
	}
	#endregion

	#region RPC 
	[RPC]
	public override void SpawnMuffinRPC(int muffinType, int muffinIndex, float x, float y, float z, int spawnPointIndex)
	{
		inst.SpawnMuffin(muffinType, muffinIndex, x, y, z, spawnPointIndex);
	}

	/// <summary>
	/// deadPlayers counts deaths since the last revive. When it is 0, the teammate is still alive
	/// and a notification is shown; when it is above 0, both players are down and the death screen
	/// opens.
	/// </summary>
	[RPC]
	protected override void PlayerDiedRPC(int aPlayerID)
	{
		PlayerController pc = playerControllers[aPlayerID];
		pc.Alive = false;

		if (pc.IsLocal)
		{
			gc.StopCoroutine("DisplayPerkButtonWhenSlowdownIsAvailableAgain");
			MuffinsGatheredWithoutEnemyKill = 0;
			StartCoroutine("SendAchievements");
		}

		if (gc.ChristmasLevelLoaded)
		{
			pc.ShowSantaSack(false);
			ChangeChimneyState(false);
		}

		// Removes the dead player from loadedPlayers.
		loadedPlayers.Remove(pc);

		if (deadPlayers > 0)
		{
			ShowDeathScreen();

			if (gc.HaloweenLevelLoaded && gc.Dracula)
				gc.Dracula.PlayerDiedWhileAnimating();
		}
		else
		{
			// On Christmas levels, a dying local player whose gift is still parented to them drops
			// it. The owner's muffin respawns at a point different from the other muffin, and the
			// spawn is broadcast and then applied here.
			if (gc.ChristmasLevelLoaded && pc.IsLocal)
			{
				MuffinScript muffin = inst.GetMuffinForPlayerController(pc);
				//CHECK IF MUFFIN CAME BACK TO ITS PARENT
				if (muffin.transform.parent == pc.transform)
				{
					MuffinSpawnPoint spawnPoint = GetValidMuffinSpawnPositionWhenDie(muffin, true);
					Vector3 position = GetSpawnPoint(spawnPoint);
					int muffinType = inst.GetMuffinTypeForPlayerController(pc);
					int spawnPointIndex = inst.muffinSpawnPositions.Items.IndexOf(spawnPoint);

					TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SpawnMuffinGC", StringUtils.GetBytesFromParams(muffinType, muffin.PoolIndex, position.x, position.y, position.z, spawnPointIndex));
					SpawnMuffinRPC(muffinType, muffin.PoolIndex, position.x, position.y, position.z, spawnPointIndex);
				}
			}

			gc.textMultiplayerNotifications.gameObject.SetActive(true);

			if (!pc.IsLocal)
			{
				GeneralPurposeVariables.OtherPlayerDied = true;
				gc.textMultiplayerNotifications.SetText(Language.Instance.GetText("TEAMMATE_DIED") + "\n" + Language.Instance.GetText("PICK_UP_HIS_MUFFIN_TO_REVIVE_HIM"));
			}
			else
			{
				gc.currCamera.EnterPauseMenu(true);
				gc.textMultiplayerNotifications.SetText(Language.Instance.GetText("WAITING_FOR_TEAMATE_TO_REVIVE"));
			}
		}
		// Incremented after the branch, so the first death takes the notification path and the
		// second takes the death screen.
		deadPlayers++;

		pc.Deactivate();
		// Deactivates the player only after the notifications and respawn have read its state.
		pc.DetonateEggsAndMines();
	}

	/// <summary>
	/// Runs on every peer for one pickup. A Bull keeps its form and only records newCharacter as
	/// its previous type; any other type switches weapon. Only the local peer gains 30 XP, the
	/// score text and the muffin count.
	/// </summary>
	[RPC]
	protected void PlayerTouchedMuffinRPC(int pID, int mID, float x, float y, float z, int newMID, int newCharacter, int spawnPointIndex)
	{
		PlayerController pc = playerControllers[pID];
		MuffinScript muffin = inst.GetMuffinForPlayerController(pc);
		if (gc.Diablo)
			gc.Diablo.OneMuffinWasPicked();

		if (gc.ChristmasLevelLoaded)
		{
			pc.ShowSantaSack(false);
			ChangeChimneyState(false);
		}

		AudioUtils.PlaySoundClip(pc.AudioSource, pc.transformSound);
		if (pc.CurrentPlayerType.PlayerCharacterType == PlayerType.CharacterType.Bull)
		{
			((Bull)pc.CurrentPlayerType).PreviousPlayerCharacterType = (PlayerType.CharacterType)newCharacter;

			if (pc.IsLocal)
				Instantiator.Instance.SpawnFloatingText(muffin.transform.position + (Vector3.up * 2f), Language.Instance.GetText("CHARACTER_NAME_" + newCharacter));
		}
		else
			pc.ChangeWeaponRPC(newCharacter);

		if (pc.IsLocal)
		{
			if (pc.characters[newCharacter].soundAppear)
				VoiceManager.PlayLadyTaunt(pc.AudioSource, pc.characters[newCharacter].soundAppear);
			Instantiator.Instance.SpawnScoreText(muffin.transform.position, 30);

			if (FirstMuffin())
				AchievementManager.AchFirstMuffinVersusCheck();

			xpGathered += 30;
			muffinsGathered++;
			iTweenExtensions.PunchScale(gc.inGameMuffinIcon, Vector3.one * 0.06f, 1f, 0, true);
		}

		// newMID becomes the next muffin index, and the touched muffin's pool index is passed as
		// the one to deactivate.
		LocalPlayerWithIDCollectedMuffin(inst.GetMuffinTypeForPlayerController(pc), newMID, x, y, z, muffin.PoolIndex, pc.PlayerID, spawnPointIndex);

		if (pc.IsLocal)
			CheckIfUnlockOccured();
	}

	[RPC]
	private void ReviveDeadPlayerRPC(float x, float y, float z)
	{
		// Resetting to 0 makes the next death take the teammate-still-alive path again.
		deadPlayers = 0;

		// Picks the first player that is not alive. If both are alive, it falls back to player 0.
		PlayerController pc = GetDeadPlayerController();
		int pID = pc.PlayerID;

		playerControllers[pID].SetPosition(new Vector3(x, y, z));
		playerControllers[pID].ActivateGO();

		if (pc.IsLocal)
		{
			InitializeMusicManager();
			InitializePauseMenuController();
			gc.pauseMenuController.buttonBackToMainMenuFromMultiplayerGC.gameObject.SetActive(false);
		}

		if (!pc.IsLocal)
		{
			GeneralPurposeVariables.OtherPlayerDied = false;
			// A remote player that was just revived is not position-synced until WaitToTouchGround
			// finishes with it.
			if (networkPlayerSyncGCForRemotePlayer)
				networkPlayerSyncGCForRemotePlayer.SyncPosition = false;

			StartCoroutine(WaitToTouchGround(pc));
			gc.textMultiplayerNotifications.gameObject.SetActive(false);
		}

		pc.ClearParticles();
		pc.ShowAndSpawn();

		if (pc.IsLocal)
		{
			ShowGamePlayGui();
			// Stopped before it is started so two SyncPlayers loops never run at once.
			StopCoroutine("SyncPlayers");
			StartCoroutine("SyncPlayers");
		}
		// Gives the revived player temporary god mode.
		GodModeTimerRPC(pID);
	}

	[RPC]
	private void ConfigureMuffinsRPC()
	{
		// Pool 0 belongs to player 0 and pool 1 to player 1. The colours are swapped between
		// server and client, so the server sees pool 0 red and the client sees it blue, which
		// matches AttachMuffinRadarDots.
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

	[RPC]
	public override void PlayerTouchedGiftRPC(int pID, int muffinID)
	{
		PlayerController pc = playerControllers[pID];
		// On Christmas levels the player's muffin is a SantaGiftScript. The gift becomes
		// invisible, is parented to the carrier and is placed at its origin until it is delivered.
		var gift = (SantaGiftScript)inst.GetMuffinForPlayerController(pc);

		pc.ShowSantaSack(true);

		StopCoroutine(("BlinkLights"));
		// Restarting the blinking restarts the light effect on every pickup.
		StartCoroutine(("BlinkLights"));

		gift.SetCarrier(pc);

		gift.MakeInvisible(true);
		gift.transform.parent = pc.transform;
		gift.transform.localPosition = Vector3.zero;
	}

	[RPC]
	protected override void SetScoreRPC(int aPlayerID, int aScore)
	{
		string key = "OnlineCoopScore" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED;

		// The text always uses the local player's muffin count and the cached maxScore.
		int score = muffinsPerPlayer[gc.playerController];

		gc.pauseMenuController.currentScore.SetText(Language.Instance.GetText("SCORE") + " " + score + "   " + Language.Instance.GetText("HIGH_SCORE") + " " + maxScore);
	}
	#endregion

	#region Handler events

	/// <summary>
	/// Only touches made by the local player are handled. Touching your own muffin scores. Touching
	/// a dead teammate's muffin collects it on the owner's behalf and, outside Christmas levels,
	/// revives them one unit above the muffin. Touching a living teammate's muffin does nothing.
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
				PlayerTouchedMuffin(aMuffin, aMuffin.Owner, false);

				//SPECIAL CASES
				if (!gc.ChristmasLevelLoaded)
				{
					Vector3 spawnPosition = aMuffin.transform.position + Vector3.up;

					TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("ReviveDeadPlayerGC", StringUtils.GetBytesFromParams(spawnPosition.x, spawnPosition.y, spawnPosition.z));

					reviveCount++;
					ReviveDeadPlayerRPC(spawnPosition.x, spawnPosition.y, spawnPosition.z);
				}

			}
		}
	}

	public override void OnPlayerCollectedGift(PlayerController pc, SantaGiftScript gift)
	{
		if (pc.IsLocal)
		{
			if (gift.Owner == pc)
			{
				// PickedUp is set after the broadcast, so repeated touches of a carried gift are
				// ignored.
				if (gift.PickedUp == false)
				{
					gift.ObjectDropComponent.enabled = false;
					AudioUtils.PlaySoundClip(gift.GetComponent<AudioSource>(), gift.SoundPickup);
					TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("PlayerTouchedGiftGCCOOP", StringUtils.GetBytesFromParams(pc.PlayerID, gift.PoolIndex));
					PlayerTouchedGiftRPC(pc.PlayerID, gift.PoolIndex);
					gift.PickedUp = true;
				}
			}
			else if (!gift.Owner.Alive)
			{
				// A dead owner's gift respawns the owner's muffin away from the local player's
				// muffin (pickedUpItsOwn false), then revives the owner one unit above the gift.
				Vector3 spawnPosition = gift.transform.position + Vector3.up;
				var muffin = inst.GetMuffinForPlayerController(gift.Owner);
				MuffinSpawnPoint spawnPoint = GetValidMuffinSpawnPositionWhenDie(muffin, false);
				Vector3 position = GetSpawnPoint(spawnPoint);
				int muffinType = inst.GetMuffinTypeForPlayerController(gift.Owner);
				int spawnPointIndex = inst.muffinSpawnPositions.Items.IndexOf(spawnPoint);

				TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SpawnMuffinGC", StringUtils.GetBytesFromParams(muffinType, muffin.PoolIndex, position.x, position.y, position.z, spawnPointIndex));
				SpawnMuffinRPC(muffinType, muffin.PoolIndex, position.x, position.y, position.z, spawnPointIndex);
				AudioUtils.PlaySoundClip(gift.GetComponent<AudioSource>(), gift.SoundPickup);

				TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("ReviveDeadPlayerGC", StringUtils.GetBytesFromParams(spawnPosition.x, spawnPosition.y, spawnPosition.z));
				ReviveDeadPlayerRPC(spawnPosition.x, spawnPosition.y, spawnPosition.z);
			}
		}
	}

	public override void OnPlayerDeliveredGift(PlayerController pc, SantaGiftScript gift)
	{
		if (pc.IsLocal && pc)
		{
			// Delivery puts the gift back under MainParent and counts it as a muffin pickup by the
			// carrier before the chimney event runs.
			gift.transform.parent = gift.MainParent;
			GamePlayController.Handler.OnPlayerTouchedMuffin(pc, gift);
			GamePlayController.Handler.OnPlayerEnterChimney(pc);
			gift.Carrier = null;
		}
	}

	public override void OnButtonRestartPressed()
	{
		// canPressTapToStart allows only one restart per menu showing; ShowPerkSelectionMenu sets
		// it again.
		if (canPressTapToStart)
		{
			canPressTapToStart = false;

			deadPlayers = 0;
			if (isOnlineMultiplayerServer)
				TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SetScoreGC", StringUtils.GetBytesFromParams(0, muffinsPerPlayer[gc.playerController]));
			StopCoroutine("WaitForRemotePlayerToBeReadyToRestart");
			StartCoroutine("WaitForRemotePlayerToBeReadyToRestart");

			foreach (var playerController in playerControllers)
				muffinsPerPlayer[playerController] = 0;
		}
	}

	public override void OnPlayerHasAwaken(PlayerController aPlayerController)
	{
		// Registers a spawned player. Only remote players get a radar dot, and every player starts
		// with 0 muffins.
		playerControllers.Add(aPlayerController);

		if (!aPlayerController.IsLocal)
			playerRadarDots.Add(gc.AttachRadarDotToTransform(aPlayerController.transform, gc.playerRadarDotTransform, gc.playerRadarDot));

		muffinsPerPlayer.Add(aPlayerController, 0);
	}
	#endregion

	#region GUI

	public override void ShowPerkSelectionMenu()
	{
		canPressTapToStart = true;

		// Clears the restart handshake flags so WaitForRemotePlayerToBeReadyToRestart starts
		// fresh.
		readyToRestartForRemotePlayer = false;
		readyToRestartForRemotePlayerAck = false;

		gc.currCamera.EnterPauseMenu(true);
		gc.pauseMenuController.pauseCamera.enabled = true;

		gc.pauseMenuController.XpSet(xpGathered);

		gc.ShowGamePlayGUI(false);
		InitializeMusicManager();
		gc.pauseMenuController.ShowPerkSelectionMenu();

		/**MAX SCORE**/
		string key = "OnlineCoopScore" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED;
		int score = muffinsPerPlayer[gc.playerController];
		int scoreCheck = PrefsWriter.GetValue<int>(key, 0);
		// Stores the score only if it beats the saved one. For example, with 12 saved, a score of
		// 15 writes 15 and maxScore becomes 15, while a score of 8 keeps maxScore at 12.
		if (scoreCheck < score)
		{

			PrefsWriter.SetValue<int>(key, score);
			maxScore = score;
		}
		else
		{

			maxScore = scoreCheck;
		}

		// Hides the per-player score panel, since this mode shows one shared score line.
		gc.pauseMenuController.scorePlayerRed.transform.parent.gameObject.SetActive(false);

		gc.pauseMenuController.currentScore.SetText(Language.Instance.GetText("SCORE") + " " + muffinsPerPlayer[gc.playerController] + "   " + Language.Instance.GetText("HIGH_SCORE") + " " + maxScore);
		gc.pauseMenuController.playerLevelText.transform.localPosition = gc.pauseMenuController.playerLevelTextPositionInMultiplayer.localPosition;
	}
	#endregion

	PlayerController LocalPlayerController
	{
		get
		{
			// Scans only while the cache is null. If no player is local yet, null is returned and
			// the next call scans again.
			if (localPlayerController == null)
				foreach (var playerController in playerControllers)
				{
					if (playerController.IsLocal)
					{
						localPlayerController = playerController;
					}
				}
			return localPlayerController;
		}
	}

	public override void ShowGUI()
	{
		var lifeUIparent = gc.playerLivesUI[0].transform.parent;
		lifeUIparent.localPosition = gc.initialPlayerLivesParentPosition;

		// Picks the muffin icon material by level type: index 3 for Christmas, 6 for beanstalk, 0
		// otherwise.
		if (gc.ChristmasLevelLoaded)
			gc.inGameMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[3];
		else if (gc.BeanStalkLevelLoaded)
			gc.inGameMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[6];
		else {
			gc.inGameMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[0];
		}
		// The second, blue icon is hidden because this mode shows one count.
		gc.inGameMuffinIconBlue.SetActive(false);
	}

	public override void ReadyToStartLevel()
	{
		if (gc.TutorialGUIManager)
			gc.TutorialGUIManager.DeactivateAndDestroy();

		DeactivatePlayers();
		// Only the server spawns and syncs enemies; clients receive them.
		if (isOnlineMultiplayerServer)
			StartSpawningEnemies();

		DeactivateEnemies();
		ConfigureMuffins();

		// The result tells ShowHighScoreIfNecessary whether the muffin count unlocked a trophy.
		bool unlockedTrophy = PrepareToEnterDeathScreen();
		ShowPerkSelectionMenu();
		ShowHighScoreIfNecessary(unlockedTrophy);

		if (isOnlineMultiplayerServer)
		{
			StopCoroutine("SyncEnemies");
			StartCoroutine("SyncEnemies");
		}	
		GeneralPurposeVariables.CanReceiveCloudUpdates = true;
	}

	protected override bool PrepareToEnterDeathScreen()
	{
		return gc.pauseMenuController.MuffinCountSet(muffinsPerPlayer[gc.playerController]);
	}

	protected override IEnumerator SpawnMuffinCR()
	{
		// Waits half a second before choosing spawn points.
		yield return new WaitForSeconds(.5f);


		MuffinSpawnPoint sp =  GetFirstTimeValidMuffinSpawnPosition(LocalPlayerController, null);

		int spawnIndexlocal = inst.muffinSpawnPositions.Items.IndexOf(sp);
		Vector3 vLocal = GetSpawnPoint(sp);

		// The remote muffin's point is chosen with the local choice passed in, so the two muffins
		// avoid sharing a point.
		sp = GetFirstTimeValidMuffinSpawnPosition(RemotePlayerController, sp);
		int spawnIndexRemote = inst.muffinSpawnPositions.Items.IndexOf(sp);
		Vector3 vRemote = GetSpawnPoint(sp);

		int muffinIndexLocal = inst.muffinPools[0].GetNextObject().PoolIndex;
		int muffinIndexRemote = inst.muffinPools[1].GetNextObject().PoolIndex;

		TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SpawnMuffinGC", StringUtils.GetBytesFromParams(0, muffinIndexLocal, vLocal.x, vLocal.y, vLocal.z, spawnIndexlocal));
		TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SpawnMuffinGC", StringUtils.GetBytesFromParams(1, muffinIndexRemote, vRemote.x, vRemote.y, vRemote.z, spawnIndexRemote));

		// Waits one one-way lag so the local spawn lands about when peers receive the messages.
		yield return new WaitForSeconds(networkLag.GetOneWayLagInSeconds());

		SpawnMuffinRPC(0, muffinIndexLocal, vLocal.x, vLocal.y, vLocal.z, spawnIndexlocal);
		SpawnMuffinRPC(1, muffinIndexRemote, vRemote.x, vRemote.y, vRemote.z, spawnIndexRemote);
	}

	/// <summary>
	/// Radar colours follow ConfigureMuffinsRPC: pool 0 red on the server and blue on the client.
	/// </summary>
	protected override void AttachMuffinRadarDots()
	{
		/**MUFFINS**/
		if (isOnlineMultiplayerServer)
		{
			foreach (var muffin in inst.muffinPools[0].Items)
				gc.AttachRadarDotToTransform(muffin.transform, gc.muffinRadarDotTransform, gc.muffinRadarDotRed);

			foreach (var muffin in inst.muffinPools[1].Items)
				gc.AttachRadarDotToTransform(muffin.transform, gc.muffinRadarDotTransform, gc.muffinRadarDotBlue);
		}
		else {
			foreach (var muffin in inst.muffinPools[1].Items)
				gc.AttachRadarDotToTransform(muffin.transform, gc.muffinRadarDotTransform, gc.muffinRadarDotRed);

			foreach (var muffin in inst.muffinPools[0].Items)
				gc.AttachRadarDotToTransform(muffin.transform, gc.muffinRadarDotTransform, gc.muffinRadarDotBlue);
		}
	}

	protected override void RestoreTextMultiplayerText()
	{
		gc.textMultiplayerNotifications.SetText(Language.Instance.GetText("WAITING_FOR_TEAMATE_TO_REVIVE"));
	}

	protected override void RestartLevel()
	{
		// Drops any pending half of a pair so a restart never spawns a muffin left over from the
		// last round.
		firstMuffinToSpawn = null;

		base.RestartLevel();
	}

	protected void PlayerTouchedMuffin(MuffinScript aMuffin, PlayerController aPC, bool pickUpItsOwn)
	{
		// Hides the touched muffin, picks a new point away from the other muffin or the pending
		// spawn, rolls a new character, takes the next pool 0 index, then broadcasts and applies
		// the result.
		aMuffin.gameObject.SetActive(false);
		MuffinSpawnPoint spawnPoint = GetValidMuffinSpawnPosition(aMuffin, pickUpItsOwn);
		Vector3 position = GetSpawnPoint(spawnPoint);
		int newCharacter = (int)GetNewRandomCharacterType(aPC);
		int newMuffinIndex = inst.muffinPools[0].GetNextObject().PoolIndex;
		int spawnPointIndex = inst.muffinSpawnPositions.Items.IndexOf(spawnPoint);

		TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("PlayerTouchedMuffinGC", StringUtils.GetBytesFromParams(aPC.PlayerID, aMuffin.PoolIndex, position.x, position.y, position.z, newMuffinIndex, newCharacter, spawnPointIndex));
		PlayerTouchedMuffinRPC(aPC.PlayerID, aMuffin.PoolIndex, position.x, position.y, position.z, newMuffinIndex, newCharacter, spawnPointIndex);

	}

	protected void LocalPlayerWithIDCollectedMuffin(int muffinType, int muffinIndex, float x, float y, float z, int muffinToDeactivate, int aPlayerID, int spawnPointIndex)
	{

		// Hides the first object of the collected muffin type's pool.
		MuffinScript newMuffin = inst.muffinPools[muffinType][0];
		newMuffin.gameObject.SetActive(false);

		// Pairing: the first pickup only stores its spawn. On a second pickup, the server spawns
		// both, while a client just clears the pending entry and waits for the server's
		// SpawnMuffinGC messages.
		if (firstMuffinToSpawn == null)
		{
			DebugConsole.LogRenrania("LocalPlayerWithIDCollectedMuffin " + muffinType + " " + spawnPointIndex);
			firstMuffinToSpawn = new MuffinToSPawn(muffinType, x, y, z, inst.muffinSpawnPositions.Items[spawnPointIndex], spawnPointIndex);
		}
		else if (isOnlineMultiplayerServer)
		{
			DebugConsole.LogRenrania("Spawn muffin " + muffinType + " " + spawnPointIndex);
			StartCoroutine(SpawnNextMuffin(muffinType, muffinIndex, x, y, z, spawnPointIndex));
		}
		else {
			firstMuffinToSpawn = null;
		}

		PlayerController pc = playerControllers[aPlayerID];
		// Every pickup adds to the collector's count, whether or not a spawn happened.
		muffinsPerPlayer[pc]++;
		UpdateInGameMuffinCount();

	}

	/// <summary>
	/// Broadcasts both queued spawns, waits one one-way lag, spawns them locally and then clears
	/// the pending entry. It runs only while firstMuffinToSpawn is set.
	/// </summary>
	protected IEnumerator SpawnNextMuffin(int muffinType, int muffinIndex, float x, float y, float z, int spawnPointIndex)
	{
		//SEND
		TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SpawnMuffinGC", StringUtils.GetBytesFromParams(firstMuffinToSpawn.muffinType, muffinIndex, firstMuffinToSpawn.xPosition, firstMuffinToSpawn.yPosition, firstMuffinToSpawn.zPosition, firstMuffinToSpawn.index));
		TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SpawnMuffinGC", StringUtils.GetBytesFromParams(muffinType, muffinIndex, x, y, z, spawnPointIndex));

		yield return new WaitForSeconds(networkLag.GetOneWayLagInSeconds());
		//RPC
		inst.SpawnMuffin(firstMuffinToSpawn.muffinType, muffinIndex, firstMuffinToSpawn.xPosition,
													 firstMuffinToSpawn.yPosition,
													 firstMuffinToSpawn.zPosition,
													 firstMuffinToSpawn.index);
		inst.SpawnMuffin(muffinType, muffinIndex, x, y, z, spawnPointIndex);

		firstMuffinToSpawn = null;
	}

	protected override void ComputeScore()
	{
		Instantiator.Instance.ResetEnemySpawner = true;
		// Sends the round's muffin and revive totals to the achievement checks; reviveCount is
		// reset for the next round.
		AchievementManager.AchTotalMuffinCOOPCheck(muffinsGathered);
		AchievementManager.AchSingleMuffinCOOPCheck(muffinsGathered);
		AchievementManager.AchReviveCOOPCheck(reviveCount);
		reviveCount = 0;
	}

	public override void UpdateInGameMuffinCount()
	{
		// Shows "0" until both players are registered.
		if (playerControllers.Count < 2)
			gc.inGameMuffinCount.SetText("0");
		else
			gc.inGameMuffinCount.SetText(muffinsPerPlayer[gc.playerController].ToString());
	}

	private void ConfigureMuffins()
	{
		ConfigureMuffinsRPC();
	}

	protected override void GoSolo(string aMessage)
	{
		// In solo play both muffins turn yellow, and each side hides the first muffin of the pool
		// it does not keep: pool 1 on the server, pool 0 on the client.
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

	public MuffinSpawnPoint GetValidMuffinSpawnPositionWhenDie(MuffinScript muffin, bool pickedUpItsOwn)
	{
		// Unlike GetValidMuffinSpawnPosition, this ignores any pending spawn and only avoids the
		// other player's muffin.
		return muffin.SpawnPoint.GetNextSpawnPointDifferentFromOtherMuffinPosition(GetOtherMuffinPosition(pickedUpItsOwn));
	}


	public MuffinSpawnPoint GetValidMuffinSpawnPosition(MuffinScript muffin, bool pickedUpItsOwn)
	{
		// A pending spawn takes precedence, so two muffins respawned as a pair never share a
		// point.
		if (firstMuffinToSpawn != null)
		{
			return muffin.SpawnPoint.GetNextSpawnPointDifferentFromOtherMuffinPosition(firstMuffinToSpawn.spawnPoint);
		}
		return muffin.SpawnPoint.GetNextSpawnPointDifferentFromOtherMuffinPosition(GetOtherMuffinPosition(pickedUpItsOwn));
	}

	private MuffinSpawnPoint GetOtherMuffinPosition(bool pickedUpItsOwn)
	{
		MuffinSpawnPoint otherMuffinPosition = null;

		// If the picker took its own muffin, the other muffin is the remote player's; otherwise
		// the local player took the teammate's muffin, and its own muffin is the one to avoid.
		if (pickedUpItsOwn)
			otherMuffinPosition = inst.GetMuffinForPlayerController(RemotePlayerController).SpawnPoint;
		else
			otherMuffinPosition = inst.GetMuffinForPlayerController(LocalPlayerController).SpawnPoint;

		return otherMuffinPosition;
	}

	private PlayerController GetDeadPlayerController()
	{
		foreach (PlayerController pc in playerControllers)
		{
			if (!pc.Alive)
				return pc;
		}

		return playerControllers[0];
	}

	public override List<ObjectPool<MuffinScript>> OnPopulateMuffinsPool(ObjectPool<MuffinScript> normalMuffins,
																		ObjectPool<MuffinScript> silverMuffins,
																		ObjectPool<MuffinScript> goldMuffins)
	{
		// The returned order is silver, gold, normal, so index 0 of this list is the silver pool.
		var pools = new List<ObjectPool<MuffinScript>>();
		pools.Add(silverMuffins);
		pools.Add(goldMuffins);
		pools.Add(normalMuffins);
		return pools;
	}

	private Vector3 GetSpawnPoint(MuffinSpawnPoint sp)
	{
		// A random point on a sphere of spawnPointRadius with z dropped gives an x-y offset inside
		// a disc of that radius, while z stays at the spawn point's value.
		Vector3 v = UnityEngine.Random.onUnitSphere * sp.spawnPointRadius;
		return sp.transform.position + new Vector3(v.x, v.y, 0);
	}

	public MuffinSpawnPoint GetFirstTimeValidMuffinSpawnPosition(PlayerController pc, MuffinSpawnPoint sp)
	{
		Vector3 player = pc.transform.position;

		// With a single spawn point there is no choice, so it is returned even if it equals sp.
		if (inst.muffinSpawnPositions.Items.Count == 1)
			return inst.muffinSpawnPositions.Items[0];

		int index_1 = 0;
		float distance_1 = 0;
		int index_2 = 0;
		// index_2 tracks the farthest point so far and index_1 the point that was farthest before
		// it. For squared distances 4, 9, 1, 16, the loop ends with index_2 = 3 and index_1 = 1.
		// If the first point is farthest, both stay 0.
		for (int i = 0; i < inst.muffinSpawnPositions.Items.Count; i++)
		{
			if ((inst.muffinSpawnPositions.Items[i].transform.position - player).sqrMagnitude > distance_1)
			{
				distance_1 = (inst.muffinSpawnPositions.Items[i].transform.position - player).sqrMagnitude;
				index_1 = index_2;
				index_2 = i;
			}
		}
		//case first time
		if (sp == null || (sp != null && inst.muffinSpawnPositions.Items[index_2] != sp && inst.muffinSpawnPositions.Items[index_1] != sp))
		{
			// Neither candidate clashes with sp, so one of the two is picked at random.
			return UnityEngine.Random.Range(0, 2) == 0 ? inst.muffinSpawnPositions.Items[index_2] : inst.muffinSpawnPositions.Items[index_1];
		}
		//CASE the muffin was spawned too close to the other one previously
		else if (sp != null && inst.muffinSpawnPositions.Items[index_2] == sp)
		{
			return inst.muffinSpawnPositions.Items[index_1];

		}
		else if (sp != null && inst.muffinSpawnPositions.Items[index_1] == sp)
		{
			return inst.muffinSpawnPositions.Items[index_2];
		}
		return inst.muffinSpawnPositions.Items[index_2];
	}
}
