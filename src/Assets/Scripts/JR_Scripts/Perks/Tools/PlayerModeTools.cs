/*
 * Computes a completion percentage for a player mode from saved perk slots, character unlocks and
 * evolution levels. It also migrates legacy per-slot prefs into keys suffixed with "_Mode_" plus
 * the slot's prestige mode. Both conversion entry points check the
 * UPDATED_PREFS_TO_PLAYER_MODES_PREFS flag and look for legacy progress, either stored locally or
 * ahead in the cloud. If they find it, they set the local flag and call CopyOldToNewPrefs. That
 * copy merges each old key into its moded key with max or OR, shifts level data up one level
 * index, seeds lower modes with minimum progress, then hands everything to iCloudPrefsManager.
 */
using System;
using System.Collections;
using System.Linq;

public class PlayerModeTools
{
    #region lol
    /// <summary>
    /// Uses the PlayerMode stored for the current character slot.
    /// </summary>
    public static int GetGameModeProgress()
    {
        return GetGameModeProgress(PrefsWriter.GetValueCS<int>("PlayerMode", 0));
    }

    /// <summary>
    /// Counts acquired items for the current character slot in the given mode: one per perk slot,
    /// one per unlocked character outside the excluded list, and one or two per evolution level. It
    /// returns 100 only when perk slots equal 6 and every evolution checked equals 2; otherwise the
    /// count is scaled against a computed maximum and capped at 98.
    /// </summary>
    public static int GetGameModeProgress(int playerMode)
    {
        int numberOfAcquiredItems = 0;
        bool allunlocked = true;
        // The perk slot count is stored under the PerkSlots enum name; any value other than
        // exactly 6 rules out the 100 result.
        int slots = PrefsWriter.GetValueCSPM<int>(PlayerType.CharacterType.PerkSlots.ToString(), 0, playerMode);
        if (slots != 6)
            allunlocked = false;
        numberOfAcquiredItems += slots;
        // Total number of enum members, used only in the maximum formula below.
        int numberOfCharacterTypes = Enum.GetValues(typeof(PlayerType.CharacterType)).Length;

        // Walks enum values 0 through 18 inclusive, independent of numberOfCharacterTypes.
        for (int i = 0; i <= 18; i++) {
            PlayerType.CharacterType characterType = (PlayerType.CharacterType)i;
            // Unlock flags are counted only for types outside these eight; the evolution check
            // below still runs for all 19 values.
            if (!characterType.Equals(PlayerType.CharacterType.Bull) &&
                !characterType.Equals(PlayerType.CharacterType.Health) &&
                !characterType.Equals(PlayerType.CharacterType.PerkSlots) &&
                !characterType.Equals(PlayerType.CharacterType.Unknown) &&
                !characterType.Equals(PlayerType.CharacterType.Archer) &&
                !characterType.Equals(PlayerType.CharacterType.Mage) &&
                !characterType.Equals(PlayerType.CharacterType.Gnome) &&
                !characterType.Equals(PlayerType.CharacterType.Knight)) {
                if (PrefsWriter.GetValueCSPM<bool>("CharacterUnlocked" + characterType, false, playerMode))
                    numberOfAcquiredItems++;
            }

            // Evolution level is keyed by the bare enum name: 1 adds one item but blocks 100, 2
            // adds two, and any other value, including the default 0, adds nothing and blocks 100.
            int evolution = PrefsWriter.GetValueCSPM<int>(characterType.ToString(), 0, playerMode);
            if (evolution == 1) {
                allunlocked = false;
                numberOfAcquiredItems++;
            } else if (evolution == 2) {
                numberOfAcquiredItems += 2;
            } else
                allunlocked = false;
        }

        if (allunlocked)
            return 100;

        // Example: with 23 enum members the maximum is (23 - 4) * 3 + 6 = 63.
        int maxNumberOfItems = (numberOfCharacterTypes - 4) * 3 + 6;
        // Decimal keeps the division exact before rounding, and Math.Round on decimal rounds
        // midpoints to even. Example: 30 items of 63 gives 47.62, rounded to 48. The cap of 98
        // keeps any partial result below the 100 returned for the all-unlocked case.
        return Math.Min(98, (int)Math.Round(((decimal)numberOfAcquiredItems) * 100 / maxNumberOfItems));
    }
    #endregion
    #region Convert prefs keys and values
    /// <summary>
    /// Migrates when either the local or the cloud flag is still false and any of slots 0-3 holds a
    /// legacy TOTAL_COUNT above 0. If no slot qualifies, no flag is written, so the check repeats
    /// on the next call.
    /// </summary>
    public static void ConvertOldPrefsToPlayerModesPrefs()
    {
        DebugConsole.LogRenrania("Copy old to new prefs 1");
        if (PrefsWriter.GetValue<bool>("UPDATED_PREFS_TO_PLAYER_MODES_PREFS", false) == false
            || iCloudPrefsManager.GetBool("UPDATED_PREFS_TO_PLAYER_MODES_PREFS") == false) {
            DebugConsole.LogRenrania("Copy old to new prefs 2");
            bool shouldUpdate = false;
            for (int i = 0; i < 4; i++) {
                if (PrefsWriter.GetValue<int>("TOTAL_COUNTSlot_" + i, 0) > 0) {
                    DebugConsole.LogRenrania("Found muffin count: " + PrefsWriter.GetValue<int>("TOTAL_COUNTSlot_" + i, 0));
                    shouldUpdate = true;
                    break;
                }
            }
            if (shouldUpdate) {
                DebugConsole.LogRenrania("Copy old to new prefs LOCAL");
                // Only the local flag is written here, before the copy runs.
                PrefsWriter.SetValue<bool>("UPDATED_PREFS_TO_PLAYER_MODES_PREFS", true);
                CopyOldToNewPrefs();
            }
        }
    }

