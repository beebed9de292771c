using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level table, the character order and the game's constants. A plain desktop build: the store and
/// platform flags are off; the demo holds until the full game or the levels/characters are bought.
/// </summary>
public static class GConst
{
	// scene build indices: the levels are the level list index + 2
	public enum Level
	{
		Level_MainMenu,
		Level_GamePlay,
		Level_Bridge,
		Level_Forest,
		Level_Graveyard,
		Level_Windmill,
		Level_IceCave,
		Level_Castle,
		Level_GhostTown,
		Level_Christmas,
		Level_LavaPit,
		Level_Beanstalk
	}

	public const int Level_Count = 12;

	public enum Perk
	{
		None,
		Hopper,
		DoubleJump,
		SlowMotion,
		Honey,
		Speed
	}

	public class LevelConfig
	{
		public string sceneName;
		public string levelNameKey;
		public int monsterCountOnLevel;
		public int levelUnlockAtMuffin;
		public int unlockAtPlayerLevel;
		public int levelUnlockCost;
		public int levelStartingDifficulty;
		public float difficultyXPMultiplier;
		public float difficultyMultiplierTimeout = 2f;
		public int[] muffinForDifficultyIncrease = { 0, 5, 10, 15, 20, 30, 40, 50 };
		public int[] starsAtMUffin = { 5, 10, 20, 30, 50 };

		public LevelConfig(string scene, string nameKey, int monsters, int unlockAtMuffin, int unlockAtLevel, int unlockCost, int startingDifficulty, float xpMultiplier)
		{
			sceneName = scene;
			levelNameKey = nameKey;
			monsterCountOnLevel = monsters;
			levelUnlockAtMuffin = unlockAtMuffin;
			unlockAtPlayerLevel = unlockAtLevel;
			levelUnlockCost = unlockCost;
			levelStartingDifficulty = startingDifficulty;
			difficultyXPMultiplier = xpMultiplier;
		}
	}

	public static readonly Dictionary<Level, LevelConfig> levelInfo = new Dictionary<Level, LevelConfig>
	{
		{ Level.Level_MainMenu, new LevelConfig("MainMenu", "MAIN_MENU", 0, 0, 0, 0, 0, 1f) },
		{ Level.Level_GamePlay, new LevelConfig("GamePlay", "GAME_PLAY", 0, 0, 0, 0, 0, 1f) },
		{ Level.Level_Bridge, new LevelConfig("Bridge", "LEVEL_NAME_BRIDGE", 2, 0, 0, 0, 0, 1f) },
		{ Level.Level_Forest, new LevelConfig("Forest", "LEVEL_NAME_FOREST", 2, 10, 3, 5, 0, 1.1f) },
		{ Level.Level_Graveyard, new LevelConfig("Graveyard", "LEVEL_NAME_GRAVEYARD", 2, 15, 5, 10, 1, 1.2f) },
		{ Level.Level_Windmill, new LevelConfig("Windmill", "LEVEL_NAME_WINDMILL", 3, 20, 7, 15, 1, 1.3f) },
		{ Level.Level_IceCave, new LevelConfig("IceCave", "LEVEL_NAME_ICE_CAVE", 2, 25, 9, 20, 2, 1.4f) },
		{ Level.Level_Castle, new LevelConfig("Castle", "LEVEL_NAME_CASTLE", 2, 30, 11, 25, 2, 1.5f) },
		{ Level.Level_GhostTown, new LevelConfig("GhostTown", "LEVEL_NAME_GHOST_TOWN", 0, 35, 13, 30, 3, 1.6f) },
		{ Level.Level_Christmas, new LevelConfig("Christmas", "LEVEL_NAME_CHRISTMAS", 0, 40, 15, 35, 3, 1.7f) },
		{ Level.Level_LavaPit, new LevelConfig("LavaPit", "LEVEL_NAME_LAVA_PIT", 0, 45, 17, 40, 4, 1.8f) },
		// the beanstalk's score is the height climbed
		{ Level.Level_Beanstalk, new LevelConfig("Beanstalk", "LEVEL_NAME_BEANSTALK", 0, 50, 20, 50, 0, 2f) { starsAtMUffin = new[] { 100, 250, 500, 750, 1000 } } }
	};

	public static string LevelByNumber(int level)
	{
		return levelInfo[(Level)level].sceneName;
	}

