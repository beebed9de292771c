using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

// The GamePlay scene of the host's scene table (Scenes), started for a test.
public static class GamePlayScene
{
	public static GamePlayController Boot(int level, PlayMode mode = PlayMode.SinglePlayer, int maxEnemies = 5)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
		Engine.Reset();
		PrefsWriter.prefValues.Clear();
		PrefsWriter.PlayMode = mode;
		PrefsWriter.SetValue("LevelToLoad", level);
		// as the main menu leaves them after the first run: the first level open, the tutorials seen
		PrefsWriter.SetValueCS("noob at device", false);
		PrefsWriter.SetValueCSPM("LevelUnlockedBridge", true);
		// the default controls, whatever other tests bound
		JoyStickInputHelper.SetupGenericController();
		Scenes.MaxEnemies = maxEnemies;
		Scenes.Register();
		Application.LoadLevel("GamePlay");
		Engine.Run(3);
		return GamePlayController.Instance;
	}

	// Boot, then the death screen's Restart: a round with the player spawned and the first muffin down.
	public static GamePlayController StartRound(int level, int maxEnemies = 5)
	{
		GamePlayController gc = Boot(level, PlayMode.SinglePlayer, maxEnemies);
		GamePlayController.Handler.OnButtonRestartPressed();
		Engine.Run(60);
		return gc;
	}

	public static MuffinScript ActiveMuffin()
	{
		return Instantiator.Instance.muffinPools[0].Items.Find(m => m.gameObject.activeSelf);
	}
}
