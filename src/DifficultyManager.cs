/*
 * Static difficulty rules for a muffin-collecting game, turning per-level data in GConst.levelInfo
 * and the PlayerMode setting into unlock thresholds, difficulty tiers, enemy speed, gaps between
 * formations, player-level steps and star ratings. GetCurrentDifficulty picks a tier from the
 * muffins gathered in the loaded level and adds a PlayerMode bonus, and EnemySpeedMultiplier
 * builds on that tier. GetCurrentDifficulty and TimeBetweenFormations read
 * GamePlayController.Instance directly, so they need a running controller. LastRunMuffinsCollected
 * records run totals into a shared static five-slot history that HandicapTimeBetweenFormations
 * averages.
 */
using UnityEngine;
using UnityEngine.UI;
public class DifficultyManager{
	public static float FORMATION_INITIAL_TIMEOUT = 1f;
	private const int MUFFINS_COLLECTED_IN_LAST_5_RUNS_DEFAULT_VALUE = 20;
	/// <summary>
	/// Every slot starts at 20, so no handicap applies before real runs are recorded: with 0
	/// muffins gathered the average is 100/6 ≈ 16.7, and (15 - 16.7)/10 clamps to 0.
	/// </summary>
	private static int[] muffinsCollectedInLast5Runs = new int[] { 
		MUFFINS_COLLECTED_IN_LAST_5_RUNS_DEFAULT_VALUE,
		MUFFINS_COLLECTED_IN_LAST_5_RUNS_DEFAULT_VALUE,
		MUFFINS_COLLECTED_IN_LAST_5_RUNS_DEFAULT_VALUE,
		MUFFINS_COLLECTED_IN_LAST_5_RUNS_DEFAULT_VALUE,
		MUFFINS_COLLECTED_IN_LAST_5_RUNS_DEFAULT_VALUE };
	/// <summary>
	/// PlayerModes 1 to 4 add 5, 10, 15 or 20 muffins to the level's base threshold, and any other
	/// mode uses the base; for example, a base of 30 in mode 3 gives 45.
	/// </summary>
	public static int MuffinsRequierdToUnlockLevel(int lvlNr)
	{
		switch (PrefsWriter.GetValueCS<int>("PlayerMode", 0))
		{
			case 1:
				var levelInfo = GConst.levelInfo[(GConst.Level)lvlNr];
				return (levelInfo.levelUnlockAtMuffin + 5);
			case 2:
				var levelInfo1 = GConst.levelInfo[(GConst.Level)lvlNr];
				return (levelInfo1.levelUnlockAtMuffin + 10);
			case 3:
				var levelInfo2 = GConst.levelInfo[(GConst.Level)lvlNr];
				return (levelInfo2.levelUnlockAtMuffin + 15);
			case 4:
				var levelInfo3 =GConst.levelInfo[(GConst.Level)lvlNr];
				return (levelInfo3.levelUnlockAtMuffin + 20);
			default:
				return (GConst.levelInfo[(GConst.Level)lvlNr].levelUnlockAtMuffin);
		}
	}
	
