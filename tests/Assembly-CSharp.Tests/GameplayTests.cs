using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The gameplay's jobs, run in the GamePlay scene and a level scene through the engine stand-in.
public class GameplayTests : EngineTest
{
	static SinglePlayer Mode
	{
		get { return (SinglePlayer)GamePlayController.Handler; }
	}

	// the player walks into the muffin, once it has landed
	static void Touch(PlayerController pc, MuffinScript muffin)
	{
		RunUntil(() => !muffin.GetComponent<MuffinObjectDrop>().enabled, 2);
		pc.transform.position = new Vector3(muffin.transform.position.x, 1, 0);
		Engine.Run(2);
	}

	// the unlock and score messages, each closed
	static void DismissPopUps(GamePlayController gc)
	{
		while (gc.popUpSystem.IsShowingMessage)
		{
			gc.popUpSystem.HidePopUpMessage();
			Engine.Run(60);
		}
	}

	// frames until the condition holds (at most the seconds given); the player kept from harm when immune
	static void RunUntil(Func<bool> condition, float seconds, PlayerController immune = null)
	{
		for (int i = 0; i < seconds * 60 && !condition(); i++)
		{
			if (immune)
				immune.InjuryTime = Time.time;
			Engine.Step();
		}
	}

	[Theory]
	[InlineData(PlayMode.NotSet, 2, "SinglePlayer")]
	[InlineData(PlayMode.SinglePlayer, 3, "SinglePlayer")]
	[InlineData(PlayMode.SinglePlayer, 11, "SinglePlayerBeanstalk")]
	[InlineData(PlayMode.MultiplayerVSLocal, 2, "MultiPlayerVersus")]
	[InlineData(PlayMode.MultiplayerVSLocal, 11, "MultiPlayerVersusBeanstalk")]
	[InlineData(PlayMode.MultiplayerCOOPLocal, 2, "MultiPlayerCOOPLocal")]
	[InlineData(PlayMode.MultiplayerCOOPLocal, 11, "MultiPlayerCOOPLocalBeanstalk")]
	[InlineData(PlayMode.MultiplayerVSOnline, 2, "MultiPlayerGC")]
	[InlineData(PlayMode.MultiplayerVSOnline, 11, "MultiPlayerGCBeanstalk")]
	[InlineData(PlayMode.MultiplayerCOOPOnline, 2, "MultiPlayerCOOPGC")]
	[InlineData(PlayMode.MultiplayerCOOPOnline, 11, "MultiPlayerCOOPGCBeanstalk")]
	[InlineData(PlayMode.MultiplayerVSSteam, 2, "MultiplayerSTEAM")]
	[InlineData(PlayMode.MultiplayerVSSteam, 11, "MultiplayerSTEAMBeanstalk")]
	[InlineData(PlayMode.MultiplayerCOOPSteam, 2, "MultiplayerCOOPSTEAM")]
	[InlineData(PlayMode.MultiplayerCOOPSteam, 11, "MultiPlayerCOOPSTEAMBeanstalk")]
	public void EachPlayModePutsItsGameModeOnTheController(PlayMode mode, int level, string gameMode)
	{
		GamePlayController gc = GamePlayScene.Boot(level, mode);

		Assert.Equal(gameMode, gc.eventsHandler.GetType().Name);
		Assert.Same(gc.eventsHandler, gc.GetComponent<BaseGameMode>());
		Assert.Equal(level, gc.LEVEL_ACTUALLY_LOADED);
	}

