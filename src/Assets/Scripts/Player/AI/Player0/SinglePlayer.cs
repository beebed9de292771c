/*
 * Runs the single-player game mode: it receives gameplay events (muffin pickups, enemy kills and
 * falls, player death, menu buttons) and updates this run's xp, muffin and tutorial counters
 * together with the shared gc controller, the inst spawner and prefsKeeper. Level start runs
 * OnLevelSetupReady, which creates the player and then reaches ReadyToStartLevel either directly
 * or through the loading screen; that leads to the perk menu or to RestartLevel. Each muffin
 * pickup morphs the player into another character, adds xp, checks level and character unlocks and
 * drives the tutorial popups. On death, the muffin count is saved for revive. Depending on
 * PurchaseAndroid.adState, the handler then either takes an ad path and returns early, or shows
 * the high score and perk selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class SinglePlayer : BaseGameMode
{
	/// <summary>
	/// Static, so it is shared by all instances and keeps its value across scene loads.
	/// OnPlayerDied reads it when adState is 1 or 2 to decide whether to open the ad layer instead
	/// of the normal game-over flow. RestartLevel sets it back to true on every restart.
	/// </summary>
	public static bool isToShowAdpanel =true;

	/// <summary>
	/// Taken from the level setup in InitializeGamePlayController. It is shown only in tutorial
	/// mode and hidden again when TutorialMode is set to false.
	/// </summary>
	private GameObject ropeOverPit;
	/// <summary>
	/// Xp for the current run. Each muffin pickup by a living player adds 30, and each kill adds
	/// the enemy's XPPoints. It is handed to the pause menu in ShowPerkSelectionMenu and to the
	/// boss reward in OnLavaBossKilled.
	/// </summary>
	private int xpGathered;
	/// <summary>
	/// Muffins picked up this run, counted only while the player is alive. After a revive,
	/// RestartLevel restores it from the "rebornMuffins" pref.
	/// </summary>
	private int muffinsGathered;
	/// <summary>
	/// Shown with one decimal in place of the muffin count when the beanstalk level is loaded.
	/// </summary>
	private float heightReached;
	/// <summary>
	/// Kills since the last muffin pickup or death during the tutorial. Reaching exactly 4 requests
	/// tutorial message 1.
	/// </summary>
	private int tutorialEnemyKills = 0;

	/// <summary>
	/// Tutorial deaths. Message 4 appears on the second death, and messages 1 and 3 need at least
	/// one death.
	/// </summary>
	private int tutorialPlayedDeadCount = 0;
	/// <summary>
	/// Makes OnButtonRestartPressed request tutorial message 8 only on the first qualifying restart
	/// for this instance.
	/// </summary>
	private bool tutorialUnspentPointsShown = false;
	/// <summary>
	/// Set to true when a muffin count unlocks the next level.
	/// </summary>
	private bool animateLevelSelectButton = false;

	/// <summary>
	/// Players that reported awake through OnPlayerHasAwaken. Nothing here checks for duplicates or
	/// removes entries.
	/// </summary>
	private List<PlayerController> enemyTargets = new List<PlayerController>();

	public override int XpGathered { get{ return xpGathered; } set{ xpGathered = value; } }


	/// <summary>
	/// Stopping before starting restarts the 1.5 second god mode timer instead of running two
	/// copies. The string overload is used so that the stop by name can find it.
	/// </summary>
	public override void OnGodModeTimer(PlayerController player)
	{
		player.StopCoroutine("GodModeTimer");
		player.StartCoroutine("GodModeTimer", 1.5f);
	}

	/// <summary>
	/// Flags the pooled enemy at that type and pool slot as enraged.
	/// </summary>
	public override void OnEnemyInRageMode(int enemyType, int poolIndex)
	{
		inst.enemyPools[enemyType][poolIndex].IsInRageMode = true;
	}

	/// <summary>
	/// Settable from outside; RestartLevel writes it through GamePlayController.Handler to restore
	/// the count after a revive.
	/// </summary>
	public override int MuffinsGathered { get{ return muffinsGathered; } set{ muffinsGathered = value; } }
	/// <summary>
	/// Always reads 0 and ignores writes. The beanstalk display reads the heightReached field
	/// directly.
	/// </summary>
	public override float HeightReached { get{ { return 0; } } set{ } }
	/// <summary>
	/// Returns the same value as the run's muffin count.
	/// </summary>
	public override int MuffinsGatheredToChangeFormation { get{ return muffinsGathered; } }

	/// <summary>
	/// True only on level index 2 while the "noob at device" pref is true, which is the default
	/// when the pref is missing. Setting the property writes the pref. Setting it to false also
	/// calls GADeviceModelAndOS and hides the rope. Setting it to true does not show the rope
	/// again.
	/// </summary>
	public bool TutorialMode {
		get{ return (gc.LEVEL_ACTUALLY_LOADED == 2 && prefsKeeper.GetValueCS("noob at device", true) ); }
		set
		{
			prefsKeeper.SetValueCS("noob at device", value);
			if (!value)
			{
				ConditionalCompile.GADeviceModelAndOS();
				if (ropeOverPit) {
					ropeOverPit.SetActive(false);
				}
			}
		}
	}

	public bool AnimateLevelSelectButton { get{ return animateLevelSelectButton; } set{ animateLevelSelectButton = value; } }

	public int TutorialPlayerDeadCount {
		get{ return tutorialPlayedDeadCount; }
		set{ tutorialPlayedDeadCount = value; }
	}

	public int TutorialEnemyKilled { set{ tutorialEnemyKills = value; } }

	/// <summary>
	/// Callback for the visit button on the tutorial level-unlock popup. It saves xp and highscore,
	/// stores Level_Forest as the next level, writes the perks and stores the camera zoom under the
	/// current level's key before the gameplay scene is loaded.
	/// </summary>
	public void OnVisitLevelForestClicked(System.Object sender, System.EventArgs args)
	{
		gc.popUpSystem.HidePopUpMessage();
		gc.pauseMenuController.SaveCurrentXpandHighscore();
		PrefsWriter.SetValue("LevelToLoad", (int)GConst.Level.Level_Forest);
		gc.pauseMenuController.WritePerksToPrefs();

		if (gc.currCamera) {
			prefsKeeper.SetValueCSPM("ZoomValue_" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, gc.currCamera.ZoomInPercent);
		}

		ApplicationTools.LoadLevelGamePlay();
	}

	/// <summary>
	/// A muffin that drops into the pit counts as picked up by the local player, so it respawns and
	/// pays out as if it had been touched.
	/// </summary>
	public override void OnMuffinFallThroughHole(MuffinScript muffinScript)
	{
		Debug.Log("a muffin felt into the pit");
		OnPlayerTouchedMuffin(gc.playerController, muffinScript);
	}

	/// <summary>
	/// Started by name from StartSpawningEnemies in tutorial mode. It waits one second of scaled
	/// time and then requests tutorial message 0.
	/// </summary>
	IEnumerator ShowDelayedInGameTutorialMessage(int messageNr)
	{
		yield return new WaitForSeconds(1.0f);
		CheckAndShowTutorialMessage(0);
	}

    /// <summary>
    /// Single player has one local controller, so playerID is ignored here and in the stun handler
    /// below.
    /// </summary>
    public override void OnPlayerChangeWeapon(int newCharacterType,int playerID)
    {
        gc.playerController.ChangeWeaponLocal((PlayerType.CharacterType)newCharacterType);
    }

    public override void OnPlayerStun(int playerID)
    {
        gc.playerController.Stun();
    }


    public override void OnFinishedUpdatingXPBar(PauseMenuController pauseMenuController, int displayPlayerLevel)
	{

	}

	/// <summary>
	/// The pumpkin turns locally; p is passed through unchanged.
	/// </summary>
	public override void OnPumpkinHitCollider(Pumpkin pumpkin, float p)
	{
		pumpkin.ChangeDirectionLocal(p);
	}

	/// <summary>
	/// The setup block runs only when the pause menu is not already open. A call from inside the
	/// pause menu therefore only re-shows the perk panel and applies the layout changes at the end.
	/// The setup block passes this run's xp to the pause menu and stops the player and all enemies.
	/// The two score parents are then hidden, and the level text moves to its single-player
	/// position.
	/// </summary>
	public override void ShowPerkSelectionMenu()
	{

		if (!gc.InPauseMenu) {
			gc.playerController.ForceExitJapaneseEffect(false); //to not break animations when showing main menu
			// Requests a reset of the enemy spawner before the run is paused.
			Instantiator.Instance.ResetEnemySpawner = true;
			gc.currCamera.EnterPauseMenu(true);
			gc.pauseMenuController.pauseCamera.enabled = true;
			gc.pauseMenuController.XpSet(xpGathered);
			gc.ShowGamePlayGUI(false);
			InitializeMusicManager();
			gc.playerController.Deactivate();
			DeactivateEnemies();
		} 	
		gc.pauseMenuController.ShowPerkSelectionMenu();
		gc.pauseMenuController.currentScore.transform.parent.gameObject.SetActive(false);
		gc.pauseMenuController.scorePlayerRed.transform.parent.gameObject.SetActive(false);
		gc.pauseMenuController.playerLevelText.transform.localPosition = gc.pauseMenuController.PlayerLevelTextPositionInSinglePlayer;
	
	}

    /// <summary>
    /// Same steps as ShowPerkSelectionMenu, except that it skips the InPauseMenu check and does not
    /// call XpSet. It is used by the ad paths in OnPlayerDied, which return before the normal call.
    /// </summary>
    public void ShowPerkSelectionMenu2()
    {

        gc.playerController.ForceExitJapaneseEffect(false); //to not break animations when showing main menu
        Instantiator.Instance.ResetEnemySpawner = true;
        gc.currCamera.EnterPauseMenu(true);
        gc.pauseMenuController.pauseCamera.enabled = true;
        gc.ShowGamePlayGUI(false);
        InitializeMusicManager();
        gc.playerController.Deactivate();
        DeactivateEnemies();
        gc.pauseMenuController.ShowPerkSelectionMenu();
        gc.pauseMenuController.currentScore.transform.parent.gameObject.SetActive(false);
        gc.pauseMenuController.scorePlayerRed.transform.parent.gameObject.SetActive(false);
        gc.pauseMenuController.playerLevelText.transform.localPosition = gc.pauseMenuController.PlayerLevelTextPositionInSinglePlayer;

    }
    /// <summary>
    /// Disables the restart button for two seconds of scaled time, then opens the ad layer and
    /// enables the button again. Pressing restart during that wait has no effect.
    /// </summary>
    public  IEnumerator ToShowAdPanel()
    {
        GamePlayController.Instance.pauseMenuController.buttonRestart.enabled = false;

        yield return new WaitForSeconds(2.0f);
        AdLayer.Instance.Show();

        GamePlayController.Instance.pauseMenuController.buttonRestart.enabled = true;
    }


    /// <summary>
    /// On the ad paths (adState 2 with a pending video, or adState 1 or 2 with isToShowAdpanel),
    /// the method returns early. That skips achievements, stats, the high score popup, tutorial
    /// counting and the Dracula reaction. Only the path for adState 0, or for a state where no ad
    /// condition holds, reaches the normal game-over flow.
    /// </summary>
    public override void OnPlayerDied(PlayerController aPC)
	{
        //死亡时将吃到的馅饼数存储起来，用以复活的显示

        Debug.Log("muffinsGathered:" + muffinsGathered);
        // RestartLevel reads this back when gc.GetHadRevive() reports a revive, so the revived run
        // continues from this muffin count.
        PlayerPrefs.SetInt("rebornMuffins", muffinsGathered);

        // Both coroutines are stopped by name, so the strings must match the names they were
        // started with.
        gc.StopCoroutine("DisplayPerkButtonWhenSlowdownIsAvailableAgain");
		StopCoroutine("ChangeGameSpeedCR");
		ToolsFun.GetInstance().AddPlayerDiedTimes();

		// ChangeGameSpeedCR restores normal speed only after its wait. If a perk slowdown is
		// active at death, enemy speed, music pitch and the speed trail are restored here and the
		// flag is cleared.
		if (inSlowDownByPerk) {
			gc.SetGlobalEnemyAnimationSpeed(1, inSlowDownByPerk);
			gc.musicManager.FadePitch(1, 0.1f);
			gc.playerController.SetPlayerSpeedTrailEnabled(false);
			inSlowDownByPerk = false;
		}

		gc.pauseMenuController.SetHadShowItemLayer(false);
		// On the Christmas level, a carried gift sack is hidden and the chimney is reset.
		if (gc.ChristmasLevelLoaded) {
			aPC.ShowSantaSack(false);
			ChangeChimneyState(false);
		}

		DifficultyManager.LastRunMuffinsCollected = muffinsGathered;

		// The result is captured before the ad branches. It is used only on the normal path, to
		// decide whether a new high score popup is queued.
		bool muffinCountSetReturnValue = gc.pauseMenuController.MuffinCountSet(muffinsGathered);
		
		// Death ends the streak of muffins collected without a kill.
		MuffinsGatheredWithoutEnemyKill = 0;
		
		AchievementManager.EnemyLoadingTipsUpdate();
		AchievementManager.PlayerDeadLoadingTipsUpdate(aPC.CurrentPlayerType);
		AchievementManager.PlayerKillLoadingTipsUpdate(aPC.CurrentPlayerType);

		// adState selects the game-over flow: 0 takes the normal path, 2 may play a video first,
		// and 1 or 2 may open the ad layer.
		if (PurchaseAndroid.adState == 0)
		{
		}
		else if (PurchaseAndroid.adState == 2)
		{
			// When this flag is set, the next death plays a video. The flag is cleared immediately
			// so that the following death does not repeat it. The normal path also clears it
			// further below.
			bool isToShowVideo = ToolsFun.GetInstance().GetShowAdInGameOver();

			if (isToShowVideo)
			{

                ShowPerkSelectionMenu2();
                Debug.Log("չʾ��Ƶ������");
				ToolsFun.GetInstance().SetShowAdInGameOver(false);

				// Requests video index 4, with AdResultSuccess as the success callback and this
				// object's name as the receiver, and then reports the show event for the same
				// index.
				PurchaseAndroid.getInstance().ShowAd(gameObject.name, 4, AdResultSuccess, null);
				PurchaseAndroid.getInstance().SendAdShowEeventByIndex(4, string.Empty, string.Empty, string.Empty);
				if (GamePlayController.Instance)
				{
					// Music is paused while the ad plays; AdResult resumes it.
					GamePlayController.Instance.PauseMusic();
				}
                ToolsFun.GetInstance().SetNoAdCount(0);


                Debug.Log("�����ӳ٣�" + Time.timeScale);
                // Opens the ad layer two seconds after the video request; see ToShowAdPanel.
                StartCoroutine(ToShowAdPanel());
				return;
            }
            else
			{
			    	// Without a pending video, the ad layer opens at once if isToShowAdpanel is
			    	// still set.
			    	if (isToShowAdpanel)
				{

                    ShowPerkSelectionMenu2();
                    Debug.Log("��������������");
					AdLayer.Instance.Show();
					if (GamePlayController.Instance)
					{
						GamePlayController.Instance.PauseMusic();
					}
					return;
				}  
			}
		}
		else if (PurchaseAndroid.adState == 1)
		{
			if (isToShowAdpanel)
		{
                ShowPerkSelectionMenu2();
                Debug.Log("��������������");
				AdLayer.Instance.Show();

				if (GamePlayController.Instance)
				{
					GamePlayController.Instance.PauseMusic();
				}
				return;
			}
		}

		// SendAchievements waits one frame before sending, so the cached achievements are sent
		// after the rest of this death handling has finished.
		AchievementsCheck();
		StartCoroutine("SendAchievements");

		// Debug stats only: this run's xp is added to a per-level total keyed "simpleXp" plus
		// (level - 1), which AnalyticsLog reads back.
		if (DebugMuffin.StatsDebugEnabled())
		{
			string simpleXpAxis = "simpleXp" + (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1);
			float oldSimpleXp = PrefsWriter.GetValue<float>(simpleXpAxis, 0);
			PrefsWriter.SetValue<float>(simpleXpAxis, oldSimpleXp + xpGathered);
		}


        int number = ToolsFun.GetInstance().GetCurLevelIndex();

        // Reports level state 2 for this level. RestartLevel reports 0 and CheckIfUnlockOccured
        // reports 1.
        PurchaseAndroid.getInstance().SetLevelState(2, "level" + number);

        ShowPerkSelectionMenu();

		ToolsFun.GetInstance().SetShowAdInGameOver(false);

		if (!MainMenuView.firstTimeNoAds && !GConst.DemoBuild && GConst.GameFirstLaunchedPromoPeriodIOS)
		{
		}

		// A new high score queues a popup with stars derived from the level's highscore. Its title
		// is built from the localized level name and the "SCENE" text in language order.
		if (muffinCountSetReturnValue)
		{
			int levelBeaten = gc.LEVEL_ACTUALLY_LOADED;
			int starsToShow = DifficultyManager.StarsToShowBasedOnLevelHighscore(levelBeaten, prefsKeeper.LevelHighScore);

			gc.popUpSystem.AddHighScoreMessage(
				starsToShow,
				prefsKeeper.LevelHighScore,
				Language.LevelNumberLanguageOrder(Language.Instance.GetText(GConst.levelInfo[(GConst.Level)levelBeaten].levelNameKey), " ", Language.Instance.GetText("SCENE")) + ":",
				prefsKeeper.LevelHighScore.ToString(),
				OnPopUpHideOnClickClicked,
				GamePlayController.Instance.popUpSystem.popupHighScore,
				gc.popUpSystem.soundAchivement);
			gc.popUpSystem.ShowAllMessages();
		}
		
		// Tutorial death bookkeeping: count the death and reset the kill counter. The second death
		// requests message 4. If the next level (index + 1) is already unlocked, the tutorial is
		// switched off, which also hides the rope.
		if(TutorialMode)
		{
			TutorialPlayerDeadCount++;
			tutorialEnemyKills = 0;
			if (tutorialPlayedDeadCount == 2) {
				CheckAndShowTutorialMessage(4);
			}
			
			if (prefsKeeper.GetLevelUnlock("LevelUnlocked" + GConst.levelInfo[(GConst.Level)(gc.LEVEL_ACTUALLY_LOADED + 1)].sceneName)) {
				TutorialMode = false;
			}
		}

		// On the Halloween level, Dracula is told that the player died while it was animating.
		if (gc.HaloweenLevelLoaded && gc.Dracula) {
			gc.Dracula.PlayerDiedWhileAnimating();
		}
	}

/// <summary>
/// Forwards the ad result code and resumes the music paused when the ad was requested.
/// </summary>
public void AdResult(string rCode)
	{
		PurchaseAndroid.getInstance().AdResult(rCode);
		
		if (GamePlayController.Instance)
		{
			GamePlayController.Instance.ResumeMisuc();
		}
	}
	
	/// <summary>
	/// Success callback passed to ShowAd; it reports show event 5.
	/// </summary>
	public void AdResultSuccess(string r)	
	{
		Debug.Log ("AdResultSuccess");
		PurchaseAndroid.getInstance().SendAdShowEeventByIndex (5, string.Empty, string.Empty, string.Empty);
	}
	
	public void AdResltFailed()
	{
		
	}
	
	/// <summary>
	/// Started by name from OnPlayerDied.
	/// </summary>
	IEnumerator SendAchievements()
	{
		yield return null;
		
		AchievementManager.SendCachedAchivements();
	}
	
	/// <summary>
	/// Deactivates the enemy and removes it from the spawner's active list. OnEnemyFallThroughHole
	/// relies on this removal before it respawns the enemy.
	/// </summary>
	public override void OnEnemyDeactivated(EnemyModel enemyModel)
	{
		enemyModel.SimpleDeactivate();
		inst.activeEnemies.Remove(enemyModel);
	}
	
	public override void OnEnemyReceivedFatalDamage(EnemyModel enemyModel, WeaponTable.AttackInfo sendData)
	{
		enemyModel.Die(sendData);
	}
	
	public override void OnEnemyHitCollider(EnemyModel enemyModel, int newDir)
	{
		enemyModel.ChangeDirectionLocal(newDir);
	}
	
	/// <summary>
	/// Converts the spawner's spawn point index into a single-player spawn point and a walking
	/// direction. On Halloween, and on Christmas at spawn point 1, the direction is replaced by a
	/// coin flip. A value from Random.Range(-1, 1) above 0 gives 1, and anything else gives -1.
	/// </summary>
	public override void OnInstantiatorSpawnedEnemy(int enemyType, int enemyPoolIndex, int spawnPointIndex, bool angryEnemy)
	{
		int newDir;
		
		int sinGlePlayerSpawnpointIndex = Instantiator.Instance.GetSpawnPointIndexAndMovementDirection(spawnPointIndex, out newDir);
		
		if ((GamePlayController.Instance.HaloweenLevelLoaded) || (GamePlayController.Instance.ChristmasLevelLoaded && spawnPointIndex == 1))
		{
			if (UnityEngine.Random.Range(-1.0f, 1.0f) > 0)
			{
				newDir = 1;
			}
			else
			{
				newDir = -1;
			}
		}

		// On Halloween, the spawn side follows the player. For example, a player at x = -3 gives
		// spawn point 0, and any x of 0 or more gives 1.
		if (GamePlayController.Instance.HaloweenLevelLoaded) {
			if (GamePlayController.Instance.playerController.XForm.position.x < 0) {
				sinGlePlayerSpawnpointIndex = 0;
			} else {
				sinGlePlayerSpawnpointIndex = 1;
			}
		}
		
		Instantiator.Instance.SpawnEnemySimple(enemyType, enemyPoolIndex, sinGlePlayerSpawnpointIndex, newDir, angryEnemy);
	}

	public void ShowDracula()
	{

	}

	/// <summary>
	/// Single player does not sync over the network, so the sync script and its NetworkView are
	/// destroyed. Unity delays Destroy until the end of the frame, so GetComponent on the script
	/// still works on the next line.
	/// </summary>
	public override void OnNetworkSyncScriptAwake(MonoBehaviour networkPlayerSync)
	{
		Destroy(networkPlayerSync);
		Destroy(networkPlayerSync.GetComponent<NetworkView>());
	}
	
	public override void OnMineExploded(PlayerController ownerID, int PoolIndex)
	{
		ownerID.DetonateMine(PoolIndex);
	}
	
	/// <summary>
	/// On the lava level, Diablo laughs at every hit. The HitPlayer clip is rewound to 0 so a
	/// repeated hit plays it from the start.
	/// </summary>
	public override void OnPlayerHitByEnemy(EnemyModel aEnemy, PlayerController aPC)
	{
		if (gc.Diablo) {
			gc.Diablo.StartLaughing();
		}

		if (aEnemy.Anim)
		{
			aEnemy.Anim["HitPlayer"].time = 0;
			aEnemy.Anim.Play("HitPlayer");
		}

		aPC.TouchedByEnemy(aEnemy);
	}
	
	/// <summary>
	/// Shows the muffin count, or on the beanstalk level the height with one decimal, for example
	/// 12.5.
	/// </summary>
	public override void UpdateInGameMuffinCount()
	{
		if (!gc.BeanStalkLevelLoaded)
		{
            gc.inGameMuffinCount.SetText(muffinsGathered.ToString(), true);
        }
		else
		{
            gc.inGameMuffinCount.SetText(heightReached.ToString("0.0"), true);
        }

    }
	
	/// <summary>
	/// Only a living player changes form. A Bull keeps its form and stores the new type as
	/// PreviousPlayerCharacterType, to be used when rage ends.
	/// </summary>
	public override void OnChangeRoleButtonPressed(PlayerController aPC)
	{
		if (aPC.Alive)
		{
			AudioUtils.PlaySoundClip(aPC.AudioSource, aPC.transformSound);

			PlayerType.CharacterType roleType = GetNewRandomCharacterType(aPC);

			if (gc.ChristmasLevelLoaded) {
				aPC.ShowSantaSack(false);
			}

			if (aPC.CurrentPlayerType.PlayerCharacterType == PlayerType.CharacterType.Bull) {
				((Bull)aPC.CurrentPlayerType).PreviousPlayerCharacterType = roleType;
			} else {
				aPC.ChangeWeaponLocal(roleType);
			}

			// Plays the new character's appear voice when that character has one.
			if(aPC.characters[(int)roleType].soundAppear)
			{
				VoiceManager.PlayLadyTaunt(aPC.AudioSource, aPC.characters[(int)roleType].soundAppear);
			}
		}
	}

	/// <summary>
	/// Same flow as OnChangeRoleButtonPressed, but with the given type instead of a random one.
	/// </summary>
	public override void ChangeRoleByTpye(PlayerController aPC, PlayerType.CharacterType roleType)
	{
		if (aPC.Alive)
		{
			AudioUtils.PlaySoundClip(aPC.AudioSource, aPC.transformSound);
			
			PlayerType.CharacterType roleType1 = roleType;
			
			if (gc.ChristmasLevelLoaded) {
				aPC.ShowSantaSack(false);
			}
			
			if (aPC.CurrentPlayerType.PlayerCharacterType == PlayerType.CharacterType.Bull) {
				((Bull)aPC.CurrentPlayerType).PreviousPlayerCharacterType = roleType1;
			} else {
				aPC.ChangeWeaponLocal(roleType1);
			}
			
			if(aPC.characters[(int)roleType1].soundAppear)
			{
				VoiceManager.PlayLadyTaunt(aPC.AudioSource, aPC.characters[(int)roleType1].soundAppear);
			}
		}
	}

	/// <summary>
	/// The next spawn position is computed, which advances the spawn point chain, before the
	/// touched muffin is hidden. On Christmas the respawn goes through SantaIsComing; elsewhere the
	/// muffin respawns at once. Morphing, xp, counters, unlock checks and tutorial steps run only
	/// for a living player.
	/// </summary>
	public override void OnPlayerTouchedMuffin(PlayerController aPC, MuffinScript aMuffin)
	{

		if (gc.Diablo) {
			gc.Diablo.OneMuffinWasPicked();
		}

		// Despite its name, this holds the muffin's world position. It is captured before
		// deactivation so the floating text for the Bull can use it.
		Vector3 muffinScreenPosition = aMuffin.transform.position;
		
		// Score text shows 30, matching the xp added below.
		Instantiator.Instance.SpawnScoreText(aMuffin.transform.position, 30);

		Instantiator.Instance.DeactivateMuffin(aMuffin.PoolIndex);

		Vector3 muffinSpawnPosition = GetValidMuffinSpawnPosition();
		aMuffin.gameObject.SetActive(false);
		if (gc.ChristmasLevelLoaded) {
			StopCoroutine("SantaIsComing");
			// Restarting the coroutine by name cancels a pending delivery, so only the latest
			// position is used.
			StartCoroutine("SantaIsComing", muffinSpawnPosition);
			ChangeChimneyState(false);
		} else {
			Instantiator.Instance.SpawnMuffin(0,
			                                  inst.muffinPools[0].GetNextObject().PoolIndex,
			                                  muffinSpawnPosition.x,
			                                  muffinSpawnPosition.y,
			                                  muffinSpawnPosition.z);
		}

		if (aPC.Alive)
		{
			AudioUtils.PlaySoundClip(aPC.AudioSource, aPC.transformSound);
			
			PlayerType.CharacterType roleType = GetNewRandomCharacterType(aPC);

			if (gc.ChristmasLevelLoaded) {
				aPC.ShowSantaSack(false);
			}

			if (aPC.CurrentPlayerType.PlayerCharacterType == PlayerType.CharacterType.Bull) {
				// The player will only take the new form when rage mode is over
				((Bull)aPC.CurrentPlayerType).PreviousPlayerCharacterType = roleType;
				Instantiator.Instance.SpawnFloatingText(muffinScreenPosition + Vector3.up * 2, Language.Instance.GetText("CHARACTER_NAME_"+(int)roleType));
			} else {
				// While gc.StopCount is above 0, the morph is skipped and one count is used up
				// instead. For example, a count of 2 keeps the current form for the next two
				// pickups.
				if(gc.StopCount<=0)
				{
					aPC.ChangeWeaponLocal(roleType);
				}else{
					gc.StopCount--;
					gc.playerController.RefrshSkillTime();
					Debug.Log (" OnPlayerTouchedMuffin count songbing = " + gc.StopCount );
				}
			
			}

			if(aPC.characters[(int)roleType].soundAppear)
			{
				VoiceManager.PlayLadyTaunt(aPC.AudioSource, aPC.characters[(int)roleType].soundAppear);
			}

			// Each pickup adds 30 xp and advances the muffin counters, including both streak
			// counters.
			xpGathered += 30;
			muffinsGathered++;
			MuffinsGatheredWithoutEnemyDead++;
			MuffinsGatheredWithoutEnemyKill++;

			iTweenExtensions.PunchScale(gc.inGameMuffinIcon,
			                            Vector3.one * 0.06f, 1.0f, 0.0f, true);
			
			UpdateInGameMuffinCount();
			
			// Must run after the increment above, because the unlock thresholds are compared
			// against the updated muffinsGathered.
			CheckIfUnlockOccured();
			
				
			if (TutorialMode)
			{

				// Resets the kill counter, so message 1 counts kills since the last muffin.
				tutorialEnemyKills = 0;
				// On the second muffin, message 3 is requested (with its own death conditions) and
				// the tutorial muffin text is shown, but only while the level before this one
				// (index - 1) is still locked.
				if (muffinsGathered == 2 &&
					!prefsKeeper.GetLevelUnlock("LevelUnlocked"+ GConst.levelInfo[(GConst.Level)(gc.LEVEL_ACTUALLY_LOADED -1)].sceneName))
				{
					CheckAndShowTutorialMessage(3);

					if (gc.TutorialGUIManager) {
						gc.TutorialGUIManager.ShowMuffinsText();
					}
				}

				// The third muffin removes the tutorial GUI.
				if (muffinsGathered == 3) {
					if (gc.TutorialGUIManager) {
						gc.TutorialGUIManager.DeactivateAndDestroy();
					}
				}

			}

			// Dracula appears on every fifth muffin: 5, 10, 15 and so on.
			if (gc.HaloweenLevelLoaded && gc.Dracula && muffinsGathered%5==0) {
				gc.Dracula.ShowDracula();
			}
		}
	}


	/// <summary>
	/// Picks the animation from the text after the first underscore in the current spawn point's
	/// name. For example, a point named "Point_2" plays "spawn2". A name with no underscore throws
	/// IndexOutOfRangeException, and non-digits there make int.Parse throw. The muffin appears 2
	/// seconds into the animation, and the animation object is hidden 8 seconds after that.
	/// </summary>
	IEnumerator SantaIsComing(Vector3 spawnPosition) {
		if (gc.SantaIsComingAnime) {
			gc.SantaIsComingAnime.gameObject.SetActive(true);
			string name = inst.CurrentMuffinSpawnPoint.name.Split('_')[1];
			int spawnpoint = int.Parse(name);
			gc.SantaIsComingAnime["spawn" + spawnpoint].time = 0;
			gc.SantaIsComingAnime.Play("spawn" + spawnpoint);
			if (gc.SoundSantaIsComing) {
				AudioUtils.PlaySoundClip(gc.DoorAnimation.GetComponent<AudioSource>(), gc.SoundSantaIsComing);
			}
			yield return new WaitForSeconds(2.0f);
			Instantiator.Instance.SpawnMuffin(0,
			                                  inst.muffinPools[0].GetNextObject().PoolIndex,
			                                  spawnPosition.x,
			                                  spawnPosition.y,
			                                  spawnPosition.z);
			yield return new WaitForSeconds(8.0f);
			gc.SantaIsComingAnime.gameObject.SetActive(false);
		} else {
			Instantiator.Instance.SpawnMuffin(0,
			                                  inst.muffinPools[0].GetNextObject().PoolIndex,
			                                  spawnPosition.x,
			                                  spawnPosition.y,
			                                  spawnPosition.z);
		}
	}

	IEnumerator MuffinPickupTest(PlayerController aPC, MuffinScript aMuffin)
	{
		yield return null;
	}
	
	/// <summary>
	/// levelTime is in minutes: the stored "time" total for this level plus the minutes since this
	/// level loaded. Each milestone (inside the 29–30, 59–60, 119–120 or 179–180 minute window, or
	/// at exactly 10, 15 or 20 muffins) is recorded once. A pref of -1 means the milestone is not
	/// stored yet. For example, 300 run xp plus 2700 stored xp at 29.5 minutes gives 3000 / 29.5 ≈
	/// 101.7, logged as 102.
	/// </summary>
	private void AnalyticsLog()
	{
		int level = GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1;
		float levelTime = PrefsWriter.GetValue<float>("time" + level, 0.0f) + Time.timeSinceLevelLoad / 60;
		float simpleXpTotal = PrefsWriter.GetValue<float>("simpleXp" + level.ToString(), 0);
		
		if (levelTime > 29 && levelTime < 30 
		    && PrefsWriter.GetValue<float>("time30" + level, -1) == -1)
		{
			PrefsWriter.SetValue<float>("time30" + level, (xpGathered + simpleXpTotal) / levelTime);
			Analytics.logEvent("STATS", "LEVEL" + level, "XPRATIO", "30", Mathf.RoundToInt((xpGathered + simpleXpTotal) / levelTime));
		}
		if (levelTime > 59 && levelTime < 60 
		    && PrefsWriter.GetValue<float>("time60" + level, -1) == -1)
		{
			PrefsWriter.SetValue<float>("time60" + level, (xpGathered + simpleXpTotal) / levelTime);
			Analytics.logEvent("STATS", "LEVEL" + level, "XPRATIO", "60", Mathf.RoundToInt((xpGathered + simpleXpTotal) / levelTime));
		}
		if (levelTime > 119 && levelTime < 120 
		    && PrefsWriter.GetValue<float>("time120" + level, -1) == -1)
		{
			PrefsWriter.SetValue<float>("time120" + level, (xpGathered + simpleXpTotal) / levelTime);
			Analytics.logEvent("STATS", "LEVEL" + level, "XPRATIO", "120", Mathf.RoundToInt((xpGathered + simpleXpTotal) / levelTime));
		}
		if (levelTime > 179 && levelTime < 180 
		    && PrefsWriter.GetValue<float>("time180" + level, -1) == -1)
		{
			PrefsWriter.SetValue<float>("time180" + level, (xpGathered + simpleXpTotal) / levelTime);
			Analytics.logEvent("STATS", "LEVEL" + level, "XPRATIO", "180", Mathf.RoundToInt((xpGathered + simpleXpTotal) / levelTime));
		}
		
		// Muffin milestones record the minutes it took to reach that count.
		if (muffinsGathered == 10 && PrefsWriter.GetValue<float>("TOTAL_COUNTDEBUG10" + level, -1) == -1)
		{
			PrefsWriter.SetValue<float>("TOTAL_COUNTDEBUG10" + level, levelTime);
			Analytics.logEvent("STATS", "LEVEL" + level, "MUFFIN", "10", Mathf.RoundToInt(levelTime));
		}
		if (muffinsGathered == 15 && PrefsWriter.GetValue<float>("TOTAL_COUNTDEBUG15" + level, -1) == -1)
		{
			PrefsWriter.SetValue<float>("TOTAL_COUNTDEBUG15" + level, levelTime);
			Analytics.logEvent("STATS", "LEVEL" + level, "MUFFIN", "15", Mathf.RoundToInt(levelTime));
		}
		if (muffinsGathered == 20 && PrefsWriter.GetValue<float>("TOTAL_COUNTDEBUG20" + level, -1) == -1)
		{
			PrefsWriter.SetValue<float>("TOTAL_COUNTDEBUG20" + level, levelTime);
			Analytics.logEvent("STATS", "LEVEL" + level, "MUFFIN", "20", Mathf.RoundToInt(levelTime));
		}
	}
	

	public override void OnPlayerTurnEdgesRedForImmunity(float injuryImmunityTime, int playerId)
	{
		// Single player ignores playerId and tints the local controller.
		gc.playerController.TurnEdgesRedForImmunity(injuryImmunityTime);
	}


	public override void OnButtonForceDisconnectPressed(System.Object sender, System.EventArgs ea)
	{
		// Single player has no connection to drop, so this only hides the status message.
		gc.popUpSystem.HideStatusMessage (true);
	}
	
	#region popups
	//--------------
	//---POP-UPS-----
	//--------------
	




	public void OnRateGamePressed(System.Object sender, System.EventArgs args)
	{
		gc.popUpSystem.HidePopUpMessage();

		// Marks the game as rated in prefs before the rating page opens.
		PrefsWriter.SetValue("GameWasRatedForVersion_1.0.2", true);
		ConditionalCompile.GoToGameRatingPage();
	}
	
	public void OnPopupDismissed(System.Object sender, System.EventArgs args)
	{
		gc.popUpSystem.HidePopUpMessage();
	}
	
	public void ShowRateTheGamePopup()
	{
	}
	
	public void ShowFacebookPopUp()
	{
	}
	
	public void OnFacebookGamePressed(System.Object sender, System.EventArgs args)
	{
		gc.popUpSystem.HidePopUpMessage();

		// Hides the popup before opening the external page.
		Application.OpenURL("http://www.facebook.com/ExampleGamePage");
	}
	
	public void ShowTwitterPopUp()
	{
	}
	
	public void OnTwitterGamePressed(System.Object sender, System.EventArgs args)
	{
		gc.popUpSystem.HidePopUpMessage();
		
		Application.OpenURL("http://twitter.com/#!/@examplestudio");
	}
	
	#endregion
	
	/// <summary>
	/// The in-memory prestige level grows without limit, but the stored value is clamped to 0–4.
	/// For example, going from 4 to 5 still stores 4. Prefs are then pushed to the cloud and the
	/// camera zoom is saved.
	/// </summary>
	private void SetNextPrestigeMode()
	{
		gc.playerController.PrestigeModeLevel++;
		int newMode = Mathf.Clamp(gc.playerController.PrestigeModeLevel, 0, 4);
		prefsKeeper.SetValueCS("PrestigeMode", newMode);
		iCloudPrefsManager.SetPlayerPrefs();
		
		if (gc.currCamera) {
			prefsKeeper.SetValueCSPM("ZoomValue_" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, gc.currCamera.ZoomInPercent);
		}
	}

	/// <summary>
	/// Callback for the end-of-story popup. While the last level (Level_Count - 1) is still locked,
	/// another message is queued and OnUnlockLastLevelDismissed leads to the prestige menu.
	/// Otherwise the menu loads directly.
	/// </summary>
	public void OnEndMessageDismissed(System.Object sender, System.EventArgs args)
	{
		gc.popUpSystem.HidePopUpMessage();

		if (!prefsKeeper.GetLevelUnlock("LevelUnlocked" + GConst.levelInfo[(GConst.Level)((int)GConst.Level_Count -1)].sceneName))
		{
			gc.popUpSystem.AddSimpleMessage(string.Format(Language.Instance.GetText("STORY_END_UNLOCK_BEANSTALK"), CurrentPrestigeModeTitle()), OnUnlockLastLevelDismissed, gc.popUpSystem.popupSimple, false);
			gc.popUpSystem.ShowAllMessages();
		}
		else
		{
			ApplicationTools.LoadLevelMainMenuAtPrestigeModeSelect(); 
		}
	}

	public void OnUnlockLastLevelDismissed(System.Object sender, System.EventArgs args)
	{
		gc.popUpSystem.HidePopUpMessage();

		ApplicationTools.LoadLevelMainMenuAtPrestigeModeSelect();
	}

	/// <summary>
	/// The thumbnail and analytics tag come from the prestige level before it is advanced: 0 to 3
	/// select their rank, and 4 or any other value selects the default. Both texts are built before
	/// SetNextPrestigeMode, so NextPrestigeModeTitle still refers to the rank above the one that
	/// was just played.
	/// </summary>
	private void ShowEndGamePopup()
	{ 
		AudioClip audioClip = ResourceLoader.LoadAudioClip("SFX/EndGame");
		Texture thumbDlc;
		
		switch (gc.playerController.PrestigeModeLevel)
		{
		case 0:
			Analytics.logEvent("PRESTIGE", "MODE", "PRINCE");
			thumbDlc = ResourceLoader.LoadTexture("CharacterThumbs/Thumb_Prestige_Prince");
			break;
		case 1:
			Analytics.logEvent("PRESTIGE", "MODE", "KING");
			thumbDlc = ResourceLoader.LoadTexture("CharacterThumbs/Thumb_Prestige_King");
			break;
		case 2:
			Analytics.logEvent("PRESTIGE", "MODE", "DARK LORD");
			thumbDlc = ResourceLoader.LoadTexture("CharacterThumbs/Thumb_Prestige_DarkLord");
			break;
		case 3:
			Analytics.logEvent("PRESTIGE", "MODE", "EMPEROR");
			thumbDlc = ResourceLoader.LoadTexture("CharacterThumbs/Thumb_Prestige_Emperor");
			break;
		default:
			Analytics.logEvent("PRESTIGE", "MODE", "BOY");
			thumbDlc = ResourceLoader.LoadTexture("CharacterThumbs/Thumb_Prestige_Boy");
			break;
		}

		gc.popUpSystem.HidePopUpMessage();
		
		string text, rankDlc;

		// At prestige level 4 there is no further rank, so the final-rank text is used and the
		// rank label is empty.
		if (gc.playerController.PrestigeModeLevel == 4)
		{
			text = Language.Instance.GetText("STORY_END_FINAL_RANK");
			rankDlc = string.Empty;
		}
		else
		{
			text = string.Format(Language.Instance.GetText("STORY_END_NEXT_RANK"), NextPrestigeModeTitle());
			rankDlc = NextPrestigeModeTitle() + " " + Language.Instance.GetText("MODE") + " " + Language.Instance.GetText("UNLOCKED");
		}
		SetNextPrestigeMode();

		gc.popUpSystem.AddCharacterUnlockWithDescriptionMessage(
			thumbDlc,
			-1,
			null,
			Language.Instance.GetText("STORY_END_TEXT") + "\n\n" + text,
			rankDlc,
			OnEndMessageDismissed,
			gc.popUpSystem.popupWithThumbAndDescription,
			audioClip,
			true);
		gc.popUpSystem.ShowAllMessages();
		gc.popUpSystem.ShowAllMessages();
	}

	/// <summary>
	/// Runs only when PlayerMode is at least the stored PrestigeMode, which defaults to 0. With a
	/// difficulty multiplier m below 1, the xp is scaled down and the points equal it; for example,
	/// m = 0.5 and 101 xp give ceil(50.5) = 51 for both. With m of 1 or more, the xp stays the same
	/// and the points are scaled; for example, m = 1.5 and 100 xp give 150 points.
	/// </summary>
	public override void OnLavaBossKilled()
	{
		if (prefsKeeper.PlayerMode >= prefsKeeper.GetValueCS("PrestigeMode", 0))
		{
			gc.pauseMenuController.MuffinCountSet(muffinsGathered);
			
			int previousXp = prefsKeeper.PlayerLevel;
			int xpGathered = 0;
			int xpToTransformToPoints = 0;
			
			if (GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier < 1.0f)
			{
				xpGathered = Mathf.CeilToInt(this.XpGathered * GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier);
				xpToTransformToPoints = xpGathered;
			}
			else
			{
				xpGathered = this.XpGathered;
				xpToTransformToPoints = Mathf.CeilToInt(xpGathered * GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier);
			}


			// The prestige bonus adds the extra part of the multiplier,
			// PRESTIGE_MODE_MULTIPLIER[level - 1]. For example, 100 xp at 1.5 adds ceil(150 - 100)
			// = 50.
			if (GamePlayController.Instance.playerController.PrestigeModeLevel > 0)
			{
				xpToTransformToPoints += Mathf.CeilToInt(this.XpGathered * GConst.PRESTIGE_MODE_MULTIPLIER[GamePlayController.Instance.playerController.PrestigeModeLevel - 1] - this.XpGathered);
			}

			// Under a multiplayer handler, a 20% bonus is added: 100 xp adds ceil(120 - 100) = 20.
			if (GamePlayController.Handler is MultiPlayerGC ||
				GamePlayController.Handler is MultiplayerSTEAM)
			{
				//Gifting       PTS    [1.2 (+20% PTS) ]
				xpToTransformToPoints += Mathf.CeilToInt(this.XpGathered * 1.2f - this.XpGathered);
			}

			int xp = prefsKeeper.XP;		
			
			// The pause menu receives the player level before the reward and the stored XP plus
			// the points earned. The end-game popup follows.
			gc.pauseMenuController.UpdatePointsAndStuff(
				previousXp,
				xpToTransformToPoints + xp);
			
			ShowEndGamePopup();
		}
	}
	
	/// <summary>
	/// While a popup is open, restart only closes it. In tutorial mode with unspent level-up points
	/// and no upgraded character, the first restart also requests message 8. Every other case
	/// restarts directly.
	/// </summary>
	public override void OnButtonRestartPressed()
	{
		if (gc.popUpSystem.IsShowingMessage)
		{
			gc.popUpSystem.HidePopUpMessage();
		}
		else if (TutorialMode && prefsKeeper.LevelUpPoints > 0 && AllCharactersAtLvl1())
		{
			if (tutorialUnspentPointsShown)
			{
				Debug.Log("OnButtonRestartPressed");

				RestartLevel();
			}
			else
			{
				CheckAndShowTutorialMessage(8);
				tutorialUnspentPointsShown = true;
				RestartLevel();
			}
		}
		else
		{
			Debug.Log("OnButtonRestartPressed");
			RestartLevel();
		}
	}

	/// <summary>
	/// Returns false as soon as any card has CurrentLevel above 0. An empty list returns true.
	/// </summary>
	bool AllCharactersAtLvl1() {
		foreach (CharacterCard card in GamePlayController.Instance.pauseMenuController.characterUpgradeMenus.Items) {
			if (card.CurrentLevel > 0) {
				return false;
			}
		}
		return true;
	}
	
	
	protected override IEnumerator WaitToLoadPlayersCoroutine()
	{
		yield return null;
	}

	/// <summary>
	/// Six perk slots. A slot is active when its "PERK_i" pref is exactly 1, and a missing pref
	/// counts as 0.
	/// </summary>
	public override void InitializePerks()
	{
		for (int i = 0; i < 6; i++)
		{
			gc.playerController.SetPerkActive(i, prefsKeeper.GetValueCSPM("PERK_" + i, 0) == 1 ? true : false);
		}
	}

	/// <summary>
	/// Stops a running death animation, moves the player to a random spawn position, clears
	/// leftover particles and shows the player.
	/// </summary>
	protected override IEnumerator InitPlayers()
	{
		gc.playerController.CurrentPlayerType.StopAnimDie();

		gc.playerController.XForm.position = gc.GetRndSpawnPosition();
		gc.playerController.ClearParticles();
		gc.playerController.ShowAndSpawn();
		yield return null;
	}
	
	/// <summary>
	/// Walks backward so the loop stays valid if SimpleDeactivate removes entries from the list.
	/// The list is cleared afterward in any case.
	/// </summary>
	protected override void DeactivateEnemies()
	{
		for (int i = inst.activeEnemies.Count - 1; i >= 0; i--)
		{
			inst.activeEnemies[i].SimpleDeactivate();
		}
		Instantiator.Instance.activeEnemies.Clear();
	}
	
	/// <summary>
	/// The first call, with no current point, picks the spawn group nearest the player by squared
	/// distance. Only groups closer than 100 units qualify (10000 squared). It then takes that
	/// group's next point at difficulty 0. Later calls chain from the current point, using the
	/// difficulty for the current muffin count. The returned spot is the point's position plus a
	/// random onUnitSphere offset scaled by its radius, with z dropped, so the offset in the plane
	/// is at most the radius.
	/// </summary>
	public override Vector3 GetValidMuffinSpawnPosition()
	{
		if (!inst.CurrentMuffinSpawnPoint)
		{
			if (inst.muffinSpawnPositions.Items.Count > 0)
			{
				float dist = 10000.0f;
				int muffinSpawnPositionSelectedIndex = -1;
				Vector3 playerPosition = GamePlayController.Instance.playerController.XForm.position;

				for (int i = 0; i < inst.muffinSpawnPositions.Items.Count; i++)
				{

					if ((inst.muffinSpawnPositions.Items[i].transform.position - playerPosition).sqrMagnitude < dist)
					{
						dist = (inst.muffinSpawnPositions.Items[i].transform.position - playerPosition).sqrMagnitude;
						muffinSpawnPositionSelectedIndex = i;
					}
				}
				
				if(muffinSpawnPositionSelectedIndex != -1)
				{
					inst.CurrentMuffinSpawnPoint = inst.muffinSpawnPositions[muffinSpawnPositionSelectedIndex].GetNextSpawnPoint(DifficultyManager.GetCurrentDifficulty(0));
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
		else
		{
			inst.CurrentMuffinSpawnPoint = inst.CurrentMuffinSpawnPoint.GetNextSpawnPoint(DifficultyManager.GetCurrentDifficulty(MuffinsGathered));
		}

		Vector3 rndWithinSphere = UnityEngine.Random.onUnitSphere*inst.CurrentMuffinSpawnPoint.spawnPointRadius;

		return inst.CurrentMuffinSpawnPoint.transform.position + new Vector3(rndWithinSphere.x, rndWithinSphere.y, 0);
	}
	
	/// <summary>
	/// On Christmas, the first muffin is delivered through SantaIsComing; elsewhere it appears half
	/// a second after the run starts.
	/// </summary>
	protected override IEnumerator SpawnFirstMuffin()
	{
		if (gc.ChristmasLevelLoaded) {
			Vector3 spawnPosition = GetValidMuffinSpawnPosition();
			yield return new WaitForSeconds(-1.5f);
			StopCoroutine("SantaIsComing");
			StartCoroutine("SantaIsComing", spawnPosition);
		} else {
			yield return new WaitForSeconds(0.5f);
			Vector3 spawnPosition = GetValidMuffinSpawnPosition();
			Instantiator.Instance.SpawnMuffin(0,
			                                  inst.muffinPools[0].GetNextObject().PoolIndex,
			                                  spawnPosition.x,
			                                  spawnPosition.y,
			                                  spawnPosition.z);
		}
	}

	public override void OnPlayerFallThroughHole(PlayerController aPlayerController, Vector3 respawnPosition)
	{
		// Falling into the hole hands the respawn position to the controller's fire sequence.
		aPlayerController.FallInFire(respawnPosition);
	}
	
	private PlayerController CreatePlayer(PlayerController aPlayerController)
	{
		//instantiate prefab - aPlayerController is a prefab to instantiate
		return (PlayerController)Instantiate(aPlayerController, gc.playerSpawnPositions[0].position, Quaternion.identity);
	}
	
	/// <summary>
	/// A kill without an owner only logs an error and pays nothing. Otherwise, the enemy's XPPoints
	/// are added to xp and shown as score text, the kill count grows and the muffin streak without
	/// a kill resets.
	/// </summary>
	public override void OnEnemyKilled(bool mustDeactivate, PlayerController pc, EnemyModel aEnemy)
	{
		if (pc == null) {
			DebugMuffin.LogError("Owner not set!!");
		}
		else
		{
			xpGathered += aEnemy.XPPoints;
			Instantiator.Instance.SpawnScoreText(aEnemy.XForm.position, aEnemy.XPPoints);
			
			KillCount++;
			MuffinsGatheredWithoutEnemyKill = 0;
			gc.playerController.CurrentPlayerType.STATS_KILL_COUNT++;

			// Only kills by a living player in tutorial mode count. Exactly the fourth kill
			// requests message 1, which also needs at least one earlier death.
			if (TutorialMode &&
				gc.playerController.Alive)
			{
				tutorialEnemyKills++;
				if (tutorialEnemyKills == 4)
				{
					CheckAndShowTutorialMessage(1);
				}
			}
		}
	}

	public override void OnPlayerShootHeavyWeapon(PlayerController aPlayer, Vector2 shakeData)
	{
		gc.currCamera.StartShaker(shakeData);
	}

	public override void OnShakeCameraVertical(PlayerController aPlayer, Vector2 shakeData)
	{
		gc.currCamera.StartVerticalShaker(shakeData);
	}

	/// <summary>
	/// Assumes the owner's current form is a SnowMan; if it is not, the cast throws. The freeze
	/// length is looked up by the Yeti character's level. Large enemies get a large cube, small and
	/// flying ones a small cube, and any other type is not frozen.
	/// </summary>
	public override void OnFreezeEnemy(EnemyModel enemy, float frostLength, PlayerController owner)
	{
		if (enemy is EnemyLarge) {
			((SnowMan)owner.CurrentPlayerType).SpawnLargeIceCube(enemy, WeaponTable.FROST_LENGTH_YETI[owner.characters[(int)PlayerType.CharacterType.Yeti].CharacterLevel], owner);
		} else if (enemy is EnemySmall || enemy is EnemyFlying) {
			((SnowMan)owner.CurrentPlayerType).SpawnSmallIceCube(enemy, WeaponTable.FROST_LENGTH_YETI[owner.characters[(int)PlayerType.CharacterType.Yeti].CharacterLevel], owner);
		}
	}

	public override void OnSpawnIceWall(Vector3 position, int characterLvl, PlayerController owner)
	{
		((SnowMan)owner.CurrentPlayerType).SpawnIceWall(position, characterLvl);
	}

	/// <summary>
	/// The StartedSpawningEnemies guard keeps a second call from starting another spawn coroutine;
	/// a second call only logs a warning. The spawn coroutine runs on the Instantiator, not on this
	/// object.
	/// </summary>
	public override void StartSpawningEnemies()
	{
		Debug.Log("StartSpawningEnemies");
		if (!inst.StartedSpawningEnemies)
		{
			if(TutorialMode)
			{
				StartCoroutine("ShowDelayedInGameTutorialMessage", 0);
			}

			Instantiator.Instance.StartCoroutine(Instantiator.Instance.SpawnEnemiesCR(gc.MaxEnemiesAtATime, 1.5f));

		}
		else
		{
			DebugMuffin.LogWarning("tried to start spawning enemies more than once");
		}
	}
	
	/// <summary>
	/// Resets the lives panel position and picks the muffin icon material: index 3 on Christmas, 6
	/// on the beanstalk level, and 0 otherwise. Only the first two cases also change the highscore
	/// icon.
	/// </summary>
	public override void ShowGUI()
	{
		Transform parent = gc.playerLivesUI[0].transform.parent;
		parent.localPosition = gc.initialPlayerLivesParentPosition;

		if (gc.ChristmasLevelLoaded) {
			gc.inGameMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[3];
			gc.highscoreMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[3];
		} else if (gc.BeanStalkLevelLoaded) {
			gc.inGameMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[6];
			gc.highscoreMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[6];
		} else {
			gc.inGameMuffinIcon.GetComponent<Renderer>().material = gc.muffinIconMaterials[0];
		}

		gc.inGameMuffinIconBlue.SetActive(false);
	}
	
	/// <summary>
	/// Single player ignores playerID and runs the slowdown coroutine on this object.
	/// </summary>
	public override void ChangeGameSpeed(float slowdownTime, float enemySlowSpeed, bool slowedDownByPerk, int playerID = 0)
	{
		StartCoroutine(ChangeGameSpeedCR(slowdownTime, enemySlowSpeed, slowedDownByPerk));
	}
	
	/// <summary>
	/// Sets the enemy speed, then refreshes each active enemy so it picks up the new speed. This is
	/// repeated after the wait to restore speed 1. A perk slowdown also drops the music pitch to
	/// 0.5, disables the perk button and shows the speed trail for its duration.
	/// </summary>
	protected override IEnumerator ChangeGameSpeedCR(float slowdownTime, float enemySlowSpeed, bool slowedDownByPerk)
	{
		inSlowDownByPerk = slowedDownByPerk;
		gc.SetGlobalEnemyAnimationSpeed(enemySlowSpeed, slowedDownByPerk);
		if (slowedDownByPerk) {
			gc.musicManager.FadePitch(0.5f, 0.5f);
			gc.inputController.SetPerkButtonActive(false);
			gc.playerController.SetPlayerSpeedTrailEnabled(true);
		}

		foreach (EnemyModel enemy in Instantiator.Instance.activeEnemies)
		{
			enemy.RefreshEnemyAnimationSpeed();
		}
		
		yield return new WaitForSeconds(slowdownTime);

		gc.SetGlobalEnemyAnimationSpeed(1f, slowedDownByPerk);
		if (slowedDownByPerk) {
			gc.musicManager.FadePitch(1f, 0.5f);
			gc.playerController.SetPlayerSpeedTrailEnabled(false);
		}

		foreach (EnemyModel enemy in Instantiator.Instance.activeEnemies)
		{
			enemy.RefreshEnemyAnimationSpeed();
		}

		inSlowDownByPerk = false;
	}

	

	/// <summary>
	/// An open popup is only closed. Otherwise, if not already paused, the handler stops the music,
	/// shows the pause menu with the grayscale effect, hides the gameplay GUI and sets timeScale to
	/// 0. That halts scaled-time waits until the menu sets it back.
	/// </summary>
	public override void OnButtonPausePressed(System.Object sender, System.EventArgs ea)
	{
		if (gc.popUpSystem.IsShowingMessage)
		{
			gc.popUpSystem.HidePopUpMessage();
		}
		else if (!gc.InPauseMenu)
		{
			gc.musicManager.StopCoroutine("FadeGameplayMusic");
			gc.musicManager.StopMusic();
			gc.pauseMenuController.pauseCamera.enabled = true;
            gc.pauseMenuController.mainCameraGrayscaleEffect.enabled = true;
            gc.pauseMenuController.ShowPauseMenu(true);
			gc.popUpSystem.HidePopUpMessage();
			gc.StopCoroutine("RealTimePause");
			gc.ShowGamePlayGUI(false);
			Time.timeScale = 0;

			ShowAdmobAd();
		}
	}

	/// <summary>
	/// Throttled to at most once per 60 seconds: the time is stored under the "ShowAdmobAd" key
	/// before the ad is requested, and GetLastADSecond reports the seconds since that stored time.
	/// </summary>
	public void ShowAdmobAd(){
		
			int second = ToolsFun.GetInstance().GetLastADSecond("ShowAdmobAd");
			
			Debug.Log ("second = ShowAdmobAd" + second);
			 
			if (second >= 60)
			{
				ToolsFun.GetInstance().SaveCurrentTimeData("ShowAdmobAd");
				PurchaseAndroid.getInstance().ShowAdmobAd();
			}

	}

	public override void ShowRoleChoice()
	{
		if (!gc.InPauseMenu)
		{
		}
	}


	/// <summary>
	/// The enemy is removed first. A lava ball that falls makes Diablo throw a ball at its own head
	/// while the player lives. Any other enemy triggers the tutorial message 2 check, using the
	/// same condition as TutorialMode, and respawns enraged.
	/// </summary>
	public override void OnEnemyFallThroughHole(EnemyModel aEnemy)
	{
		OnEnemyDeactivated(aEnemy);

		if (aEnemy is EnemyLavaBall)
		{
			if (gc.Diablo && gc.playerController.Alive) {
				gc.Diablo.ThrowABallOnBossHead();
			}
		}
		else
		{
			if(gc.LEVEL_ACTUALLY_LOADED == 2 &&
				prefsKeeper.GetValueCS("noob at device", true) &&
				gc.playerController.Alive)
			{
				CheckAndShowTutorialMessage(2);
			}

			// Flying enemies on level 11 do not come back. Random.Range(-1, 2) on ints gives -1, 0
			// or 1 as the spawn point index.
			if (!(aEnemy is EnemyFlying) || gc.LEVEL_ACTUALLY_LOADED != 11)
			{
				GamePlayController.Handler.OnInstantiatorSpawnedEnemy(aEnemy.EnemyType(), aEnemy.PoolIndex, UnityEngine.Random.Range(-1, 2), true);
			}
		}
	}
	
	private void InitTutorialMode()
	{
		tutorialEnemyKills = 0;
	}
	
	/// <summary>
	/// With both layouts present, PlayerMode above 0 keeps the hard layout and destroys the easy
	/// one, and PlayerMode 0 does the reverse. The radar dots are destroyed. The player prefab is
	/// instantiated, replacing gc.playerController, before characters, music and perks are set up.
	/// </summary>
	public override void OnLevelSetupReady(LevelSetUp aLevelSetUp)
	{
		base.OnLevelSetupReady(aLevelSetUp);
		
		if (aLevelSetUp.easyLevelLayout && aLevelSetUp.hardLevelLayout)
		{
			if (prefsKeeper.PlayerMode > 0) {
				Destroy(aLevelSetUp.easyLevelLayout);
				aLevelSetUp.hardLevelLayout.SetActive(true);
			}else{
				Destroy(aLevelSetUp.hardLevelLayout);
				aLevelSetUp.easyLevelLayout.SetActive(true);
			}
		}

		Destroy(gc.playerRadarDotTransform.gameObject);
		Destroy(gc.enemyLargeRadarDotTransform.gameObject);
		Destroy(gc.enemyRadarDotTransform.gameObject);
		Destroy(gc.muffinRadarDotTransform.gameObject);
		
		//remove main player to create sp or mp controller
		gc.playerController = CreatePlayer(gc.playerController);
		gc.SetPrefsForLocalUnlockedCharacters();
		gc.playerController.InitCharacters();

		InitializeMusicManager();
		// With a loading screen, ReadyToStartLevel is expected to come later through it. Without
		// one, it runs now. InitializePerks runs after it in both cases.
		if(gc.LoadingScreenObject)
		{
			gc.LoadingScreenObject.LevelWasLoaded(false);
		}
		else
		{
			ReadyToStartLevel();
		}

		InitializePerks();
	}

	/// <summary>
	/// Allows cloud updates, shows queued popups and clears the going-solo message. If any perk is
	/// unlocked, or a non-tutorial run has a tutorial GUI, the game starts spawning, clears the
	/// field and opens the perk menu. A tutorial run instead initializes the tutorial GUI and
	/// restarts. With no perks and no tutorial GUI, nothing further happens here.
	/// </summary>
	public override void ReadyToStartLevel()
	{
		GeneralPurposeVariables.CanReceiveCloudUpdates = true;

		if (gc.popUpSystem)
		{
			gc.popUpSystem.ShowAllMessages();
		}

		PrefsWriter.goingSoloMessage = String.Empty;

		if (gc.pauseMenuController.PerksUnlocked() != 0) {
			StartSpawningEnemies();
			// Clears any enemies already active, so the perk menu opens on an empty field while
			// spawning is marked as started.
			DeactivateEnemies();

			if (gc.TutorialGUIManager) {
				gc.TutorialGUIManager.DeactivateAndDestroy();
			}

			ShowPerkSelectionMenu();
		} else if (gc.TutorialGUIManager) {
			if(TutorialMode)
			{
				gc.TutorialGUIManager.Initialize();

				RestartLevel();
			}
			else
			{
				StartSpawningEnemies();
				DeactivateEnemies();
				gc.TutorialGUIManager.DeactivateAndDestroy();
				ShowPerkSelectionMenu();
				Debug.Log ("ShowPerkSelectionMenu  .....");
			}
		}
	}
	
	protected override void RestartLevel()
	{
		unLockAllCharacters ();

		base.RestartLevel();
		

		// A tutorial restart resets the kill counter.
		if (TutorialMode) {
			InitTutorialMode();
		}

		// While the tutorial GUI is showing, muffin spawning and the first item tutorial wait for
		// it.
		if (gc.TutorialGUIManager) {
			if (!gc.TutorialGUIManager.ShowingGUI) {
				StartSpawningMuffins();
				gc.ShowItemTutor1();
			}
		} else {
			StartSpawningMuffins();
		}
		
		// The beanstalk level resets its modules and spawns a new one.
		if (gc.BeanStalkLevelLoaded)
		{
			gc.LevelModuleController.ResetToInitialState();
			SpawnLevelModule();
		}

        // 记录进入关卡数量
        int number = ToolsFun.GetInstance ().GetCurLevelIndex ();

        // Reports level state 0 for this level.
        PurchaseAndroid.getInstance().SetLevelState(0, "level"+number);

		gc.playerController.StopMovingByItself = false;

		// After a revive, the run resumes with the muffin count saved at death and gets 25 seconds
		// of immunity edges.
		bool hadRivd = gc.GetHadRevive ();
		if (hadRivd) {
			GamePlayController.Handler.MuffinsGathered = PlayerPrefs.GetInt ("rebornMuffins", 0);

            Debug.Log("curMuffiCount:" + GamePlayController.Handler.MuffinsGathered);

            OnPlayerTurnEdgesRedForImmunity (25, 0);
	
		}


		// Re-arms the ad layer check in OnPlayerDied for the next death.
		isToShowAdpanel = true;

    }

	/// <summary>
	/// Callback for tutorial message 0. It stops the voice line and moves on to the first item
	/// tutorial.
	/// </summary>
	public virtual void OnTutorMessageClick(System.Object sender, System.EventArgs args)
	{
		gc.popUpSystem.HidePopUpMessage();
		VoiceManager.StopLadyVoice(gc.oldLadyAudioSource);
		gc.ShowItemTutor1();
	}
	
	/// <summary>
	/// Each message is guarded by a "TutMsgShown" pref and shows once per stored prefs. Case 3 has
	/// no guard: it repeats while the forest level is locked on deaths 1, 5, 9 and so on, because
	/// (deaths - 1) % 4 == 0. Case 6 and unknown numbers add nothing. Every call ends with
	/// ShowAllMessages, which also flushes popups queued elsewhere.
	/// </summary>
	public void CheckAndShowTutorialMessage(int msgNr)
	{
		AudioClip audioClip;
		string prefsKey = "TutMsgShown" + msgNr;
		
		switch(msgNr)
		{
			//Setup
		case 0: //"GO GET MY MUFFINS BACK!"
			if (!prefsKeeper.GetValueCS(prefsKey, false))
			{
				prefsKeeper.SetValueCS(prefsKey, true);
				
				audioClip = ResourceLoader.LoadAudioClip("VFX/Tutorials/HelpYouUnlock");
				gc.popUpSystem.AddSimpleMessage(Language.Instance.GetText("TUTORIAL_GO_GET_MY_MUFFINS_BACK"), OnTutorMessageClick, gc.popUpSystem.popupSimple, true, audioClip);
				PurchaseAndroid.getInstance().SendEevent(1, string.Empty, string.Empty, string.Empty);
			}
			else
			{
				// Once message 0 has been seen, the flow goes straight to the first item tutorial.
				gc.ShowItemTutor1();
			}
			break;
		case 1: //"DON'T MIND THOSE CREATURES'
			if (!prefsKeeper.GetValueCS(prefsKey, false) && tutorialPlayedDeadCount > 0)
			{
				prefsKeeper.SetValueCS(prefsKey, true);

				audioClip = ResourceLoader.LoadAudioClip("VFX/Tutorials/DontMindCreatures");
				gc.popUpSystem.AddTutorialMessageWithImage(Language.Instance.GetText("TUTORIAL_DONT_MIND_THOSE_CREATURES"), OnPopUpHideOnClickClicked, gc.popUpSystem.PopupTutorialWithImage, 0, audioClip);
			}
			break;
		case 2: //"DON'T MESS WITH THE ANGRY ONES"
			
			if (!prefsKeeper.GetValueCS(prefsKey, false))
			{
				prefsKeeper.SetValueCS(prefsKey, true);
				
				audioClip = ResourceLoader.LoadAudioClip("VFX/Tutorials/DontMessWithAngry");
				gc.popUpSystem.AddTutorialMessageWithImage(Language.Instance.GetText("TUTORIAL_ANGRY_CREATURE"), OnPopUpHideOnClickClicked, gc.popUpSystem.PopupTutorialWithImage, 1, audioClip);
			}
			break;
		case 3: //"PICK 10 MUFFINS IN A ROW"
			
			string unlockKey = "LevelUnlocked" + GConst.levelInfo[GConst.Level.Level_Forest].sceneName;
			bool levelIsUnlocked = PrefsWriter.GetValueCSPM(unlockKey, false);
			
			if (!levelIsUnlocked && tutorialPlayedDeadCount > 0 && (tutorialPlayedDeadCount - 1) % 4 == 0)
			{
				audioClip = ResourceLoader.LoadAudioClip("VFX/Tutorials/Pick10inARow");
				gc.popUpSystem.AddTutorialMessageWithImage(Language.Instance.GetText("TUTORIAL_PICK_10_MUFFINS_IN_A_ROW"), OnPopUpHideOnClickClicked, gc.popUpSystem.PopupTutorialWithImage, 2, audioClip);
			}
			break;
			
		case 4: //"REACH THE NEXT CHARACTER LEVEL"
			if (!prefsKeeper.GetValueCS(prefsKey, false))
			{
				prefsKeeper.SetValueCS(prefsKey, true);
				
				audioClip = ResourceLoader.LoadAudioClip("VFX/Tutorials/ReachCharacterLevel");
				gc.popUpSystem.AddSimpleMessage(Language.Instance.GetText("TUTORIAL_NEXT_STAGE_CHARACTER_LEVEL"), OnPopUpHideOnClickClicked, gc.popUpSystem.popupSimple, true, audioClip);
			}
			break;
		case 5: //"LEVEL UP, GET 1 CHARACTER POINT"
			if (!prefsKeeper.GetValueCS(prefsKey, false))
			{
				prefsKeeper.SetValueCS(prefsKey, true);
				
				audioClip = ResourceLoader.LoadAudioClip("VFX/Tutorials/CharacterPointLevelUp");
				gc.popUpSystem.AddTutorialMessageWithImage(Language.Instance.GetText("TUTORIAL_LEVEL_UP_GET_ONE_POINT"), OnPopUpHideOnClickClicked, gc.popUpSystem.PopupTutorialWithImage, 3, audioClip);
				// Starts the level-up animation on the pause menu by name.
				gc.pauseMenuController.StartCoroutine("LvlUpCharactersAnimate");
			}
			break;
		case 6: //"YOU CAN USE ONE POINT TO RAISE A CHARACTER LEVEL"
			break;
		case 7: //"MAKE CHARACTERS STRONGER"
			if (!prefsKeeper.GetValueCS(prefsKey, false))
			{
				prefsKeeper.SetValueCS(prefsKey, true);
				
				audioClip = ResourceLoader.LoadAudioClip("VFX/Tutorials/MakeCharactersStronger");
				gc.popUpSystem.AddSimpleMessage(Language.Instance.GetText("TUTORIAL_MAKE_CHARACTERS_STRONGER"), OnPopUpHideOnClickClicked, gc.popUpSystem.popupSimple, true, audioClip);
			}
			break;
		case 8: //"UNSPENT CHARACTER POINTS"
			if (!prefsKeeper.GetValueCS(prefsKey, false))
			{
				prefsKeeper.SetValueCS(prefsKey, true);
				
				audioClip = ResourceLoader.LoadAudioClip("VFX/Tutorials/UnspentPoints");
				gc.popUpSystem.AddSimpleMessage(Language.Instance.GetText("TUTORIAL_UNSPENT_CHARACTER_POINTS"), OnPopUpHideOnClickClicked, gc.popUpSystem.popupSimple, true, audioClip);
			}
			
			break;			
		}
		
		gc.popUpSystem.ShowAllMessages();
	}

	private void unLockAllCharacters()
	{ 
	}

	/// <summary>
	/// Bull unlock and character unlocks use the lifetime muffin total (stored count plus this
	/// run). The level unlock uses only this run's count.
	/// </summary>
	private void CheckIfUnlockOccured()
	{
		gc.CheckIfBullUnlocked(prefsKeeper.MuffinCount + muffinsGathered);
		
		int nextLevelLoaded = gc.LEVEL_ACTUALLY_LOADED + 1;
		
		// Skipped on the last level, so that index + 1 is always a valid levelInfo key.
		if (gc.LEVEL_ACTUALLY_LOADED < GConst.levelInfo.Count - 1)
		{
			// Equality fires once per run, at the exact muffin count required for the next level.
			if (muffinsGathered == DifficultyManager.MuffinsRequierdToUnlockLevel(gc.LEVEL_ACTUALLY_LOADED + 1)) //pick 10 muffins to unlock next level
			{
				if (!prefsKeeper.GetLevelUnlock("LevelUnlocked" + GConst.levelInfo[(GConst.Level)nextLevelLoaded].sceneName))
				{
					string prefsKey = "LevelUnlocked" + GConst.levelInfo[(GConst.Level)nextLevelLoaded].sceneName;
					// The unlock is written to prefs only in tutorial mode or when UseChineseLmMob
					// is false. The popups below follow the same condition.
					if (TutorialMode || !GConst.UseChineseLmMob)
					{
						prefsKeeper.SetValueCSPM(prefsKey, true);
						prefsKeeper.SetLevelUnlock(prefsKey, true);

						animateLevelSelectButton = true;
					}

					// The thumbnail index is the current level minus 2.
					Texture thumbDlc = gc.levelThumbsMaterials[gc.LEVEL_ACTUALLY_LOADED - 2].GetTexture("_MainTex");
					
					string levelUnlocked = Language.Instance.GetText(GConst.levelInfo[(GConst.Level)nextLevelLoaded].levelNameKey)
						+ Language.Instance.GetText("LEVEL_UNLOCKED");

                    int number = ToolsFun.GetInstance().GetCurLevelIndex();
                    PurchaseAndroid.getInstance().SetLevelState(1, "level" + number);

                    // The event id is the next level index plus 2.
                    PurchaseAndroid.getInstance().SendEevent(nextLevelLoaded + 2, string.Empty, string.Empty, string.Empty);

                    if (TutorialMode)
					{
						if (!GConst.ChinaMobile) {
							gc.popUpSystem.AddLevelUnlockWithButtonsMessage(
								thumbDlc,
								nextLevelLoaded,
								Language.Instance.GetText("TUTORIAL_FOREST_UNLOCKED_POPUP"),
								levelUnlocked,
								OnVisitLevelForestClicked, 
								OnPopUpHideOnClickClicked, 
								gc.popUpSystem.popupWithThumbAndConfirmButtons,
								gc.popUpSystem.soundUnlock);
						} else {
							gc.popUpSystem.AddLevelUnlockedMessage(
								thumbDlc,
								nextLevelLoaded,
								levelUnlocked,
								OnPopUpHideOnClickClicked,
								gc.popUpSystem.popupLevelUnlocked,
								gc.popUpSystem.soundUnlock);
						}
					}
					else if (!GConst.UseChineseLmMob)
					{
						gc.popUpSystem.AddLevelUnlockedMessage(
							thumbDlc,
							nextLevelLoaded,
							levelUnlocked,
							OnPopUpHideOnClickClicked,
							gc.popUpSystem.popupLevelUnlocked,
							gc.popUpSystem.soundUnlock);
					}

					if (TutorialMode)
					{
						TutorialMode = false;
					}
					
					Analytics.logEvent(	"LEVEL",
					                    GConst.levelInfo[(GConst.Level)gc.LEVEL_ACTUALLY_LOADED].levelNameKey,
					                    "UNLOCK",
					                    "MUFFIN UNLOCK",
					                    GConst.levelInfo[(GConst.Level)(gc.LEVEL_ACTUALLY_LOADED + 1)].levelNameKey, 1);
				}
			}
		}
		
		// UnlockedCharacterIndex is reset on every pickup. A match sets it, so
		// GetNewRandomCharacterType returns that character on the next morph. That is the next
		// pickup, or an earlier role button press, because this check runs after the current
		// pickup's morph.
		int numUnlockedCharacters = GConst.UNLOCK_ORDER.Length;

		gc.UnlockedCharacterIndex = -1;

		int muffinCount = prefsKeeper.MuffinCount + muffinsGathered;

		// The loop starts at order index 4 and matches only when the lifetime total equals a
		// character's required muffins exactly.
		for (int i = 4; i < numUnlockedCharacters; i++)
		{
			if (muffinCount == gc.pauseMenuController.characterUpgradeMenus[(int)GConst.UNLOCK_ORDER[i]].muffinsRequiredToUnlock)
			{
				// Bull, Health and PerkSlots entries are not added as characters, but they can
				// still reach the popup below. In demo mode, only order indices below
				// DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX are unlocked.
				if (GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.Bull &&
					GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.Health &&
					GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.PerkSlots) {
					if (!GConst.DemoModeCharacters ||
						i < GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX) {
						gc.UnlockedCharacterIndex = (int)GConst.UNLOCK_ORDER[i];
						string prefKey = "CharacterUnlocked" + GConst.UNLOCK_ORDER[i];
						prefsKeeper.SetValueCSPM(prefKey, true);
						prefsKeeper.SetCharacterUnlock(prefKey, true);

					    ToolsFun.GetInstance().SetPlayerUnLock(GConst.UNLOCK_ORDER[i], true);

                        gc.playerController.unlockedCharacters.Add(GConst.UNLOCK_ORDER[i]);
					}
				}
				
				// Popups only for character types below 18. Both thumbnail textures must load, and
				// GetBuyState(0, 0) must return 0.
				if ((int)GConst.UNLOCK_ORDER[i] < 18)
				{
					Texture thumbDlc = ResourceLoader.LoadCharacterTexture(GConst.UNLOCK_ORDER[i], false);
					Texture thumbHighDlc = ResourceLoader.LoadCharacterTexture(GConst.UNLOCK_ORDER[i], true);

					if (thumbDlc == null || thumbHighDlc == null)
					{
						DebugMuffin.LogError("Resource textures not found for character images, for: " + GConst.UNLOCK_ORDER[i]);
					}
					else
					{
						int status = ToolsFun.GetInstance ().GetBuyState (0, 0);

						if (status == 0) {
							string characterUnlocked = Language.Instance.GetText("CHARACTER_NAME_" + (int)GConst.UNLOCK_ORDER[i])
								+ " " + Language.Instance.GetText("UNLOCKED");

							bool isCharacterUnlocked = true;
							// A demo entry past the limit still gets a popup, marked as not
							// unlocked and with an empty label.
							if (GConst.DemoModeCharacters &&
								i >= GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX) {
								isCharacterUnlocked = false;
								characterUnlocked = string.Empty;
							}

							gc.popUpSystem.AddCharacterUnlockWithDescriptionMessage(
								thumbDlc,
								(int)GConst.UNLOCK_ORDER[i],
								thumbHighDlc,
								Language.Instance.GetText("CHARACTER_DESCRIPTION_" + (int)GConst.UNLOCK_ORDER[i]),
								characterUnlocked,
								OnPopUpHideOnClickClicked,
								gc.popUpSystem.popupWithThumbAndDescription,
								gc.popUpSystem.soundUnlock,
								isCharacterUnlocked);
						}
					}
				}
			}
		}
		
		gc.popUpSystem.ShowAllMessages();
	}
	
	public override void OnPlayerControllerSurvivedFire(PlayerController aPlayerController, Vector3 respawnPosition)
	{
		DebugMuffin.Log("OnPlayerControllerSurvivedFire!!");
		// Moves the player to the respawn position and starts the 1.5 second god mode timer,
		// without stopping a running one first.
		aPlayerController.XForm.position = respawnPosition;
		aPlayerController.StartCoroutine("GodModeTimer", 1.5f);
	}
	
	public override void SpawnLevelModule()
	{
		// The base beanstalk module spawn is replaced with a warning.
		DebugMuffin.LogWarning("SInglePlayerBeanstalk not loaded!!");
	}
	
	/// <summary>
	/// The rope over the pit is visible only in tutorial mode and is kept so the TutorialMode
	/// setter can hide it later.
	/// </summary>
	protected override void InitializeGamePlayController(LevelSetUp aLevelSetUp)
	{
		base.InitializeGamePlayController(aLevelSetUp);
		if (aLevelSetUp.ropeOverPit)
		{
			if (TutorialMode)
			{
				aLevelSetUp.ropeOverPit.gameObject.SetActive(true);
			}
			else
			{
				aLevelSetUp.ropeOverPit.gameObject.SetActive(false);
			}
			ropeOverPit = aLevelSetUp.ropeOverPit;
		}
	}
	
	public override void OnCharacterUpgradeMenuPressed(PauseMenuController pauseMenuController)
	{

		if (PurchaseAndroid.adState == 0)
		{
		}
		else if (PurchaseAndroid.adState == 1)
		{
			// With adState 1, Random.Range(0, 100) on ints gives 0–99, so values below 50 open
			// ShowCp and the rest show the banner, an even split.
			int intRandom = UnityEngine.Random.Range(0,100);

            if (intRandom < 50)
			{
				PurchaseAndroid.getInstance().ShowCp();
			}
			else
			{
				PurchaseAndroid.getInstance().ShowBanner(true);
			}
        }
		else if (PurchaseAndroid.adState == 2)
		{
		}

		// An open popup is only closed. Otherwise the upgrade menu opens, tutorial message 7 is
		// requested when points are unspent in tutorial mode, the perk and pause menus are hidden
		// and the scroll list camera is enabled.
		if (gc.popUpSystem.IsShowingMessage)
		{
			gc.popUpSystem.HidePopUpMessage();
		}
		else
		{
			pauseMenuController.ShowCharacterUpgradeMenu(true);

			if (TutorialMode && prefsKeeper.LevelUpPoints > 0)
			{
				CheckAndShowTutorialMessage(7);
			}

			pauseMenuController.HidePerkSelectionMenu();
			pauseMenuController.ShowPauseMenu(false);
			pauseMenuController.scrollListCamera.gameObject.SetActive(true);
		}
	}
	
	public override void OnPlayerHasAwaken(PlayerController playerController)
	{
		enemyTargets.Add(playerController);
	}
	
	public override List<PlayerController> EnemyTargets {
		get {
			return enemyTargets;
		}
	}
	
	/// <summary>
	/// Single player always shows "0" for this text.
	/// </summary>
	protected override string GetMuffinCountText()
	{
		return "0";
	}
	
	/// <summary>
	/// The banner is hidden before anything else, even when the press only closes a popup.
	/// </summary>
	public override void OnButtonBackToMenuPressed()
	{

		PurchaseAndroid.getInstance().ShowBanner(false);

		if (gc.popUpSystem.IsShowingMessage)
		{
			gc.popUpSystem.HidePopUpMessage();
		}
		else
		{	
			// Debug stats only: adds this level's play time in minutes to the "time" key that
			// AnalyticsLog reads.
			if (DebugMuffin.StatsDebugEnabled())
			{
				string timeAxis = "time" + (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1);
				float oldTime = PrefsWriter.GetValue<float>(timeAxis, 0);
				PrefsWriter.SetValue<float>(timeAxis, Time.timeSinceLevelLoad / 60 + oldTime);
			}
			
			// Restores normal time, since pausing set timeScale to 0.
			Time.timeScale = 1;

			gc.pauseMenuController.WritePerksToPrefs();
			
			if (gc.currCamera) {
				prefsKeeper.SetValueCSPM("ZoomValue_" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, gc.currCamera.ZoomInPercent);
			}

			ApplicationTools.LoadLevelMainMenu(true);
		}
	}
	
	/// <summary>
	/// The stars point away from the hit side. A boomerang left of the player (negative x
	/// difference) passes true.
	/// </summary>
	public override void OnBananaHitPlayer(PlayerController playerController, BoomerangScript boomerangScript)
	{
		AudioUtils.StopLoopingSound(boomerangScript.GetComponent<AudioSource>(), boomerangScript.spinSound);
		
		if ((boomerangScript.transform.position - playerController.XForm.position).x < 0)
		{
			Instantiator.Instance.SpawnStarsHitEffect(playerController.XForm.position + Vector3.up, true);
		}
		else
		{
			Instantiator.Instance.SpawnStarsHitEffect(playerController.XForm.position + Vector3.up, false);
		}
		playerController.Stun();
	}
	
	public override void OnPumkinHitPlayer(PlayerController playerController, Pumpkin pumpkinScript)
	{
		if ((pumpkinScript.transform.position - playerController.XForm.position).x < 0)
		{
			Instantiator.Instance.SpawnStarsHitEffect(playerController.XForm.position + Vector3.up, true);
		}
		else
		{
			Instantiator.Instance.SpawnStarsHitEffect(playerController.XForm.position + Vector3.up, false);
		}
		playerController.Stun();
	}
	
	public override void OnHidePopUpMessage(PopUpSystem popUpSystem)
	{
		// Clearing the events first keeps the window's buttons from firing while it scales to
		// zero. iTween then calls OnCompleteFadeOut on the popup system object.
		if (popUpSystem.ShowingMessage)
		{
			popUpSystem.WindowCurrentlyShowing.ClearAllEvents();
			iTween.ScaleTo(popUpSystem.WindowCurrentlyShowing.gameObject, Vector3.zero, popUpSystem.fadeTime, true, popUpSystem.gameObject, "OnCompleteFadeOut");
		}
	}

	/// <summary>
	/// Like back-to-menu but without touching timeScale or the banner, and it loads the main menu
	/// with false.
	/// </summary>
	public override void OnbuttonQuitYesPressed(System.Object sender, System.EventArgs ea)
	{
		if (DebugMuffin.StatsDebugEnabled())
		{
			string timeAxis = "time" + (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1);
			float oldTime = PrefsWriter.GetValue<float>(timeAxis, 0);
			PrefsWriter.SetValue<float>(timeAxis, Time.timeSinceLevelLoad / 60 + oldTime);
		}

		gc.pauseMenuController.WritePerksToPrefs();
		
		if (gc.currCamera) {
			prefsKeeper.SetValueCSPM("ZoomValue_" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, gc.currCamera.ZoomInPercent);
		}

		ApplicationTools.LoadLevelMainMenu(false);
	}

	public override void OnFlyEnabled(EnemyFlying enemyFlying)
	{
		enemyFlying.StartCoroutine(enemyFlying.UpdateCR());
	}

	public override void UpdateCharacterLevels(PlayerController playerController)
	{
		playerController.UpdateCharacterLevelsLocal();
	}

	public override void OnUpdateRageProgressBar(float value, Bull aBull)
	{
		gc.RageProgressBar.UpdateProgressBar(value);
	}

	public override IEnumerator OnBlinkOneRound(Bull bull, float blinkLength)
	{
		yield return bull.StartCoroutine(bull.BlinkOneRoundSimple(blinkLength));
	}

    /// <summary>
    /// Without a pending unlock (-1), a random character is picked from a copy of the unlocked
    /// list, with the current form removed. For a Bull, the stored previous type is removed
    /// instead. For example, [A, B, C] with current B picks from [A, C]. With one character, index
    /// 0 returns it even if it is the current form. An empty list makes the indexer throw.
    /// </summary>
    public PlayerType.CharacterType GetNewRandomCharacterType(PlayerController aPC)
	{
		List<PlayerType.CharacterType> unlockedCharactersList
			= new List<PlayerType.CharacterType>(gc.playerController.unlockedCharacters);
		
		if (gc.UnlockedCharacterIndex == -1) {
			int index = 0;
			if(gc.playerController.unlockedCharacters.Count > 1)
			{
				if(aPC.CurrentPlayerCharacterType != PlayerType.CharacterType.Bull)
				{
					unlockedCharactersList.Remove(aPC.CurrentPlayerCharacterType);
					index = UnityEngine.Random.Range(0, unlockedCharactersList.Count);
				}
				else
				{
					unlockedCharactersList.Remove(((Bull)aPC.CurrentPlayerType).PreviousPlayerCharacterType);
					index = UnityEngine.Random.Range(0, unlockedCharactersList.Count);
				}
			}
			
			return unlockedCharactersList[index];
			
		} else {
			// A character unlocked by the previous pickup is forced as the next form.
			return (PlayerType.CharacterType)gc.UnlockedCharacterIndex;
			
		}

	}

	public override bool ShouldNOTSpawnNewEnemies()
	{
		// New enemies are held back while the player object is inactive in the hierarchy.
		return !gc.playerController.gameObject.activeInHierarchy;
	}


	public override void OnLavaBallExplode(EnemyLavaBall enemyLavaBall)
	{
		// A dead lava ball does not burst. Otherwise, the fragments take the ball's position and
		// rotation and scatter with its current velocity.
		if (!enemyLavaBall.IsDead)
		{
			if (enemyLavaBall.fragmentsBouncer)
			{
				enemyLavaBall.fragmentsBouncer.transform.position = enemyLavaBall.XForm.position;
				enemyLavaBall.fragmentsBouncer.transform.rotation = enemyLavaBall.XForm.rotation;

				enemyLavaBall.fragmentsBouncer.gameObject.SetActive(true);
				enemyLavaBall.fragmentsBouncer.ExplodeFragments(enemyLavaBall.CharacterController.velocity);
			}
		}
	}

	public override void OnPlayerEnterPortal(PlayerController pc, Portal portal)
	{
		// Starts the deactivation timer on the entered portal and on every listed portal. The
		// player is moved to the destination portal and the god mode timer restarts.
		portal.StartDeactivationTimer();
		foreach (Portal p in GamePlayController.Instance.Portals){
			p.StartDeactivationTimer();
		}

		Portal tp = portal.destinationPortal;
		pc.transform.position = tp.transform.position;
		pc.StopCoroutine("GodModeTimer");
		pc.StartCoroutine("GodModeTimer", 1.5f);
	}

	public override void OnPlayerEnterChimney(PlayerController pc)
	{
		// Moves the player to the teleport point's x and y but keeps its own z.
		if (gc.PlayerTeleportPoint) {
		pc.transform.position = new Vector3(gc.PlayerTeleportPoint.transform.position.x, gc.PlayerTeleportPoint.transform.position.y, pc.transform.position.z);
		pc.StopCoroutine("GodModeTimer");
		pc.StartCoroutine("GodModeTimer", 1.5f);
		}
		if (gc.DoorAnimation) {
			// Rewinds the door clip so each entry plays it from the start. The slam sound plays
			// one second later at the door.
			gc.DoorAnimation["Take 001"].time = 0;
			gc.DoorAnimation.Play();
			if (gc.SoundDoorSlam) {
				StartCoroutine(PlaySoundDelayed(1.0f, gc.SoundDoorSlam, gc.DoorAnimation.transform.position));
			}
		}
	}

	public override void OnPlayerTouchedGift(PlayerController aPc, SantaGiftScript gift)
	{
		// The gift becomes a hidden child of the carrier at its origin, and the lights start
		// blinking again from the beginning.
		gift.SetCarrier(aPc);
		StopCoroutine("BlinkLights");
		StartCoroutine("BlinkLights");
		gift.MakeInvisible(true);
		gift.transform.parent = aPc.transform;
		gift.transform.localPosition = Vector3.zero;
		aPc.ShowSantaSack(true);
	}

	public override bool IsPlayerInSuddenDeathZone()
	{
		// Single player has no sudden death zone.
		return false;
	}

    /// <summary>
    /// Walks backward through the active enemies. Each enraged one is recorded in ToolsFun by enemy
    /// type and pool index before it is deactivated; then the list is cleared.
    /// </summary>
    public void ClearAllEnemy() {
	
			for (int i = inst.activeEnemies.Count - 1; i >= 0; i--) {
				if (inst.activeEnemies[i].IsInRageMode)
				{
					ToolsFun.GetInstance ().SetAnagry (true, inst.activeEnemies [i].EnemyType (), inst.activeEnemies [i].PoolIndex);
				}
				inst.activeEnemies [i].AdDeactivate ();
			}
	
			Instantiator.Instance.activeEnemies.Clear ();
		
	}
}
