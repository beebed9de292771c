// Stand-in for cInput (the key remapping plugin): named actions mapped to a primary and a secondary input (a KeyCode
// name, or a Unity axis name ending in + or -), read through Unity's Input and kept in PlayerPrefs as cInput keeps
// them; ChangeKey assigns the next key pressed.
using System;
using UnityEngine;

public static class cInput
{
	public static bool scanning { get { return PluginRunner.Exists && PluginRunner.Instance.scanAction != null; } }

	public static void SetKey(string action, string primary, string secondary)
	{
		SetInput(action, 1, primary);
		SetInput(action, 2, secondary);
	}

	public static bool GetKey(string action)
	{
		return Held(GetText(action, 1)) || Held(GetText(action, 2));
	}

	public static bool GetKeyDown(string action)
	{
		KeyCode key;
		return (Enum.TryParse(GetText(action, 1), out key) && Input.GetKeyDown(key)) || (Enum.TryParse(GetText(action, 2), out key) && Input.GetKeyDown(key));
	}

	public static string GetText(string action, int index = 1)
	{
		return PlayerPrefs.GetString("cInput_" + action + "_" + index, "None");
	}

	/// <summary>
	/// mouseAxis is ignored and only keys are scanned, while cInput would then also accept a mouse
	/// axis.
	/// </summary>
	public static void ChangeKey(string action, int index, bool mouseAxis)
	{
		PluginRunner runner = PluginRunner.Instance;
		runner.scanAction = action;
		runner.scanIndex = index;
		runner.scanFrame = Time.frameCount;
	}

	internal static void SetInput(string action, int index, string input)
	{
		PlayerPrefs.SetString("cInput_" + action + "_" + index, input);
	}

	static bool Held(string input)
	{
		KeyCode key;
		if (input.EndsWith("+") || input.EndsWith("-"))
			return Input.GetAxis(input.Substring(0, input.Length - 1)) * (input.EndsWith("+") ? 1 : -1) > 0.5f;
		return Enum.TryParse(input, out key) && Input.GetKey(key);
	}
}
