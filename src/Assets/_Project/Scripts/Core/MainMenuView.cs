/*
 * Drives the main menu of this partial MonoBehaviour: Start checks a login flag, then
 * StartInMainMenu restores toggle states from PrefsWriter, starts music and uses one-shot flags in
 * GeneralPurposeVariables to jump to level select, prestige select, an online or Steam multiplayer
 * flow, or the plain main menu. Each menu panel is shown or hidden by toggling the parent
 * GameObject of its back button, and handlers move between panels by pairing a Show call with
 * false and another with true. Level-select lists map item i to level index i + 2, and read unlock
 * state and high scores from per-character, per-prestige prefs keyed by scene name.
 * CheckToRearrangePrefs moves older numeric keys to that form once. PrefsWriter.PlayMode is the
 * shared state that later steps branch on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static OuyaSDK;
using UnityEngine;
using UnityEngine.Events;

public partial class MainMenuView : MonoBehaviour, IGetProductsListener, IPurchaseListener
{
    /// <summary>
    /// Lobby results are applied only while the Steam lobby panel is visible, and the panel counts
    /// as visible when the parent of its back button is active in the hierarchy; results that
    /// arrive after the player has left the panel are dropped.
    /// </summary>
    private void OnSteamLobbiesReceived(List<SteamLobbyData> lobbiesReceived)
    {
        if (buttonBackSTEAMLobby.transform.parent.gameObject.activeInHierarchy)
        {
            PopulateSteamLobby(lobbiesReceived);
            return;
        }
    }
    /// <summary>
    /// Every slot is hidden first, so slots from an earlier, longer result never linger. Then at
    /// most as many lobbies as there are slots are shown: 5 lobbies and 3 slots show the first 3
    /// and drop the rest.
    /// </summary>
    private void PopulateSteamLobby(List<SteamLobbyData> lobbiesReceived)
    {
        buttonBackSTEAMLobby.Selected = true;
        for (int i = 0; i < hostArraySteam.Items.Count; i++)
        {
            hostArraySteam.Items[i].gameObject.SetActive(false);
        }
        // maxUnlockedLevelIndex is cast straight to GConst.Level, so it must be a key present in
        // GConst.levelInfo.
        for (int j = 0; j < Mathf.Min(lobbiesReceived.Count, hostArraySteam.Items.Count); j++)
        {
            hostArraySteam.Items[j].gameObject.SetActive(true);
            hostArraySteam.Items[j].buttonText
                .SetText(lobbiesReceived[j].lobbyName + "\n" +
                         Language.Instance.GetText("MAX_LEVEL_UNLOCKED") +
                         ": " + Language.Instance.GetText(GConst.levelInfo[(GConst.Level)lobbiesReceived[j].maxUnlockedLevelIndex].levelNameKey), true);
        }
    }
    private void OnButtonBackSteamModeMenuClicked(object sender, EventArgs e)
    {
        ShowSteamModeMenu(false);
        ShowMainMenu(true);
    }
    /// <summary>
    /// Any running programmatic request is cancelled before the play mode changes, so it cannot act
    /// on the new mode.
    /// </summary>
    private void OnButtonSteamCoopClicked(object sender, EventArgs e)
    {
        this.CancelProgrammaticRequest();
        PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPSteam;
        this.EnterSteamLobbySearch();
    }
    private void OnButtonSteamVersusClicked(object sender, EventArgs e)
    {
        this.CancelProgrammaticRequest();
        PrefsWriter.PlayMode = PlayMode.MultiplayerVSSteam;
        this.EnterSteamLobbySearch();
    }
    /// <summary>
    /// The search request method comes from PlayMode: 0 for Steam versus and 1 for every other
    /// mode, which on these paths means Steam co-op.
    /// </summary>
    private void EnterSteamLobbySearch()
    {
        this.ShowSteamModeMenu(false);
        uint requestMethod;
        if (PrefsWriter.PlayMode == PlayMode.MultiplayerVSSteam)
        {
            requestMethod = 0u;
        }
        else
        {
            requestMethod = 1u;
        }
        this.ShowSteamMultiplayer(false);
        this.ShowSTEAMLobbySearch(true, requestMethod);
    }
    private void ShowSteamModeMenu(bool show)
    {
        this.buttonBackSteamModeMenu.transform.parent.gameObject.SetActive(show);
    }
    private void ShowSteamMultiplayer(bool show)
    {
        this.buttonBackSteamMultiplayer.transform.parent.gameObject.SetActive(show);
    }
    private void OnApplicationPause(bool pauseStatus)
    {
    }
    /// <summary>
    /// Hides the main menu and runs the multiplayer tween before the online mode menu is shown.
    /// </summary>
    private void ShowMultiplayerOnlineModeMenu(object sender, EventArgs e)
    {
        this.ShowMainMenu(false);
        this.TweenMultiplayer();
        this.ShowOnlineModeMenu(true);
    }
    /// <summary>
    /// When co-op is off, the local mode menu is skipped: PlayMode is forced to local versus and
    /// the local multiplayer handler runs at once with the same sender and args.
    /// </summary>
    private void ShowMultiplayerLocalModeMenu(object sender, EventArgs e)
    {
        Debug.Log("ShowMultiplayerLocalModeMenuÍÍ");
        this.ShowMainMenu(false);
        this.TweenMultiplayer();
        m_adPointCanvan.SetActive(false);
        if (GConst.UseCoopMultiplayer)
        {
            this.ShowLocalModeMenu(true);
            return;
        }
        PrefsWriter.PlayMode = PlayMode.MultiplayerVSLocal;
        this.OnButtonLocalMultiplayerClicked(sender, e);
    }
    /// <summary>
    /// Prestige levels 0 to 4 map to localized titles. Any other value falls back to the same text
    /// as 0.
    /// </summary>
    private string GetPlayerMode(int prestigeMode)
    {
        switch (prestigeMode)
        {
            case 0: return Language.Instance.GetText("CHARACTER_NAME_0");
            case 1: return Language.Instance.GetText("PRINCE");
            case 2: return Language.Instance.GetText("KING");
            case 3: return Language.Instance.GetText("DARK_LORD");
            case 4: return Language.Instance.GetText("EMPEROR");
            default: return Language.Instance.GetText("CHARACTER_NAME_0");
        }
    }
    /// <summary>
    /// The event-handler overload always returns to level select, while the parameterless overload
    /// below checks m_shopBackToMainMenu first.
    /// </summary>
    private void OnButtonBackFromBuyPointsMenuPressed(object sender, EventArgs ea)
    {
        this.ShowLevelSelectMenu(true);
    }
    /// <summary>
    /// m_shopBackToMainMenu is a one-shot flag. It is cleared before the main menu is shown, so the
    /// next exit from the shop goes to level select unless the flag is set again.
    /// </summary>
    private void OnButtonBackFromBuyPointsMenuPressed()
    {
        if (this.m_shopBackToMainMenu)
        {
            this.m_shopBackToMainMenu = false;
            this.ShowMainMenu(true);
            return;
        }
        this.ShowLevelSelectMenu(true);
    }
    private void OnButtonOtherPlayerLevelClicked(System.Object sender, EventArgs e)
    {
        // The coroutine was started by its string name, so it has to be stopped by name too.
        // Stopping it first keeps two scroll animations from pulling the list toward different
        // targets.
        StopCoroutine("ScrollListCR");
        StartCoroutine("ScrollListCR", receivedScrollPos);
    }
    private void OnButtonPurchaseFinishClicked(object sender, EventArgs e)
    {
        // Stops the purchase wait timer before hiding the waiting panel, so the timer cannot act
        // on a transaction that is already finished.
        StopCoroutine("PurchaseWaitingTimer");
        this.ShowWaitingForTransaction(false);
    }
    /// <summary>
    /// Shows a disconnect popup in place of the loading screen. Tapping its background runs
    /// OnLoadMainMenu, and the online multiplayer state is reset right away, before the player
    /// responds.
    /// </summary>
    public void DisconnectFromGameGC(string s)
    {
        this.loadingScreen.gameObject.SetActive(false);
        this.popUpWindow.SetBackGroundButtonAction(new EventHandler(this.OnLoadMainMenu));
        this.popUpWindow.SetTitle(string.Empty);
        this.popUpWindow.SetMessage(Language.Instance.GetText("OTHER_PLAYER_HAS_DISCONNECTED"));
        this.popUpWindow.gameObject.SetActive(true);
        this.ResetOnlineMultiplayerVariables();
    }
    public void OnLoadMainMenu(object sender, EventArgs args)
    {
        // The loading screen object is destroyed, not just hidden, before the main menu scene is
        // loaded.
        UnityEngine.Object.Destroy(this.loadingScreen.gameObject);
        ApplicationTools.LoadLevelMainMenu(false);
    }
    /// <summary>
    /// Eases the level list toward position for about half a second. Each frame closes a fraction
    /// of the gap equal to deltaTime * 15: at 60 fps that is 0.25, so after one frame a gap of 100
    /// becomes 75, then 56.25.
    /// </summary>
    private IEnumerator ScrollListCR(float position)
    {
        float scrollTime = 0.5f;
        while (scrollTime >= 0f)
        {
            // The list only moves while its back button is active, but the timer still runs down
            // while it is hidden, so the scroll can end short of the target.
            if (buttonBackLevelSelectGC.gameObject.activeInHierarchy)
            {
                levelSelectScrollListGC.ScrollPosition = Mathf.Lerp(this.levelSelectScrollListGC.ScrollPosition, position, Time.deltaTime * 15f);
            }
            scrollTime -= Time.deltaTime;
            yield return null;
        }
        yield break;
    }
    private void OnApplicationQuit()
    {
        this.CancelProgrammaticRequest();
    }
    /// <summary>
    /// Writes prefs to the cloud store, then waits one frame before the coroutine ends.
    /// </summary>
    public virtual IEnumerator SendPlayerPrefs()
    {
        iCloudPrefsManager.SetPlayerPrefs();
        yield return null;
        yield break;
    }
    /// <summary>
    /// The focused button's Selected state follows the phone's slide state: it is cleared when the
    /// slide closes and restored when it opens. Nothing happens when no button has focus.
    /// </summary>
    public void OnPhoneSlidClose(object sender, EventArgs ea)
    {
        if (Button.focusedButton != null)
        {
            Button.focusedButton.Selected = false;
        }
    }
    public void OnPhoneSlidOpen(object sender, EventArgs ea)
    {
        if (Button.focusedButton != null)
        {
            Button.focusedButton.Selected = true;
        }
    }
    /// <summary>
    /// Starts a cache-or-download of the level scene bundle at version 13 and keeps it in the
    /// static LoadAssetBundles.Download. Returns true when a loader prefab was spawned for an
    /// uncached bundle, or when the cached copy reports no error. Returns false when the loader
    /// reference is missing or the cached load failed.
    /// </summary>
    private bool CacheLevelsAssetBundles()
    {
        LoadAssetBundles.Download = WWW.LoadFromCacheOrDownload("https://www.zenvavo.com/assetbundles/MKCompiledScenes_u_3_5_3.unity3d", 13);
        // The cache check uses the same URL and version number as the request above, so the two
        // must be changed together.
        if (!Caching.IsVersionCached("https://www.zenvavo.com/assetbundles/MKCompiledScenes_u_3_5_3.unity3d", 13))
        {
            if (this.assetLoader)
            {
                Instantiate<LoadAssetBundles>(this.assetLoader);
                return true;
            }
            DebugMuffin.LogError("asset loader reference missing in main menu");
        }
        else
        {
            if (LoadAssetBundles.Download.error != null)
            {
                MonoBehaviour.print(LoadAssetBundles.Download.error);
            }
            else
            {
                AssetBundle assetBundle = LoadAssetBundles.Download.assetBundle;
                return true;
            }
        }
        return false;
    }
    private void ShowLoadBundledLevelsError()
    {
        popUpWindow.SetTitle("Error downloading extra scenes");
        popUpWindow.SetMessage("Please check internet connection");
        popUpWindow.SetBackGroundButtonAction(new EventHandler(OnPopUpHideClicked));
        popUpWindow.gameObject.SetActive(true);
    }
    /// <summary>
    /// Each toggle's check mark is taken as the MeshRenderer on its first child, so each toggle
    /// needs a child at index 0. These fields must be set before StartInMainMenu passes them to
    /// SetCheckMarkEnabled.
    /// </summary>
    private void GetCheckMarkReferences()
    {
        checkmarkSoundFx = buttonSoundToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
        checkmarkMusic = buttonMusicToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
        checkmarkVoiceFx = buttonVfxToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
        checkmarkJoystickUp = buttonJoystickUpToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
        checkmarkJoystickUpMac = buttonJoystickUpToggleMac.transform.GetChild(0).GetComponent<MeshRenderer>();
        checkmarkBluetoothArcade = buttonBluetoothToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
    }
    /// <summary>
    /// When gIsQQJingPin is set and no login is found, either from gLoginSuccess or from the live
    /// login state, the menu stays hidden in the login state and StartInMainMenu is not run from
    /// here.
    /// </summary>
    private void Start()
    {
        if (PurchaseAndroid.gIsQQJingPin)
        {
            if (PurchaseAndroid.gLoginSuccess)
            {
                StartInMainMenu();
            }
            else
            {
                bool isLogin = PurchaseAndroid.getInstance().getLoginState();
                if (isLogin)
                {
                    StartInMainMenu();
                }
                else
                {
                    SetQQLoginState(true);
                    ShowMainMenu(false);
                }
            }
        }
        else
        {
            StartInMainMenu();
        }
    }
    /// <summary>
    /// Only the first instance that runs this becomes singleInstance, and later instances leave it
    /// as it is.
    /// </summary>
    public void StartInMainMenu()
    {
        if (singleInstance == null)
        {
            singleInstance = this;
        }
        PolliCloud();
        if (GConst.UseNearMe)
        {
            NearMeHandler.Instance.Initialize();
        }
        iCloudPrefsManager.Synchronize();
        if (GConst.SteamBuild)
        {
            AchievementManager.ForceRepostAllAchievemnts();
        }
        // JoystickUpJumps defaults to false, while sound, music and voice default to true, so a
        // fresh install starts with audio on and joystick-up jumping off.
        InputPoller.jumpWithJoystickUp = PrefsWriter.GetValue<bool>("JoystickUpJumps", false);
        if (this.buttonJoystickUpToggle)
        {
            this.SetCheckMarkEnabled(this.checkmarkJoystickUp, PrefsWriter.GetValue<bool>("JoystickUpJumps", false));
        }
        if (this.buttonJoystickUpToggleMac)
        {
            this.SetCheckMarkEnabled(this.checkmarkJoystickUpMac, PrefsWriter.GetValue<bool>("JoystickUpJumps", false));
        }
        this.SetCheckMarkEnabled(this.checkmarkSoundFx, PrefsWriter.GetValue<bool>("SoundOn", true));
        this.SetCheckMarkEnabled(this.checkmarkMusic, PrefsWriter.GetValue<bool>("MusicOn", true));
        this.SetCheckMarkEnabled(this.checkmarkVoiceFx, PrefsWriter.GetValue<bool>("VoiceFxOn", true));
        this.textUnlockAllLevelsPrice = Language.Instance.GetText("UNLOCK");
        if (ConditionalCompile.IS_PLAYSTATION_PHONE)
        {
            StartCoroutine(ConditionalCompile.CheckForPhoneSlidedStatus(this.OnPhoneSlidOpen, this.OnPhoneSlidClose, this));
        }
        this.musicManager.StartMusic();
        this.lanBroadcastService = base.GetComponent<LanBroadcastService>();
        // The network view's group is set to 5, if the view exists.
        this.netView = base.GetComponent<NetworkView>();
        if (this.netView != null)
        {
            this.netView.group = 5;
        }
        this.hostInfoMessagesReceived = new List<HostInfo>();
        // Each skip flag is cleared as soon as it is read, so returning to this scene later opens
        // the normal menu. The knight and muffin tween off screen over 0.5 s, and the old scale
        // tween is stopped by name before a new one with the same name starts.
        if (GeneralPurposeVariables.skipToLevelSelectMenuInMainMenu)
        {
            GeneralPurposeVariables.skipToLevelSelectMenuInMainMenu = false;
            this.ShowMainMenu(false);
            this.knightRed.MoveTo(this.knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
            this.muffinLarge.MoveTo(this.muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
            iTween.StopByName(this.knightRed, "knightRedScaleTween");
            this.knightRed.ScaleTo(this.knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
            if (PrefsWriter.PlayMode == PlayMode.MultiplayerVSOnline || PrefsWriter.PlayMode == PlayMode.MultiplayerCOOPOnline)
            {
                // An online invitation starts the match at once. The invitation flag is cleared
                // only after StartMatch returns.
                if (GeneralPurposeVariables.MultiInvitation)
                {
                    this.invitedToPlay = true;
                    this.StartMatch();
                    GeneralPurposeVariables.MultiInvitation = false;
                }
                else
                {
                    IsOnlineMultiPlayerServer = PrefsWriter.GetValue<bool>("OnlineMultiplayerServer", true);
                    ShowLevelSelectMenuGC(true, false);
                }
            }
            else if (PrefsWriter.PlayMode == PlayMode.MultiplayerVSSteam || PrefsWriter.PlayMode == PlayMode.MultiplayerCOOPSteam)
            {
                if (GeneralPurposeVariables.MultiInvitation)
                {
                    GeneralPurposeVariables.MultiInvitation = false;
                    this.HideAllMenus();
                }
                else
                {
                    IsOnlineMultiPlayerServer = PrefsWriter.GetValue<bool>("OnlineMultiplayerServer", true);
                    // The saved OnlineMultiplayerServer role picks the path: a host recreates the
                    // Steam server, and a client marks its lobby join as ready. Both then show the
                    // gathering-data status and reset multiplayer variables.
                    if (this.IsOnlineMultiPlayerServer)
                    {
                        this.RecreateSteamServer();
                        this.popupStatusMessage.gameObject.SetActive(true);
                        this.popupStatusMessage.SetMessage(Language.Instance.GetText("GATHERING_REMOTE_PLAYER_DATA"));
                        this.ResetMultiplayerVariables();
                    }
                    else
                    {
                        SteamController.Instance.SetLobbyJointReady();
                        this.popupStatusMessage.gameObject.SetActive(true);
                        this.popupStatusMessage.SetMessage(Language.Instance.GetText("GATHERING_REMOTE_PLAYER_DATA"));
                        this.ResetMultiplayerVariables();
                    }
                }
            }
            else if (Network.peerType != NetworkPeerType.Disconnected)
            {
                if (Network.isServer)
                {
                    this.OnServerCreated(false, null);
                }
                else
                {
                    this.OnSuccessfullyConnectedToServer();
                }
            }
            else
            {
                PrefsWriter.PlayMode = PlayMode.SinglePlayer;
                this.ShowLevelSelectMenu(true);
            }
        }
        else if (GeneralPurposeVariables.skipToPrestigeModeSelectInMainMenu)
        {
            GeneralPurposeVariables.skipToPrestigeModeSelectInMainMenu = false;
            this.ShowMainMenu(false);
            this.knightRed.MoveTo(this.knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
            this.muffinLarge.MoveTo(this.muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
            iTween.StopByName(this.knightRed, "knightRedScaleTween");
            this.knightRed.ScaleTo(this.knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
            PrefsWriter.PlayMode = PlayMode.SinglePlayer;
            this.ShowPlayerModes(true);
        }
        else if (PrefsWriter.GetValue<bool>("FIRST_TIME_RUNNING_GAME", true))
        {
            PrefsWriter.SetValue<bool>("FIRST_TIME_RUNNING_GAME", false);
            this.SkipToPlaying();
        }
        else
        {
            this.ShowMainMenu(true);
        }
        // firstTimeNoAds is true only on the run that finds FIRST_TIME_NO_ADS unset, and false on
        // every later run.
        if (PrefsWriter.GetValue<bool>("FIRST_TIME_NO_ADS", true))
        {
            PrefsWriter.SetValue<bool>("FIRST_TIME_NO_ADS", false);
            firstTimeNoAds = true;
        }
        else
        {
            firstTimeNoAds = false;
        }
        this.CheckToRearrangePrefs();
        // The background tap and the negative button both dismiss the quit popup, and only the
        // positive button quits.
        this.popupQuit.SetPostitiveButtonAction(new EventHandler(this.OnQuitConfirmed));
        this.popupQuit.SetNegativeButtonAction(new EventHandler(this.OnQuitDismiss));
        this.popupQuit.SetBackGroundButtonAction(new EventHandler(this.OnQuitDismiss));

        // With gIsQQJingPin set, m_zhuxiaoGameObj replaces the quit button, and the two are never
        // shown together.
        if (PurchaseAndroid.gIsQQJingPin)
        {
            m_zhuxiaoGameObj.SetActive(true);
            m_quitButton.SetActive(false);
        }
        else
        {
            m_zhuxiaoGameObj.SetActive(false);
            m_quitButton.SetActive(true);
        }
    }
    /// <summary>
    /// Puts the lobby flags in the state OnLobbyReady expects: lobbyRecreated false and autoInvite
    /// true.
    /// </summary>
    public void RecreateSteamServer()
    {
        this.lobbyRecreated = false;
        this.autoInvite = true;
        uint requestMethod;
        if (PrefsWriter.PlayMode == PlayMode.MultiplayerVSSteam)
        {
            requestMethod = 0u;
        }
        else
        {
            requestMethod = 1u;
        }
        int level = GConst.GetLastUnlockedLevelIndex();
    }
    /// <summary>
    /// The handler removes itself from onLobbyCreated first, so it runs once for each subscription.
    /// autoInvite is consumed, which means only one recreated lobby resets the multiplayer
    /// variables.
    /// </summary>
    private void OnLobbyReady()
    {
        SteamController.Instance.onLobbyCreated -= this.OnLobbyReady;
        if (this.autoInvite)
        {
            this.lobbyRecreated = true;
            this.autoInvite = false;
            this.ResetMultiplayerVariables();
            DebugConsole.Log("Lobby Recreated");
        }
    }
    public void JoinLobbyPrivate(string lobbyIds)
    {
        DebugConsole.Log("Joining lobby Privately");
        // ushort.Parse throws on text that is not numeric or falls outside 0 to 65535.
        ushort lobbyId = ushort.Parse(lobbyIds);
    }
    private void OnQuitConfirmed(object sender, EventArgs args)
    {
        Debug.Log("I wanna quit the game!!!!!!!!!!!!!!!");
        // PlayerPrefs are saved before either branch, so settings are written to disk whether the
        // app logs out or exits.
        PlayerPrefs.Save();
        // With gIsQQJingPin set, confirming quit logs out, stops music and returns to the login
        // state rather than exiting.
        if (PurchaseAndroid.gIsQQJingPin)
        {
            SetQQLoginState(true);
            ShowMainMenu(false);
            musicManager.StopMusic();
            PurchaseAndroid.getInstance().LoginOut();
        }
        else
        {
            PurchaseAndroid.getInstance().ExitGame();
        }
    }
    private void OnQuitDismiss(object sender, EventArgs args)
    {
        this.popupQuit.gameObject.SetActive(false);
    }
    private void OnGoogleBillingSupported()
    {
        google_billing_supported = true;
    }
    /// <summary>
    /// Demo builds register only the four point packs. Full builds add two more products, one for
    /// all characters and one for all levels. Billing is set up and queried only when Amazon IAP is
    /// off.
    /// </summary>
    public static void InitMarketWithProducts()
    {
        string[] PRODUCT_SKUS;
        if (GConst.DemoBuild)
        {
            PRODUCT_SKUS = new string[]
            {
                "com.zenvavo.muffinknight.5points.m",
                "com.zenvavo.muffinknight.15points.m",
                "com.zenvavo.muffinknight.25points.m",
                "com.zenvavo.muffinknight.50points.m"
            };
        }
        else
        {
            PRODUCT_SKUS = new string[]
            {
                "com.zenvavo.muffinknight.5points.m",
                "com.zenvavo.muffinknight.15points.m",
                "com.zenvavo.muffinknight.25points.m",
                "com.zenvavo.muffinknight.50points.m",

                "com.zenvavo.muffinknightfree.allcharacters",
                "com.zenvavo.muffinknightfree.alllevels",
            };
        }
        if (!GConst.UseAmazonIAP)
        {
            GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
            GoogleIAB.queryInventory(PRODUCT_SKUS);
        }
    }
    /// <summary>
    /// Runs the Facebook sign-in, then takes the same path as "later" so the popup closes and the
    /// menu state is restored.
    /// </summary>
    private void OnSignIntoFacebookPressed(System.Object sender, EventArgs args)
    {
        this.OnButtonFacebookClicked(sender, args);
        this.OnSignIntoFacebookLaterPressed(sender, args);
    }
    private void OnSignIntoFacebookLaterPressed(System.Object sender, EventArgs args)
    {
        this.popupSignIntoFacebook.gameObject.SetActive(false);
        // If the local level select panel is still open, LAN broadcasting stops and the player
        // goes back to the local multiplayer menu.
        if (this.buttonBackLevelSelectWL.gameObject.activeInHierarchy)
        {
            this.lanBroadcastService.StopBroadCasting();
            this.ShowLevelSelectMenuWL(false, false);
            this.ShowLocalMultiplayerMenu(true);
        }
    }
    /// <summary>
    /// A one-time prefs move: keys are moved only when earlier progress exists (XP above 0), but
    /// the flag is cleared either way, so fresh installs skip the move and it never runs twice.
    /// </summary>
    private void CheckToRearrangePrefs()
    {
        if (PrefsWriter.GetValue<bool>("FIRST_TIME_RUNNING_LATEST_VERSION_v2", true))
        {
            if (PrefsWriter.GetValueCSPM<int>("XP", 0) > 0)
            {
                this.MovePrefsV2();
            }
            PrefsWriter.SetValue<bool>("FIRST_TIME_RUNNING_LATEST_VERSION_v2", false);
        }
    }
    /// <summary>
    /// Copies unlock state and high score from old number-indexed keys to scene-name keys for 4
    /// characters and prestige levels 0 to 4. Only unlocked levels are copied, and the old keys are
    /// left in place.
    /// </summary>
    private void MovePrefsV2()
    {
        for (int character = 0; character < 4; character++)
        {
            for (int prestigeMode = 0; prestigeMode <= 4; prestigeMode++)
            {
                // With 12 levels, old indices 0 to 8 are moved. Indices 0 to 3 shift by 2, and 4
                // and up shift by 3. For example, old 3 maps to level 5 and old 4 maps to level 7,
                // so level 6 gets no moved data.
                if (GConst.levelInfo.Count == 12)
                {
                    for (int level = 0; level < GConst.levelInfo.Count - 3; level++)
                    {
                        int levelOffset = 2;
                        if (level >= 4)
                        {
                            levelOffset = 3;
                        }
                        bool foodUnlocked = PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + level, false, character, prestigeMode);
                        if (foodUnlocked)
                        {
                            int highScore = PrefsWriter.GetValueCSPM<int>("LevelHighScore_" + level, 0, character, prestigeMode);
                            PrefsWriter.SetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[(GConst.Level)(level + levelOffset)].sceneName, true, character, prestigeMode);
                            PrefsWriter.SetValueCSPM<int>("LevelHighScore_" + GConst.levelInfo[(GConst.Level)(level + levelOffset)].sceneName, highScore, character, prestigeMode);
                        }
                    }
                }
                else
                {
                    // With any other level count, old index n maps to level n + 2: old 0 goes to
                    // level 2, through count - 3 going to count - 1.
                    for (int level2 = 0; level2 < GConst.levelInfo.Count - 2; level2++)
                    {
                        int levelOffset2 = 2;
                        bool foodUnlocked2 = PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + level2.ToString(), false, character, prestigeMode);
                        if (foodUnlocked2)
                        {
                            int highScore2 = PrefsWriter.GetValueCSPM<int>("LevelHighScore_" + level2, 0, character, prestigeMode);
                            PrefsWriter.SetValueCSPM<int>("LevelHighScore_" + GConst.levelInfo[(GConst.Level)(level2 + levelOffset2)].sceneName, highScore2, character, prestigeMode);
                            PrefsWriter.SetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[(GConst.Level)(level2 + levelOffset2)].sceneName, true, character, prestigeMode);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// List item i shows level i + 2, so levels 0 and 1 have no entry. Unlocked levels get their
    /// own thumbnail material and visible stars, and locked levels get the lock material with stars
    /// hidden.
    /// </summary>
    private void EnableDisableSliderElements(UIScrollList aList, bool useLocalPrefs)
    {
        for (int level = 2; level < GConst.levelInfo.Count; level++)
        {
            if (this.IsLevelUnlocked(level, useLocalPrefs))
            {
                LevelScrollListitem levelScrollListitem = (LevelScrollListitem)aList.GetItem(level - 2);
                levelScrollListitem.thumbImage.material = levelMaterials[level - 2];
                LevelScrollListitem levelScrollListItem = (LevelScrollListitem)aList.GetItem(level - 2);
                foreach (MeshRenderer starImg in levelScrollListItem.starMeshes)
                {
                    starImg.gameObject.SetActive(true);
                }
                this.SetStarsMaterial(levelScrollListItem.starMeshes, level);
            }
            else
            {
                LevelScrollListitem levelScrollListitem2 = (LevelScrollListitem)aList.GetItem(level - 2);
                levelScrollListitem2.thumbImage.material = levelLockMaterial;
                LevelScrollListitem levelScrollListItem2 = (LevelScrollListitem)aList.GetItem(level - 2);
                foreach (MeshRenderer starImg2 in levelScrollListItem2.starMeshes)
                {
                    starImg2.gameObject.SetActive(false);
                }
            }
        }
        // After the loop, the stars on the list's final item are hidden in every case, even when
        // the loop has just shown them.
        LevelScrollListitem levelScrollListItem3 = (LevelScrollListitem)aList.GetItem(aList.Count - 1);
        foreach (MeshRenderer starImg3 in levelScrollListItem3.starMeshes)
        {
            starImg3.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// With useLocalPrefs, only the local unlock pref counts. Otherwise a level is unlocked when
    /// the remote status is exactly 1 or the local pref is true.
    /// </summary>
    private bool IsLevelUnlocked(int level, bool useLocalPrefs)
    {
        if (useLocalPrefs)
        {
            return PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[(GConst.Level)level].sceneName, false);
        }
        return RemotePrefs.GetLevelStatus("LevelUnlocked" + GConst.levelInfo[(GConst.Level)level].sceneName) == 1 || PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[(GConst.Level)level].sceneName, false);
    }
    /// <summary>
    /// The star count comes from the level's high score through DifficultyManager. The first n of
    /// the five meshes get the full material and the rest get the empty one, so 3 gives stars 0 to
    /// 2 full and 3 to 4 empty. A count outside 0 to 5 leaves the materials as they were, and
    /// starMeshes needs at least five entries.
    /// </summary>
    private void SetStarsMaterial(MeshRenderer[] starMeshes, int levelNr)
    {
        int highscore = PrefsWriter.GetValueCSPM<int>("LevelHighScore_" + GConst.levelInfo[(GConst.Level)levelNr].sceneName, 0);
        int num = DifficultyManager.StarsToShowBasedOnLevelHighscore(levelNr, highscore);
        switch (num)
        {
            case 0:
                starMeshes[0].material = this.starEmptyMaterial;
                starMeshes[1].material = this.starEmptyMaterial;
                starMeshes[2].material = this.starEmptyMaterial;
                starMeshes[3].material = this.starEmptyMaterial;
                starMeshes[4].material = this.starEmptyMaterial;
                break;
            case 1:
                starMeshes[0].material = this.starFullMaterial;
                starMeshes[1].material = this.starEmptyMaterial;
                starMeshes[2].material = this.starEmptyMaterial;
                starMeshes[3].material = this.starEmptyMaterial;
                starMeshes[4].material = this.starEmptyMaterial;
                break;
            case 2:
                starMeshes[0].material = this.starFullMaterial;
                starMeshes[1].material = this.starFullMaterial;
                starMeshes[2].material = this.starEmptyMaterial;
                starMeshes[3].material = this.starEmptyMaterial;
                starMeshes[4].material = this.starEmptyMaterial;
                break;
            case 3:
                starMeshes[0].material = this.starFullMaterial;
                starMeshes[1].material = this.starFullMaterial;
                starMeshes[2].material = this.starFullMaterial;
                starMeshes[3].material = this.starEmptyMaterial;
                starMeshes[4].material = this.starEmptyMaterial;
                break;
            case 4:
                starMeshes[0].material = this.starFullMaterial;
                starMeshes[1].material = this.starFullMaterial;
                starMeshes[2].material = this.starFullMaterial;
                starMeshes[3].material = this.starFullMaterial;
                starMeshes[4].material = this.starEmptyMaterial;
                break;
            case 5:
                starMeshes[0].material = this.starFullMaterial;
                starMeshes[1].material = this.starFullMaterial;
                starMeshes[2].material = this.starFullMaterial;
                starMeshes[3].material = this.starFullMaterial;
                starMeshes[4].material = this.starFullMaterial;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Focus is reset after the items are rebuilt, so it lands on the refreshed list.
    /// </summary>
    private void RefreshSliderElements(UIScrollList list, bool useLocalPrefs)
    {
        this.EnableDisableSliderElements(list, useLocalPrefs);
        list.ResetFocusedItem();
    }
    public void ShowLevelSelectMenuWL(bool aValue, bool useLocalPrefs)
    {
        this.inGameMessageTextCentered.gameObject.SetActive(false);
        this.buttonBackLevelSelectWL.transform.parent.gameObject.SetActive(aValue);
        this.textServerIP.gameObject.SetActive(aValue);
        this.ShowLevelXpMuliplier(false, 0);
        // The Bridge level is marked unlocked in local prefs on every call, including calls that
        // hide the panel.
        PrefsWriter.SetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[GConst.Level.Level_Bridge].sceneName, true);
        if (Network.isServer)
        {
            // On the server with a controller attached, moving down from the back button goes into
            // the level list, so the host can pick a level.
            if (JoyStickInputHelper.ControllerConnected || MogaController.connected)
            {
                buttonBackLevelSelectWL.downNeighbours.Clear();
                buttonBackLevelSelectWL.downNeighbours.Add(levelSelectScrollListWL.GetComponent<ScrollListNavElement>());
                levelSelectScrollListWL.GetComponent<ScrollListNavElement>().enabled = true;
            }
            if (aValue)
            {
                this.textServerIP.gameObject.SetActive(true);
                this.textServerIP.SetText(Language.Instance.GetText("SERVER_IP") + "\n" + Network.player.ipAddress, true);
            }
            this.textMeshMultiplayerStatus.gameObject.SetActive(aValue);
            if (Network.connections.Length > 0)
            {
                // The server name is read at index Network.connections.Length, so one connection
                // reads entry 1.
                textMeshMultiplayerStatus.SetText(PrefsWriter.networkPlayersInfo[Network.connections.Length].serverName + "\n" + Language.Instance.GetText("CONNECTED"), true);
            }
            else
            {
                textMeshMultiplayerStatus.SetText("WAITING_FOR_CLIENT", true);
            }
        }
        else if (Network.isClient)
        {
            // On a client, the back button gets no down neighbour and list navigation is turned
            // off, so a controller cannot reach the level list.
            if (JoyStickInputHelper.ControllerConnected || MogaController.connected)
            {
                buttonBackLevelSelectWL.downNeighbours.Clear();
                levelSelectScrollListWL.GetComponent<ScrollListNavElement>().enabled = false;
            }
            this.textServerIP.gameObject.SetActive(false);
            this.textMeshMultiplayerStatus.SetText("WAITING_FOR_SERVER", true);
        }
        // When shown, the list is refreshed and focus is reset, the same steps as
        // RefreshSliderElements.
        if (aValue)
        {
            this.TweenKnights();
            this.EnableDisableSliderElements(levelSelectScrollListWL, useLocalPrefs);
            levelSelectScrollListWL.ResetFocusedItem();
        }
    }
}
