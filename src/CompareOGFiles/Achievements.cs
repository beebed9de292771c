/*
 * Turns achievement and leaderboard events into string identifiers and passes them to
 * NearMeHandler. A caller hands an achievement ID constant to PostAchievement, whose switch pairs
 * it with its _GC and NAME_ strings and calls PostAchievementByID. PostAchievementByID unlocks the
 * achievement only at exactly 100 percent, and only when GConst.UseNearMe is set and a handler
 * instance exists, then stores a per-ID flag through EPP. Scores go from PostLeaderboardResult,
 * which maps the Leaderboard enum to a level number, through LeaderboardIDForLevel to an ID string
 * that PostLeaderboardResultByID posts under GConst.ChineseOnlyBuild.
 * SocialNetworkRefreshAchievements reads back those EPP flags for a fixed list of achievements.
 */
using UnityEngine;

/// <summary>
/// Never instantiated in the code shown: every member is a constant, a static field or a static
/// method, so callers use it as Achievements.PostAchievement(...) and similar.
/// </summary>
public class Achievements
{
	/// <summary>
	/// Scores are posted per entry here. The integer values of these members are never used as
	/// level numbers: PostLeaderboardResult maps each one to a level by hand. For example,
	/// TotalMuffinsOnLevelCastle becomes level 7 even though it is the fifth member, so reordering
	/// this enum does not change which board a score reaches.
	/// </summary>
	public enum Leaderboard
	{
		TotalMuffins,
		TotalMuffinsOnLevelBridge,
		TotalMuffinsOnLevelForest,
		TotalMuffinsOnLevelWindMill,
		TotalMuffinsOnLevelCastle,
		TotalMuffinsOnLevelGhostTown,
		TotalMuffinsOnLevelGraveyard,
		TotalMuffinsOnLevelLavaPit,
		TotalMuffinsOnLevelBeanstalk,
		TotalMuffinsOnLevelChristmas,
		TotalOnlineVersusWins,
	}

	/// <summary>
	/// Achievement IDs that callers pass to PostAchievement and that reach
	/// NearMeHandler.UnlockAchievement unchanged. They are also switch labels in PostAchievement,
	/// so every value must stay unique or the switch will not compile. They are also suffixes of
	/// the EPP key "PP_AchievementUnlocked_For_Real" + ID, so changing one orphans the flag already
	/// stored under the old value.
	/// </summary>
	public const string ID_KILL_NR_KNIGHT = "1196512";
	public const string ID_KILL_NR_MAGE = "1196522";
	public const string ID_KILL_NR_GNOME = "1196532";
	public const string ID_KILL_NR_ARCHER = "1196542";
	public const string ID_KILL_NR_CYCLOPS = "1196552";
	public const string ID_KILL_NR_NINJAKITTY = "1196562";
	public const string ID_KILL_NR_DRAGON = "1196572";
	public const string ID_KILL_NR_MONKEY = "1196582";
	public const string ID_KILL_NR_UNICORN = "1196592";
	public const string ID_KILL_NR_ZOMBIE = "1196602";
	public const string ID_KILL_NR_GRIZZLY = "1196612";
	public const string ID_KILL_NR_BIRD = "1196622";
	public const string ID_KILL_NR_FROG = "1196632";
	public const string ID_KILL_NR_RAINBOWMAN = "1196642";
	public const string ID_KILL_NR_BULL = "1196652";
	public const string ID_KILL_NR_PUMPKING = "1290802";
	public const string ID_KILL_NR_PANDA = "1322332";
	public const string ID_FREEZE_NR_YETI = "1397872";
	public const string ID_KILL_NR_MONSTERHOPPER = "1196662";
	public const string ID_COLLECT_NR_MUFFIN_CHRISTMAS = "1430542";
	public const string ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK = "1430552";
	public const string ID_SUCK_NR_BALCKHOLE = "1196672";
	public const string ID_KILL_NR_FROGTONGUE = "1196682";
	public const string ID_KILL_NR_PUMPKIN_STRIKE = "1290812";
	public const string ID_KILL_NR_UNICRONPOOP = "1196692";
	public const string ID_KILL_NR_NUKE = "1196702";
	public const string ID_COLLECT_NR_MUFFIN_FOREST = "1196712";
	public const string ID_COLLECT_NR_MUFFIN_WINDMILL = "1196722";
	public const string ID_COLLECT_NR_MUFFIN_CASTLE = "1196732";
	public const string ID_COLLECT_NR_MUFFIN_GHOSTTOWN = "1196742";
	public const string ID_COLLECT_NR_MUFFIN_GRAVEYARD = "1295242";
	public const string ID_BEAT_DIABLO = "1196752";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L1 = "1196762";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L2 = "1196772";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L3 = "1196782";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L1 = "1196792";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L2 = "1196802";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L3 = "1196812";
	public const string ID_KILL_NR_SMALL_MONSTERS = "1196822";
	public const string ID_KILL_NR_FLYING_MONSTER = "1196832";
	public const string ID_KILL_NR_LARGE_MONSTER = "1196842";
	/// <summary>
	/// The single-character IDs in this block ("0", "1", "2", "3", "5") are labels in the same
	/// string switch as the long numeric ones. A new ID must not collide with any of them.
	/// </summary>
	public const string ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS = "0";
	public const string ID_WIN_NR_ONLINE_VERSUS_TOTAL = "1196852";
	public const string ID_COLLECT_NR_MUFFINS_IN_ONE_COOP = "1";
	public const string ID_COLLECT_NR_MUFFINS_IN_COOP_TOTAL = "2";
	public const string ID_PLAY_NR_ONLINE_MATCHES = "5";
	public const string ID_UPGRADE_ALL_CHARACTERS = "1196862";
	public const string ID_REACH_CHARACTERLEVEL_NR = "1196872";
	public const string ID_PRESTIGE_MODE = "1196882";
	public const string ID_DIE_NR_IN_FIRE = "1196892";
	public const string ID_REVIVE_NR_COOP = "3";
	public const string ID_DROP_POOP_ENEMY_HEAD = "1196902";
	public const string ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS = "1196912";
	public const string ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS = "1196922";
	public const string ID_DO_NR_DOUBLE_JUMPS = "1196932";

