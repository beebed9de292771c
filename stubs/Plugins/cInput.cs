// Stand-in for cInput (the key remapping plugin): named actions mapped to a primary and a secondary input (a KeyCode
// name, or a Unity axis name ending in + or -), read through Unity's Input; ChangeKey assigns the next key pressed.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class cInput
{
	static readonly Dictionary<string, string[]> inputs = new Dictionary<string, string[]>();

	public static bool scanning { get { return PluginRunner.Exists && PluginRunner.Instance.scanAction != null; } }

	public static void SetKey(string action, string primary, string secondary)
	{
		inputs[action] = new[] { primary, secondary };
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
		string[] pair;
		return inputs.TryGetValue(action, out pair) ? pair[index - 1] : "None";
	}

	public static void ChangeKey(string action, int index, bool mouseAxis)
	{
		PluginRunner runner = PluginRunner.Instance;
		runner.scanAction = action;
		runner.scanIndex = index;
		runner.scanFrame = Time.frameCount;
	}

	internal static void SetInput(string action, int index, string input)
	{
		if (!inputs.ContainsKey(action))
			inputs[action] = new[] { "None", "None" };
		inputs[action][index - 1] = input;
	}

	static bool Held(string input)
	{
		KeyCode key;
		if (input.EndsWith("+") || input.EndsWith("-"))
			return Input.GetAxis(input.Substring(0, input.Length - 1)) * (input.EndsWith("+") ? 1 : -1) > 0.5f;
		return Enum.TryParse(input, out key) && Input.GetKey(key);
	}
}