	[Fact]
	public void ARoundStartsWithThePlayerTheFirstMuffinAndTheEnemies()
	{
		GamePlayController gc = GamePlayScene.Boot(2);
		Instantiator inst = Instantiator.Instance;

		// the level set up: the pools built from its LevelSetUp, the player made from the prefab, the death screen first
		Assert.Equal(new[] { 4, 2, 2 }, new[] { inst.enemyPools[0].Items.Count, inst.enemyPools[1].Items.Count, inst.enemyPools[2].Items.Count });
		Assert.NotSame(Scenes.Child("assets/prefabs/player").GetComponent<PlayerController>(), gc.playerController);
		Assert.True(gc.InPauseMenu);
		Assert.True(inst.StartedSpawningEnemies);
		Assert.Null(GamePlayScene.ActiveMuffin());
		// the Bridge's tutorial, after the pref it writes
		Mode.TutorialMode = true;
		Assert.True(Mode.TutorialMode);
		Mode.TutorialMode = false;
		Assert.False(Mode.TutorialMode);

		gc.pauseMenuController.buttonRestart.ButtonClicked();
		Engine.Run(60);

		Assert.False(gc.InPauseMenu);
		Assert.True(gc.playerController.Alive);
		MuffinScript muffin = GamePlayScene.ActiveMuffin();
		Assert.True(inst.muffinSpawnPositions.Items.Exists(p => Mathf.Abs(p.transform.position.x - muffin.transform.position.x) <= p.spawnPointRadius));

		RunUntil(() => inst.activeEnemies.Count > 0, 5);
		EnemyModel enemy = inst.activeEnemies[0];
		Assert.IsType<EnemySmall>(enemy);
		Assert.Contains(enemy, inst.enemyPools[0].Items);
		// at a spawner, walking away from its side
		Assert.InRange(Mathf.Abs(enemy.transform.position.x), 7.5f, 8.5f);
		Assert.Equal(-Math.Sign(enemy.transform.position.x), enemy.MovementDirectionSign);
		NoExceptions();
	}

	[Fact]
	public void TouchingTheMuffinScoresChangesTheCharacterAndSpawnsTheNextUntilTheUnlocks()
	{
		GamePlayController gc = GamePlayScene.StartRound(2, 0);
		PlayerController pc = gc.playerController;
		MuffinScript muffin = GamePlayScene.ActiveMuffin();
		PlayerType.CharacterType before = pc.CurrentPlayerCharacterType;

		Touch(pc, muffin);

		Assert.Equal(1, Mode.MuffinsGathered);
		Assert.Equal(30, Mode.XpGathered);
		Assert.Equal("1", gc.inGameMuffinCount.text);
		Assert.NotEqual(before, pc.CurrentPlayerCharacterType);
		Assert.False(muffin.gameObject.activeSelf);
		MuffinScript next = GamePlayScene.ActiveMuffin();
		MuffinSpawnPoint point = Instantiator.Instance.CurrentMuffinSpawnPoint;
		Assert.Contains(point, Instantiator.Instance.muffinSpawnPositions.Items);
		Assert.InRange(next.transform.position.x, point.transform.position.x - point.spawnPointRadius, point.transform.position.x + point.spawnPointRadius);

		// the stop item running: the character stays
		gc.StopCount = 2;
		before = pc.CurrentPlayerCharacterType;
		Touch(pc, next);
		Assert.Equal(2, Mode.MuffinsGathered);
		// away from the muffins, in the enemies' way
		pc.transform.position = new Vector3(-10, 1, 0);
		Assert.Equal(before, pc.CurrentPlayerCharacterType);
		Assert.Equal(1, gc.StopCount);

		// ten muffins on the Bridge open the Forest, and the character asking ten muffins
		Mode.MuffinsGathered = 9;
		Touch(pc, GamePlayScene.ActiveMuffin());
		Assert.True(PrefsWriter.GetValueCSPM("LevelUnlockedForest", false));
		Assert.True(PrefsWriter.GetValueCSPM("CharacterUnlockedNinjaKitty", false));
		Assert.Contains(PlayerType.CharacterType.NinjaKitty, pc.unlockedCharacters);
		Assert.True(gc.popUpSystem.MessageList.Count >= 2);
		Assert.True(gc.popUpSystem.IsShowingMessage);
		NoExceptions();
	}