    /// <summary>
    /// Cloud variant: for each slot whose PrestigeModeSlot_ key is in the cloud key list, compares
    /// cloud against local progress in the order prestige, player level, XP. It moves to the next
    /// field only on a tie. The first slot where the cloud value is greater triggers the same
    /// migration. Example: local and cloud prestige both 1, local level 12 and cloud level 15, so
    /// the update runs.
    /// </summary>
    public static void ConvertOldPrefsToPlayerModesPrefsFromCloud(ArrayList keys)
    {
        DebugConsole.LogRenrania("Copy old to new prefs 1111");
        if (PrefsWriter.GetValue<bool>("UPDATED_PREFS_TO_PLAYER_MODES_PREFS", false) == false
            || iCloudPrefsManager.GetBool("UPDATED_PREFS_TO_PLAYER_MODES_PREFS") == false) {
            DebugConsole.LogRenrania("Copy old to new prefs 2222");
            bool shouldUpdate = false;
            for (int i = 0; i < 4; i++) {
                string currentPrestigeState = "PrestigeModeSlot_" + i;
                if (keys.Contains(currentPrestigeState)) {
                    DebugConsole.LogRenrania("Copy old to new prefs 3333");
                    int valueFromCloud = iCloudPrefsManager.GetInt(currentPrestigeState);
                    if (PrefsWriter.GetValue<int>(currentPrestigeState, 0) < valueFromCloud) {
                        DebugConsole.LogRenrania("Found Prestige mode CLOUD");
                        shouldUpdate = true;
                        break;
                    } else {
                        if (PrefsWriter.GetValue<int>(currentPrestigeState, 0) == valueFromCloud) {
                            string pref22 = "PLAYER_LEVELSlot_" + i;
                            // Local level and XP come from the moded key for the local prestige
                            // value, while the cloud values come from the unmoded legacy keys.
                            string currentPlayerLevel = "PLAYER_LEVELSlot_" + i + "_Mode_" + PrefsWriter.GetValue<int>(currentPrestigeState, 0);
                            int valueFromCloud2 = iCloudPrefsManager.GetInt(pref22);
                            if (PrefsWriter.GetValue<int>(currentPlayerLevel, 1) < valueFromCloud2) {
                                DebugConsole.LogRenrania("Found player level CLOUD");
                                shouldUpdate = true;
                                break;
                            } else {
                                if (PrefsWriter.GetValue<int>(currentPlayerLevel, 0) == valueFromCloud2) {
                                    string pref3 = "XPSlot_" + i;
                                    string currentXP = "XPSlot_" + i + "_Mode_" + PrefsWriter.GetValue<int>(currentPrestigeState, 0);
                                    int valueFromCloud3 = iCloudPrefsManager.GetInt(pref3);
                                    if (PrefsWriter.GetValue<int>(currentXP, 1) < valueFromCloud3) {
                                        DebugConsole.LogRenrania("Found XP CLOUD");
                                        shouldUpdate = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (shouldUpdate) {
                DebugConsole.LogRenrania("Copy old to new prefs CLOUD");
                PrefsWriter.SetValue<bool>("UPDATED_PREFS_TO_PLAYER_MODES_PREFS", true);
                CopyOldToNewPrefs();
            }
        }
    }

    /// <summary>
    /// Shifts each level's unlock flag and high score from the legacy slot key of level j - 1 to
    /// the moded key of level j, for j from Level_Count - 2 down to one above Level_Bridge.
    /// Example: if Level_Bridge were 1 and Level_Count 10, levels 1..7 would land on 2..8. Writes
    /// overwrite unconditionally; afterwards the moded high score of level index 2 is reset to 0.
    /// </summary>
    private static void MoveHighScoresToNewPlace(int slot, int mode)
    {
        DebugConsole.LogRenrania("MoveHighScoresToNewPlace, slot: " + slot + " mode: " + mode);
        for (int j = GConst.Level_Count - 2; j > (int)GConst.Level.Level_Bridge; j--) {

            int currentLevelHighScore =
                PrefsWriter.GetValueCS<int>("LevelHighScore_" + GConst.levelInfo[((GConst.Level)(j - 1))].sceneName, 0, slot);
            bool currentLevelUnlocked =
                PrefsWriter.GetValueCS<bool>("LevelUnlocked" + GConst.levelInfo[((GConst.Level)(j - 1))].sceneName,
                    false, slot);
            PrefsWriter.SetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[((GConst.Level)j)].sceneName, currentLevelUnlocked, slot, mode);
            PrefsWriter.SetValueCSPM("LevelHighScore_" + GConst.levelInfo[((GConst.Level)j)].sceneName, currentLevelHighScore, slot, mode);
        }
        PrefsWriter.SetValueCSPM("LevelHighScore_" + GConst.levelInfo[((GConst.Level)2)].sceneName, 0, slot, mode);
    }

    /// <summary>
    /// Migrates all four slots, each into the mode given by its legacy PrestigeModeSlot_ value.
    /// </summary>
    public static void CopyOldToNewPrefs()
    {
        for (int i = 0; i < 4; i++) {
            int mode = PrefsWriter.GetValue<int>("PrestigeModeSlot_" + i, 0);
            for (int j = 0; j < GConst.Level_Count; j++) {
                // Merges level unlocks with OR and high scores with max, so existing moded
                // progress is not lowered.
                CopyFromOldToNewBool("LevelUnlocked" + GConst.levelInfo[((GConst.Level)j)].sceneName + "Slot_" + i,
                                    "LevelUnlocked" + GConst.levelInfo[((GConst.Level)j)].sceneName + "Slot_" + i + "_Mode_" + mode, false);
                CopyFromOldToNewInt("LevelHighScore_" + GConst.levelInfo[((GConst.Level)(j + 2))].sceneName + "Slot_" + i,
                                    "LevelHighScore_" + GConst.levelInfo[((GConst.Level)(j + 2))].sceneName + "Slot_" + i + "_Mode_" + mode, 0);
            }
            for (int k = 0; k <= 18; k++) {
                PlayerType.CharacterType characterType = (PlayerType.CharacterType)k;
                // Evolution values are copied for all 19 enum values; unlock flags skip the same
                // eight types as the progress count.
                CopyFromOldToNewInt(characterType + "Slot_" + i, characterType + "Slot_" + i + "_Mode_" + mode, 0);
                if (!characterType.Equals(PlayerType.CharacterType.Bull) &&
                !characterType.Equals(PlayerType.CharacterType.Health) &&
                !characterType.Equals(PlayerType.CharacterType.PerkSlots) &&
                !characterType.Equals(PlayerType.CharacterType.Unknown) &&
                !characterType.Equals(PlayerType.CharacterType.Archer) &&
                !characterType.Equals(PlayerType.CharacterType.Mage) &&
                !characterType.Equals(PlayerType.CharacterType.Gnome) &&
                !characterType.Equals(PlayerType.CharacterType.Knight)) {
                    CopyFromOldToNewBool("CharacterUnlocked" + characterType + "Slot_" + i, "CharacterUnlocked" + characterType + "Slot_" + i + "_Mode_" + mode, false);
                }
            }
            CopyFromOldToNewInt("PLAYER_LEVELSlot_" + i, "PLAYER_LEVELSlot_" + i + "_Mode_" + mode, 1);
            CopyFromOldToNewInt("TOTAL_COUNTSlot_" + i, "TOTAL_COUNTSlot_" + i + "_Mode_" + mode, 0);
            CopyFromOldToNewInt("L.U.P.Slot_" + i, "L.U.P.Slot_" + i + "_Mode_" + mode, 0);
            CopyFromOldToNewInt("XPSlot_" + i, "XPSlot_" + i + "_Mode_" + mode, 0);
            CopyFromOldToNewInt(PlayerType.CharacterType.PerkSlots + "Slot_" + i, 
                PlayerType.CharacterType.PerkSlots + "Slot_" + i + "_Mode_" + mode, 0);
            // Runs after the merge above, so for the shifted levels its unconditional writes
            // replace the merged values.
            MoveHighScoresToNewPlace(i, mode);
            // Seeds every mode below the slot's current mode with minimum progress; mode 0 skips
            // this loop. Example: mode 2 fills modes 0 and 1.
            for (int l = 0; l < mode; ++l) {
                for (int k = 0; k < 18; k++) {
                    PlayerType.CharacterType characterType = (PlayerType.CharacterType)k;
                    if (!characterType.Equals(PlayerType.CharacterType.Health) &&
                        !characterType.Equals(PlayerType.CharacterType.PerkSlots) &&
                        !characterType.Equals(PlayerType.CharacterType.Unknown)) {
                        string currCharKey = "CharacterUnlocked" + characterType + "Slot_" + i + "_Mode_" + l;
                        PrefsWriter.SetValue<bool>(currCharKey, true);

                        string currCharEvolStateKey = characterType + "Slot_" + i + "_Mode_" + l;
                        // Max with 0 keeps any stored evolution value and writes 0 where none
                        // exists, so the key is always present afterwards.
                        PrefsWriter.SetValue(currCharEvolStateKey, Math.Max(PrefsWriter.GetValue<int>(currCharEvolStateKey, 0), 0));
                    }
                }

                string currMuffinKey = "TOTAL_COUNTSlot_" + i + "_Mode_" + l;
                // Raises muffins to at least 900, perk slots to at least 1 and player level to at
                // least 20, without lowering higher stored values.
                PrefsWriter.SetValue<int>(currMuffinKey, Math.Max(PrefsWriter.GetValue<int>(currMuffinKey, 0), 900));

                string perkSlotsKey = PlayerType.CharacterType.PerkSlots + "Slot_" + i + "_Mode_" + l;
                PrefsWriter.SetValue(perkSlotsKey, Math.Max(PrefsWriter.GetValue<int>(perkSlotsKey, 0), 1));
                string currExtraLevel = "PLAYER_LEVELSlot_" + i + "_Mode_" + l;
                PrefsWriter.SetValue(currExtraLevel, Math.Max(PrefsWriter.GetValue<int>(currExtraLevel, 0), 20));

                // Unlocks level indexes 1 through Level_Count - 2 for the seeded mode.
                for (int k = 1; k < GConst.Level_Count - 1; k++) {
                    string currLevelUnlockKey = "LevelUnlocked" + GConst.levelInfo[((GConst.Level)k)].sceneName + "Slot_" + i + "_Mode_" + l;
                    PrefsWriter.SetValue(currLevelUnlockKey, true);
                }
            }
        }
        // Hands the values for every slot and mode to iCloudPrefsManager once all four slots are
        // processed.
        iCloudPrefsManager.SetPlayerPrefsForAllSlotsAndModes();
    }
    #endregion

    /// <summary>
    /// Writes the larger of the new and old values, each falling back to defaultValue. Example: new
    /// 3 and old 5 write 5; with neither stored and default 1, 1 is written.
    /// </summary>
    private static void CopyFromOldToNewInt(string oldPref, string newPref, int defaultValue)
    {
        PrefsWriter.SetValue<int>(newPref, Math.Max(PrefsWriter.GetValue<int>(newPref, defaultValue), PrefsWriter.GetValue<int>(oldPref, defaultValue)));
    }

    /// <summary>
    /// Writes true if either key holds true; with neither stored, the default is written.
    /// </summary>
    private static void CopyFromOldToNewBool(string oldPref, string newPref, bool defaultValue)
    {
        PrefsWriter.SetValue<bool>(newPref, PrefsWriter.GetValue<bool>(newPref, defaultValue) || PrefsWriter.GetValue<bool>(oldPref, defaultValue));
    }

}
