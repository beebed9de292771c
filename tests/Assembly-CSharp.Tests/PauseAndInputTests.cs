using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Pause menu, gameplay input, touch-button layout, tutorial and camera (issue 8).
public class PauseAndInputTests : IDisposable
{
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "muffin-pause-" + Guid.NewGuid().ToString("N"));
	readonly List<string> errors = new List<string>();

	public PauseAndInputTests()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
		Engine.Reset();
		PrefsWriter.prefValues.Clear();
		// a single player game with the default controls, whatever other tests left
		PrefsWriter.PlayMode = PlayMode.SinglePlayer;
		JoyStickInputHelper.SetupGenericController();
		GeneralPurposeVariables.skipToLevelSelectMenuInMainMenu = false;
		Application.logMessageReceived += Log;
	}

	public void Dispose()
	{
		PurchaseAndroid.m_showVipState = false;
		Application.logMessageReceived -= Log;
		Engine.Reset();
		if (Directory.Exists(dataPath))
			Directory.Delete(dataPath, true);
	}

	void Log(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Exception || type == LogType.Error)
			errors.Add(condition + "\n" + stackTrace);
	}

	static void Press(KeyCode key, bool down)
	{
		Engine.SetKey(key, down);
		Engine.Step();
	}

	[Fact]
	public void KeysAGamepadAndTheHudButtonsMoveThePlayerAndRaiseTheButtonEvents()
	{
		var rig = new GamePlayRig();
		rig.Play();
		var raised = new List<string>();
		rig.input.onPerkButtonPressed += (sender, e) => raised.Add("perk");
		rig.input.onPauseButtonPressed += (sender, e) => raised.Add("pause");
		rig.input.onDianmingButtonPressed += (sender, e) => raised.Add("item 0");
		rig.input.onChangeRoleButtonPressed += (sender, e) => raised.Add("item 1");
		rig.input.onStopChangeRoleButtonPressed += (sender, e) => raised.Add("item 2");
		PlayerController player = rig.Player;

		// the keys
		Engine.SetKey(KeyCode.RightArrow, true);
		Engine.SetKey(KeyCode.UpArrow, true);
		Press(KeyCode.Space, true);
		Assert.Equal(new Vector2(1f, 1f), player.movementVector);
		Assert.True(player.jumpStartButton);
		Assert.True(player.shootButton);
		Engine.SetKey(KeyCode.RightArrow, false);
		Engine.SetKey(KeyCode.UpArrow, false);
		Press(KeyCode.Space, false);
		Assert.Equal(Vector2.zero, player.movementVector);
		Assert.False(player.shootButton);

		// a gamepad: the stick and the generic preset's jump button
		Engine.SetAxis("Horizontal", -1f);
		Press(KeyCode.JoystickButton2, true);
		Assert.Equal(new Vector2(-1f, 1f), player.movementVector);
		Engine.SetAxis("Horizontal", 0f);
		Press(KeyCode.JoystickButton2, false);

		// the perk and the items; an item is used once per half second and counted down
		Press(KeyCode.E, true);
		Press(KeyCode.E, false);
		Engine.Run(40);
		Press(KeyCode.J, true);
		Press(KeyCode.J, false);
		Assert.Equal(new[] { "perk", "item 0" }, raised);
		Assert.Equal(2, rig.gc.GetItemCount(0));

		// the touches on the HUD buttons' rectangles
		Engine.SetTouches(GamePlayRig.TouchOn(rig.input.buttonLeft, rig.mainCamera), GamePlayRig.TouchOn(rig.input.buttonAttack, rig.mainCamera));
		Engine.Step();
		Assert.Equal(-1f, player.movementVector.x);
		Assert.True(player.shootButton);
		Engine.SetTouches(GamePlayRig.TouchOn(rig.input.buttonPause, rig.mainCamera));
		Engine.Step();
		Assert.Equal(0f, player.movementVector.x);
		Assert.Equal("pause", raised[raised.Count - 1]);
		Assert.True(rig.gc.InPauseMenu);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void WithTheMenusOptionOnTheStickUpJumpsAndWithItOffItDoesNot(bool option)
	{
		// the option set in the main menu, then a game on the Bridge
		PrefsWriter.SetValue("FIRST_TIME_RUNNING_GAME", false);
		Engine.RegisterScene("MainMenu", Scenes.MainMenu());
		Scenes.Register();
		Application.LoadLevel("MainMenu");
		Engine.Run(2);
		MainMenuView menu = MainMenuView.Instance;
		menu.buttonOptions.ButtonClicked();
		if (option)
			menu.buttonJoystickUpToggle.ButtonClicked();
		menu.buttonBackOptions.ButtonClicked();
		menu.buttonSinglePlayer.ButtonClicked();
		menu.playerModesPool.GetChild(0).GetComponent<Button>().ButtonClicked();
		menu.buttonPlayLevelSelect.ButtonClicked();
		Engine.Run(60);
		PlayerController player = GamePlayController.Instance.playerController;
		Assert.True(player.Alive);

		float ground = player.transform.position.y;
		Engine.SetAxis("Vertical", 1f);
		Engine.Run(15);
		Assert.Equal(option, player.transform.position.y > ground + 1f);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	static BoxCollider Box(Component button)
	{
		return (BoxCollider)button.GetComponent<Collider>();
	}

	[Fact]
	public void InitUIPlacesTheButtonsAndTheirTouchRectanglesByThePhoneLayoutOrTheSavedOne()
	{
		var rig = new GamePlayRig();
		rig.Play();
		Assert.Equal(new Vector3(-9.4f, -3.5f, 0f), rig.input.buttonLeft.localPosition);
		Assert.Equal(new Vector3(3f, -3.5f, 0f), rig.input.buttonAttack.localPosition);
		Assert.Equal(new Vector3(2f, 2f, 1f), Box(rig.input.buttonAttack).size);
		Engine.SetTouches(GamePlayRig.TouchOn(rig.input.buttonAttack, rig.mainCamera));
		Engine.Step();
		Assert.True(rig.Player.shootButton);

		// a layout saved by the layout editor: the attack button moved, grown and its collider made larger
		PrefsWriter.SetValue("rebel at device", true);
		foreach (var value in new[] { ("guiLocalPos", new Vector3(1f, -2f, 0f)), ("guiLocalScale", Vector3.one * 1.5f), ("guiColSize", new Vector3(3f, 3f, 1f)) })
		{
			PrefsWriter.SetValue(value.Item1 + "AttackX", value.Item2.x);
			PrefsWriter.SetValue(value.Item1 + "AttackY", value.Item2.y);
			PrefsWriter.SetValue(value.Item1 + "AttackZ", value.Item2.z);
		}
		Engine.Reset();
		rig = new GamePlayRig();
		rig.Play();
		Assert.Equal(new Vector3(1f, -2f, 0f), rig.input.buttonAttack.localPosition);
		Assert.Equal(Vector3.one * 1.5f, rig.input.buttonAttack.localScale);
		Assert.Equal(new Vector3(3f, 3f, 1f), Box(rig.input.buttonAttack).size);
		Assert.Equal(new Vector3(-9.4f, -3.5f, 0f), rig.input.buttonLeft.localPosition);
		Engine.SetTouches(GamePlayRig.TouchOn(rig.input.buttonAttack, rig.mainCamera));
		Engine.Step();
		Assert.True(rig.Player.shootButton);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	// A finger put on the layout editor's button at a point of the world, held, then lifted.
	static void Drag(GamePlayRig rig, float x, float y)
	{
		Vector2 at = rig.mainCamera.WorldToScreenPoint(new Vector3(x, y, 0f));
		Engine.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
		Engine.Run(2);
		Engine.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
		Engine.Step();
	}

	[Fact]
	public void TheLayoutEditorMovesAndResizesTheButtonsAndSavesTheLayoutThatTheGameThenUses()
	{
		var rig = new GamePlayRig();
		rig.Play();
		Press(KeyCode.Escape, true);
		rig.pause.buttonOptions.ButtonClicked();
		rig.pause.buttonSetGameplayButtonPositions.ButtonClicked();
		Engine.Step();
		GUILayoutCreator editor = rig.editor;
		Assert.True(editor.gameObject.activeInHierarchy);
		Assert.Equal(new Vector3(5f, -3.5f, 0f), editor.jump.transform.localPosition);

		// dragged: the button follows the finger, but not off the screen
		Drag(rig, 5.3f, -3.2f);
		Assert.Equal(new Vector3(5.3f, -3.2f, 0f), editor.jump.transform.localPosition);
		Drag(rig, -9.8f, -3.5f);
		Assert.Equal(new Vector3(-9.4f, -3.5f, 0f), editor.arrowLeft.transform.localPosition);

		// + and - resize them, by a tenth of the layout's size; grown, the jump button can't go over the attack button
		for (int i = 0; i < 9; i++)
			editor.buttonPlusSize.ButtonClicked();
		Assert.Equal(1.9f, editor.attack.transform.localScale.x, 3);
		Drag(rig, 4.5f, -3.2f);
		Assert.Equal(new Vector3(5.3f, -3.2f, 0f), editor.jump.transform.localPosition);
		editor.buttonMinusSize.ButtonClicked();
		Assert.Equal(1.8f, editor.jump.transform.localScale.x, 3);

		// Reset: the layout's places and sizes again
		rig.pause.buttonResetButtonPositions.ButtonClicked();
		Assert.Equal(new Vector3(5f, -3.5f, 0f), editor.jump.transform.localPosition);
		Assert.Equal(Vector3.one, editor.jump.transform.localScale);

		// Back saves the places, sizes and colliders
		Drag(rig, 5.3f, -3.2f);
		editor.buttonPlusSize.ButtonClicked();
		rig.pause.buttonBackButtonPositions.ButtonClicked();
		Assert.False(editor.gameObject.activeInHierarchy);
		Assert.True(rig.pause.buttonOptionsBack.gameObject.activeInHierarchy);
		Assert.True(PrefsWriter.GetValue("rebel at device", false));
		Assert.Equal(5.3f, PrefsWriter.GetValue("guiLocalPosJumpX", 0f), 3);
		Assert.Equal(1.1f, PrefsWriter.GetValue("guiLocalScaleJumpX", 0f), 3);
		Assert.Equal(Box(editor.jump).size.x, PrefsWriter.GetValue("guiColSizeJumpX", 0f));

		// and the game plays with them
		rig.pause.buttonOptionsBack.ButtonClicked();
		rig.pause.buttonResumeGame.ButtonClicked();
		Assert.Equal(new Vector3(5.3f, -3.2f, 0f), rig.input.buttonJump.localPosition);
		Assert.Equal(Vector3.one * 1.1f, rig.input.buttonJump.localScale);
		Assert.Equal(Box(editor.jump).size, Box(rig.input.buttonJump).size);
		Engine.SetTouches(GamePlayRig.TouchOn(rig.input.buttonJump, rig.mainCamera));
		Engine.Step();
		Assert.Equal(1f, rig.Player.movementVector.y);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void PauseShowsTheMenuAndStopsTimeAndItsButtonsGiveHelpSetTheOptionsResumeAndQuit()
	{
		Engine.RegisterScene("MainMenu");
		var rig = new GamePlayRig();
		rig.Play();
		PauseMenuController pause = rig.pause;
		GameObject menu = pause.buttonResumeGame.transform.parent.gameObject;
		Press(KeyCode.Escape, true);
		Assert.True(menu.activeInHierarchy);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(rig.gc.InPauseMenu);
		Assert.False(rig.input.buttonLeft.gameObject.activeInHierarchy);

		pause.buttonHelp.ButtonClicked();
		Assert.True(pause.buttonHelpBack.gameObject.activeInHierarchy);
		Assert.False(menu.activeInHierarchy);
		pause.buttonHelpBack.ButtonClicked();
		Assert.True(menu.activeInHierarchy);

		// the options write their prefs
		pause.buttonOptions.ButtonClicked();
		pause.buttonSoundToggle.ButtonClicked();
		pause.buttonMusicToggle.ButtonClicked();
		pause.buttonVoiceFXToggle.ButtonClicked();
		pause.buttonBluetoothToggle.ButtonClicked();
		Assert.False(PrefsWriter.GetValue("SoundOn", true));
		Assert.False(AudioUtils.SfxOn);
		Assert.False(PrefsWriter.GetValue("MusicOn", true));
		Assert.False(MusicManager.MusicOn);
		Assert.False(PrefsWriter.GetValue("VoiceFxOn", true));
		Assert.True(PrefsWriter.GetValue("BluetoothArcadeOn", false));
		Assert.Equal("Sound\nOff", pause.buttonSoundToggle.buttonText.text);
		pause.buttonSoundToggle.ButtonClicked();
		Assert.True(PrefsWriter.GetValue("SoundOn", false));
		pause.buttonOptionsBack.ButtonClicked();
		Assert.True(menu.activeInHierarchy);

		// Resume: the menu goes, the HUD comes back and after the count down the game runs
		pause.buttonResumeGame.ButtonClicked();
		Assert.False(menu.activeInHierarchy);
		Assert.False(rig.gc.InPauseMenu);
		Assert.True(rig.input.buttonLeft.gameObject.activeInHierarchy);
		Engine.Run(4 * 60);
		Assert.Equal(1f, Time.timeScale);

		// Quit, once confirmed, keeps the run and goes to the menu
		rig.gc.eventsHandler.MuffinsGathered = 12;
		Press(KeyCode.Escape, true);
		pause.buttonQuitToMenu.ButtonClicked();
		Assert.True(pause.buttonQuitYes.gameObject.activeInHierarchy);
		pause.buttonQuitNo.ButtonClicked();
		Assert.True(menu.activeInHierarchy);
		pause.buttonQuitToMenu.ButtonClicked();
		pause.buttonQuitYes.ButtonClicked();
		Engine.Step();
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(12, PrefsWriter.GetValueCSPM("TOTAL_COUNT", 0));
		Assert.Equal(12, PrefsWriter.GetValueCSPM("LevelHighScore_" + GConst.LevelByNumber(2), 0));
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	// The player dies as the game has it: no longer alive, then the mode's handler takes over.
	static void Die(GamePlayRig rig)
	{
		rig.Player.Alive = false;
		rig.gc.eventsHandler.OnPlayerDied(rig.Player);
		Engine.Step();
	}

	[Fact]
	public void AfterDeathThePerkMenuShowsTheNextUnlockAndRestartsOrGoesToTheLevelSelect()
	{
		Engine.RegisterScene("MainMenu");
		PrefsWriter.SetValueCSPM("TOTAL_COUNT", 150);
		PrefsWriter.SetValueCSPM("PerkSlots", 1);
		var rig = new GamePlayRig();
		rig.Play();
		PauseMenuController pause = rig.pause;
		rig.gc.eventsHandler.MuffinsGathered = 10;
		Die(rig);
		Assert.True(pause.groupAfterDeathMenu.activeInHierarchy);
		Assert.True(rig.gc.InPauseMenu);
		// 160 muffins: the next character needs 200
		Assert.True(pause.nextUnlockText[1].transform.parent.gameObject.activeSelf);
		Assert.Equal("40", pause.textMeshUnlockCost.text);
		// the one perk unlocked, or none
		Assert.True(pause.perkScrollList1.gameObject.activeSelf);
		Assert.Equal(2, pause.perkScrollList1.Count);
		pause.perkScrollList1.ScrollToItemNumber(0);
		Engine.Step();

		// a tap takes away each popup (the new high score first), the next restarts
		Assert.True(rig.gc.popUpSystem.IsShowingMessage);
		for (int i = 0; i < 5 && rig.gc.popUpSystem.IsShowingMessage; i++)
		{
			pause.buttonRestart.ButtonClicked();
			Engine.Run(60);
		}
		Assert.False(rig.gc.popUpSystem.IsShowingMessage);
		pause.buttonRestart.ButtonClicked();
		Engine.Run(5);
		Assert.False(pause.groupAfterDeathMenu.activeInHierarchy);
		Assert.True(rig.Player.Alive);
		Assert.Equal(1, PrefsWriter.GetValueCSPM("PERK_1", 0));
		Assert.True(rig.Player.ActivePerk[1]);

		// on every third death the store may offer its items first, then the level restarts
		Die(rig);
		pause.buttonRestart.ButtonClicked();
		Engine.Run(5);
		PurchaseAndroid.m_showVipState = true;
		Die(rig);
		pause.buttonRestart.ButtonClicked();
		PurchaseAndroid.m_showVipState = false;
		Assert.True(pause.m_itemPurchase.activeSelf);
		Assert.False(pause.gameObject.activeSelf);
		pause.CloseItemPurchase();
		Engine.Run(5);
		Assert.True(rig.Player.Alive);

		Die(rig);
		pause.buttonLevelSelect.ButtonClicked();
		Engine.Step();
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(GeneralPurposeVariables.skipToLevelSelectMenuInMainMenu);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void ARunKeepsTheHighScoreAndTheMuffinsAndItsXPRaisesTheLevelGivesPointsAndUnlocksLevels()
	{
		PrefsWriter.SetValue("LevelToLoad", 3);
		var rig = new GamePlayRig();
		rig.Play();
		PauseMenuController pause = rig.pause;

		// the level's high score, the total and the store's muffins (doubled by the store's buff)
		Assert.True(pause.MuffinCountSet(30));
		Assert.False(pause.MuffinCountSet(10));
		Assert.Equal(30, PrefsWriter.GetValueCSPM("LevelHighScore_Forest", 0));
		Assert.Equal(40, PrefsWriter.GetValueCSPM("TOTAL_COUNT", 0));
		Assert.Equal(40, ToolsFun.GetInstance().GetSongBing());
		ToolsFun.GetInstance().SaveCurrentTimeData("songBingBuff");
		ToolsFun.GetInstance().SetSongBingBuff(1);
		pause.MuffinCountSet(5);
		Assert.Equal(45, PrefsWriter.GetValueCSPM("TOTAL_COUNT", 0));
		Assert.Equal(50, ToolsFun.GetInstance().GetSongBing());

		// XP, times the Forest's 1.1: a level up and its point
		int levelUp = DifficultyManager.PlayerLevelUpAt(1);
		pause.XpSet(levelUp);
		Assert.Equal(2, PrefsWriter.GetValueCSPM("PLAYER_LEVEL", 0));
		Assert.Equal(Mathf.CeilToInt(levelUp * 1.1f) - levelUp, PrefsWriter.GetValueCSPM("XP", 0));
		Assert.Equal(1, PrefsWriter.GetValueCS("L.U.P.", 0));

		// in prestige mode half as much again
		int xp = PrefsWriter.GetValueCSPM("XP", 0);
		rig.Player.PrestigeModeLevel = 1;
		pause.XpSet(10);
		Assert.Equal(xp + 11 + 5, PrefsWriter.GetValueCSPM("XP", 0));

		// the levels that the new player level opens are unlocked, each with its popup
		rig.Player.PrestigeModeLevel = 0;
		int graveyard = DifficultyManager.PlayerLevelRequierdToUnlockLevel((int)GConst.Level.Level_Graveyard);
		while (PrefsWriter.GetValueCSPM("PLAYER_LEVEL", 0) < graveyard)
			pause.XpSet(DifficultyManager.PlayerLevelUpAt(PrefsWriter.GetValueCSPM("PLAYER_LEVEL", 0)));
		int reached = PrefsWriter.GetValueCSPM("PLAYER_LEVEL", 0);
		for (int i = 2; i < GConst.Level_Count - 1; i++)
			Assert.Equal(DifficultyManager.PlayerLevelRequierdToUnlockLevel(i) <= reached || i <= 3,
				PrefsWriter.GetValueCSPM("LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName, false));
		Engine.Run(60);
		Assert.True(rig.gc.popUpSystem.IsShowingMessage);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void TheUpgradeScreenAndTheShopOpenFromTheMenuAndAPurchaseIsRefused()
	{
		var rig = new GamePlayRig();
		rig.Play();
		PauseMenuController pause = rig.pause;
		Die(rig);
		pause.buttonLevelUpCharacters.ButtonClicked();
		Assert.True(pause.m_upcharactersObj.activeInHierarchy);
		Assert.False(pause.groupAfterDeathMenu.activeInHierarchy);

		// the shop: offline here, it says so
		pause.buttonBuyPoints.ButtonClicked();
		Assert.True(pause.m_shopLayer.gameObject.activeSelf);
		Assert.Equal(Language.Instance.GetText("CHECK_NETWORK_REACHABILITY"), pause.buyPointsConnectionMessage.text);
		pause.buttonBuyPoints5.ButtonClicked();
		Engine.Run(5);
		Assert.Equal(0, PrefsWriter.GetValueCS("L.U.P.", 0));
		pause.buttonBuyPointsConnectionBack.ButtonClicked();
		Assert.True(pause.m_upcharactersObj.activeInHierarchy);

		// buying all the characters: billing isn't there, nothing is bought
		pause.ShowBuyMoreCharactersPopUp(true);
		Engine.Step();
		PopUpScreenshotsLevels popup = Array.Find(UnityEngine.Object.FindObjectsOfType<PopUpScreenshotsLevels>(), p => p.name.EndsWith("(Clone)"));
		popup.buttonUnlockAllLevels.ButtonClicked();
		Engine.Run(5);
		Assert.Equal(Language.Instance.GetText("YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS"), pause.buyPointsConnectionMessage.text);
		Assert.True(PrefsWriter.GetValue("DEMO_MODE_CHARACTERS", true));
		Assert.True(GConst.DemoModeCharacters);

		pause.buttonBackFromLvlUpCharacters.ButtonClicked();
		Assert.False(pause.m_upcharactersObj.activeInHierarchy);
		Assert.True(pause.groupAfterDeathMenu.activeInHierarchy);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void TheTutorialHintsHideOnceThePlayerHasMovedJumpedAndShotThenEnemiesAndMuffinsStart()
	{
		var rig = new GamePlayRig();
		TutorialGUI tutorial = rig.tutorial;
		GameObject move = tutorial.tutorialMove, jump = tutorial.tutorialJump, shoot = tutorial.tutorialShoot;
		// a first game on the first level: the level is ready and the tutorial starts
		rig.gc.eventsHandler.ReadyToStartLevel();
		Engine.Run(5);
		Assert.True(tutorial.ShowingGUI);
		Assert.True(move.activeSelf && jump.activeSelf && shoot.activeSelf);
		Assert.True(rig.Player.Alive);

		Press(KeyCode.RightArrow, true);
		Press(KeyCode.RightArrow, false);
		Assert.True(move == null);
		Assert.True(jump != null && shoot != null);
		Press(KeyCode.UpArrow, true);
		Press(KeyCode.UpArrow, false);
		Assert.True(jump == null);
		Assert.False(Instantiator.Instance.StartedSpawningEnemies);
		Press(KeyCode.Space, true);
		Press(KeyCode.Space, false);
		Assert.True(shoot == null);
		Assert.False(tutorial.ShowingGUI);
		Assert.True(Instantiator.Instance.StartedSpawningEnemies);
		Engine.Run(40);
		Assert.Contains(Instantiator.Instance.normalMuffins.Items, muffin => muffin.gameObject.activeSelf);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void TheCameraFollowsThePlayerInTheLevelZoomsShakesAndTakesThePauseView()
	{
		PrefsWriter.SetValueCSPM("ZoomValue_2", 0.25f);
		var rig = new GamePlayRig();
		rig.Play();
		Camera2D cam = rig.cam;
		Transform camera = rig.mainCamera.transform;
		// the zoom saved for the level
		Assert.Equal(0.25f, cam.ZoomInPercent);

		// it follows the player, within the limits that the level hands over
		rig.Player.transform.position = new Vector3(3f, 0f, 0f);
		Engine.Step();
		Assert.Equal(3f, cam.transform.position.x, 3);
		cam.CameraLimitLeftPoint = new GameObject("Left").transform;
		cam.CameraLimitDownPoint = new GameObject("Down").transform;
		cam.CameraLimitUpPoint = new GameObject("Up").transform;
		GameObject.Find("Left").transform.position = new Vector3(-20f, 0f, 0f);
		GameObject.Find("Down").transform.position = new Vector3(0f, -5f, 0f);
		GameObject.Find("Up").transform.position = new Vector3(0f, 10f, 0f);
		cam.RecalculateLimits();
		rig.Player.transform.position = new Vector3(-50f, 0f, 0f);
		Engine.Step();
		Assert.Equal(-20f, rig.mainCamera.ViewportToWorldPoint(new Vector3(0f, 0.5f, -cam.transform.position.z)).x, 2);
		rig.Player.transform.position = Vector3.zero;
		Engine.Step();

		// zoomed out and in by the keys
		Engine.SetKey(KeyCode.C, true);
		Engine.Run(5);
		Engine.SetKey(KeyCode.C, false);
		Assert.Equal(-11.5f, cam.transform.position.z, 3);
		Press(KeyCode.V, true);
		Press(KeyCode.V, false);
		Assert.Equal(-11.2f, cam.transform.position.z, 3);
		// and in by a pinch, the fingers moving apart above the buttons
		Engine.SetTouches(new Touch { position = new Vector2(300f, 400f), deltaPosition = new Vector2(-20f, 0f), phase = TouchPhase.Moved },
			new Touch { position = new Vector2(500f, 400f), deltaPosition = new Vector2(20f, 0f), phase = TouchPhase.Moved });
		Engine.Step();
		Assert.Equal(-10.2f, cam.transform.position.z, 3);
		Engine.SetTouches();

		// a heavy weapon and a nuke shake it, then it settles
		rig.gc.eventsHandler.OnPlayerShootHeavyWeapon(rig.Player, new Vector2(1f, WeaponTable.BIG_WEAPON_CAMERA_SHAKE_TIME));
		Engine.Run(3);
		Assert.NotEqual(Quaternion.identity, camera.localRotation);
		Engine.Run(30);
		Assert.Equal(Quaternion.identity, camera.localRotation);
		cam.gameObject.SendMessage("StartShaker", new Vector2(2f, WeaponTable.NUKE_CAMERA_SHAKE_TIME));
		Engine.Run(30);
		Assert.NotEqual(Quaternion.identity, camera.localRotation);
		Engine.Run(40);
		Assert.Equal(Quaternion.identity, camera.localRotation);

		// after a death it leaves the player and zooms out for the menu; the restart brings it back
		float z = cam.transform.position.z;
		Die(rig);
		rig.Player.transform.position = new Vector3(5f, 0f, 0f);
		Engine.Run(70);
		Assert.True(cam.transform.position.z < z);
		Assert.NotEqual(5f, cam.transform.position.x, 1);
		rig.pause.buttonRestart.ButtonClicked();
		Engine.Run(70);
		Assert.Equal(rig.Player.transform.position.x, cam.transform.position.x, 1);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void TheCameraFaderCrossFadesFromOneCameraToTheOther()
	{
		var from = new GameObject("Main").AddComponent<Camera>();
		var to = new GameObject("Player Only").AddComponent<Camera>();
		to.enabled = false;
		CameraFade fade = from.gameObject.AddComponent<CameraFade>();
		fade.enabled = false;

		fade.CrossFade(from, to, 1f);
		Assert.True(fade.enabled && from.enabled && to.enabled);
		Assert.NotNull(from.targetTexture);
		Engine.Run(30);
		Assert.True(from.enabled);
		Engine.Run(35);
		Assert.False(from.enabled);
		Assert.True(to.enabled);
		Assert.Null(from.targetTexture);
		Assert.False(fade.enabled);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}
}