	[Fact]
	public void TheDifficultyRisesWithTheMuffinsAndThePrestigeAndTheWavesFollowIt()
	{
		GamePlayController gc = GamePlayScene.StartRound(2);
		PlayerController pc = gc.playerController;

		Assert.Equal(new[] { 0, 1, 2, 7 }, Array.ConvertAll(new[] { 0, 5, 12, 100 }, DifficultyManager.GetCurrentDifficulty));
		Assert.Equal(10, DifficultyManager.MuffinsRequierdToUnlockLevel(3));
		Assert.Equal(2, DifficultyManager.StarsToShowBasedOnLevelHighscore(2, 12));
		Assert.Equal(5, DifficultyManager.StarsToShowBasedOnLevelHighscore(2, 50));
		Assert.True(DifficultyManager.PlayerLevelUpAt(10) > DifficultyManager.PlayerLevelUpAt(2));
		// five poor runs give the next one more time between the waves
		for (int i = 0; i < 5; i++)
			DifficultyManager.LastRunMuffinsCollected = 20;
		Assert.Equal(0f, DifficultyManager.HandicapTimeBetweenFormations(0));
		for (int i = 0; i < 5; i++)
			DifficultyManager.LastRunMuffinsCollected = 0;
		Assert.Equal(1.5f, DifficultyManager.HandicapTimeBetweenFormations(0));
		for (int i = 0; i < 5; i++)
			DifficultyManager.LastRunMuffinsCollected = 20;

		// the first waves: small ones, three at most
		var seen = new HashSet<Type>();
		int most = 0;
		RunUntil(() => { Instantiator.Instance.activeEnemies.ForEach(e => seen.Add(e.GetType())); most = Math.Max(most, Instantiator.Instance.activeEnemies.Count); return false; }, 10, pc);
		Assert.Equal(new HashSet<Type> { typeof(EnemySmall) }, seen);
		Assert.Equal(GConst.MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY[0], most);

		// forty muffins on, the enemies killed as they come: large and flying ones follow
		Mode.MuffinsGathered = 40;
		for (int i = 0; i < 8 && seen.Count < 3; i++)
		{
			GamePlayController.Handler.KillAllEnemies();
			RunUntil(() => { Instantiator.Instance.activeEnemies.ForEach(e => seen.Add(e.GetType())); return seen.Count == 3; }, 4, pc);
		}
		Assert.Contains(typeof(EnemyLarge), seen);
		Assert.Contains(typeof(EnemyFlying), seen);

		// a prestige mode starts a tier higher and asks five muffins more per unlock
		gc.PrefKeeper.PlayerMode = 1;
		PrefsWriter.SetValueCS("PlayerMode", 1);
		Assert.Equal(1, DifficultyManager.GetCurrentDifficulty(0));
		Assert.Equal(15, DifficultyManager.MuffinsRequierdToUnlockLevel(3));
		NoExceptions();
	}

	[Fact]
	public void DeathRecordsTheRunShowsTheDeathScreenAndRestartPlaysAgainInTheSameScene()
	{
		GamePlayController gc = GamePlayScene.StartRound(2);
		PlayerController pc = gc.playerController;
		Touch(pc, GamePlayScene.ActiveMuffin());
		Touch(pc, GamePlayScene.ActiveMuffin());
		Assert.Equal(2, Mode.MuffinsGathered);
		// away from the muffins, in the enemies' way
		pc.transform.position = new Vector3(-10, 1, 0);

		// the enemies come for him
		RunUntil(() => !pc.Alive, 30);
		Engine.Run(180);

		Assert.Equal(2, PlayerPrefs.GetInt("rebornMuffins", 0));
		Assert.Equal(2, PrefsWriter.GetValueCSPM("TOTAL_COUNT", 0));
		Assert.Equal(2, PrefsWriter.GetValueCSPM("LevelHighScore_Bridge", 0));
		Assert.True(gc.InPauseMenu);
		Assert.Empty(Instantiator.Instance.activeEnemies);
		Assert.NotEmpty(gc.popUpSystem.MessageList);

		DismissPopUps(gc);
		gc.pauseMenuController.buttonRestart.ButtonClicked();
		Engine.Run(60);

		Assert.Same(gc, GamePlayController.Instance);
		Assert.True(pc.Alive);
		Assert.Equal(0, Mode.MuffinsGathered);
		Assert.NotNull(GamePlayScene.ActiveMuffin());
		NoExceptions();
	}

