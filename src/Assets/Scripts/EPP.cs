/*
 * Typed values in PlayerPrefs, which holds only ints, floats and strings. Bools are stored as 1 or
 * 0 and anything else as its ToString text. GetValue picks its getter from the runtime type of the
 * default, so a key must be read with a default of the type it was written with.
 */
using UnityEngine;

/// <summary>
/// Typed values kept in PlayerPrefs: a value comes back as the runtime type of the default it is read with.
/// </summary>
public static class EPP
{
	public static void SetValue(string key, object value)
	{
		if (value is int)
			PlayerPrefs.SetInt(key, (int)value);
		else if (value is float)
			PlayerPrefs.SetFloat(key, (float)value);
		else if (value is bool)
			PlayerPrefs.SetInt(key, (bool)value ? 1 : 0);
		else
			PlayerPrefs.SetString(key, value.ToString());
	}

	public static object GetValue(string key, object defaultValue)
	{
		// A missing key returns the given default object itself.
		if (!PlayerPrefs.HasKey(key))
			return defaultValue;
		if (defaultValue is int)
			return PlayerPrefs.GetInt(key, (int)defaultValue);
		if (defaultValue is float)
			return PlayerPrefs.GetFloat(key, (float)defaultValue);
		// A stored bool reads true only when the int is exactly 1.
		if (defaultValue is bool)
			return PlayerPrefs.GetInt(key, (bool)defaultValue ? 1 : 0) == 1;
		// Any other default is cast to string, so it must be a string or null or the cast throws.
		return PlayerPrefs.GetString(key, (string)defaultValue);
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	public static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static float GetFloat(string key, float defaultValue)
	{
		return PlayerPrefs.GetFloat(key, defaultValue);
	}

	public static void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}
}
