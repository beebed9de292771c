using System.Collections.Generic;

/// <summary>
/// Wraps EPP with the prefValues cache. Scoped keys follow name + "Slot_" + slot + "_Mode_" + mode.
/// </summary>
public static class PrefsWriter
{
    public static string goingSoloMessage = string.Empty;
    public static Dictionary<int, HostInfo> networkPlayersInfo = new Dictionary<int, HostInfo>();
    public static Dictionary<string, object> prefValues = new Dictionary<string, object>();
    public const int DEFAULT_LEVEL = 2;
    private static PlayMode playMode = PlayMode.NotSet;


    public static PlayMode PlayMode {
        get {

            // An unset mode reads as SinglePlayer, but the backing field stays NotSet.
            if (playMode == PlayMode.NotSet) {
                return PlayMode.SinglePlayer;
            }

            return playMode;
        }

        set {
            playMode = value;
        }
    }

    /// <summary>
    /// True for any string IPAddress.Parse accepts. A failure, including null, is logged and gives
    /// false.
    /// </summary>
    public static bool IsValidIP(string addr)
    {
        System.Net.IPAddress address;
        try {
            address = System.Net.IPAddress.Parse(addr);
            return true;
        } catch (System.Exception exc) {
            DebugMuffin.Log("Source : " + exc.Source);
            DebugMuffin.Log("Message : " + exc.Message);
            return false;
        }
    }

    #region BASICS


    /// <summary>
    /// Removes the pref stored for the specified key
    /// </summary>
    /// <param name="key"></param>
    public static void RemovePrefForKey(string key)
    {
        // Only EPP is cleared. The cached entry in prefValues remains, so GetValue keeps returning
        // it.
        EPP.DeleteKey(key);
    }

    #region because we are fat and lazy

    /// <summary>
    /// Sets the value corresponding to the current character Slot
    /// </summary>
    /// <param name="aPrefName"></param>
    /// <param name="aValue"></param>
    public static void SetValueCSPM<T>(string aPrefName, T aValue)
    {
        // Slot and mode are read from prefs on each call. The mode itself is stored per slot.
        PrefsWriter.SetValue<T>(aPrefName + "Slot_" + GetValue<int>("CharacterSlot", 0) + "_Mode_" + GetValueCS<int>("PlayerMode", 0), aValue);
    }

    public static void SetValueCSPM<T>(string aPrefName, T aValue, int slot, int mode)
    {
        PrefsWriter.SetValue<T>(aPrefName + "Slot_" + slot + "_Mode_" + mode, aValue);
    }

    public static void SetValueCS<T>(string aPrefName, T aValue)
    {
        PrefsWriter.SetValue<T>(aPrefName + "Slot_" + GetValue<int>("CharacterSlot", 0), aValue);
    }

    public static void SetValueCS<T>(string aPrefName, T aValue, int slot)
    {
        PrefsWriter.SetValue<T>(aPrefName + "Slot_" + slot, aValue);
    }

    public static T GetValueCS<T>(string aPrefName, T aDefaultValue)
    {
        return PrefsWriter.GetValue<T>(aPrefName + "Slot_" + GetValue<int>("CharacterSlot", 0), aDefaultValue);
    }

    public static T GetValueCS<T>(string aPrefName, T aDefaultValue, int slot)
    {
        return PrefsWriter.GetValue<T>(aPrefName + "Slot_" + slot, aDefaultValue);
    }

    public static T GetValueCSPM<T>(string aPrefName, T aDefaultValue)
    {
        return PrefsWriter.GetValue<T>(aPrefName + "Slot_" + GetValue<int>("CharacterSlot", 0) + "_Mode_" + GetValueCS<int>("PlayerMode", 0), aDefaultValue);
    }

    public static T GetValueCSPM<T>(string aPrefName, T aDefaultValue, int playerMode)
    {
        return PrefsWriter.GetValue<T>(aPrefName + "Slot_" + GetValue<int>("CharacterSlot", 0) + "_Mode_" + playerMode, aDefaultValue);
    }