	[Fact]
	public void ThirtyMuffinsWithoutAKillTriggerTheFailSafeThatReloadsTheLevel()
	{
		GamePlayController gc = GamePlayScene.StartRound(2, 0);
		for (int i = 0; i < 30; i++)
			GamePlayController.Handler.OnPlayerTouchedMuffin(gc.playerController, GamePlayScene.ActiveMuffin());

		PopUpMessage failSafe = gc.popUpSystem.MessageList.Find(m => m.description == Language.Instance.GetText("FAILSAFE_TRIGGERED"));
		Assert.NotNull(failSafe);
		failSafe.onBackgroundButtonPressed(gc.popUpSystem, EventArgs.Empty);
		Engine.Run(2);

		Assert.True(gc == null);
		Assert.Equal("GamePlay", Application.loadedLevelName);
		Assert.Equal(2, GamePlayController.Instance.LEVEL_ACTUALLY_LOADED);
		NoExceptions();
	}

	// Held down until the player is there (or for at most the frames given).
	static void Hold(KeyCode key, Func<bool> until, int frames)
	{
		Engine.SetKey(key, true);
		for (int i = 0; i < frames && !until(); i++)
			Engine.Step();
		Engine.SetKey(key, false);
	}

	// From the floor or a platform of the beanstalk, by the keys: under the gap of the platform above, a jump, and at
	// the top of it a step to the side with the more room, onto that platform.
	static void Climb(PlayerController pc)
	{
		float feet = pc.transform.position.y - 1;
		LevelModule module = Array.Find(UnityEngine.Object.FindObjectsOfType<LevelModule>(), m => Mathf.Abs(m.transform.position.y - feet) < 0.5f);
		Bounds left = module.transform.Find("platformLeft").GetComponent<Collider>().bounds;
		Bounds right = module.transform.Find("platformRight").GetComponent<Collider>().bounds;
		float gap = (left.max.x + right.min.x) / 2;
		Hold(gap < pc.transform.position.x ? KeyCode.LeftArrow : KeyCode.RightArrow, () => Mathf.Abs(pc.transform.position.x - gap) < 0.3f, 300);
		Engine.Run(10);
		Engine.SetKey(KeyCode.UpArrow, true);
		RunUntil(() => pc.transform.position.y > feet + 5.2f, 1);
		Hold(gap - left.min.x > right.max.x - gap ? KeyCode.LeftArrow : KeyCode.RightArrow, () => Mathf.Abs(pc.transform.position.x - gap) > 3, 60);
		Engine.SetKey(KeyCode.UpArrow, false);
		Engine.Run(30);
		Assert.True(Mathf.Abs(feet + 5 - pc.transform.position.y) < 0.1f, "gap " + gap + " module " + module.transform.position + " left " + left.center + left.extents + " right " + right.center + right.extents + " p " + pc.transform.position);
	}

