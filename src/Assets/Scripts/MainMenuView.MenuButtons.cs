/*
 * Drives the main menu's button and level-list events: level selection for the single-player, WL,
 * GC and Steam lists, character slots, player modes, the language picker, promotional and social
 * links, and quitting. The WL, GC and Steam list-change handlers all call
 * LvlScrollListItemChanged, which switches the play button, info text and level name on whether
 * level index + 2 is unlocked. Hosts also push the list position to peers, whose
 * ScrollListIndexChanged handlers turn it back into a preview material. Play handlers store the
 * chosen level as index + 2 under "LevelToLoad", and most submenus open by activating their back
 * button's parent object.
 */
using System;
using System.Collections;
using static OuyaSDK;
using UnityEngine;

public partial class MainMenuView : MonoBehaviour, IGetProductsListener, IPurchaseListener
{
	/// <summary>
	/// Refreshes the level-select UI for the newly chosen item. List index i maps to level number i
	/// + 2, so item 0 is level 2. With Count = 10, item 9 always shows "coming soon", and item 8,
	/// if locked, shows the unlock-all hint. Callers pass null for aPlayButton and matchButton when
	/// the local player may not start a match, and those branches then leave the buttons alone.
	/// </summary>
	private void LvlScrollListItemChanged(LevelScrollListitem aItem, Button aPlayButton, Button matchButton, TextMesh aLevelInfo, TextMesh aLevelName, UIScrollList aScrollList, bool useLocalPrefs)
	{
		// Focus and highlight are only managed with a controller, since touch input needs no
		// visible cursor.
		if (JoyStickInputHelper.ControllerConnected || MogaController.connected)
		{
			ScrollListNavElement component = aScrollList.GetComponent<ScrollListNavElement>();
			if (Button.focusedButton != component)
			{
				// Clears the button that had focus so that only one element draws as selected.
				Button.focusedButton.Selected = false;
			}
			component.Selected = true;
			component.UpdateAppearanceBasedOnSelected();
			if (aScrollList.SelectedItem != null)
			{
				// Removes the highlight from whatever the list reports as selected before
				// highlighting aItem, so two items are never lit at once.
				aScrollList.SelectedItem.SetHighlightEnabled(false);
			}
			aItem.SetHighlightEnabled(true);
		}
		if (availablePoints)
		{
			updatePointText();
		}
		// The last list entry is a placeholder and is never treated as a playable level.
		if (aItem.Index == aScrollList.Count - 1)
		{
			if (aPlayButton)
			{
				aPlayButton.gameObject.SetActive(false);
			}
			aLevelInfo.gameObject.SetActive(true);
			aLevelInfo.SetText("COMING_SOON", true);
			aLevelName.gameObject.SetActive(false);
			ShowLevelXpMuliplier(false, aItem.Index);
		}
		else if (!IsLevelUnlocked(aItem.Index + 2, useLocalPrefs))
		{
			if (aPlayButton)
			{
				aPlayButton.gameObject.SetActive(false);
			}
			if (matchButton)
			{
				ShowAcceptMultiplayerMatchMakingButton(false, true);
			}
			aLevelName.gameObject.SetActive(false);
			ShowLevelXpMuliplier(false, 0);
			// The Chinese-build flag hides the unlock-requirements text entirely instead of
			// showing it.
			if (!GConst.UseChineseLmMob)
			{
				aLevelInfo.gameObject.SetActive(true);
			}
			else
			{
				aLevelInfo.gameObject.SetActive(false);
			}
			if (aItem.Index == aScrollList.Count - 2)
			{
				aLevelInfo.SetText(Language.Instance.GetText("UNLOCK_ALL_AND_YOU_CAN_PLAY_IT"), true);
			}
			else
			{
				// The format string gets the muffin count and the player level needed for level
				// index + 2.
				aLevelInfo.SetText(string.Format(Language.Instance.GetText("GATHER_MUFFINS_OR_REACH_CHARACTER_LEVEL_TO_UNLOCK"), DifficultyManager.MuffinsRequierdToUnlockLevel(aItem.Index + 2), DifficultyManager.PlayerLevelRequierdToUnlockLevel(aItem.Index + 2)), true);
			}
		}
		else
		{
			if (aPlayButton)
			{
				aPlayButton.gameObject.SetActive(true);
			}
			if (matchButton)
			{
				ShowAcceptMultiplayerMatchMakingButton(true, true);
			}
			aLevelInfo.gameObject.SetActive(false);
			aLevelName.gameObject.SetActive(true);
			// The XP multiplier appears only on the single-player list; the multiplayer lists
			// leave it unchanged.
			if (aScrollList == levelSelectScrollList)
			{
				ShowLevelXpMuliplier(true, aItem.Index);
			}
			// Label text is "SCENE" followed by the localized name of level index + 2.
			aLevelName.SetText(Language.Instance.GetText("SCENE") + " " + Language.Instance.GetText(GConst.levelInfo[(GConst.Level)(aItem.Index + 2)].levelNameKey), true);
		}
	}

