// Tests of the core files that need the characters' classes (GConst, ObjectPool, ToolsFun, ResourceLoader,
// VoiceManager).
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class CoreCharacterTests : IDisposable
{
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "muffin-core-" + Guid.NewGuid().ToString("N"));

	public CoreCharacterTests()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
		Engine.Reset();
		PrefsWriter.prefValues.Clear();
		VoiceManager.VfxOn = true;
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(dataPath))
			Directory.Delete(dataPath, true);
	}

	[Theory]
	[InlineData(0, 0, 1)]
	[InlineData(1, 5, 3)]
	[InlineData(2, 18, 8)]
	public void ALevelUpTimerReportsTheSecondsLeft(int level, int character, int hours)
	{
		ToolsFun tools = ToolsFun.GetInstance();
		tools.SaveCurrentTimeData("CardTimer");

		Assert.InRange(tools.GetLastSecond("CardTimer", level, character), hours * 3600 - 5, hours * 3600);

		// each ad watched takes an hour off
		tools.SetLevelUpTimeSub("CardTimer", 1);
		Assert.InRange(tools.GetLastSecond("CardTimer", level, character), (hours - 1) * 3600 - 5, (hours - 1) * 3600);
		tools.SetLevelUpTimeSub("CardTimer", 0);
	}

	[Fact]
	public void TheAdCooldownHoldsSixtySeconds()
	{
		ToolsFun tools = ToolsFun.GetInstance();
		// never shown: may show at once
		Assert.True(tools.GetLastADSecond("ShowAdmobAd") >= 60);

		tools.SaveCurrentTimeData("ShowAdmobAd");
		Assert.True(tools.GetLastADSecond("ShowAdmobAd") < 60);

		tools.SetAddSecondNewTime("ShowAdmobAd", -61);
		Assert.True(tools.GetLastADSecond("ShowAdmobAd") >= 60);
	}

	[Fact]
	public void TheFreeCharactersAreUnlockedAndTheOthersOnlyOnceBought()
	{
		ToolsFun tools = ToolsFun.GetInstance();
		Assert.True(tools.GetPlayerUnLock(PlayerType.CharacterType.Archer));
		Assert.False(tools.GetPlayerUnLock(PlayerType.CharacterType.Cyclops));

		tools.UnLockAllChapters();

		Assert.True(tools.GetPlayerUnLock(PlayerType.CharacterType.Yeti));
		Assert.False(PrefsWriter.GetValue("CharacterUnlockednewUnLockRole" + PlayerType.CharacterType.Health, false));
	}

	[Fact]
	public void TheLadysVoicePlaysOnlyWhenTheVoiceOptionIsOn()
	{
		var source = new GameObject("Voice").AddComponent<AudioSource>();

		VoiceManager.VfxOn = false;
		VoiceManager.PlayTaunt(source, true, true);
		Assert.False(source.isPlaying);

		VoiceManager.VfxOn = true;
		VoiceManager.PlayTaunt(source, false, false);
		Assert.True(source.isPlaying);

		VoiceManager.StopLadyVoice(source);
		Assert.False(source.isPlaying);
	}
	[Fact]
	public void TheDemoHoldsUntilAPurchaseClearsIt()
	{
		Assert.True(GConst.DemoModeLevels);
		Assert.True(GConst.DemoModeCharacters);

		PrefsWriter.SetValue("DEMO_MODE_LVLS", false);
		PrefsWriter.prefValues.Clear();
		Engine.Reset();

		Assert.False(GConst.DemoModeLevels);
		Assert.True(GConst.DemoModeCharacters);
	}

	[Fact]
	public void CharacterNamesAreTheCharacterTypeNames()
	{
		Assert.Equal(Enum.GetNames(typeof(PlayerType.CharacterType)), GConst.CHARACTER_NAMES);
		Assert.Equal(new[] { PlayerType.CharacterType.Knight, PlayerType.CharacterType.Gnome, PlayerType.CharacterType.Mage, PlayerType.CharacterType.Archer },
			new ArraySegment<PlayerType.CharacterType>(GConst.UNLOCK_ORDER, 0, 4));
	}

	[Fact]
	public void TheLevelTableNamesEachLevelAndTheLastUnlockedOne()
	{
		Assert.Equal(GConst.Level_Count, GConst.levelInfo.Count);
		for (int level = (int)GConst.Level.Level_Bridge; level < GConst.Level_Count; level++)
			Assert.NotEqual(GConst.levelInfo[(GConst.Level)level].levelNameKey, Language.Instance.GetText(GConst.levelInfo[(GConst.Level)level].levelNameKey));
		Assert.Equal((int)GConst.Level.Level_Bridge, GConst.GetLastUnlockedLevelIndex());

		PrefsWriter.SetValueCSPM("LevelUnlocked" + GConst.LevelByNumber(7), true);

		Assert.Equal(7, GConst.GetLastUnlockedLevelIndex());
		Assert.Equal("Castle", GConst.LevelByNumber(7));
	}

	[Fact]
	public void APoolHandsOutItsChildrenInTurnAndProjectilesKnowTheirOwnerAndIndex()
	{
		var player = new GameObject("Player");
		player.SetActive(false);
		var owner = player.AddComponent<PlayerController>();
		var pool = new GameObject("Projectiles");
		for (int i = 0; i < 3; i++)
		{
			var projectile = new GameObject("Projectile" + i);
			projectile.AddComponent<Projectile>();
			projectile.transform.parent = pool.transform;
		}

		var projectiles = new ObjectPool<Transform>(pool.transform, owner);

		Assert.Equal(3, projectiles.Items.Count);
		Assert.Same(projectiles[0], projectiles.GetNextObject());
		Assert.Same(projectiles[1], projectiles.GetNextObject());
		Assert.Same(projectiles[2], projectiles.GetNextObject());
		Assert.Same(projectiles[0], projectiles.GetNextObject());
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal(i, projectiles[i].GetComponent<Projectile>().PoolIndex);
			Assert.Same(owner, projectiles[i].GetComponent<Projectile>().OwnerID);
		}
	}

	// a projectile of the pool
	public class Projectile : BaseWeapon
	{
		public override void LoadWeaponProperties()
		{
		}
	}
}
