using UnityEngine;
using Xunit;

// The core files' jobs that run in the GamePlay scene: the saved progress the game reads, achievements,
// the loading screen's statistics.
public class CoreGameTests : EngineTest
{
	public CoreGameTests()
	{
		// These static counters carry over between tests, so each test starts them from 0.
		AchievementManager.STATS_DEAD_COUNT_ENEMY_SMALL = AchievementManager.STATS_DEAD_COUNT_ENEMY_LARGE = AchievementManager.STATS_DEAD_COUNT_ENEMY_FLYING = 0;
		AchievementManager.STATS_DEAD_COUNT_ENEMY_SMALL_ANGRY = AchievementManager.STATS_DEAD_COUNT_ENEMY_LARGE_ANGRY = AchievementManager.STATS_DEAD_COUNT_ENEMY_FLYING_ANGRY = 0;
		AchievementManager.STATS_KILL_COUNT_ENEMY_SMALL = AchievementManager.STATS_KILL_COUNT_ENEMY_LARGE = AchievementManager.STATS_KILL_COUNT_ENEMY_FlYING = 0;
		// with no saved progress this posts nothing and empties the queue of achievement pop-ups
		AchievementManager.ForceRepostAllAchievemnts();
	}

	// the game started again on the GamePlay scene: the caches gone, the prefs file read anew
	static PrefsKeeper Restart()
	{
		// The cache is cleared so values come from the prefs file and not from memory.
		PrefsWriter.prefValues.Clear();
		Engine.Reset();
		Application.LoadLevel("GamePlay");
		Engine.Run(3);
		return GamePlayController.Instance.PrefKeeper;
	}

	[Fact]
	public void TheGameReadsTheSavedProgressOfTheChosenCharacterSlot()
	{
		GamePlayScene.Boot(2);
		// XP in slot 0, mode 0, is checked after switching back.
		PrefsWriter.SetValueCSPM("XP", 7, 0, 0);
		// slot 1, in prestige mode 1
		PrefsWriter.SetValue("CharacterSlot", 1);
		PrefsWriter.SetValueCS("PlayerMode", 1, 1);
		// With this false, the keeper reads that this is not the first play.
		PrefsWriter.SetValueCS("noob at device", false, 1);
		PrefsWriter.SetValueCS("L.U.P.", 4, 1);
		PrefsWriter.SetValueCSPM("TOTAL_COUNT", 40, 1, 1);
		PrefsWriter.SetValueCSPM("XP", 120, 1, 1);
		PrefsWriter.SetValueCSPM("PLAYER_LEVEL", 6, 1, 1);
		// This is the Bridge, the level the scene was booted on, which supplies LevelHighScore.
		PrefsWriter.SetValueCSPM("LevelHighScore_Bridge", 25, 1, 1);
		PrefsWriter.SetValueCSPM("LevelUnlockedBridge", true, 1, 1);
		PrefsWriter.SetValueCSPM("LevelUnlockedForest", true, 1, 1);
		// the Knight's kills toward his achievement, all kills, the lava boss beaten: the same in every slot
		PrefsWriter.SetValue("1196512", 30);
		PrefsWriter.SetValue("ACH_TOTAL_KILL", 500);
		PrefsWriter.SetValue("R.I.P.", true);

		PrefsKeeper keeper = Restart();

		Assert.Equal(1, keeper.CharacterSlot);
		Assert.Equal(1, keeper.PlayerMode);
		Assert.False(keeper.FirstTimePlay);
		Assert.Equal(4, keeper.LevelUpPoints);
		Assert.Equal(40, keeper.MuffinCount);
		Assert.Equal(120, keeper.XP);
		Assert.Equal(6, keeper.PlayerLevel);
		Assert.Equal(25, keeper.LevelHighScore);
		Assert.True(keeper.GetLevelUnlock("LevelUnlockedForest"));
		Assert.Equal(30, keeper.GetAchValue("1196512"));
		Assert.Equal(500, keeper.AchKillCount);
		Assert.True(keeper.DiabloDead);

		// back to slot 0: its own progress
		PrefsWriter.SetValue("CharacterSlot", 0);
		keeper = Restart();

		Assert.Equal(0, keeper.PlayerMode);
		Assert.Equal(7, keeper.XP);
		Assert.Equal(0, keeper.MuffinCount);
		// The Forest was unlocked only in slot 1.
		Assert.False(keeper.GetLevelUnlock("LevelUnlockedForest"));
		NoExceptions();
	}