	// GC
	public const string ID_KILL_NR_KNIGHT_GC = "Champion";
	/// <summary>
	/// Second identifier set, one per achievement ID above. PostAchievement forwards the matching
	/// one to PostAchievementByID as achievementIDGC, and SocialNetworkRefreshAchievements passes
	/// it to TryToRePostAchievement. Several call sites write these values as string literals
	/// rather than through the constant, so a renamed value here would not reach those calls.
	/// </summary>
	public const string ID_KILL_NR_MAGE_GC = "BattleMage";
	public const string ID_KILL_NR_GNOME_GC = "HomeMade";
	public const string ID_KILL_NR_ARCHER_GC = "RobbingHood";
	public const string ID_KILL_NR_CYCLOPS_GC = "KillerLook";
	public const string ID_KILL_NR_NINJAKITTY_GC = "NinjaStyle";
	public const string ID_KILL_NR_DRAGON_GC = "Barbeque";
	public const string ID_KILL_NR_MONKEY_GC = "MadJungle";
	public const string ID_KILL_NR_UNICORN_GC = "CandyMountains";
	public const string ID_KILL_NR_ZOMBIE_GC = "CandyRivers";
	public const string ID_KILL_NR_GRIZZLY_GC = "TheChopper";
	public const string ID_KILL_NR_BIRD_GC = "MightyEggs";
	public const string ID_KILL_NR_FROG_GC = "SwampThing";
	public const string ID_KILL_NR_RAINBOWMAN_GC = "HappyLand";
	public const string ID_KILL_NR_BULL_GC = "ElToro";
	public const string ID_KILL_NR_PUMPKING_GC = "Bowler";
	public const string ID_KILL_NR_PANDA_GC = "Wrestlemania";
	public const string ID_FREEZE_NR_YETI_GC = "Frosty";
	public const string ID_KILL_NR_MONSTERHOPPER_GC = "ItsAMe";
	public const string ID_SUCK_NR_BALCKHOLE_GC = "OtherRealm";
	public const string ID_KILL_NR_FROGTONGUE_GC = "QuadPrey";
	public const string ID_KILL_NR_PUMPKIN_STRIKE_GC = "Rollin";
	public const string ID_KILL_NR_UNICRONPOOP_GC = "StinkyBusiness";
	public const string ID_KILL_NR_NUKE_GC = "Pyrotechnics";
	public const string ID_COLLECT_NR_MUFFIN_FOREST_GC = "ForestRanger";
	public const string ID_COLLECT_NR_MUFFIN_WINDMILL_GC = "BlowingWind";
	public const string ID_COLLECT_NR_MUFFIN_CASTLE_GC = "CastleCrasher";
	public const string ID_COLLECT_NR_MUFFIN_GHOSTTOWN_GC = "GhostBuster";
	public const string ID_COLLECT_NR_MUFFIN_GRAVEYARD_GC = "TrickOrTreat";
	public const string ID_COLLECT_NR_MUFFIN_CHRISTMAS_GC = "HoHoHo";
	public const string ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK_GC = "NightSky";
	public const string ID_BEAT_DIABLO_GC = "LordDestruction";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L1_GC = "KitchenHelper";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L2_GC = "MasterChef";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L3_GC = "HardcoreCook";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L1_GC = "WeekendHunter";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L2_GC = "TheBigHunt";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L3_GC = "HeavyIndustry";
	public const string ID_KILL_NR_SMALL_MONSTERS_GC = "SerialKiller";
	public const string ID_KILL_NR_FLYING_MONSTER_GC = "Airstrike";
	public const string ID_KILL_NR_LARGE_MONSTER_GC = "BloodyMary";
	public const string ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS_GC = "HardKill";
	public const string ID_WIN_NR_ONLINE_VERSUS_TOTAL_GC = "KingHill";
	public const string ID_COLLECT_NR_MUFFINS_IN_ONE_COOP_GC = "TagTeam";
	public const string ID_COLLECT_NR_MUFFINS_IN_COOP_TOTAL_GC = "DivisionLabor";
	public const string ID_PLAY_NR_ONLINE_MATCHES_GC = "Mercenary";
	public const string ID_UPGRADE_ALL_CHARACTERS_GC = "FullHouse";
	public const string ID_REACH_CHARACTERLEVEL_NR_GC = "Legend";
	public const string ID_PRESTIGE_MODE_GC = "Dynasty";
	public const string ID_DIE_NR_IN_FIRE_GC = "ConsolationPrize";
	public const string ID_REVIVE_NR_COOP_GC = "PlayDoctor";
	public const string ID_DROP_POOP_ENEMY_HEAD_GC = "DeathFromAbove";
	public const string ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS_GC = "FlawlessVictory";
	public const string ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS_GC = "FirstBlood";
	public const string ID_DO_NR_DOUBLE_JUMPS_GC = "JackRabbit";



