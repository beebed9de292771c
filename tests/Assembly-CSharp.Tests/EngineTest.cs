using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// What the tests share: each starts as a new program would, on a save folder of its own (all gone afterwards), with
// the engine, the game's caches and its sound options reset, and keeps the exceptions that the
// game logs.
public abstract class EngineTest : IDisposable
{
	protected readonly List<string> exceptions = new List<string>();
	/// <summary>
	/// Each test object has its own temporary folder holding all of its saves. Dispose deletes it
	/// with everything in it.
	/// </summary>
	readonly string saves = Directory.CreateTempSubdirectory("muffin-").FullName;

	protected EngineTest()
	{
		NewSave();
		// The handler is added after the first restart and removed in Dispose. The event is
		// static, so a handler left on it would keep filling the list of a finished test.
		Application.logMessageReceived += OnLog;
	}

	// a new save folder, the program started on it
	protected string NewSave()
	{
		string save = Directory.CreateDirectory(Path.Combine(saves, Guid.NewGuid().ToString("N"))).FullName;
		Restart(save);
		return save;
	}

	// the program started (again) on a save: the engine and the game's caches reset, the options it keeps in memory as
	// it starts them
	protected static void Restart(string save)
	{
		// This is set before the engine is reset. The tests read this variable back as the current
		// save's folder when they restart on the same save.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", save);
		Engine.Reset();
		PrefsWriter.prefValues.Clear();
		// The static instance is nulled through reflection, so the next use of Language builds it
		// again from the save now in use.
		typeof(Language).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		PrefsWriter.PlayMode = PlayMode.NotSet;
		AudioUtils.SfxOn = VoiceManager.VfxOn = MusicManager.MusicOn = true;
		GeneralPurposeVariables.skipToLevelSelectMenuInMainMenu = GeneralPurposeVariables.skipToPrestigeModeSelectInMainMenu = false;
	}

	public virtual void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		Engine.Reset();
		Directory.Delete(saves, true);
	}

	void OnLog(string condition, string stackTrace, LogType type)
	{
		// Only exceptions are kept. Errors, asserts and warnings logged by the game never fail
		// NoExceptions.
		if (type == LogType.Exception)
			exceptions.Add(condition + "\n" + stackTrace);
	}

	// a click: the mouse moved to a point of the screen, pressed and released there
	protected static void Click(Vector3 at)
	{
		// The pointer is moved there first with no button (-1), so the press lands where the
		// pointer already is.
		Engine.SetMouse(at, -1, false);
		Engine.Step();
		Engine.SetMouse(at, 0, true);
		Engine.Step();
		Engine.SetMouse(at, 0, false);
		Engine.Step();
	}

	// a click on a button where the camera that sees its layer shows it (the camera that the button measures itself by),
	// then the frames that its press takes
	protected static void Click(Component button)
	{
		// The shift binds tighter than the mask, so this tests one layer bit: layer 5 gives 1 << 5
		// = 32. If no camera sees that layer, camera is null and the next line throws.
		Camera camera = Array.Find(Camera.allCameras, c => (c.cullingMask & 1 << button.gameObject.layer) != 0);
		Click(camera.WorldToScreenPoint(button.transform.position));
		// Twenty frames after the release, for what the press sets going.
		Engine.Run(20);
	}

	protected void NoExceptions()
	{
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
	}
}