	[Fact]
	public void ACountedAchievementCountsUpThenUnlocksOnceWithItsPopUp()
	{
		GamePlayController gc = GamePlayScene.Boot(2);
		TextMesh popUp = gc.popUpSystem.popupAchievement.description;

		// "It's a me": a hundred enemies jumped on
		AchievementManager.AchMonsterHopperKillCheck(60);
		Engine.Step();
		// 60 is short of 100, so the count is saved but nothing is posted and no pop-up shows.
		Assert.Equal(60, PrefsWriter.GetValue("1196662", 0));
		Assert.False(PrefsWriter.GetValue("1196662_POSTED", false));
		Assert.Equal(string.Empty, popUp.text);

		AchievementManager.AchMonsterHopperKillCheck(40);
		Engine.Step();
		Assert.Equal(100, PrefsWriter.GetValue("1196662", 0));
		Assert.True(PrefsWriter.GetValue("1196662_POSTED", false));
		Assert.True(gc.popUpSystem.popupAchievement.gameObject.activeSelf);
		// Reaching exactly 100 posts the achievement once and shows its title.
		Assert.Equal(Language.Instance.GetText("ACHIVEMENT_UNLOCKED") + "\nIt's a me", popUp.text);
		// 300 frames let the pop-up close by itself.
		Engine.Run(300);
		Assert.False(gc.popUpSystem.popupAchievement.gameObject.activeSelf);

		// The text is cleared so any repeat pop-up would show.
		popUp.text = string.Empty;
		AchievementManager.AchMonsterHopperKillCheck(5);
		Engine.Step();
		// Once posted, the count stays at 100.
		Assert.Equal(100, PrefsWriter.GetValue("1196662", 0));
		Assert.Equal(string.Empty, popUp.text);
		Assert.False(gc.popUpSystem.popupAchievement.gameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void KillsDeathsAndUsesCountPerMonsterAndCharacterForTheLoadingScreen()
	{
		GamePlayController gc = GamePlayScene.StartRound(2, 0);
		PlayerController pc = gc.playerController;
		PlayerType.CharacterType first = pc.CurrentPlayerCharacterType;
		string firstName = GConst.CHARACTER_NAMES[(int)first];
		// The uses before this test, so the change can be checked as +1.
		int used = PrefsWriter.GetValueCSPM("UserUsed_" + firstName, 0);

		// on the Bridge: a goblin shot, a bat shot in its rage
		Enemy(0, 5).ApplyDamage(new WeaponTable.AttackInfo(300, pc, 1, first));
		EnemyModel bat = Enemy(1, 5);
		bat.IsInRageMode = true;
		bat.ApplyDamage(new WeaponTable.AttackInfo(300, pc, 1, first));
		// the next character taken: the first counts one use and his two kills
		PlayerType.CharacterType second = first == PlayerType.CharacterType.Knight ? PlayerType.CharacterType.Gnome : PlayerType.CharacterType.Knight;
		pc.ChangeWeaponLocal(second);
		// Frames for the change to save its counts.
		Engine.Run(5);
		Assert.Equal(used + 1, PrefsWriter.GetValueCSPM("UserUsed_" + firstName, 0));
		Assert.Equal(2, PrefsWriter.GetValueCSPM("KillerOnTheRoad_" + firstName, 0));

		// goblins kill the second: the first hit takes his extra life, the next, past his immunity, kills him
		EnemyModel goblin = Enemy(0, 1);
		GamePlayController.Handler.OnPlayerHitByEnemy(goblin, pc);
		// 150 frames take the player past the immunity that follows a hit.
		Engine.Run(150);
		Assert.True(pc.Alive);
		GamePlayController.Handler.OnPlayerHitByEnemy(goblin, pc);
		Engine.Run(180);

		Assert.False(pc.Alive);
		Assert.Equal(1, PrefsWriter.GetValueCSPM("KilledBy_Goblin", 0));
		Assert.Equal(1, PrefsWriter.GetValueCSPM("OwnedIt_Goblin", 0));
		// The goblin was not enraged, so it counts only under KilledBy.
		Assert.Equal(0, PrefsWriter.GetValueCSPM("DyingWithAnger_Goblin", 0));
		Assert.Equal(0, PrefsWriter.GetValueCSPM("KilledBy_Bat", 0));
		// The bat died enraged, so it counts under DyingWithAnger and not KilledBy.
		Assert.Equal(1, PrefsWriter.GetValueCSPM("DyingWithAnger_Bat", 0));
		Assert.Equal(1, PrefsWriter.GetValueCSPM("deadManWalking_" + GConst.CHARACTER_NAMES[(int)second], 0));
		// The death counts for the second character only.
		Assert.Equal(0, PrefsWriter.GetValueCSPM("deadManWalking_" + firstName, 0));
		NoExceptions();
	}

	// an enemy of the level's pools (0 small, 1 large) dx right of the player
	static EnemyModel Enemy(int type, float dx)
	{
		ObjectPool<EnemyModel> pool = Instantiator.Instance.enemyPools[type];
		EnemyModel enemy = Instantiator.Instance.SpawnEnemySimple(type, pool.Items.FindIndex(e => !e.gameObject.activeSelf), 0, -1, false);
		// This is at the player's height, unlike the floor height (y 1) used in CharacterTests.
		enemy.XForm.position = GamePlayController.Instance.playerController.XForm.position + new Vector3(dx, 0, 0);
		return enemy;
	}
}
