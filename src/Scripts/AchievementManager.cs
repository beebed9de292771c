/*
 * Tracks game achievements. Each check method combines a value from the current event with a
 * counter kept in prefs, through PrefsWriter, PrefKeeper or EPP flags. When the counter reaches
 * its threshold, the check posts the achievement as complete; otherwise it records partial
 * progress. A complete post goes through PostAchivement, which sends it via
 * Achievements.PostAchievement, sets id + "_POSTED", drops any cached progress and queues the name
 * for PopUpPostedAchivements to show. Partial progress waits in cachedAchivements until
 * SendCachedAchivements sends it and moves it to sentAchivements. The public static enemy counters
 * are folded into per-monster loading-tip prefs by WriteTipsToPrefs, and most checks return at
 * once when GConst.UseNearMe is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementManager {

	/// <summary>
	/// Deaths per enemy size class. AchKillSpecificEnemy adds them to stored totals, and
	/// WriteTipsToPrefs adds them to KilledBy_ prefs. Neither method sets these three back to zero.
	/// </summary>
	public static int STATS_DEAD_COUNT_ENEMY_SMALL = 0;
	public static int STATS_DEAD_COUNT_ENEMY_LARGE = 0;
	public static int STATS_DEAD_COUNT_ENEMY_FLYING = 0;
	
	/// <summary>
	/// A subset of the matching dead count above: WriteTipsToPrefs subtracts it from that count.
	/// For example, 7 small deaths with 2 angry write 5 to KilledBy_ and 2 to DyingWithAnger_.
	/// WriteTipsToPrefs zeroes these after writing.
	/// </summary>
	public static int STATS_DEAD_COUNT_ENEMY_SMALL_ANGRY = 0;
	public static int STATS_DEAD_COUNT_ENEMY_LARGE_ANGRY = 0;
	public static int STATS_DEAD_COUNT_ENEMY_FLYING_ANGRY = 0;
	
	/// <summary>
	/// Added to the OwnedIt_ prefs of the level's monsters and zeroed at the end of
	/// WriteTipsToPrefs.
	/// </summary>
	public static int STATS_KILL_COUNT_ENEMY_SMALL = 0;
	public static int STATS_KILL_COUNT_ENEMY_LARGE = 0;
	public static int STATS_KILL_COUNT_ENEMY_FlYING = 0;
	
	
	/// <summary>
	/// Names of achievements completed since the last popup, appended by PostAchivement.
	/// PopUpPostedAchivements shows and clears them, and ForceRepostAllAchievemnts clears them
	/// without showing.
	/// </summary>
	private static List<string> postedArchivementsNames = new List<string>();
	
	/// <summary>
	/// Progress entries already handed to Achievements.PostAchievement by SendCachedAchivements,
	/// keyed by id with (percent, counter) as the value. OnSendFailed moves an entry back into the
	/// cache.
	/// </summary>
	private static Dictionary<string, KeyValuePair<float, int>> sentAchivements = new Dictionary<string, KeyValuePair<float, int>>();
	/// <summary>
	/// Latest partial progress per id, waiting for SendCachedAchivements. Each CacheAchivement
	/// overwrites the entry, and a full post through PostAchivement removes it.
	/// </summary>
	private static Dictionary<string, KeyValuePair<float, int>> cachedAchivements = new Dictionary<string, KeyValuePair<float, int>>();

	private static bool initialized = false;

	/// <summary>
	/// Replaces the three collections only on the first call, so a later call keeps pending
	/// progress and queued names. LoadAchFromPrefs runs on every call.
	/// </summary>
	public static void InitAchManager() {
		
		if (!initialized) {
			sentAchivements = new Dictionary<string, KeyValuePair<float, int>>();
			cachedAchivements = new Dictionary<string, KeyValuePair<float, int>>();
			postedArchivementsNames = new List<string>();
			
			initialized = true;
		}
		
		LoadAchFromPrefs();
	}
	
	/// <summary>
	/// Takes an achievement id as the message and drops it from both the sent and the cached
	/// collection. Any progress cached again for that id since sending is discarded as well.
	/// </summary>
	private static void OnSendSuccessfull(string message) {
		if (sentAchivements.ContainsKey(message))
			sentAchivements.Remove(message);

		if (cachedAchivements.ContainsKey(message))
			cachedAchivements.Remove(message);
	}
	
	
	/// <summary>
	/// Returns a sent entry to the cache so the next SendCachedAchivements retries it.
	/// Dictionary.Add throws if the same id has been cached again in the meantime.
	/// </summary>
	private static void OnSendFailed(string message) {
		if (sentAchivements != null && sentAchivements.ContainsKey(message)) {
			cachedAchivements.Add(message, sentAchivements[message]);
			sentAchivements.Remove(message);
		}
	}

	
	/// <summary>
	/// Runs the per-character kill check for each character of the controller. Each call also adds
	/// that character's kills to the total kill achievement.
	/// </summary>
	public static void UpdateCharacterStats(PlayerController aPc)	{
		
		foreach(PlayerType currPT in aPc.characters) {
			AchievementManager.AchCharacterKillCheck(currPT);
		}
		
	}
	
	
	/// <summary>
	/// Maps the character type to its achievement id and name. Types not listed here, and PumpKing
	/// when UseNearMe is set, leave both empty, so only the total kill update happens. The
	/// per-character counter lives in PrefKeeper's achievement values and grows by
	/// pt.STATS_KILL_COUNT on each call. The unlock guard is the EPP
	/// "PP_AchievementUnlocked_For_Real" flag, not the _POSTED pref.
	/// </summary>
	public static void AchCharacterKillCheck(PlayerType pt)	{
		// Called before the per-character guard, so total kills are counted even for characters
		// with no achievement or with one already unlocked.
		AchievementManager.AchTotalKillCount(pt.STATS_KILL_COUNT);
		
		int calcCount = 0;
		string achId = string.Empty;
		string achName = string.Empty;
		
		
		switch(pt.PlayerCharacterType) {
		case PlayerType.CharacterType.Knight:
			achId = "1196512";
			achName = "Champion";
			break;
		case PlayerType.CharacterType.Mage:
			achId = "1196522";
			achName = "BattleMage";
			break;
		case PlayerType.CharacterType.Gnome:
			achId = "1196532";
			achName = "Home-made Shotgun";
			break;
		case PlayerType.CharacterType.Archer:
			achId = "1196542";
			achName = "Robbing Hood";
			break;
		case PlayerType.CharacterType.Cyclops:
			achId = "1196552";
			achName = "Killer Look";
			break;
		case PlayerType.CharacterType.NinjaKitty:
			achId = "1196562";
			achName = "NinjaStyle";
			break;
		case PlayerType.CharacterType.Dragon:
			achId = "1196572";
			achName = "Barbeque";
			break;
		case PlayerType.CharacterType.Monkey:
			achId = "1196582";
			achName = "Mad in the Jungle";
			break;
		case PlayerType.CharacterType.Unicorn:
			achId = "1196592";
			achName = "Candy Mountains";
			break;
		case PlayerType.CharacterType.Zombie:
			achId = "1196602";
			achName = "Candy Rivers";
			break;
		case PlayerType.CharacterType.Grizzly:
			achId = "1196612";
			achName = "The Chopper";
			break;
		case PlayerType.CharacterType.Bird:
			achId = "1196622";
			achName = "Mighty Eggs";
			break;
		case PlayerType.CharacterType.Frog:
			achId = "1196632";
			achName = "Swamp Thing";
			break;
		case PlayerType.CharacterType.RainbowMan:
			achId = "1196642";
			achName = "HappyLand";
			break;
		case PlayerType.CharacterType.Bull:
			achId = "1196652";
			achName = "El Toro";
			break;
		case PlayerType.CharacterType.PumpKing:
			if (!GConst.UseNearMe) {
				achId = "1290802";
				achName = "Bowler";
			}
			break;
			
		case PlayerType.CharacterType.Panda:
			achId = "1322332";
			achName = "Wrestlemania";
			break;
			
		case PlayerType.CharacterType.Yeti:
			achId = "1397872";
			achName = "Frosty";
			break;
		}
		
		
		// first char level 100 on server side
		if (achId.Length > 0 && achName.Length > 0 && pt.STATS_KILL_COUNT > 0 && EPP.GetInt("PP_AchievementUnlocked_For_Real" + achId, 0) != 1) {
			// For example, a stored 80 plus 25 new kills gives 105, which posts at 100 percent
			// with counter 105. A stored 60 plus 15 gives 75, which is cached as 75 percent.
			calcCount = GamePlayController.Instance.PrefKeeper.GetAchValue(achId) + pt.STATS_KILL_COUNT;

			// Both branches store calcCount, so the running counter keeps its full value past the
			// threshold.
			if (calcCount >= 100) { 
				// stats achivement
				GamePlayController.Instance.PrefKeeper.SetAchValue(achId, calcCount);
				PostAchivement(achId, achName, 100, calcCount);
				PopUpPostedAchivements();
			} else {
				GamePlayController.Instance.PrefKeeper.SetAchValue(achId, calcCount);
				// Clamp01 keeps the fraction in 0..1 before scaling, so the percent stays within
				// 0..100. Below 100 kills, the percent equals the count.
				CacheAchivement(achId, (Mathf.Clamp01((float)calcCount / (float)100) * 100), calcCount);
			}
		}
	}
	
	/// <summary>
	/// muffinCount is used as a running total, not added to any stored counter. The tier is chosen
	/// by range: 1000–2999 picks the first, 3000–4999 the second, and 5000 or more the third.
	/// </summary>
	public static void AchTotalMuffinsCollected(int muffinCount) {
		
		if (GConst.UseNearMe)
			return;

		
		string achId = string.Empty;
		string achName = string.Empty;
		
		
		if (muffinCount >= 1000 && muffinCount < 3000) {
			achId = "1196762";
			achName = "Kitchen Helper";
		} else if (muffinCount >= 3000 && muffinCount < 5000) {
			achId = "1196772";
			achName = "Master Chef";
		} else if (muffinCount >= 5000) {
			achId = "1196782";
			achName = "Hardcore Cook";
		}

		
		// Progress for each tier not yet posted is cached before the post below, so
		// PostAchivement's removal of the posted id from the cache comes last. For 3500 muffins
		// the cache gets 100, 100 and 70 percent; posting the second tier then drops its entry.
		if (!PrefsWriter.GetValue<bool>("1196762_POSTED", false))
			// achivement 
			CacheAchivement("1196762", (Mathf.Clamp01((float)muffinCount / (float)1000) * 100), muffinCount);
		
		if (!PrefsWriter.GetValue<bool>("1196772_POSTED", false))
			// achivement 
			CacheAchivement("1196772", (Mathf.Clamp01((float)muffinCount / (float)3000) * 100), muffinCount);

		if (!PrefsWriter.GetValue<bool>("1196782_POSTED", false))
			// achivement 
			CacheAchivement("1196782", (Mathf.Clamp01((float)muffinCount / (float)5000) * 100), muffinCount);

		
		// if max reached already for lower ach - it will not be even cached, _POSTED will already be true
		if (achId.Length > 0 && achName.Length > 0 && !PrefsWriter.GetValue<bool>(achId + "_POSTED", false)) {
			PostAchivement(achId, achName, 100, muffinCount);
			PopUpPostedAchivements();
		}
		
	}
	
	
	/// <summary>
	/// Level numbers select the achievement. Levels 9 and 11 apply even when UseNearMe is set, and
	/// other levels leave the id empty so nothing happens. Partial progress here goes straight to
	/// Achievements.PostAchievement instead of the cache, so it never enters sentAchivements.
	/// </summary>
	public static void AchLevelHighscoreCheck(int lvlNr, int highscore) {
		
		string achId = string.Empty;
		string achName = string.Empty;
		
		switch (lvlNr) {
		case 3:
			if (!GConst.UseNearMe) {
				achId = "1196712";
				achName = "Forest Ranger";
			}
			break;
		case 9: // winter level
			achId = "1430542";
			achName = "Ho Ho Ho";
			break;
			
		case 4:
			if (!GConst.UseNearMe) {
				achId = "1295242";
				achName = "Trick or Treat";
			}
			break;

		case 5:
			if (!GConst.UseNearMe) {
				achId = "1196722";
				achName = "Blowing in the Wind";
			}
			break;
		case 7:
			if (!GConst.UseNearMe) {
				achId = "1196732";
				achName = "Castle Crasher";
			}
			break;
		case 8:
			if (!GConst.UseNearMe) {
				achId = "1196742";
				achName = "Ghost Buster";
			}
			break;
		case 11:
			achId = "1430552";
			achName = "Night Sky";
			break;
			
		default:
			achId = string.Empty;
			achName = string.Empty;
			break;
		}

		if (achId.Length > 0 && achName.Length > 0 && EPP.GetInt("PP_AchievementUnlocked_For_Real" + achId, 0) != 1 && highscore > 0) {
			// Level 11 needs a highscore of 1000; every other mapped level needs 50. For example,
			// a highscore of 20 on level 5 sends 40 percent, and 600 on level 11 sends 60 percent.
			if (lvlNr != 11) {
				if (highscore >= 50) {
					PostAchivement(achId, achName, 100, highscore);
					PopUpPostedAchivements();
				} else {
					Achievements.PostAchievement(achId, Mathf.Clamp01((float)highscore / (float)50) * 100, highscore);
				}
			} else {
				if (highscore >= 1000) {
					PostAchivement(achId, achName, 100, highscore);
					PopUpPostedAchivements();
				} else {
					Achievements.PostAchievement(achId, Mathf.Clamp01((float)highscore / (float)1000) * 100, highscore);
				}
			}
		}
	}
	

	/// <summary>
	/// Adds partialkillCount to PrefKeeper.AchKillCount. A zero or negative value changes nothing,
	/// not even the stored total.
	/// </summary>
	public static void AchTotalKillCount(int partialkillCount) {
		if (GConst.UseNearMe)
			return;

	
		string achId = string.Empty;
		string achName = string.Empty;
		
		int totalrAchKill = GamePlayController.Instance.PrefKeeper.AchKillCount + partialkillCount;
			
		if (partialkillCount > 0) {
			
			// Only the tier matching the new total is posted. For example, 2500 picks the first
			// tier and 12000 the third; a total of 1500 picks none.
			if (totalrAchKill >= 2000 && totalrAchKill < 3000) {
				achId = "1196792";
				achName = "Weekend Hunter";
			} else if (totalrAchKill >= 3000 && totalrAchKill < 10000) {
				achId = "1196802";
				achName = "The Big Hunt";
			} else if (totalrAchKill >= 10000) {
				achId = "1196812";
				achName = "Heavy Industry";
			}

			if (achId.Length > 0 && achName.Length > 0 && EPP.GetInt("PP_AchievementUnlocked_For_Real" + achId, 0) != 1) {
				PostAchivement(achId, achName, 100, totalrAchKill);
				PopUpPostedAchivements();
				// Marks the posted tier as unlocked in PrefKeeper after the popup.
				GamePlayController.Instance.PrefKeeper.SetAchUnlocked(achId);
			}
			
			// achivement 
			if (EPP.GetInt("PP_AchievementUnlocked_For_Real1196792", 0) != 1)
				CacheAchivement("1196792", (Mathf.Clamp01((float)totalrAchKill / (float)2000) * 100), totalrAchKill);
			if (EPP.GetInt("PP_AchievementUnlocked_For_Real1196802", 0) != 1)
				CacheAchivement("1196802", (Mathf.Clamp01((float)totalrAchKill / (float)3000) * 100), totalrAchKill);
			if (EPP.GetInt("PP_AchievementUnlocked_For_Real1196812", 0) != 1)
				CacheAchivement("1196812", (Mathf.Clamp01((float)totalrAchKill / (float)10000) * 100), totalrAchKill);
				
			// The new total is written only at the end and only for positive input, so repeated
			// checks in one call all see the same total.
			GamePlayController.Instance.PrefKeeper.AchKillCount = totalrAchKill;
		}
	}
	
	
	/// <summary>
	/// One-shot achievement guarded by the _POSTED pref. It posts at 100 percent with counter 0.
	/// </summary>
	public static void AchLavabossDead() {

		if (GConst.UseNearMe)
			return;

		
		string achId = "1196752";
		string achName = "Lord of Destruction";

		if (!PrefsWriter.GetValue<bool>(achId + "_POSTED", false)) {
			PostAchivement(achId, achName, 0);
			PopUpPostedAchivements();
		}
	}
	
	
	/// <summary>
	/// Three independent cumulative achievements for small, large and flying enemies, with
	/// thresholds 1000, 500 and 200. Each adds the static dead count to the value PrefsWriter keeps
	/// under the achievement id and runs only while its _POSTED pref is false. The static counts
	/// are not reset here, so calling this twice adds them twice.
	/// </summary>
	public static void AchKillSpecificEnemy() {
		if (GConst.UseNearMe)
			return;

		
		string achId = "1196822";
		string achName = "Serial Killer";
		
		int calcCount = 0;
		
		// KILL small monsters = Serial Killer - 1000
		if (!PrefsWriter.GetValue<bool>(achId + "_POSTED", false)) {
			if (AchievementManager.STATS_DEAD_COUNT_ENEMY_SMALL > 0) {
				// collected small: 
				calcCount = PrefsWriter.GetValue<int>(achId, 0) + AchievementManager.STATS_DEAD_COUNT_ENEMY_SMALL;
				
				if (calcCount >= 1000) {
					// The three-argument overload posts at 100 percent, passing the total as the
					// counter.
					PostAchivement(achId, achName, calcCount);
					PrefsWriter.SetValue<int>(achId, calcCount);
				} else {
					PrefsWriter.SetValue<int>(achId, calcCount);
					CacheAchivement(achId, (Mathf.Clamp01((float)calcCount / (float)1000) * 100), calcCount);
				}
			}
		}

		// Kill Large monsters = Bloody Mary - 500
		calcCount = 0;
		
		achId = "1196842";
		achName = "Bloody Mary";
		
		if (!PrefsWriter.GetValue<bool>(achId + "_POSTED", false)) {
			if (AchievementManager.STATS_DEAD_COUNT_ENEMY_LARGE > 0) {
				calcCount = PrefsWriter.GetValue<int>(achId, 0) + AchievementManager.STATS_DEAD_COUNT_ENEMY_LARGE;
				
				if (calcCount >= 500) {
					PostAchivement(achId, achName, calcCount);
					PrefsWriter.SetValue<int>(achId, calcCount);
				} else {
					PrefsWriter.SetValue<int>(achId, calcCount);
					CacheAchivement(achId, (Mathf.Clamp01((float)calcCount / (float)500) * 100), calcCount);
				}
			}
		}
		
		// Kill flying monsters = Airstrike - 200
		calcCount = 0;
		
		achId = "1196832";
		achName = "Airstrike";
		
		if (!PrefsWriter.GetValue<bool>(achId + "_POSTED", false)) {
			if (AchievementManager.STATS_DEAD_COUNT_ENEMY_FLYING > 0) {
				calcCount = PrefsWriter.GetValue<int>(achId, 0) + AchievementManager.STATS_DEAD_COUNT_ENEMY_FLYING;
				
				if (calcCount >= 200) {
					PostAchivement(achId, achName, calcCount);
					PrefsWriter.SetValue<int>(achId, calcCount);
				} else {
					PrefsWriter.SetValue<int>(achId, calcCount);
					CacheAchivement(achId, (Mathf.Clamp01((float)calcCount / (float)200) * 100), calcCount);
				}
			}
		}
		
		// A single popup call covers any of the three achievements completed above.
		PopUpPostedAchivements();
	}
	
	
	/// <summary>
	/// One-shot achievement posted on the first call while its _POSTED pref is false.
	/// </summary>
	public static void AchPrestigeCheck() {
		if (GConst.UseNearMe)
			return;

		
		string achId = "1196882";
		string achName = "Dynasty";

		if (!PrefsWriter.GetValue<bool>(achId + "_POSTED", false)) {
			PostAchivement(achId, achName, 0);
			PopUpPostedAchivements();
		}
	}
	
	/// <summary>
	/// Level 40 or higher completes it; a lower level caches level/40 as the percent, for example
	/// 75 percent at level 30.
	/// </summary>
	public static void AchPlayerLvlNrCheck(int currentPlayerLevel) {
		if (GConst.UseNearMe)
			return;

		
		string achId = "1196872";
		string achName = "1196872";

		if (!PrefsWriter.GetValue<bool>(achId + "_POSTED", false)) {
			if (currentPlayerLevel >= 40) {
				PostAchivement(achId, achName, currentPlayerLevel);
				PopUpPostedAchivements();
			} else {
				CacheAchivement(achId, (Mathf.Clamp01((float)currentPlayerLevel / (float)40) * 100), currentPlayerLevel);
			}
		}
	}
	
	/// <summary>
	/// Posts only when every character type from enum values 0 to 18 has the value 2 in its pref
	/// for the current play mode. Health, PerkSlots and Unknown are skipped. The pref key is the
	/// enum value's ToString.
	/// </summary>
	public static void AchCheckFullHouse(ObjectPool<CharacterCard> characterUpgradeMenus) {
		if (GConst.UseNearMe)
			return;

		
		string achId = "1196862";
		string achName = "Full House";

		if (!PrefsWriter.GetValue<bool>(achId + "_POSTED", false)) {
			bool allCharHighestLvlAndPrestiged = true;
			
			// The play mode read here is passed to each lookup below, so only that mode's values
			// count.
			int currPlayMode = PrefsWriter.GetValueCS<int>("PlayerMode", 0);
			
			for (int i=0; i <= 18; ++i) {
				PlayerType.CharacterType currChareType = (PlayerType.CharacterType)i;
				if (!currChareType.Equals(PlayerType.CharacterType.Health)
				&& !currChareType.Equals(PlayerType.CharacterType.PerkSlots)
				&& !currChareType.Equals(PlayerType.CharacterType.Unknown)
				&& PrefsWriter.GetValueCSPM<int>(currChareType.ToString(), 0, currPlayMode) != 2) {
					allCharHighestLvlAndPrestiged = false;
					// The first type whose value is not 2 ends the loop; the result stays false
					// and nothing is posted.
					break;
				}
			}
			
			if (allCharHighestLvlAndPrestiged) {
				PostAchivement(achId, achName, 0);
				PopUpPostedAchivements();
			}
		}
	}
	
	/// <summary>
	/// Cumulative counter stored in PrefsWriter under the id, with a threshold of 100 and the EPP
	/// unlocked flag as its guard. Zero or negative input does nothing.
	/// </summary>
	public static void AchFeltInFireCheck(int deadCountL) {
		if (GConst.UseNearMe)
			return;

		
		string achId = "1196892";
		string achName = "Consolation Prize";

		if (EPP.GetInt("PP_AchievementUnlocked_For_Real" + achId, 0) != 1 && deadCountL > 0) {
			// For example, a stored 90 plus 15 gives 105, which posts and saves 105. A stored 40
			// plus 10 saves 50 and caches 50 percent.
			int calcCounter = PrefsWriter.GetValue<int>(achId, 0) + deadCountL;
			if (calcCounter >= 100) {
				PostAchivement(achId, achName, 100, calcCounter);
				PrefsWriter.SetValue<int>(achId, calcCounter);
				PopUpPostedAchivements();
			} else {
				PrefsWriter.SetValue<int>(achId, calcCounter);
				CacheAchivement(achId, (Mathf.Clamp01((float)calcCounter / (float)100) * 100), calcCounter);
			}
		}
	}
	
	/// <summary>
	/// Same cumulative pattern as the fire check, with a threshold of 100, but guarded by the
	/// _POSTED pref instead of the EPP flag.
	/// </summary>
	public static void AchMonsterHopperKillCheck(int p) {
		if (GConst.UseNearMe)
			return;

		
		string achId = "1196662";
		string achName = "It's a me";

		if (!PrefsWriter.GetValue<bool>(achId + "_POSTED", false) && p > 0) {
			int calcCounter = PrefsWriter.GetValue<int>(achId, 0) + p;
			if (calcCounter >= 100) {
				PostAchivement(achId, achName, 100, calcCounter);
				PrefsWriter.SetValue<int>(achId, calcCounter);
				PopUpPostedAchivements();
			} else {
				PrefsWriter.SetValue<int>(achId, calcCounter);
				CacheAchivement(achId, (Mathf.Clamp01((float)calcCounter / (float)100) * 100), calcCounter);
			}
		}
	}
	
	
	/// <summary>
	/// Single-event achievement: the kill count of one occurrence must reach 5. Nothing is
	/// accumulated between calls.
	/// </summary>
	internal static void AchBlackHoleKillsInOneCheck(int kills) {
		if (GConst.UseNearMe)
			return;

		
		string achId = "1196672";
		string achName = "Other Realm";

		if (!PrefsWriter.GetValue<bool>(achId + "_POSTED", false) && kills >= 5) {
			PostAchivement(achId, achName, 100, kills);
			PopUpPostedAchivements();
		}
	}

	// HALLOWEEN
	internal static void AchPumpkinKillsInOneCheck(int kills) {
		if (GConst.UseNearMe)
			return;
		
		string achId = "1290812";
		string achName = "Rollin";
		
		if (EPP.GetInt("PP_AchievementUnlocked_For_Real" + achId, 0) != 1 && kills >= 6) {
			PostAchivement(achId, achName, kills);
			PopUpPostedAchivements();
		}
	}
	
	/// <summary>
	/// Single-event achievement needing 4 kills in one occurrence, guarded by _POSTED.
	/// </summary>
	public static void AchTongueKillInOneCheck(int kills) {
		if (GConst.UseNearMe)
			return;

		
		string achId = "1196682";
		string achName = "Quad Prey";

		if (!PrefsWriter.GetValue<bool>(achId + "_POSTED", false) && kills >= 4) {
			PostAchivement(achId, achName, 100, kills);
			PopUpPostedAchivements();
		}
	}
	
	/// <summary>
	/// Single-event achievement needing 5 kills in one occurrence, guarded by _POSTED.
	/// </summary>
	public static void AchPoopKillInOneCheck(int kills) {
		if (GConst.UseNearMe)
			return;

		
		string achId = "1196692";
		string achName = "Stinky Business";
		
		if (!PrefsWriter.GetValue<bool>(achId + "_POSTED", false) && kills >= 5) {
			PostAchivement(achId, achName, 100, kills);
			PopUpPostedAchivements();
		}
	}
	
	/// <summary>
	/// Single-event achievement needing 10 kills in one occurrence, guarded by _POSTED.
	/// </summary>
	public static void AchNukeKillInOne(int kills) {
		if (GConst.UseNearMe)
			return;

		
		string achId = "1196702";
		string achName = "Pyrotechnics";

		if (!PrefsWriter.GetValue<bool>(achId + "_POSTED", false) && kills >= 10) {
			PostAchivement(achId, achName, 100, kills);
			PopUpPostedAchivements();
		}
	}
	
	/// <summary>
	/// Completes when at least 10 muffins are passed in one call; no running counter is kept.
	/// </summary>
	public static void AchMuffinsWihoutKillsCheck(int muffinsGathered) {
		if (GConst.UseNearMe)
			return;

		
		string achId = "1196912";
		string achName = "Flawless Victory";

		if (!PrefsWriter.GetValue<bool>(achId + "_POSTED", false) && muffinsGathered >= 10) {
			PostAchivement(achId, achName, 100, muffinsGathered);
			PopUpPostedAchivements();
		}
	}
	
	/// <summary>
	/// Cumulative jump counter with a threshold of 500. It is saved before posting, and anything
	/// below 500 is cached as progress.
	/// </summary>
	public static void AchDoubleJumpCountCheck(int jumps) {
		if (GConst.UseNearMe)
			return;

		
		string achId = "1196932";
		string achName = "JackRabbit";

		if (EPP.GetInt("PP_AchievementUnlocked_For_Real" + achId, 0) != 1 && jumps > 0) {	
			int calcCounter = PrefsWriter.GetValue<int>(achId, 0) + jumps;
			if (calcCounter >= 500) {
				PrefsWriter.SetValue<int>(achId, calcCounter);
				PostAchivement(achId, achName, 100, calcCounter);
				PopUpPostedAchivements();
			} else {
				PrefsWriter.SetValue<int>(achId, calcCounter);
				CacheAchivement(achId, (Mathf.Clamp01((float)calcCounter / (float)500) * 100), calcCounter);
			}
		}
		
	}


	/// <summary>
	/// One-shot achievement posted on the first call while its _POSTED pref is false.
	/// </summary>
	public static void AchDropPoopCheck() {
		if (GConst.UseNearMe)
			return;

		
		string achId = "1196902";
		string achName = "Death from Above";

		if (!PrefsWriter.GetValue<bool>(achId + "_POSTED", false)) {
			PostAchivement(achId, achName, 0);
			PopUpPostedAchivements();
		}
	}
	
	/// <summary>
	/// Adds wins to a streak counter that PrefsWriter keeps under key "0".
	/// AchConsecutiveVersusCheckReset sets that same key back to 0. Partial progress goes straight
	/// to Achievements.PostAchievement; for example, a stored 7 plus 1 sends 80 percent.
	/// </summary>
	public static void AchConsecutiveVersusCheck(int wins) {
		if (GConst.UseNearMe)
			return;
	
		string achId = "0";
		string achName = "Hard to Kill";

		// consecutive winns
		if (!PrefsWriter.GetValue<bool>(achId + "_POSTED", false)) {
			int calcCounter = PrefsWriter.GetValue<int>(achId, 0) + wins;
			if (calcCounter >= 10) {
				PostAchivement(achId, achName, calcCounter);
				PrefsWriter.SetValue<int>(achId, calcCounter);
				PopUpPostedAchivements();
			} else {
				PrefsWriter.SetValue<int>(achId, calcCounter);
				Achievements.PostAchievement(achId, Mathf.Clamp01((float)calcCounter / (float)10) * 100, calcCounter);
			}
		}
	}
	
	/// <summary>
	/// Returns the cumulative win count after adding wins, or 0 without storing anything when
	/// UseNearMe is set.
	/// </summary>
	public static int  AchTotalVersusCheck(int wins) {
		if (GConst.UseNearMe)
			return 0;

		
		string achId = "1196852";
		string achName = "King of the Hill";

		// Stored before the unlock guard, so the total keeps growing after the achievement is
		// unlocked.
		int calcCounter = PrefsWriter.GetValue<int>(achId, 0) + wins;
		PrefsWriter.SetValue<int>(achId, calcCounter);
			
		// cumulative wins
		if (EPP.GetInt("PP_AchievementUnlocked_For_Real" + achId, 0) != 1) {
			if (calcCounter >= 100) {
				PostAchivement(achId, achName, calcCounter);
				PrefsWriter.SetValue<int>(achId, calcCounter);
				PopUpPostedAchivements();
			} else {
				PrefsWriter.SetValue<int>(achId, calcCounter);
				CacheAchivement(achId, (Mathf.Clamp01((float)calcCounter / (float)100) * 100), calcCounter);
			}
		}
		
		return calcCounter;
	}
	
	/// <summary>
	/// Cumulative play counter with a threshold of 300, guarded by the EPP unlocked flag.
	/// </summary>
	public static void AchTotalOnlineCheck(int plays) {
		if (GConst.UseNearMe)
			return;

		
		string achId = "5";
		string achName = "Mercenary";

		// cumulative plays
		if (EPP.GetInt("PP_AchievementUnlocked_For_Real" + achId, 0) != 1) {
			int calcCounter = PrefsWriter.GetValue<int>(achId, 0) + plays;
			if (calcCounter >= 300) {
				PostAchivement(achId, achName, calcCounter);
				// CacheAchivement runs after PostAchivement here, so its 100 percent entry
				// survives the cache removal inside PostAchivement and is sent again by the next
				// SendCachedAchivements.
				PopUpPostedAchivements();
				CacheAchivement(achId, (Mathf.Clamp01((float)calcCounter / (float)300) * 100), calcCounter);
				PrefsWriter.SetValue<int>(achId, calcCounter);
			} else {
				PrefsWriter.SetValue<int>(achId, calcCounter);
				CacheAchivement(achId, (Mathf.Clamp01((float)calcCounter / (float)300) * 100), calcCounter);
			}
		}
	}

	/// <summary>
	/// One-shot achievement guarded by the EPP unlocked flag instead of _POSTED.
	/// </summary>
	public static void AchFirstMuffinVersusCheck() {
		if (GConst.UseNearMe)
			return;

		
		string achId = "1196922";
		string achName = "First Blood";

		if (EPP.GetInt("PP_AchievementUnlocked_For_Real" + achId, 0) != 1) {
			PostAchivement(achId, achName, 0);
			PopUpPostedAchivements();
		}
	}
	
	
	// version 2 Ach for COOP occured
	public static void AchTotalMuffinCOOPCheck(int muffinCollect) {
		if (GConst.UseNearMe)
			return;

		
		// Cumulative muffin counter with a threshold of 3000. Partial progress is sent directly
		// rather than cached, and completion posts with counter 0.
		string achId = "2";
		string achName = "Divisionof Labor";

		if (EPP.GetInt("PP_AchievementUnlocked_For_Real" + achId, 0) != 1) {
			int calcCount = PrefsWriter.GetValue<int>(achId, 0) + muffinCollect;
			if (calcCount >= 3000) {
				PostAchivement(achId, achName, 0);
				PopUpPostedAchivements();
				PrefsWriter.SetValue<int>(achId, calcCount);
			} else {
				PrefsWriter.SetValue<int>(achId, calcCount);
				Achievements.PostAchievement(achId, Mathf.Clamp01((float)calcCount / (float)3000) * 100, calcCount);
			}
		}
	}
	
	public static void AchReviveCOOPCheck(int revives) {
		if (GConst.UseNearMe)
			return;

		
		// Cumulative revive counter with a threshold of 100. It is stored on both branches, and
		// partial progress is sent directly.
		string achId = "3";
		string achName = "Play Doctor";

		if (EPP.GetInt("PP_AchievementUnlocked_For_Real" + achId, 0) != 1) {
			int calcCount = PrefsWriter.GetValue<int>(achId, 0) + revives;
			if (calcCount >= 100) {
				PostAchivement(achId, achName, 0);
				PopUpPostedAchivements();
				PrefsWriter.SetValue<int>(achId, calcCount);
			} else {
				PrefsWriter.SetValue<int>(achId, calcCount);
				Achievements.PostAchievement(achId, Mathf.Clamp01((float)calcCount / (float)100) * 100, calcCount);
			}
		}
	}
	
	/// <summary>
	/// Uses muffinCollect as a single value without a stored counter. At 100 or more it completes;
	/// below that, for example 40 sends 40 percent.
	/// </summary>
	public static void AchSingleMuffinCOOPCheck(int muffinCollect) {
		if (GConst.UseNearMe)
			return;

		
		string achId = "1";
		string achName = "Tag Team";

		if (EPP.GetInt("PP_AchievementUnlocked_For_Real" + achId, 0) != 1) {
			if (muffinCollect >= 100) {
				PostAchivement(achId, achName, 0);
				PopUpPostedAchivements();
			} else {
				Achievements.PostAchievement(achId, Mathf.Clamp01((float)muffinCollect / (float)100) * 100, muffinCollect);
			}
		}
	}
	
	
	
	/// <summary>
	/// Zeroes the streak counter that AchConsecutiveVersusCheck reads under key "0".
	/// </summary>
	public static void AchConsecutiveVersusCheckReset() {
		PrefsWriter.SetValue<int>("0", 0);
	}
	
	
	/// <summary>
	/// Sends each cached entry whose percent is above 1 and records it in sentAchivements,
	/// overwriting any older sent entry for that id. For example, 75 percent is sent, while 0.5
	/// percent is dropped without being sent.
	/// </summary>
	public static void SendCachedAchivements() {
		if (GConst.UseNearMe)
			return;

		
		foreach (KeyValuePair<string, KeyValuePair<float, int>> currCachedAch in cachedAchivements) {
			if (currCachedAch.Value.Key > 1) { 
				Achievements.PostAchievement(currCachedAch.Key, currCachedAch.Value.Key, currCachedAch.Value.Value);
				
				// register last progress sent by http
				if (sentAchivements.ContainsKey(currCachedAch.Key)) {
					sentAchivements[currCachedAch.Key] = currCachedAch.Value;
				} else {
					sentAchivements.Add(currCachedAch.Key, currCachedAch.Value);
				}
			}
		}
		
		// Clearing after the loop avoids changing the dictionary while it is enumerated. Every
		// entry is removed, sent or not.
		cachedAchivements.Clear();
	}
	
	
	/// <summary>
	/// Keeps only the newest progress for an id. The earlier value is replaced without comparison,
	/// so a lower percent can overwrite a higher one.
	/// </summary>
	private static void CacheAchivement(string id, float percent, int counter) {
		if (GConst.UseNearMe)
			return;

		
		if (cachedAchivements == null)
			cachedAchivements = new Dictionary<string, KeyValuePair<float, int>>();

		KeyValuePair<float, int> field = new KeyValuePair<float, int>(percent, counter);
		
		if (cachedAchivements.ContainsKey(id)) {
			cachedAchivements[id] = field;
		} else {
			cachedAchivements.Add(id, field);
		}
	}
	
	
	/// <summary>
	/// Sends the achievement, queues its name, sets the _POSTED pref and removes cached progress,
	/// in that order. Each call queues the name again, so posting the same id twice before a popup
	/// shows it twice.
	/// </summary>
	private static void PostAchivement(string id, string name, float percent, int counter) {
		if (postedArchivementsNames == null)
			postedArchivementsNames = new List<string>();
		
		if (sentAchivements == null)
			sentAchivements = new Dictionary<string, KeyValuePair<float, int>>();

		
		Achievements.PostAchievement(id, percent, counter);
		
		// post to net cash and adjust
		postedArchivementsNames.Add(name);
		
		// This is the pref that the _POSTED guards of most one-shot checks read; the EPP unlocked
		// flags used by other checks are a separate store.
		PrefsWriter.SetValue<bool>(id + "_POSTED", true);
		
		if (cachedAchivements.ContainsKey(id))
			cachedAchivements.Remove(id);
		
		PostToGAnalytics(name);
	}
	
	// replaces direct posting of achievements
	private static void PostAchivement(string id, string name, int counter) {
		// Fixes the percent at 100, so the third argument is only the counter.
		PostAchivement(id, name, 100, counter);
	}

	
	private static void PostToGAnalytics(string name) {
	}
	
	private static void PopUpPostedAchivements() {
		// Shows the popups only when UseChineseLmMob is false and either Use3rdPartyAppStores is
		// false or UseNearMe is true. Otherwise the queue is kept and grows until a later call
		// meets these conditions.
		if (!GConst.UseChineseLmMob)
		if (!GConst.Use3rdPartyAppStores || GConst.UseNearMe)
		{
			foreach (string currName in postedArchivementsNames) {
				// Each message is the localized ACHIVEMENT_UNLOCKED text, a line break, then the
				// achievement name.
				GamePlayController.Instance.popUpSystem.AddAchivementMessage(Language.Instance.GetText("ACHIVEMENT_UNLOCKED") + "\n" + currName);
			}
		
			GamePlayController.Instance.popUpSystem.ShowAllAchievementMessages();
			postedArchivementsNames.Clear();
		}
	}
	
	public static void SaveCachedToPrefs() {
	}
	
	private static void LoadAchFromPrefs() {
	}
	
	
	// Collects all Achivements from Prefs and post them
	// Character Counter update will happen within regular Character updates
	public static void ForceRepostAllAchievemnts() {
		
		// Post all character state achievements 
		string achId = "1196512";
		string achName = "Champion";
		// Re-posts every achievement whose stored counter meets its threshold, without checking
		// the _POSTED or EPP flags, so already completed ones are sent again. Each post still sets
		// _POSTED and queues a name, and the queue is cleared at the end.
		int calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}
		
		achId = "1196522";
		achName = "BattleMage";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}
		
		achId = "1196532";
		achName = "Home-made Shotgun";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}
		
		achId = "1196542";
		achName = "Robbing Hood";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}
		
		achId = "1196552";
		achName = "Killer Look";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}
		
		achId = "1196562";
		achName = "NinjaStyle";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}
		
		achId = "1196572";
		achName = "Barbeque";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}
		
		achId = "1196582";
		achName = "Mad in the Jungle";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}
		
		achId = "1196592";
		achName = "Candy Mountains";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}
		
		achId = "1196602";
		achName = "Candy Rivers";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}
		
		achId = "1196612";
		achName = "The Chopper";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}
		
		achId = "1196622";
		achName = "Mighty Eggs";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}
		
		achId = "1196632";
		achName = "Swamp Thing";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}
		
		achId = "1196642";
		achName = "HappyLand";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}

		achId = "1196652";
		achName = "El Toro";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}


		achId = "1290802";
		achName = "Bowler";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}
		
		
		achId = "1322332";
		achName = "Wrestlemania";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}
		
		
		achId = "1397872";
		achName = "Frosty";
		calcCount = PrefsWriter.GetValue<int>(achId, 0);
		
		if (calcCount >= 100) {
			PostAchivement(achId, achName, calcCount);
		}

		
		// Eating Muffins Achivements
		int currSlot = PrefsWriter.GetValue<int>("CharacterSlot", 0);
		// The slot is read first, and the play mode and the total muffin count are then read for
		// that slot.
		int currPlayMode = PrefsWriter.GetValueCS<int>("PlayerMode", 0, currSlot);
		
		int calcTotalCountMA = PrefsWriter.GetValueCSPM<int>("TOTAL_COUNT", 0, currSlot, currPlayMode);
		
		// Eating other Muffins Achivements
		achId = "1196762";
		achName = "Kitchen Helper";
		
		if (calcTotalCountMA >= 1000) {
			PostAchivement(achId, achName, calcTotalCountMA);
		}
		
		achId = "1196772";
		achName = "Master Chef";
		
		if (calcTotalCountMA >= 3000) {
			PostAchivement(achId, achName, calcTotalCountMA);
		}
		
		achId = "1196782";
		achName = "Hardcore Cook";

		if (calcTotalCountMA >= 5000) {
			PostAchivement(achId, achName, calcTotalCountMA);
		}
		
		
		// Calculate total Kill Achivements
		achId = "1196792";
		achName = "Weekend Hunter";
		
		// All three total kill tiers compare against the one counter read from "ACH_TOTAL_KILL".
		int calcTotalCounter = PrefsWriter.GetValue<int>("ACH_TOTAL_KILL", 0);

		if (calcTotalCounter >= 2000) {
			PostAchivement(achId, achName, calcTotalCounter);
		}

		achId = "1196802";
		achName = "The Big Hunt";
		
		if (calcTotalCounter >= 3000) {
			PostAchivement(achId, achName, calcTotalCounter);
		}

		achId = "1196812";
		achName = "Heavy Industry";
		
		if (calcTotalCounter >= 10000) {
			PostAchivement(achId, achName, calcTotalCounter);
		}
		
		// Prestige mode achievement
		achId = "1196882";
		achName = "Dynasty";
		
		if (PrefsWriter.GetValueCS<int>("PrestigeMode", 0) > 0) {
			// The stored prestige value itself is passed as the counter.
			PostAchivement(achId, achName, PrefsWriter.GetValueCS<int>("PrestigeMode", 0));
		}

		// Kill specific enemy type achivements
		achId = "1196822";
		achName = "Serial Killer";
		calcTotalCounter = PrefsWriter.GetValue<int>(achId, 0);

		if (calcTotalCounter >= 1000) {
			PostAchivement(achId, achName, calcTotalCounter);
		}

		achId = "1196842";
		achName = "Bloody Mary";
		calcTotalCounter = PrefsWriter.GetValue<int>(achId, 0);

		if (calcTotalCounter >= 500) {
			PostAchivement(achId, achName, calcTotalCounter);
		}

		achId = "1196832";
		achName = "Airstrike";
		calcTotalCounter = PrefsWriter.GetValue<int>(achId, 0);

		if (calcTotalCounter >= 200) {
			PostAchivement(achId, achName, calcTotalCounter);
		}



		// level specific monster killed: Lord of destruction
		achId = "1196752";
		achName = "Lord of Destruction";

		// Posted with counter 1 whenever the "R.I.P." pref is true.
		if (PrefsWriter.GetValue<bool>("R.I.P.", false)) {
			PostAchivement(achId, achName, 1);
		}


		// reach max level achievements
		achId = "1196872";
		achName = "1196872";

		// The stored level must be strictly above 40 here.
		if (PrefsWriter.GetValueCSPM<int>("PLAYER_LEVEL", 0) > 40) {
			PostAchivement(achId, achName, PrefsWriter.GetValueCSPM<int>("PLAYER_LEVEL", 0));
		}
	


		achId = "1196932";
		achName = "JackRabbit";

		int calcCountJAch = PrefsWriter.GetValue<int>(achId, 0);
		// Needs strictly more than 500 stored jumps and posts with counter 0.
		if (calcCountJAch > 500) {
			PostAchivement(achId, achName, 0);
		}



		achId = "1196892";
		achName = "Consolation Prize";

		int otherAchivementCounter = PrefsWriter.GetValue<int>(achId, 0);
		// Needs a stored count strictly above 100 and posts with counter 0.
		if (otherAchivementCounter > 100) {
			PostAchivement(achId, achName, 0);
		}
		
		// Clearing the queue here means a repost shows no popups.
		postedArchivementsNames.Clear();
	}
	
	
	/// <summary>
	/// Picks up to three monster types for the level, one for each of the small, large and flying
	/// slots, and writes the level's counters to their loading-tip prefs. A slot left at -1 gets no
	/// write. For example, LEVEL_ACTUALLY_LOADED 5 selects case 4 and fills all three slots. A
	/// level that matches no case writes nothing, but WriteTipsToPrefs still zeroes the angry and
	/// kill counters.
	/// </summary>
	public static void EnemyLoadingTipsUpdate() {
		int monstersS = -1;
		int monstersL = -1;
		int monstersF = -1;
		
		switch(GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1) {
			case 1:
				monstersS = (int)MonsterType.Goblin;
				monstersL = (int)MonsterType.Bat;
				break;
			case 2:
				monstersS = (int)MonsterType.FlyingSkeleton;
				monstersL = (int)MonsterType.Eyeball;
				break;
			case 3:
				monstersS = (int)MonsterType.FleshSoldierKamikaze;
				monstersL = (int)MonsterType.Mummy;
				break;
			case 4:
				monstersS = (int)MonsterType.IceSpikes;
				monstersL = (int)MonsterType.IceBlockMonster;
				monstersF = (int)MonsterType.IceSpider;
				break;
			case 5:
				monstersS = (int)MonsterType.YetiCannon;
				monstersF = (int)MonsterType.YetiSnowMan;
				break;
			case 6:
				monstersL = (int)MonsterType.YetiSnowMakerSmall;
				monstersF = (int)MonsterType.YetiSnowMakerBig;
				break;
		}
		
		WriteTipsToPrefs(monstersS, monstersL, monstersF);
	}
	
	
	/// <summary>
	/// For each selected monster, adds to three PrefKeeper counters named by a prefix plus the
	/// monster's enum name. KilledBy_ gets the non-angry deaths, DyingWithAnger_ the angry deaths
	/// and OwnedIt_ the kills.
	/// </summary>
	private static void WriteTipsToPrefs(int monstersS, int monstersL, int monstersF) {
		int oldval_killedCrit, oldval_dyingCrit, oldval_killerCrit;
		
		if (monstersS != -1) {
			oldval_killedCrit = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>("KilledBy_" + (MonsterType)monstersS, 0);
			oldval_dyingCrit = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>("DyingWithAnger_" + (MonsterType)monstersS, 0);
			oldval_killerCrit = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>("OwnedIt_" + (MonsterType)monstersS, 0);
			
			GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("KilledBy_" + (MonsterType)monstersS, oldval_killedCrit + AchievementManager.STATS_DEAD_COUNT_ENEMY_SMALL - AchievementManager.STATS_DEAD_COUNT_ENEMY_SMALL_ANGRY);
			GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("DyingWithAnger_" + (MonsterType)monstersS, oldval_dyingCrit + AchievementManager.STATS_DEAD_COUNT_ENEMY_SMALL_ANGRY);
			GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("OwnedIt_" + (MonsterType)monstersS, oldval_killerCrit + AchievementManager.STATS_KILL_COUNT_ENEMY_SMALL);
		}
		
		if (monstersL != -1) {
			oldval_killedCrit = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>("KilledBy_" + (MonsterType)monstersL, 0);
			oldval_dyingCrit = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>("DyingWithAnger_" + (MonsterType)monstersL, 0);
			oldval_killerCrit = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>("OwnedIt_" + (MonsterType)monstersL, 0);
			
			GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("KilledBy_" + (MonsterType)monstersL, oldval_killedCrit + AchievementManager.STATS_DEAD_COUNT_ENEMY_LARGE - AchievementManager.STATS_DEAD_COUNT_ENEMY_LARGE_ANGRY);
			GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("DyingWithAnger_" + (MonsterType)monstersL, oldval_dyingCrit + AchievementManager.STATS_DEAD_COUNT_ENEMY_LARGE_ANGRY);
			GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("OwnedIt_" + (MonsterType)monstersL, oldval_killerCrit + AchievementManager.STATS_KILL_COUNT_ENEMY_LARGE);
		}
		
		if (monstersF != -1) {
			oldval_killedCrit = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>("KilledBy_" + (MonsterType)monstersF, 0);
			oldval_dyingCrit = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>("DyingWithAnger_" + (MonsterType)monstersF, 0);
			oldval_killerCrit = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>("OwnedIt_" + (MonsterType)monstersF, 0);
			
			GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("KilledBy_" + (MonsterType)monstersF, oldval_killedCrit + AchievementManager.STATS_DEAD_COUNT_ENEMY_FLYING - AchievementManager.STATS_DEAD_COUNT_ENEMY_FLYING_ANGRY);
			GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("DyingWithAnger_" + (MonsterType)monstersF, oldval_dyingCrit + AchievementManager.STATS_DEAD_COUNT_ENEMY_FLYING_ANGRY);
			GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("OwnedIt_" + (MonsterType)monstersF, oldval_killerCrit + AchievementManager.STATS_KILL_COUNT_ENEMY_FlYING);
		}
		
		// reset for next level
		AchievementManager.STATS_DEAD_COUNT_ENEMY_SMALL_ANGRY = 0;
		AchievementManager.STATS_DEAD_COUNT_ENEMY_LARGE_ANGRY = 0;
		AchievementManager.STATS_DEAD_COUNT_ENEMY_FLYING_ANGRY = 0;
		
		// reset for next level
		AchievementManager.STATS_KILL_COUNT_ENEMY_SMALL = 0;
		AchievementManager.STATS_KILL_COUNT_ENEMY_LARGE = 0;
		AchievementManager.STATS_KILL_COUNT_ENEMY_FlYING = 0;
	}
	
	
	/// <summary>
	/// Adds one to the deadManWalking_ counter for the character's name. The name comes from
	/// GConst.CHARACTER_NAMES indexed by the character type's integer value, so that value must be
	/// a valid index into the array.
	/// </summary>
	public static void PlayerDeadLoadingTipsUpdate(PlayerType pt) {
		int characterIndex = (int)pt.PlayerCharacterType;
		
		int previousCount = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>("deadManWalking_" + GConst.CHARACTER_NAMES[characterIndex], 0);
		GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("deadManWalking_" + GConst.CHARACTER_NAMES[characterIndex], previousCount + 1);
	}

	
	/// <summary>
	/// Adds one to the UserUsed_ counter for the character's name, using the same name lookup as
	/// the death counter.
	/// </summary>
	public static void PlayerUsedLoadingTipsUpdate(PlayerType pt) {
		int characterIndex = (int)pt.PlayerCharacterType;
		
		int previousCount = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>("UserUsed_" + GConst.CHARACTER_NAMES[characterIndex], 0);
		GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("UserUsed_" + GConst.CHARACTER_NAMES[characterIndex], previousCount + 1);
	}
	
	/// <summary>
	/// Adds the character's STATS_KILL_COUNT, not one, to its KillerOnTheRoad_ counter.
	/// </summary>
	public static void PlayerKillLoadingTipsUpdate(PlayerType pt) {
		int characterIndex = (int)pt.PlayerCharacterType;
		
		int previousCount = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>("KillerOnTheRoad_" + GConst.CHARACTER_NAMES[characterIndex], 0);
		GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("KillerOnTheRoad_" + GConst.CHARACTER_NAMES[characterIndex], previousCount + pt.STATS_KILL_COUNT);
	}
}
