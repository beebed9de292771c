using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Pause menu, gameplay input, touch-button layout, tutorial and camera.
public class PauseAndInputTests : EngineTest
{
	public override void Dispose()
	{
		PurchaseAndroid.m_showVipState = false;
		base.Dispose();
	}

	static void Press(KeyCode key, bool down)
	{
		Engine.SetKey(key, down);
		Engine.Step();
	}

	[Fact]
	public void AGamepadAndTheHudButtonsMoveThePlayerAndRaiseTheButtonEvents()
	{
		GamePlayController gc = GamePlayScene.StartRound(GamePlayScene.Boot(2, PlayMode.SinglePlayer, 0));
		var raised = new List<string>();
		gc.inputController.onPerkButtonPressed += (sender, e) => raised.Add("perk");
		gc.inputController.onPauseButtonPressed += (sender, e) => raised.Add("pause");
		gc.inputController.onDianmingButtonPressed += (sender, e) => raised.Add("item 0");
		gc.inputController.onChangeRoleButtonPressed += (sender, e) => raised.Add("item 1");
		gc.inputController.onStopChangeRoleButtonPressed += (sender, e) => raised.Add("item 2");
		PlayerController player = gc.playerController;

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
		Assert.Equal(2, gc.GetItemCount(0));

		// the touches on the HUD buttons' rectangles
		Engine.SetTouches(GamePlayScene.TouchOn(gc.inputController.buttonLeft), GamePlayScene.TouchOn(gc.inputController.buttonAttack));
		Engine.Step();
		Assert.Equal(-1f, player.movementVector.x);
		Assert.True(player.shootButton);
		Engine.SetTouches(GamePlayScene.TouchOn(gc.inputController.buttonPause));
		Engine.Step();
		Assert.Equal(0f, player.movementVector.x);
		Assert.Equal("pause", raised[raised.Count - 1]);
		Assert.True(gc.InPauseMenu);
		NoExceptions();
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
		NoExceptions();
	}

	static BoxCollider Box(Component button)
	{
		return (BoxCollider)button.GetComponent<Collider>();
	}

	[Fact]
	public void TheLayoutEditorMovesAndResizesTheButtonsAndSavesTheLayoutThatTheNextGameUses()
	{
		GamePlayController gc = GamePlayScene.StartRound(GamePlayScene.Boot(2, PlayMode.SinglePlayer, 0));
		PauseMenuController pause = gc.pauseMenuController;
		Press(KeyCode.Escape, true);
		pause.buttonOptions.ButtonClicked();
		pause.buttonSetGameplayButtonPositions.ButtonClicked();
		Engine.Step();
		GUILayoutCreator editor = pause.draggButtonsParent.GetComponent<GUILayoutCreator>();
		Assert.True(editor.gameObject.activeInHierarchy);
		GamePlayScene.Near(new Vector3(5f, -3.5f, 0f), editor.jump.transform.localPosition);

		// dragged: the button follows the finger, but not off the screen
		GamePlayScene.Drag(editor, 5.3f, -3.2f);
		GamePlayScene.Near(new Vector3(5.3f, -3.2f, 0f), editor.jump.transform.localPosition);
		// a finger put on it and moved takes it along (then back)
		Engine.SetTouches(GamePlayScene.TouchAt(editor, 5.3f, -3.2f, TouchPhase.Began));
		Engine.Step();
		Engine.SetTouches(GamePlayScene.TouchAt(editor, 5.6f, -2.9f, TouchPhase.Moved));
		Engine.Step();
		GamePlayScene.Near(new Vector3(5.6f, -2.9f, 0f), editor.jump.transform.localPosition);
		GamePlayScene.Drag(editor, 5.3f, -3.2f);
		GamePlayScene.Drag(editor, -9.8f, -3.5f);
		GamePlayScene.Near(new Vector3(-9f, -3.5f, 0f), editor.arrowLeft.transform.localPosition);

		// + and - resize them, by a tenth of the layout's size; grown, the jump button can't go over the attack button
		for (int i = 0; i < 9; i++)
			editor.buttonPlusSize.ButtonClicked();
		Assert.Equal(1.9f, editor.attack.transform.localScale.x, 3);
		GamePlayScene.Drag(editor, 4.5f, -3.2f);
		GamePlayScene.Near(new Vector3(5.3f, -3.2f, 0f), editor.jump.transform.localPosition);
		editor.buttonMinusSize.ButtonClicked();
		Assert.Equal(1.8f, editor.jump.transform.localScale.x, 3);

		// Reset: the layout's places and sizes again
		pause.buttonResetButtonPositions.ButtonClicked();
		GamePlayScene.Near(new Vector3(5f, -3.5f, 0f), editor.jump.transform.localPosition);
		Assert.Equal(Vector3.one, editor.jump.transform.localScale);

		// Back saves the places, sizes and colliders
		GamePlayScene.Drag(editor, 5.3f, -3.2f);
		editor.buttonPlusSize.ButtonClicked();
		pause.buttonBackButtonPositions.ButtonClicked();
		Assert.False(editor.gameObject.activeInHierarchy);
		Assert.True(pause.buttonOptionsBack.gameObject.activeInHierarchy);
		Assert.True(PrefsWriter.GetValue("rebel at device", false));
		Vector3 size = Box(editor.jump).size;

		// and the next game, after a restart, plays with them
		gc = GamePlayScene.StartRound(GamePlayScene.Boot(2, PlayMode.SinglePlayer, 0));
		Transform jump = gc.inputController.buttonJump;
		GamePlayScene.Near(new Vector3(5.3f, -3.2f, 0f), jump.localPosition);
		GamePlayScene.Near(Vector3.one * 1.1f, jump.localScale);
		GamePlayScene.Near(size, Box(jump).size);
		GamePlayScene.Near(new Vector3(-9f, -3.5f, 0f), gc.inputController.buttonLeft.localPosition);
		Engine.SetTouches(GamePlayScene.TouchOn(jump));
		Engine.Step();
		Assert.Equal(1f, gc.playerController.movementVector.y);
		NoExceptions();
	}