	[Fact]
	public void OnTheBeanstalkTheHeightIsTheScoreModulesSpawnAsThePlayerClimbsAndTheBestIsKept()
	{
		GamePlayController gc = GamePlayScene.StartRound(11, 0);
		PlayerController pc = gc.playerController;
		LevelModuleController modules = gc.LevelModuleController;
		int platforms = modules.PlatformCount;
		// a jump starts the climb
		Engine.SetKey(KeyCode.UpArrow, true);
		Engine.Run(5);
		Engine.SetKey(KeyCode.UpArrow, false);
		Assert.True(pc.HadFirstJumped);

		// up past the middle of the next platform, below its muffin: the one after spawns
		float climb = modules.SpawnHeight + 0.5f;
		pc.transform.position = new Vector3(-3, climb, 0);
		Engine.Run(1);
		float height = GamePlayController.Handler.HeightReached;

		Assert.Equal(platforms + 1, modules.PlatformCount);
		Assert.InRange(height, climb - 1, climb);
		Assert.Equal(height.ToString("0.0") + " m", gc.inGameMuffinCount.text);

		// off the side into the fire: the best height is the run's score
		height = GamePlayController.Handler.HeightReached;
		pc.transform.position = new Vector3(30, 1, 0);
		RunUntil(() => !pc.Alive, 10);
		Engine.Run(120);
		Assert.Equal(Mathf.RoundToInt(height), PrefsWriter.GetValueCSPM("LevelHighScore_Beanstalk", 0));

		// a lower climb, by jumps up through the gaps onto the first two platforms, keeps the best
		DismissPopUps(gc);
		gc.pauseMenuController.buttonRestart.ButtonClicked();
		Engine.Run(60);
		Climb(pc);
		Climb(pc);
		Assert.InRange(GamePlayController.Handler.HeightReached, 8, height);
		pc.transform.position = new Vector3(30, 1, 0);
		RunUntil(() => !pc.Alive, 10);
		Engine.Run(120);
		Assert.Equal(Mathf.RoundToInt(height), PrefsWriter.GetValueCSPM("LevelHighScore_Beanstalk", 0));
		NoExceptions();
	}

	[Fact]
	public void AtChristmasSantasGiftIsCarriedDownTheChimneyAndCounts()
	{
		GamePlayController gc = GamePlayScene.StartRound(9, 0);
		PlayerController pc = gc.playerController;
		RunUntil(() => GamePlayScene.ActiveMuffin() != null, 15);
		SantaGiftScript gift = (SantaGiftScript)GamePlayScene.ActiveMuffin();
		Engine.Run(60);

		pc.transform.position = gift.transform.position;
		Engine.Run(2);
		Assert.Same(pc, gift.Carrier);
		Assert.Equal(0, Mode.MuffinsGathered);
		pc.transform.position = gc.ChimneyON.transform.position;
		Engine.Run(2);
		Assert.Equal(1, Mode.MuffinsGathered);
		Assert.Null(gift.Carrier);
		NoExceptions();
	}

	[Fact]
	public void TheLavaBossSpitsBallsAtEachMuffinAndDiesOfThoseThatFallInThePit()
	{
		GamePlayController gc = GamePlayScene.StartRound(10, 0);
		PlayerController pc = gc.playerController;
		LavaBoss boss = gc.Diablo;
		// three balls for his eighteen points
		boss.ballDamage = 6;
		ObjectPool<EnemyModel> lavaBalls = Instantiator.Instance.enemyPools[3];

		GamePlayController.Handler.OnPlayerTouchedMuffin(pc, GamePlayScene.ActiveMuffin());
		RunUntil(() => lavaBalls.Items.Exists(b => b.gameObject.activeSelf), 5, pc);
		Assert.Contains(lavaBalls.Items.Find(b => b.gameObject.activeSelf), Instantiator.Instance.activeEnemies);

		// the balls roll off the floor into the pit, onto his head
		for (int i = 0; i < 10 && !PrefsWriter.GetValue("R.I.P.", false); i++)
		{
			RunUntil(() => !lavaBalls.Items.Exists(b => b.gameObject.activeSelf), 20, pc);
			DismissPopUps(gc);
			GamePlayController.Handler.OnPlayerTouchedMuffin(pc, GamePlayScene.ActiveMuffin());
			RunUntil(() => PrefsWriter.GetValue("R.I.P.", false), 3, pc);
		}

		Assert.True(PrefsWriter.GetValue("R.I.P.", false));
		Assert.True(gc.PrefKeeper.DiabloDead);
		Assert.Empty(Instantiator.Instance.activeEnemies);
		Assert.Contains(gc.popUpSystem.MessageList, m => m.description.StartsWith(Language.Instance.GetText("STORY_END_TEXT")));
		NoExceptions();
	}