	/// <summary>
	/// Display names paired with each achievement in PostAchievement's switch and passed on as
	/// achievementName. Some differ from their _GC identifier only in spacing, for example
	/// "Home-made Shotgun" against "HomeMade", so the two sets cannot be derived from each other.
	/// </summary>
	public const string NAME_KILL_NR_KNIGHT = "Champion";
	public const string NAME_KILL_NR_MAGE = "BattleMage";
	public const string NAME_KILL_NR_GNOME = "Home-made Shotgun";
	public const string NAME_KILL_NR_ARCHER = "Robbing Hood";
	public const string NAME_KILL_NR_CYCLOPS = "Killer Look";
	public const string NAME_KILL_NR_NINJAKITTY = "NinjaStyle";
	public const string NAME_KILL_NR_DRAGON = "Barbeque";
	public const string NAME_KILL_NR_MONKEY = "Mad in the Jungle";
	public const string NAME_KILL_NR_UNICORN = "Candy Mountains";
	public const string NAME_KILL_NR_ZOMBIE = "Candy Rivers";
	public const string NAME_KILL_NR_GRIZZLY = "The Chopper";
	public const string NAME_KILL_NR_BIRD = "Mighty Eggs";
	public const string NAME_KILL_NR_FROG = "Swamp Thing";
	public const string NAME_KILL_NR_RAINBOWMAN = "HappyLand";
	public const string NAME_KILL_NR_BULL = "El Toro";
	public const string NAME_KILL_NR_PUMPKING = "Bowler";
	public const string NAME_KILL_NR_PANDA = "Wrestlemania";
	public const string NAME_FREEZE_NR_YETI = "Frosty";
	public const string NAME_COLLECT_NR_MUFFIN_CHRISTMAS = "Ho Ho Ho";
	public const string NAME_REACH_NIGHTSKY_HEIGHT_BEANSTALK = "Night Sky";
	public const string NAME_KILL_NR_MONSTERHOPPER = "It's a me";
	public const string NAME_SUCK_NR_BALCKHOLE = "Other Realm";
	public const string NAME_KILL_NR_FROGTONGUE = "Quad Prey";
	public const string NAME_KILL_NR_PUMPKIN_STRIKE = "Rollin";
	public const string NAME_KILL_NR_UNICRONPOOP = "Stinky Business";
	public const string NAME_KILL_NR_NUKE = "Pyrotechnics";
	public const string NAME_COLLECT_NR_MUFFIN_FOREST = "Forest Ranger";
	public const string NAME_COLLECT_NR_MUFFIN_WINDMILL = "Blowing in the Wind";
	public const string NAME_COLLECT_NR_MUFFIN_CASTLE = "Castle Crasher";
	public const string NAME_COLLECT_NR_MUFFIN_GHOSTTOWN = "Ghost Buster";
	public const string NAME_COLLECT_NR_MUFFIN_GRAVEYARD = "Trick or Treat";
	public const string NAME_BEAT_DIABLO = "Lord of Destruction";
	public const string NAME_COLLECT_NR_MUFFINS_TOTAL_L1 = "Kitchen Helper";
	public const string NAME_COLLECT_NR_MUFFINS_TOTAL_L2 = "Master Chef";
	public const string NAME_COLLECT_NR_MUFFINS_TOTAL_L3 = "Hardcore Cook";
	public const string NAME_KILL_NR_MONSTERS_TOTAL_L1 = "Weekend Hunter";
	public const string NAME_KILL_NR_MONSTERS_TOTAL_L2 = "The Big Hunt";
	public const string NAME_KILL_NR_MONSTERS_TOTAL_L3 = "Heavy Industry";
	public const string NAME_KILL_NR_SMALL_MONSTERS = "Serial Killer";
	public const string NAME_KILL_NR_FLYING_MONSTER = "Airstrike";
	public const string NAME_KILL_NR_LARGE_MONSTER = "Bloody Mary";
	public const string NAME_WIN_NR_CONSECUTIVE_ONLINE_VERSUS = "Hard to Kill";
	public const string NAME_WIN_NR_ONLINE_VERSUS_TOTAL = "King of the Hill";
	public const string NAME_COLLECT_NR_MUFFINS_IN_ONE_COOP = "Tag Team";
	public const string NAME_COLLECT_NR_MUFFINS_IN_COOP_TOTAL = "Divisionof Labor";
	public const string NAME_PLAY_NR_ONLINE_MATCHES = "Mercenary";
	public const string NAME_UPGRADE_ALL_CHARACTERS = "Full House";
	public const string NAME_REACH_CHARACTERLEVEL_NR = "Legend";
	public const string NAME_PRESTIGE_MODE = "Dynasty";
	public const string NAME_DIE_NR_IN_FIRE = "Consolation Prize";
	public const string NAME_REVIVE_NR_COOP = "Play Doctor";
	public const string NAME_DROP_POOP_ENEMY_HEAD = "Death from Above";
	public const string NAME_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS = "Flawless Victory";
	public const string NAME_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS = "First Blood";
	public const string NAME_DO_NR_DOUBLE_JUMPS = "JackRabbit";
	