	[Fact]
	public void PauseShowsTheMenuAndStopsTimeAndItsButtonsGiveHelpSetTheOptionsResumeAndQuit()
	{
		GamePlayController gc = GamePlayScene.StartRound(GamePlayScene.Boot(2, PlayMode.SinglePlayer, 0));
		PauseMenuController pause = gc.pauseMenuController;
		GameObject menu = pause.buttonResumeGame.transform.parent.gameObject;
		Press(KeyCode.Escape, true);
		Assert.True(menu.activeInHierarchy);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(gc.InPauseMenu);
		Assert.False(gc.inputController.buttonLeft.gameObject.activeInHierarchy);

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

		// Resume, clicked: the menu goes, the HUD comes back and after the count down the game runs
		Click(pause.buttonResumeGame);
		Engine.Run(10);
		Assert.False(menu.activeInHierarchy);
		Assert.False(gc.InPauseMenu);
		Assert.True(gc.inputController.buttonLeft.gameObject.activeInHierarchy);
		Engine.Run(4 * 60);
		Assert.Equal(1f, Time.timeScale);

		// Quit, once confirmed, keeps the run and goes to the menu
		gc.eventsHandler.MuffinsGathered = 12;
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
		NoExceptions();
	}

	// The player dies as the game has it: no longer alive, then the mode's handler takes over.
	static void Die(GamePlayController gc)
	{
		gc.playerController.Alive = false;
		gc.eventsHandler.OnPlayerDied(gc.playerController);
		Engine.Step();
	}

