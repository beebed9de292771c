/*
 * Loads one snapshot of saved state for the current character slot and player mode, keeping it in
 * properties and dictionaries for other code to read and change. The constructor reads
 * CharacterSlot first, then that slot's PlayerMode, then the slot- and mode-keyed values. Last it
 * fills the level, character and achievement dictionaries, which depend on both. The property
 * setters and the unlock and achievement setters change only the in-memory copy; of these, only
 * achievements go back to prefs, through WriteAch2Prefs. The instance helpers build keys from this
 * object's CharacterSlot and PlayerMode instead of rereading them from prefs.
 */
using System;
using System.Collections.Generic;

public class PrefsKeeper
{
    /// <summary>
    /// Requires GamePlayController.Instance to exist, since the high score read below uses its
    /// loaded level.
    /// </summary>
    public PrefsKeeper()
    {
        CharacterSlot = PrefsWriter.GetValue<int>("CharacterSlot", 0);
        // PlayerMode is stored per slot, so it has to be read after CharacterSlot.
        PlayerMode = PrefsWriter.GetValueCS<int>("PlayerMode", 0, CharacterSlot);
        DiabloDead = PrefsWriter.GetValue<bool>("R.I.P.", false);
        ConnectionOrderIndex = PrefsWriter.GetValue<int>("ConnectionIndex", 0);
        // Keyed by the slot stored in prefs through the static helper, and defaults to true when
        // absent.
        FirstTimePlay = PrefsWriter.GetValueCS<bool>("noob at device", true);
        MuffinCount = PrefsWriter.GetValueCSPM<int>("TOTAL_COUNT", 0, CharacterSlot, PlayerMode);
        #region progress points

        XP = PrefsWriter.GetValueCSPM<int>("XP", 0, CharacterSlot, PlayerMode);
        PlayerLevel = PrefsWriter.GetValueCSPM<int>("PLAYER_LEVEL", 1, CharacterSlot, PlayerMode);
        // Level-up points are kept per slot only and shared across modes.
        LevelUpPoints = PrefsWriter.GetValueCS<int>("L.U.P.", 0, CharacterSlot);

        #endregion

        // LEVEL_ACTUALLY_LOADED is cast to GConst.Level to pick the scene whose high score is
        // loaded.
        string levelNameForCurrentLevelPlayed = "LevelHighScore_" + GConst.levelInfo[((GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED)].sceneName;
        LevelHighScore = PrefsWriter.GetValueCSPM<int>(levelNameForCurrentLevelPlayed, 0, CharacterSlot, PlayerMode);
        // These three run last because they build keys from CharacterSlot and PlayerMode.
        SetLevelsUnlock();
        SetCharactersUnlock();
        PopulateAchievements();
    }

    #region local prefs

    /// <summary>
    /// Hold whether each of the three total-kill achievements was marked posted in prefs; set in
    /// PopulateAchievements.
    /// </summary>
    private bool achKillLVL1Posted = false;
    private bool achKillLVL2Posted = false;
    private bool achKillLVL3Posted = false;
    public int PlayerMode { get; set; }
    public int CharacterSlot { get; set; }
    public bool DiabloDead { get; set; }
    public int ConnectionOrderIndex { get; set; }
    public bool FirstTimePlay { get; set; }

    #endregion

    #region game prefs

    public int MuffinCount { get; set; }

    #endregion

    #region progress points

    public int XP { get; set; }

    public int PlayerLevel { get; set; }

    public int LevelUpPoints { get; set; }

    public int LevelHighScore { get; set; }
    #endregion

    #region levels

    /// <summary>
    /// Keys are the unqualified "LevelUnlocked" plus scene name; values are the stored flags for
    /// this slot and mode.
    /// </summary>
    private Dictionary<string, bool> levelsUnlock;

    /// <summary>
    /// Adds or overwrites in memory only; nothing is written to prefs.
    /// </summary>
    public void SetLevelUnlock(string key, bool value)
    {
        if (levelsUnlock.ContainsKey(key))
            this.levelsUnlock[key] = value;
        else
            this.levelsUnlock.Add(key, value);
    }

    /// <summary>
    /// Unknown keys read as locked.
    /// </summary>
    public bool GetLevelUnlock(string key)
    {
        if (levelsUnlock.ContainsKey(key))
            return this.levelsUnlock[key];

        return false;
    }

    #endregion

    #region characters

    /// <summary>
    /// Unlike levelsUnlock, keys here are full pref keys including the Slot_ and _Mode_ suffix, so
    /// callers must pass the qualified key.
    /// </summary>
    private Dictionary<string, bool> charactersUnlock;

    public void SetCharacterUnlock(string key, bool value)
    {
        if (charactersUnlock.ContainsKey(key))
            this.charactersUnlock[key] = value;
        else
            this.charactersUnlock.Add(key, value);
    }

    /// <summary>
    /// Unknown keys read as locked.
    /// </summary>
    public bool GetCharacterUnlock(string key)
    {
        if (charactersUnlock.ContainsKey(key))
            return this.charactersUnlock[key];

        return false;

    }

    #endregion

    #region achievements

    /// <summary>
    /// Maps achievement ids to progress: -1 marks an achievement already posted, and zero or
    /// positive values are stored counts.
    /// </summary>
    private Dictionary<string, int> achievements;
    /// <summary>
    /// Running total kill count, shared by the three kill achievements and saved as ACH_TOTAL_KILL.
    /// </summary>
    public int AchKillCount { get; set; }

    /// <summary>
    /// A negative value means unlocked; a missing id logs an error and reads as not unlocked.
    /// </summary>
    public bool GetAchUnlocked(string id)
    {
        if (achievements.ContainsKey(id))
            return achievements[id] < 0;
        else
            DebugMuffin.LogError("Achievemnt not found");

        return false;
    }

    /// <summary>
    /// For a missing id, logs and returns -1, the same value stored for an unlocked achievement.
    /// </summary>
    public int GetAchValue(string id)
    {
        if (achievements.ContainsKey(id))
            return achievements[id];
        else
            DebugMuffin.LogError("Achievemnt not found");

        return -1;
    }

    /// <summary>
    /// Adds the id if absent, unlike SetAchUnlocked, which only changes ids already present.
    /// </summary>
    public void SetAchValue(string id, int value)
    {
        if (achievements.ContainsKey(id))
            achievements[id] = value;
        else
            achievements.Add(id, value);
    }

    /// <summary>
    /// Applies the -1 sentinel that GetAchUnlocked and WriteAch2Prefs read as posted.
    /// </summary>
    public void SetAchUnlocked(string id)
    {
        if (achievements.ContainsKey(id))
            this.achievements[id] = -1;
        else
            DebugMuffin.LogError("Achievemnt not found -> not unlocked");
    }

    /// <summary>
    /// Writes the achievements to the prefs
    /// </summary>
    public void WriteAch2Prefs()
    {
        // Positive counts are stored under the id, negative values set id + "_POSTED" to true, and
        // zero writes nothing. Example: entries A = 5, B = -1, C = 0 write A = 5 and B_POSTED =
        // true.
        foreach (string key in achievements.Keys) {
            int value = achievements[key];

            if (value > 0)
                PrefsWriter.SetValue<int>(key, value);
            else if (value < 0)
                PrefsWriter.SetValue<bool>(key + "_POSTED", true);

        }

        PrefsWriter.SetValue<int>("ACH_TOTAL_KILL", AchKillCount);
    }
    #region populate achievements

    /// <summary>
    /// Builds one entry per character in UNLOCK_ORDER, skipping Health and PerkSlots, then adds the
    /// three total-kill entries. A character with no case in the switch, or PumpKing when
    /// GConst.UseNearMe is true, leaves id_key empty and only logs an error.
    /// </summary>
    private void PopulateAchievements()
    {
        if (this.achievements == null)
            this.achievements = new Dictionary<string, int>();

        string id_key = string.Empty;
        string name = string.Empty;

        int value;
        foreach (PlayerType.CharacterType character in GConst.UNLOCK_ORDER) {
            if (character == PlayerType.CharacterType.Health || character == PlayerType.CharacterType.PerkSlots)
                continue;

            value = GetValueCSPM<int>("KillerOnTheRoad_" + GConst.CHARACTER_NAMES[((int)character)], 0);
            value = GetValueCSPM<int>("UserUsed_" + GConst.CHARACTER_NAMES[((int)character)], 0);

            // Reset on each pass so a character without a case does not reuse the previous
            // character's id.
            id_key = string.Empty;
            name = string.Empty;
            switch (character) {
                case PlayerType.CharacterType.Knight:
                    id_key = "1196512";
                    name = "Champion";
                    break;
                case PlayerType.CharacterType.Mage:
                    id_key = "1196522";
                    name = "BattleMage";
                    break;
                case PlayerType.CharacterType.Gnome:
                    id_key = "1196532";
                    name = "Home-made Shotgun";
                    break;
                case PlayerType.CharacterType.Archer:
                    id_key = "1196542";
                    name = "Robbing Hood";
                    break;
                case PlayerType.CharacterType.Cyclops:
                    id_key = "1196552";
                    name = "Killer Look";
                    break;
                case PlayerType.CharacterType.NinjaKitty:
                    id_key = "1196562";
                    name = "NinjaStyle";
                    break;
                case PlayerType.CharacterType.Dragon:
                    id_key = "1196572";
                    name = "Barbeque";
                    break;
                case PlayerType.CharacterType.Monkey:
                    id_key = "1196582";
                    name = "Mad in the Jungle";
                    break;
                case PlayerType.CharacterType.Unicorn:
                    id_key = "1196592";
                    name = "Candy Mountains";
                    break;
                case PlayerType.CharacterType.Zombie:
                    id_key = "1196602";
                    name = "Candy Rivers";
                    break;
                case PlayerType.CharacterType.Grizzly:
                    id_key = "1196612";
                    name = "The Chopper";
                    break;
                case PlayerType.CharacterType.Bird:
                    id_key = "1196622";
                    name = "Mighty Eggs";
                    break;
                case PlayerType.CharacterType.Frog:
                    id_key = "1196632";
                    name = "Swamp Thing";
                    break;
                case PlayerType.CharacterType.RainbowMan:
                    id_key = "1196642";
                    name = "HappyLand";
                    break;
                case PlayerType.CharacterType.Bull:
                    id_key = "1196652";
                    name = "El Toro";
                    break;
                case PlayerType.CharacterType.PumpKing:
                    if (!GConst.UseNearMe) {
                        id_key = "1290802";
                        name = "Bowler";
                    }
                    break;
                case PlayerType.CharacterType.Panda:
                    id_key = "1322332";
                    name = "Wrestlemania";
                    break;
                case PlayerType.CharacterType.Yeti:
                    id_key = "1397872";
                    name = "Frosty";
                    break;
            }
            if (!id_key.Equals(string.Empty) && !name.Equals(string.Empty)) {
                // Unposted achievements load their stored count, defaulting to 0; posted ones load
                // -1, which GetAchUnlocked reads as unlocked.
                if (!PrefsWriter.GetValue<bool>(id_key + "_POSTED", false)) {
                    int value2 = PrefsWriter.GetValue<int>(id_key, 0);
                    if (achievements.ContainsKey(id_key)) {
                        achievements[id_key] = value2;
                    } else {
                        achievements.Add(id_key, value2);
                    }
                } else {
                    if (achievements.ContainsKey(id_key)) {
                        achievements[id_key] = -1;
                    } else {
                        achievements.Add(id_key, -1);
                    }
                }
            } else {
                DebugMuffin.LogError("Achievemnt id or name not found: " + character);
            }
        }

        // Read before the kill entries below, which are seeded from it.
        AchKillCount = PrefsWriter.GetValue<int>("ACH_TOTAL_KILL", 0);

        // The three kill achievements start from the same AchKillCount unless posted.
        // Dictionary.Add throws if the id is already a key, so these ids must not be in the
        // dictionary yet.
        achKillLVL1Posted = PrefsWriter.GetValue<bool>("1196792" + "_POSTED", false);
        if (achKillLVL1Posted)
            achievements.Add("1196792", -1);
        else
            achievements.Add("1196792", AchKillCount);

        achKillLVL2Posted = PrefsWriter.GetValue<bool>("1196802" + "_POSTED", false);
        if (achKillLVL2Posted)
            achievements.Add("1196802", -1);
        else
            achievements.Add("1196802", AchKillCount);

        achKillLVL3Posted = PrefsWriter.GetValue<bool>("1196812" + "_POSTED", false);
        if (achKillLVL3Posted)
            achievements.Add("1196812", -1);
        else
            achievements.Add("1196812", AchKillCount);

    }
    #endregion
    #endregion

    #region populate dictionaries

    /// <summary>
    /// Covers enum values 0 to 17 except Health, PerkSlots and Unknown. A character counts as
    /// unlocked if its stored flag for this slot and mode is true or ToolsFun reports it unlocked.
    /// </summary>
    private void SetCharactersUnlock()
    {
        charactersUnlock = new Dictionary<string, bool>();
        for (int k = 0; k < 18; k++) {
            PlayerType.CharacterType characterType = (PlayerType.CharacterType)k;
            if (!characterType.Equals(PlayerType.CharacterType.Health) &&
                !characterType.Equals(PlayerType.CharacterType.PerkSlots) &&
                !characterType.Equals(PlayerType.CharacterType.Unknown)) {
                string firstTimeUnlockCharacterName = "CharacterUnlocked" + characterType + "Slot_" + CharacterSlot + "_Mode_" + PlayerMode;
                bool firstTimeUnlockStatus = PrefsWriter.GetValue<bool>(firstTimeUnlockCharacterName, false);
                bool playerUnlockStatus = ToolsFun.GetInstance().GetPlayerUnLock(characterType);
                charactersUnlock.Add(firstTimeUnlockCharacterName, firstTimeUnlockStatus || playerUnlockStatus);
            }
        }
    }

    /// <summary>
    /// Runs from Level_Bridge up to the second-to-last levelInfo entry; missing flags read as
    /// false.
    /// </summary>
    private void SetLevelsUnlock()
    {
        levelsUnlock = new Dictionary<string, bool>();
        for (int j = (int)GConst.Level.Level_Bridge; j < GConst.levelInfo.Count - 1; j++) {
            string levelReference = "LevelUnlocked" + GConst.levelInfo[((GConst.Level)j)].sceneName;
            levelsUnlock.Add(levelReference, PrefsWriter.GetValueCSPM<bool>(levelReference, false, CharacterSlot, PlayerMode));
        }
    }

    #endregion

    #region basic methods (CS) => CharacterSlot

    /// <summary>
    /// Example: name "XP" with CharacterSlot 1 and PlayerMode 2 writes key "XPSlot_1_Mode_2".
    /// Changing CharacterSlot or PlayerMode redirects later calls but does not reload values
    /// already held in this object.
    /// </summary>
    public void SetValueCSPM<T>(string aPrefName, T aValue)
    {
        PrefsWriter.SetValue<T>(aPrefName + "Slot_" + CharacterSlot + "_Mode_" + PlayerMode, aValue);
    }

    /// <summary>
    /// Slot-only key, for example "L.U.P.Slot_1" for slot 1.
    /// </summary>
    public void SetValueCS<T>(string aPrefName, T aValue)
    {
        PrefsWriter.SetValue<T>(aPrefName + "Slot_" + CharacterSlot, aValue);
    }

    /// <summary>
    /// Reads through PrefsWriter.GetValue, which caches the first result under the built key.
    /// </summary>
    public T GetValueCSPM<T>(string aPrefName, T aDefaultValue)
    {
        return PrefsWriter.GetValue<T>(aPrefName + "Slot_" + CharacterSlot + "_Mode_" + PlayerMode, aDefaultValue);
    }

    public T GetValueCS<T>(string aPrefName, T aDefaultValue)
    {
        return PrefsWriter.GetValue<T>(aPrefName + "Slot_" + CharacterSlot, aDefaultValue);
    }
    #endregion
}