    public static T GetValueCSPM<T>(string aPrefName, T aDefaultValue, int slot, int playerMode)
    {
        return PrefsWriter.GetValue<T>(aPrefName + "Slot_" + slot + "_Mode_" + playerMode, aDefaultValue);
    }

    #endregion

    /// <summary>
    /// Sets the value for the specified pref
    /// </summary>
    /// <param name="aPrefName"></param>
    /// <param name="aValue"></param>
    public static void SetValue<T>(string aPrefName, T aValue)
    {
        if (!prefValues.ContainsKey(aPrefName))
            prefValues.Add(aPrefName, aValue);
        // The cache is updated before EPP, so reads in this session see the new value.
        prefValues[aPrefName] = aValue;
        EPP.SetValue(aPrefName, aValue);
    }

    public static void SetPlayerIDAndName(int aID, string aName, bool aPrestigeMode, int multiplayerVersionNumber)
    {
        HostInfo hostInfo = new HostInfo(aName, aPrestigeMode);
        hostInfo.multiplayerVersionNumber = multiplayerVersionNumber;
        if (!networkPlayersInfo.ContainsKey(aID))
            networkPlayersInfo.Add(aID, hostInfo);

        networkPlayersInfo[aID] = hostInfo;
    }

    /// <summary>
    /// Returns the pref value for the specified pref if it exists (and it is not 0 type)
    /// If it doesn't exists or it is of different type - returns the provided default value
    /// </summary>
    /// <param name="aPrefName"></param>
    /// <returns></returns>
    public static T GetValue<T>(string aPrefName, T aDefaultValue)
    {
        // The first read caches EPP's result, default included. Later calls with a different
        // default still get the cached value.
        try {
            //get from dictionary or set the value from EPP
            if (!prefValues.ContainsKey(aPrefName)) {
                aDefaultValue = (T)EPP.GetValue(aPrefName, aDefaultValue);
                prefValues.Add(aPrefName, aDefaultValue);
            }
            // Unboxing needs the exact stored type, so reading an int entry as float lands in the
            // catch.
            return (T)prefValues[aPrefName];
        } catch (System.Exception e) {
            UnityEngine.Debug.LogError("Error reading prefs: " + e.Message + " " + aPrefName + ": " + EPP.GetValue(aPrefName, aDefaultValue));
            // The fallback ignores aDefaultValue. For T other than bool and float it is a boxed
            // int, which unboxes only when T is int.
            if (typeof(T).Equals(typeof(bool))) {
                return (T)(object)false;
            } else if (typeof(T).Equals(typeof(float))) {
                return (T)(object)0f;
            } else {
                return (T)(object)0;
            }
        }
    }


    /// <summary>
    /// Returns a string containing a combination between the index and the item
    /// </summary>
    /// <param name="aList"></param>
    /// <returns></returns>
    public static string ListToString<T>(List<T> aList)
    {
        string aux = string.Empty;
        int index = 0;
        foreach (T item in aList) {
            aux += " | [" + index + "] = " + item.ToString();
            index++;
            // A line break follows every third item.
            if (index % 3 == 0)
                aux += "\n";
        }
        return "Count = " + index + "\n" + aux;
    }

    /// <summary>
    /// Returns a string containing a combination between the key and the value
    /// </summary>
    /// <param name="aDictionary"></param>
    /// <returns></returns>
    public static string DictionaryToString<K, V>(Dictionary<K, V> aDictionary)
    {
        string aux = string.Empty;
        int index = 0;
        foreach (KeyValuePair<K, V> item in aDictionary) {
            aux += "\"" + item.Key.ToString() + "\";\"" + item.Value.ToString() + "\"";
            index++;
            aux += "\n";
        }
        return "Count = " + index + "\n" + aux;
    }

    /// <summary>
    /// Checks if the pref already exists
    /// </summary>
    /// <param name="aPrefName"></param>
    /// <returns></returns>
    public static bool ContainPref(string aPrefName)
    {
        // Checks only the cache. A key held by EPP but not yet read or written this session gives
        // false.
        return prefValues.ContainsKey(aPrefName);
    }

    #endregion
}
