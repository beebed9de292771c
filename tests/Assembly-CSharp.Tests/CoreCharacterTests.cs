// Tests of the core files that need the characters' classes (ToolsFun, VoiceManager).
using UnityEngine;
using Xunit;

public class CoreCharacterTests : EngineTest
{
	/// <summary>
	/// Each case gives a level, a character and the expected hours. For example, level 1 and
	/// character 5 give 3 hours, so the seconds left must fall within 10795–10800.
	/// </summary>
	[Theory]
	[InlineData(0, 0, 1)]
	[InlineData(1, 5, 3)]
	[InlineData(2, 18, 8)]
	public void ALevelUpTimerReportsTheSecondsLeft(int level, int character, int hours)
	{
		ToolsFun tools = ToolsFun.GetInstance();
		tools.SaveCurrentTimeData("CardTimer");

		// The 5-second slack absorbs time passing between saving the timestamp and reading it.
		Assert.InRange(tools.GetLastSecond("CardTimer", level, character), hours * 3600 - 5, hours * 3600);

		// each ad watched takes an hour off
		tools.SetLevelUpTimeSub("CardTimer", 1);
		Assert.InRange(tools.GetLastSecond("CardTimer", level, character), (hours - 1) * 3600 - 5, (hours - 1) * 3600);
		// The hour subtraction is set back to 0 afterwards.
		tools.SetLevelUpTimeSub("CardTimer", 0);
	}

	[Fact]
	public void TheAdCooldownHoldsSixtySeconds()
	{
		ToolsFun tools = ToolsFun.GetInstance();
		// never shown: may show at once
		Assert.True(tools.GetLastADSecond("ShowAdmobAd") >= 60);

		tools.SaveCurrentTimeData("ShowAdmobAd");
		// Right after a save, fewer than 60 seconds have passed.
		Assert.True(tools.GetLastADSecond("ShowAdmobAd") < 60);

		// Moving the saved time by -61 seconds is expected to put it past the 60-second cooldown.
		tools.SetAddSecondNewTime("ShowAdmobAd", -61);
		Assert.True(tools.GetLastADSecond("ShowAdmobAd") >= 60);
	}

	[Fact]
	public void TheFreeCharactersAreUnlockedAndTheOthersOnlyOnceBought()
	{
		ToolsFun tools = ToolsFun.GetInstance();
		Assert.True(tools.GetPlayerUnLock(PlayerType.CharacterType.Archer));
		Assert.False(tools.GetPlayerUnLock(PlayerType.CharacterType.Cyclops));

		// Unlocking all chapters is expected to unlock Yeti as well.
		tools.UnLockAllChapters();

		Assert.True(tools.GetPlayerUnLock(PlayerType.CharacterType.Yeti));
		// Health is read straight from its prefs key and stays locked.
		Assert.False(PrefsWriter.GetValue("CharacterUnlockednewUnLockRole" + PlayerType.CharacterType.Health, false));
	}

	[Fact]
	public void TheLadysVoicePlaysOnlyWhenTheVoiceOptionIsOn()
	{
		var source = new GameObject("Voice").AddComponent<AudioSource>();

		VoiceManager.VfxOn = false;
		// With the voice option off, nothing plays for either pair of flags.
		VoiceManager.PlayTaunt(source, true, true);
		Assert.False(source.isPlaying);

		VoiceManager.VfxOn = true;
		VoiceManager.PlayTaunt(source, false, false);
		Assert.True(source.isPlaying);

		// Stopping the lady's voice halts the source that was playing.
		VoiceManager.StopLadyVoice(source);
		Assert.False(source.isPlaying);
	}
}