	/// <summary>
	/// Uses the same PlayerMode offsets as MuffinsRequierdToUnlockLevel, applied to the
	/// player-level threshold instead.
	/// </summary>
	public static int PlayerLevelRequierdToUnlockLevel(int lvlNr)
	{
		switch (PrefsWriter.GetValueCS<int>("PlayerMode", 0))
		{
			case 1:
				var levelInfo = GConst.levelInfo[(GConst.Level)lvlNr];
				return (levelInfo.unlockAtPlayerLevel + 5);
			case 2:
				var levelInfo1 = GConst.levelInfo[(GConst.Level)lvlNr];
				return (levelInfo1.unlockAtPlayerLevel + 10);
			case 3:
				var levelInfo2 = GConst.levelInfo[(GConst.Level)lvlNr];
				return (levelInfo2.unlockAtPlayerLevel + 15);
			case 4:
				var levelInfo3 =GConst.levelInfo[(GConst.Level)lvlNr];
				return (levelInfo3.unlockAtPlayerLevel + 20);
			default:
				return (GConst.levelInfo[(GConst.Level)lvlNr].unlockAtPlayerLevel);
		}
	}
	/// <summary>
	/// Below tier 2, speed rises linearly from 0.6 at zero muffins to 1 at the Level_Bridge third
	/// threshold, whatever level is loaded; with a threshold of 40 and 20 muffins, 20*0.4/40 + 0.6
	/// = 0.8.
	/// </summary>
	public static float EnemySpeedMultiplier(int muffinsCollected)
	{
		if(GetCurrentDifficulty(muffinsCollected) <= 1)
		{
			return (Mathf.Clamp(((float)(muffinsCollected))*(1f-0.6f)/(GConst.levelInfo[GConst.Level.Level_Bridge].muffinForDifficultyIncrease[2])+0.6f, 0.6f, 1f));
		}
		return 1f;
	}
	/// <summary>
	/// Cumulative curve 0.07*L^2.1 + 7.82, so level 0 already maps to 7.82.
	/// </summary>
	private static float MinutesRequiredToReachPlayerLevel(int playerLevel)
	{
		var exponent = 2.1f;// THIS NR DETERMINES HOW STEEP THE LEVEL PROGRESSION CURVE IS (ACTUALLY  LEVELING SPEED)
		return (0.07f*Mathf.Pow(playerLevel, exponent)+7.82f);
	}
	/// <summary>
	/// Falls linearly from the level's multiplier toward zero at 15 muffins, but never below 1; a
	/// multiplier of 3 with 5 muffins gives 3 - 1 = 2.
	/// </summary>
	private static float FormationTimeOutMultiplier(int currentLevel, int muffinsPicked)
	{
		var difficultyMultiplierTimeout =(GConst.levelInfo[(GConst.Level)currentLevel].difficultyMultiplierTimeout);
		var result = (difficultyMultiplierTimeout - muffinsPicked/15f * difficultyMultiplierTimeout);
		return (Mathf.Clamp(result, 1,difficultyMultiplierTimeout));
	}
	/// <summary>
	/// The step is the difference between neighbouring points on the curve, scaled by 438 and
	/// truncated; for level 1, (7.89 - 7.82)*438 ≈ 30.7, which becomes 30.
	/// </summary>
	public static int PlayerLevelUpAt(int playerLevel)
	{
		var requiredMminutsToReachPlayerLevel = MinutesRequiredToReachPlayerLevel(playerLevel) * 438f;
		var requiredMminutsToReachPlayerLevelBefore = MinutesRequiredToReachPlayerLevel(playerLevel-1) * 438f;
		return ((int)(requiredMminutsToReachPlayerLevel - requiredMminutsToReachPlayerLevelBefore));
	}
	public static float TimeBetweenFormations(float maxEnemiesOnScreenPerDifficulty, int difficultyInt, float averageEnemiesPerFormations, float averageTimeoutsPerFormations)
	{
	
		// Devides to average enemies per formations since averageTimeOutPerFormations is given for a single enemy yet is used for more enemies. Gotta devide it by number of enemies per formation to get an actual -representative time value when enemies from both wings reach destination

		var numberOfFormationsSpawned =maxEnemiesOnScreenPerDifficulty/averageEnemiesPerFormations ;
		// Worked case: 10 max enemies, 2 per formation, 0.5 timeout and a distance of 20 give 5
		// formations and (20 - 5*2*0.5)/5 = 3 before scaling.
		var Distance = GConst.ENEMY_DISTANCE_TO_TRAVEL * 1 / 5f;
		var result1 =(Distance-(numberOfFormationsSpawned)*averageEnemiesPerFormations*averageTimeoutsPerFormations) /numberOfFormationsSpawned;
		var result = result1 * FormationTimeOutMultiplier(GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, GamePlayController.Handler.MuffinsGathered);

		// Subtracts 0.2 while FORMATION_INITIAL_TIMEOUT keeps its initial 1, then keeps the gap
		// between 0.3 and 5 seconds.
		return Mathf.Clamp(
			(
			result -FORMATION_INITIAL_TIMEOUT*0.2f
			), 
// Clamping the outpot to the nicest values
			0.3f,5f
			);
	}

	public static int LastRunMuffinsCollected{
		set{
			// Copies from the end backwards so each value moves before it is overwritten; the
			// oldest total drops off and the newest goes to index 0.
			for(int i=muffinsCollectedInLast5Runs.Length-1; i>=1;i--)
			{
				muffinsCollectedInLast5Runs[i]=muffinsCollectedInLast5Runs[i-1];
			}
			muffinsCollectedInLast5Runs[0]=value;
		}
	}
	// Here we handicap difficulty based on average amount of muffins collected in past 5 runs 
	public static float HandicapTimeBetweenFormations(int currentMuffinsGathered)
	{
		var timeOutDifferential = 0f;
		// The handicap only applies while fewer than 15 muffins are gathered; the five stored
		// totals and the current count are averaged over six, so stored 5s and 2 current give 4.5
		// and a handicap of 1.05.
		if(currentMuffinsGathered < 15)
		{
			var averageMuffinAmountInLast5Runs=0f;
			for(int i = 0; i < muffinsCollectedInLast5Runs.Length; i++)
			{
				averageMuffinAmountInLast5Runs += muffinsCollectedInLast5Runs[i];
			}
			averageMuffinAmountInLast5Runs+=currentMuffinsGathered;
			averageMuffinAmountInLast5Runs /= (muffinsCollectedInLast5Runs.Length+1);
			timeOutDifferential = Mathf.Clamp((15-averageMuffinAmountInLast5Runs)/10f, 0, 1.5f);
		}
		return timeOutDifferential;
	}