	[Fact]
	public void PauseStopsTimeAndResumeCountsThreeTwoOneInRealTime()
	{
		GamePlayController gc = GamePlayScene.StartRound(2, 0);

		gc.OnButtonPausePressed(gc, EventArgs.Empty);
		float paused = Time.time;
		Engine.Run(60);

		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(paused, Time.time);
		Assert.True(gc.InPauseMenu);

		gc.pauseMenuController.buttonResumeGame.ButtonClicked();
		Assert.False(gc.InPauseMenu);
		Assert.Equal("3", gc.inGameMessageTextCentered.text);
		Engine.Run(70);
		Assert.Equal("2", gc.inGameMessageTextCentered.text);
		Assert.Equal(0f, Time.timeScale);
		Engine.Run(130);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(gc.playerController.controllable);
		Assert.False(gc.inGameMessageTextCentered.gameObject.activeSelf);
		NoExceptions();
	}

	static void Tap(GameObject button)
	{
		button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
	}

	[Fact]
	public void TheFirstRunsItemGuideIsPlayedByTapsThenEachItemUseTakesOneAndAtZeroThePurchaseScreenOpensUnpaid()
	{
		// the first run: from the main menu straight into the Bridge's tutorial
		Scenes.MaxEnemies = 0;
		Engine.RegisterScene("MainMenu", Scenes.MainMenu());
		Scenes.Register();
		Application.LoadLevel("MainMenu");
		Engine.Run(4);
		GamePlayController gc = GamePlayController.Instance;
		PlayerController pc = gc.playerController;
		// its hints: each goes once the player has moved, jumped and shot, and then the enemies come; then its word, tapped
		TutorialGUI tutorial = gc.GetComponent<TutorialGUI>();
		GameObject[] hints = { tutorial.tutorialMove, tutorial.tutorialJump, tutorial.tutorialShoot };
		Assert.True(tutorial.ShowingGUI && Array.TrueForAll(hints, hint => hint.activeSelf));
		KeyCode[] keys = { KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.Space };
		for (int i = 0; i < keys.Length; i++)
		{
			Assert.False(Instantiator.Instance.StartedSpawningEnemies);
			Engine.SetKey(keys[i], true);
			Engine.Step();
			Engine.SetKey(keys[i], false);
			Engine.Step();
			Assert.True(hints[i] == null);
		}
		Assert.False(tutorial.ShowingGUI);
		Assert.True(Instantiator.Instance.StartedSpawningEnemies);
		Engine.Run(120);
		Assert.Equal(Language.Instance.GetText("TUTORIAL_GO_GET_MY_MUFFINS_BACK"), gc.popUpSystem.popupSimple.description.text);
		Click(gc.popUpSystem.popupSimple.backgroundButton);
		Engine.Run(40);
		Assert.False(gc.popUpSystem.popupSimple.gameObject.activeSelf);

		// page 1, the change-role item: free, then on to page 2, the stop item, then page 0, the pick-role item
		GameObject[] pages = gc.m_guideObject.GetComponent<ItemGuideLayer>().guides;
		Assert.True(pages[1].activeInHierarchy);
		Assert.Equal(0f, Time.timeScale);
		PlayerType.CharacterType before = pc.CurrentPlayerCharacterType;
		Tap(pages[1]);
		Assert.NotEqual(before, pc.CurrentPlayerCharacterType);
		Engine.Run(180);
		Assert.True(pages[2].activeInHierarchy);
		Assert.Equal(0f, Time.timeScale);
		Tap(pages[2]);
		Assert.Equal(2, gc.StopCount);
		Engine.Run(180);
		Assert.True(pages[0].activeInHierarchy);
		Tap(pages[0]);
		Assert.True(gc.m_choiceRoleLayer.activeInHierarchy);
		// a card shows a locked character's lock until the character is unlocked
		SetStarCout kitty = gc.m_choiceRoleLayer.transform.GetChild((int)PlayerType.CharacterType.NinjaKitty).GetComponent<SetStarCout>();
		Assert.Same(kitty.thumbLockedMaterial, kitty.thumbImageZoomedOut.sharedMaterial);
		Assert.Equal(new[] { 3, 3, 3 }, new[] { gc.GetItemCount(0), gc.GetItemCount(1), gc.GetItemCount(2) });

		// a role card ends the guide: the game runs on as that character, with the items shown
		PlayerType.CharacterType chosen = before == PlayerType.CharacterType.Gnome ? PlayerType.CharacterType.Knight : PlayerType.CharacterType.Gnome;
		Click(gc.m_choiceRoleLayer.transform.GetChild((int)chosen));
		Assert.Equal(chosen, pc.CurrentPlayerCharacterType);
		Assert.False(gc.m_guideObject.activeInHierarchy || gc.m_choiceRoleLayer.activeInHierarchy);
		Engine.Run(200);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(gc.m_changeRoleButton.activeInHierarchy && gc.m_stopRodamButton.activeInHierarchy && gc.m_dianmingButton.activeInHierarchy);
		Assert.False(gc.m_panel.activeInHierarchy);

		// each use takes one; at zero the purchase screen opens, and nothing is bought
		for (int left = 2; left >= 0; left--)
		{
			before = pc.CurrentPlayerCharacterType;
			Tap(gc.m_changeRoleButton);
			Assert.Equal(left, gc.GetItemCount(1));
			Assert.Equal(left.ToString(), gc.m_changeRoleText.text);
			Assert.NotEqual(before, pc.CurrentPlayerCharacterType);
		}
		Tap(gc.m_changeRoleButton);
		Assert.True(gc.m_panel.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Engine.Run(60);
		Assert.Equal(0, gc.GetItemCount(1));

		// its close button resumes the game
		Tap(gc.m_panel.transform.Find("close").gameObject);
		Engine.Run(200);
		Assert.False(gc.m_panel.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Mode.MuffinsGathered = 9;
		Touch(pc, GamePlayScene.ActiveMuffin());
		Assert.True(ToolsFun.GetInstance().GetPlayerUnLock(PlayerType.CharacterType.NinjaKitty));
		DismissPopUps(gc);
		Tap(gc.m_dianmingButton);
		Assert.Equal(2, gc.GetItemCount(0));
		Assert.True(gc.m_choiceRoleLayer.activeInHierarchy);
		Assert.Same(kitty.characterMaterial, kitty.thumbImageZoomedOut.sharedMaterial);
		NoExceptions();
	}

	[Fact]
	public void PopUpsShowOneAtATimeStoppingTimeAndControlUntilTheLastCloses()
	{
		GamePlayController gc = GamePlayScene.StartRound(2, 0);
		PopUpSystem popUps = gc.popUpSystem;
		PlayerController pc = gc.playerController;
		Assert.True(pc.controllable);

		popUps.AddSimpleMessage("first", GamePlayController.Handler.OnPopUpHideOnClickClicked, popUps.popupSimple, false);
		popUps.AddSimpleMessage("second", GamePlayController.Handler.OnPopUpHideOnClickClicked, popUps.popupSimple, false);
		popUps.ShowAllMessages();

		Assert.True(popUps.IsShowingMessage);
		Assert.False(popUps.AllMessagesShown());
		Assert.Equal(0f, Time.timeScale);
		Assert.False(pc.controllable);

		popUps.MessageList[0].onBackgroundButtonPressed(popUps, EventArgs.Empty);
		Engine.Run(120);
		Assert.True(popUps.IsShowingMessage);
		Assert.True(popUps.AllMessagesShown());
		Assert.Equal(0f, Time.timeScale);
		Assert.False(pc.controllable);

		popUps.MessageList[1].onBackgroundButtonPressed(popUps, EventArgs.Empty);
		Engine.Run(120);
		Assert.False(popUps.IsShowingMessage);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(pc.controllable);
		NoExceptions();
	}
}
