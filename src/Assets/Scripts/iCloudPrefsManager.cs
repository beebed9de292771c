/*
 * Forms per-slot preference key names and answers reads from PrefsWriter; the cloud flag starts
 * true and has no setter here, and the write, sync and delete methods have empty bodies, so they
 * return without storing anything.
 */
using UnityEngine;

class iCloudPrefsManager
{
	private static bool iCloudAvailable = true;
	
	public static bool ICloudAvailable
	{
		get {
			return iCloudAvailable;
		}
	}

	public static void SetPlayerPrefsForAllSlotsAndModes()
	{
	}
	
	public static void SetPlayerPrefs()
	{
	}

	private static void SendPlayerPrefs()
	{
	}
	
	private static void SendPlayerPrefsForSlotAndMode(int slot, int mode)
	{
	}
	
	public static void Synchronize()
	{

	}
	
	public static void SetValueCS<T>(string aPrefName, T aValue, bool playerModeDependent)
	{
	}
	
	public static void SetValueCS<T>(string aPrefName, T aValue, bool playerModeDependent, int slot, int mode)
	{
	}

	public static void SetMaxValue(string key, int value)
	{
	}

	
	public static void SetValue(string key, object aValue)
	{
	}
	
	private static void SetString(string key, string value)
	{

		if(iCloudAvailable)
		{
		}
	}
	
	private static void SetInt(string key, int value)
	{
		if(iCloudAvailable)
		{
		}
	}
	
	private static void SetDouble(string key, double value)
	{
		if(iCloudAvailable)
		{
		}
	}
	
	private static void SetBool(string key, bool value)
	{
		if(iCloudAvailable)
		{
		}
	}
	


	public static int GetInt(string key)
	{
		if(iCloudAvailable)
		{
		}
		// Whatever the flag, the value is read from PrefsWriter with 0 passed as the default.
		return PrefsWriter.GetValue<int>(key, 0);
	}

	public static bool HasKey(string key)
	{
		// Returns false for every key, so no key is ever reported as present by this method.
		return false;
		
	}


	public static bool GetBool(string key)
	{
		return PrefsWriter.GetValue<bool>(key, false);
	}

	public static void GetICloudValueAndSaveInPrefs(string key)
	{
	}

	public static void Delete()
	{
	}
	



	/// <summary>
	/// Appends the stored character slot, plus the player mode when mode-dependent, each read with
	/// 0 as the default: "Score" in slot 2, mode 1 gives "ScoreSlot_2_Mode_1", or "ScoreSlot_2"
	/// when not mode-dependent.
	/// </summary>
	public static string GetName(string aPrefName, bool playerModeDependent)
	{
		if(playerModeDependent)
		{
			return aPrefName + "Slot_" + PrefsWriter.GetValue<int>("CharacterSlot", 0) + "_Mode_" + PrefsWriter.GetValueCS<int>("PlayerMode", 0);
		}
		
		return aPrefName + "Slot_" + PrefsWriter.GetValue<int>("CharacterSlot", 0);

	}	
	
	/// <summary>
	/// Same layout from an explicit slot and mode, so it yields the other overload's name when
	/// these equal the stored values.
	/// </summary>
	public static string GetName(string aPrefName, int slot, int mode, bool playerModeDependent)
	{
		if(playerModeDependent)
		{
			return aPrefName + "Slot_" + slot + "_Mode_" + mode;
		}
		
		return aPrefName + "Slot_" + slot;
		
	}	
}