	/// <summary>
	/// WL list change: the host sends its scroll position to the other peers over RPC and keeps the
	/// play button. Clients pass null, so the host alone can start the match.
	/// </summary>
	private void OnLevelScrollistSelectedItemChangedWL(object sender, EventArgs ea)
	{
		if (Network.isServer)
		{
			netView.RPC("ScrollListIndexChangedRPC", RPCMode.Others, new object[] { levelSelectScrollListWL.ScrollPosition });
			LvlScrollListItemChanged((LevelScrollListitem)sender, buttonPlayLevelSelectWL, null, textMeshLevelInfoWL, textMeshLevelInfoWL, levelSelectScrollListWL, false);
		}
		else
		{
			LvlScrollListItemChanged((LevelScrollListitem)sender, null, null, textMeshLevelInfoWL, textMeshLevelInfoWL, levelSelectScrollListWL, false);
		}
	}

	private void OnLevelScrollistSelectedItemChangedGC(object sender, EventArgs ea)
	{
		// Sends "scrollPosition,index" to peers only when an item is selected;
		// ScrollListIndexChangedGC on the receiving side parses this format.
		if (levelSelectScrollListGC.SelectedItem != null)
		{
			TestGCWithRPC.Instance.SendMessageToAllPeersWithString("ScrollListIndexChangedGC", StringUtils.GetCommaSeparatedParams(levelSelectScrollListGC.ScrollPosition, ((LevelScrollListitem)sender).Index), false);
		}
		if (IsOnlineMultiPlayerServer)
		{
			LvlScrollListItemChanged((LevelScrollListitem)sender, buttonPlayLevelSelectGC, null, textMeshLevelInfoGC, textMeshLevelInfoGC, levelSelectScrollListGC, false);
		}
		else
		{
			LvlScrollListItemChanged((LevelScrollListitem)sender, null, null, textMeshLevelInfoGC, textMeshLevelInfoGC, levelSelectScrollListGC, false);
		}
		// The opponent name and connected status are shown only while the selected level is
		// unlocked.
		if (!IsLevelUnlocked(((LevelScrollListitem)sender).Index + 2, false))
		{
			if ((bool)textMeshPlayerInfoGC)
			{
				textMeshPlayerInfoGC.gameObject.SetActive(false);
			}
		}
		else if ((bool)textMeshPlayerInfoGC)
		{
			textMeshPlayerInfoGC.gameObject.SetActive(true);
			textMeshPlayerInfoGC.SetText(GeneralPurposeVariables.GCOpponentName + "\n" + Language.Instance.GetText("CONNECTED"), true);
		}
	}

	/// <summary>
	/// Steam list change: publishes "scrollPosition,index" through the controller, updates the
	/// shared UI, then sets the opponent info and play button.
	/// </summary>
	private void OnLevelScrollistSelectedItemChangedSTEAM(object sender, EventArgs ea)
	{
		LevelScrollListitem levelScrollListitem = (LevelScrollListitem)sender;
		if (levelSelectScrollListSTEAM.SelectedItem != null)
		{
			SteamController.Instance.SetSelectedLevelIndex(StringUtils.GetCommaSeparatedParams(levelSelectScrollListSTEAM.ScrollPosition, levelScrollListitem.Index));
		}
		if (SteamController.Instance.IsServer)
		{
			LvlScrollListItemChanged(levelScrollListitem, buttonPlayLevelSelectSTEAM, null, textMeshLevelInfoSTEAM, textMeshLevelInfoSTEAM, levelSelectScrollListSTEAM, false);
		}
		else
		{
			LvlScrollListItemChanged(levelScrollListitem, null, null, textMeshLevelInfoSTEAM, textMeshLevelInfoSTEAM, levelSelectScrollListSTEAM, false);
		}
		// The last entry is the coming-soon placeholder, and LvlScrollListItemChanged has already
		// set it up, so nothing more is done.
		if (levelScrollListitem.Index >= levelSelectScrollListSTEAM.Count - 1)
		{
			return;
		}
		if (!IsLevelUnlocked(levelScrollListitem.Index + 2, false))
		{
			textMeshPlayerInfoSTEAM.gameObject.SetActive(false);
			buttonPlayLevelSelectSTEAM.gameObject.SetActive(false);
			return;
		}
		textMeshPlayerInfoSTEAM.gameObject.SetActive(true);
		// The play button appears only for the server, and only once a remote user is connected
		// and their name is known.
		if (SteamController.Instance.RemoteUserConnected && GeneralPurposeVariables.STEAMopponentName != null)
		{
			textMeshPlayerInfoSTEAM.gameObject.SetActive(true);
			if (SteamController.Instance.IsServer)
			{
				buttonPlayLevelSelectSTEAM.gameObject.SetActive(true);
			}
			textMeshPlayerInfoSTEAM.SetText(GeneralPurposeVariables.STEAMopponentName + "\n" + Language.Instance.GetText("CONNECTED"), true);
		}
		else
		{
			buttonPlayLevelSelectSTEAM.gameObject.SetActive(false);
		}
	}