	private const string NAME_UNLOCK_LEVEL_FOREST = "UnlockLevelForest";
	private const string NAME_UNLOCK_LEVEL_WIND_MILL = "UnlockLevelWindMill";
	private const string NAME_UNLOCK_LEVEL_CASTLE = "UnlockLevelCastle";
	private const string NAME_UNLOCK_LEVEL_GHOST_TOWN = "UnlockLevelGhostTown";
	private const string NAME_UNLOCK_LEVEL_LAVA_PIT = "UnlockLevelLavaPit";

	/// <summary>
	/// Leaderboard IDs for the per-level muffin totals, the overall muffin total and online versus
	/// wins. PostLeaderboardResult and LeaderboardIDForLevel choose among these for the score they
	/// post.
	/// </summary>
	private const string ID_LEADERBOARD_TOTAL_ONLINE_VERSUS_MATCHES_WON = "4";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS							= "885957";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE			= "885887";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_FOREST			= "885897";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_WIND_MILL		= "885907";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CASTLE			= "885917";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GHOST_TOWN		= "885927";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GRAVEYARD		= "945826";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_LAVA_PIT		= "885937";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BEANSTALK		= "1005957";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CHRISTMAS		= "1025347";

	/// <summary>
	/// Second set of leaderboard identifiers. It includes separate COOP entries per level, which
	/// LeaderboardIDForLevel picks when its coop argument is true in the arm that uses these
	/// constants.
	/// </summary>
	private const string ID_LEADERBOARD_TOTAL_ONLINE_VERSUS_MATCHES_WON_GC		= "OnlineMatchesWon";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_GC						= "MuffinsTotal";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE_GC		= "BridgeMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_FOREST_GC		= "ForestMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_WIND_MILL_GC		= "WindmillMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CASTLE_GC		= "CastleMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GHOST_TOWN_GC	= "GhostTownMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GRAVEYARD_GC		= "GraveyardMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_LAVA_PIT_GC		= "LavaMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BEANSTALK_GC		= "BeanstalkMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CHRISTMAS_GC		= "SantaVille";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_BRIDGE_GC			= "COOPBridge";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_FOREST_GC			= "COOPForest";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_WIND_MILL_GC		= "COOPWindmill";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_CASTLE_GC			= "COOPCastle";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_GHOST_TOWN_GC		= "COOPGhostTown";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_GRAVEYARD_GC		= "COOPGraveyard";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_LAVA_PIT_GC		= "COOPLavaLand";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_BEANSTALK_GC		= "COOPBeanstalk";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_CHRISTMAS_GC		= "COOPSantaVille";
	
	private static System.Collections.Generic.KeyValuePair<string, int> currentLeaderboard;
	private static System.Collections.Generic.Dictionary<string, int> ps;
	private static System.Collections.Generic.Dictionary<string, int> leaderboardsToPostTo = new System.Collections.Generic.Dictionary<string, int>();
	private static bool postingLeaderboard = false;
	
	/// <summary>
	/// Maps a level number to a leaderboard ID string. The numbers are not in enum order: 2 Bridge,
	/// 3 Forest, 4 Graveyard, 5 WindMill, 7 Castle, 8 GhostTown, 9 Christmas, 10 LavaPit, 11
	/// Beanstalk. Any other value, such as 6 or 0, falls to the default and returns the Bridge ID.
	/// Worked example: level 8 returns "885927".
	/// </summary>
	public static string LeaderboardIDForLevel(int level, bool coop = false)
	{
		// Local and set to true, so each case returns the plain numeric ID from the first arm, and
		// coop is only consulted in the other arm of each conditional.
		bool iOS = true;
		switch(level)
		{
			case 2:
				return iOS ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE : (coop ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_BRIDGE_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE_GC);
			case 3:
				return iOS ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_FOREST : (coop ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_FOREST_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_FOREST_GC);
			case 9:
				return iOS ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CHRISTMAS : (coop ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_CHRISTMAS_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CHRISTMAS_GC);
			case 4:
				return iOS ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GRAVEYARD : (coop ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_GRAVEYARD_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GRAVEYARD_GC);
			case 5:
				return iOS ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_WIND_MILL : (coop ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_WIND_MILL_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_WIND_MILL_GC);
			case 7:
				return iOS ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CASTLE : (coop ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_CASTLE_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CASTLE_GC);
			case 8:
				return iOS ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GHOST_TOWN : (coop ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_GHOST_TOWN_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GHOST_TOWN_GC);
			case 10:
				return iOS ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_LAVA_PIT : (coop ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_LAVA_PIT_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_LAVA_PIT_GC);
			case 11:
				return iOS ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BEANSTALK : (coop ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_BEANSTALK_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BEANSTALK_GC);
			// Unlisted levels land here and share the Bridge board rather than failing, so a
			// caller with a wrong level number posts to Bridge without any error.
			default:
				return iOS ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE : (coop ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_BRIDGE_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE_GC);
		}
	}
	