	[Fact]
	public void AfterDeathThePerkMenuShowsTheNextUnlockAndRestartsOrGoesToTheLevelSelect()
	{
		PrefsWriter.SetValueCSPM("TOTAL_COUNT", 20);
		PrefsWriter.SetValueCSPM("PerkSlots", 1);
		GamePlayController gc = GamePlayScene.StartRound(GamePlayScene.Boot(2, PlayMode.SinglePlayer, 0));
		PauseMenuController pause = gc.pauseMenuController;
		gc.eventsHandler.MuffinsGathered = 10;
		Die(gc);
		Assert.True(pause.groupAfterDeathMenu.activeInHierarchy);
		Assert.True(gc.InPauseMenu);
		// 30 muffins: the next character, the Grizzly, needs 35
		Assert.True(pause.nextUnlockText[1].transform.parent.gameObject.activeSelf);
		Assert.Equal("5", pause.textMeshUnlockCost.text);
		// the one perk unlocked, or none
		Assert.True(pause.perkScrollList1.gameObject.activeSelf);
		Assert.Equal(2, pause.perkScrollList1.Count);
		pause.perkScrollList1.ScrollToItemNumber(0);
		Engine.Step();

		// a tap takes away each popup (the new high score first), the next restarts
		Assert.True(gc.popUpSystem.IsShowingMessage);
		for (int i = 0; i < 5 && gc.popUpSystem.IsShowingMessage; i++)
		{
			pause.buttonRestart.ButtonClicked();
			Engine.Run(60);
		}
		Assert.False(gc.popUpSystem.IsShowingMessage);
		pause.buttonRestart.ButtonClicked();
		Engine.Run(5);
		Assert.False(pause.groupAfterDeathMenu.activeInHierarchy);
		Assert.True(gc.playerController.Alive);
		Assert.Equal(1, PrefsWriter.GetValueCSPM("PERK_1", 0));
		Assert.True(gc.playerController.ActivePerk[1]);

		// on every third death the store may offer its items first, then the level restarts
		Die(gc);
		pause.buttonRestart.ButtonClicked();
		Engine.Run(5);
		PurchaseAndroid.m_showVipState = true;
		Die(gc);
		pause.buttonRestart.ButtonClicked();
		PurchaseAndroid.m_showVipState = false;
		Assert.True(pause.m_itemPurchase.activeSelf);
		Assert.False(pause.gameObject.activeSelf);
		pause.CloseItemPurchase();
		Engine.Run(5);
		Assert.True(gc.playerController.Alive);

		Die(gc);
		pause.buttonLevelSelect.ButtonClicked();
		Engine.Run(3);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(MainMenuView.Instance.buttonBackLevelSelect.transform.parent.gameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void ARunKeepsTheHighScoreAndTheMuffinsAndItsXPRaisesTheLevelGivesPointsAndUnlocksLevels()
	{
		GamePlayController gc = GamePlayScene.StartRound(GamePlayScene.Boot(3, PlayMode.SinglePlayer, 0));
		PauseMenuController pause = gc.pauseMenuController;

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
		gc.playerController.PrestigeModeLevel = 1;
		pause.XpSet(10);
		Assert.Equal(xp + 11 + 5, PrefsWriter.GetValueCSPM("XP", 0));

		// the levels that the new player level opens are unlocked, each with its popup
		gc.playerController.PrestigeModeLevel = 0;
		int graveyard = DifficultyManager.PlayerLevelRequierdToUnlockLevel((int)GConst.Level.Level_Graveyard);
		while (PrefsWriter.GetValueCSPM("PLAYER_LEVEL", 0) < graveyard)
			pause.XpSet(DifficultyManager.PlayerLevelUpAt(PrefsWriter.GetValueCSPM("PLAYER_LEVEL", 0)));
		int reached = PrefsWriter.GetValueCSPM("PLAYER_LEVEL", 0);
		for (int i = 2; i < GConst.Level_Count - 1; i++)
			Assert.Equal(DifficultyManager.PlayerLevelRequierdToUnlockLevel(i) <= reached || i <= 3,
				PrefsWriter.GetValueCSPM("LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName, false));
		Engine.Run(60);
		Assert.True(gc.popUpSystem.IsShowingMessage);
		NoExceptions();
	}

	[Fact]
	public void TheUpgradeScreenAndTheShopOpenFromTheMenuAndAPurchaseIsRefused()
	{
		GamePlayController gc = GamePlayScene.StartRound(GamePlayScene.Boot(2, PlayMode.SinglePlayer, 0));
		PauseMenuController pause = gc.pauseMenuController;
		Die(gc);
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
		NoExceptions();
	}

	[Fact]
	public void TheCameraFollowsThePlayerInTheLevelZoomsShakesAndTakesThePauseView()
	{
		PrefsWriter.SetValueCSPM("ZoomValue_2", 0.25f, 0, 0);
		GamePlayController gc = GamePlayScene.StartRound(GamePlayScene.Boot(2, PlayMode.SinglePlayer, 0));
		Camera2D cam = gc.currCamera;
		Transform camera = Camera.main.transform;
		// the zoom saved for the level
		Assert.Equal(0.25f, cam.ZoomInPercent);

		// it follows the player, up to the level's left edge
		PlayerController pc = gc.playerController;
		pc.transform.position = new Vector3(3f, 1f, 0f);
		Engine.Step();
		Assert.Equal(3f, cam.transform.position.x, 3);
		pc.transform.position = new Vector3(-11f, 1f, 0f);
		Engine.Run(2);
		Assert.Equal(-14f, Camera.main.ViewportToWorldPoint(new Vector3(0f, 0.5f, -cam.transform.position.z)).x, 2);
		pc.transform.position = new Vector3(0f, 1f, 0f);
		Engine.Step();

		// zoomed out and in by the keys, and in by a pinch, the fingers moving apart above the buttons
		float z = cam.transform.position.z;
		Engine.SetKey(KeyCode.C, true);
		Engine.Run(5);
		Engine.SetKey(KeyCode.C, false);
		Assert.True(cam.transform.position.z < z);
		z = cam.transform.position.z;
		float outPercent = cam.ZoomInPercent;
		Press(KeyCode.V, true);
		Press(KeyCode.V, false);
		Assert.True(cam.transform.position.z > z);
		// out or in, the zoom kept is the camera's share of the way from the nearest view to the farthest
		Assert.Equal((z - cam.MaxZoomInZPosition) / outPercent, (cam.transform.position.z - cam.MaxZoomInZPosition) / cam.ZoomInPercent, 2);
		z = cam.transform.position.z;
		Engine.SetTouches(new Touch { position = new Vector2(300f, 400f), deltaPosition = new Vector2(-20f, 0f), phase = TouchPhase.Moved },
			new Touch { position = new Vector2(500f, 400f), deltaPosition = new Vector2(20f, 0f), phase = TouchPhase.Moved });
		Engine.Step();
		Assert.True(cam.transform.position.z > z);
		// the fingers lifted, the zoom stays
		Engine.SetTouches();
		z = cam.transform.position.z;
		Engine.Run(5);
		Assert.Equal(z, cam.transform.position.z);

		// a heavy weapon and a nuke shake it, then it settles
		gc.eventsHandler.OnPlayerShootHeavyWeapon(gc.playerController, new Vector2(1f, WeaponTable.BIG_WEAPON_CAMERA_SHAKE_TIME));
		Engine.Run(3);
		Assert.NotEqual(Quaternion.identity, camera.localRotation);
		Engine.Run(30);
		Assert.Equal(Quaternion.identity, camera.localRotation);
		cam.gameObject.SendMessage("StartShaker", new Vector2(2f, WeaponTable.NUKE_CAMERA_SHAKE_TIME), SendMessageOptions.RequireReceiver);
		Engine.Run(30);
		Assert.NotEqual(Quaternion.identity, camera.localRotation);
		Engine.Run(40);
		Assert.Equal(Quaternion.identity, camera.localRotation);

		// after a death it leaves the player and zooms out for the menu; the restart brings it back
		z = cam.transform.position.z;
		Die(gc);
		gc.playerController.transform.position = new Vector3(5f, 0f, 0f);
		Engine.Run(70);
		Assert.True(cam.transform.position.z < z);
		Assert.NotEqual(5f, cam.transform.position.x, 1);
		// (a tap takes away the messages the death may bring first)
		for (int i = 0; i < 5 && !gc.playerController.Alive; i++)
		{
			gc.pauseMenuController.buttonRestart.ButtonClicked();
			Engine.Run(70);
		}
		Assert.Equal(gc.playerController.transform.position.x, cam.transform.position.x, 1);
		NoExceptions();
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
		NoExceptions();
	}
}