	private void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		// Clients show a shutdown notice when they lose the server; the host shows nothing.
		if (!Network.isServer)
		{
			textMeshMultiplayerStatus.gameObject.SetActive(true);
			textMeshMultiplayerStatus.SetText("SERVER_HAS_SHUT_DOWN", true);
		}
	}

	/// <summary>
	/// Receives the peer's "scrollPosition,index" string and shows that level's preview material,
	/// or the lock material if the level is locked locally. float.Parse and int.Parse throw on
	/// malformed data.
	/// </summary>
	public void ScrollListIndexChangedGC(string data)
	{
		string[] stringParamsFromString = StringUtils.GetStringParamsFromString(data);
		receivedScrollPos = float.Parse(stringParamsFromString[0]);
		int num = int.Parse(stringParamsFromString[1]);
		// The renderer is looked up lazily from the first child of the preview button and then
		// cached.
		if (otherPlayerLevelRenderer == null)
		{
			otherPlayerLevelRenderer = buttonOtherPlayerLevel.transform.GetChild(0).GetComponent<Renderer>();
		}
		// An index equal to or past the material count is stepped back by one; for example, with 8
		// materials, index 8 becomes 7. Only one step is taken.
		if (num >= levelMaterials.Length)
		{
			num--;
		}
		if (IsLevelUnlocked(num + 2, false))
		{
			otherPlayerLevelRenderer.material = levelMaterials[num];
		}
		else
		{
			otherPlayerLevelRenderer.material = levelLockMaterial;
		}
	}

	/// <summary>
	/// Same as the GC receiver, but it uses TryParse and ignores the message when either field
	/// fails to parse.
	/// </summary>
	public void ScrollListIndexChangedSTEAM(string data)
	{
		string[] stringParamsFromString = StringUtils.GetStringParamsFromString(data);
		int result;
		if (float.TryParse(stringParamsFromString[0], out receivedScrollPos) && int.TryParse(stringParamsFromString[1], out result))
		{
			if (otherPlayerLevelRenderer == null)
			{
				otherPlayerLevelRenderer = buttonOtherPlayerLevelSTEAM.transform.GetChild(0).GetComponent<Renderer>();
			}
			if (result >= levelMaterials.Length)
			{
				result--;
			}
			if (IsLevelUnlocked(result + 2, false))
			{
				otherPlayerLevelRenderer.material = levelMaterials[result];
			}
			else
			{
				otherPlayerLevelRenderer.material = levelLockMaterial;
			}
		}
	}

	/// <summary>
	/// Tints the slot whose numeric GameObject name matches aIndex light gray and darkens the rest.
	/// Every button name must parse as an int, or int.Parse throws.
	/// </summary>
	private void SetSelectedCharacterSlot(int aIndex)
	{
		foreach (Button item in characterSlots.Items)
		{
			if (int.Parse(item.name) == aIndex)
			{
				item.GetComponent<Renderer>().material.SetColor("_Color", Color.gray);
			}
			else
			{
				item.GetComponent<Renderer>().material.SetColor("_Color", new Color(0.19607843f, 0.19607843f, 0.19607843f));
			}
		}
	}

	/// <summary>
	/// Marks the selected mode by raising its shader's _ColorMultiplier to 5.3, while the others
	/// stay at 2.
	/// </summary>
	private void SetSelectedPlayerMode(int aIndex)
	{
		foreach (Button item in playerModes.Items)
		{
			if (int.Parse(item.name) == aIndex)
			{
				item.GetComponent<Renderer>().material.SetFloat("_ColorMultiplier", 5.3f);
			}
			else
			{
				item.GetComponent<Renderer>().material.SetFloat("_ColorMultiplier", 2f);
			}
		}
	}

	/// <summary>
	/// Opens the character-slot menu in place of the options menu, with the saved slot (default 0)
	/// highlighted and each slot's summary refreshed.
	/// </summary>
	private void OnButtonCharacterSlotsPressed(object sender, EventArgs eventArgs)
	{
		ShowOptionsMenu(false);
		SetSelectedCharacterSlot(PrefsWriter.GetValue("CharacterSlot", 0));
		buttonBackCharacterSlots.transform.parent.gameObject.SetActive(true);
		foreach (Button item in characterSlots.Items)
		{
			SetCharacterSlotText(item);
		}
		TweenKnights();
	}

	/// <summary>
	/// Builds a slot's label from per-slot prefs. Keys combine the slot and its prestige mode, for
	/// example "PLAYER_LEVELSlot_2_Mode_0". An unplayed slot (mode 0, 0 muffins, level 1) other
	/// than slot 0 shows only "SLOT n", with n = slot + 1. Slot 0 always shows its stats.
	/// </summary>
	private void SetCharacterSlotText(Button btn)
	{
		int num = int.Parse(btn.name);
		int value = PrefsWriter.GetValue("PrestigeModeSlot_" + num, 0);
		int value2 = PrefsWriter.GetValue("TOTAL_COUNTSlot_" + num + "_Mode_" + value, 0);
		int value3 = PrefsWriter.GetValue("PLAYER_LEVELSlot_" + num + "_Mode_" + value, 1);
		if (value == 0 && value2 == 0 && value3 == 1 && num != 0)
		{
			btn.buttonText.SetText(Language.Instance.GetText("SLOT") + " " + (num + 1), true);
		}
		else
		{
			btn.buttonText.SetText(GetPlayerMode(value) + "\n\n" + Language.Instance.GetText("PLAYER_LEVEL") + "\n" + value3 + "\n\n" + Language.Instance.GetText("MUFFINS") + "\n" + value2, true);
		}
	}

	private void OnButtonLanguagePickerPressed(object sender, EventArgs eventArgs)
	{
		ShowOptionsMenu(false);
		// Entries in languageButtons may be destroyed or unset, so each one is null-checked before
		// it is tinted.
		foreach (LanguageButton languageButton in languageButtons)
		{
			if ((bool)languageButton)
			{
				if (languageButton.language == Language.Instance.CurrentLanguage)
				{
					languageButton.GetComponent<Renderer>().material.SetColor("_Color", Color.gray);
				}
				else
				{
					languageButton.GetComponent<Renderer>().material.SetColor("_Color", new Color(0.19607843f, 0.19607843f, 0.19607843f));
				}
			}
		}
		if ((bool)buttonBackLanguages)
		{
			buttonBackLanguages.transform.parent.gameObject.SetActive(true);
		}
		TweenKnights();
	}

	/// <summary>
	/// Sweeps the flag shader's _Amount from 1 down to 0 over two seconds, one step per frame. For
	/// example, with 0.5 s elapsed, timer is 1.5 and _Amount is 0.75. The value is forced to 0 at
	/// the end because the loop stops at whatever timer value remains above 0.
	/// </summary>
	private IEnumerator ShowBurningFlag(Material flagMaterial)
	{
		AudioUtils.PlaySoundClip(GetComponent<AudioSource>(), soundFairydust);
		flagMaterial.SetFloat("_Amount", 1f);
		float timer = 2f;
		while (timer > 0f)
		{
			flagMaterial.SetFloat("_Amount", timer / 2f);
			timer -= Time.deltaTime;
			yield return null;
		}
		flagMaterial.SetFloat("_Amount", 0f);
	}

	/// <summary>
	/// Shows or hides the player-mode menu. When shown, it hides every mode above the unlocked
	/// prestige level and labels the rest with their progress percentage.
	/// </summary>
	private void ShowPlayerModes(bool value)
	{
		buttonBackPlayerModes.transform.parent.gameObject.SetActive(value);
		if (!value)
		{
			return;
		}
		SetSelectedPlayerMode(PrefsWriter.GetValueCS("PlayerMode", 0));
		foreach (Button item in playerModes.Items)
		{
			int num = int.Parse(item.name);
			// Modes are unlocked in order, so mode n is available only when PrestigeMode is at
			// least n.
			if (num > PrefsWriter.GetValueCS("PrestigeMode", 0))
			{
				item.gameObject.SetActive(false);
				continue;
			}
			int gameModeProgress = PlayerModeTools.GetGameModeProgress(num);
			switch (num)
			{
			case 0:
				item.buttonText.SetText(Language.Instance.GetText("CHARACTER_NAME_0") + "\n" + gameModeProgress + "%", true);
				break;
			case 1:
				item.buttonText.SetText(Language.Instance.GetText("PRINCE") + "\n" + gameModeProgress + "%", true);
				break;
			case 2:
				item.buttonText.SetText(Language.Instance.GetText("KING") + "\n" + gameModeProgress + "%", true);
				break;
			case 3:
				item.buttonText.SetText(Language.Instance.GetText("DARK_LORD") + "\n" + gameModeProgress + "%", true);
				break;
			case 4:
				item.buttonText.SetText(Language.Instance.GetText("EMPEROR") + "\n" + gameModeProgress + "%", true);
				break;
			}
			// A mode with 0% progress plays the burning-flag animation on its button.
			if (gameModeProgress == 0)
			{
				StartCoroutine(ShowBurningFlag(item.GetComponent<Renderer>().material));
			}
		}
		TweenKnights();
	}

	private void OnCharacterSlotPressed(object sender, EventArgs ea)
	{
		int num = int.Parse(((Button)sender).name);
		SetSelectedCharacterSlot(num);
		PrefsWriter.SetValue("CharacterSlot", num);
	}

	private void OnButtonBackCharacterSlotsPressed(object sender, EventArgs eventArgs)
	{
		buttonBackCharacterSlots.transform.parent.gameObject.SetActive(false);
		ShowOptionsMenu(true);
	}

	/// <summary>
	/// Only unlocked modes are accepted. Choosing one saves it, switches to single-player, slides
	/// the knight and muffin off-screen and opens level select.
	/// </summary>
	private void OnPlayerModePressed(object sender, EventArgs ea)
	{
		int num = int.Parse(((Button)sender).name);
		if (num <= PrefsWriter.GetValueCS("PrestigeMode", 0))
		{
			PrefsWriter.SetValueCS("PlayerMode", num);
			PrefsWriter.PlayMode = PlayMode.SinglePlayer;
			buttonBackPlayerModes.transform.parent.gameObject.SetActive(false);
			// Each tween is stopped by name before it is restarted, so a new tween does not run
			// alongside an older one on the same object.
			iTween.StopByName(knightRed, "knightRedTween");
			knightRed.MoveTo(knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
			iTween.StopByName(knightRed, "knightRedScaleTween");
			knightRed.ScaleTo(knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
			iTween.StopByName(muffinLarge, "muffinLargeTween");
			muffinLarge.MoveTo(muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
			ShowLevelSelectMenu(true);
		}
	}

	/// <summary>
	/// Once game-mode progress equals product5Points, the Beanstalk level is marked unlocked in the
	/// per-mode prefs. The write happens only if the flag is not already set.
	/// </summary>
	private void SetBeanstalkStatus()
	{
		if (PlayerModeTools.GetGameModeProgress() == product5Points)
		{
			string text = "LevelUnlocked" + GConst.levelInfo[GConst.Level.Level_Beanstalk].sceneName;
			if (!PrefsWriter.GetValueCSPM(text, false))
			{
				PrefsWriter.SetValueCSPM(text, true);
			}
		}
	}

	/// <summary>
	/// Leaving mode selection returns to the main menu and resets PlayMode to NotSet.
	/// </summary>
	private void OnButtonBackPlayerModesPressed(object sender, EventArgs eventArgs)
	{
		buttonBackPlayerModes.transform.parent.gameObject.SetActive(false);
		ShowMainMenu(true);
		PrefsWriter.PlayMode = PlayMode.NotSet;
	}

	private void OnButtonAwesomeGamesClicked(object sender, EventArgs eventArgs)
	{
		StartCoroutine(ShowAwesomeGames());
		ShowOptionsMenu(false);
	}


	/// <summary>
	/// Key customization is drawn with the NGUI camera, so that camera is switched on and off
	/// together with the menu.
	/// </summary>
	private void OnButtonBackCustomizeKeysClicked(GameButton sender)
	{
		customizeControlsMenu.gameObject.SetActive(false);
		NGUICamera.gameObject.SetActive(false);
		ShowOptionsMenu(true);
	}

	private void OnButtonCustomizeKeysClicked(object sender, EventArgs eventArgs)
	{
		customizeControlsMenu.gameObject.SetActive(true);
		NGUICamera.gameObject.SetActive(true);
		ShowOptionsMenu(false);
	}

	/// <summary>
	/// Reveals the promotional text one line at a time with a pop sound, waiting between lines, and
	/// then shows the back button.
	/// </summary>
	private IEnumerator ShowAwesomeGames()
	{
		TweenKnights();
		yield return new WaitForSeconds(0.5f);
		textAwesomeGames.gameObject.SetActive(true);
		AudioUtils.PlaySoundClip(GetComponent<AudioSource>(), soundPop);
		textAwesomeGames.SetText(Language.Instance.GetText("ZENVAVO"), true);
		yield return new WaitForSeconds(1f);
		AudioUtils.PlaySoundClip(GetComponent<AudioSource>(), soundPop);
		textAwesomeGames.SetText(Language.Instance.GetText("ZENVAVO") + "\n" + Language.Instance.GetText("PRESENTS"), true);
		yield return new WaitForSeconds(1.5f);
		AudioUtils.PlaySoundClip(GetComponent<AudioSource>(), soundPop);
		textAwesomeGames.SetText(Language.Instance.GetText("ZENVAVO") + "\n" + Language.Instance.GetText("PRESENTS") + "\n" + Language.Instance.GetText("MORE_AWESOME_GAMES"), true);
		yield return new WaitForSeconds(0.5f);
		AudioUtils.PlaySoundClip(GetComponent<AudioSource>(), soundUnlock);
		buttonBackAwesomeGames.transform.parent.gameObject.SetActive(true);
		buttonPredators.gameObject.SetActive(false);
	}

	private void OnButtonBackAwesomeGamesClicked(object sender, EventArgs eventArgs)
	{
		buttonBackAwesomeGames.transform.parent.gameObject.SetActive(false);
		ShowOptionsMenu(true);
	}

	private void OnButtonAwesomeGamesPredatorsClicked(object sender, EventArgs eventArgs)
	{
		Analytics.logEvent("AWESOME", "AD", "PREDATORS");
		Application.OpenURL("https://store.example/apps/details?id=game.one");
	}

	private void OnButtonAwesomeGamesAVPClicked(object sender, EventArgs e)
	{
		Analytics.logEvent("AWESOME", "AD", "AVP");
		Application.OpenURL("https://store.example/apps/details?id=game.two");
	}

	private void OnButtonAwesomeGamesGBClicked(object sender, EventArgs eventArgs)
	{
		Analytics.logEvent("AWESOME", "AD", "GUERILLABOB");
		Application.OpenURL(ConditionalCompile.GuerrillaBobStoreLink);
	}

	private void OnButtonAwesomeGamesPocketRPGClicked(object sender, EventArgs eventArgs)
	{
		Analytics.logEvent("AWESOME", "AD", "SOUNDTRACK");
		Application.OpenURL("http://store.example/album/soundtrack");
	}

	/// <summary>
	/// Leaving the WL level select stops the LAN broadcast. The host returns to the local
	/// multiplayer menu, a client returns to the lobby, and both then disconnect.
	/// </summary>
	private void OnButtonBackLevelSelectClickedWL(object sender, EventArgs eventArgs)
	{
		lanBroadcastService.StopBroadCasting();
		ShowLevelSelectMenuWL(false, false);
		if (Network.isServer)
		{
			ShowLocalMultiplayerMenu(true);
		}
		else
		{
			ShowWifiLobby(true);
		}
		MultiplayerDisconnect();
	}

	private void OnButtonBackLevelSelectClickedGC(object sender, EventArgs eventArgs)
	{
		ShowLevelSelectMenuGC(false, false);
		ShowMainMenu(true);
		ResetOnlineMultiplayerVariables();
	}

	private void OnButtonBackSTEAMLevelSelectClicked(object sender, EventArgs eventArgs)
	{
		ShowLevelSelectMenuSteam(false, false);
		ResetOnlineMultiplayerVariables();
		ResetMultiplayerVariables();
		ShowSTEAMLobbySearch(true, GetGameType());
	}

	/// <summary>
	/// Clears the peer handshake flags, each set together with its Ack partner, so that a new
	/// session starts its exchange from scratch.
	/// </summary>
	private void ResetMultiplayerVariables()
	{
		otherEnteredMainMenu = false;
		otherEnteredMainMenuAck = false;
		levelsReceivedFromPeer = false;
		levelsReceivedFromPeerAck = false;
		showLevelSelect = false;
		showLevelSelectAck = false;
	}

	private void OnButtonYouTubeClicked(object sender, EventArgs eventArgs)
	{
		Application.OpenURL("http://video.example/watch?v=trailer");
	}

	private void OnButtonFacebookClicked(object sender, EventArgs eventArgs)
	{
		// The external link opens only when the Facebook integration flag is off.
		if (!GConst.UseFacebookIntegration)
		{
			Application.OpenURL("http://social.example/game");
		}
	}

	private void OnButtonTwitterClicked(object sender, EventArgs eventArgs)
	{
		Application.OpenURL("http://social.example/studio");
	}

	private void OnButtonQuitClicked(object sender, EventArgs eventArgs)
	{
		Debug.Log ("weile zhua bao te di jia de bei zhu!!!!!!!!!!!");
		// Quitting is ignored while the sign layer is shown.
		if(m_showSignLayerState)
			return;
		StartCoroutine(ExitCoroutine());
	}

	private IEnumerator QuitGame()
	{
		ConditionalCompile.ResetScreenTimeout();
		PurchaseAndroid.getInstance().ExitGame();
		yield return null;
	}

	/// <summary>
	/// Chinese-only builds with channel id 4 hand the exit to the Android activity's "ViewExitGame"
	/// method. Every other build shows the in-game quit popup.
	/// </summary>
	private IEnumerator ExitCoroutine()
	{
		ConditionalCompile.ResetScreenTimeout();
		if (GConst.ChineseOnlyBuild)
		{
			if (GConst.QUDAOID == 4)
			{
				SingletonClass.activity.Call("ViewExitGame");
			}
			else
			{
				popupQuit.gameObject.SetActive(true);
			}
		}
		else
		{
			popupQuit.gameObject.SetActive(true);
			yield return null;
		}
	}

	/// <summary>
	/// Backing out of level select returns to mode selection once any prestige mode is unlocked, or
	/// to the main menu otherwise. It then clears PlayMode.
	/// </summary>
	private void OnButtonBackLevelSelectClicked(object sender, EventArgs eventArgs)
	{
		ShowLevelSelectMenu(false);
		if (PrefsWriter.GetValueCS("PrestigeMode", 0) > 0)
		{
			ShowPlayerModes(true);
		}
		else
		{
			ShowMainMenu(true);
		}
		PrefsWriter.PlayMode = PlayMode.NotSet;
	}

	/// <summary>
	/// Host-side start for the WL list. With no selection, the index falls back to 0. In demo
	/// builds, items from index 4 up need a remote unlock status of 1. The match loads only when
	/// the connection count equals maxNetworkPlayers.
	/// </summary>
	private void OnButtonPlayLevelSelectClickedWL(object sender, EventArgs eventArgs)
	{
		int num = 0;
		if ((bool)levelSelectScrollListWL.SelectedItem)
		{
			num = levelSelectScrollListWL.SelectedItem.Index;
		}
		else
		{
			DebugMuffin.LogError("there is nothing selected in the levels scroll list");
		}
		if (GConst.DemoModeLevels && num >= 4 && RemotePrefs.GetLevelStatus("LevelUnlocked" + GConst.levelInfo[(GConst.Level)num].sceneName) != 1)
		{
			ShowBuyMoreLevelsMessage(true);
			return;
		}
		// The value is stored as index + 2 to match the level numbering used by IsLevelUnlocked.
		PrefsWriter.SetValue("LevelToLoad", num + 2);
		if (Network.isServer)
		{
			if (Network.connections.Length == maxNetworkPlayers)
			{
				PrefsWriter.SetValue("ConnectionIndex", 0);
				LoadLevelAllPlayers("GamePlay", PrefsWriter.GetValue("LevelToLoad", PrefsWriter.DEFAULT_LEVEL));
			}
			else
			{
				TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages, this, 3f, Language.Instance.GetText("CANNOT_START_SERVER_WITHOUT_OTHER_PLAYER"));
			}
		}
		else
		{
			TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages, this, 3f, Language.Instance.GetText("ONLY_SERVER_CAN_START_GAME"));
		}
	}

    private void StartGameOnEditor(string s)
    {
        OnMatchmakerFoundMatch(1);        
    }

	/// <summary>
	/// Host-side start for the GC list. It sends the scene and level to peers as "GamePlay,level",
	/// then loads the same level locally through the RPC method.
	/// </summary>
	private void OnButtonPlayLevelSelectClickedGC(object sender, EventArgs eventArgs)
	{
		int num = 0;
		if ((bool)levelSelectScrollListGC.SelectedItem)
		{
			num = levelSelectScrollListGC.SelectedItem.Index;
		}
		else
		{
			DebugMuffin.LogError("there is nothing selected in the levels scroll list");
		}
		if (GConst.DemoModeLevels && num >= 4 && RemotePrefs.GetLevelStatus("LevelUnlocked" + GConst.levelInfo[(GConst.Level)num].sceneName) != 1)
		{
			ShowBuyMoreLevelsMessage(true);
			return;
		}
		PrefsWriter.SetValue("LevelToLoad", num + 2);
		if (Network.isServer)
		{
			if (Network.connections.Length >= 0)
			{
				DebugConsole.LogAndrei(PrefsWriter.PlayMode.ToString());
				string data = StringUtils.GetCommaSeparatedParams("GamePlay", PrefsWriter.GetValue("LevelToLoad", PrefsWriter.DEFAULT_LEVEL));
				TestGCWithRPC.Instance.SendMessageToAllPeersWithString("GamePlayController", "LoadLevelAllPlayersGC", data, true);
				LoadLevelAllPlayersRPC("GamePlay", PrefsWriter.GetValue("LevelToLoad", PrefsWriter.DEFAULT_LEVEL));
			}
			else
			{
				textMeshNetworkRelatedMessages.gameObject.SetActive(true);
				TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages, this, 2f, Language.Instance.GetText("CANNOT_START_SERVER_WITHOUT_OTHER_PLAYER"));
			}
		}
	}

	/// <summary>
	/// The Steam start only records the chosen level in prefs and does not load anything here.
	/// </summary>
	private void OnButtonPlayLevelSelectClickedSTEAM(object sender, EventArgs eventArgs)
	{
		int num = 0;
		if ((bool)levelSelectScrollListSTEAM.SelectedItem)
		{
			num = levelSelectScrollListSTEAM.SelectedItem.Index;
		}
		else
		{
			DebugMuffin.LogError("there is nothing selected in the levels scroll list");
		}
		if (!GConst.DemoModeLevels || num < 4 || RemotePrefs.GetLevelStatus("LevelUnlocked" + GConst.levelInfo[(GConst.Level)num].sceneName) == 1)
		{
			PrefsWriter.SetValue("LevelToLoad", num + 2);
		}
		else
		{
			ShowBuyMoreLevelsMessage(true);
		}
	}

	/// <summary>
	/// Unlocks the Bridge level, selects the default level at connection index 0 and goes straight
	/// to gameplay.
	/// </summary>
	private void SkipToPlaying()
	{
		PrefsWriter.SetValueCSPM("LevelUnlocked" + GConst.levelInfo[GConst.Level.Level_Bridge].sceneName, true);
		PrefsWriter.SetValue("LevelToLoad", PrefsWriter.DEFAULT_LEVEL);
		PrefsWriter.SetValue("ConnectionIndex", 0);
		ShowLoadingScreen(0);
		ApplicationTools.LoadLevelGamePlay();
	}

	/// <summary>
	/// Single-player start. Demo builds block indices 4 and up. Otherwise, level index + 2 loads
	/// only if its per-mode "LevelUnlocked" pref is set; for a locked level, a one-second unlock
	/// hint is shown instead.
	/// </summary>
	private void OnButtonPlayLevelSelectClicked(object sender, EventArgs eventArgs)
	{
		int adPoint = 0;
		if ((bool)levelSelectScrollList.SelectedItem)
		{
			adPoint = levelSelectScrollList.SelectedItem.Index;
		}
		else
		{
			DebugMuffin.LogError("there is nothing selected in the levels scroll list");
		}
		if (GConst.DemoModeLevels && adPoint >= 4)
		{
			ShowBuyMoreLevelsMessage(true);
			return;
		}
		PrefsWriter.SetValue("LevelToLoad", adPoint + 2);
		PrefsWriter.SetValue("ConnectionIndex", 0);
		if (PrefsWriter.GetValueCSPM("LevelUnlocked" + GConst.levelInfo[(GConst.Level)(adPoint + 2)].sceneName, false))
		{
			ShowLoadingScreen(adPoint);
			// Before loading, the level is reported to the Android purchase layer as "level" +
			// index and to the ToolsFun helper.
			PurchaseAndroid.getInstance().SetLevelState(0, "level" + adPoint);
            m_adPointCanvan.SetActive(false);
            ToolsFun.GetInstance().SetCurLevel(adPoint);
            ApplicationTools.LoadLevelGamePlay();
            
		}
		else
		{
			TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages, this, 1f, "Unlock with " + GConst.levelInfo[(GConst.Level)adPoint].levelUnlockAtMuffin + " at level " + adPoint);
		}
	}
}
