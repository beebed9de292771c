/*
 * Handles the main menu's button callbacks: most handlers hide one menu panel and show another,
 * flip a stored setting, or start a purchase, restore or network step. The settings toggles read a
 * preference, invert it, write it back, pass it to the runtime owner (sound, music, voice, input),
 * then redraw the checkmark from the stored value. Transitions that leave the main screen stop the
 * named tweens on the knight and muffin figures before starting new ones toward their off-screen
 * markers. The loading screen picks one message by a fixed priority of play mode, level and
 * counters, then falls back to a random draw among monster stats, character stats and tips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MainMenuView : MonoBehaviour, OuyaSDK.IGetProductsListener, OuyaSDK.IPurchaseListener
{
	public void OnPopUpHideOnClickClicked(object sender, EventArgs args)
	{
		GamePlayController.Instance.popUpSystem.HidePopUpMessage();
	}

	/// <summary>
	/// On success the incoming message is treated as a product identifier, not display text. It is
	/// looked up among the purchasable products, its points are added to the stored "L.U.P." total,
	/// and the message is replaced with localized text. On failure the message is shown unchanged.
	/// In every case the finish button and status text are shown.
	/// </summary>
	private void ShowTransactionStatusOuya(string message, bool success)
	{
		if (success)
		{
			OuyaSDK.Product storeKitProductForProdIdOuya = GetStoreKitProductForProdIdOuya(message);
			if (storeKitProductForProdIdOuya != null)
			{
				int pointsForProductOuya = GetPointsForProductOuya(storeKitProductForProdIdOuya);
				// Read, add and write back. With a stored 10 and a product worth 5, the stored
				// total becomes 15.
				int valueCS = PrefsWriter.GetValueCS("L.U.P.", 0);
				valueCS += pointsForProductOuya;
				PrefsWriter.SetValueCS("L.U.P.", valueCS);
				message = string.Format(Language.Instance.GetText("YOU_HAVE_RECEIVED_LEVEL_UP_POINTS"), pointsForProductOuya);
				// The bool cast is the Unity object existence check, so the point label is only
				// refreshed when that object is present.
				if ((bool)availablePoints)
				{
					updatePointText();
				}
			}
			else
			{
				message = "There is no product matching\nthat Product Identifier";
			}
		}
		buttonPurchaseFinish.gameObject.SetActive(true);
		purchaseStatusMessage.SetText(message, true);
	}

	/// <summary>
	/// A linear search that returns the first product whose identifier equals the given one. It
	/// returns null when the product list is null or nothing matches.
	/// </summary>
	private OuyaSDK.Product GetStoreKitProductForProdIdOuya(string prodId)
	{
		if (ouyaProductsToBuy != null)
		{
			foreach (OuyaSDK.Product current in this.ouyaProductsToBuy)
			{
				if (current.identifier.Equals(prodId))
				{
					return current;
				}
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Maps a product identifier to a point count. The first identifier yields a fixed 5, and the
	/// next four read their counts from the product point fields. Any other identifier yields 0,
	/// which ShowTransactionStatusOuya would add as no points.
	/// </summary>
	private int GetPointsForProductOuya(OuyaSDK.Product product)
	{
		if (product.identifier.Equals("com.zenvavo.muffinknight.5points.m"))
		{
			return 5;
		}
		if (product.identifier.Equals("com.zenvavo.muffinknight.15points.m"))
		{
			return this.product2Points;
		}
		if (product.identifier.Equals("com.zenvavo.muffinknight.25points.m"))
		{
			return this.product3Points;
		}
		if (product.identifier.Equals("com.zenvavo.muffinknight.50points.m"))
		{
			return this.product4Points;
		}
		if (product.identifier.Equals("com.zenvavo.muffinknight.100points.m"))
		{
			return this.product5Points;
		}
		return 0;
	}

	private void OnButtonResetButtonPositionsClicked(object sender, EventArgs eventArgs)
	{
		ResetButtonPositions();
	}

	private void OnButtonBackButtonPositionsClicked(object sender, EventArgs eventArgs)
	{
		// The layout editor is taken from the first child of the button-position camera. Saving
		// runs before the menus are swapped, so edited positions are stored when the user leaves.
		GUILayoutCreator gUILayoutCreator = this.buttonPostionCamera.transform.GetChild(0).GetComponent<GUILayoutCreator>();
		if (gUILayoutCreator)
		{
			gUILayoutCreator.CalculateColidersAndSaveButtonsPositions();
		}
		else
		{
			DebugMuffin.LogError("LayoutManager Not Found");
		}
		this.ShowCostumizeButtonsPositionsMenu(false);
		this.ShowOptionsMenu(true);
	}

	private void OnMogaBackClicked(object sender, EventArgs eventArgs)
	{
		// Both controller help panels are hidden, because either one may have been opened by
		// OnButtonCustomizeButtonPositionsClicked.
		this.buttonBackMoga.transform.parent.gameObject.SetActive(false);
		this.buttonBackMogaPro.transform.parent.gameObject.SetActive(false);
		this.ShowOptionsMenu(true);
	}

	private void OnButtonSinglePlayerClicked(object sender, EventArgs eventArgs)
	{
		this.ShowMainMenu(false);
		// A stored PrestigeMode above zero routes to the player-mode choice. Otherwise play mode
		// is set to single player here and level select opens directly.
		if (PrefsWriter.GetValueCS("PrestigeMode", 0) > 0)
		{
			this.ShowPlayerModes(true);
		}
		else
		{
			UnityEngine.Debug.Log("is that true??????@@@@unbilivable@!!!!!");
			PrefsWriter.PlayMode = PlayMode.SinglePlayer;
			this.ShowLevelSelectMenu(true);
		}
		// Each tween is stopped by name before a new one with the same name starts, so a tween
		// still running from an earlier transition does not compete with the new target.
		iTween.StopByName(this.knightRed, "knightRedTween");
		this.knightRed.MoveTo(this.knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		iTween.StopByName(this.knightRed, "knightRedScaleTween");
		this.knightRed.ScaleTo(this.knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		iTween.StopByName(this.muffinLarge, "muffinLargeTween");
		this.muffinLarge.MoveTo(this.muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
	}

	private void OnButtonMultiplayerClicked(object sender, EventArgs eventArgs)
	{
	}

	private void OnButtonLocalMultiplayerClicked(object sender, EventArgs eventArgs)
	{
		// The current PrestigeMode value is copied into PlayerMode before the local multiplayer
		// menu opens.
		PrefsWriter.SetValueCS("PlayerMode", PrefsWriter.GetValueCS("PrestigeMode", 0));
		this.ShowLocalModeMenu(false);
		this.ShowLocalMultiplayerMenu(true);
	}

	private void OnButtonOnlineMultiplayerClicked(object sender, EventArgs eventArgs)
	{
	}

	private void OnButtonOptionsClicked(object sender, EventArgs eventArgs)
	{
		// The options menu cannot open while the sign layer state is set.
		if (this.m_showSignLayerState)
		{
			return;
		}
		this.ShowMainMenu(false);
		iTween.StopByName(this.knightRed, "knightRedTween");
		this.knightRed.MoveTo(this.knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		iTween.StopByName(this.knightRed, "knightRedScaleTween");
		this.knightRed.ScaleTo(this.knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		iTween.StopByName(this.muffinLarge, "muffinLargeTween");
		this.muffinLarge.MoveTo(this.muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		this.ShowOptionsMenu(true);
	}

	/// <summary>
	/// Parameterless overload of the options handler. It matches the event version and also hides
	/// the ad point canvas.
	/// </summary>
	public void OnButtonOptionsClicked()
	{
		if (this.m_showSignLayerState)
		{
			return;
		}
		this.ShowMainMenu(false);
		iTween.StopByName(this.knightRed, "knightRedTween");
		this.knightRed.MoveTo(this.knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		iTween.StopByName(this.knightRed, "knightRedScaleTween");
		this.knightRed.ScaleTo(this.knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		iTween.StopByName(this.muffinLarge, "muffinLargeTween");
		this.muffinLarge.MoveTo(this.muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		this.ShowOptionsMenu(true);
		this.m_adPointCanvan.SetActive(false);
	}

	private void OnButtonGameCenterClicked(object sender, EventArgs eventArgs)
	{
		Achievements.SocialNetworkRefreshAchievements();
		if (this.buttonMultiplayerOnline.gameObject.activeInHierarchy)
		{
			// The sliding multiplayer menu is collapsed only while the online multiplayer button
			// is visible in the hierarchy.
			this.slidingMenuMultiplayer.HideSlidingElements();
		}
	}

	private void OnButtonAchievementsClicked(object sender, EventArgs eventArgs)
	{
		Achievements.SocialNetworkShowAchievements();
	}

	private void OnButtonLeaderboardsClicked(object sender, EventArgs eventArgs)
	{
		Achievements.SocialNetworkShowLeaderboards();
	}

	private void OnButtonBackOptionsClicked(object sender, EventArgs eventArgs)
	{
		this.ShowOptionsMenu(false);
		this.ShowMainMenu(true);
	}

	private void OnButtonNearMeClicked(object sender, EventArgs eventArgs)
	{
		if (GConst.ChineseOnlyBuild)
		{
			NearMeHandler.Instance.ShowDashboard();
		}
	}

	private void OnButtonTheAppsClicked(object sender, EventArgs eventArgs)
	{
		Application.OpenURL("http://m.cafe.naver.com/ArticleList.nhn?search.clubid=23596857&search.menuid=138&search.boardtype=L");
	}

	private void OnButtonSoundTogglePressed(object sender, EventArgs ea)
	{
		// Toggle pattern: invert the stored value, which defaults to on, then reapply it from
		// storage. A missing key therefore becomes off on the first press.
		PrefsWriter.SetValue<bool>("SoundOn", !PrefsWriter.GetValue<bool>("SoundOn", true));
		AudioUtils.SfxOn = PrefsWriter.GetValue<bool>("SoundOn", true);
		this.SetCheckMarkEnabled(this.checkmarkSoundFx, PrefsWriter.GetValue<bool>("SoundOn", true));
		if (PrefsWriter.GetValue<bool>("SoundOn", true))
		{
			Analytics.logEvent("SETTINGS", "SOUND", "ON");
		}
		else
		{
			Analytics.logEvent("SETTINGS", "SOUND", "OFF");
		}
		UnityEngine.Debug.Log("hello SoundFx!!!!!!!");
	}

	private void OnButtonRestorePurchasesClicked(object sender, EventArgs ea)
	{
	}

	public void OnRestoreTransactionFinishedSuccessfull()
	{
		// Each restore popup exists only when popUpWindow is present. Its background button is
		// wired to the restore hide handler, and the options menu is hidden behind it.
		if (this.popUpWindow)
		{
			this.popUpWindow.SetBackGroundButtonAction(new EventHandler(this.OnPopUpRestoreTransactionsHideClicked));
			this.popUpWindow.SetTitle(string.Empty);
			// The trailing blank lines pad the success message inside the popup.
			this.popUpWindow.SetMessage(Language.Instance.GetText("TRANSACTIONS_RESTORED") + "\n\n\n");
			this.popUpWindow.gameObject.SetActive(true);
			this.ShowOptionsMenu(false);
		}
	}

	public void OnRestoreTransactionFailed()
	{
		if (this.popUpWindow)
		{
			this.popUpWindow.SetBackGroundButtonAction(new EventHandler(this.OnPopUpRestoreTransactionsHideClicked));
			this.popUpWindow.SetTitle(string.Empty);
			this.popUpWindow.SetMessage(Language.Instance.GetText("TRANSACTIONS_RESTORED_FAILED"));
			this.popUpWindow.gameObject.SetActive(true);
			this.ShowOptionsMenu(false);
		}
	}

	/// <summary>
	/// This overload puts the failure text in the title and the caller's message in the body.
	/// </summary>
	public void OnRestoreTransactionFailed(string msg)
	{
		if (this.popUpWindow)
		{
			this.popUpWindow.SetBackGroundButtonAction(new EventHandler(this.OnPopUpRestoreTransactionsHideClicked));
			this.popUpWindow.SetTitle(Language.Instance.GetText("TRANSACTIONS_RESTORED_FAILED"));
			this.popUpWindow.SetMessage(msg);
			this.popUpWindow.gameObject.SetActive(true);
			this.ShowOptionsMenu(false);
		}
	}

	private void OnButtonMusicTogglePressed(object sender, EventArgs ea)
	{
		bool flag = !PrefsWriter.GetValue<bool>("MusicOn", true);
		PrefsWriter.SetValue<bool>("MusicOn", flag);
		MusicManager.MusicOn = flag;
		this.SetCheckMarkEnabled(this.checkmarkMusic, PrefsWriter.GetValue<bool>("MusicOn", true));
		if (flag)
		{
			// The fade coroutine is stopped before it is restarted, so only one fade runs.
			// Stopping by name only affects coroutines that were started by name, as this one is.
			this.musicManager.StopCoroutine("FadeGameplayMusic");
			this.musicManager.StartCoroutine("FadeGameplayMusic", false);
		}
		else
		{
			this.musicManager.StopCoroutine("FadeGameplayMusic");
			this.musicManager.StopMusic();
		}
		if (flag)
		{
			Analytics.logEvent("SETTINGS", "MUSIC", "ON");
		}
		else
		{
			Analytics.logEvent("SETTINGS", "MUSIC", "OFF");
		}
		UnityEngine.Debug.Log("hello music!!!!!!!");
	}

	/// <summary>
	/// Stops and restarts music like the music toggle does, but leaves the stored MusicOn
	/// preference unchanged.
	/// </summary>
	public void PauseMusic()
	{
		this.musicManager.StopCoroutine("FadeGameplayMusic");
		this.musicManager.StopMusic();
	}

	public void ResumeMusic()
	{
		this.musicManager.StopCoroutine("FadeGameplayMusic");
		this.musicManager.StartCoroutine("FadeGameplayMusic", false);
	}

	private void OnButtonJoystickUpTogglePressed(object sender, EventArgs ea)
	{
		// Defaults to off, unlike sound and music. Both checkmarks are optional and are updated
		// only if assigned.
		bool flag = !PrefsWriter.GetValue<bool>("JoystickUpJumps", false);
		PrefsWriter.SetValue<bool>("JoystickUpJumps", flag);
		InputPoller.jumpWithJoystickUp = flag;
		if (this.checkmarkJoystickUp)
		{
			this.SetCheckMarkEnabled(this.checkmarkJoystickUp, PrefsWriter.GetValue<bool>("JoystickUpJumps", false));
		}
		if (this.checkmarkJoystickUpMac)
		{
			this.SetCheckMarkEnabled(this.checkmarkJoystickUpMac, PrefsWriter.GetValue<bool>("JoystickUpJumps", false));
		}
		if (flag)
		{
			Analytics.logEvent("SETTINGS", "JoystickUp", "ON");
		}
		else
		{
			Analytics.logEvent("SETTINGS", "JoystickUp", "OFF");
		}
	}

	/// <summary>
	/// Shows or hides a checkmark and the MeshRenderer of its first child. The checkmark must have
	/// at least one child transform. If that child has no renderer, only the checkmark itself
	/// changes.
	/// </summary>
	private void SetCheckMarkEnabled(MeshRenderer checkMark, bool value)
	{
		MeshRenderer component = checkMark.transform.GetChild(0).GetComponent<MeshRenderer>();
		if (component)
		{
			component.enabled = value;
		}
		checkMark.enabled = value;
	}

	private void OnButtonBluetoothTogglePressed(object sender, EventArgs ea)
	{
		bool flag = !PrefsWriter.GetValue<bool>("BluetoothArcadeOn", false);
		PrefsWriter.SetValue<bool>("BluetoothArcadeOn", flag);
		this.SetCheckMarkEnabled(this.checkmarkBluetoothArcade, PrefsWriter.GetValue<bool>("BluetoothArcadeOn", false));
		if (flag)
		{
			Analytics.logEvent("SETTINGS", "BLUETOOTH", "ON");
		}
		else
		{
			Analytics.logEvent("SETTINGS", "BLUETOOTH", "OFF");
		}
	}

	private void OnButtonBluetoothHelpPressed(object sender, EventArgs ea)
	{
		this.buttonBluetoothHelpBack.transform.parent.gameObject.SetActive(true);
		this.ShowOptionsMenu(false);
	}

	private void OnButtonBluetoothHelpBackPressed(object sender, EventArgs ea)
	{
		this.buttonBluetoothHelpBack.transform.parent.gameObject.SetActive(false);
		this.ShowOptionsMenu(true);
	}

	public static bool GameFeedActive()
	{
		return PrefsWriter.GetValue<bool>("GameFeed_On", false);
	}

	/// <summary>
	/// Hides the top-right options button, then runs the tween for whichever menu is visible. The
	/// single-player button is checked first. When neither menu is visible, no tween runs.
	/// </summary>
	private void TweenKnights()
	{
		this.buttonOptionsTopRight.gameObject.SetActive(false);
		if (this.buttonSinglePlayer.gameObject.activeInHierarchy)
		{
			this.TweenMainMenu();
		}
		else if (this.buttonBackLocalMultiplayer.gameObject.activeInHierarchy)
		{
			this.TweenMultiplayer();
		}
	}

	private void OnbuttonVoiceFXTogglePressed(object sender, EventArgs ea)
	{
		bool flag = !PrefsWriter.GetValue<bool>("VoiceFxOn", true);
		PrefsWriter.SetValue<bool>("VoiceFxOn", flag);
		VoiceManager.VfxOn = flag;
		this.SetCheckMarkEnabled(this.checkmarkVoiceFx, PrefsWriter.GetValue<bool>("VoiceFxOn", true));
		if (flag)
		{
			Analytics.logEvent("SETTINGS", "VOICEFX", "ON");
		}
		else
		{
			Analytics.logEvent("SETTINGS", "VOICEFX", "OFF");
		}
		UnityEngine.Debug.Log("hello markvoice!!!!!!!");
	}

	private void OnButtonCustomizeButtonPositionsClicked(object sender, EventArgs eventArgs)
	{
		this.ShowOptionsMenu(false);
		// A connected controller shows its own panel (Pro or standard) instead of the on-screen
		// button layout editor.
		if (MogaController.connected)
		{
			if (MogaController.Instance.Pro)
			{
				this.buttonBackMogaPro.transform.parent.gameObject.SetActive(true);
			}
			else
			{
				this.buttonBackMoga.transform.parent.gameObject.SetActive(true);
			}
		}
		else
		{
			this.ShowCostumizeButtonsPositionsMenu(true);
		}
	}

	private void OnButtonBackLocalMultiplayerClicked(object sender, EventArgs eventArgs)
	{
		this.ShowLocalMultiplayerMenu(false);
		// Back returns to the local mode menu when coop multiplayer is enabled, otherwise straight
		// to the main menu.
		if (GConst.UseCoopMultiplayer)
		{
			this.ShowLocalModeMenu(true);
		}
		else
		{
			this.ShowMainMenu(true);
		}
	}

	private void OnButtonBackMultiplayerHelpClicked(object sender, EventArgs eventArgs)
	{
		this.ShowMultiplayerHelpMenu(false);
		this.ShowLocalMultiplayerMenu(true);
	}

	private void ShowLocalModeMenu(bool value)
	{
		this.buttonBackLocalModeMenu.transform.parent.gameObject.SetActive(value);
	}

	private void ShowOnlineModeMenu(bool value)
	{
		this.buttonBackOnlineModeMenu.transform.parent.gameObject.SetActive(value);
	}

	private void OnButtonBackCreditsClicked(object sender, EventArgs eventArgs)
	{
		this.ShowCreditsMenu(false);
		this.ShowOptionsMenu(true);
	}

	private void OnButtonCustomerClicked(object sender, EventArgs eventArgs)
	{
		this.ShowMainMenu(false);
		this.ShowCustomerMenu(true);
	}

	private void OnButtonBackCustomerClicked(object sender, EventArgs eventArgs)
	{
		this.ShowCustomerMenu(false);
		this.ShowMainMenu(true);
	}

	private void OnButtonCreditsClicked(object sender, EventArgs eventArgs)
	{
		this.ShowCreditsMenu(true);
		this.ShowOptionsMenu(false);
	}

	private void OnButtonAboutMultiplyerClicked(object sender, EventArgs eventArgs)
	{
		this.ShowMultiplayerHelpMenu(true);
		this.ShowLocalMultiplayerMenu(false);
	}

	private void OnButtonCreateClicked(object sender, EventArgs eventArgs)
	{
		base.StartCoroutine(this.CreateServer());
	}

	private void OnButtonHostClicked(object sender, EventArgs eventArgs)
	{
		// The sender must be a HostButton. Only a host reporting version 10 is joined, and any
		// other version shows the incompatible-version message with that host's name.
		HostButton hostButton = (HostButton)sender;
		if (hostButton.MultiplayerVersionNumber == 10)
		{
			this.textMeshNetworkRelatedMessages.DisplayTextMessage(this, 3.9f, Language.Instance.GetText("CONNECTING_TO_SERVER"));
			this.ConnectToIP(hostButton.ServerIP);
			// Host buttons stay disabled while connecting. OnSuccessfullyConnectedToServer
			// re-enables them.
			this.SetHostButtonsEnabled(false);
		}
		else
		{
			this.ShowMultiplayerIncompatibleVersions(true, hostButton.HostName);
		}
	}

	private void OnButtonSteamHostClicked(object sender, EventArgs args)
	{
		this.HideAllMenus();
		this.textMeshNetworkRelatedMessages.DisplayTextMessage(this, 3.9f, Language.Instance.GetText("CONNECTING_TO_SERVER"));
		// The matching re-enable is in OnConnectionToServerTimedOutSTEAM.
		this.SetStreamHostButtonsEnabled(false);
	}

	private void OnButtonJoinClicked(object sender, EventArgs eventArgs)
	{
		this.InitiatedOnlineMultiplayer = false;
		this.ShowLocalMultiplayerMenu(false);
		iTween.StopByName(this.knightRed, "knightRedTween");
		this.knightRed.MoveTo(this.knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		iTween.StopByName(this.knightRed, "knightRedScaleTween");
		this.knightRed.ScaleTo(this.knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		iTween.StopByName(this.muffinLarge, "muffinLargeTween");
		this.muffinLarge.MoveTo(this.muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		iTween.StopByName(this.knightBlue, "knightBlueTween");
		this.knightBlue.MoveTo(this.knightBluePosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightBlueTween");
		this.ShowWifiLobby(true);
	}

	private void OnButtonBackLobbyClicked(object sender, EventArgs eventArgs)
	{
		// Received host info is cleared and every host entry is hidden, so the lobby starts empty
		// the next time it opens. The second list is only cleared in the Steam build.
		this.hostInfoMessagesReceived.Clear();
		for (int i = 0; i < this.hostArray.Items.Count; i++)
		{
			this.hostArray.Items[i].gameObject.SetActive(false);
		}
		if (GConst.SteamBuild)
		{
			for (int j = 0; j < this.hostArraySteam.Items.Count; j++)
			{
				this.hostArraySteam.Items[j].gameObject.SetActive(false);
			}
		}
		this.ShowWifiLobby(false);
		this.ShowLocalMultiplayerMenu(true);
	}

	private void SetMouseCursorActive(bool value)
	{
		Cursor.visible = value;
	}

	private void RetrieveFriendScores()
	{
	}

	private void OnFacebookLoggedIn()
	{
		this.RetreaveFBScores();
	}

	private void RetreaveFBScores()
	{
	}

	private void OnFacebookScoresReceived(object obj)
	{
		string scores = obj as string;
	}

	private void OnRequestFailed(string msg)
	{
	}

	private void OnPlayerAuthenticated()
	{
		this.RetrieveFriendScores();
	}

	/// <summary>
	/// Positions the loading screen, shows it and picks one message. Single-player mode also runs
	/// TweenKnights first.
	/// </summary>
	private void ShowLoadingScreen(int levelToLoad)
	{
		ConditionalCompile.ToggleCursor(false);
		if (PrefsWriter.PlayMode == PlayMode.SinglePlayer)
		{
			this.TweenKnights();
			this.loadingScreen.transform.position = this.loadingScreenPos.position;
			this.loadingScreen.transform.localScale = this.loadingScreenPos.localScale;
		}
		else
		{
			this.loadingScreen.transform.position = this.loadingScreenPos.position;
			this.loadingScreen.transform.localScale = this.loadingScreenPos.localScale;
		}
		// Random.value is drawn once, and both stat bands are set from whether the Bridge level is
		// unlocked. With it unlocked (0.45 each), a draw of 0.3 shows monster stats, 0.6 shows
		// character stats and 0.5 shows a tip. With it locked (0.05), most draws show a tip.
		float num = UnityEngine.Random.value;
		this.loadingScreen.Show();
		float num2 = 0.33f;
		float num3 = 0.33f;
		if (PrefsWriter.GetValueCSPM("LevelUnlocked" + GConst.levelInfo[GConst.Level.Level_Bridge].sceneName, false))
		{
			num2 = 0.45f;
			num3 = 0.45f;
		}
		else
		{
			num2 = 0.05f;
			num3 = 0.05f;
		}
		int value = PrefsWriter.GetValue<int>("5", 0);
		// Checks run in priority order and the first match wins. The random draw is only used when
		// no multiplayer or level rule applies.
		if ((PrefsWriter.PlayMode == PlayMode.MultiplayerVSLocal || PrefsWriter.PlayMode == PlayMode.MultiplayerVSOnline) && levelToLoad == 9)
		{
			this.loadingScreen.ShowTip(Language.Instance.GetText("MULTIPLAYER_LOADING_OBJECTIVE_VERSUS_LOCAL"));
		}
		else if (value < 5 && PrefsWriter.PlayMode == PlayMode.MultiplayerVSLocal && levelToLoad != 9)
		{
			this.loadingScreen.ShowTip(Language.Instance.GetText("MULTIPLAYER_LOADING_OBJECTIVE_VERSUS_LOCAL"));
		}
		else if (value < 5 && PrefsWriter.PlayMode == PlayMode.MultiplayerVSOnline && levelToLoad != 9)
		{
			this.loadingScreen.ShowTip(Language.Instance.GetText("MULTIPLAYER_LOADING_OBJECTIVE_VERSUS_ONLINE"));
		}
		else if (PrefsWriter.GetValue<int>(Prefs.SANTA_S_IN_A_HURRY, 0) < 3 && levelToLoad == 7)
		{
			PrefsWriter.SetValue<int>(Prefs.SANTA_S_IN_A_HURRY, PrefsWriter.GetValue<int>(Prefs.SANTA_S_IN_A_HURRY, 0) + 1);
			this.loadingScreen.ShowTip(Language.Instance.GetText("SANTA_S_IN_A_HURRY"));
		}
		else if (num < num3)
		{
			if (!this.ShowMonsterStats())
			{
				// Range's integer upper bound is exclusive, so tip numbers run from
				// TIP_START_INDEX through 5. The tip is also the fallback when no monster has
				// stats to show.
				this.loadingScreen.ShowTip(Language.Instance.GetText("LOADING_TIP_" + UnityEngine.Random.Range(GConst.TIP_START_INDEX, 6)));
			}
		}
		else if (num > 1f - num2)
		{
			if (!this.ShowPlayerStats())
			{
				this.loadingScreen.ShowTip(Language.Instance.GetText("LOADING_TIP_" + UnityEngine.Random.Range(GConst.TIP_START_INDEX, 6)));
			}
		}
		else
		{
			this.loadingScreen.ShowTip(Language.Instance.GetText("LOADING_TIP_" + UnityEngine.Random.Range(GConst.TIP_START_INDEX, 6)));
		}
	}

	/// <summary>
	/// Picks one unlocked character at random and shows its three stored counters. It returns false
	/// when no character is unlocked, so the caller shows a tip instead.
	/// </summary>
	private bool ShowPlayerStats()
	{
		List<int> unlockedCharacter = this.GetUnlockedCharacter();
		if (unlockedCharacter.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, unlockedCharacter.Count);
			int num = unlockedCharacter[index];
			int valueCSPM = PrefsWriter.GetValueCSPM("UserUsed_" + (PlayerType.CharacterType)num, 0);
			int valueCSPM2 = PrefsWriter.GetValueCSPM("KillerOnTheRoad_" + (PlayerType.CharacterType)num, 0);
			int valueCSPM3 = PrefsWriter.GetValueCSPM("deadManWalking_" + (PlayerType.CharacterType)num, 0);
			this.loadingScreen.ShowCharacterStats((PlayerType.CharacterType)num, valueCSPM, valueCSPM2, valueCSPM3);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the indices, 0 to 15, of characters whose unlocked flag is set, checking the first
	/// 16 entries of CHARACTER_NAMES.
	/// </summary>
	private List<int> GetUnlockedCharacter()
	{
		List<int> list = new List<int>();
		for (int i = 0; i < 16; i++)
		{
			if (PrefsWriter.GetValueCSPM("CharacterUnlocked" + GConst.CHARACTER_NAMES[i], false))
			{
				list.Add(i);
			}
		}
		return list;
	}

	private bool ShowMonsterStats()
	{
		int lastUnlockedMonster = this.GetLastUnlockedMonster();
		if (lastUnlockedMonster != -1)
		{
			// The upper bound is last + 1 because integer Range excludes it. A return of 8 picks
			// any monster from 0 to 8.
			int index = UnityEngine.Random.Range(0, lastUnlockedMonster + 1);
			int valueCSPM = PrefsWriter.GetValueCSPM("KilledBy_" + ((MonsterType)index).ToString(), 0);
			int valueCSPM2 = PrefsWriter.GetValueCSPM("DyingWithAnger_" + ((MonsterType)index).ToString(), 0);
			int valueCSPM3 = PrefsWriter.GetValueCSPM("OwnedIt_" + ((MonsterType)index).ToString(), 0);
			this.loadingScreen.ShowMonsterStats((MonsterType)index, valueCSPM, valueCSPM2, valueCSPM3);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Walks levels from the last down to index 2 and adds up the monster counts of locked levels,
	/// stopping at the first unlocked one. Locked levels holding 4 monsters return 12 - 4 = 8. A
	/// total of 12 or more returns -1, meaning no monster is available.
	/// </summary>
	private int GetLastUnlockedMonster()
	{
		int num = 0;
		for (int i = GConst.levelInfo.Count - 1; i > 1; i--)
		{
			if (!PrefsWriter.GetValueCSPM("LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName, false))
			{
				num += GConst.levelInfo[(GConst.Level)i].monsterCountOnLevel;
			}
			else
			{
				break;
			}
		}
		if (num >= 12)
		{
			return -1;
		}
		return 12 - num;
	}

	private void OnButtonManualConnectClicked(object sender, EventArgs eventArgs)
	{
		// Reveals the IP field, its label and the connect button, and hides the manual-connect
		// button itself.
		this.textFieldIp.gameObject.SetActive(true);
		this.textEnterServerIP.gameObject.SetActive(true);
		this.buttonManualConnectEstablishConnection.gameObject.SetActive(true);
		this.buttonManualConnect.gameObject.SetActive(false);
	}

	private void OnButtonManualConnectEstablishConnectionClicked(object sender, EventArgs eventArgs)
	{
		// The connection is only attempted when the typed text passes IsValidIP. Otherwise the
		// invalid-IP message is shown.
		if (PrefsWriter.IsValidIP(this.textFieldIp.Text))
		{
			this.textMeshNetworkRelatedMessages.DisplayTextMessage(this, 3.9f, Language.Instance.GetText("CONNECTING_TO_SERVER"));
			this.ConnectToIP(this.textFieldIp.Text);
		}
		else
		{
			this.textMeshNetworkRelatedMessages.DisplayTextMessage(this, 2f, Language.Instance.GetText("INVALID_IP"));
		}
	}

	private void OnLevelScrollistSelectedItemChanged(object sender, EventArgs eventArgs)
	{
		LevelScrollListitem levelScrollListitem = (LevelScrollListitem)sender;
		// The force-unlock button is hidden on the last list item. Otherwise it is shown when the
		// level at Index + 2 is locked, so item 0 checks level 2.
		if (levelScrollListitem.Index == this.levelSelectScrollList.Count - 1)
		{
			if (this.buttonForceUnlockLevel)
			{
				this.buttonForceUnlockLevel.gameObject.SetActive(false);
			}
		}
		else if (!this.IsLevelUnlocked(levelScrollListitem.Index + 2, true))
		{
			if (this.buttonForceUnlockLevel)
			{
				this.buttonForceUnlockLevel.gameObject.SetActive(true);
			}
		}
		else if (this.buttonForceUnlockLevel)
		{
			this.buttonForceUnlockLevel.gameObject.SetActive(false);
		}
		this.LvlScrollListItemChanged(levelScrollListitem, this.buttonPlayLevelSelect, this.buttonGCFindMatch, this.textMeshLevelInfo, this.textMeshLevelName, this.levelSelectScrollList, true);
	}

	/// <summary>
	/// The sender argument carries a boxed bool that chooses local preferences for the WL level
	/// select. Any other type fails the cast.
	/// </summary>
	private void OnServerCreated(object useLocalPrefs, EventArgs eventArgs)
	{
		this.ShowLocalMultiplayerMenu(false);
		iTween.StopByName(this.knightRed, "knightRedTween");
		this.knightRed.MoveTo(this.knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		iTween.StopByName(this.knightRed, "knightRedScaleTween");
		this.knightRed.ScaleTo(this.knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		iTween.StopByName(this.muffinLarge, "muffinLargeTween");
		this.muffinLarge.MoveTo(this.muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		iTween.StopByName(this.knightBlue, "knightBlueTween");
		this.knightBlue.MoveTo(this.knightBluePosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightBlueTween");
		this.ShowLevelSelectMenuWL(true, (bool)useLocalPrefs);
		this.levelSelectScrollListWL.touchScroll = true;
	}

	private void OnSteamServerCreated(object useLocalPrefs, EventArgs eventargs)
	{
		this.purchaseStatusMessage.gameObject.SetActive(false);
		iTween.StopByName(this.knightRed, "knightRedTween");
		this.knightRed.MoveTo(this.knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		iTween.StopByName(this.knightRed, "knightRedScaleTween");
		this.knightRed.ScaleTo(this.knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		iTween.StopByName(this.muffinLarge, "muffinLargeTween");
		this.muffinLarge.MoveTo(this.muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		iTween.StopByName(this.knightBlue, "knightBlueTween");
		this.knightBlue.MoveTo(this.knightBluePosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightBlueTween");
		this.textMeshPlayerInfoSTEAM.SetText("WAITING_FOR_CLIENT", true);
		this.OnLobbyReady();
		this.levelPreviewSTEAMParent.gameObject.SetActive(false);
		// The same boxed bool flag drives the Steam level select, which opens with its preview
		// hidden and a waiting-for-client text.
		this.ShowLevelSelectMenuSteam(true, (bool)useLocalPrefs);
		this.levelSelectScrollListSTEAM.touchScroll = true;
	}

	private void OnSuccessfullyConnectedToServer()
	{
		this.SetHostButtonsEnabled(true);
		this.ShowWifiLobby(false);
		// On the joining side the level list is shown without a play button and with touch
		// scrolling off, and ScrollRemote drives its position instead.
		this.ShowLevelSelectMenuWL(true, false);
		this.buttonPlayLevelSelectWL.gameObject.SetActive(false);
		this.levelSelectScrollListWL.touchScroll = false;
		base.StartCoroutine(this.ScrollRemote());
	}

	private void OnSuccessfullyConnectedToServerSTEAM()
	{
	}

	private void OnConnectionToServerTimedOutSTEAM(object sender, EventArgs eventArgs)
	{
		this.textMeshNetworkRelatedMessages.DisplayTextMessage(this, 2f, Language.Instance.GetText("CANNOT_CONNECT_TO_SERVER"));
		this.SetStreamHostButtonsEnabled(true);
	}
}
