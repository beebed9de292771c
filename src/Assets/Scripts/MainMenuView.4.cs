using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class MainMenuView : MonoBehaviour
{
	public Button buttonSinglePlayer, buttonMultiplayer, buttonMultiplayerLocal, buttonMultiplayerOnline, buttonOptions, buttonOptionsLowerRight, buttonOptionsTopLeft, buttonOptionsTopRight, buttonQuit;
	public Button buttonGameCenter, buttonAchievements, buttonLeaderboards, buttonNearMe, buttonTheApps, buttonFacebook, buttonYouTube, buttonTwitter, buttonMoreGames, buttonMoreGamesChinaMobile, buttonCustomerChinaMobile, buttonBackCustomer;
	public Button buttonBackOptions, buttonSoundToggle, buttonMusicToggle, buttonVfxToggle, buttonJoystickUpToggle, buttonJoystickUpToggleMac, buttonBluetoothToggle, buttonBluetoothHelp, buttonBluetoothHelpBack, buttonRestorePurchases;
	public Button buttonCredits, buttonBackCredits, buttonCharacterSlots, buttonBackCharacterSlots, buttonBackPlayerModes, buttonLanguage, buttonBackLanguages, buttonEveryPlayRecordingMode, buttonEveryPlayWatchVideos;
	public Button buttonCustomizeButtonPositions, buttonBackButtonPositions, buttonResetButtonPositions, buttonBackMoga, buttonBackMogaPro;
	public Button buttonAwesomeGames, buttonBackAwesomeGames, buttonPredators, buttonAVP, buttonGB, buttonPocketRPG;
	public Button qualityLowButton, qualityMediumButton, qualityHighButton, confirmGraphicsYES, confirmGraqphicsNO, multiPublicButton, multiFriendsButton;
	public Button buttonPlayLevelSelect, buttonBackLevelSelect, buttonForceUnlockLevel, buttonGCFindMatch, buttonPlayLevelSelectWL, buttonBackLevelSelectWL, buttonPlayLevelSelectGC, buttonBackLevelSelectGC, buttonPlayLevelSelectSTEAM, buttonBackLevelSelectSTEAM;
	public Button buttonBuyMorePoints, buttonBuyPoints5, buttonBuyPoints15, buttonBuyPoints25, buttonBuyPoints50, buttonBuyPoints100, buttonBuyPoints100add1, buttonBuyPoints100add2, buttonBuyPoints100add3;
	public Button buttonBackFromBuyPointsMenu, buttonPurchaseFinish, buttonPurchaseFullVersionKorean, UnauthorizedUserMsg;
	public Button buttonLocalVersus, buttonLocalCoop, buttonBackLocalModeMenu, buttonOnlineVersus, buttonOnlineCoop, buttonBackOnlineModeMenu, buttonSteamVersus, buttonSteamCoop, buttonBackSteamModeMenu;
	public Button buttonCreateWifiServer, buttonJoin, buttonBackLocalMultiplayer, butonAboutMultiplyer, buttonBackMultiplayerHelp, buttonBackLobby, buttonManualConnect, buttonManualConnectEstablishConnection;
	public Button buttonJoinSteam, buttonCreateSteamServer, buttonBackSteamMultiplayer, buttonBackSTEAMLobby, buttonOtherPlayerLevel, buttonOtherPlayerLevelSTEAM;
	public Camera buttonPostionCamera, NGUICamera;
	public GameObject buttonBackFromBuyPoint;

	public TextMesh inGameMessageTextCentered, purchaseStatusMessage, buyPointsMenuCurrentPoints, textNumberPlayerSlot, textSocoCredits, textAwesomeGames, textLevelXpMultiplier, textMeshLevelInfo, textMeshLevelName;
	public TextMesh textMeshNetworkRelatedMessages, textMeshMultiplayerStatus, textServerIP, textEnterServerIP, textMeshSearchingForServers, textMeshSearchingForServersSTEAM, textMeshLevelInfoWL, textAcceptMultiplayerMatches;
	public TextMesh textMeshLevelInfoGC, textMeshServerInfoGC, textMeshPlayerInfoGC, textMeshLevelInfoSTEAM, textMeshServerInfoSTEAM, textMeshPlayerInfoSTEAM;
	public Text availablePoints, m_songbingCounts, m_textCode, everyPlayRecodingModeLabel;
	public TextField textFieldIp;

	public GameObject knightRed, knightBlue, muffinLarge, LogoMuffinKnightChinese, LogoMuffinKnightJapanese, checkmarkAcceptMultiplayerMatches, checkmarkLoadingAnimation;
	public GameObject groupBuyPointsMenu, confirmGraphicsSettingsParent, qualityOptionsParent, steamMultiOptionsParent;
	public GameObject m_aboutInf, m_adPointCanvan, m_exchangeCodeUI, m_firstLoginTip, m_qqLoginObj, m_quitButton, m_zhuxiaoGameObj;
	public Transform knightRedPosOutside, knightRedPosMainEnd, knightRedPosMulti, knightBluePosOutside, knightBluePosMulti, muffinPosOutside, muffinPosMain, muffinPosMulti;
	public Transform logoMuffinKnight, logoPositionAndroid, BackgroundJapanese, iCloudSyncIcon, loadingScreenPos, levelPreviewSTEAMParent;
	public Transform characterSlotsPool, playerModesPool, hostButtonPool, hostButtonPoolSteam;
	public MeshRenderer checkmarkSoundFx, checkmarkMusic, checkmarkVoiceFx, checkmarkJoystickUp, checkmarkJoystickUpMac, checkmarkBluetoothArcade;
	public Renderer otherPlayerLevelRenderer;
	public Material levelLockMaterial, starFullMaterial, starEmptyMaterial;
	public Material[] levelMaterials;
	public AudioClip soundPop, soundFairydust, soundUnlock;
	public UIScrollList levelSelectScrollList, levelSelectScrollListWL, levelSelectScrollListGC, levelSelectScrollListSTEAM;
	public LanguageButton[] languageButtons;
	public SlidingMenu slidingMenuGameCenter, slidingMenuMultiplayer;
	public ExchangeCodeLayer m_buttonLayer;
	public CustomizeControlsMenu customizeControlsMenu;
	public MusicManager musicManager;
	public LoadingScreen loadingScreen;
	public LoadAssetBundles assetLoader;

	public PopUpWindow popUpWindow, popupSignIntoFacebook;
	public PopUpWithConfirmButtons popupQuit, popupWithDescriptionAndConfirmButtons;
	public PopUpStatusWindow popupStatusMessage;
	public PopUpScreenshotsLevels popupBuyAllLevelsPrefab, popupBuyAllLevelsOuyaPrefab, popupBuyAllLevelsAmazonPrefab;
	private PopUpScreenshotsLevels popupBuyAllLevels;
	private PopUpMessageWithConfirmButtons popUpMessage = new PopUpMessageWithConfirmButtons();

	private ObjectPool<Button> characterSlots, playerModes;
	private ObjectPool<HostButton> hostArray;
	private ObjectPool<SteamHostButton> hostArraySteam;
	private List<HostInfo> hostInfoMessagesReceived;
	private HostInfo serverConnectedToInfo = new HostInfo(string.Empty, false);
	private LanBroadcastService lanBroadcastService;
	private NetworkView netView;
	private List<string> recordingModes;
	private List<string> consumingProducts = new List<string>();
	private List<OuyaSDK.Product> ouyaProductsToBuy;
	private OuyaSDK.Product moreLevelsOuyaProduct;
	private OuyaRequestType ouyaRequestType;
	private static MainMenuView singleInstance;

	public static bool firstTimeNoAds, google_billing_supported;
	private static bool everyPlayReadyForRecording;
	private bool isOnlineServer, initiatedOnlineMultiplayer, invitedToPlay, isGCInterface, isProgrammaticRequest, findMatchPressed, serverDecided, sentDevicePerformance;
	private bool otherEnteredMainMenu, otherEnteredMainMenuAck, levelsReceivedFromPeer, levelsReceivedFromPeerAck, showLevelSelect, showLevelSelectAck, inPrepareToEnterLevelSelectSTEAM;
	private bool serverInitialized, mustPollHostList, waitingUntilClientReceivesServerPlayerType, showingMatchMakingLoadingAnimation, autoInvite, lobbyRecreated;
	private bool inPurchase, m_shopBackToMainMenu, m_showSignLayerState;
	private string textUnlockAllLevelsPrice;
	private float receivedScrollPos;
	public float checkmarkHideDelay = 1f;
	private double connectionTime;
	private int otherDevicePerformance = -1, selectedLevel, newGraphics, oldGraphics;
	private int maxNetworkPlayers = 1;
	private int product2Points = 15, product3Points = 25, product4Points = 50, product5Points = 100;
	private const int LISTEN_PORT = 25000;
	private const float HOST_LIST_REFRESH_RATE = 0.5f;
	private const float STEAM_LOBBY_CREATE_TIMEOUT_LIMIT = 10f;

	private int maxLevelUnlocked
	{
		get { return GConst.GetLastUnlockedLevelIndex(); }
	}

	public static MainMenuView Instance
	{
		get { return singleInstance; }
	}

	private void Awake()
	{
		characterSlots = new ObjectPool<Button>(characterSlotsPool);
		hostArray = new ObjectPool<HostButton>(hostButtonPool);
		recordingModes = GetEveryPlayRecordingModes();
		AudioUtils.SfxOn = PrefsWriter.GetValue<bool>("SoundOn", true);
		VoiceManager.VfxOn = PrefsWriter.GetValue<bool>("VoiceFxOn", true);
		GetCheckMarkReferences();
		AddEventHandlers();
		AddSteamEventHandlers();
		if (GConst.OuyaBuild)
		{
			OuyaSDK.registerGetProductsListener(this);
			OuyaSDK.registerPurchaseListener(this);
		}
		GetInfoAboutPromoPeriod();
	}

	private void CheckSignLayer()
	{
		m_showSignLayerState = m_qqLoginObj.activeSelf;
	}

	private void PolliCloud()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer && iCloudPrefsManager.ICloudAvailable)
		{
			StartCoroutine(ShowICloudIconForSomeSec());
		}
	}

	private void OnButtonLanguageClicked(object sender, EventArgs e)
	{
		LanguageButton languageButton = sender as LanguageButton;
		if (languageButton)
		{
			Language.Instance.CurrentLanguage = languageButton.language;
		}
		buttonBackLanguages.transform.parent.gameObject.SetActive(false);
		ShowOptionsMenu(true);
	}
}
