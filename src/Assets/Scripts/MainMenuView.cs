/*
 * Shows and hides the main menu's screens (main, options, credits, Wi-Fi and Steam lobbies, level
 * select, exchange code) by toggling the parent object of each screen's back button, and moves the
 * knight and muffin figures between screen layouts with named tweens. Settings and progress pass
 * through PrefsWriter keys, which these methods read for display and write for the level scenes to
 * use. Several coroutines run only while a given back button is active in the hierarchy, so hiding
 * that screen is what stops them. A remote scroll position arrives through an RPC into
 * receivedScrollPos, and ScrollRemote eases the local list toward it each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MainMenuView : MonoBehaviour, OuyaSDK.IGetProductsListener, OuyaSDK.IPurchaseListener
{
	/// <summary>
	/// Sets up level select for the Game Center session: the server side writes ConnectionIndex 0
	/// and can press Play, while the client writes 1, has Play hidden and waits for the server to
	/// choose.
	/// </summary>
	public void ShowLevelSelectMenuGC(bool aValue, bool useLocalPrefs)
	{
		DebugConsole.Log("ShowLevelSelectMenuGC");
		buttonBackLevelSelectGC.transform.parent.gameObject.SetActive(aValue);
		
		if(aValue)
		{
			// Marks the Bridge level unlocked before the slider is refreshed, so at least that
			// first entry is selectable.
			PrefsWriter.SetValueCSPM("LevelUnlocked" + ((GConst.levelInfo[GConst.Level.Level_Bridge] as GConst.LevelConfig).sceneName), true);
			
			if(IsOnlineMultiPlayerServer)
			{
				PrefsWriter.SetValue("ConnectionIndex", 0);
				PrefsWriter.SetValue("OnlineMultiplayerServer", true);
				textMeshServerInfoGC.SetText("OTHER_PLAYER_WANTS_TO_PLAY_LEVEL", true);
				buttonPlayLevelSelectGC.gameObject.SetActive(true);
				levelSelectScrollListGC.touchScroll = true;
			}
			else
			{
				PrefsWriter.SetValue("ConnectionIndex", 1);
				PrefsWriter.SetValue("OnlineMultiplayerServer", false);
				textMeshServerInfoGC.SetText("WAITING_FOR_SERVER_TO_CHOOSE_LEVEL", true);
				buttonPlayLevelSelectGC.gameObject.SetActive(false);
				levelSelectScrollListGC.touchScroll = true;
			}
			
			// Must run after the unlock above so the slider reads the updated unlock flags.
			EnableDisableSliderElements(levelSelectScrollListGC, useLocalPrefs);
			levelSelectScrollListGC.ResetFocusedItem();
		}
	}
	
	/// <summary>
	/// Steam variant of level select; a server without a connected remote user shows the player
	/// info text instead of the preview and Play button.
	/// </summary>
	public void ShowLevelSelectMenuSteam(bool aValue, bool useLocalPrefs)
	{
		DebugConsole.Log("ShowLevelSelectMenuSteam");
		
		buttonBackLevelSelectSTEAM.transform.parent.gameObject.SetActive(aValue);
		
		if(aValue)
		{
			PrefsWriter.SetValueCSPM("LevelUnlocked" + ((GConst.levelInfo[GConst.Level.Level_Bridge] as GConst.LevelConfig).sceneName), true);
			
			if(SteamController.Instance.IsServer)
			{
				PrefsWriter.SetValue("ConnectionIndex", 0);
				PrefsWriter.SetValue("OnlineMultiplayerServer", true);
				levelSelectScrollListSTEAM.touchScroll = true;
				
				if(SteamController.Instance.RemoteUserConnected)
				{
					DebugConsole.Log("Showing other player preferences");
					textMeshServerInfoSTEAM.SetText("OTHER_PLAYER_WANTS_TO_PLAY_LEVEL", true);
					buttonPlayLevelSelectSTEAM.gameObject.SetActive(true);
					levelSelectScrollListSTEAM.touchScroll = true;
					levelPreviewSTEAMParent.gameObject.SetActive(true);
					textMeshPlayerInfoSTEAM.gameObject.SetActive(false);
				}
				else
				{
					textMeshPlayerInfoSTEAM.gameObject.SetActive(true);
				}
			}
			else
			{
				PrefsWriter.SetValue("ConnectionIndex", 1);
				PrefsWriter.SetValue("OnlineMultiplayerServer", false);
				
				levelPreviewSTEAMParent.gameObject.SetActive(true);
				
				textMeshServerInfoSTEAM.SetText("WAITING_FOR_SERVER_TO_CHOOSE_LEVEL", true);
				buttonPlayLevelSelectSTEAM.gameObject.SetActive(false);
				levelSelectScrollListSTEAM.touchScroll = true;
			}
			EnableDisableSliderElements(levelSelectScrollListSTEAM, useLocalPrefs);
			levelSelectScrollListSTEAM.ResetFocusedItem();
			
			// ScrollRemote keeps running only while buttonBackLevelSelectWL is active in the
			// hierarchy.
			StartCoroutine(ScrollRemote());
		}
	}
	
	/// <summary>
	/// Only the hosting side reacts to a client joining by starting the preparation coroutine.
	/// </summary>
	public void OnSteamClientConnected()
	{
		if(SteamController.Instance.IsServer)
			StartCoroutine(PrepareToEnterLevelSelectSTEAM());
	}
	
	/// <summary>
	/// Runs only on a host still in a lobby: it resets the level-select widgets, clears the
	/// opponent name and shows a disconnect popup. If the preparation phase was still running, it
	/// also leaves the lobby and goes back to the main menu.
	/// </summary>
	public void OnSteamClientDisconnectedSTEAM()
	{
		if(SteamController.Instance.IsServer && SteamController.Instance.InLobby)
		{
			textMeshPlayerInfoSTEAM.SetText("WAITING_FOR_CLIENT", true);
			buttonPlayLevelSelectSTEAM.gameObject.SetActive(false);
			levelPreviewSTEAMParent.gameObject.SetActive(false);
			textMeshPlayerInfoSTEAM.gameObject.SetActive(false);
			GeneralPurposeVariables.STEAMopponentName = null;
			
			popUpWindow.SetBackGroundButtonAction(OnPopUpHideClicked);
			popUpWindow.SetTitle("ERROR");
			popUpWindow.SetMessage(Language.Instance.GetText("PLAYER_DISCONNECTED"));
			popUpWindow.gameObject.SetActive(true);
			
			if(inPrepareToEnterLevelSelectSTEAM)
			{
				SteamController.Instance.LeaveLobby();
				inPrepareToEnterLevelSelectSTEAM = false;
				popupStatusMessage.gameObject.SetActive(false);
				ShowMainMenu(true);
				ResetMultiplayerVariables();
			}
			ResetMultiplayerVariables();
		}
	}
	
	/// <summary>
	/// Hiding the screen stops the lobby search, but the two coroutines are not stopped here; they
	/// end on their own once buttonBackSTEAMLobby becomes inactive.
	/// </summary>
	public void ShowSTEAMLobbySearch(bool show, uint gameType = 0)
	{
		buttonBackSTEAMLobby.transform.parent.gameObject.SetActive(show);
		
		if(SteamController.Instance != null)
		{
			if(show)
			{
				StartCoroutine(AnimateSearchingForHostMessage(textMeshSearchingForServersSTEAM, Language.Instance.GetText("SEARCHING_FOR_HOSTS")));
				StartCoroutine(DelayedAutoCreateServer());
			}
			
			textMeshNetworkRelatedMessages.gameObject.SetActive(false);
			
			if(show)
			{
				SteamController.Instance.EnableLobbySearching();
				// The search is filtered by game type and by the index of the last unlocked level.
				SteamController.Instance.SearchForLobbies(gameType, GConst.GetLastUnlockedLevelIndex());
			}
			else
			{
				SteamController.Instance.StopSearchingLobbies();
			}
		}
	}

	/// <summary>
	/// Checks about once a second whether any host button is visible and resets the counter when
	/// one is. Once the counter passes product2Points, it hides the lobby, shows a notice for 3
	/// seconds and creates a server. For example, with product2Points at 5, a lobby with no hosts
	/// triggers creation on the sixth check, about five seconds after the first.
	/// </summary>
	IEnumerator DelayedAutoCreateServer()
	{
		int secondsWithoutServerFound = 0;
		
		// Leaving the lobby screen deactivates this button, which ends the loop without creating a
		// server.
		while(buttonBackSTEAMLobby.gameObject.activeInHierarchy)
		{
			secondsWithoutServerFound++;
			
			for(int i = 0; i < hostArraySteam.Items.Count; i++)
			{
				if(hostArraySteam.Items[i].gameObject.activeInHierarchy)
				{
					secondsWithoutServerFound = 0;
					break;
				}
			}
			
			// Strictly greater, so the count must exceed product2Points before creation starts.
			if(secondsWithoutServerFound > product2Points)
			{
				buttonBackSTEAMLobby.transform.parent.gameObject.SetActive(false);
				purchaseStatusMessage.gameObject.SetActive(true);
				purchaseStatusMessage.SetText("NO_SERVER_CREATE_ONE", true);
				yield return new WaitForSeconds(3.0f);
				OnButtonSteamCreateServerClicked(this, EventArgs.Empty);
				// Ends the coroutine after creating, so the loop cannot fire a second time.
				yield break;
			}
			
			yield return new WaitForSeconds(1);
		}
	}
	
	public void ShowWifiLobby(bool aValue)
	{
		buttonBackLobby.transform.parent.gameObject.SetActive(aValue);
		textMeshNetworkRelatedMessages.gameObject.SetActive(false);
		
		if(aValue)
		{
			// Each time the Wi-Fi lobby opens, the manual IP entry starts collapsed, with only the
			// button that reveals it shown.
			if(textFieldIp != null)
			{
				textFieldIp.gameObject.SetActive(false);
				textEnterServerIP.gameObject.SetActive(false);
				buttonManualConnectEstablishConnection.gameObject.SetActive(false);
				buttonManualConnect.gameObject.SetActive(true);
			}

			StartLookingForServers(hostArray, textMeshSearchingForServers);
		}
		else
		{
			StopLookingForServers();
		}
	}
	
	/// <summary>
	/// The point text refresh runs whether the screen is shown or hidden; the knight tween and
	/// slider refresh happen only when showing.
	/// </summary>
	public void ShowLevelSelectMenu(bool aValue)
	{
		DebugConsole.Log("ShowLevelSelectMenu");
		
		SetBeanstalkStatus();
		
		inGameMessageTextCentered.gameObject.SetActive(false);
		buttonBackLevelSelect.transform.parent.gameObject.SetActive(aValue);
		// Writes the same Bridge unlock key as the online variants, so the first level is open in
		// single player too.
		PrefsWriter.SetValueCSPM("LevelUnlocked" + ((GConst.levelInfo[GConst.Level.Level_Bridge] as GConst.LevelConfig).sceneName), true);
        if(availablePoints)
        {
            Debug.Log("good morning everbody!! now I can/t find any thing in my mind~~~");
            updatePointText();
        }
		if(aValue)
		{
			TweenKnights();
			EnableDisableSliderElements(levelSelectScrollList, true);
			levelSelectScrollList.ResetFocusedItem();
		}
	}

    /// <summary>
    /// Shows the stored point value and the ToolsFun counter; counts above 999 are shown as "999+",
    /// so 1200 displays "999+" while 999 displays "999".
    /// </summary>
    public void updatePointText()
    {
        availablePoints.text = PrefsWriter.GetValueCS<int>("L.U.P.", 0).ToString();
        int tp = ToolsFun.GetInstance().GetSongBing();
        m_songbingCounts.text = string.Empty + tp; 
        if (tp > 999)
        {
            m_songbingCounts.text = "999+";
        }
    }
	
	/// <summary>
	/// lvlIndex is relative to Level_Bridge, so 0 reads the Bridge config; the multiplier is shown
	/// with one decimal, so 1.5 appears as "1.5X".
	/// </summary>
	private void ShowLevelXpMuliplier(bool eValue, int lvlIndex)
	{
		textLevelXpMultiplier.gameObject.SetActive(eValue);
		if(eValue)
		{
			textLevelXpMultiplier.SetText(Language.Instance.GetText("XP") + " " + Language.Instance.GetText("MULTIPLIER") + "\n" + (GConst.levelInfo[(GConst.Level)(lvlIndex + (int)(GConst.Level.Level_Bridge))] as GConst.LevelConfig).difficultyXPMultiplier.ToString("0.0") + "X", true);
		}
	}
	
	public void ShowOptionsMenu(bool aValue)
	{
		buttonBackOptions.transform.parent.gameObject.SetActive(aValue);
		
		if(aValue)
		{
			if(GConst.SteamBuild)
			{
				qualityOptionsParent.SetActive(true);
				steamMultiOptionsParent.SetActive(true);
				
				// Stored quality level and matchmaking choice are reapplied to the buttons every
				// time the options open.
				int qualityLevel = PrefsWriter.GetValue("GRAPHICS_QUALITY", 0);
				bool publicMatchMaking = PrefsWriter.GetValue("PUBLIC_MATCHMAKING", true);
				
				SetQualityButtons(qualityLevel);
				SetSteamMultiButtons(publicMatchMaking);
				
			}
			
			if(textNumberPlayerSlot)
			{
				// The stored slot is zero-based and shown one-based, so slot 0 displays "1".
				textNumberPlayerSlot.SetText((PrefsWriter.GetValue("CharacterSlot", 0) + 1).ToString(), true);
			}
			
			TweenKnights();
			
			// Restore Purchases stays visible only in a demo build running on a platform other
			// than Android.
			if(!GConst.DemoBuild || Application.platform == RuntimePlatform.Android) 
			{
				if( buttonRestorePurchases)
				{
					buttonRestorePurchases.gameObject.SetActive(false);
				}
			}
			
			if(GConst.SamsungBuild)
			{
				buttonCustomizeButtonPositions.gameObject.SetActive(false);
			}
			
			if(buttonAwesomeGames && GConst.Use3rdPartyAppStores)
			{
				buttonAwesomeGames.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The chosen option is tinted red and its collider disabled so it cannot be clicked again,
	/// while the other is greyed and clickable. Boundaries are recomputed after the collider
	/// changes, and the choice is saved to PUBLIC_MATCHMAKING.
	/// </summary>
	private void SetSteamMultiButtons(bool publicMathcmaking)
	{
		Color deselectedColor = new Color(0.58823529411764705882352941176471f, 0.58823529411764705882352941176471f, 0.58823529411764705882352941176471f, 1.0f);
		if(publicMathcmaking)
		{
			multiPublicButton.GetComponent<Renderer>().material.color = Color.red;
			multiFriendsButton.GetComponent<Renderer>().material.color = deselectedColor;
			multiPublicButton.GetComponent<Collider>().enabled = false;
			multiFriendsButton.GetComponent<Collider>().enabled = true;
			multiFriendsButton.ComputeRectangleBoundaries();
			multiPublicButton.ComputeRectangleBoundaries();
			PrefsWriter.SetValue("PUBLIC_MATCHMAKING", true);
		}
		else
		{
			multiPublicButton.GetComponent<Renderer>().material.color = deselectedColor;
			multiFriendsButton.GetComponent<Renderer>().material.color = Color.red;
			multiPublicButton.GetComponent<Collider>().enabled = true;
			multiFriendsButton.GetComponent<Collider>().enabled = false;
			multiPublicButton.ComputeRectangleBoundaries();
			multiFriendsButton.ComputeRectangleBoundaries();
			PrefsWriter.SetValue("PUBLIC_MATCHMAKING", false);
		}
	}
	
	/// <summary>
	/// Maps the three menu choices onto engine quality indices 0, 3 and 5; any other value leaves
	/// the current quality unchanged.
	/// </summary>
	private void SetQualityGraphics(int qualityLevel)
	{
		switch(qualityLevel)
		{
			case 0:
				QualitySettings.SetQualityLevel(0);
				break;
			case 1:
				QualitySettings.SetQualityLevel(3);
				break;
			case 2:
				QualitySettings.SetQualityLevel(5);
				break;
		}
	}
	
	/// <summary>
	/// The promo check runs at most once with success. Returning players (not flagged new on this
	/// device, or using a nonzero character slot) are marked as received and outside the promo
	/// right away, and only new players fetch the period from the network.
	/// </summary>
	private void GetInfoAboutPromoPeriod()
	{
        if (!PrefsWriter.GetValue("PROMO_PERIOD_DATA_RECEIVED_2", false) && ConditionalCompile.IsNetworkReachable)
        {
            //Check if its not new player
            if(!PrefsWriter.GetValueCS("noob at device", true) || PrefsWriter.GetValue("CharacterSlot", 0) != 0)
            {
                PrefsWriter.SetValue("PROMO_PERIOD_DATA_RECEIVED_2", true);
                PrefsWriter.SetValue("GAME_FIRST_LAUNCHED_DURING_PROMO_PERIOD_2", false);
            }
            else
            {
                StartCoroutine(GetInfoAboutPromoPeriodCR());
            }
        }
	}
	
	/// <summary>
	/// Expects six numbers in the response: start year, month and day, then end year, month and
	/// day. The flag is set only when the current time is strictly between the two.
	/// </summary>
	private IEnumerator GetInfoAboutPromoPeriodCR()
	{
		WWW www = new WWW("http://www.zenvavo.com/sale_promo_period_muffinknight.txt");
		yield return www;
		if(www.error != null)
		{
			print(www.error);
		}
		else
		{
			string[] param = StringUtils.GetStringParamsFromString(www.text);
			// On a network error or a different number of values, the received flag stays false,
			// so a later GetInfoAboutPromoPeriod call fetches again.
			if(param.Length == 6)
			{
				if(System.DateTime.Now > new DateTime(int.Parse(param[0]), int.Parse(param[1]), int.Parse(param[2])) && System.DateTime.Now < new DateTime(int.Parse(param[3]), int.Parse(param[4]), int.Parse(param[5])))
				{
					PrefsWriter.SetValue("GAME_FIRST_LAUNCHED_DURING_PROMO_PERIOD_2", true);
				}
				else
				{
					PrefsWriter.SetValue("GAME_FIRST_LAUNCHED_DURING_PROMO_PERIOD_2", false);
				}
				
				PrefsWriter.SetValue("PROMO_PERIOD_DATA_RECEIVED_2", true);
			}
		}
	}
    public void ShowExchageCode()
    {
        ShowMainMenu(false);
        m_aboutInf.SetActive(true);
        m_exchangeCodeUI.SetActive(true);
        
    }
    /// <summary>
    /// An empty code shows error 0 without sending any request; otherwise the code is sent as a
    /// query parameter and the reply is handled in SendGet.
    /// </summary>
    public void DuiHuan()
    {
        string codeNumber = m_textCode.text;
        if(string.Empty.EndsWith(codeNumber) || codeNumber == null)
        {
            Debug.Log("DuiHuan is null");
            ShowExCodeError(0);
            return;
        }
        string url = "http://203.0.113.35:8081/Game/code?verifycode=" + codeNumber;
        StartCoroutine(SendGet(url));
    }
    /// <summary>
    /// A transport error shows error 1; an empty body or "0" shows error 0; any other body is
    /// passed to ExcodeResult.
    /// </summary>
    private IEnumerator SendGet(string _url)
    {
        WWW getData = new WWW(_url);
        yield return getData;
        if (getData.error != null)
        {
            Debug.Log("SendGet" + getData.error);
            ShowExCodeError(1);
        }
        else
        {
            string result = getData.text;
            if (string.Empty.Equals(result) || result == null || "0".Equals(result))
            {
                ShowExCodeError(0);
            }
            else
            {
                Instance.ExcodeResult(result);
                Debug.Log("SendGet" + getData.text);
            }
        }
    }
    public void ShowExCodeError(int index)
    {
        m_buttonLayer.ShowTextError(index);
    }
    public void CloseDuiHuan()
    {
        ShowMainMenu(true);
        m_aboutInf.SetActive(true);
        m_exchangeCodeUI.SetActive(false);
    }
    /// <summary>
    /// The reply is parsed as an index into the reward table; values outside 0 to 4 become 0 and
    /// add nothing. For example, a reply of "3" adds 20 to the stored L.U.P. value, shows 20 as the
    /// reward and then saves player data.
    /// </summary>
    public void ExcodeResult(string result)
    {
        ShowMainMenu(true);
        m_aboutInf.SetActive(true);
        m_exchangeCodeUI.SetActive(false);
        int tindex = int.Parse(result);
        int[] add = new int[] { 0, 5, 10, 20, 40 };
        int songBingCount = PrefsWriter.GetValueCS<int>("L.U.P.", 0);
        if(tindex < 0 || tindex > 4)
        {
            tindex = 0;
        }
        songBingCount = songBingCount + add[tindex];
        m_buttonLayer.ShowSuccess(add[tindex]);
        PrefsWriter.SetValueCS<int>("L.U.P.", songBingCount);
        Debug.Log("result code = " + result);
        ToolsFun.GetInstance().SavePlayerData();
    }
	
	/// <summary>
	/// Besides toggling the main menu, this sets up the ad shown on entry, picks the logo for the
	/// language or build, hides the platform buttons, and requests the Ouya product list once.
	/// </summary>
	public void ShowMainMenu(bool aValue)
	{
        m_aboutInf.SetActive(aValue);
        if (PurchaseAndroid.gIsQQJingPin) {
            m_zhuxiaoGameObj.SetActive(aValue);
        }
		inGameMessageTextCentered.gameObject.SetActive(false);
		buttonSinglePlayer.transform.parent.parent.gameObject.SetActive(aValue);
		
		if(aValue)
		{
            if (PurchaseAndroid.adState == 2)
            {
               
                // Random.Range with ints excludes the upper bound, so ran lies in 0 to
                // product5Points - 1. For example, with product5Points 10 and product4Points 3,
                // values 0 to 2 (3 of 10) call ShowCp and the rest show the banner.
                int ran = UnityEngine.Random.Range(0, product5Points);
                if(ran < product4Points){
                    PurchaseAndroid.getInstance().ShowCp();
                }else{
                    PurchaseAndroid.getInstance().ShowBanner(true);
                } 
            }
			if(Language.Instance.CurrentLanguage == SystemLanguage.Chinese)
			{
				if(LogoMuffinKnightChinese)
				{
					LogoMuffinKnightChinese.SetActive(true);
					logoMuffinKnight.gameObject.SetActive(false);
				}
                if (GConst.shenqiAd)
                {
                    SingletonClass.activity.Call("InstitialAd");
                }
			}
			else if(GConst.JapaneseOnlyBuild)
			{
				if(LogoMuffinKnightJapanese)
				{
					LogoMuffinKnightJapanese.SetActive(true);
					logoMuffinKnight.gameObject.SetActive(false);
				}
				if(BackgroundJapanese)
				{
					BackgroundJapanese.gameObject.SetActive(true);
				}
				knightBlue.gameObject.SetActive(false);
				knightRed.gameObject.SetActive(false);
			}
			
			if(!GConst.UseNearMe)
			{
				buttonNearMe.gameObject.SetActive(false);
				buttonOptionsLowerRight.gameObject.SetActive(false);
			}
			else
			{
				buttonOptions.gameObject.SetActive(false);
				buttonOptionsLowerRight.gameObject.SetActive(true);
			}
			
			if(!GConst.ChineseOnlyBuild && buttonMoreGamesChinaMobile)
			{
				buttonMoreGamesChinaMobile.gameObject.SetActive(false);
			}
			
			TweenKnights();
			
			if(iCloudSyncIcon)
			{
				iCloudSyncIcon.gameObject.SetActive(false);
			}
			
			if(slidingMenuGameCenter)
			{
				slidingMenuGameCenter.gameObject.SetActive(false);
			}
			
			if(buttonAchievements)
			{
				buttonAchievements.gameObject.SetActive(false);
			}
			
			if(buttonLeaderboards)
			{
				buttonLeaderboards.gameObject.SetActive(false);
			}
			
			if(buttonTwitter)
			{
				buttonTwitter.gameObject.SetActive(false);
			}
			
			if(buttonYouTube)
			{
				buttonYouTube.gameObject.SetActive(false);
			}
			
			if(buttonFacebook)
			{
				buttonFacebook.gameObject.SetActive(false);
			}
			
			if(buttonMultiplayerLocal)
			{
				buttonMultiplayerLocal.gameObject.SetActive(false);
			}
			
			if(buttonMultiplayerOnline)
			{
				buttonMultiplayerOnline.gameObject.SetActive(false);
			}
			
			if(slidingMenuGameCenter && slidingMenuGameCenter.slidingBackground)
			{
				slidingMenuGameCenter.slidingBackground.gameObject.SetActive(false);
			}
			
			if(slidingMenuMultiplayer && slidingMenuMultiplayer.slidingBackground)
			{
				slidingMenuMultiplayer.slidingBackground.gameObject.SetActive(false);
			}
			
			buttonSinglePlayer.UpdateAppearanceBasedOnSelected();
		}
		else
		{
			if(Language.Instance.CurrentLanguage == SystemLanguage.Chinese && LogoMuffinKnightChinese)
			{
				LogoMuffinKnightChinese.SetActive(false);
			}
		}
		
		
		// Requests the product only while no product has been stored yet; ouyaRequestType tells
		// the products listener which request the reply belongs to.
		if(GConst.OuyaBuild && moreLevelsOuyaProduct == null)
		{
			List<OuyaSDK.Purchasable> productIdentifiers = new List<OuyaSDK.Purchasable>();
			productIdentifiers.Add(new OuyaSDK.Purchasable("com.zenvavo.muffinknightfree.alllevels"));
			
			OuyaSDK.requestProductList(productIdentifiers);
			ouyaRequestType = OuyaRequestType.MORE_LEVELS;
		}
		
		if(aValue)
		{
			CheckSignLayer();
		}

        // The ad point canvas is the reverse of the main menu: shown whenever the menu is hidden.
        m_adPointCanvan.SetActive(!aValue);
		
		if(!aValue)
			PurchaseAndroid.getInstance().ShowBanner(false);
	}
	
	/// <summary>
	/// The loop continues while time remains or no iCloud update has arrived, so the icon stays for
	/// at least 3 seconds and until updates are received.
	/// </summary>
	private IEnumerator ShowICloudIconForSomeSec()
	{
		iCloudSyncIcon.gameObject.SetActive(true);
		float time = 3.0f;
		while(time >= 0.0f || !GeneralPurposeVariables.ReceivedUpdatesFromICloud)
		{
			yield return null;
			time -= Time.deltaTime;
		}
		iCloudSyncIcon.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Each figure's named tween is stopped before a new one starts under the same name, so two
	/// tweens never move the same object at once; all moves take 0.5 seconds with ease-out.
	/// </summary>
	private void TweenMainMenu()
	{
		iTween.StopByName(knightRed, "knightRedTween");
		iTween.StopByName(knightRed, "knightRedScaleTween");
		iTweenExtensions.MoveTo(knightRed, knightRedPosMainEnd.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		iTweenExtensions.ScaleTo(knightRed, knightRedPosMainEnd.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		
		iTween.StopByName(muffinLarge, "muffinLargeTween");
		iTweenExtensions.MoveTo(muffinLarge, muffinPosMain.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		
		iTween.StopByName(knightBlue, "knightBlueTween");
		iTweenExtensions.MoveTo(knightBlue, knightBluePosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightBlueTween");
	}
	
	/// <summary>
	/// The layout editor lives on the camera's first child and is reinitialised each time the
	/// screen is shown.
	/// </summary>
	public void ShowCostumizeButtonsPositionsMenu(bool aValue)
	{
		buttonPostionCamera.gameObject.SetActive(aValue);
		buttonPostionCamera.transform.GetChild(0).gameObject.SetActive(aValue);
		buttonPostionCamera.enabled = aValue;
		
		buttonBackButtonPositions.transform.parent.gameObject.SetActive(aValue);
		
		if(aValue)
		{
			TweenKnights();
			GUILayoutCreator layoutManager = buttonPostionCamera.transform.GetChild(0).GetComponent<GUILayoutCreator>();
			if(layoutManager)
			{
				layoutManager.Init();
			}
			else
			{
				DebugMuffin.LogError("LayoutManager not found");
			}
		}
	}
	
	/// <summary>
	/// Reloads default button positions through the same first-child layout manager used by
	/// ShowCostumizeButtonsPositionsMenu.
	/// </summary>
	public void ResetButtonPositions()
	{
		GUILayoutCreator layoutManager = buttonPostionCamera.transform.GetChild(0).GetComponent<GUILayoutCreator>();
		if(layoutManager)
		{
			layoutManager.LoadDefaultButtonPosFromPref();
		}
		else
		{
			DebugMuffin.LogError("LayoutManager not found");
		}
	}
	
	public void ShowSteamMultiplayerMenu(bool aValue)
	{
		if(aValue)
		{
			TweenMultiplayer();
		}
		else
		{
			textMeshMultiplayerStatus.gameObject.SetActive(aValue);
		}
		
		buttonBackSteamMultiplayer.transform.parent.gameObject.SetActive(aValue);
	}
	
	public void ShowLocalMultiplayerMenu(bool aValue)
	{
		if(aValue)
		{
			TweenMultiplayer();
		}
		else
		{
			textMeshMultiplayerStatus.gameObject.SetActive(aValue);
		}
		
		buttonBackLocalMultiplayer.transform.parent.gameObject.SetActive(aValue);
	}

	/// <summary>
	/// Moves and scales both knights and moves the muffin to the multiplayer layout, using the same
	/// tween names as TweenMainMenu so either can interrupt the other.
	/// </summary>
	private void TweenMultiplayer()
	{
		iTween.StopByName(muffinLarge, "muffinLargeTween");
		iTweenExtensions.MoveTo(muffinLarge, muffinPosMulti.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		
		iTween.StopByName(knightRed, "knightRedTween");
		iTween.StopByName(knightRed, "knightRedScaleTween");
		iTween.StopByName(knightBlue, "knightBlueTween");
		iTweenExtensions.MoveTo(knightRed, knightRedPosMulti.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		iTweenExtensions.ScaleTo(knightRed, knightRedPosMulti.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		iTweenExtensions.MoveTo(knightBlue, knightBluePosMulti.position, 0.5f, 0f, EaseType.easeOutExpo, "knightBlueTween");
		iTweenExtensions.ScaleTo(knightBlue, knightBluePosMulti.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightBlueScaleTween");
	}
	
	public void SetHostButtonsEnabled(bool p)
	{
		foreach(HostButton b in hostArray.Items)
		{
			b.enabled = p;
		}
	}
	
	public void SetStreamHostButtonsEnabled(bool on)
	{
		foreach(SteamHostButton b in hostArraySteam.Items)
		{
			b.enabled = on;
		}
	}

	public void ShowMultiplayerHelpMenu(bool aValue)
	{
		buttonBackMultiplayerHelp.transform.parent.gameObject.SetActive(aValue);
	}

	public void ShowCreditsMenu(bool aValue)
	{
		buttonBackCredits.transform.parent.gameObject.SetActive(aValue);
		if(aValue && !GConst.ChineseOnlyBuild)
		{
			textSocoCredits.gameObject.SetActive(false);
		}
		
		if(aValue)
		{
			TweenKnights();
		}
	}

	public void ShowCustomerMenu(bool aValue)
	{
		buttonBackCustomer.transform.parent.gameObject.SetActive(aValue);
		if(aValue && !GConst.ChineseOnlyBuild)
		{
			textSocoCredits.gameObject.SetActive(false);
		}
		
		if(aValue)
		{
			TweenKnights();
		}
	}
	
	/// <summary>
	/// Eases the list toward the last position received from the remote side; Time.deltaTime times
	/// STEAM_LOBBY_CREATE_TIMEOUT_LIMIT is the fraction closed each frame.
	/// </summary>
	IEnumerator ScrollRemote()
	{
		while(buttonBackLevelSelectWL.gameObject.activeInHierarchy)
		{
			levelSelectScrollListWL.ScrollPosition = Mathf.Lerp(levelSelectScrollListWL.ScrollPosition, receivedScrollPos, Time.deltaTime * STEAM_LOBBY_CREATE_TIMEOUT_LIMIT);
			yield return null;
		}
	}
	
	/// <summary>
	/// Remote call from the other player; it only stores the position, which ScrollRemote applies
	/// over the following frames.
	/// </summary>
	[RPC]
	private void ScrollListIndexChangedRPC(float aScrollPos)
	{
		receivedScrollPos = aScrollPos;
	}
	
	/// <summary>
	/// Hides the find-match button and its text, but only when all three references are assigned.
	/// </summary>
	private void ShowAcceptMultiplayerMatchMakingButton(bool value, bool showInstantly)
	{
		if(buttonGCFindMatch && textAcceptMultiplayerMatches && checkmarkAcceptMultiplayerMatches)
		{
			buttonGCFindMatch.gameObject.SetActive(false);
			textAcceptMultiplayerMatches.gameObject.SetActive(false);
		}
	}
}
