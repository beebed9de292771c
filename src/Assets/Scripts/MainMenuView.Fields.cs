/*
 * Holds the main menu's scene references, object pools and menu, purchase and network state, and
 * sets them up on Awake. Awake builds the character-slot and host-button pools from their
 * inspector parents, loads the sound and voice switches from prefs, then wires the button and
 * Steam handlers. The Ouya listeners are registered only when GConst.OuyaBuild is set, which it is
 * not in this build. The highest unlocked level is not stored but read from prefs on each access.
 * Picking a language swaps the texts and relabels the character slots, then returns to the options
 * menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class MainMenuView : MonoBehaviour
{
	public Button buttonSinglePlayer;
	public Button buttonMultiplayer;
	public Button buttonMultiplayerLocal;
	public Button buttonMultiplayerOnline;
	public Button buttonOptions;
	public Button buttonOptionsLowerRight;
	public Button buttonOptionsTopLeft;
	public Button buttonOptionsTopRight;
	public Button buttonQuit;
	public Button buttonGameCenter;
	public Button buttonAchievements;
	public Button buttonLeaderboards;
	public Button buttonNearMe;
	public Button buttonTheApps;
	public Button buttonFacebook;
	public Button buttonYouTube;
	public Button buttonTwitter;
	public Button buttonMoreGames;
	public Button buttonMoreGamesChinaMobile;
	public Button buttonCustomerChinaMobile;
	public Button buttonBackCustomer;
	public Button buttonBackOptions;
	public Button buttonSoundToggle;
	public Button buttonMusicToggle;
	public Button buttonVfxToggle;
	public Button buttonJoystickUpToggle;
	public Button buttonJoystickUpToggleMac;
	public Button buttonBluetoothToggle;
	public Button buttonBluetoothHelp;
	public Button buttonBluetoothHelpBack;
	public Button buttonRestorePurchases;
	public Button buttonCredits;
	public Button buttonBackCredits;
	public Button buttonCharacterSlots;
	public Button buttonBackCharacterSlots;
	public Button buttonBackPlayerModes;
	public Button buttonLanguage;
	public Button buttonBackLanguages;
	public Button buttonEveryPlayRecordingMode;
	public Button buttonEveryPlayWatchVideos;
	public Button buttonCustomizeButtonPositions;
	public Button buttonBackButtonPositions;
	public Button buttonResetButtonPositions;
	public Button buttonBackMoga;
	public Button buttonBackMogaPro;
	public Button buttonAwesomeGames;
	public Button buttonBackAwesomeGames;
	public Button buttonPredators;
	public Button buttonAVP;
	public Button buttonGB;
	public Button buttonPocketRPG;
	public Button qualityLowButton;
	public Button qualityMediumButton;
	public Button qualityHighButton;
	public Button confirmGraphicsYES;
	public Button confirmGraqphicsNO;
	public Button multiPublicButton;
	public Button multiFriendsButton;
	public Button buttonPlayLevelSelect;
	public Button buttonBackLevelSelect;
	public Button buttonForceUnlockLevel;
	public Button buttonGCFindMatch;
	public Button buttonPlayLevelSelectWL;
	public Button buttonBackLevelSelectWL;
	public Button buttonPlayLevelSelectGC;
	public Button buttonBackLevelSelectGC;
	public Button buttonPlayLevelSelectSTEAM;
	public Button buttonBackLevelSelectSTEAM;
	public Button buttonBuyMorePoints;
	public Button buttonBuyPoints5;
	public Button buttonBuyPoints15;
	public Button buttonBuyPoints25;
	public Button buttonBuyPoints50;
	public Button buttonBuyPoints100;
	public Button buttonBuyPoints100add1;
	public Button buttonBuyPoints100add2;
	public Button buttonBuyPoints100add3;
	public Button buttonBackFromBuyPointsMenu, buttonPurchaseFinish, buttonPurchaseFullVersionKorean, UnauthorizedUserMsg;
	public Button buttonLocalVersus;
	public Button buttonLocalCoop;
	public Button buttonBackLocalModeMenu;
	public Button buttonOnlineVersus;
	public Button buttonOnlineCoop;
	public Button buttonBackOnlineModeMenu;
	public Button buttonSteamVersus;
	public Button buttonSteamCoop;
	public Button buttonBackSteamModeMenu;
	public Button buttonCreateWifiServer;
	public Button buttonJoin;
	public Button buttonBackLocalMultiplayer;
	public Button butonAboutMultiplyer;
	public Button buttonBackMultiplayerHelp;
	public Button buttonBackLobby;
	public Button buttonManualConnect;
	public Button buttonManualConnectEstablishConnection;
	public Button buttonJoinSteam;
	public Button buttonCreateSteamServer;
	public Button buttonBackSteamMultiplayer;
	public Button buttonBackSTEAMLobby;
	public Button buttonOtherPlayerLevel;
	public Button buttonOtherPlayerLevelSTEAM;
	public Camera buttonPostionCamera, NGUICamera;
	public GameObject buttonBackFromBuyPoint;

	public TextMesh inGameMessageTextCentered;
	public TextMesh purchaseStatusMessage;
	public TextMesh buyPointsMenuCurrentPoints;
	public TextMesh textNumberPlayerSlot;
	public TextMesh textSocoCredits;
	public TextMesh textAwesomeGames;
	public TextMesh textLevelXpMultiplier;
	public TextMesh textMeshLevelInfo;
	public TextMesh textMeshLevelName;
	public TextMesh textMeshNetworkRelatedMessages;
	public TextMesh textMeshMultiplayerStatus;
	public TextMesh textServerIP;
	public TextMesh textEnterServerIP;
	public TextMesh textMeshSearchingForServers;
	public TextMesh textMeshSearchingForServersSTEAM;
	public TextMesh textMeshLevelInfoWL;
	public TextMesh textAcceptMultiplayerMatches;
	public TextMesh textMeshLevelInfoGC;
	public TextMesh textMeshServerInfoGC;
	public TextMesh textMeshPlayerInfoGC;
	public TextMesh textMeshLevelInfoSTEAM;
	public TextMesh textMeshServerInfoSTEAM;
	public TextMesh textMeshPlayerInfoSTEAM;
	public Text availablePoints, m_songbingCounts, m_textCode, everyPlayRecodingModeLabel;
	public TextField textFieldIp;

	public GameObject knightRed;
	public GameObject knightBlue;
	public GameObject muffinLarge;
	public GameObject LogoMuffinKnightChinese;
	public GameObject LogoMuffinKnightJapanese;
	public GameObject checkmarkAcceptMultiplayerMatches;
	public GameObject checkmarkLoadingAnimation;
	public GameObject groupBuyPointsMenu, confirmGraphicsSettingsParent, qualityOptionsParent, steamMultiOptionsParent;
	public GameObject m_aboutInf;
	public GameObject m_adPointCanvan;
	public GameObject m_exchangeCodeUI;
	public GameObject m_firstLoginTip;
	public GameObject m_qqLoginObj;
	public GameObject m_quitButton;
	public GameObject m_zhuxiaoGameObj;
	public Transform knightRedPosOutside;
	public Transform knightRedPosMainEnd;
	public Transform knightRedPosMulti;
	public Transform knightBluePosOutside;
	public Transform knightBluePosMulti;
	public Transform muffinPosOutside;
	public Transform muffinPosMain;
	public Transform muffinPosMulti;
	public Transform logoMuffinKnight;
	public Transform logoPositionAndroid;
	public Transform BackgroundJapanese;
	public Transform iCloudSyncIcon;
	public Transform loadingScreenPos;
	public Transform levelPreviewSTEAMParent;
	public Transform characterSlotsPool, playerModesPool, hostButtonPool, hostButtonPoolSteam;
	public MeshRenderer checkmarkSoundFx;
	public MeshRenderer checkmarkMusic;
	public MeshRenderer checkmarkVoiceFx;
	public MeshRenderer checkmarkJoystickUp;
	public MeshRenderer checkmarkJoystickUpMac;
	public MeshRenderer checkmarkBluetoothArcade;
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
	/// <summary>
	/// Created inline, unlike popupBuyAllLevels above, which has no initializer.
	/// </summary>
	private PopUpMessageWithConfirmButtons popUpMessage = new PopUpMessageWithConfirmButtons();

	private ObjectPool<Button> characterSlots, playerModes;
	private ObjectPool<HostButton> hostArray;
	private ObjectPool<SteamHostButton> hostArraySteam;
	private List<HostInfo> hostInfoMessagesReceived;
	/// <summary>
	/// Never null from the start: a HostInfo whose notSet flag is true and whose remaining fields
	/// hold their defaults.
	/// </summary>
	private HostInfo serverConnectedToInfo = new HostInfo(string.Empty, false);
	private LanBroadcastService lanBroadcastService;
	private NetworkView netView;
	private List<string> recordingModes;
	/// <summary>
	/// Initialized here so products can be added to it without a null check.
	/// </summary>
	private List<string> consumingProducts = new List<string>();
	private List<OuyaSDK.Product> ouyaProductsToBuy;
	private OuyaSDK.Product moreLevelsOuyaProduct;
	private OuyaRequestType ouyaRequestType;
	private static MainMenuView singleInstance;

	/// <summary>
	/// Static, so their values outlive this view and carry across scene loads within one run.
	/// </summary>
	public static bool firstTimeNoAds, google_billing_supported;
	private static bool everyPlayReadyForRecording;
	private bool isOnlineServer;
	private bool initiatedOnlineMultiplayer;
	private bool invitedToPlay;
	private bool isGCInterface;
	private bool isProgrammaticRequest;
	private bool findMatchPressed;
	private bool serverDecided;
	private bool sentDevicePerformance;
	private bool otherEnteredMainMenu;
	private bool otherEnteredMainMenuAck;
	private bool levelsReceivedFromPeer;
	private bool levelsReceivedFromPeerAck;
	private bool showLevelSelect;
	private bool showLevelSelectAck;
	private bool inPrepareToEnterLevelSelectSTEAM;
	private bool serverInitialized;
	private bool mustPollHostList;
	private bool waitingUntilClientReceivesServerPlayerType;
	private bool showingMatchMakingLoadingAnimation;
	private bool autoInvite;
	private bool lobbyRecreated;
	private bool inPurchase, m_shopBackToMainMenu, m_showSignLayerState;
	private string textUnlockAllLevelsPrice;
	private float receivedScrollPos;
	/// <summary>
	/// Public, so a value set in the inspector replaces the 1-second default.
	/// </summary>
	public float checkmarkHideDelay = 1f;
	private double connectionTime;
	/// <summary>
	/// otherDevicePerformance starts at -1, below DevicePerformance's lowest value 0 (Low), so it
	/// matches none of Low, Mid or High.
	/// </summary>
	private int otherDevicePerformance = -1, selectedLevel, newGraphics, oldGraphics;
	private int maxNetworkPlayers = 1;
	private int product2Points = 15, product3Points = 25, product4Points = 50, product5Points = 100;
	private const int LISTEN_PORT = 25000;
	private const float HOST_LIST_REFRESH_RATE = 0.5f;
	private const float STEAM_LOBBY_CREATE_TIMEOUT_LIMIT = 10f;

	/// <summary>
	/// Recomputed on every read: GetLastUnlockedLevelIndex scans the unlock prefs of the current
	/// slot and prestige mode from Beanstalk (11) downward and falls back to 2, Bridge; e.g. with
	/// Forest and Graveyard unlocked it returns 4.
	/// </summary>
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
		// The character-slot pool has to exist before OnButtonLanguageClicked walks its Items.
		characterSlots = new ObjectPool<Button>(characterSlotsPool);
		hostArray = new ObjectPool<HostButton>(hostButtonPool);
		recordingModes = GetEveryPlayRecordingModes();
		// Both switches default to on when their pref has never been written.
		AudioUtils.SfxOn = PrefsWriter.GetValue<bool>("SoundOn", true);
		VoiceManager.VfxOn = PrefsWriter.GetValue<bool>("VoiceFxOn", true);
		GetCheckMarkReferences();
		AddEventHandlers();
		AddSteamEventHandlers();
		// GConst.OuyaBuild is a const false here, so this branch never runs.
		if (GConst.OuyaBuild)
		{
			OuyaSDK.registerGetProductsListener(this);
			OuyaSDK.registerPurchaseListener(this);
		}
		GetInfoAboutPromoPeriod();
	}

	private void CheckSignLayer()
	{
		// Caches whether the sign-in object is active at this moment; later changes to it are not
		// followed.
		m_showSignLayerState = m_qqLoginObj.activeSelf;
	}

	private void PolliCloud()
	{
		// Acts only on the iOS player and only when iCloud is available; otherwise nothing
		// happens.
		if (Application.platform == RuntimePlatform.IPhonePlayer && iCloudPrefsManager.ICloudAvailable)
		{
			StartCoroutine(ShowICloudIconForSomeSec());
		}
	}

	private void OnButtonLanguageClicked(object sender, EventArgs e)
	{
		// The as cast gives null for a sender of any other type, and Unity's bool test also
		// rejects a destroyed button; in both cases the language stays as it was, but the menu
		// below still switches.
		LanguageButton languageButton = sender as LanguageButton;
		if (languageButton)
		{
			// The setter writes the LANGUAGE pref and rereads the texts, so the slot labels set
			// next come out in the new language.
			Language.Instance.CurrentLanguage = languageButton.language;
			// Every slot label is rewritten, since each still shows text in the old language.
			foreach (Button item in characterSlots.Items)
			{
				SetCharacterSlotText(item);
			}
		}
		// Hides the back button's parent object, closing the language page before the options menu
		// is shown again.
		buttonBackLanguages.transform.parent.gameObject.SetActive(false);
		ShowOptionsMenu(true);
	}
}
