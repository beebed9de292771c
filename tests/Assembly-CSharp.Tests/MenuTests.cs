using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The main menu's jobs, run in the MainMenu scene through the engine stand-in.
public class MenuTests : EngineTest
{
	// A start of the program on a save: a new one, or the one named (a restart).
	MainMenuView Boot(bool firstRun = false, string save = null)
	{
		// A null save starts a new one; a named save is restarted, which is how the persistence
		// tests read back what an earlier boot wrote.
		if (save == null)
			NewSave();
		else
			Restart(save);
		// Except for a wanted first run, the first-run flag is cleared before the menu loads, so
		// the menu stays up instead of going straight into play as FirstRunGoesStraightToPlaying
		// shows.
		if (!firstRun)
			PrefsWriter.SetValue("FIRST_TIME_RUNNING_GAME", false);
		// The scenes must be registered before LoadLevel, or the menu and the GamePlay scene it
		// later loads could not be found by name.
		Engine.RegisterScene("MainMenu", Scenes.MainMenu());
		Scenes.Register();
		Application.LoadLevel("MainMenu");
		// The view is looked up only after two frames have run, so the loaded scene's objects
		// exist and have started.
		Engine.Run(2);
		return UnityEngine.Object.FindObjectOfType<MainMenuView>();
	}

	/// <summary>
	/// A panel counts as shown when the parent of its back button is active; the back button's own
	/// active state is not what is tested.
	/// </summary>
	static bool PanelShown(Button back)
	{
		return back.transform.parent.gameObject.activeSelf;
	}

	/// <summary>
	/// The main menu counts as shown when the grandparent of the single-player button, the menu's
	/// root, is active.
	/// </summary>
	static bool MainMenuShown(MainMenuView menu)
	{
		return menu.buttonSinglePlayer.transform.parent.parent.gameObject.activeSelf;
	}