	/// <summary>
	/// Reads the EPP flag that PostAchievementByID writes when an unlock goes through. The key is
	/// built the same way in both places ("PP_AchievementUnlocked_For_Real" followed by
	/// achievementID), so the two concatenations must stay identical. A missing key reads as the
	/// default 0.
	/// </summary>
	private static void TryToRePostAchievement(string achievementID, string achievementIDGC)
	{
		if(EPP.GetInt("PP_AchievementUnlocked_For_Real" + achievementID, 0) == 1)
		{

		}
	}	
	
	/// <summary>
	/// Runs TryToRePostAchievement over a fixed list of 19 achievements, a subset of those
	/// PostAchievement handles; counters such as the kill totals are not in it. Each call supplies
	/// the ID used in the EPP flag key along with its _GC counterpart.
	/// </summary>
	public static void SocialNetworkRefreshAchievements()
	{
		TryToRePostAchievement(ID_SUCK_NR_BALCKHOLE, ID_SUCK_NR_BALCKHOLE_GC);
		TryToRePostAchievement(ID_KILL_NR_FROGTONGUE, ID_KILL_NR_FROGTONGUE_GC);
		// The literal "Rollin" equals ID_KILL_NR_PUMPKIN_STRIKE_GC; the same holds for
		// "Pyrotechnics", "Legend" and "Dynasty" below.
		TryToRePostAchievement(ID_KILL_NR_PUMPKIN_STRIKE, "Rollin");
		TryToRePostAchievement(ID_KILL_NR_UNICRONPOOP, ID_KILL_NR_UNICRONPOOP_GC);
		TryToRePostAchievement(ID_KILL_NR_NUKE, "Pyrotechnics");
		TryToRePostAchievement(ID_COLLECT_NR_MUFFIN_FOREST, ID_COLLECT_NR_MUFFIN_FOREST_GC);
		TryToRePostAchievement(ID_COLLECT_NR_MUFFIN_WINDMILL, ID_COLLECT_NR_MUFFIN_WINDMILL_GC);
		TryToRePostAchievement(ID_COLLECT_NR_MUFFIN_CASTLE, ID_COLLECT_NR_MUFFIN_CASTLE_GC);
		TryToRePostAchievement(ID_COLLECT_NR_MUFFIN_GHOSTTOWN, ID_COLLECT_NR_MUFFIN_GHOSTTOWN_GC);
		TryToRePostAchievement(ID_COLLECT_NR_MUFFIN_GRAVEYARD, ID_COLLECT_NR_MUFFIN_GRAVEYARD_GC);
		TryToRePostAchievement(ID_COLLECT_NR_MUFFIN_CHRISTMAS, ID_COLLECT_NR_MUFFIN_CHRISTMAS_GC);
		TryToRePostAchievement(ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS, ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS_GC);
		TryToRePostAchievement(ID_REACH_CHARACTERLEVEL_NR, "Legend");
		TryToRePostAchievement(ID_DROP_POOP_ENEMY_HEAD, ID_DROP_POOP_ENEMY_HEAD_GC);
		TryToRePostAchievement(ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS, ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS_GC);
		TryToRePostAchievement(ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS, ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS_GC);
		TryToRePostAchievement(ID_BEAT_DIABLO, ID_BEAT_DIABLO_GC);
		TryToRePostAchievement(ID_PRESTIGE_MODE, "Dynasty");
		TryToRePostAchievement(ID_UPGRADE_ALL_CHARACTERS, ID_UPGRADE_ALL_CHARACTERS_GC);
	}

	/// <summary>
	/// Of its five arguments, only achievementID and achievementPercentCompleted affect what it
	/// does. The unlock is sent to NearMeHandler and the EPP flag is set only when the percentage
	/// compares equal to 100.0f. Anything else, including partial progress such as 50.0f, returns
	/// without effect.
	/// </summary>
	private static void PostAchievementByID(string achievementID, string achievementIDGC, string achievementName, float achievementPercentCompleted, int counter)
	{
		// All three conditions must hold. GConst.UseNearMe must be true, NearMeHandler.Instance
		// must test true in a boolean context, and the percentage must be exactly 100.0f, so a
		// value computed as 99.999f does not unlock. The leaderboard path is gated by
		// GConst.ChineseOnlyBuild instead, so the two can be enabled independently.
		if(GConst.UseNearMe && NearMeHandler.Instance && achievementPercentCompleted == 100.0f)
		{
			NearMeHandler.Instance.UnlockAchievement(achievementID);
			// Set only after UnlockAchievement is called, so TryToRePostAchievement later sees 1
			// just for achievements that went through this branch. The value is written again on
			// every repeated unlock of the same ID.
			EPP.SetInt("PP_AchievementUnlocked_For_Real" + achievementID, 1);
		}
	}

