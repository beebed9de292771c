/*
 * Runs the beanstalk single-player mode, where the score is the highest point climbed rather than
 * a muffin count. A restart resets the height and restarts two per-frame coroutines. One spawns
 * level modules while the player is above the module controller's spawn height but below the first
 * active normal muffin. The other tracks the best height and refreshes the on-screen counter. On
 * death it ends any perk slowdown and records the rounded height. It then checks that height
 * against the saved level high score and shows a high-score popup when it is beaten.
 */
using System.Collections;
using UnityEngine;

public class SinglePlayerBeanstalk : SinglePlayer
{
    /// <summary>
    /// Subtracted from the player's y position so that the reported height counts from the starting
    /// point.
    /// </summary>
    private const float initialHeight = 0.5915878f;

    private float heightReached;

    public override float HeightReached
    {
        get { return this.heightReached; }
        set { this.heightReached = value; }
    }

    public override void SpawnLevelModule()
    {
        this.gc.LevelModuleController.SpawnModule(-1);
    }

    protected override void RestartLevel()
    {
        base.RestartLevel();
        this.heightReached = 0f;

        // Both coroutines are started by name, so each is stopped first to keep repeated restarts
        // from running a second copy alongside the first.
        this.StopCoroutine("ModuleSpawner");
        this.StartCoroutine("ModuleSpawner");

        this.StopCoroutine("SetHeights");
        this.StartCoroutine("SetHeights");
    }

    private IEnumerator ModuleSpawner()
    {
        PlayerController pc = this.gc.playerController;
        SpawnLevelModule();
        while (this.gameObject.activeInHierarchy)
        {
            // When no normal muffin is active, the target is Vector3.zero, so a player above y 0
            // triggers no spawn.
            if (pc.XForm.position.y > this.gc.LevelModuleController.SpawnHeight)
            {
                if (pc.XForm.position.y < GetActiveMuffinPos().y)
                {
                    SpawnLevelModule();
                }
            }

            yield return null;
        }
    }

    private IEnumerator SetHeights()
    {
        this.heightReached = 0f;
        UpdateInGameMuffinCount();
        PlayerController pc = this.gc.playerController;
        while (this.gameObject.activeInHierarchy)
        {
            // Height only counts after the first jump, and only the maximum is kept, so falling
            // never lowers it. For example, y 10.5915878 gives a height of 10.0.
            if (pc.HadFirstJumped)
            {
                float height = pc.XForm.position.y - initialHeight;
                if (height > this.heightReached)
                {
                    this.heightReached = height;
                }
            }

            UpdateInGameMuffinCount();
            yield return null;
        }
    }

    private Vector3 GetActiveMuffinPos()
    {
        // Returns the first active muffin in list order and ignores the rest.
        foreach (MuffinScript muffin in Instantiator.Instance.normalMuffins.Items)
        {
            if (muffin.gameObject.activeInHierarchy)
            {
                return muffin.transform.position;
            }
        }

        return Vector3.zero;
    }

    public override void UpdateInGameMuffinCount()
    {
        // Formats with one decimal place, so 12.34 is shown as "12.3 m".
        this.gc.inGameMuffinCount.SetText(this.heightReached.ToString("0.0") + " m", true);
    }

    public override void OnPlayerDied(PlayerController aPC)
    {
        this.gc.StopCoroutine("DisplayPerkButtonWhenSlowdownIsAvailableAgain");
        this.StopCoroutine("ChangeGameSpeedCR");

        // Restores normal enemy animation speed, music pitch and trail only if the slowdown perk
        // was still in effect when the player died.
        if (this.inSlowDownByPerk)
        {
            this.gc.SetGlobalEnemyAnimationSpeed(1f, this.inSlowDownByPerk);
            this.gc.musicManager.FadePitch(1f, 0.1f);
            this.gc.playerController.SetPlayerSpeedTrailEnabled(false);
            this.inSlowDownByPerk = false;
        }

        DifficultyManager.LastRunMuffinsCollected = this.MuffinsGathered;
        // Rounds to the nearest whole metre, so 12.6 is shown as 13 in the pause menu.
        this.gc.pauseMenuController.MuffinCountSet(Mathf.RoundToInt(this.heightReached));

        bool isNewHighScore = ItsAnewHighScore(this.heightReached);

        MuffinsGatheredWithoutEnemyKill = 0;

        AchievementManager.EnemyLoadingTipsUpdate();
        AchievementManager.PlayerDeadLoadingTipsUpdate(aPC.CurrentPlayerType);
        AchievementManager.PlayerKillLoadingTipsUpdate(aPC.CurrentPlayerType);

        AchievementsCheck();

        this.StartCoroutine("SendAchievements");

        if (DebugMuffin.StatsDebugEnabled())
        {
            string statisticKeyName    = "simpleXp" + (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1); //Xp gathered per level.
            float  xpGatheredOnMission = PrefsWriter.GetValue<float>(statisticKeyName, 0f);
            PrefsWriter.SetValue<float>(statisticKeyName, xpGatheredOnMission + XpGathered);
        }

        ShowPerkSelectionMenu();

        
        if (isNewHighScore)
        {
            // LevelHighScore was just written by ItsAnewHighScore above, so the popup shows the
            // newly saved score.
            int level     = this.gc.LEVEL_ACTUALLY_LOADED;
            int highScore = prefsKeeper.LevelHighScore;
            int stars     = DifficultyManager.StarsToShowBasedOnLevelHighscore(level, highScore);
            this.gc.popUpSystem.AddHighScoreMessage(stars, highScore, Language.LevelNumberLanguageOrder(Language.Instance.GetText(GConst.levelInfo[(GConst.Level)this.gc.LEVEL_ACTUALLY_LOADED].levelNameKey), " ", Language.Instance.GetText("SCENE")) + ":", highScore.ToString(),
                                                    this.OnPopUpHideOnClickClicked, GamePlayController.Instance.popUpSystem.popupHighScore, this.gc.popUpSystem.soundAchivement);
            this.gc.popUpSystem.ShowAllMessages();
        }

    }

    private bool ItsAnewHighScore(float height)
    {
        string sceneName = GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].sceneName;

        string LHSKey     = "LevelHighScore_" + sceneName;
        // The saved score is read as an int and compared against the float height.
        float  oldHSCSPM  = prefsKeeper.GetValueCSPM<int>(LHSKey, 0);

        if (height > oldHSCSPM)
        {
            oldHSCSPM      = height;
            // The stored and posted score is floored, so a height of 12.7 is saved and posted as
            // 12.
            int localScore = Mathf.FloorToInt(height);
            Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelBeanstalk, localScore, false);
            prefsKeeper.SetValueCSPM<int>(LHSKey, localScore);
            prefsKeeper.LevelHighScore = localScore;
            return true;
        }
        else
        {
            return false;
        }
    }


}
