using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The main menu's jobs, run in the MainMenu scene through the engine stand-in.
[Collection("Engine")]
public class MenuTests : IDisposable
{
	readonly List<string> exceptions = new List<string>();

	public MenuTests()
	{
		Application.logMessageReceived += OnLog;
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
	}

	void OnLog(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Exception)
			exceptions.Add(condition + "\n" + stackTrace);
	}

	MainMenuView Boot(bool firstRun = false, Action prefs = null)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
		Engine.Reset();
		PrefsWriter.prefValues.Clear();
		PrefsWriter.PlayMode = PlayMode.NotSet;
		// a fresh start: no scene change asked the menu to skip ahead
		GeneralPurposeVariables.skipToLevelSelectMenuInMainMenu = GeneralPurposeVariables.skipToPrestigeModeSelectInMainMenu = false;
		if (!firstRun)
			PrefsWriter.SetValue("FIRST_TIME_RUNNING_GAME", false);
		if (prefs != null)
			prefs();
		Engine.RegisterScene("MainMenu", Scenes.MainMenu());
		Engine.RegisterScene("GamePlay");
		Application.LoadLevel("MainMenu");
		Engine.Run(2);
		return UnityEngine.Object.FindObjectOfType<MainMenuView>();
	}

	static bool PanelShown(Button back)
	{
		return back.transform.parent.gameObject.activeSelf;
	}

	static bool MainMenuShown(MainMenuView menu)
	{
		return menu.buttonSinglePlayer.transform.parent.parent.gameObject.activeSelf;
	}

	// Scrolls the list until the item sits in its focus zone, as a drag does.
	static void ScrollTo(UIScrollList list, int index)
	{
		for (int i = 0; i <= 100 && (list.SelectedItem == null || list.SelectedItem.Index != index); i++)
			list.ScrollPosition = i / 100f;
		Assert.Equal(index, list.SelectedItem.Index);
	}

	static void RunUntil(Func<bool> done, float seconds)
	{
		for (float t = 0; !done(); t += Engine.FrameTime)
		{
			Assert.True(t < seconds, "timed out");
			Engine.Step();
		}
	}

	static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
	}

	[Fact]
	public void BootRestoresOptionsAndShowsTheMainMenu()
	{
		MusicManager.MusicOn = true;
		MainMenuView menu = Boot(prefs: () =>
		{
			PrefsWriter.SetValue("SoundOn", false);
			PrefsWriter.SetValue("MusicOn", false);
			PrefsWriter.SetValue("JoystickUpJumps", true);
		});
		Assert.Same(menu, MainMenuView.Instance);
		Assert.False(menu.checkmarkSoundFx.enabled);
		Assert.False(menu.checkmarkMusic.enabled);
		Assert.True(menu.checkmarkVoiceFx.enabled);
		Assert.True(menu.checkmarkJoystickUp.enabled);
		Assert.False(MusicManager.MusicOn);
		Assert.False(menu.musicManager.gamePlayAudioSource.isPlaying);
		Assert.True(MainMenuShown(menu));
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Empty(exceptions);
	}

	[Fact]
	public void FirstRunGoesStraightToPlaying()
	{
		Boot(firstRun: true);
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
		menu.buttonOptions.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackOptions));
		Assert.False(MainMenuShown(menu));
		menu.buttonCredits.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackCredits));
		Assert.False(PanelShown(menu.buttonBackOptions));
		menu.buttonBackCredits.ButtonClicked();
		Assert.False(PanelShown(menu.buttonBackCredits));
		Assert.True(PanelShown(menu.buttonBackOptions));
		menu.buttonBackOptions.ButtonClicked();
		Assert.False(PanelShown(menu.buttonBackOptions));
		Assert.True(MainMenuShown(menu));
		Assert.Empty(exceptions);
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
		Assert.Equal(5, QualitySettings.GetQualityLevel());
		Assert.True(menu.confirmGraphicsSettingsParent.activeSelf);
		Engine.Run((int)(10.5f / Engine.FrameTime));
		Assert.Equal(3, QualitySettings.GetQualityLevel());
		Assert.False(menu.confirmGraphicsSettingsParent.activeSelf);
		Assert.Equal(1, PrefsWriter.GetValue("GRAPHICS_QUALITY", 1));
		menu.qualityLowButton.ButtonClicked();
		Engine.Run(2);
		menu.confirmGraphicsYES.ButtonClicked();
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.Equal(0, PrefsWriter.GetValue("GRAPHICS_QUALITY", 1));

		PrefsWriter.SetValue("L.U.P.Slot_1", 7);
		menu.buttonCharacterSlots.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackCharacterSlots));
		menu.characterSlotsPool.GetChild(1).GetComponent<Button>().ButtonClicked();
		Assert.Equal(1, PrefsWriter.GetValue("CharacterSlot", 0));
		Assert.Equal(7, PrefsWriter.GetValueCS("L.U.P.", 0));
		Assert.Empty(exceptions);
	}

	[Fact]
	public void SinglePlayerPicksAModeAndPlaysAnUnlockedLevel()
	{
		MainMenuView menu = Boot();
		PrefsWriter.SetValueCS("PrestigeMode", 1);
		PrefsWriter.SetValueCSPM("LevelUnlockedForest", true, 0, 1);
		menu.buttonSinglePlayer.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackPlayerModes));
		Assert.False(menu.playerModesPool.GetChild(2).gameObject.activeSelf);
		menu.playerModesPool.GetChild(1).GetComponent<Button>().ButtonClicked();
		Assert.Equal(1, PrefsWriter.GetValueCS("PlayerMode", 0));
		Assert.True(PanelShown(menu.buttonBackLevelSelect));
		UIScrollList list = menu.levelSelectScrollList;
		Assert.Same(menu.levelMaterials[0], list.GetItem(0).thumbImage.sharedMaterial);
		Assert.Same(menu.levelMaterials[1], list.GetItem(1).thumbImage.sharedMaterial);
		Assert.Same(menu.levelLockMaterial, list.GetItem(2).thumbImage.sharedMaterial);
		Assert.Contains(GConst.levelInfo[GConst.Level.Level_Bridge].difficultyXPMultiplier.ToString("0.0") + "X", menu.textLevelXpMultiplier.text);

		ScrollTo(list, 2);
		Assert.False(menu.buttonPlayLevelSelect.gameObject.activeSelf);
		menu.buttonPlayLevelSelect.ButtonClicked();
		Engine.Run(1);
		Assert.Equal("MainMenu", Application.loadedLevelName);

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
		Assert.Equal(3, PrefsWriter.GetValue("LevelToLoad", 0));
		Assert.Equal(0, PrefsWriter.GetValue("ConnectionIndex", -1));
		Engine.Run(1);
		Assert.Equal("GamePlay", Application.loadedLevelName);
		Assert.Empty(exceptions);
	}

	[Fact]
	public void PointsUnlockALevelOnlyWhenThereAreEnough()
	{
		MainMenuView menu = Boot();
		int cost = GConst.levelInfo[GConst.Level.Level_Forest].levelUnlockCost;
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

		PrefsWriter.SetValueCS("L.U.P.", cost + 2);
		menu.buttonForceUnlockLevel.ButtonClicked();
		Assert.Equal(Language.Instance.GetText("UNLOCK_AWESOME_LEVEL"), popup.title.text);
		popup.positiveButton.ButtonClicked();
		Assert.Equal(2, PrefsWriter.GetValueCS("L.U.P.", 0));
		Assert.True(PrefsWriter.GetValueCSPM("LevelUnlockedForest", false));
		Assert.Same(menu.levelMaterials[1], menu.levelSelectScrollList.GetItem(1).thumbImage.sharedMaterial);
		Assert.Empty(exceptions);
	}

	[Fact]
	public void BuyingPointsOrTheFullGameIsRefusedUnpaid()
	{
		MainMenuView menu = Boot();
		PrefsWriter.SetValueCS("L.U.P.", 3);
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
		var popup = (PopUpScreenshotsLevels)typeof(MainMenuView).GetField("popupBuyAllLevels", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);
		popup.buttonUnlockAllLevels.ButtonClicked();
		Engine.Run(2);
		Assert.Equal("Purchase failed", menu.purchaseStatusMessage.text);
		Assert.True(GConst.DemoModeLevels);
		Assert.Equal(3, PrefsWriter.GetValueCS("L.U.P.", 0));
		Assert.Empty(exceptions);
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
		Assert.Equal(ConditionalCompile.DeviceName + "~LEVEL_NAME_BRIDGE~10~" + (int)PlayMode.MultiplayerVSLocal, lan.strToSend);
		Assert.True(PanelShown(menu.buttonBackLevelSelectWL));
		// back from hosting ends the session
		menu.buttonBackLevelSelectWL.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackLocalMultiplayer));
		Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);

		menu.buttonJoin.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackLobby));
		Call(menu, "OnServerFound", "127.0.0.1", "Host~LEVEL_NAME_FOREST~10~" + (int)PlayMode.MultiplayerVSLocal);
		Engine.Run(40);
		HostButton host = menu.hostButtonPool.GetChild(0).GetComponent<HostButton>();
		Assert.True(host.gameObject.activeSelf);
		Assert.Equal("127.0.0.1", host.ServerIP);
		Assert.StartsWith("Host\n", host.buttonText.text);

		menu.buttonManualConnect.ButtonClicked();
		menu.textFieldIp.Text = "no.such.address";
		menu.buttonManualConnectEstablishConnection.ButtonClicked();
		Engine.Run(1);
		Assert.Equal(Language.Instance.GetText("INVALID_IP"), menu.textMeshNetworkRelatedMessages.text);
		menu.textFieldIp.Text = "127.0.0.1";
		menu.buttonManualConnectEstablishConnection.ButtonClicked();
		menu.SendServerDataToClientRPC("Host^10", 1, "127.0.0.1", false);
		Assert.Equal("127.0.0.1", PrefsWriter.GetValue("PR_LastUsedIp", ""));
		Assert.Equal(1, PrefsWriter.GetValue("ConnectionIndex", 0));
		menu.buttonBackLobby.ButtonClicked();
		Assert.Empty(exceptions);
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
		Assert.Equal(Language.Instance.GetText("THIS_WILL_STOP_SINGLEPLAYER"), menu.popUpWindow.description.text);
		menu.popUpWindow.backgroundButton.ButtonClicked();
		Assert.False(menu.popUpWindow.gameObject.activeSelf);
		menu.buttonBackOnlineModeMenu.ButtonClicked();
		Assert.True(MainMenuShown(menu));

		menu.buttonSteamVersus.ButtonClicked();
		Assert.Equal(PlayMode.MultiplayerVSSteam, PrefsWriter.PlayMode);
		Assert.True(PanelShown(menu.buttonBackSTEAMLobby));
		RunUntil(() => menu.purchaseStatusMessage.text == Language.Instance.GetText("NO_SERVER_CREATE_ONE"), 20f);
		RunUntil(() => menu.textMeshNetworkRelatedMessages.text == Language.Instance.GetText("UNABLE_TO_CREATE_SERVER"), 15f);
		Assert.True(PanelShown(menu.buttonBackSteamMultiplayer));
		menu.buttonBackSteamMultiplayer.ButtonClicked();
		Assert.True(PanelShown(menu.buttonBackSteamModeMenu));
		menu.buttonBackSteamModeMenu.ButtonClicked();
		Assert.True(MainMenuShown(menu));
		Assert.Empty(exceptions);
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
		window.buttons[1].ButtonClicked();
		Assert.Equal(1, pressed);
		window.buttons[0].ButtonClicked();
		Assert.Equal(0, pressed);
		message.Hide();
		Assert.False(many.activeSelf);
		Assert.Empty(exceptions);
	}
}
