/*
 * Wires the main menu's buttons, scroll lists and store callbacks to their handlers, and holds the
 * handlers for graphics quality, the recording toggle, login and the Steam lobby flow.
 * AddEventHandlers runs the wiring; optional buttons are checked with Unity's object truth test
 * first, so scenes that leave them unassigned skip them. A quality change is applied at once and
 * then passes through a confirm panel, which is saved on YES, reverted on NO or after ten seconds.
 * Steam handlers move between the lobby search, the lobby and level select, with SteamController
 * doing the network work.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public partial class MainMenuView : MonoBehaviour, OuyaSDK.IGetProductsListener, OuyaSDK.IPurchaseListener
{
    /// <summary>
    /// Run once per menu set-up: each call adds another delegate, so a second call would make every
    /// button fire its handler twice. Optional buttons are tested before use, while the
    /// unconditional ones must be assigned in the scene or this throws partway through and later
    /// handlers never get attached.
    /// </summary>
    void AddEventHandlers()
    {
        // The Google billing events are attached only when none of these build flags is set. Every
        // other store build skips both the product set-up and these subscriptions.
        if (!GConst.ChineseOnlyBuild && !GConst.Use3rdPartyAppStores && !GConst.UseAmazonIAP && !GConst.OuyaBuild && !GConst.AmazonStreamingBox)
        {
            // Products are set up before the callbacks are attached, within the same frame, so no
            // callback can arrive between the two steps.
            InitMarketWithProducts();
            GoogleIABManager.purchaseSucceededEvent += OnPurchaseSuccessfullAndroid;
            GoogleIABManager.billingSupportedEvent += OnGoogleBillingSupported;
            GoogleIABManager.purchaseFailedEvent += OnPurchaseFailedAndroid;
            GoogleIABManager.queryInventorySucceededEvent += OnQueryProductsSuccessfull;
            GoogleIABManager.consumePurchaseSucceededEvent += OnConsumeSuccessfull;
        }
        else if (GConst.UseAmazonIAP)
        {
        }

        // Opens the store page for the full version through the market URL scheme instead of an
        // in-app purchase.
        buttonPurchaseFullVersionKorean.clicked += (sender, ea) =>
        {
            Application.OpenURL("market://details?id=com.zenvavo.muffinknight");
        };

        if (buttonMoreGames)
        {
            buttonMoreGames.clicked += buttonMoreGames_clicked;
        }

        // Character slot buttons come from the characterSlots pool; their labels are filled in
        // near the end of this method, once all handlers are attached.
        foreach (Button button in characterSlots.Items)
        {
            button.clicked += OnCharacterSlotPressed;
        }
        // The player mode pool is built here rather than earlier, so its Items exist before they
        // are subscribed on the next lines.
        playerModes = new ObjectPool<Button>(playerModesPool);
        foreach (Button button in playerModes.Items)
        {
            button.clicked += OnPlayerModePressed;
        }

        // All eight point packs share one handler, so that handler must tell the packs apart from
        // the sender.
        buttonBuyPoints5.clicked += OnBuyPointsPressed;
        buttonBuyPoints15.clicked += OnBuyPointsPressed;
        buttonBuyPoints25.clicked += OnBuyPointsPressed;
        buttonBuyPoints50.clicked += OnBuyPointsPressed;
        buttonBuyPoints100.clicked += OnBuyPointsPressed;
        buttonBuyPoints100add1.clicked += OnBuyPointsPressed;
        buttonBuyPoints100add2.clicked += OnBuyPointsPressed;
        buttonBuyPoints100add3.clicked += OnBuyPointsPressed;
        // The three extra packs have their text meshes added to the language updates so their
        // labels follow a language change like the rest of the menu.
        buttonBuyPoints100add1.gameObject.AddNewTextMeshesToLanguageUpdates();
        buttonBuyPoints100add2.gameObject.AddNewTextMeshesToLanguageUpdates();
        buttonBuyPoints100add3.gameObject.AddNewTextMeshesToLanguageUpdates();

        customizeControlsMenu.buttonBack.OnButtonClick += OnButtonBackCustomizeKeysClicked;

        if (buttonForceUnlockLevel)
        {
            buttonForceUnlockLevel.clicked += OnButtonForceUnlockPressed;
        }

        if (buttonMoreGamesChinaMobile)
        {
            buttonMoreGamesChinaMobile.clicked += OnButtonMoreGamesChinaMobilePressed;
        }

        if (buttonBuyMorePoints)
        {
            Debug.Log("yiijingzhucejianting  " + buttonBuyMorePoints.gameObject.name);
            buttonBuyMorePoints.clicked       += OnButtonBuyPointsPressed;
        }


        buttonSinglePlayer.clicked          += OnButtonSinglePlayerClicked;
        // Non-Steam builds attach the multiplayer button here without a null test; Steam builds
        // attach the same handler further down only when the button exists. Between the two
        // blocks, exactly one subscription is made for any build.
        if (!GConst.SteamBuild)
        {
            buttonMultiplayer.clicked       += ShowMultiplayerLocalModeMenu;
        }

        // Copies both position and scale from the placeholder transform, so the logo takes over
        // the placeholder's layout in full.
        if (logoPositionAndroid) // this only works if the logoPositionAndroid label is present
        {
            logoMuffinKnight.position   = logoPositionAndroid.position;
            logoMuffinKnight.localScale = logoPositionAndroid.localScale;
        }
        if (buttonPurchaseFinish)
        {
            buttonPurchaseFinish.clicked += OnButtonPurchaseFinishClicked;
        }
        if (buttonBackFromBuyPointsMenu)
        {
            buttonBackFromBuyPointsMenu.clicked += OnButtonBackFromBuyPointsMenuPressed;
        }
        // This back button is a uGUI button, so it is wired through its onClick UnityEvent rather
        // than the clicked event used by the other buttons; both paths reach the same back
        // handler.
        if (buttonBackFromBuyPoint)
        {
            UnityEngine.UI.Button button = buttonBackFromBuyPoint.GetComponent<UnityEngine.UI.Button>();
            button.onClick.AddListener(OnButtonBackFromBuyPointsMenuPressed);
        }
        // Every language button and the languages back button share OnButtonLanguageClicked, so
        // that handler has to tell a language choice from a back press.
        foreach (LanguageButton button in languageButtons)
        {
            button.clicked += OnButtonLanguageClicked;
        }
        if (buttonBackLanguages)
        {
            buttonBackLanguages.clicked += OnButtonLanguageClicked;
        }
        if (buttonLanguage)
        {
            buttonLanguage.clicked += OnButtonLanguagePickerPressed;
        }
        if(buttonEveryPlayWatchVideos)
        {
            buttonEveryPlayWatchVideos.clicked += buttonEveryPlayWatchVideos_clicked;
        }
        if(buttonEveryPlayRecordingMode)
        {
            buttonEveryPlayRecordingMode.clicked += everyPlayRecordingMode;
        }
        // Up to four options buttons in different screen corners all open the same options
        // handler.
        buttonOptionsTopRight.clicked             	+= OnButtonOptionsClicked;
        buttonOptions.clicked                     	+= OnButtonOptionsClicked;
        buttonCustomerChinaMobile.clicked           += OnButtonCustomerClicked;
        if (buttonOptionsLowerRight) {
            buttonOptionsLowerRight.clicked 		+= OnButtonOptionsClicked;
        }
        if (buttonOptionsTopLeft) {
            buttonOptionsTopLeft.clicked 			+= OnButtonOptionsClicked;
        }
        if (buttonMultiplayer && GConst.SteamBuild)
        {
            buttonMultiplayer.clicked 				+= ShowMultiplayerLocalModeMenu;
        }
        if (buttonMultiplayerLocal)
        {
            buttonMultiplayerLocal.clicked 			+= ShowMultiplayerLocalModeMenu;
        }
        if (buttonMultiplayerOnline)
        {
            buttonMultiplayerOnline.clicked 		+= ShowMultiplayerOnlineModeMenu;
        }
		
        if (buttonLocalVersus)
        {
            buttonLocalVersus.clicked 				+= OnButtonLocalVersusClicked;
        }
        if (buttonLocalCoop)
        {
            buttonLocalCoop.clicked 				+= OnButtonLocalCoopClicked;
        }
        if (buttonBackLocalModeMenu)
        {
            buttonBackLocalModeMenu.clicked 		+= OnButtonBackLocalModeMenuClicked;
        }
        
        if (buttonOnlineVersus)
        {
            buttonOnlineVersus.clicked 				+= OnButtonOnlineVersusClicked;
        }
        if (buttonOnlineCoop)
        {
            buttonOnlineCoop.clicked 				+= OnButtonOnlineCoopClicked;
        }
        if (buttonBackOnlineModeMenu)
        {
            buttonBackOnlineModeMenu.clicked 		+= OnButtonBackOnlineModeMenuClicked;
        }

        if (buttonSteamVersus)
        {
            buttonSteamVersus.clicked               += OnButtonSteamVersusClicked;
        }

        if (buttonSteamCoop)
        {
            buttonSteamCoop.clicked                 += OnButtonSteamCoopClicked;
        }

        if (buttonBackSteamModeMenu)
        {
            buttonBackSteamModeMenu.clicked         += OnButtonBackSteamModeMenuClicked;
        }

        if (buttonJoinSteam)
        {
            buttonJoinSteam.clicked                 += OnButtonSteamJoinClicked;
        }

        if (buttonCreateSteamServer)
        {
            buttonCreateSteamServer.clicked         += OnButtonSteamCreateServerClicked;
        }

        if (buttonBackSteamMultiplayer)
        {
            buttonBackSteamMultiplayer.clicked      += OnButtonBackSteamMultiplayerClicked;
        }
        
        if (buttonOtherPlayerLevel)
        {
            buttonOtherPlayerLevel.clicked 			+= OnButtonOtherPlayerLevelClicked;
        }
        
        if (buttonGameCenter)
        {
            buttonGameCenter.clicked 				+= OnButtonGameCenterClicked;
        }
        
        if (buttonAchievements)
        {
            buttonAchievements.clicked 				+= OnButtonAchievementsClicked;
        }
        
        if (buttonLeaderboards)
        {
            buttonLeaderboards.clicked 				+= OnButtonLeaderboardsClicked;
        }
        
        if (buttonNearMe)
        {
            buttonNearMe.clicked 					+= OnButtonNearMeClicked;
        }
        
        if (buttonTheApps)
        {
            buttonTheApps.clicked 					+= OnButtonTheAppsClicked;
        }
        
        buttonBackOptions.clicked                 += OnButtonBackOptionsClicked;
        buttonMusicToggle.clicked                 += OnButtonMusicTogglePressed;
        
        if (buttonRestorePurchases)
        {
            buttonRestorePurchases.clicked 			+= OnButtonRestorePurchasesClicked;
        }
        buttonVfxToggle.clicked                   += OnbuttonVoiceFXTogglePressed;
        if (buttonBluetoothToggle)
        {
            buttonBluetoothToggle.clicked 			+= OnButtonBluetoothTogglePressed;
        }
        if (buttonJoystickUpToggle)
        {
            buttonJoystickUpToggle.clicked 			+= OnButtonJoystickUpTogglePressed;
        }
        if (buttonJoystickUpToggleMac)
        {
            buttonJoystickUpToggleMac.clicked 		+= OnButtonJoystickUpTogglePressed;
        }
        if (buttonBluetoothHelp)
        {
            buttonBluetoothHelp.clicked 			+= OnButtonBluetoothHelpPressed;
        }
        if (buttonBluetoothHelpBack)
        {
            buttonBluetoothHelpBack.clicked 		+= OnButtonBluetoothHelpBackPressed;
        }
        buttonSoundToggle.clicked                 += OnButtonSoundTogglePressed;
        buttonCustomizeButtonPositions.clicked    += OnButtonCustomizeButtonPositionsClicked;
        
        // When credits are hidden the button is deactivated and never subscribed, so
        // OnButtonCreditsClicked cannot run in that build.
        if (GConst.HideCreditMenu)						buttonCredits.gameObject.SetActive(false);
        else											buttonCredits.clicked 				+= OnButtonCreditsClicked;
        
        buttonBackCredits.clicked                 += OnButtonBackCreditsClicked;

		buttonBackCustomer.clicked				  += OnButtonBackCustomerClicked;

        if (buttonFacebook)
        {
            buttonFacebook.clicked 					+= OnButtonFacebookClicked;
        }
        if (buttonYouTube)
        {
            buttonYouTube.clicked 					+= OnButtonYouTubeClicked;
        }
        if (buttonTwitter)
        {
            buttonTwitter.clicked                   += OnButtonTwitterClicked;
        }
        
        if (buttonQuit)
        {
            buttonQuit.clicked 						+= OnButtonQuitClicked;
        }
        
        buttonResetButtonPositions.clicked        += OnButtonResetButtonPositionsClicked;
        buttonBackButtonPositions.clicked         += OnButtonBackButtonPositionsClicked;
        
        
        if (buttonBackMoga)
        {
            buttonBackMoga.clicked 					+= OnMogaBackClicked;
        }
        if (buttonBackMogaPro)
        {
            buttonBackMogaPro.clicked 				+= OnMogaBackClicked;
        }
        
        buttonPlayLevelSelect.clicked             += OnButtonPlayLevelSelectClicked;
        buttonBackLevelSelect.clicked             += OnButtonBackLevelSelectClicked;
        
        if (buttonGCFindMatch)
        {
            buttonGCFindMatch.clicked 				+= OnButtonGCFindMatchClicked;
        }
        buttonPlayLevelSelectWL.clicked           += OnButtonPlayLevelSelectClickedWL;
        buttonBackLevelSelectWL.clicked           += OnButtonBackLevelSelectClickedWL;

        if (buttonPlayLevelSelectGC)
        {
            buttonPlayLevelSelectGC.clicked 		+= OnButtonPlayLevelSelectClickedGC;
        }

        if (buttonPlayLevelSelectSTEAM)
        {
            buttonPlayLevelSelectSTEAM.clicked       += OnButtonPlayLevelSelectClickedSTEAM;
        }
        
        if (buttonBackLevelSelectGC)
        {
            buttonBackLevelSelectGC.clicked 		+= OnButtonBackLevelSelectClickedGC;
        }

        if (buttonBackLevelSelectSTEAM)
        {
            buttonBackLevelSelectSTEAM.clicked      += OnButtonBackSTEAMLevelSelectClicked;
        }
        
        buttonCreateWifiServer.clicked            += OnButtonCreateClicked;
        buttonBackLocalMultiplayer.clicked        += OnButtonBackLocalMultiplayerClicked;
        buttonJoin.clicked                        += OnButtonJoinClicked;
        buttonBackMultiplayerHelp.clicked         += OnButtonBackMultiplayerHelpClicked;
        butonAboutMultiplyer.clicked              += OnButtonAboutMultiplyerClicked;
        buttonBackLobby.clicked                   += OnButtonBackLobbyClicked;
        buttonBackSTEAMLobby.clicked              += OnButtonBackSteamLobbyClicked;
        buttonManualConnect.clicked               += OnButtonManualConnectClicked;
        buttonManualConnectEstablishConnection.clicked += OnButtonManualConnectEstablishConnectionClicked;
        // Fills the manual-connect IP field with the last stored IP, falling back to this
        // machine's own network address when "PR_LastUsedIp" has no value yet.
        textFieldIp.Text                          = PrefsWriter.GetValue<string>("PR_LastUsedIp", Network.player.ipAddress);
        buttonAwesomeGames.clicked                += OnButtonAwesomeGamesClicked;
        buttonBackAwesomeGames.clicked            += OnButtonBackAwesomeGamesClicked;
        
        // The quality buttons start the apply-then-confirm flow handled by the quality methods
        // below.
        qualityLowButton.clicked                  += qualityLowButton_clicked;
        qualityMediumButton.clicked               += qualityMediumButton_clicked;
        qualityHighButton.clicked                 += qualityHighButton_clicked;

        multiFriendsButton.clicked                += multiFriendsButton_clicked;
        multiPublicButton.clicked                 += multiPublicButton_clicked; 
        
        confirmGraphicsYES.clicked                += confirmGraphicsYES_clicked;
        confirmGraqphicsNO.clicked                += confirmGraqphicsNO_clicked;
        
        if (buttonPredators)
        {
            buttonPredators.clicked 				+= OnButtonAwesomeGamesPredatorsClicked;
        }
        if (buttonAVP)
        {
            buttonAVP.clicked 						+= OnButtonAwesomeGamesAVPClicked;
        }
        buttonGB.clicked                          += OnButtonAwesomeGamesGBClicked;
        if (buttonPocketRPG)
        {
            buttonPocketRPG.clicked 				+= OnButtonAwesomeGamesPocketRPGClicked;
        }
        
        buttonBackCharacterSlots.clicked          += OnButtonBackCharacterSlotsPressed;
        buttonBackPlayerModes.clicked             += OnButtonBackPlayerModesPressed;
        buttonCharacterSlots.clicked              += OnButtonCharacterSlotsPressed;
        // Each level select variant (local, WL, GC, Steam) has its own scroll list and change
        // handler; the GC and Steam lists are optional.
        levelSelectScrollList.selectedItemChanged += OnLevelScrollistSelectedItemChanged;
        levelSelectScrollListWL.selectedItemChanged += OnLevelScrollistSelectedItemChangedWL;
        if (levelSelectScrollListGC)
        {
            levelSelectScrollListGC.selectedItemChanged += OnLevelScrollistSelectedItemChangedGC;
        }
         if (levelSelectScrollListSTEAM)
        {
            levelSelectScrollListSTEAM.selectedItemChanged += OnLevelScrollistSelectedItemChangedSTEAM;
        }
        // Labels are set only after every handler is attached.
        foreach (Button button in characterSlots.Items)
        {
            SetCharacterSlotText(button);
        }
        // Each pooled host button in the local host list shares OnButtonHostClicked, so the
        // handler must work out the chosen host from the sender.
        foreach (HostButton hostArrayItem in hostArray.Items)
        {
            hostArrayItem.clicked 					+= OnButtonHostClicked;
        }
    }

    void buttonMoreGames_clicked(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Builds the list of labels that the recording-mode button steps through; each label is also
    /// used as a language key by SetEveryPlayOptions.
    /// </summary>
    List<string> GetEveryPlayRecordingModes()
    {
        List<string> modes = new List<string>();
        modes.Add("OFF");
        modes.Add("ON");
        return modes;
    }

    /// <summary>
    /// Steps to the next entry of recordingModes and wraps to the first after the last. The index
    /// comes from the stored "EVERYPLAY_FACECAM" value, with 1 when none is stored. For example,
    /// with the two entries from GetEveryPlayRecordingModes, a stored 1 gives 1 &gt;= 1, so the
    /// index wraps to 0, "OFF" is chosen and 0 is saved; the next press gives 0 &lt; 1, moving the
    /// index to 1 ("ON").
    /// </summary>
    void everyPlayRecordingMode(object sender, EventArgs e)
    {
        int recordingMode = PrefsWriter.GetValue<int>("EVERYPLAY_FACECAM", 1);
        
        // Any stored value at or past the last index, including one left by a longer mode list,
        // wraps to 0 instead of reading past the end.
        if (recordingMode >= (recordingModes.Count-1))
        {
            recordingMode = 0;
        }
        else
        {
            recordingMode++;
        }
        // The preference is written first and the label is updated second, both from the same mode
        // string.
        SetEveryPlayFaceCam(recordingModes[recordingMode]);
        SetEveryPlayOptions(recordingModes[recordingMode]);
    }

    private void SetEveryPlayOptions(string recordingMode)
    {
        everyPlayRecodingModeLabel.text = Language.Instance.GetText(recordingMode);
    }

    /// <summary>
    /// Maps a mode label to the stored face-cam value: OFF 0, ON 1, CAMERA 2, MICROPHONE 3. A label
    /// matching none of these leaves the stored value unchanged.
    /// </summary>
    private void SetEveryPlayFaceCam(string mode)
    {
        if (mode == "OFF")
        {
            PrefsWriter.SetValue<int>("EVERYPLAY_FACECAM", 0);
        }
        if (mode == "ON")
        {
            PrefsWriter.SetValue<int>("EVERYPLAY_FACECAM", 1);
        }
        if (mode == "CAMERA")
        {
            PrefsWriter.SetValue<int>("EVERYPLAY_FACECAM", 2);
        }
        if (mode == "MICROPHONE")
        {
            PrefsWriter.SetValue<int>("EVERYPLAY_FACECAM", 3);
        }
    }
    
    /// <summary>
    /// Marks the current quality level in red and gives the other two buttons the shared grey
    /// colour. The current button's collider is turned off so it cannot be pressed again, and the
    /// other two are turned back on. A level outside 0 to 2 matches no case, so colours and
    /// colliders stay as they were.
    /// </summary>
    void SetQualityButtons(int qualityLevel)
    {
        Color selectedColor = new Color(0.5882353f,0.5882353f,0.5882353f, 1);
        
        
        switch (qualityLevel)
        {
            
        case 0:
            qualityLowButton.GetComponent<Renderer>().material.color = Color.red;
            qualityMediumButton.GetComponent<Renderer>().material.color = selectedColor;
            qualityHighButton.GetComponent<Renderer>().material.color = selectedColor;
            qualityLowButton.GetComponent<Collider>().enabled = false;
            qualityMediumButton.GetComponent<Collider>().enabled = true;
            qualityHighButton.GetComponent<Collider>().enabled = true;
            break;
            
        case 1:
            qualityLowButton.GetComponent<Renderer>().material.color = selectedColor;
            qualityMediumButton.GetComponent<Renderer>().material.color = Color.red;
            qualityHighButton.GetComponent<Renderer>().material.color = selectedColor;
            qualityLowButton.GetComponent<Collider>().enabled = true;
            qualityMediumButton.GetComponent<Collider>().enabled = false;
            qualityHighButton.GetComponent<Collider>().enabled = true;
            break;
            
        case 2:
            qualityLowButton.GetComponent<Renderer>().material.color = selectedColor;
            qualityMediumButton.GetComponent<Renderer>().material.color = selectedColor;
            qualityHighButton.GetComponent<Renderer>().material.color = Color.red;
            qualityLowButton.GetComponent<Collider>().enabled = true;
            qualityMediumButton.GetComponent<Collider>().enabled = true;
            qualityHighButton.GetComponent<Collider>().enabled = false;
            break;
        }
        // Boundaries are recomputed after the switch, for all three buttons, whether or not a case
        // matched.
        qualityHighButton.ComputeRectangleBoundaries();
        qualityMediumButton.ComputeRectangleBoundaries();
        qualityLowButton.ComputeRectangleBoundaries();
    }

    void buttonEveryPlayWatchVideos_clicked(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Static because it assigns the static everyPlayReadyForRecording flag; the value given is
    /// stored as it is.
    /// </summary>
    static void Everyplay_ReadyForRecording(bool enabled)
    {
        everyPlayReadyForRecording = enabled;
    }
    
    /// <summary>
    /// Rejecting the change re-applies the level stored before the change and leaves the preference
    /// untouched, then returns to the options menu.
    /// </summary>
    void confirmGraqphicsNO_clicked(object sender, EventArgs e)
    {
        SetQualityGraphics(oldGraphics);
        confirmGraphicsSettingsParent.SetActive(false);
        ShowOptionsMenu(true);
    }
    
    /// <summary>
    /// Only confirmation writes the new level to "GRAPHICS_QUALITY"; until then the game runs at
    /// the new level but the stored value is still the old one.
    /// </summary>
    void confirmGraphicsYES_clicked(object sender, EventArgs e)
    {
        PrefsWriter.SetValue<int>("GRAPHICS_QUALITY", newGraphics);
        confirmGraphicsSettingsParent.SetActive(false);
        ShowOptionsMenu(true);
    }
    
    /// <summary>
    /// Public lobbies pass true and friends-only lobbies pass false to the same button setter.
    /// </summary>
    void multiPublicButton_clicked(object sender, EventArgs e)
    {
        SetSteamMultiButtons(true);
    }
    
    void multiFriendsButton_clicked(object sender, EventArgs e)
    {
        SetSteamMultiButtons(false);
    }
    
    void AskToConfirm(int newQuality, int oldQuality)
    {
        StartCoroutine(DelayedAskQuality(newQuality, oldQuality));
    }
    /// <summary>
    /// Records both levels for the YES and NO handlers. It then waits one frame before swapping the
    /// options menu for the confirm panel, so the swap does not happen inside the click that
    /// started it.
    /// </summary>
    IEnumerator DelayedAskQuality(int newQuality, int oldQuality)
    {
        
        newGraphics = newQuality;
        oldGraphics = oldQuality;
        yield return null;
        ShowOptionsMenu(false);
        confirmGraphicsSettingsParent.SetActive(true);
        // Starts the revert timer only once the panel is showing, because the timer tests whether
        // the panel is active.
        StartCoroutine(DelayRevertQualitySettings());
    }
    
    /// <summary>
    /// After ten seconds the old level is restored, but only if the confirm panel is still active;
    /// once YES or NO has hidden the panel, the timer ends without doing anything.
    /// </summary>
    IEnumerator DelayRevertQualitySettings()
    {
        yield return new WaitForSeconds(10f);
        if (confirmGraphicsSettingsParent.activeInHierarchy)
        {
            SetQualityGraphics(oldGraphics);
            confirmGraphicsSettingsParent.SetActive(false);
            ShowOptionsMenu(true);
        }
    }
    
    /// <summary>
    /// Applies the new level at once and then asks for confirmation. The old level is read from the
    /// preference before anything saves it, defaulting to 1 (medium) when none is stored. The low
    /// and high handlers follow the same order with 0 and 2.
    /// </summary>
    void qualityMediumButton_clicked(object sender, EventArgs e)
    {
        SetQualityButtons(1);
        SetQualityGraphics(1);
        AskToConfirm(1, PrefsWriter.GetValue<int>("GRAPHICS_QUALITY", 1 ));
    }
    
    void qualityLowButton_clicked(object sender, EventArgs e)
    {
        SetQualityButtons(0);
        SetQualityGraphics(0);
        AskToConfirm(0, PrefsWriter.GetValue<int>("GRAPHICS_QUALITY", 1) );
    }
    
    void qualityHighButton_clicked(object sender, EventArgs e)
    {
        SetQualityButtons(2);
        SetQualityGraphics(2);
        AskToConfirm(2, PrefsWriter.GetValue<int>("GRAPHICS_QUALITY", 1) );
    }

    void CheckSteamInvite()
    {
        string[] args = Environment.GetCommandLineArgs();
        for( int i = 0; i < args.Length; i++ )
        {
            if( args[i].Equals("+connect_lobby") && i < args.Length - 1 )
            {
            }
        }
    }

    /// <summary>
    /// Sets the orthographic size of the Camera component on this same GameObject, so this script
    /// must sit beside a camera.
    /// </summary>
    void SetSteamCameraSize()
    {
        GetComponent<Camera>().orthographicSize = GConst.CAMERA_STEAM_SIZE;
    }

    void InitializeCursor()
    {
    }

#region STEAM_MATCHMAKING

    /// <summary>
    /// Builds the Steam host button pool from its template and attaches OnButtonSteamHostClicked to
    /// each pooled button.
    /// </summary>
    void AddSteamEventHandlers()
    {
        hostArraySteam = new ObjectPool<SteamHostButton>(hostButtonPoolSteam);
        foreach(HostButton hostArrayItem in hostArraySteam.Items)
        {
            hostArrayItem.clicked += OnButtonSteamHostClicked;
        }
    }

    public void RejectInvitation(object sender, EventArgs args)
    {
        popUpMessage.Hide();
    }

    /// <summary>
    /// Builds the pool again from hostButtonPoolSteam and detaches the click handler from each
    /// button it holds.
    /// </summary>
    void RemoveSteamEventHandlers()
    {
        hostArraySteam = new ObjectPool<SteamHostButton>(hostButtonPoolSteam);
        foreach(HostButton hostArrayItem in hostArraySteam.Items)
        {
            hostArrayItem.clicked -= OnButtonSteamHostClicked;
        }
    }

    /// <summary>
    /// Marks that all levels from the peer have arrived and answers with the
    /// "UpdateRemoteLevelStatusAckGC" string message and an empty payload.
    /// </summary>
    void OnRemoteLevelsReceivedSteam()
    {
        levelsReceivedFromPeer = true; // update when server has received all levels from client
        // send ack when waiting for all levels
        SteamController.Instance.SendStringMessage("UpdateRemoteLevelStatusAckGC", string.Empty);
    }

    /// <summary>
    /// Runs when this client is switched to server, after the other player has gone. It stores
    /// connection index 0 and the server flag, gives back touch scrolling of the Steam level list,
    /// hides the peer's preview and info, clears the opponent name and shows a disconnect error
    /// popup.
    /// </summary>
    void OnClientBecomeServerSTEAM()
    {
        PrefsWriter.SetValue<int>("ConnectionIndex", 0);
        PrefsWriter.SetValue<bool>("OnlineMultiplayerServer", true);
        levelSelectScrollListSTEAM.touchScroll      = true;
        IsOnlineMultiPlayerServer                   = true;
        levelPreviewSTEAMParent.gameObject.SetActive(false);
        textMeshPlayerInfoSTEAM.gameObject.SetActive(false);
        GeneralPurposeVariables.STEAMopponentName = null;
        textMeshPlayerInfoSTEAM.SetText("WAITING_FOR_CLIENT", true);
        popUpWindow.SetBackGroundButtonAction(OnPopUpHideClicked);
        popUpWindow.SetTitle("ERROR");
        popUpWindow.SetMessage(Language.Instance.GetText("PLAYER_DISCONNECTED"));
        popUpWindow.gameObject.SetActive(true);
        // If the switch comes while still preparing to enter level select, the lobby is left and
        // the player is sent back to the main menu with the flag cleared.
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

    /// <summary>
    /// Remote level changes are applied only while level select is showing and acknowledged; a
    /// change that arrives at any other time is dropped.
    /// </summary>
    void OnRemoteSelectedLevelChanged(string data)
    {
        if(showLevelSelect && showLevelSelectAck)
        {
            ScrollListIndexChangedSTEAM(data);
        }
    }

    public void SetQQLoginState(bool enable)
    {
        m_qqLoginObj.SetActive(enable);
    }


    /// <summary>
    /// Hides the login object and sets the shared login flag. The first login, where "FirstLogin"
    /// is missing or 1, stores 0, saves at once and shows the first-login tip without starting the
    /// main menu. Every later login hides the tip and goes straight into the main menu.
    /// </summary>
    public void LoginSuccces()
    {
        SetQQLoginState(false);
        PurchaseAndroid.gLoginSuccess= true;
        int isFirstLogin = PlayerPrefs.GetInt("FirstLogin", 1);
        if (isFirstLogin == 1)
        {
            PlayerPrefs.SetInt("FirstLogin", 0);
            PlayerPrefs.Save();
            m_firstLoginTip.SetActive(true);
        }
        else
        {
            m_firstLoginTip.SetActive(false);
            StartInMainMenu();
        }
    }

    /// <summary>
    /// A failed lobby entry is handled by the same path as a connection timeout.
    /// </summary>
    void OnSteamLobbyEnteredFailed()
    {
        OnConnectionToServerTimedOutSTEAM(this, new EventArgs());
    }

    /// <summary>
    /// On entering a lobby the host buttons are re-enabled and all menus are hidden. The Steam play
    /// button is hidden and touch scrolling is turned off, so the list cannot move, before the
    /// coroutine prepares level select from reset multiplayer state.
    /// </summary>
    void OnSteamLobbyEntered()
    {
        SetStreamHostButtonsEnabled(true);
        HideAllMenus();
        buttonPlayLevelSelectSTEAM.gameObject.SetActive( false );
        levelSelectScrollListSTEAM.touchScroll = false;
        ResetMultiplayerVariables();
        StartCoroutine(PrepareToEnterLevelSelectSTEAM());
    }

    /// <summary>
    /// The lobby panel is reached through the back button's parent. Each pooled host button is
    /// hidden and the lobby search is stopped, so no later search result refills the hidden list.
    /// </summary>
    void OnButtonBackSteamLobbyClicked(object sender, EventArgs e)
    {
        buttonBackSTEAMLobby.transform.parent.gameObject.SetActive(false);
        ShowSteamModeMenu(true);
        foreach(SteamHostButton hostArrayItem in hostArraySteam.Items)
        {
            hostArrayItem.gameObject.SetActive(false);
        }
        SteamController.Instance.StopSearchingLobbies();
    }

    void OnButtonBackSteamMultiplayerClicked(object sender, EventArgs e)
    {
        ShowSteamMultiplayer(false);
        ShowSteamModeMenu(true);
    }

    /// <summary>
    /// Clears the lobby search screen the same way as the back button and stops the search before
    /// the coroutine creates the server.
    /// </summary>
    void OnButtonSteamCreateServerClicked(object sender, EventArgs e)
    {
        buttonBackSTEAMLobby.transform.parent.gameObject.SetActive(false);
        foreach(SteamHostButton hostArrayItem in hostArraySteam.Items)
        {
            hostArrayItem.gameObject.SetActive(false);
        }
        SteamController.Instance.StopSearchingLobbies();
        StartCoroutine(CreateServerSteam());
    }

    /// <summary>
    /// The lobby type to search for comes from the current play mode: MultiplayerVSSteam searches
    /// Versus lobbies and any other mode searches Coop lobbies. The enum value is passed on as a
    /// uint.
    /// </summary>
    void OnButtonSteamJoinClicked(object sender, EventArgs e)
    {
        uint joinType;

        if(PrefsWriter.PlayMode == PlayMode.MultiplayerVSSteam)
        {
            joinType = (uint)SteamController.LobbyJoinType.Versus;
        }
        else
        {
            joinType = (uint)SteamController.LobbyJoinType.Coop;
        }
        ShowSteamMultiplayer(false);
        ShowSTEAMLobbySearch(true, joinType);
    }
    #endregion
}
