/*
 * Runs the two-player local co-op mode on top of the versus base class, using networked RPCs so
 * both peers apply the same muffin, death and revive events. The peer that acts (the local player
 * touching a muffin or gift) picks spawn points and a new character, then broadcasts an RPC to all
 * peers, which update counts and spawn muffins. Muffin respawns are paired: the first collection
 * is held in firstMuffinToSpawn until the second arrives, then both spawn together. A death first
 * waits for the teammate to revive by touching the dead player's muffin or gift, and a second
 * death shows the death screen.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(NetworkView))]
public class MultiPlayerCOOPLocal : MultiPlayerVersus
{
   /// <summary>
   /// High score shown in the pause menu, loaded from or written to saved prefs in
   /// ShowPerkSelectionMenu and read by SetScoreRPC.
   /// </summary>
   private int maxScore;
   /// <summary>
   /// Cache for LocalPlayerController, filled on first read from playerControllers.
   /// </summary>
   private PlayerController localPlayerController;
   /// <summary>
   /// Pending respawn from the first of a pair of collections; null when no collection is waiting
   /// for its partner.
   /// </summary>
   private MuffinToSPawn firstMuffinToSpawn;
   
   /// <summary>
   /// Holds the type, position, spawn point and spawn point index of a muffin whose respawn is
   /// deferred until the next collection.
   /// </summary>
   private class MuffinToSPawn
   {
      public int muffinType;
      public float xPosition;
      public float yPosition;
      public float zPosition;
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

   /// <summary>
   /// Invoked on every peer so all of them place the same muffin from the pool at the same point.
   /// </summary>
   [RPC]
   public override void SpawnMuffinRPC(int muffinType, int muffinIndex, float x, float y, float z, int spawnPointIndex)
   {
      inst.SpawnMuffin(muffinType, muffinIndex, x, y, z, spawnPointIndex);
   }

   /// <summary>
   /// The first death (deadPlayers still 0) puts the game into revive-waiting; a death while
   /// deadPlayers is already above 0 ends the round with the death screen. deadPlayers is raised
   /// only at the end, so the check sees the count from before this death.
   /// </summary>
   [RPC]
   protected override void PlayerDiedRPC(int aPlayerID)
   {
      PlayerController playerController = playerControllers[aPlayerID];
      playerController.Alive = false;

      // Perk timer, enemy-kill streak and achievements only concern the player on this machine.
      if (!playerController.IsRemote)
      {
         gc.StopCoroutine("DisplayPerkButtonWhenSlowdownIsAvailableAgain");         
         MuffinsGatheredWithoutEnemyKill = 0;

         StartCoroutine("SendAchievements");
      }

      if (gc.ChristmasLevelLoaded)
      {
         playerController.ShowSantaSack(false);
         ChangeChimneyState(false);
      }

      // Removing the player from loadedPlayers happens on both branches so the dead player is no
      // longer counted as loaded.
      loadedPlayers.Remove(playerController);
      if (deadPlayers > 0)
      {
         ShowDeathScreen();

         if(gc.HaloweenLevelLoaded && gc.Dracula != null)
         {
            gc.Dracula.PlayerDiedWhileAnimating();
         }
      }
      else
      {
         // First death: the dead player's muffin stays in the world so the teammate can pick it up
         // to revive them.
         MuffinScript muffinWithMyPlayerDiedOnIt = inst.GetMuffinForPlayerController(playerController);

         //on christmas level, if the muffin of the player that died is not coming from a chimney, spawn it again
         if(gc.ChristmasLevelLoaded && !playerController.IsRemote && muffinWithMyPlayerDiedOnIt.transform.parent == playerController.transform)
         {
            MuffinSpawnPoint spawnPoint = GetValidMuffinSpawnPositionWhenDie(muffinWithMyPlayerDiedOnIt, true);
            Vector3 t = GetSpawnPoint(spawnPoint);
            NView.RPC("SpawnMuffinRPC", RPCMode.All, new object[]{inst.GetMuffinTypeForPlayerController(playerController), muffinWithMyPlayerDiedOnIt.PoolIndex, t.x, t.y, t.z, inst.muffinSpawnPositions.Items.IndexOf(spawnPoint)});
         }

         gc.textMultiplayerNotifications.gameObject.SetActive(true);
         if (playerController.IsRemote)
         {
            GeneralPurposeVariables.OtherPlayerDied = true;
            // Detach a carried muffin so it stays where the player died and can be touched by the
            // teammate.
            if (muffinWithMyPlayerDiedOnIt.transform.parent == playerController.transform)
            {
               muffinWithMyPlayerDiedOnIt.transform.parent = null;
            }
            //set the text so the player knows  that he has to touch the muffin
            gc.textMultiplayerNotifications.SetText(Language.Instance.GetText("TEAMMATE_DIED") + "\n" + Language.Instance.GetText("PICK_UP_HIS_MUFFIN_TO_REVIVE_HIM"));
         }
         else
         {
            // The local player is the one who died, so their view is paused until revived.
            gc.currCamera.EnterPauseMenu(true);
            gc.textMultiplayerNotifications.SetText(Language.Instance.GetText("WAITING_FOR_TEAMATE_TO_REVIVE"));
         }
      }

      deadPlayers += 1;

      // Deactivating after the bookkeeping above lets the muffin lookups still use the player
      // controller.
      playerController.Deactivate();
      playerController.DetonateEggsAndMines();
   }

   /// <summary>
   /// Applied on every peer after a muffin pickup: plays effects, changes the collector's character
   /// to newCharacter, and hands the positions to LocalPlayerWithIDCollectedMuffin for the paired
   /// respawn. pID is the muffin owner's ID, which may be the dead teammate when the pickup is a
   /// revive.
   /// </summary>
   [RPC]
   protected void PlayerTouchedMuffinRPC(int pID, int mID, float x, float y, float z, int newMID, int newCharacter, int spawnPointIndex)
   {
      PlayerController playerController = playerControllers[pID];
      MuffinScript muffinScript = inst.GetMuffinForPlayerController(playerController);
      if (gc.Diablo != null)
      {
         gc.Diablo.OneMuffinWasPicked();
      }

      if (gc.ChristmasLevelLoaded)
      {
         playerController.ShowSantaSack(false);
         ChangeChimneyState(false);
      }

      AudioUtils.PlaySoundClip(playerController.AudioSource, playerController.transformSound);

      // A Bull keeps its form and only records the character it will return to; every other type
      // switches weapon at once.
      if (playerController.CurrentPlayerType.PlayerCharacterType == PlayerType.CharacterType.Bull)
      {
         ((Bull) playerController.CurrentPlayerType).PreviousPlayerCharacterType = (PlayerType.CharacterType) newCharacter;
         if (!playerController.IsRemote)
         {
            Instantiator.Instance.SpawnFloatingText(muffinScript.transform.position + Vector3.up * 2f, Language.Instance.GetText("CHARACTER_NAME_" + newCharacter));
         }
      }
      else
      {
         playerController.ChangeWeaponRPC(newCharacter);
      }

      // Score text, voice, XP and muffin totals are only counted on the peer whose player is
      // local, so they are not doubled across peers.
      if (!playerController.IsRemote)
      {
         if (playerController.characters[newCharacter].soundAppear != null)
         {
            VoiceManager.PlayLadyTaunt(playerController.AudioSource, playerController.characters[newCharacter].soundAppear);
         }

         Instantiator.Instance.SpawnScoreText(muffinScript.transform.position, 30);
         
         if (FirstMuffin()) {
            AchievementManager.AchFirstMuffinVersusCheck();
         }

         // Each pickup is worth 30 XP, matching the score text spawned above.
         xpGathered += 30;
         muffinsGathered += 1;
         gc.inGameMuffinIcon.PunchScale(Vector3.one * 0.06f, 1f);
      }

      LocalPlayerWithIDCollectedMuffin(inst.GetMuffinTypeForPlayerController(playerController), newMID, x, y, z, muffinScript.PoolIndex, playerController.PlayerID, spawnPointIndex);

      // Checked after the collection is recorded so the unlock test sees the new totals.
      if (!playerController.IsRemote)
      {
         CheckIfUnlockOccured();
      }
   }

   /// <summary>
   /// Brings the dead player back at spawnPoint on every peer. It turns network group 30 sending
   /// and receiving back on, after ReadyToStartLevel had turned them off.
   /// </summary>
   [RPC]
   private void ReviveDeadPlayerRPC(Vector3 spawnPoint)
   {
      // Reset to 0 rather than decremented: a revive clears the death count, so the next death
      // again starts revive-waiting.
      deadPlayers = 0;
      Network.SetReceivingEnabled(OtherNetworkPlayer, 30, true);
      Network.SetSendingEnabled(30, true);

      // GetDeadPlayerController falls back to playerControllers[0] if no player is marked dead.
      PlayerController playerController = GetDeadPlayerController();
      int pID = playerController.PlayerID;
      playerControllers[pID].SetPosition(spawnPoint);
      playerControllers[pID].ActivateGO();

      if (!playerController.IsRemote)
      {
         InitializeMusicManager();
         InitializePauseMenuController();
         InitializePerks();
      }

      // The remote player's synced position is paused while WaitToTouchGround runs, so the local
      // placement is not overwritten straight away.
      if(playerController.IsRemote)
      {
         GeneralPurposeVariables.OtherPlayerDied = false;

         remoteNetworkPlayerSync.SyncPosition = false;
         StartCoroutine(WaitToTouchGround(playerController));
         gc.textMultiplayerNotifications.gameObject.SetActive(false);
      }

      playerController.ClearParticles();
      playerController.ShowAndSpawn();

      if (!playerController.IsRemote) 
      {
         ShowGamePlayGui();
      }

      // Every revived player gets a god-mode timer on each peer.
      GodModeTimerRPC(pID);
   }

   /// <summary>
   /// Player 0 owns the first muffin and player 1 the second. Colors are swapped between server and
   /// client, matching the radar dot colors chosen in AttachMuffinRadarDots.
   /// </summary>
   [RPC]
   private void ConfigureMuffinsRPC()
   {
      inst.SetMuffinOwner(playerControllers[0], 0);
      inst.SetMuffinOwner(playerControllers[1], 1);

      if (Network.isServer)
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
   /// Runs on every peer: the gift is hidden and parented at the carrier's origin so it travels
   /// with them. The lights coroutine is stopped before starting so only one copy runs.
   /// </summary>
   [RPC]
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
   /// Ignores its arguments and shows the local player's muffin count next to maxScore.
   /// </summary>
   [RPC]
   protected override void SetScoreRPC(int aPlayerID, int aScore)
   {
      string SAVED_DATA_KEY = "LocalCoopScore" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED;
      int score = muffinsPerPlayer[gc.playerController];
      gc.pauseMenuController.currentScore.SetText(Language.Instance.GetText("SCORE") + " " + score + "   " + Language.Instance.GetText("HIGH_SCORE")  + " " + maxScore);
   }

   /// <summary>
   /// Only the local peer decides pickups, then broadcasts the result. A player's own muffin scores
   /// and respawns. A teammate's muffin can only be picked up while its owner is dead, and then it
   /// revives them.
   /// </summary>
   public override void OnPlayerTouchedMuffin(PlayerController aPC, MuffinScript aMuffin)
   {
      if (!aPC.IsRemote) {
         if (aMuffin.Owner == aPC) {
            aMuffin.gameObject.SetActive(false);
            // true marks that the local player picked up its own muffin, so the remote player's
            // muffin spawn point is avoided.
            MuffinSpawnPoint validMuffinSpawnPosition = GetValidMuffinSpawnPosition(aMuffin, true);
            Vector3 spawnPosition = GetSpawnPoint(validMuffinSpawnPosition);
            int newRandomCharacterType = (int) GetNewRandomCharacterType(aPC);
            NView.RPC("PlayerTouchedMuffinRPC", RPCMode.All, 
               new object[] 
            {
               aPC.PlayerID, 
               aMuffin.PoolIndex, 
               spawnPosition.x, 
               spawnPosition.y, 
               spawnPosition.z, 
               inst.muffinPools[0].GetNextObject().PoolIndex, 
               newRandomCharacterType, 
               inst.muffinSpawnPositions.Items.IndexOf(validMuffinSpawnPosition)
            });
         }
         else if(! aMuffin.Owner.Alive) {

            // Revive position is one unit above the touched muffin, saved before the muffin is
            // deactivated.
            Vector3 pos = aMuffin.transform.position + Vector3.up;
            aMuffin.gameObject.SetActive(false);
            MuffinSpawnPoint validMuffinSpawnPosition = GetValidMuffinSpawnPosition(aMuffin, false);
            Vector3 spawnPosition = GetSpawnPoint(validMuffinSpawnPosition);
            int newRandomCharacterType = (int) GetNewRandomCharacterType(aPC);
            // The owner's ID is sent rather than the collector's, so the dead player's muffin is
            // the one that respawns and is counted.
            NView.RPC("PlayerTouchedMuffinRPC", RPCMode.All, 
               new object[] 
               {
                  aMuffin.Owner.PlayerID, 
                  aMuffin.PoolIndex, 
                  spawnPosition.x, 
                  spawnPosition.y, 
                  spawnPosition.z, 
                  inst.muffinPools[0].GetNextObject().PoolIndex, 
                  newRandomCharacterType, 
                  inst.muffinSpawnPositions.Items.IndexOf(validMuffinSpawnPosition)
               });

            DebugConsole.LogRenrania("OnPlayerTouchedMuffin revive");
            // On the Christmas level reviving happens through the gift in OnPlayerCollectedGift
            // instead.
            if(!gc.ChristmasLevelLoaded)
            {
               NView.RPC("ReviveDeadPlayerRPC", RPCMode.All, pos);
            }
         }
      }
   }

   /// <summary>
   /// A player's own gift is picked up once, guarded by PickedUp. A dead teammate's gift respawns
   /// that teammate's muffin and revives them.
   /// </summary>
   public override void OnPlayerCollectedGift(PlayerController pc, SantaGiftScript gift)
   {
      if (!pc.IsRemote)
      {
         if (gift.Owner == pc)
         {
            if(!gift.PickedUp)
            {
               // Dropping is turned off before the broadcast, and PickedUp is set after it, so a
               // repeated touch does nothing.
               gift.ObjectDropComponent.enabled = false;
               AudioUtils.PlaySoundClip(gift.GetComponent<AudioSource>(), gift.SoundPickup);
               NView.RPC("PlayerTouchedGiftRPC", RPCMode.All, new object [] {pc.PlayerID, gift.PoolIndex});
               gift.PickedUp = true;
            }
         }
         else if(! gift.Owner.Alive) //revive the dead player
         {
            MuffinScript muffin = inst.GetMuffinForPlayerController(gift.Owner);

            // The revive position is taken from the gift before the muffin is respawned elsewhere.
            Vector3 pos = gift.transform.position + Vector3.up;
            MuffinSpawnPoint validMuffinSpawnPosition = GetValidMuffinSpawnPositionWhenDie(muffin, false);
            Vector3 spawnPosition = GetSpawnPoint(validMuffinSpawnPosition);
            NView.RPC("SpawnMuffinRPC", RPCMode.All, 
               new object[] 
               {
                  inst.GetMuffinTypeForPlayerController(gift.Owner), 
                  muffin.PoolIndex, 
                  spawnPosition.x, 
                  spawnPosition.y, 
                  spawnPosition.z, 
                  inst.muffinSpawnPositions.Items.IndexOf(validMuffinSpawnPosition)
               });

            AudioUtils.PlaySoundClip(gift.GetComponent<AudioSource>(), gift.SoundPickup);
            NView.RPC("ReviveDeadPlayerRPC", RPCMode.All, pos);            
         }
      }
   }

   public override void OnPlayerDeliveredGift(PlayerController pc, SantaGiftScript gift)
   {
      // Delivering into a chimney restores the gift's parent, then counts it as a muffin touch and
      // a chimney entry for the local player.
      if(!pc.IsRemote && pc)
      {
         gift.transform.parent = gift.MainParent;
         GamePlayController.Handler.OnPlayerTouchedMuffin(pc, gift);
         GamePlayController.Handler.OnPlayerEnterChimney(pc);
         gift.Carrier = null;         
      }      
   }

   /// <summary>
   /// Resets the death count and muffin totals, then signals readiness to restart. If the RPCs
   /// throw, the exception is caught and the local reset still runs.
   /// </summary>
   public override void OnButtonRestartPressed()
   {
      deadPlayers = 0;
      try
      {
         if (Network.isServer)
         {
            // Only the server broadcasts its score, with player ID 0.
            NView.RPC("SetScoreRPC", RPCMode.Others, new object[] {0, muffinsPerPlayer[gc.playerController]});
         }

         NView.RPC("ThisPlayerIsReadyToRestartRPC", RPCMode.All, new object [] {gc.playerController.PlayerID});
      }
      catch(System.Exception)
      {
         DebugMuffin.LogWarning("Network view has already beed destroyed. Could not rematch. I'm goin solo...");
      }


      foreach (PlayerController playerController in playerControllers)
      {
         muffinsPerPlayer[playerController] = 0;
      }

      gc.pauseMenuController.buttonLevelUpCharacters.gameObject.SetActive(false);
      gc.pauseMenuController.notificationBadge.gameObject.SetActive(false);
   }

   /// <summary>
   /// Lookups such as playerControllers[aPlayerID] rely on players being added in PlayerID order.
   /// Only the remote player gets a radar dot.
   /// </summary>
   public override void OnPlayerHasAwaken(PlayerController aPlayerController)
   {
      playerControllers.Add(aPlayerController);
      if (aPlayerController.IsRemote)
      {
         playerRadarDots.Add(gc.AttachRadarDotToTransform(aPlayerController.transform, gc.playerRadarDotTransform, gc.playerRadarDot));
      }
      muffinsPerPlayer.Add(aPlayerController, 0);
   }

   public override void ShowPerkSelectionMenu()
   {
      // Opens the pause menu in perk selection mode and refreshes the per-level high score.
      gc.currCamera.EnterPauseMenu(true);
      gc.pauseMenuController.pauseCamera.enabled = true;
      gc.pauseMenuController.XpSet(xpGathered);
      gc.ShowGamePlayGUI(false);
      InitializeMusicManager();
      gc.pauseMenuController.ShowPerkSelectionMenu();

      // The high score is stored per loaded level under this key. For example, saved 5 and score 7
      // writes 7 and maxScore becomes 7; saved 9 and score 7 leaves the prefs alone and maxScore
      // becomes 9.
      string SAVED_DATA_KEY = "LocalCoopScore" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED;
      int score = muffinsPerPlayer[gc.playerController];
      int savedScore = PrefsWriter.GetValue<int>(SAVED_DATA_KEY, 0);
      if (savedScore < score)
      {
         PrefsWriter.SetValue<int>(SAVED_DATA_KEY, score);
         maxScore = score;
      }
      else
      {
         maxScore = savedScore;
      }

      // The red player's score panel is hidden, since co-op shows one shared score line.
      gc.pauseMenuController.scorePlayerRed.transform.parent.gameObject.SetActive(false);
      gc.pauseMenuController.currentScore.SetText(Language.Instance.GetText("SCORE") + " " + muffinsPerPlayer[gc.playerController] + "   " + Language.Instance.GetText("HIGH_SCORE")  + " " + maxScore);
      gc.pauseMenuController.playerLevelText.transform.localPosition = gc.pauseMenuController.playerLevelTextPositionInMultiplayer.localPosition;
   }

   /// <summary>
   /// Finds the non-remote player once and caches it; if several were non-remote, the last one in
   /// the list would win.
   /// </summary>
   private PlayerController LocalPlayerController
   {
      get
      {
         if (localPlayerController == null)
         {
            foreach (PlayerController playerController in playerControllers)
            {
               if (playerController.IsRemote == false)
               {
                  localPlayerController = playerController;
               }
            }
         }

         return localPlayerController;
      }
   }


   /// <summary>
   /// Resets the lives panel position and picks the muffin icon material by level: index 3 for
   /// Christmas, 6 for beanstalk, 0 otherwise. The blue icon is always hidden.
   /// </summary>
   public override void ShowGUI()
   {
      Transform t = gc.playerLivesUI[0].transform.parent;
      t.localPosition = gc.initialPlayerLivesParentPosition;

      if (gc.ChristmasLevelLoaded)
      {
         gc.inGameMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[3];
         gc.highscoreMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[3];
      }
      else if (gc.BeanStalkLevelLoaded)
      {
         gc.inGameMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[6];
         gc.highscoreMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[6];
      }
      else
      {
         gc.inGameMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[0];
         gc.highscoreMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[0];
      }
      gc.inGameMuffinIconBlue.SetActive(false);
   }

   /// <summary>
   /// Runs when play starts: network group 30 traffic is paused until a revive re-enables it. Only
   /// the server controls enemies and players, and every peer then enters the perk menu before
   /// play.
   /// </summary>
   public override void ReadyToStartLevel()
   {
      if(gc.TutorialGUIManager)
      {
         gc.TutorialGUIManager.DeactivateAndDestroy();
      }

      Network.SetReceivingEnabled(OtherNetworkPlayer, 30, false);
      Network.SetSendingEnabled(30, false);

      if (Network.isServer)
      {
         DeactivatePlayers();
         StartSpawningEnemies();
         // Clears enemies that spawned during the level intro.
         DeactivateEnemies(); //deactivate enemies spawned before pressing on play button (when showing level intro)
      }
      ConfigureMuffins();
      // Must run before ShowPerkSelectionMenu so the high score flag reflects the current muffin
      // count.
      bool newHighScore = PrepareToEnterDeathScreen();

      ShowPerkSelectionMenu();
      ShowHighScoreIfNecessary(newHighScore);

      GeneralPurposeVariables.CanReceiveCloudUpdates = true;
   }

   protected override bool PrepareToEnterDeathScreen()
   {
      return gc.pauseMenuController.MuffinCountSet(muffinsPerPlayer[gc.playerController]);
   }

   /// <summary>
   /// Server only: after 0.5 s it spawns pool 0's muffin near the local player. It then spawns pool
   /// 1's muffin near the remote player, passing the first point so it is not reused.
   /// </summary>
   protected override IEnumerator SpawnFirstMuffin()
   {
      if (Network.isServer)
      {
         yield return new WaitForSeconds(0.5f);

            MuffinSpawnPoint msp = GetFirstTimeValidMuffinSpawnPosition(LocalPlayerController, null);
            Vector3 t = GetSpawnPoint(msp);
            NView.RPC("SpawnMuffinRPC", RPCMode.All, new object[] {0, inst.muffinPools[0].GetNextObject().PoolIndex, t.x, t.y, t.z, inst.muffinSpawnPositions.Items.IndexOf(msp)});

            msp = GetFirstTimeValidMuffinSpawnPosition(RemotePlayerController, msp);
            t = GetSpawnPoint(msp);
            NView.RPC("SpawnMuffinRPC", RPCMode.All, new object[] {1, inst.muffinPools[1].GetNextObject().PoolIndex, t.x, t.y, t.z, inst.muffinSpawnPositions.Items.IndexOf(msp)});
      }
   }

   /// <summary>
   /// Picks a random point on a sphere of spawnPointRadius and drops z, so the offset stays in the
   /// x-y plane within the radius. For example, radius 2 and sphere point (0.6, 0, 0.8) give (1.2,
   /// 0, 1.6), which becomes an offset of (1.2, 0, 0).
   /// </summary>
   private Vector3 GetSpawnPoint(MuffinSpawnPoint sp)
   {
      Vector3 a = Random.onUnitSphere * sp.spawnPointRadius;
      return sp.transform.position + new Vector3(a.x, a.y, 0f);
   }

   /// <summary>
   /// Red dots go on pool 0 on the server and on pool 1 on the client, matching the colors set in
   /// ConfigureMuffinsRPC.
   /// </summary>
   protected override void AttachMuffinRadarDots()
   {
      if (Network.isServer)
      {
         foreach (MuffinScript muffinScript in inst.muffinPools[0].Items)
         {
            gc.AttachRadarDotToTransform(muffinScript.transform, gc.muffinRadarDotTransform, gc.muffinRadarDotRed);
         }
         foreach (MuffinScript muffinScript2 in inst.muffinPools[1].Items)
         {
            gc.AttachRadarDotToTransform(muffinScript2.transform, gc.muffinRadarDotTransform, gc.muffinRadarDotBlue);
         }
      }
      else
      {
         foreach (MuffinScript muffinScript3 in inst.muffinPools[1].Items)
         {
            gc.AttachRadarDotToTransform(muffinScript3.transform, gc.muffinRadarDotTransform, gc.muffinRadarDotRed);
         }
         foreach (MuffinScript muffinScript4 in inst.muffinPools[0].Items)
         {
            gc.AttachRadarDotToTransform(muffinScript4.transform, gc.muffinRadarDotTransform, gc.muffinRadarDotBlue);
         }
      }
   }

   protected override void RestoreTextMultiplayerText()
   {
      gc.textMultiplayerNotifications.SetText(Language.Instance.GetText("WAITING_FOR_TEAMATE_TO_REVIVE"));
   }

   /// <summary>
   /// Drops any pending paired respawn so it does not carry into the restarted round.
   /// </summary>
   protected override void RestartLevel()
   {
      firstMuffinToSpawn = null;
      base.RestartLevel();
   }

   /// <summary>
   /// Runs on every peer for each pickup. The first call of a pair hides pool muffin
   /// [muffinType][0] and stores the new position. The second call spawns the stored muffin and the
   /// new one together, then clears the store.
   /// </summary>
   protected void LocalPlayerWithIDCollectedMuffin(
      int muffinType, int muffinIndex, 
      float x, float y, float z, 
      int muffinToDeactivate, 
      int aPlayerID, 
      int spawnPointIndex)
   {
      if (firstMuffinToSpawn == null)
      {
         MuffinScript mscr = inst.muffinPools[muffinType][0];
         mscr.gameObject.SetActive(false);
         firstMuffinToSpawn = new MuffinToSPawn(muffinType, x, y, z, inst.muffinSpawnPositions.Items[spawnPointIndex], spawnPointIndex);
      }
      else
      {
         inst.SpawnMuffin(firstMuffinToSpawn.muffinType, muffinIndex, firstMuffinToSpawn.xPosition, firstMuffinToSpawn.yPosition, firstMuffinToSpawn.zPosition, firstMuffinToSpawn.index);
         inst.SpawnMuffin(muffinType, muffinIndex, x, y, z, spawnPointIndex);
         firstMuffinToSpawn = null;
      }

      PlayerController playerController = playerControllers[aPlayerID];
      // Each pickup adds one to the collecting player's total, used for the score text and high
      // score.
      muffinsPerPlayer[playerController]++;
      UpdateInGameMuffinCount();
   }

   protected override void ComputeScore()
   {
      Instantiator.Instance.ResetEnemySpawner = true;
   }

   /// <summary>
   /// Until both players have joined, the count shows 0.
   /// </summary>
   public override void UpdateInGameMuffinCount()
   {
      if (playerControllers.Count < 2)
      {
         gc.inGameMuffinCount.SetText("0");
      }
      else
      {
         gc.inGameMuffinCount.SetText(muffinsPerPlayer[gc.playerController].ToString());
      }
   }

   /// <summary>
   /// Only the server triggers the setup; the RPC then runs on all peers.
   /// </summary>
   private void ConfigureMuffins()
   {
      if (Network.isServer)
      {
          NView.RPC("ConfigureMuffinsRPC", RPCMode.All, new object[0]);
      }
   }

   /// <summary>
   /// Alone, both muffins turn yellow and the other peer's first pooled muffin is hidden: pool 1 on
   /// the server, pool 0 on the client.
   /// </summary>
   protected override void GoSolo(string aMessage)
   {
      inst.SetMuffinColor(Color.yellow, 0);
      inst.SetMuffinColor(Color.yellow, 1);
      if (Network.isServer)
      {
         inst.muffinPools[1][0].gameObject.SetActive(false);
      }
      else
      {
         inst.muffinPools[0][0].gameObject.SetActive(false);
      }
      base.GoSolo(aMessage);
   }

   /// <summary>
   /// Steps from the muffin's current spawn point to the next one that differs from the other
   /// player's muffin point.
   /// </summary>
   public MuffinSpawnPoint GetValidMuffinSpawnPositionWhenDie(MuffinScript muffin, bool pickedUpItsOwn)
   {
      return muffin.SpawnPoint.GetNextSpawnPointDifferentFromOtherMuffinPosition(GetOtherMuffinPosition(pickedUpItsOwn));
   }

   /// <summary>
   /// While a respawn is pending, the pending point is avoided instead of the other muffin's point,
   /// so the pair does not land on the same point.
   /// </summary>
   public MuffinSpawnPoint GetValidMuffinSpawnPosition(MuffinScript muffin, bool pickedUpItsOwn)
   {
      if(firstMuffinToSpawn != null)
      {
         return muffin.SpawnPoint.GetNextSpawnPointDifferentFromOtherMuffinPosition(firstMuffinToSpawn.spawnPoint);
      }
      else
      {
         return muffin.SpawnPoint.GetNextSpawnPointDifferentFromOtherMuffinPosition(GetOtherMuffinPosition(pickedUpItsOwn));
      }
   }

   /// <summary>
   /// true returns the remote player's muffin point, false the local player's.
   /// </summary>
   private MuffinSpawnPoint GetOtherMuffinPosition(bool pickedUpItsOwn)
   {
      MuffinSpawnPoint otherMuffinSpawnPoint;
      if(pickedUpItsOwn)
      {
         otherMuffinSpawnPoint = inst.GetMuffinForPlayerController(RemotePlayerController).SpawnPoint;
      }
      else
      {
         otherMuffinSpawnPoint = inst.GetMuffinForPlayerController(LocalPlayerController).SpawnPoint;
      }

      return otherMuffinSpawnPoint;
   }

   /// <summary>
   /// Picks one of the points far from pc, avoiding sp. The loop leaves prevIndex on the farthest
   /// point and indexFurthest on the point that led before it. For example, distances 4, 9, 1, 16
   /// at indices 0 to 3 give prevIndex 3 and indexFurthest 1.
   /// </summary>
   public MuffinSpawnPoint GetFirstTimeValidMuffinSpawnPosition(PlayerController pc, MuffinSpawnPoint sp)
   {
      Vector3 playerPosition = pc.transform.position;

      // With a single spawn point there is no choice, so it is returned even if it equals sp.
      if(inst.muffinSpawnPositions.Items.Count == 1) //when spawning muffins in GCC_3 for example
      {
         return inst.muffinSpawnPositions.Items[0];
      }

      int indexFurthest = 0;
      float distance2Max = 0f;
      int prevIndex = 0;

      for(int i = 0; i < inst.muffinSpawnPositions.Items.Count; i++)
      {
         if((inst.muffinSpawnPositions.Items[i].transform.position - playerPosition).sqrMagnitude > distance2Max)
         {
            distance2Max = (inst.muffinSpawnPositions.Items[i].transform.position - playerPosition).sqrMagnitude;
            indexFurthest = prevIndex;
            prevIndex = i;
         }
      }
     
      // With nothing to avoid, or sp matching neither candidate, a coin flip chooses between the
      // two; otherwise the candidate that is not sp is returned.
      if(sp == null || (sp != null && inst.muffinSpawnPositions.Items[prevIndex] != sp && inst.muffinSpawnPositions.Items[indexFurthest] != sp))
      {
         if(Random.Range(0, 2) == 0)
         {
            return inst.muffinSpawnPositions.Items[prevIndex];
         }
         else
         {
            return inst.muffinSpawnPositions.Items[indexFurthest];
         }
      }
      else if(sp != null && inst.muffinSpawnPositions.Items[prevIndex] == sp)
      {
         return inst.muffinSpawnPositions.Items[indexFurthest];
      }
      else if(sp != null && inst.muffinSpawnPositions.Items[indexFurthest] == sp)
      {
         return inst.muffinSpawnPositions.Items[prevIndex];
      }

      return inst.muffinSpawnPositions.Items[prevIndex];
   }

   /// <summary>
   /// Returns the first player not alive, or playerControllers[0] if all are alive.
   /// </summary>
   private PlayerController GetDeadPlayerController()
   {
      foreach(PlayerController pc in playerControllers)
      {
         if (! pc.Alive)
         {
            return pc;
         }
      }

      return playerControllers[0];
   }

   /// <summary>
   /// Orders the pools silver, gold, normal, so index 0 is silver, 1 is gold and 2 is normal.
   /// </summary>
   public override System.Collections.Generic.List<ObjectPool<MuffinScript>> OnPopulateMuffinsPool(ObjectPool<MuffinScript> normalMuffins, ObjectPool<MuffinScript> silverMuffins, ObjectPool<MuffinScript> goldMuffins)
   {
      System.Collections.Generic.List<ObjectPool<MuffinScript>> muffinsList = new System.Collections.Generic.List<ObjectPool<MuffinScript>>();
      muffinsList.Add(silverMuffins);
      muffinsList.Add(goldMuffins);
      muffinsList.Add(normalMuffins);

      return muffinsList;
   }
}
