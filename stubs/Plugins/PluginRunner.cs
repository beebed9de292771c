// Part of the plugin stand-ins, standing in for the plugins' own hidden objects: answers that a plugin gives
// "later" (in the next frame, as the services answer) and cInput's scan for the next key pressed.
using System;
using System.Collections.Generic;
using UnityEngine;

class PluginRunner : MonoBehaviour
{
	static PluginRunner instance;
	readonly List<Action> later = new List<Action>();
	internal string scanAction;
	internal int scanIndex, scanFrame;

	internal static PluginRunner Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("PluginRunner");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<PluginRunner>();
			}
			return instance;
		}
	}

	internal static bool Exists { get { return instance != null; } }

	internal static void Later(Action action)
	{
		Instance.later.Add(action);
	}

	void Update()
	{
		Action[] now = later.ToArray();
		later.Clear();
		foreach (Action action in now)
			action();
		if (scanAction != null && Time.frameCount > scanFrame)
			foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
				if (key != KeyCode.None && Input.GetKeyDown(key))
				{
					cInput.SetInput(scanAction, scanIndex, key.ToString());
					scanAction = null;
					break;
				}
	}
}