	// the highest level unlocked in the current character slot and prestige mode
	public static int GetLastUnlockedLevelIndex()
	{
		for (int i = levelInfo.Count - 1; i > (int)Level.Level_Bridge; i--)
		{
			if (PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + levelInfo[(Level)i].sceneName, false))
				return i;
		}
		return (int)Level.Level_Bridge;
	}

	// the first four are free; the others unlock with muffins in this order
	public static readonly PlayerType.CharacterType[] UNLOCK_ORDER =
	{
		PlayerType.CharacterType.Knight, PlayerType.CharacterType.Gnome, PlayerType.CharacterType.Mage, PlayerType.CharacterType.Archer,
		PlayerType.CharacterType.Cyclops, PlayerType.CharacterType.NinjaKitty, PlayerType.CharacterType.Dragon, PlayerType.CharacterType.Monkey,
		PlayerType.CharacterType.Unicorn, PlayerType.CharacterType.Zombie, PlayerType.CharacterType.Grizzly, PlayerType.CharacterType.Bird,
		PlayerType.CharacterType.Frog, PlayerType.CharacterType.RainbowMan, PlayerType.CharacterType.Bull, PlayerType.CharacterType.PumpKing,
		PlayerType.CharacterType.Panda, PlayerType.CharacterType.Yeti, PlayerType.CharacterType.Health, PlayerType.CharacterType.PerkSlots
	};

	// indexed by CharacterType; pref keys are written with these names and read with the enum's
	public static readonly string[] CHARACTER_NAMES =
	{
		"Knight", "Gnome", "Mage", "Archer", "Cyclops", "NinjaKitty", "Dragon", "Monkey", "Unicorn", "Zombie", "Grizzly",
		"Bird", "Frog", "RainbowMan", "Bull", "PumpKing", "Panda", "Yeti", "Health", "PerkSlots", "Unknown"
	};

	// in the demo only the characters before this index in UNLOCK_ORDER can be unlocked
	public const int DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX = 6;
	// XP multiplier by prestige mode 1..4
	public static readonly float[] PRESTIGE_MODE_MULTIPLIER = { 1.5f, 2f, 2.5f, 3f };
	public const float ENEMY_DISTANCE_TO_TRAVEL = 40f;
	// indexed by difficulty
	public static readonly int[] MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY = { 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14 };
	public static readonly Vector3 GUI_MIN_COL_SIZE = new Vector3(1f, 1f, 1f);
	public static readonly Vector3 GUI_DEFAULT_COL_SIZE_SMALL = new Vector3(1.5f, 1.5f, 1f);
	public static readonly Vector3 GUI_DEFAULT_COL_SIZE_LARGE = new Vector3(2f, 2f, 1f);
	public const float CAMERA_STEAM_SIZE = 7f;
	// the store channel of the Chinese builds
	public const int QUDAOID = 0;
	// the loading tips shown are LOADING_TIP_<TIP_START_INDEX..5>
	public const int TIP_START_INDEX = 1;

	public const bool DemoBuild = true;
	public const bool SteamBuild = false;
	public const bool OuyaBuild = false;
	public const bool GameStickBuild = false;
	public const bool AmazonStreamingBox = false;
	public const bool SamsungBuild = false;
	public const bool UseAmazonIAP = false;
	public const bool Use3rdPartyAppStores = false;
	public const bool UseNearMe = false;
	public const bool UseChineseLmMob = false;
	public const bool ChinaMobile = false;
	public const bool ChineseOnlyBuild = false;
	public const bool JapaneseOnlyBuild = false;
	public const bool GameFirstLaunchedPromoPeriodIOS = false;
	public const bool shenqiAd = false;
	public const bool UseFacebookIntegration = false;
	public const bool HideCreditMenu = false;
	public const bool UseCoopMultiplayer = true;

	// the purchase handlers clear these prefs
	public static bool DemoModeLevels
	{
		get { return DemoBuild && PrefsWriter.GetValue<bool>("DEMO_MODE_LVLS", true); }
	}

	public static bool DemoModeCharacters
	{
		get { return DemoBuild && PrefsWriter.GetValue<bool>("DEMO_MODE_CHARACTERS", true); }
	}

	public static void SetRequiredText(TextMesh label, TextMesh muffinCount, int muffinsRequired)
	{
		label.SetText("REQUIRED");
		muffinCount.SetText(muffinsRequired.ToString(), true);
	}

	public static void SetRequiredTextLarge(TextMesh label, TextMesh muffinCount, int muffinsRequired)
	{
		label.SetText("NEXT_UNLOCK");
		muffinCount.SetText(muffinsRequired + " " + Language.Instance.GetText("MUFFINS"), true);
	}

	// the Korean store sells the full game only: the buy-levels button goes and the full-version one moves to its place
	public static void PrepForKorean(Transform fullVersionButton, GameObject unlockLevelsButton, float x)
	{
		if (Language.Instance.CurrentLanguage != SystemLanguage.Korean)
			return;
		unlockLevelsButton.SetActive(false);
		fullVersionButton.localPosition = new Vector3(x, fullVersionButton.localPosition.y, fullVersionButton.localPosition.z);
	}
}