	/// <summary>
	/// Looks up the _GC identifier and display name that belong to achievementID, then delegates to
	/// PostAchievementByID. Each ID constant declared at the top has exactly one case. An ID with
	/// no case, such as an unknown string, matches nothing and the call does nothing, because the
	/// switch has no default. Worked example: ID_BEAT_DIABLO with 100.0f passes "LordDestruction"
	/// and "Lord of Destruction" along and can set the flag key
	/// "PP_AchievementUnlocked_For_Real1196752".
	/// </summary>
	public static void PostAchievement(string achievementID, float achievementPercentCompleted, int counter)
	{
		switch(achievementID){
		
		case ID_BEAT_DIABLO: PostAchievementByID(achievementID, ID_BEAT_DIABLO_GC, NAME_BEAT_DIABLO, achievementPercentCompleted, counter); break;
		case ID_COLLECT_NR_MUFFIN_CASTLE: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFIN_CASTLE_GC, NAME_COLLECT_NR_MUFFIN_CASTLE, achievementPercentCompleted, counter); break;
		case ID_COLLECT_NR_MUFFIN_FOREST: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFIN_FOREST_GC, NAME_COLLECT_NR_MUFFIN_FOREST, achievementPercentCompleted, counter); break;
		case ID_COLLECT_NR_MUFFIN_GHOSTTOWN: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFIN_GHOSTTOWN_GC, NAME_COLLECT_NR_MUFFIN_GHOSTTOWN, achievementPercentCompleted, counter); break;
		case ID_COLLECT_NR_MUFFIN_GRAVEYARD: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFIN_GRAVEYARD_GC, NAME_COLLECT_NR_MUFFIN_GRAVEYARD, achievementPercentCompleted, counter); break;
		case ID_COLLECT_NR_MUFFIN_CHRISTMAS: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFIN_CHRISTMAS_GC, NAME_COLLECT_NR_MUFFIN_CHRISTMAS, achievementPercentCompleted, counter); break;
		case ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK: PostAchievementByID(achievementID, ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK_GC, NAME_REACH_NIGHTSKY_HEIGHT_BEANSTALK, achievementPercentCompleted, counter); break;
		case ID_COLLECT_NR_MUFFIN_WINDMILL: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFIN_WINDMILL_GC, NAME_COLLECT_NR_MUFFIN_WINDMILL, achievementPercentCompleted, counter); break;
		case ID_COLLECT_NR_MUFFINS_IN_COOP_TOTAL: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFINS_IN_COOP_TOTAL_GC, NAME_COLLECT_NR_MUFFINS_IN_COOP_TOTAL, achievementPercentCompleted, counter); break;
		case ID_COLLECT_NR_MUFFINS_IN_ONE_COOP: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFINS_IN_ONE_COOP_GC, NAME_COLLECT_NR_MUFFINS_IN_ONE_COOP, achievementPercentCompleted, counter); break;
		case ID_COLLECT_NR_MUFFINS_TOTAL_L1: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFINS_TOTAL_L1_GC, NAME_COLLECT_NR_MUFFINS_TOTAL_L1, achievementPercentCompleted, counter); break;
		case ID_COLLECT_NR_MUFFINS_TOTAL_L2: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFINS_TOTAL_L2_GC, NAME_COLLECT_NR_MUFFINS_TOTAL_L2, achievementPercentCompleted, counter); break;
		case ID_COLLECT_NR_MUFFINS_TOTAL_L3: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFINS_TOTAL_L3_GC, NAME_COLLECT_NR_MUFFINS_TOTAL_L3, achievementPercentCompleted, counter); break;
		case ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS_GC, NAME_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS, achievementPercentCompleted, counter); break;
		case ID_DIE_NR_IN_FIRE: PostAchievementByID(achievementID, ID_DIE_NR_IN_FIRE_GC, NAME_DIE_NR_IN_FIRE, achievementPercentCompleted, counter); break;
		// Here both the _GC argument and the name argument are the literal "JackRabbit", matching
		// ID_DO_NR_DOUBLE_JUMPS_GC and NAME_DO_NR_DOUBLE_JUMPS. The other literal-string cases
		// below follow the same pattern, and each literal equals both of its constants.
		case ID_DO_NR_DOUBLE_JUMPS: PostAchievementByID(achievementID, "JackRabbit", "JackRabbit", achievementPercentCompleted, counter); break;
		case ID_DROP_POOP_ENEMY_HEAD: PostAchievementByID(achievementID, ID_DROP_POOP_ENEMY_HEAD_GC, NAME_DROP_POOP_ENEMY_HEAD, achievementPercentCompleted, counter); break;
		case ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS: PostAchievementByID(achievementID, ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS_GC, NAME_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_ARCHER: PostAchievementByID(achievementID, ID_KILL_NR_ARCHER_GC, NAME_KILL_NR_ARCHER, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_BIRD: PostAchievementByID(achievementID, ID_KILL_NR_BIRD_GC, NAME_KILL_NR_BIRD, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_BULL: PostAchievementByID(achievementID, ID_KILL_NR_BULL_GC, NAME_KILL_NR_BULL, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_CYCLOPS: PostAchievementByID(achievementID, ID_KILL_NR_CYCLOPS_GC, NAME_KILL_NR_CYCLOPS, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_PUMPKING: PostAchievementByID(achievementID, "Bowler", "Bowler", achievementPercentCompleted, counter); break;
		case ID_KILL_NR_PANDA: PostAchievementByID(achievementID, "Wrestlemania", "Wrestlemania", achievementPercentCompleted, counter); break;
		case ID_KILL_NR_DRAGON: PostAchievementByID(achievementID, "Barbeque", "Barbeque", achievementPercentCompleted, counter); break;
		case ID_KILL_NR_FLYING_MONSTER: PostAchievementByID(achievementID, "Airstrike", "Airstrike", achievementPercentCompleted, counter); break;
		case ID_KILL_NR_FROG: PostAchievementByID(achievementID, ID_KILL_NR_FROG_GC, NAME_KILL_NR_FROG, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_FROGTONGUE: PostAchievementByID(achievementID, ID_KILL_NR_FROGTONGUE_GC, NAME_KILL_NR_FROGTONGUE, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_PUMPKIN_STRIKE: PostAchievementByID(achievementID, "Rollin", "Rollin", achievementPercentCompleted, counter); break;
		case ID_KILL_NR_GNOME: PostAchievementByID(achievementID, ID_KILL_NR_GNOME_GC, NAME_KILL_NR_GNOME, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_GRIZZLY: PostAchievementByID(achievementID, ID_KILL_NR_GRIZZLY_GC, NAME_KILL_NR_GRIZZLY, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_KNIGHT: PostAchievementByID(achievementID, "Champion", "Champion", achievementPercentCompleted, counter); break;
		case ID_KILL_NR_LARGE_MONSTER: PostAchievementByID(achievementID, ID_KILL_NR_LARGE_MONSTER_GC, NAME_KILL_NR_LARGE_MONSTER, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_MAGE: PostAchievementByID(achievementID, "BattleMage", "BattleMage", achievementPercentCompleted, counter); break;
		case ID_KILL_NR_MONKEY: PostAchievementByID(achievementID, ID_KILL_NR_MONKEY_GC, NAME_KILL_NR_MONKEY, achievementPercentCompleted, counter); break;
		case ID_FREEZE_NR_YETI: PostAchievementByID(achievementID, "Frosty", "Frosty", achievementPercentCompleted, counter); break;
		case ID_KILL_NR_MONSTERS_TOTAL_L1: PostAchievementByID(achievementID, ID_KILL_NR_MONSTERS_TOTAL_L1_GC, NAME_KILL_NR_MONSTERS_TOTAL_L1, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_MONSTERS_TOTAL_L2: PostAchievementByID(achievementID, ID_KILL_NR_MONSTERS_TOTAL_L2_GC, NAME_KILL_NR_MONSTERS_TOTAL_L2, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_MONSTERS_TOTAL_L3: PostAchievementByID(achievementID, ID_KILL_NR_MONSTERS_TOTAL_L3_GC, NAME_KILL_NR_MONSTERS_TOTAL_L3, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_MONSTERHOPPER: PostAchievementByID(achievementID, ID_KILL_NR_MONSTERHOPPER_GC, NAME_KILL_NR_MONSTERHOPPER, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_NINJAKITTY: PostAchievementByID(achievementID, "NinjaStyle", "NinjaStyle", achievementPercentCompleted, counter); break;
		case ID_KILL_NR_NUKE: PostAchievementByID(achievementID, "Pyrotechnics", "Pyrotechnics", achievementPercentCompleted, counter); break;
		case ID_KILL_NR_RAINBOWMAN: PostAchievementByID(achievementID, "HappyLand", "HappyLand", achievementPercentCompleted, counter); break;
		case ID_KILL_NR_SMALL_MONSTERS: PostAchievementByID(achievementID, ID_KILL_NR_SMALL_MONSTERS_GC, NAME_KILL_NR_SMALL_MONSTERS, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_UNICORN: PostAchievementByID(achievementID, ID_KILL_NR_UNICORN_GC, NAME_KILL_NR_UNICORN, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_UNICRONPOOP: PostAchievementByID(achievementID, ID_KILL_NR_UNICRONPOOP_GC, NAME_KILL_NR_UNICRONPOOP, achievementPercentCompleted, counter); break;
		case ID_KILL_NR_ZOMBIE: PostAchievementByID(achievementID, ID_KILL_NR_ZOMBIE_GC, NAME_KILL_NR_ZOMBIE, achievementPercentCompleted, counter); break;
		case ID_PLAY_NR_ONLINE_MATCHES: PostAchievementByID(achievementID, "Mercenary", "Mercenary", achievementPercentCompleted, counter); break;
		case ID_PRESTIGE_MODE: PostAchievementByID(achievementID, "Dynasty", "Dynasty", achievementPercentCompleted, counter); break;
		case ID_REACH_CHARACTERLEVEL_NR: PostAchievementByID(achievementID, "Legend", "Legend", achievementPercentCompleted, counter); break;
		case ID_REVIVE_NR_COOP: PostAchievementByID(achievementID, ID_REVIVE_NR_COOP_GC, NAME_REVIVE_NR_COOP, achievementPercentCompleted, counter); break;
		case ID_SUCK_NR_BALCKHOLE: PostAchievementByID(achievementID, ID_SUCK_NR_BALCKHOLE_GC, NAME_SUCK_NR_BALCKHOLE, achievementPercentCompleted, counter); break;
		case ID_UPGRADE_ALL_CHARACTERS: PostAchievementByID(achievementID, ID_UPGRADE_ALL_CHARACTERS_GC, NAME_UPGRADE_ALL_CHARACTERS, achievementPercentCompleted, counter); break;
		case ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS: PostAchievementByID(achievementID, ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS_GC, NAME_WIN_NR_CONSECUTIVE_ONLINE_VERSUS, achievementPercentCompleted, counter); break;
		case ID_WIN_NR_ONLINE_VERSUS_TOTAL: PostAchievementByID(achievementID, ID_WIN_NR_ONLINE_VERSUS_TOTAL_GC, NAME_WIN_NR_ONLINE_VERSUS_TOTAL, achievementPercentCompleted, counter); break;

		}
	}
	
	/// <summary>
	/// Shorthand for a completed achievement: passes 100.0f, which meets PostAchievementByID's
	/// exact-100 test, and a counter of 0.
	/// </summary>
	public static void PostAchievement(string achievementID)
	{
		PostAchievement(achievementID, 100.0f, 0);
	}
	
	public static void SocialNetworkShowAchievements()
	{

	}
	
	public static void SocialNetworkShowLeaderboards()
	{

	}
	
	/// <summary>
	/// Reports only ConditionalCompile.IsNetworkReachable. It does not depend on GConst.UseNearMe
	/// or on NearMeHandler.Instance, so a true result does not mean the post methods in this class
	/// will send anything.
	/// </summary>
	public static bool SocialNetworkIsAvailable()
	{
		return ConditionalCompile.IsNetworkReachable;
	}
	
	public static void SocialNetworkInitialize(){
	}
	
	/// <summary>
	/// Sends score unchanged to NearMeHandler.PostLeaderboardScore, but only when
	/// GConst.ChineseOnlyBuild is set and the handler instance tests true. Otherwise the score is
	/// dropped, with no queueing and no error.
	/// </summary>
	private static void PostLeaderboardResultByID(string leaderboardID, int score)
	{
		if(GConst.ChineseOnlyBuild && NearMeHandler.Instance)
		{
			NearMeHandler.Instance.PostLeaderboardScore(leaderboardID, score);
		}
	}
	
	/// <summary>
	/// Chooses the leaderboard ID for an enum entry and posts score through
	/// PostLeaderboardResultByID. The per-level entries go through LeaderboardIDForLevel with a
	/// hard-coded level number and forward coop. TotalMuffins and TotalOnlineVersusWins use fixed
	/// IDs and never look at coop.
	/// </summary>
	public static void PostLeaderboardResult(Leaderboard leaderboard, int score, bool coop = false)
	{
		switch(leaderboard)
		{
			// Posts to the fixed total-muffins ID "885957" whatever the value of coop.
			case Leaderboard.TotalMuffins:
				string achivementID2 = ID_LEADERBOARD_TOTAL_MUFFINS;
				PostLeaderboardResultByID(achivementID2, score);
				break;
			case Leaderboard.TotalOnlineVersusWins:
				string achivementID3 = ID_LEADERBOARD_TOTAL_ONLINE_VERSUS_MATCHES_WON;
				PostLeaderboardResultByID(achivementID3, score);
				break;
			// Each level number below must match a case in LeaderboardIDForLevel. If it did not,
			// the default would silently send the score to the Bridge board. Worked example:
			// TotalMuffinsOnLevelCastle with score 42 becomes level 7, then "885917", and that ID
			// is posted with 42.
			case Leaderboard.TotalMuffinsOnLevelBridge:
				PostLeaderboardResultByID(LeaderboardIDForLevel(2, coop), score);
				break;
			case Leaderboard.TotalMuffinsOnLevelCastle:
				PostLeaderboardResultByID(LeaderboardIDForLevel(7, coop), score);
				break;
			case Leaderboard.TotalMuffinsOnLevelForest:
				PostLeaderboardResultByID(LeaderboardIDForLevel(3, coop), score);
				break;
			case Leaderboard.TotalMuffinsOnLevelGhostTown:
				PostLeaderboardResultByID(LeaderboardIDForLevel(8, coop), score);
				break;
			case Leaderboard.TotalMuffinsOnLevelGraveyard:
				PostLeaderboardResultByID(LeaderboardIDForLevel(4, coop), score);
				break;
			case Leaderboard.TotalMuffinsOnLevelLavaPit:
				PostLeaderboardResultByID(LeaderboardIDForLevel(10, coop), score);
				break;
			case Leaderboard.TotalMuffinsOnLevelWindMill:
				PostLeaderboardResultByID(LeaderboardIDForLevel(5, coop), score);
				break;
			case Leaderboard.TotalMuffinsOnLevelBeanstalk:
				PostLeaderboardResultByID(LeaderboardIDForLevel(11, coop), score);
				break;
			case Leaderboard.TotalMuffinsOnLevelChristmas:
				PostLeaderboardResultByID(LeaderboardIDForLevel(9, coop), score);
				break;
		}
	}
}