	public static int StarsToShowBasedOnLevelHighscore(int levelNr, int highScore)
	{
		var tmpLevel = (GConst.Level)levelNr;

		// Thresholds form half-open bands [t[i], t[i+1]); if they are not ascending, a score can
		// match no band and reach the final 0.
		if(highScore< (GConst.levelInfo[tmpLevel].starsAtMUffin[0]))
			return 0;
		if(highScore >= (GConst.levelInfo[tmpLevel].starsAtMUffin[0])
		&& highScore < (GConst.levelInfo[tmpLevel].starsAtMUffin[1]))
			return 1;
		if(highScore >= (GConst.levelInfo[tmpLevel].starsAtMUffin[1]) && highScore < (GConst.levelInfo[tmpLevel].starsAtMUffin[2]))
			return 2;
		if(highScore >= (GConst.levelInfo[tmpLevel].starsAtMUffin[2]) && highScore < (GConst.levelInfo[tmpLevel].starsAtMUffin[3]))
			return 3;
		if(highScore >= (GConst.levelInfo[tmpLevel].starsAtMUffin[3]) && highScore < (GConst.levelInfo[tmpLevel].starsAtMUffin[4]))
			return 4;
		if(highScore >= (GConst.levelInfo[tmpLevel].starsAtMUffin[4]))
			return 5;
		return 0;
	}
	private static int ExtraPrestigeDifficulty()
	{

		var PlayerMode=0;
		// Prefers the live PrefKeeper value when a controller exists, and falls back to the stored
		// preference otherwise.
		if (GamePlayController.Instance)
			PlayerMode = GamePlayController.Instance.PrefKeeper.PlayerMode;
		else
			PlayerMode = PrefsWriter.GetValueCS<int>("PlayerMode",0);
		
		switch (PlayerMode)
		{
			case 1:
				return 1;
			case 2:
				return 2;
			case 3:
				return 3;
			case 4:
				return 4;
			default:
				return 0;
		}
	}
	public static int GetCurrentDifficulty(int muffinCount)
	{
		
		var currentLevel = (GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED;
		
		int difficulty = GConst.levelInfo[currentLevel].levelStartingDifficulty;
		// Compares against thresholds [1] to [7] only, and Max keeps the tier from dropping below
		// the level's starting difficulty; a start of 2 with a count below [2] stays at 2.
		if (muffinCount< GConst.levelInfo[currentLevel].muffinForDifficultyIncrease[1])
			difficulty=Mathf.Max (0, difficulty);
		else if (muffinCount < GConst.levelInfo[currentLevel].muffinForDifficultyIncrease[2])
			difficulty=Mathf.Max (1, difficulty);
		else if (muffinCount < GConst.levelInfo[currentLevel].muffinForDifficultyIncrease[3])
			difficulty=Mathf.Max (2, difficulty);
		else if (muffinCount < GConst.levelInfo[currentLevel].muffinForDifficultyIncrease[4])
			difficulty=Mathf.Max (3, difficulty);
		else if (muffinCount < GConst.levelInfo[currentLevel].muffinForDifficultyIncrease[5])
			difficulty=Mathf.Max (4, difficulty);
		else if (muffinCount < GConst.levelInfo[currentLevel].muffinForDifficultyIncrease[6])
			difficulty=Mathf.Max (5, difficulty);
		else if (muffinCount < GConst.levelInfo[currentLevel].muffinForDifficultyIncrease[7])
			difficulty=Mathf.Max (6, difficulty);
		else
			difficulty=Mathf.Max (7, difficulty);
		
		difficulty+=ExtraPrestigeDifficulty();
		// The clamp keeps the result a valid index into MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY even
		// after the PlayerMode bonus is added.
		return (Mathf.Clamp(Mathf.FloorToInt(difficulty), 0, GConst.MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY.Length-1));

	}
}