	// every button of the menu that is shown is one of the part's
	static void OnlyShown(Transform part)
	{
		// Every active button in the scene minus those under the part; any leftover makes the name
		// list non-empty, so a failure names the stray buttons.
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Button>().Except(part.GetComponentsInChildren<Button>()).Select(button => button.name));
	}

	// Scrolls the list until the item sits in its focus zone, as a drag does.
	static void ScrollTo(UIScrollList list, int index)
	{
		// Tries scroll positions 0, 0.01, … 1.0 (101 steps) and stops at the first that selects
		// the wanted index; if none does, the assert below fails.
		for (int i = 0; i <= 100 && (list.SelectedItem == null || list.SelectedItem.Index != index); i++)
			list.ScrollPosition = i / 100f;
		Assert.Equal(index, list.SelectedItem.Index);
	}

	static void RunUntil(Func<bool> done, float seconds)
	{
		// Time is counted in frame times, not frames; the condition is checked before each step,
		// so one already true costs no frame, and the test fails with "timed out" once the seconds
		// run out first.
		for (float t = 0; !done(); t += Engine.FrameTime)
		{
			Assert.True(t < seconds, "timed out");
			Engine.Step();
		}
	}

	// A click on an NGUI button: the mouse pressed and released where the customize-controls camera sees it.
	static void Click(MainMenuView menu, GameButton button)
	{
		// The point is projected through the menu's NGUI camera, not the main one, because the
		// customize-controls buttons are drawn by it.
		Click(menu.NGUICamera.WorldToScreenPoint(button.transform.position));
	}

	// the key menu, opened by its handler (no button of this build opens it)
	static CustomizeControlsMenu OpenControls(MainMenuView menu)
	{
		// The handler is called with a null sender, then one frame runs so the opened menu is
		// active before it is returned.
		Call(menu, "OnButtonCustomizeKeysClicked", null, EventArgs.Empty);
		Engine.Step();
		return menu.customizeControlsMenu;
	}

	// Keys typed one a frame ('\b' the backspace).
	static void Type(string keys)
	{
		foreach (char key in keys)
		{
			// Each character is cast straight to a KeyCode, which matches Unity's codes for
			// lowercase letters, digits, '.' and '\b' (backspace); each key is held for exactly
			// one step.
			Engine.SetKey((KeyCode)key, true);
			Engine.Step();
			Engine.SetKey((KeyCode)key, false);
		}
	}

	static object Call(object target, string method, params object[] args)
	{
		// Looks the method up by name among public and non-public instance methods; a wrong name
		// fails the test with an exception rather than an assert.
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
	}

	[Fact]
	public void OptionsSetByTheirButtonsAreRestoredAfterARestart()
	{
		MainMenuView menu = Boot();
		// Each toggle is flipped once from its default, so after the restart sound, music and
		// voice read off and joystick-up reads on.
		menu.buttonSoundToggle.ButtonClicked();
		menu.buttonMusicToggle.ButtonClicked();
		menu.buttonVfxToggle.ButtonClicked();
		menu.buttonJoystickUpToggle.ButtonClicked();
		menu = Boot(save: Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"));
		// The restart built a new view and made it the singleton, so the checks below read state
		// loaded from the save, not left in memory.
		Assert.Same(menu, MainMenuView.Instance);
		Assert.False(menu.checkmarkSoundFx.enabled);
		Assert.False(menu.checkmarkMusic.enabled);
		Assert.False(menu.checkmarkVoiceFx.enabled);
		Assert.True(menu.checkmarkJoystickUp.enabled);
		Assert.False(MusicManager.MusicOn);
		Assert.False(menu.musicManager.gamePlayAudioSource.isPlaying);
		Assert.True(MainMenuShown(menu));
		Assert.Equal("MainMenu", Application.loadedLevelName);
		// no click sound, no voice
		menu.buttonOptions.ButtonClicked();
		Assert.Null(GameObject.Find("Custom One shot audio"));
		VoiceManager.PlayLadyVoice(menu.GetComponent<AudioSource>(), menu.soundPop);
		Assert.False(menu.GetComponent<AudioSource>().isPlaying);
		NoExceptions();
	}

	[Fact]
	public void AControlReboundByAClickAndAKeyIsKeptAfterARestart()
	{
		MainMenuView menu = Boot();
		CustomizeControlsMenu controls = menu.customizeControlsMenu;
		// hidden until its opener shows it
		Assert.False(controls.gameObject.activeInHierarchy);
		OpenControls(menu);
		// The presets panel replaces the customize panel; preset 1 then brings the customize panel
		// back with its default labels.
		Click(menu, controls.buttonPresets);
		Assert.True(controls.parentPresetControls.activeSelf);
		Assert.False(controls.parentCustomizeControls.activeSelf);
		Click(menu, controls.buttonPreset1);
		Assert.True(controls.parentCustomizeControls.activeSelf);
		Assert.Equal("UpArrow", controls.customizeKeyJump.label.text);
		Assert.Equal("JoystickButton0", controls.customizeKeyJumpSecondary.label.text);
		Assert.Equal("UpArrow", controls.customizeKeyUpNAV.label.text);

		// the jump: chosen, it waits for a key while the others are off
		Click(menu, controls.customizeKeyJump);
		Assert.Equal("...", controls.customizeKeyJump.label.text);
		Assert.False(controls.customizeKeyAttack.UIButton.isEnabled);
		// W is held for 15 frames while the jump slot waits; taking it ends the wait, re-enables
		// the other slots and sets the controller-set pref.
		Engine.SetKey(KeyCode.W, true);
		Engine.Run(15);
		Engine.SetKey(KeyCode.W, false);
		Assert.Equal("W", controls.customizeKeyJump.label.text);
		Assert.True(controls.customizeKeyAttack.UIButton.isEnabled);
		Assert.True(PrefsWriter.GetValue(Prefs.CONTROLLER_SET, false));
		Click(menu, controls.buttonBack);
		Assert.False(controls.gameObject.activeSelf);
		Assert.True(PanelShown(menu.buttonBackOptions));

		// kept in the save: another one has its own controls, a restart on this one has the rebinding
		string save = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
		// A fresh save's jump is not W, which shows the rebinding lives in the save and not in
		// memory.
		Assert.NotEqual("W", OpenControls(Boot()).customizeKeyJump.label.text);
		controls = OpenControls(Boot(save: save));
		Assert.Equal("W", controls.customizeKeyJump.label.text);
		Assert.Equal("JoystickButton0", controls.customizeKeyJumpSecondary.label.text);
		// One step with W down lets the input helper read it as a jump under the restored
		// bindings.
		Engine.SetKey(KeyCode.W, true);
		Engine.Step();
		JoyStickInputHelper.UpdateGamePlayInput();
		Assert.True(JoyStickInputHelper.jumpPressed);
		NoExceptions();
	}

	[Fact]
	public void ALanguagePickedShowsTheTextsInItAndIsKeptAfterARestart()
	{
		// A character slot's text is the name, the player level and the muffin count, each
		// separated by blank or plain lines; the second string is the same layout translated.
		const string KNIGHT = "Knight\n\nPlayer level\n1\n\nMuffins\n0", KNIGHT_CHINESE = "骑士\n\n玩家等级\n1\n\n松饼\n0";
		MainMenuView menu = Boot();
		menu.buttonOptions.ButtonClicked();
		menu.buttonLanguage.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackLanguages));
		LanguageButton chinese = Array.Find(menu.languageButtons, button => button.language == SystemLanguage.Chinese);
		Assert.True(chinese.gameObject.activeInHierarchy);
		chinese.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackOptions));
		// the options' character slots
		Assert.Equal(KNIGHT_CHINESE, menu.characterSlotsPool.GetChild(0).GetComponent<Button>().buttonText.text);
		Assert.Equal("存档 2", menu.characterSlotsPool.GetChild(1).GetComponent<Button>().buttonText.text);

		// kept in the save: another one is in English, a restart on this one in Chinese
		string save = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
		// A fresh save starts in English, so the Chinese choice is stored per save.
		Assert.Equal(KNIGHT, Boot().characterSlotsPool.GetChild(0).GetComponent<Button>().buttonText.text);
		Assert.Equal(SystemLanguage.English, Language.Instance.CurrentLanguage);
		menu = Boot(save: save);
		Assert.Equal(SystemLanguage.Chinese, Language.Instance.CurrentLanguage);
		Assert.Equal(KNIGHT_CHINESE, menu.characterSlotsPool.GetChild(0).GetComponent<Button>().buttonText.text);
		Assert.True(menu.LogoMuffinKnightChinese.activeSelf);
		menu.buttonOptions.ButtonClicked();
		menu.buttonLanguage.ButtonClicked();
		// The current language's button is greyed out.
		Assert.Equal(Color.gray, Array.Find(menu.languageButtons, button => button.language == SystemLanguage.Chinese).GetComponent<Renderer>().material.color);

		// English brings English back
		Array.Find(menu.languageButtons, button => button.language == SystemLanguage.English).ButtonClicked();
		Assert.Equal(KNIGHT, menu.characterSlotsPool.GetChild(0).GetComponent<Button>().buttonText.text);
		Assert.Equal("Slot 2", menu.characterSlotsPool.GetChild(1).GetComponent<Button>().buttonText.text);
		NoExceptions();
	}

	[Fact]
	public void FirstRunGoesStraightToPlaying()
	{
		Boot(firstRun: true);
		// The first run alone unlocks the Bridge, sets level 2 to load and clears the flag; the
		// GamePlay scene is loaded one frame later.
		Assert.True(PrefsWriter.GetValueCSPM("LevelUnlockedBridge", false));
		Assert.Equal(2, PrefsWriter.GetValue("LevelToLoad", 0));
		Assert.False(PrefsWriter.GetValue("FIRST_TIME_RUNNING_GAME", true));
		Engine.Run(1);
		Assert.Equal("GamePlay", Application.loadedLevelName);
	}

	[Fact]
	public void ButtonsShowTheirPanelAndBackReturns()
	{
		MainMenuView menu = Boot();
		OnlyShown(menu.buttonSinglePlayer.transform.parent.parent);
		// the mouse: beside the Options button it presses nothing, on it it opens the options
		Vector3 options = menu.GetComponent<Camera>().WorldToScreenPoint(menu.buttonOptions.transform.position);
		// lastButtonPressedAt only changes when a button is hit, so an unchanged value shows the
		// click one button-width to the side pressed nothing.
		int pressedAt = Button.lastButtonPressedAt;
		Click(options + new Vector3(menu.buttonOptions.ButtonPixelBoundaries.width, 0));
		Engine.Run(30);
		Assert.Equal(pressedAt, Button.lastButtonPressedAt);
		Assert.True(MainMenuShown(menu));
		Click(options);
		Engine.Run(30);
		Assert.True(PanelShown(menu.buttonBackOptions));
		Assert.False(MainMenuShown(menu));
		OnlyShown(menu.buttonBackOptions.transform.parent);
		// Each entry of the options panel must be active; the button's name is the failure
		// message.
		Assert.All(new[] { menu.buttonBackOptions, menu.buttonSoundToggle, menu.buttonMusicToggle, menu.buttonVfxToggle, menu.buttonJoystickUpToggle, menu.buttonBluetoothToggle, menu.buttonCredits, menu.buttonCharacterSlots, menu.buttonLanguage, menu.buttonCustomizeButtonPositions }, button => Assert.True(button.gameObject.activeInHierarchy, button.name));
		menu.buttonCredits.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackCredits));
		Assert.False(PanelShown(menu.buttonBackOptions));
		menu.buttonBackCredits.ButtonClicked();
		Assert.False(PanelShown(menu.buttonBackCredits));
		Assert.True(PanelShown(menu.buttonBackOptions));
		menu.buttonBackOptions.ButtonClicked();
		Assert.False(PanelShown(menu.buttonBackOptions));
		Assert.True(MainMenuShown(menu));
		NoExceptions();
	}

	[Fact]
	public void OptionTogglesWriteTheirPrefsAndTheSlotSwitchesProgress()
	{
		MainMenuView menu = Boot();
		menu.buttonSoundToggle.ButtonClicked();
		Assert.False(PrefsWriter.GetValue("SoundOn", true));
		Assert.False(AudioUtils.SfxOn);
		Assert.False(menu.checkmarkSoundFx.enabled);
		menu.buttonMusicToggle.ButtonClicked();
		Assert.False(PrefsWriter.GetValue("MusicOn", true));
		Assert.False(MusicManager.MusicOn);
		menu.buttonVfxToggle.ButtonClicked();
		Assert.False(PrefsWriter.GetValue("VoiceFxOn", true));
		menu.buttonJoystickUpToggle.ButtonClicked();
		Assert.True(PrefsWriter.GetValue("JoystickUpJumps", false));
		Assert.True(InputPoller.jumpWithJoystickUp);
		menu.buttonBluetoothToggle.ButtonClicked();
		Assert.True(PrefsWriter.GetValue("BluetoothArcadeOn", false));
		Assert.True(menu.checkmarkBluetoothArcade.enabled);
		menu.buttonSoundToggle.ButtonClicked();
		menu.buttonMusicToggle.ButtonClicked();
		Assert.True(AudioUtils.SfxOn && MusicManager.MusicOn);

		menu.qualityHighButton.ButtonClicked();
		Engine.Run(2);
		Assert.True(menu.confirmGraphicsSettingsParent.activeSelf);
		// About 10.5 seconds without a confirm close the dialog, and the quality read back is
		// still 1; choosing low and confirming writes 0.
		Engine.Run((int)(10.5f / Engine.FrameTime));
		Assert.False(menu.confirmGraphicsSettingsParent.activeSelf);
		Assert.Equal(1, PrefsWriter.GetValue("GRAPHICS_QUALITY", 1));
		menu.qualityLowButton.ButtonClicked();
		Engine.Run(2);
		menu.confirmGraphicsYES.ButtonClicked();
		Assert.Equal(0, PrefsWriter.GetValue("GRAPHICS_QUALITY", 1));

		// Points written under slot 1's key become the current value once the slot button switches
		// CharacterSlot to 1.
		PrefsWriter.SetValue("L.U.P.Slot_1", 7);
		menu.buttonCharacterSlots.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackCharacterSlots));
		menu.characterSlotsPool.GetChild(1).GetComponent<Button>().ButtonClicked();
		Assert.Equal(1, PrefsWriter.GetValue("CharacterSlot", 0));
		Assert.Equal(7, PrefsWriter.GetValueCS("L.U.P.", 0));
		NoExceptions();
	}

	[Fact]
	public void SinglePlayerPicksAModeAndPlaysAnUnlockedLevel()
	{
		MainMenuView menu = Boot();
		// These prefs are written before the single-player button, so the mode list and level list
		// are built with prestige on and the Forest open.
		PrefsWriter.SetValueCS("PrestigeMode", 1);
		PrefsWriter.SetValueCSPM("LevelUnlockedForest", true, 0, 1);
		menu.buttonSinglePlayer.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackPlayerModes));
		// The third mode entry stays hidden; the second entry selects player mode 1 and opens
		// level select.
		Assert.False(menu.playerModesPool.GetChild(2).gameObject.activeSelf);
		menu.playerModesPool.GetChild(1).GetComponent<Button>().ButtonClicked();
		Assert.Equal(1, PrefsWriter.GetValueCS("PlayerMode", 0));
		Assert.True(PanelShown(menu.buttonBackLevelSelect));
		UIScrollList list = menu.levelSelectScrollList;
		Assert.Same(menu.levelMaterials[0], list.GetItem(0).thumbImage.sharedMaterial);
		Assert.Same(menu.levelMaterials[1], list.GetItem(1).thumbImage.sharedMaterial);
		// The third level is locked for this mode, so it shows the lock material instead of its
		// own.
		Assert.Same(menu.levelLockMaterial, list.GetItem(2).thumbImage.sharedMaterial);
		Assert.Contains(GConst.levelInfo[GConst.Level.Level_Bridge].difficultyXPMultiplier.ToString("0.0") + "X", menu.textLevelXpMultiplier.text);

		// On a locked level the play button is hidden, and pressing it anyway leaves the menu
		// scene in place.
		ScrollTo(list, 2);
		Assert.False(menu.buttonPlayLevelSelect.gameObject.activeSelf);
		menu.buttonPlayLevelSelect.ButtonClicked();
		Engine.Run(1);
		Assert.Equal("MainMenu", Application.loadedLevelName);

		// Unlock prefs written after the list has been shown do not let the fifth level be played;
		// the menu stays.
		ScrollTo(list, 4);
		PrefsWriter.SetValueCSPM("LevelUnlockedWindmill", true);
		PrefsWriter.SetValueCSPM("LevelUnlockedIceCave", true);
		menu.buttonPlayLevelSelect.ButtonClicked();
		Engine.Run(1);
		Assert.Equal("MainMenu", Application.loadedLevelName);

		ScrollTo(list, 1);
		Assert.True(menu.buttonPlayLevelSelect.gameObject.activeSelf);
		Assert.Contains(GConst.levelInfo[GConst.Level.Level_Forest].difficultyXPMultiplier.ToString("0.0") + "X", menu.textLevelXpMultiplier.text);
		menu.buttonPlayLevelSelect.ButtonClicked();
		// The level to load and the connection index are written by the click itself; the scene
		// change only happens on the next frame.
		Assert.Equal(3, PrefsWriter.GetValue("LevelToLoad", 0));
		Assert.Equal(0, PrefsWriter.GetValue("ConnectionIndex", -1));
		string tip = menu.loadingScreen.tipText.text;
		Assert.NotEmpty(tip);
		Engine.Run(1);
		Assert.Equal("GamePlay", Application.loadedLevelName);
		// the menu's loading screen, with its tip, is the level's
		LoadingScreen loading = GameObject.FindGameObjectWithTag("LoadingScreen").GetComponent<LoadingScreen>();
		Assert.Same(menu.loadingScreen, loading);
		Assert.Equal(tip, loading.tipText.text);
		Assert.True(loading.tipText.gameObject.activeInHierarchy);
		NoExceptions();
	}

	[Fact]
	public void PointsUnlockALevelOnlyWhenThereAreEnough()
	{
		MainMenuView menu = Boot();
		int cost = GConst.levelInfo[GConst.Level.Level_Forest].levelUnlockCost;
		// One point short of the Forest's cost: the unlock offers buying points, and declining
		// spends nothing and unlocks nothing.
		PrefsWriter.SetValueCS("L.U.P.", cost - 1);
		PrefsWriter.PlayMode = PlayMode.SinglePlayer;
		menu.ShowLevelSelectMenu(true);
		ScrollTo(menu.levelSelectScrollList, 1);
		menu.buttonForceUnlockLevel.ButtonClicked();
		PopUpWithConfirmButtons popup = menu.popupWithDescriptionAndConfirmButtons;
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(Language.Instance.GetText("BUY_SOME_POINTS"), popup.title.text);
		popup.negativeButton.ButtonClicked();
		Assert.False(popup.gameObject.activeSelf);
		Assert.Equal(cost - 1, PrefsWriter.GetValueCS("L.U.P.", 0));
		Assert.False(PrefsWriter.GetValueCSPM("LevelUnlockedForest", false));

		// Two points over the cost: confirming spends the cost, leaving 2, unlocks the level and
		// swaps its thumbnail to the level's material.
		PrefsWriter.SetValueCS("L.U.P.", cost + 2);
		menu.buttonForceUnlockLevel.ButtonClicked();
		Assert.Equal(Language.Instance.GetText("UNLOCK_AWESOME_LEVEL"), popup.title.text);
		popup.positiveButton.ButtonClicked();
		Assert.Equal(2, PrefsWriter.GetValueCS("L.U.P.", 0));
		Assert.True(PrefsWriter.GetValueCSPM("LevelUnlockedForest", false));
		Assert.Same(menu.levelMaterials[1], menu.levelSelectScrollList.GetItem(1).thumbImage.sharedMaterial);
		NoExceptions();
	}

	[Fact]
	public void BuyingPointsOrTheFullGameIsRefusedUnpaidAndAPaidOneLiftsTheDemo()
	{
		MainMenuView menu = Boot();
		PrefsWriter.SetValueCS("L.U.P.", 3);
		// Without a network the points screen reports reachability, and a buy attempt leaves the 3
		// points unchanged.
		menu.buttonBuyMorePoints.ButtonClicked();
		Assert.Equal(Language.Instance.GetText("CHECK_NETWORK_REACHABILITY"), menu.purchaseStatusMessage.text);
		Assert.True(menu.buttonPurchaseFinish.gameObject.activeSelf);
		menu.buttonBuyPoints15.ButtonClicked();
		Engine.Run(2);
		Assert.Equal(3, PrefsWriter.GetValueCS("L.U.P.", 0));

		PrefsWriter.PlayMode = PlayMode.SinglePlayer;
		menu.ShowLevelSelectMenu(true);
		ScrollTo(menu.levelSelectScrollList, 5);
		menu.buttonPlayLevelSelect.ButtonClicked();
		// Playing the sixth level in demo mode opens the buy-all-levels popup, which is only
		// reachable through the view's private field.
		var popup = (PopUpScreenshotsLevels)typeof(MainMenuView).GetField("popupBuyAllLevels", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);
		popup.buttonUnlockAllLevels.ButtonClicked();
		Engine.Run(2);
		Assert.Equal("Purchase failed", menu.purchaseStatusMessage.text);
		Assert.True(GConst.DemoModeLevels);
		Assert.Equal(3, PrefsWriter.GetValueCS("L.U.P.", 0));

		// paid, as the store reports it (the billing stand-in's call for a test): the demo's level lock lifts
		GoogleIABManager.RaisePurchaseSucceeded(new GooglePurchase { productId = "com.zenvavo.muffinknightfree.alllevels" });
		Assert.False(GConst.DemoModeLevels);
		Assert.Equal(Language.Instance.GetText("YOU_PURCHASED_MORE_LEVELS"), menu.purchaseStatusMessage.text);
		NoExceptions();
	}

	[Fact]
	public void TheLayoutEditorOfTheOptionsSavesAPlaceThatTheGameUsesAfterARestart()
	{
		MainMenuView menu = Boot();
		menu.buttonOptions.ButtonClicked();
		menu.buttonCustomizeButtonPositions.ButtonClicked();
		Engine.Step();
		GUILayoutCreator editor = menu.buttonPostionCamera.transform.GetChild(0).GetComponent<GUILayoutCreator>();
		Assert.True(editor.gameObject.activeInHierarchy);
		// The jump button is dragged to (5.3, −3.2) in the editor, which closes with its back
		// button.
		GamePlayScene.Drag(editor, 5.3f, -3.2f);
		menu.buttonBackButtonPositions.ButtonClicked();
		Assert.False(editor.gameObject.activeInHierarchy);

		// A level started on the same save must place the jump button near the dragged spot.
		GamePlayController gc = GamePlayScene.StartRound(GamePlayScene.Boot(2, PlayMode.SinglePlayer, 0));
		GamePlayScene.Near(new Vector3(5.3f, -3.2f, 0f), gc.inputController.buttonJump.localPosition);
		NoExceptions();
	}

	[Fact]
	public void LanServerAnnouncesAndJoinListsHostsAndChecksTheIp()
	{
		MainMenuView menu = Boot();
		menu.buttonMultiplayer.ButtonClicked();
		menu.buttonLocalVersus.ButtonClicked();
		Assert.Equal(PlayMode.MultiplayerVSLocal, PrefsWriter.PlayMode);
		Assert.True(PanelShown(menu.buttonBackLocalMultiplayer));
		menu.buttonCreateWifiServer.ButtonClicked();
		Engine.Run(3);
		Assert.True(Network.isServer);
		LanBroadcastService lan = menu.GetComponent<LanBroadcastService>();
		// The announcement joins the device name, the level's text key, a count and the play mode
		// number with '~'.
		Assert.Equal(ConditionalCompile.DeviceName + "~LEVEL_NAME_BRIDGE~10~" + (int)PlayMode.MultiplayerVSLocal, lan.strToSend);
		Assert.True(PanelShown(menu.buttonBackLevelSelectWL));
		// back from hosting ends the session
		menu.buttonBackLevelSelectWL.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackLocalMultiplayer));
		Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);

		menu.buttonJoin.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackLobby));
		// A found server is faked by calling the private handler with an announcement string; 40
		// frames let the host button appear with the host's name on its first line.
		Call(menu, "OnServerFound", "127.0.0.1", "Host~LEVEL_NAME_FOREST~10~" + (int)PlayMode.MultiplayerVSLocal);
		Engine.Run(40);
		HostButton host = menu.hostButtonPool.GetChild(0).GetComponent<HostButton>();
		Assert.True(host.gameObject.activeSelf);
		Assert.Equal("127.0.0.1", host.ServerIP);
		Assert.StartsWith("Host\n", host.buttonText.text);

		menu.buttonManualConnect.ButtonClicked();
		Engine.Step();
		// Backspaces clear whatever the field held before the new address is typed.
		Type(new string('\b', menu.textFieldIp.Text.Length) + "no.such.address");
		Assert.Equal("no.such.address", menu.textFieldIp.Text);
		menu.buttonManualConnectEstablishConnection.ButtonClicked();
		Engine.Run(1);
		Assert.Equal(Language.Instance.GetText("INVALID_IP"), menu.textMeshNetworkRelatedMessages.text);
		Type(new string('\b', "no.such.address".Length) + "127.0.0.1");
		menu.buttonManualConnectEstablishConnection.ButtonClicked();
		// The server's reply is called directly, as if it came over the network, and the used IP
		// and connection index 1 are stored.
		menu.SendServerDataToClientRPC("Host^10", 1, "127.0.0.1", false);
		Assert.Equal("127.0.0.1", PrefsWriter.GetValue("PR_LastUsedIp", ""));
		Assert.Equal(1, PrefsWriter.GetValue("ConnectionIndex", 0));
		menu.buttonBackLobby.ButtonClicked();
		NoExceptions();
	}

	[Fact]
	public void GameCenterAndSteamMenusSaySoAndGoBack()
	{
		MainMenuView menu = Boot();
		menu.buttonMultiplayerOnline.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackOnlineModeMenu));
		menu.buttonOnlineCoop.ButtonClicked();
		Assert.Equal(PlayMode.MultiplayerCOOPOnline, PrefsWriter.PlayMode);
		menu.buttonGCFindMatch.ButtonClicked();
		Assert.True(menu.popUpWindow.gameObject.activeSelf);
		// Finding a match warns that singleplayer will stop; tapping the popup's background closes
		// it.
		Assert.Equal(Language.Instance.GetText("THIS_WILL_STOP_SINGLEPLAYER"), menu.popUpWindow.description.text);
		menu.popUpWindow.backgroundButton.ButtonClicked();
		Assert.False(menu.popUpWindow.gameObject.activeSelf);
		menu.buttonBackOnlineModeMenu.ButtonClicked();
		Assert.True(MainMenuShown(menu));

		menu.buttonSteamVersus.ButtonClicked();
		Assert.Equal(PlayMode.MultiplayerVSSteam, PrefsWriter.PlayMode);
		Assert.True(PanelShown(menu.buttonBackSTEAMLobby));
		// With no Steam server, the lobby first says to create one and then reports it could not,
		// each within its own timeout.
		RunUntil(() => menu.purchaseStatusMessage.text == Language.Instance.GetText("NO_SERVER_CREATE_ONE"), 20f);
		RunUntil(() => menu.textMeshNetworkRelatedMessages.text == Language.Instance.GetText("UNABLE_TO_CREATE_SERVER"), 15f);
		Assert.True(PanelShown(menu.buttonBackSteamMultiplayer));
		menu.buttonBackSteamMultiplayer.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackSteamModeMenu));
		menu.buttonBackSteamModeMenu.ButtonClicked();
		Assert.True(MainMenuShown(menu));
		NoExceptions();
	}

	[Fact]
	public void PopupsShowTheirTextsAndRouteTheirButtons()
	{
		MainMenuView menu = Boot();
		menu.buttonQuit.ButtonClicked();
		Engine.Run(1);
		Assert.True(menu.popupQuit.gameObject.activeSelf);
		menu.popupQuit.negativeButton.ButtonClicked();
		Assert.False(menu.popupQuit.gameObject.activeSelf);

		int pressed = -1;
		var many = new GameObject("many");
		// The window is built by hand and left inactive, so the Show call must activate it and
		// fill its texts.
		many.SetActive(false);
		var window = many.AddComponent<PopUpWithManyButtons>();
		window.title = new GameObject("title").AddComponent<TextMesh>();
		window.description = new GameObject("description").AddComponent<TextMesh>();
		window.buttons = new[] { new GameObject("b0").AddComponent<Button>(), new GameObject("b1").AddComponent<Button>() };
		var message = new PopUpMessageWithManyButtons
		{
			title = "TITLE", description = "A message", popUpWindow = window,
			onButtonPressedEvents = new EventHandler[] { (s, e) => pressed = 0, (s, e) => pressed = 1 }
		};
		message.Show();
		Assert.True(many.activeSelf);
		Assert.Equal("TITLE", window.title.text);
		Assert.Equal("A message", window.description.text);
		// Each button runs the handler at its own index, shown by pressing them out of order.
		window.buttons[1].ButtonClicked();
		Assert.Equal(1, pressed);
		window.buttons[0].ButtonClicked();
		Assert.Equal(0, pressed);
		message.Hide();
		Assert.False(many.activeSelf);
		NoExceptions();
	}
}
