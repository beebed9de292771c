using UnityEngine;
using Xunit;

// The GamePlay scene of the host's scene table (Scenes), started for a test as host/Program.cs starts the game.
public static class GamePlayScene
{
	// the program started (again) on the test's save, straight into the level
	public static GamePlayController Boot(int level, PlayMode mode = PlayMode.SinglePlayer, int maxEnemies = 5)
	{
		// The prefs held in memory are cleared and set before the scene loads, so GamePlay reads
		// these values as it starts.
		Engine.Reset();
		PrefsWriter.prefValues.Clear();
		PrefsWriter.PlayMode = mode;
		PrefsWriter.SetValue("LevelToLoad", level);
		// as the main menu leaves them after the first run: the first level open, the tutorials seen
		PrefsWriter.SetValueCS("noob at device", false);
		PrefsWriter.SetValueCSPM("LevelUnlockedBridge", true);
		// This is read by the scene table as the level is built. The tests pass 0 to keep enemies
		// out of a round.
		Scenes.MaxEnemies = maxEnemies;
		Engine.RegisterScene("MainMenu", Scenes.MainMenu());
		Scenes.Register();
		Application.LoadLevel("GamePlay");
		// Three frames, for the scene's objects to start and the death screen to come up.
		Engine.Run(3);
		return GamePlayController.Instance;
	}

	// Boot, then the death screen's Restart: a round with the player spawned and the first muffin down.
	public static GamePlayController StartRound(int level, int maxEnemies = 5)
	{
		return StartRound(Boot(level, PlayMode.SinglePlayer, maxEnemies));
	}

	public static GamePlayController StartRound(GamePlayController gc)
	{
		gc.pauseMenuController.buttonRestart.ButtonClicked();
		// Sixty frames, one second at the 60 a second that RunUntil counts by, for the player and
		// first muffin to spawn.
		Engine.Run(60);
		return gc;
	}

	public static MuffinScript ActiveMuffin()
	{
		// Pool 0 holds the round's muffins. This is null while none is active, as before the first
		// Restart.
		return Instantiator.Instance.muffinPools[0].Items.Find(m => m.gameObject.activeSelf);
	}

	// a touch at the middle of a HUD button, as the main camera sees it
	public static Touch TouchOn(Component button)
	{
		Rect r = InputManager.TranslateButtonPoz(button.GetComponent<Collider>(), Camera.main);
		// The middle of the rectangle: a rect at x 100 with width 40 gives 120.
		return new Touch { position = new Vector2(r.x + r.width / 2, r.y + r.height / 2), phase = TouchPhase.Began };
	}

	// A finger put on the layout editor's button at a point of the editor's plane, held, then lifted.
	public static void Drag(GUILayoutCreator editor, float x, float y)
	{
		Engine.SetTouches(TouchAt(editor, x, y, TouchPhase.Began));
		// Held for two frames, so the press is seen as Began before the Ended comes.
		Engine.Run(2);
		Engine.SetTouches(TouchAt(editor, x, y, TouchPhase.Ended));
		Engine.Step();
	}

	// A finger on the layout editor's plane at a point, in a phase of its touch.
	public static Touch TouchAt(GUILayoutCreator editor, float x, float y, TouchPhase phase)
	{
		return new Touch { position = Camera.main.WorldToScreenPoint(editor.transform.TransformPoint(new Vector3(x, y, 0f))), phase = phase };
	}

	public static void Near(Vector3 expected, Vector3 actual)
	{
		// The check is within a thousandth of a unit, not exact, since positions pass through
		// screen points and back.
		Assert.True((expected - actual).magnitude < 0.001f, expected + " != " + actual);
	}
}
