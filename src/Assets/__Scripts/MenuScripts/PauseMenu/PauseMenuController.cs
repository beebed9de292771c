using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Most panels are shown and hidden by setting the parent GameObject of one of their buttons active
/// or inactive, so each Show method depends on that button sitting directly under its panel root.
/// </summary>
public class PauseMenuController : MonoBehaviour
{
    /// <summary>
    /// Awake turns it off only when it is assigned; it is turned off again each time the game
    /// resumes.
    /// </summary>
    public GrayscaleEffect mainCameraGrayscaleEffect;
    /// <summary>
    /// Awake first applies the Steam orthographic size to it. It is switched on only for the
    /// duration of InitPauseMenu, and is switched off there, in Awake and on resume.
    /// </summary>
    public Camera pauseCamera;
    public Camera scrollListCamera;
    public GameObject groupAfterDeathMenu;
    public GameObject groupBuyPointsMenu;
    public Button buttonLevelSelect;
    public Button buttonRestart;
    public Button buttonLevelUpCharacters;
    public Transform buttonsCharactersPool;
    /// <summary>
    /// Awake builds it from the children of buttonsCharactersPool. ShowNextUnlockGroup and
    /// AllCharactersHaveBeenUnlocked index it with GConst.UNLOCK_ORDER values cast to int, so each
    /// card's position in the pool is the number of its entry in that order.
    /// </summary>
    public ObjectPool<CharacterCard> characterUpgradeMenus;
    public Button buttonBackFromLvlUpCharacters;
    public Button buttonBuyPoints;
    public GameObject m_backFrmLevelUpCharacterObj;
    public GameObject m_buttonBuyPointsObj;
    public Button buttonResumeGame;
    public Button buttonQuitToMenu;
    public Button buttonOptions;
    public Button buttonHelp;
    public Button buttonSoundToggle;
    public Button buttonMusicToggle;
    public Button buttonVoiceFXToggle;
    public Button buttonSetGameplayButtonPositions;
    public Transform draggButtonsParent;
    public Button buttonOptionsBack;
    public Button buttonHelpBack;
    public Button buttonQuitYes;
    public Button buttonQuitNo;
    public Button buttonResetButtonPositions;
    public Button buttonBackButtonPositions;
    public Button buttonBackMoga;
    public Button buttonBackMogaPro;
    public Button buttonMoreGames;
    public Button buttonBluetoothToggle;
    public Button buttonBluetoothHelp;
    public Button buttonBluetoothHelpBack;

    //partyplay
    public GameObject badgePlayHaven;
    public TextMesh badgeTextPlayHaven;
    public Button m_songBingTip;
    public GameObject m_needMoreSonbging;
    /// <summary>
    /// Read and written only through ShowSongBingTipEnable; OnButtonSongBingClick clears it on the
    /// controller that GamePlayController holds.
    /// </summary>
    bool m_showSongBingTip = false;

    //Items list
    public GameObject m_itemPurchase;
    public GameObject m_shuangxianPurchase;
    /// <summary>
    /// True while the item or ShuangXian purchase overlay is open. The restart, back-to-menu and
    /// level-up handlers return at once while it is set, so the panel hidden underneath cannot be
    /// acted on.
    /// </summary>
    bool m_showItemPurchase = false;
    /// <summary>
    /// CloseItemPurchase sets this, and from then on the every-third-death offer in
    /// OnButtonRestartPressed is skipped until SetHadShowItemLayer(false) is called.
    /// </summary>
    private bool m_hadShowItemLayer = false;

    public Button buttonBuyPoints5;
    public Button buttonBuyPoints15;
    public Button buttonBuyPoints25;
    public Button buttonBuyPoints50;
    public Button buttonBuyPoints100;
    public Button buttonGetPointsFREE;
    public Button buttonBuyPointsBack;
    public UnityEngine.UI.Button buttonBackFromBuyPoint;
    public Button buttonBuyPointsConnectionBack;
    public Button buttonFinishTransaction;

    public Button buttonBackToMainMenuFromMultiplayerGC;


    /// <summary>
    /// OnConsumeProductSuccessfull credits these amounts for the matching consumable ids; its
    /// 5-point case uses a literal 5, which equals product1Points. ShowPerkSelectionMenu also uses
    /// product5Points as the exclusive upper bound of its random roll.
    /// </summary>
    private const int product1Points = 5;
    private const int product2Points = 15;
    private const int product3Points = 25;
    private const int product4Points = 50;
    private const int product5Points = 100;
    public TextMesh textMeshUnlockCost;
    public TextMesh buyPointsMessage;
    public TextMesh buyPointsConnectionMessage;
    public TextMesh pointsText;
    public TextMesh playerLevelText;

    //shiwanyiqian
    public TextMesh m_newPontText;
    public TextMesh m_songbingText;
    public TextMesh textBelowXPBar;
    public TextMesh multiplierText;
    public Transform playerLevelTextPositionInMultiplayer;
    public TextMesh scorePlayerRed;
    public TextMesh scorePlayerBlue;
    public TextMesh currentScore;

    public GameObject XpProgressBarFrame;
    public ProgressBarXP XpProgressBar;
    /// <summary>
    /// First perk list's local position, taken in Awake. When both lists are shown, its y and z are
    /// reused and only x is replaced.
    /// </summary>
    private Vector3 oldPerkSelectPoz;
    /// <summary>
    /// World position taken in Awake; StopAnimateMultiplierMessage moves the text back here after
    /// each slide so the next message starts from the same spot.
    /// </summary>
    private Vector3 multiplierTextPoz;

    /// <summary>
    /// Level and XP shown by the bar during the end-of-run animation. They trail the values already
    /// saved in PrefKeeper and move forward one bonus stage at a time in
    /// UpdateDisplayPointsAndStuffAfterXpBar.
    /// </summary>
    private int displayPlayerLevel;
    private int displayXp;
    private int displayXpFromPrefs;

    /// <summary>
    /// Perk chosen in each list. LoadSelectedPerksFromPrefs fills them from the player's active
    /// perks, and WritePerksToPrefs fills them from the list selection, where list item i stands
    /// for PerkType i + 1.
    /// </summary>
    private PerkType perkSelected1;
    private PerkType perkSelected2;
    public UIScrollList perkScrollList1;
    public UIScrollList perkScrollList2;
    public GameObject scrollListItemPrefab;

    public TextMesh textMeshRequiredSmall;
    public TextMesh textMeshRequiredLarge;
    public TextMesh[] nextUnlockText;
    public Renderer[] nextUnlockThumb;
    public TextMesh pauseNextCharacterUnlockMuffinCount;
    public TextMesh pauseNextLevelUnlockMuffinCount;
    public Renderer pauseNextUnlockThumb;
    public Material thumbLockedMaterial;
    public Transform notificationBadge;
    public TextMesh notificationBadgeText;
    public Transform restartButtonRightTransform;
    public AudioClip xpLoopSound;
    public AudioClip xpMultiplierSound;
    public AudioClip upgradeSound;
    public AudioClip upgradeNotPossibleSound;
    public AudioClip cardFlipSound;
    public AudioClip cardFlipBackSound;
    public AudioClip buttonClickedSound;
    public Material[] thumbsPerks;
    public PopUpScreenshotsLevels popupBuyAllCharactersPrefab;
    public PopUpScreenshotsLevels popupBuyAllCharactersPrefabOuya;
    public PopUpScreenshotsLevels popupBuyAllCharactersAmazonPrefab;
    public PopUpScreenshotsLevels popupUnlockFullGamePrefab;
    public Canvas m_shopLayer;
    /// <summary>
    /// Called with true when the after-death perk menu opens and with false when it hides; both
    /// call sites check for null first because there may be no subscriber.
    /// </summary>
    public Action<bool> OnShowPauseMenu;
    public GameObject ouyaSymbolRestartU;
    public GameObject NGUIparent;
    public GameButton buttonBackFromNGUI;
    public Button buttonEveryPlayShareReplay;
    public Button buttonEveryPlayShareReplaySmall;
    private GUITexture mouseCursor;
    /// <summary>
    /// Created on first use in ShowBuyMoreCharactersPopUp and reused afterwards, so its button
    /// handlers are attached only once.
    /// </summary>
    private PopUpScreenshotsLevels popupBuyAllCharacters;

    /// <summary>
    /// Taken in Awake before anything can move the restart button; SetRestartbuttonPosition(true)
    /// restores position, scale and collider size from these values.
    /// </summary>
    private Vector3 restartButtonInitPos;
    private Vector3 restartButtonInitScale;
    private Vector3 restartButtonColliderSize;
    /// <summary>
    /// Read through RestartButtonInRightCorner; SetRestartbuttonPosition sets it to false for the
    /// centred layout and to true for the corner layout.
    /// </summary>
    private bool restartButtonInRightCorner;
    private Vector3 playerLevelTextPositionInSinglePlayer;
    /// <summary>
    /// ShowPerkSelectionMenu stops the high-score tween and then resets the text to this scale,
    /// because the tween may have stopped part way with the text enlarged.
    /// </summary>
    private Vector3 textBelowXPBarInitialLocalScale;

    /// <summary>
    /// When true, ShowBuyPointsMenu also shows the free-points button. Awake resets it to false
    /// unless MainMenuView.firstTimeNoAds is set.
    /// </summary>
    private bool chartboostRewardVideoCached = false;

    public GameObject m_upcharactersObj;
    public GameObject m_levelUpGudieObj;

    /// <summary>
    /// Cached once an OuyaSDK product list reply contains the all-characters product. While it is
    /// null, ShowCharacterUpgradeMenu requests it again on OUYA builds; once it is set, the popup
    /// shows its price.
    /// </summary>
    private OuyaSDK.Product moreCharactersOuyaProduct;
    /// <summary>
    /// Tells OuyaGetProductsOnSuccess which request the next product list answers. MORE_LEVELS only
    /// hides the connection panel; MORE_CHARACTERS and BUY_POINTS both cache the character product
    /// and update the price text.
    /// </summary>
    private OuyaRequestType ouyaRequestType = OuyaRequestType.MORE_LEVELS;
    /// <summary>
    /// Label for the popup's unlock button. Start sets it to the localized UNLOCK text, and
    /// PopulateDemoPopUpPricesOuya replaces it with a price when the store returns one.
    /// </summary>
    private string textUnlockAllCharactersPrice = "Unlock";
    private bool firstRun = true;
    private List<OuyaSDK.Receipt> m_receipts = new List<OuyaSDK.Receipt>();
    private List<OuyaSDK.Product> ouya_products = new List<OuyaSDK.Product>();

    /// <summary>
    /// Local position of the level label, taken in Awake.
    /// </summary>
    public Vector3 PlayerLevelTextPositionInSinglePlayer
    {
        get
        {
            return playerLevelTextPositionInSinglePlayer;
        }
    }

    public bool RestartButtonInRightCorner
    {
        get
        {
            return restartButtonInRightCorner;
        }
    }

    /// <summary>
    /// Backs m_showSongBingTip; OnButtonSongBingClick sets it to false.
    /// </summary>
    public bool ShowSongBingTipEnable
    {
        get
        {
            return m_showSongBingTip;
        }
        set
        {
            m_showSongBingTip = value;
        }
    }

    /// <summary>
    /// Runs after Awake, so the level label already exists and its single-player position has
    /// already been recorded.
    /// </summary>
    private void Start()
    {
        // Outside single player, the level label starts hidden. UpdateXPBarWithMultipliers later
        // hides and shows it again around the bonus stages for non-single-player handlers.
        if (PrefsWriter.PlayMode != PlayMode.SinglePlayer)
        {
            playerLevelText.gameObject.SetActive(false);
        }
        else
        {
            playerLevelText.gameObject.SetActive(true);
        }

        // Default popup price label until a store reply replaces it.
        textUnlockAllCharactersPrice = Language.Instance.GetText("UNLOCK");

        CheckRedDotState();

    }

    /// <summary>
    /// Asks ToolsFun for the level-up state of each of the 20 character upgrade ids and shows
    /// m_redIcon only when none of them reports state 1. The loop does not stop at the first match,
    /// but a single state of 1 anywhere is enough to hide the icon. Start, the back button of the
    /// character upgrade menu and the end of XpSet all call it, so the dot follows upgrade progress
    /// at those points.
    /// </summary>
    public void CheckRedDotState()
    {
        Debug.Log("CheckRedDotState CheckRedDotState");
        string[] allCharactersUpgradeIds = new string[]
        {
            "Character Upgrade Menu_01__Knight",
            "Character Upgrade Menu_02__Gnome",
            "Character Upgrade Menu_03__Mage",
            "Character Upgrade Menu_04__Archer",
            "Character Upgrade Menu_05__Cyclops",
            "Character Upgrade Menu_06__NinjaKitty",
            "Character Upgrade Menu_07__Dragon",
            "Character Upgrade Menu_08__Monkey",
            "Character Upgrade Menu_09__Unicorn",
            "Character Upgrade Menu_10__Zombie",
            "Character Upgrade Menu_11__Grizzly",
            "Character Upgrade Menu_12__Bird",
            "Character Upgrade Menu_13__Frog",
            "Character Upgrade Menu_14__RainbowMan",
            "Character Upgrade Menu_15__Bull",
            "Character Upgrade Menu_16__PumpKing",
            "Character Upgrade Menu_17__Panda",
            "Character Upgrade Menu_18__Yeti",
            "Character Upgrade Menu_19__ExtraLife",
            "Character Upgrade Menu_20__ExtraPerk"
        };
        // Stays false unless at least one id reports state 1.
        bool upgradeInProgress = false;

        int characterNum = allCharactersUpgradeIds.Length;
        for (int i = 0; i != characterNum; i++)
        {
            int upState = ToolsFun.GetInstance().GetCurrentLevelUpState(allCharactersUpgradeIds[i]);
            if (upState == 1)//NOTE:1 means an upgrade is under way
            {
                upgradeInProgress = true;
            }
        }
        // The icon is on when no upgrade is under way and off while any one is.
        if (!upgradeInProgress)
        {
            ShowRedIcon(true);
        }
        else
        {
            ShowRedIcon(false);
        }
    }


    /// <summary>
    /// Puts the badge string into the text unchanged and activates the badge object; nothing here
    /// hides it again.
    /// </summary>
    private void OnPlayHavenBadgeUpdated(int requestId, string badge)
    {
        notificationBadgeText.text = badge;
        ((Component)notificationBadge).gameObject.SetActive(true);
    }

    /// <summary>
    /// Sets the static flag that PurchaseProduct and OnButtonBuyOtherCharactersPressed check before
    /// they start a Google purchase.
    /// </summary>
    private void OnGoogleBillingSupported() 
    {
        MainMenuView.google_billing_supported = true;
    }

    /// <summary>
    /// Unhooks the static billing events. A static event that stayed subscribed would keep a
    /// delegate pointing at this destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        RemoveEventHandlers();
    }

    /// <summary>
    /// Only acts while a joystick or Moga pad is connected. It marks the list's navigation element
    /// as selected, turns off the highlight on the list's current SelectedItem and highlights aItem
    /// instead, so only one item in the list looks selected.
    /// </summary>
    private void LvlScrollListItemChanged(ScrollListItem aItem, UIScrollList aScrollList)
    {
        if (JoyStickInputHelper.ControllerConnected || MogaController.connected)
        {
            //turn off blue circle
            ScrollListNavElement sln = aScrollList.GetComponent<ScrollListNavElement>();
            sln.Selected = true;
            sln.UpdateAppearanceBasedOnSelected();

            // SelectedItem can be null before the first selection, so only the new item is
            // highlighted then.
            if (aScrollList.SelectedItem != null)
            {
                aScrollList.SelectedItem.SetHighlightEnabled(false);
            }
            aItem.SetHighlightEnabled(true);
        }
    }

    /// <summary>
    /// Casts sender to ScrollListItem; any other sender type throws InvalidCastException.
    /// </summary>
    private void OnPerkList1ItemChanged(object sender, EventArgs ea)
    {
        LvlScrollListItemChanged((ScrollListItem)sender, perkScrollList1);
    }

    private void OnPerkList2ItemChanged(object sender, EventArgs ea)
    {
        LvlScrollListItemChanged((ScrollListItem)sender, perkScrollList2);
    }

    /// <summary>
    /// Runs before Start. Everything that later handlers read, such as the pool, the layout
    /// snapshots and the audio flags, is prepared here.
    /// </summary>
    private void Awake()
    {
        firstRun = true;

        if (!MainMenuView.firstTimeNoAds)
        {
            chartboostRewardVideoCached = false;
        }

        // Applied before InitPauseMenu, so the button pixel bounds are measured with the final
        // camera size.
        if (GConst.SteamBuild)
        {
            pauseCamera.orthographicSize = GConst.CAMERA_STEAM_SIZE;
        }

        // Leaves the pause camera and the pause panel switched off, and has to run before the
        // restart button layout is recorded below.
        InitPauseMenu();

        // The collider is cast with 'as' to BoxCollider, so a collider of any other type gives
        // null and reading .size throws.
        restartButtonInitPos = buttonRestart.transform.position;
        restartButtonInitScale = buttonRestart.transform.localScale;
        restartButtonColliderSize = (buttonRestart.GetComponent<Collider>() as BoxCollider).size;

        // The pause camera stays off until the pause menu is in use; the grayscale effect is only
        // touched when it is assigned.
        pauseCamera.enabled = false;
        if (mainCameraGrayscaleEffect)
        {
            mainCameraGrayscaleEffect.enabled = false;
        }
        // The pool exists before AddEventHandlers and before any Show method indexes it.
        characterUpgradeMenus = new ObjectPool<CharacterCard>(buttonsCharactersPool);

        // The three audio switches default to true, so a fresh install starts with sound, music
        // and voice effects on.
        AudioUtils.SfxOn = PrefsWriter.GetValue<bool>("SoundOn", true);
        MusicManager.MusicOn = PrefsWriter.GetValue<bool>("MusicOn", true);
        VoiceManager.VfxOn = PrefsWriter.GetValue<bool>("VoiceFxOn", true);
        // Each label is "<setting>\n<ON or OFF>", built from localized words.
        buttonSoundToggle.buttonText.SetText(PrefsWriter.GetValue<bool>("SoundOn", true) ? Language.Instance.GetText("SOUND") + "\n" + Language.Instance.GetText("ON") : Language.Instance.GetText("SOUND") + "\n" + Language.Instance.GetText("OFF"));
        buttonMusicToggle.buttonText.SetText(PrefsWriter.GetValue<bool>("MusicOn", true) ? Language.Instance.GetText("MUSIC") + "\n" + Language.Instance.GetText("ON") : Language.Instance.GetText("MUSIC") + "\n" + Language.Instance.GetText("OFF"));
        buttonVoiceFXToggle.buttonText.SetText(PrefsWriter.GetValue<bool>("VoiceFxOn", true) ? Language.Instance.GetText("VOICEFX") + "\n" + Language.Instance.GetText("ON") : Language.Instance.GetText("VOICEFX") + "\n" + Language.Instance.GetText("OFF"));
        if (buttonBluetoothToggle)
        {
            // The bluetooth arcade setting defaults to false, unlike the three audio settings.
            buttonBluetoothToggle.buttonText.SetText(PrefsWriter.GetValue<bool>("BluetoothArcadeOn", false) ? Language.Instance.GetText("BLUETOOTH") + "\n" + Language.Instance.GetText("ARCADE") : Language.Instance.GetText("BLUETOOTH") + "\n" + Language.Instance.GetText("OFF"));
        }
        // Handlers are wired only after the pool exists and the labels are set.
        AddEventHandlers();
        // These snapshots must be taken before any tween or layout change touches the objects,
        // because later code restores or reuses them as the untouched values.
        textBelowXPBarInitialLocalScale = textBelowXPBar.transform.localScale;
        oldPerkSelectPoz = perkScrollList1.transform.localPosition;
        multiplierTextPoz = multiplierText.transform.position;
        playerLevelTextPositionInSinglePlayer = playerLevelText.transform.localPosition;
        // Sets up the source that plays the looping XP sound, using linear rolloff over 40 units.
        // Later code calls GetComponent<AudioSource>() directly, so only the log below reports a
        // missing component.
        if (GetComponent<AudioSource>())
        {
            GetComponent<AudioSource>().bypassEffects = true;
            GetComponent<AudioSource>().maxDistance = 40f;
            GetComponent<AudioSource>().rolloffMode = AudioRolloffMode.Linear;
        }
        else
        {
            DebugMuffin.LogError("Add audioSource to PauseMenuController");
        }
    }

    /// <summary>
    /// Runs only when none of the UseAmazonIAP, Use3rdPartyAppStores, OuyaBuild and
    /// AmazonStreamingBox flags is set, which is the GoogleIAB path.
    /// </summary>
    private void RemoveEventHandlers()
    {
        if (!GConst.UseAmazonIAP && !GConst.Use3rdPartyAppStores && !GConst.OuyaBuild && !GConst.AmazonStreamingBox)
        {
            GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSuccessFullAndroid;
            GoogleIABManager.purchaseFailedEvent -= OnPurchaseCancelledAndroid;
            GoogleIABManager.queryInventorySucceededEvent -= OnProductQuerySuccessfullAndroid;
            GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumeProductSuccessfull;
            GoogleIABManager.billingSupportedEvent -= OnGoogleBillingSupported; 

        }
    }

    /// <summary>
    /// Subscribes every button handler once. It is called only from Awake; calling it a second time
    /// would make each handler run twice per click.
    /// </summary>
    private void AddEventHandlers()
    {
        buttonMoreGames.clicked += new EventHandler(buttonMoreGames_clicked);
        // Optional buttons are tested with Unity's bool conversion, which is false for unassigned
        // or destroyed objects.
        if (buttonEveryPlayShareReplay)
        {
            buttonEveryPlayShareReplay.clicked += new EventHandler(buttonEveryPlayShareReplay_clicked);
        }
        if (buttonEveryPlayShareReplaySmall)
        {
            buttonEveryPlayShareReplaySmall.clicked += new EventHandler(buttonEveryPlayShareReplay_clicked);
        }

        perkScrollList1.selectedItemChanged += OnPerkList1ItemChanged;
        perkScrollList2.selectedItemChanged += OnPerkList2ItemChanged;
        buttonRestart.clicked += OnButtonRestartPressed;
        buttonLevelSelect.clicked += OnButtonBackToMenuPressed;
        buttonBuyPointsBack.clicked += OnButtonBackFromBuyPointsMenuPressed;

        // This button is a UnityEngine.UI.Button, so it uses onClick with the parameterless
        // overload of OnButtonBackFromBuyPointsMenuPressed instead of the clicked event.
        if (buttonBackFromBuyPoint != null)
        { 
            var btnBackFromBuyPoint = buttonBackFromBuyPoint.GetComponent<UnityEngine.UI.Button>();
            btnBackFromBuyPoint.onClick.AddListener(OnButtonBackFromBuyPointsMenuPressed);
        }
     
        buttonBuyPointsConnectionBack.clicked += OnButtonBackFromConnectionProcessMenuPressed;
        buttonFinishTransaction.clicked += OnButtonFinishTransactionPressed;
        buttonBuyPoints5.clicked += OnButtonBuyPoints5Pressed;
        buttonBuyPoints15.clicked += OnButtonBuyPoints15Pressed;
        buttonBuyPoints25.clicked += OnButtonBuyPoints25Pressed;
        buttonBuyPoints50.clicked += OnButtonBuyPoints50Pressed;
        buttonBuyPoints100.clicked += OnButtonBuyPoints100Pressed;
        buttonLevelUpCharacters.clicked += OnButtonLevelUpCharactersPressed;
        buttonBackFromLvlUpCharacters.clicked += OnButtonBackFromLvlUpCharactersPressed;

        // The build flag, read once at Awake, decides whether the points button opens an offer
        // wall (UseChineseLmMob) or the shop flow.
        if (GConst.UseChineseLmMob)
        {
            buttonBuyPoints.clicked += OnButtonGetMorePointsChineseLmMobPressed;
        }
        else
        {
            buttonBuyPoints.clicked += OnButtonBuyPointsPressed;
        }
        buttonResumeGame.clicked += OnbuttonResumeGamePressed;
        buttonQuitToMenu.clicked += OnbuttonQuitToMenuPressed;
        buttonOptions.clicked += OnbuttonOptionsPressed;
        buttonHelp.clicked += OnButtonHelpPressed;
        buttonHelpBack.clicked += OnButtonHelpBackPressed;
        buttonSoundToggle.clicked += OnbuttonSoundTogglePressed;
        buttonMusicToggle.clicked += OnbuttonMusicTogglePressed;
        buttonVoiceFXToggle.clicked += OnbuttonVoiceFXTogglePressed;
        // Steam builds open the NGUI controls screen, and all other builds open the drag editor or
        // the Moga panels.
        if (GConst.SteamBuild)
        {
            buttonSetGameplayButtonPositions.clicked += OnButtonCustomizeControlsPressed;
        }
        else
        {
            buttonSetGameplayButtonPositions.clicked += OnbuttonSetGameplayButtonPositionsPressed;
        }
        // GameButton raises OnButtonClick with the button itself instead of the sender and
        // EventArgs pair used by the other buttons.
        buttonBackFromNGUI.OnButtonClick += buttonBackFromNGUI_OnButtonClick;
        buttonOptionsBack.clicked += OnbuttonOptionsBackPressed;
        buttonQuitYes.clicked += OnbuttonQuitYesPressed;
        buttonQuitNo.clicked += OnbuttonQuitNoPressed;
        buttonResetButtonPositions.clicked += OnbuttonResetButtonPositionsPressed;
        buttonBackButtonPositions.clicked += OnbuttonBackButtonPositionsPressed;
        if (buttonBackMoga)
        {
            buttonBackMoga.clicked += OnbuttonBackMogaPressed;
        }
        if (buttonBackMogaPro)
        {
            buttonBackMogaPro.clicked += OnbuttonBackMogaPressed;
        }
        if (buttonBackToMainMenuFromMultiplayerGC)
        {
            buttonBackToMainMenuFromMultiplayerGC.clicked += OnButtonBackToMenuFromMultiGC;
        }
        if (buttonBluetoothToggle)
        {
			buttonBluetoothToggle.clicked += OnButtonBluetoothTogglePressed;
        }
        if(buttonBluetoothHelp)
        {
            buttonBluetoothHelp.clicked += OnButtonBluetoothHelpPressed;
        }
        if (buttonBluetoothHelpBack)
        {
            buttonBluetoothHelpBack.clicked += OnButtonBluetoothHelpBackPressed;
        }
    }

    private void buttonMoreGames_clicked(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Each call adds OnButtonSongBingClick to the tip button, and the click handler removes it
    /// again while hiding the panel, so each call is meant to be followed by one click.
    /// </summary>
    public void ShowSongBingTip()
    {
        m_needMoreSonbging.SetActive(true);
        m_songBingTip.clicked += OnButtonSongBingClick;
    }

    public void OnButtonSongBingClick(object sender, EventArgs e)
    {
        // Goes through GamePlayController.Instance.pauseMenuController rather than this, so the
        // flag is cleared on the controller that GamePlayController holds.
        GamePlayController.Instance.pauseMenuController.ShowSongBingTipEnable = false;
        m_needMoreSonbging.SetActive(false);
        m_songBingTip.clicked -= OnButtonSongBingClick;
    }

    private void buttonEveryPlayShareReplay_clicked(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Way back from the NGUI controls screen opened by OnButtonCustomizeControlsPressed; the
    /// options panel is shown again before the NGUI root is hidden.
    /// </summary>
    private void buttonBackFromNGUI_OnButtonClick(GameButton sender)
    {
        ShowOptionsMenu(true);
        NGUIparent.SetActive(false);
    }

    /// <summary>
    /// Turns the player's ActivePerk flags into at most two PerkType choices, taking the first two
    /// set indices in ascending order.
    /// </summary>
    private void LoadSelectedPerksFromPrefs()
    {
        // InitializePerks runs first so that ActivePerk holds the saved perks when it is scanned.
        GamePlayController.Handler.InitializePerks();
        bool[] perks = GamePlayController.Instance.playerController.ActivePerk;

        // Initialize perks
        perkSelected1 = PerkType.None;
        perkSelected2 = PerkType.None;
        // Index 0 is never looked at. The scan starts at 1, and each index found is cast directly
        // to PerkType.
        int i = 1;
        for (; i < perks.Length; i++)
        {
            if (perks[i])
            {
                perkSelected1 = (PerkType)i;
                break;
            }
        }
        // The second scan starts after the first hit. If the first scan found nothing, i equals
        // perks.Length and this loop does not run, so both stay None. Example: ActivePerk {false,
        // false, true, false, true} gives perkSelected1 = (PerkType)2 and perkSelected2 =
        // (PerkType)4.
        for (int j = i + 1; j < perks.Length; j++)
        {
            if (perks[j])
            {
                perkSelected2 = (PerkType)j;
                break;
            }
        }
    }

    /// <summary>
    /// Scrolls each active perk list to the saved perk. Perk value n maps to list item n - 1, which
    /// is the reverse of the index + 1 mapping in WritePerksToPrefs; for example, (PerkType)3
    /// scrolls to item 2. With no perk, ScrollPosition is set to 1 instead. Inactive lists are
    /// skipped, so this has to run after ShowPerkSelectionMenu has activated them.
    /// </summary>
    private void SetPerkListToSelectedPerk()
    {
        LoadSelectedPerksFromPrefs();
        if (perkScrollList1.gameObject.activeInHierarchy)
        {
            switch (perkSelected1)
            {
                case PerkType.None:
                    perkScrollList1.ScrollPosition = 1;
                    break;
                default:
                    perkScrollList1.ScrollToItemNumber((int)perkSelected1 - 1);
                    break;
            }
        }
        if (perkScrollList2.gameObject.activeInHierarchy)
        {
            switch (perkSelected2)
            {
                case PerkType.None:
                    perkScrollList2.ScrollPosition = 1;
                    break;
                default:
                    perkScrollList2.ScrollToItemNumber((int)perkSelected2 - 1);
                    break;
            }
            
        }
    }

    /// <summary>
    /// Quitting the application saves muffins, achievements and XP exactly as the quit-confirm
    /// button does.
    /// </summary>
    private void OnApplicationQuit()
    {
        SaveGameProgress();
    }

	/// <summary>
	/// Perks are written first, while the perk lists are still in their current active state; after
	/// that the pause panel closes and the gameplay GUI and the game itself resume.
	/// </summary>
	private void OnbuttonResumeGamePressed(object sender, EventArgs ea)
    {
        ConditionalCompile.ToggleCursor(false);
        pauseCamera.enabled = false;
        mainCameraGrayscaleEffect.enabled = false;
        WritePerksToPrefs();
        ShowPauseMenu(false);
        GamePlayController.Instance.ShowGamePlayGUI(true);
        GamePlayController.Instance.ResumeGameFromPause();
    }

    /// <summary>
    /// Swaps the pause panel for the quit confirmation; the No button reverses the swap.
    /// </summary>
    private void OnbuttonQuitToMenuPressed(object sender, EventArgs ea)
    {
        ShowConfirmQuitMenu(true);
        ShowPauseMenu(false);
    }

    /// <summary>
    /// The parent of the Yes button is the root of the confirmation panel.
    /// </summary>
    public void ShowConfirmQuitMenu(bool p)
    {
        buttonQuitYes.transform.parent.gameObject.SetActive(p);
    }

    private void OnbuttonOptionsPressed(object sender, EventArgs ea)
    {
        ShowOptionsMenu(true);
        ShowPauseMenu(false);
    }

    private void OnButtonHelpPressed(object sender, EventArgs ea)
    {
        ShowPauseMenu(false);
        ShowHelp(true);
    }

    /// <summary>
    /// Mirror of OnButtonHelpPressed: the pause panel is shown again and the help panel is hidden.
    /// </summary>
    private void OnButtonHelpBackPressed(object sender, EventArgs ea)
    {
        ShowPauseMenu(true);
        ShowHelp(false);
    }

    public void ShowHelp(bool p)
    {
        buttonHelpBack.transform.parent.gameObject.SetActive(p);
    }

    /// <summary>
    /// Toggles the options panel. Whenever it is shown, both bluetooth buttons are hidden. On
    /// Samsung builds the button-layout button is hidden no matter what p is.
    /// </summary>
    public void ShowOptionsMenu(bool p)
    {
        buttonOptionsBack.transform.parent.gameObject.SetActive(p);
        if(p)
        {
            if (buttonBluetoothToggle)
            {
                buttonBluetoothToggle.gameObject.SetActive(false);
            }
            if (buttonBluetoothHelp)
            {
                buttonBluetoothHelp.gameObject.SetActive(false);
            }
        }
        if (GConst.SamsungBuild)
        {
            buttonSetGameplayButtonPositions.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Flips the stored flag and then reads it back for the audio switch, the label and the
    /// analytics event, so all three agree with what was saved. Turning sound off also stops the
    /// gameplay music fade and the music itself.
    /// </summary>
    private void OnbuttonSoundTogglePressed(object sender, EventArgs ea)
    {
        PrefsWriter.SetValue<bool>("SoundOn", !PrefsWriter.GetValue<bool>("SoundOn", true));

        AudioUtils.SfxOn = PrefsWriter.GetValue<bool>("SoundOn", true);
        buttonSoundToggle.buttonText.SetText(PrefsWriter.GetValue<bool>("SoundOn", true) ? Language.Instance.GetText("SOUND") + "\n" + Language.Instance.GetText("ON") : Language.Instance.GetText("SOUND") + "\n" + Language.Instance.GetText("OFF"));
        if (PrefsWriter.GetValue<bool>("SoundOn", true))
        {
            Analytics.logEvent("SETTINGS", "SOUND", "ON");
        }
        else
        {
            Analytics.logEvent("SETTINGS", "SOUND", "OFF");
            // StopCoroutine with a string only stops coroutines that were started by the same name
            // on that same MonoBehaviour.
            GamePlayController.Instance.musicManager.StopCoroutine("FadeGameplayMusic");
            GamePlayController.Instance.musicManager.StopMusic();
        }
    }

    /// <summary>
    /// Saves the new value first, then applies it. Turning music on restarts the gameplay fade;
    /// turning it off stops the pause fade and the music.
    /// </summary>
    private void OnbuttonMusicTogglePressed(object sender, EventArgs ea)
    {
        bool active = !PrefsWriter.GetValue<bool>("MusicOn", true);
        PrefsWriter.SetValue<bool>("MusicOn", active);
        MusicManager.MusicOn = active;
        if (active)
        {
            Analytics.logEvent("SETTINGS", "MUSIC", "ON");
            // Stopping before starting keeps a single FadeGameplayMusic instance running; false is
            // passed to the coroutine as its argument.
            GamePlayController.Instance.musicManager.StopCoroutine("FadeGameplayMusic");
            GamePlayController.Instance.musicManager.StartCoroutine("FadeGameplayMusic", false);
        }
        else
        {
            Analytics.logEvent("SETTINGS", "MUSIC", "OFF");
            GamePlayController.Instance.musicManager.StopCoroutine("FadePauseMusic");
            GamePlayController.Instance.musicManager.StopMusic();
        }

        buttonMusicToggle.buttonText.SetText(PrefsWriter.GetValue<bool>("MusicOn", true) ? Language.Instance.GetText("MUSIC") + "\n" + Language.Instance.GetText("ON") : Language.Instance.GetText("MUSIC") + "\n" + Language.Instance.GetText("OFF"));
    }

    /// <summary>
    /// Same pattern as the music toggle, but only the VoiceManager flag, the analytics event and
    /// the label change; no playback is stopped here.
    /// </summary>
    private void OnbuttonVoiceFXTogglePressed(object sender, EventArgs ea)
    {
        bool active = !PrefsWriter.GetValue<bool>("VoiceFxOn", true);
        PrefsWriter.SetValue<bool>("VoiceFxOn", active);
        VoiceManager.VfxOn = active;
        if (active)
        {
            Analytics.logEvent("SETTINGS", "VOICEFX", "ON");
        }
        else
        {
            Analytics.logEvent("SETTINGS", "VOICEFX", "OFF");
        }
        buttonVoiceFXToggle.buttonText.SetText(PrefsWriter.GetValue<bool>("VoiceFxOn", true) ? Language.Instance.GetText("VOICEFX") + "\n" + Language.Instance.GetText("ON") : Language.Instance.GetText("VOICEFX") + "\n" + Language.Instance.GetText("OFF"));
    }

    /// <summary>
    /// Steam-only handler; it opens the NGUI controls screen, and buttonBackFromNGUI_OnButtonClick
    /// returns from it.
    /// </summary>
    private void OnButtonCustomizeControlsPressed(object sender, EventArgs ea)
    {
        NGUIparent.SetActive(true);
        ShowOptionsMenu(false);
    }

    /// <summary>
    /// With a Moga pad connected, the Pro or standard Moga layout panel opens in place of the drag
    /// editor. In both cases the options panel closes.
    /// </summary>
    private void OnbuttonSetGameplayButtonPositionsPressed(object sender, EventArgs ea)
    {
		if(MogaController.connected)
		{
			if(MogaController.Instance.Pro)
			{
				buttonBackMogaPro.transform.parent.gameObject.SetActive(true);
			}
			else
			{
				buttonBackMoga.transform.parent.gameObject.SetActive(true);
			}
		}
		else
		{
			ShowButtonPositioningMenu(true);
		}
        ShowOptionsMenu(false);
    }

    /// <summary>
    /// Shows or hides the drag editor together with its back button. GUILayoutCreator.Init runs
    /// only when showing, after the drag parent has been activated.
    /// </summary>
    public void ShowButtonPositioningMenu(bool p)
    {
        draggButtonsParent.gameObject.SetActive(p);
        buttonBackButtonPositions.transform.parent.gameObject.SetActive(p);
        if (p)
        {
            GUILayoutCreator guiManager = draggButtonsParent.GetComponent<GUILayoutCreator>();
            if (guiManager)
            {
                guiManager.Init();
            }
            else
            {
                DebugMuffin.LogError("GUILayoutCreator not found");
            }
        }
    }

    /// <summary>
    /// Returns from options to the pause panel.
    /// </summary>
    private void OnbuttonOptionsBackPressed(object sender, EventArgs ea)
    {
        ShowOptionsMenu(false);
        ShowPauseMenu(true);
    }

    /// <summary>
    /// Order matters. OnSceneExit reports the saved muffin total and the per-level best,
    /// AchievementManager saves its cached values, and then SaveCurrentXpandHighscore adds this
    /// run's muffins and XP to the stored totals.
    /// </summary>
    public void SaveGameProgress()
    {
        OnSceneExit();
        AchievementManager.SaveCachedToPrefs();
        SaveCurrentXpandHighscore();
    }

    /// <summary>
    /// The total reported here is the saved MuffinCount, which does not yet include this run;
    /// MuffinCountSet adds the run later in SaveCurrentXpandHighscore. Local co-op skips the
    /// per-level leaderboard.
    /// </summary>
    private void OnSceneExit()
    {
            int totalMuffinsGild = GamePlayController.Instance.PrefKeeper.MuffinCount;
            AchievementManager.AchTotalMuffinsCollected(totalMuffinsGild);
            Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffins, totalMuffinsGild, false);
        if(PrefsWriter.PlayMode != PlayMode.MultiplayerCOOPLocal)
        {
            PostLeaderBoardHighScore(GamePlayController.Instance.PrefKeeper.LevelHighScore);
        }
    }

    /// <summary>
    /// Saves muffins and XP without any animation. The level's difficulty multiplier either scales
    /// what is shown and saved (below 1) or only what is saved (1 or above). Prestige and
    /// multiplayer bonuses are then added on top of the saved amount.
    /// </summary>
    public void SaveCurrentXpandHighscore()
    {
        MuffinCountSet(GamePlayController.Handler.MuffinsGathered);

        int currentPlayerLevel = GamePlayController.Instance.PrefKeeper.PlayerLevel;
        int XPbaseToDisplay = 0;
        int XPeffectiveToSave = 0;
        // Example with 50 XP gathered: a multiplier of 0.5 gives 25 to display and 25 to save,
        // while 1.5 gives 50 to display and 75 to save.
        if (GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier < 1)
        {
            XPbaseToDisplay = Mathf.CeilToInt(GamePlayController.Handler.XpGathered * GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier);
            XPeffectiveToSave = XPbaseToDisplay;
        }
        else
        {
            XPbaseToDisplay = GamePlayController.Handler.XpGathered;
            XPeffectiveToSave = Mathf.CeilToInt(XPbaseToDisplay * GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier);
        }
        // PRESTIGE_MODE_MULTIPLIER is indexed by prestige level minus 1. With a multiplier of 2
        // and 50 XP gathered, ceil(100 - 50) = 50 extra XP is saved.
        if (GamePlayController.Instance.playerController.PrestigeModeLevel > 0)
        {
            XPeffectiveToSave += Mathf.CeilToInt(GamePlayController.Handler.XpGathered * GConst.PRESTIGE_MODE_MULTIPLIER[GamePlayController.Instance.playerController.PrestigeModeLevel - 1] - GamePlayController.Handler.XpGathered);
        }
        // Multiplayer handlers add ceil(XpGathered * 1.2 - XpGathered), which is about a fifth of
        // the raw XP, rounded up.
        if (GamePlayController.Handler is MultiPlayerGC || GamePlayController.Handler is MultiplayerSTEAM)
        {
            XPeffectiveToSave += Mathf.CeilToInt(GamePlayController.Handler.XpGathered * 1.2f - GamePlayController.Handler.XpGathered);
        }
        int XPFromPrefs = GamePlayController.Instance.PrefKeeper.XP;
        // The stored XP is added, and UpdatePointsAndStuff turns the sum into levels and points.
        // Unlike XpSet, no bar animation or level-unlock popups follow.
        UpdatePointsAndStuff(currentPlayerLevel, XPeffectiveToSave + XPFromPrefs);
    }

    /// <summary>
    /// Progress is saved before the handler leaves the level.
    /// </summary>
    private void OnbuttonQuitYesPressed(object sender, EventArgs ea)
    {
        SaveGameProgress();
        GamePlayController.Handler.OnbuttonQuitYesPressed(sender, ea);
    }

    private void OnbuttonQuitNoPressed(object sender, EventArgs ea)
    {
        ShowConfirmQuitMenu(false);
        ShowPauseMenu(true);
    }

    /// <summary>
    /// Puts the dragged buttons back to their default positions without leaving the editor.
    /// </summary>
    private void OnbuttonResetButtonPositionsPressed(object sender, EventArgs ea)
    {
        GUILayoutCreator guiManager = draggButtonsParent.GetComponent<GUILayoutCreator>();
        if (guiManager)
        {
            guiManager.LoadDefaultButtonPosFromPref();
        }
        else
        {
            DebugMuffin.LogError("GUILayoutCreator not found");
        }
    }

    /// <summary>
    /// Order matters. The editor saves the positions and colliders, layout slot 2 reads them back,
    /// and the input controller recomputes its bounds; only then does the editor close and options
    /// reopen.
    /// </summary>
    private void OnbuttonBackButtonPositionsPressed(object sender, EventArgs ea)
    {
        GUILayoutCreator ourLayoutScript = draggButtonsParent.GetComponent<GUILayoutCreator>();
        if (ourLayoutScript != null)
        {
            ourLayoutScript.CalculateColidersAndSaveButtonsPositions();
            ((CustomGUILayout)GamePlayController.Instance.inputController.mainGUILayouts[2]).ReadPostionFromPrefs();
            GamePlayController.Instance.inputController.InitUIControlsBounds();
        }
        else
        {
            DebugMuffin.LogError("Layout manager not found");
        }
        ShowButtonPositioningMenu(false);
        ShowOptionsMenu(true);
    }

    /// <summary>
    /// Closes both Moga panels, whichever one was open, and returns to options.
    /// </summary>
    private void OnbuttonBackMogaPressed(object sender, EventArgs ea)
    {
		buttonBackMoga.transform.parent.gameObject.SetActive(false);
		buttonBackMogaPro.transform.parent.gameObject.SetActive(false);
		ShowOptionsMenu(true);
    }

    /// <summary>
    /// Enables the back button again (ShowBuyMoreCharactersPopUp disabled it), closes the popup,
    /// opens the store page and logs the event.
    /// </summary>
    private void OnButtonBuyFullGamePressed(object sender, EventArgs args)
    {
        buttonBackFromLvlUpCharacters.enabled = true;
        ShowBuyMoreCharactersPopUp(false);
        Application.OpenURL("market://details?id=com.zenvavo.muffinknight");

        Analytics.logEvent("PURCHASE", "PRODUCT", "FULL_GAME");
    }

    /// <summary>
    /// Starts the 30-second BuyPointsTimer before sending the request so the connection panel
    /// counts down. ShowTransactionStatusDemoUpgrade stops it when the purchase result arrives, and
    /// the back or finish buttons stop it as well.
    /// </summary>
    private void OnButtonBuyOtherCharactersPressed(object sender, EventArgs args)
    {
        buttonBackFromLvlUpCharacters.enabled = true;
        StartCoroutine("BuyPointsTimer");
        ShowCharacterUpgradeMenu(false);
        ShowBuyMoreCharactersPopUp(false);
        ShowConnectionProgressMenu(true);
        if (GConst.ChinaMobile)
        {
            // unlock characters using 1 point per characters, Chinese will not have offer walls anymore
        }
        else if (GConst.UseAmazonIAP)
        {
        }
        else if (!GConst.OuyaBuild)
        {
            // A Google purchase starts only if billing was reported supported; otherwise the panel
            // shows the not-allowed message and a back button.
            if (MainMenuView.google_billing_supported)
            {
                GoogleIAB.purchaseProduct("com.zenvavo.muffinknightfree.allcharacters");
            }
            else
            {
                buyPointsConnectionMessage.SetText(Language.Instance.GetText("YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS"));
                buttonBuyPointsConnectionBack.gameObject.SetActive(true);
            }
        }
        else
        {
            // On OUYA builds, the purchase request waits until OuyaSDK reports that its IAP setup
            // is complete.
            if (OuyaSDK.isIAPInitComplete())
            {
                OuyaSDK.requestPurchase(new OuyaSDK.Purchasable("com.zenvavo.muffinknightfree.allcharacters"));
            }
            else
            {
                buyPointsConnectionMessage.SetText(Language.Instance.GetText("YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS"));
                buttonBuyPointsConnectionBack.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Closes the buy popup without buying and enables the upgrade menu's back button again.
    /// </summary>
    private void OnButtonBuyLaterPressed(object sender, EventArgs args)
    {
        buttonBackFromLvlUpCharacters.enabled = true;
        ShowBuyMoreCharactersPopUp(false);
    }

    /// <summary>
    /// Enables the pause camera and the pause panel just long enough to turn the four main buttons'
    /// colliders into pixel rectangles through InputManager.TranslateButtonPoz, then switches both
    /// off again.
    /// </summary>
    public void InitPauseMenu()
    {
        pauseCamera.enabled = true;
        buttonResumeGame.transform.parent.gameObject.SetActive(true);

        buttonQuitToMenu.ButtonPixelBoundaries = InputManager.TranslateButtonPoz(buttonQuitToMenu.GetComponent<Collider>(), pauseCamera);
        buttonResumeGame.ButtonPixelBoundaries = InputManager.TranslateButtonPoz(buttonResumeGame.GetComponent<Collider>(), pauseCamera);
        buttonOptions.ButtonPixelBoundaries = InputManager.TranslateButtonPoz(buttonOptions.GetComponent<Collider>(), pauseCamera);
        buttonHelp.ButtonPixelBoundaries = InputManager.TranslateButtonPoz(buttonHelp.GetComponent<Collider>(), pauseCamera);

        pauseCamera.enabled = false;
        buttonResumeGame.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hiding only deactivates the pause panel. Showing also hides any tutorial, saves
    /// achievements, shows the cursor, refreshes the unlock preview and starts polling the
    /// controller for the resume button.
    /// </summary>
    public void ShowPauseMenu(bool aValue)
    {
        buttonResumeGame.transform.parent.gameObject.SetActive(aValue);

        if (aValue)
        {
            if (GamePlayController.Instance.TutorialGUIManager)
            {
                GamePlayController.Instance.TutorialGUIManager.ForceHideTutorial();
            }
            GamePlayController.Instance.PrefKeeper.WriteAch2Prefs();
            ConditionalCompile.ToggleCursor(true);
            ShowNextUnlockProgress();
            StartCoroutine(DelayCheckStartButtonPress());
        }
    }

    /// <summary>
    /// Waits 20 frames, then checks the controller pause button every frame for as long as the
    /// resume button is active in the hierarchy, and ends by itself once the panel closes. Because
    /// of the wait, a pause press still being read during those first frames cannot resume the game
    /// straight away.
    /// </summary>
    IEnumerator DelayCheckStartButtonPress()
    {
        int num = 0;
        while (num < 20)
        {
            yield return null;
            num++;
        }

        while (buttonResumeGame.gameObject.activeInHierarchy)
        {
            if (JoyStickInputHelper.GamePlayPausePressed())
            {
                OnbuttonResumeGamePressed(this, System.EventArgs.Empty);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Opens the shop layer and the points menu, choosing by build flags and network reachability.
    /// With no network, only the connection panel and its back button are shown.
    /// </summary>
    public void ShowShop()
    { 
        if (m_shopLayer)
        {
            m_shopLayer.gameObject.SetActive(true);
        }

        ShowCharacterUpgradeMenu(false);
        // UseAmazonIAP builds require network before they open the points menu.
        if (GConst.UseAmazonIAP)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                ShowBuyPointsMenu(true);
            }
            else
            {
                buttonBuyPointsConnectionBack.gameObject.SetActive(true);
                buyPointsConnectionMessage.SetText(Language.Instance.GetText("CHECK_NETWORK_REACHABILITY"));
                ShowConnectionProgressMenu(true);
            }
        }
        else if (GConst.ChineseOnlyBuild)
        {
            ShowBuyPointsMenu(true);
        }
        else if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // OUYA builds ask for the product list first and show the connection panel while they
            // wait; OuyaGetProductsOnSuccess or OuyaGetProductsOnFailure then updates it.
            if (GConst.OuyaBuild)
            {
                if (OuyaSDK.isIAPInitComplete())
                {
                    List<OuyaSDK.Purchasable> products = new List<OuyaSDK.Purchasable>();
                    foreach (string id in OuyaGameObject.Singleton.Purchasables)
                    {
                        products.Add(new OuyaSDK.Purchasable(id));
                    }
                    OuyaSDK.requestProductList(products);
                    ouyaRequestType = OuyaRequestType.BUY_POINTS;
                    // Stopping before starting means only one 30-second connection timer runs,
                    // even after repeated presses.
                    StopCoroutine("BuyPointAppleTimer");
                    StartCoroutine("BuyPointAppleTimer");
                    ShowConnectionProgressMenu(true);
                }
                else
                {
                    buttonBuyPointsConnectionBack.gameObject.SetActive(true);
                    buyPointsConnectionMessage.SetText(Language.Instance.GetText("YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS"));
                }
            }
            else
            {
                    // The market is initialised with the product list each time, just before the
                    // menu opens.
                    MainMenuView.InitMarketWithProducts();
                    ShowBuyPointsMenu(true);
            }
        }
        else
        {
            buttonBuyPointsConnectionBack.gameObject.SetActive(true);
            buyPointsConnectionMessage.SetText(Language.Instance.GetText("CHECK_NETWORK_REACHABILITY"));
            ShowConnectionProgressMenu(true);
        }
    }


    /// <summary>
    /// Same flow as ShowShop, but the button is ignored while IsGuideState() is true.
    /// </summary>
    private void OnButtonBuyPointsPressed(object sender, EventArgs ea)
    {
		if(IsGuideState())
		{
			return;
		}

        if (m_shopLayer)
        {
            m_shopLayer.gameObject.SetActive(true);
        }

        ShowCharacterUpgradeMenu(false);
        if (GConst.UseAmazonIAP)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                ShowBuyPointsMenu(true);
            }
            else
            {
                buttonBuyPointsConnectionBack.gameObject.SetActive(true);
                buyPointsConnectionMessage.SetText(Language.Instance.GetText("CHECK_NETWORK_REACHABILITY"));
                ShowConnectionProgressMenu(true);
            }
        }
        else if (GConst.ChineseOnlyBuild)
        {
            ShowBuyPointsMenu(true);
        }
        else if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (GConst.OuyaBuild)
            {
                if (OuyaSDK.isIAPInitComplete())
                {
                    List<OuyaSDK.Purchasable> products = new List<OuyaSDK.Purchasable>();
                    foreach (string id in OuyaGameObject.Singleton.Purchasables)
                    {
                        products.Add(new OuyaSDK.Purchasable(id));
                    }
                    OuyaSDK.requestProductList(products);
                    ouyaRequestType = OuyaRequestType.BUY_POINTS;
                    StopCoroutine("BuyPointAppleTimer");
                    StartCoroutine("BuyPointAppleTimer");
                    ShowConnectionProgressMenu(true);
                }
                else
                {
                    buttonBuyPointsConnectionBack.gameObject.SetActive(true);
                    buyPointsConnectionMessage.SetText(Language.Instance.GetText("YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS"));
                }
            }
            else
            {
                    MainMenuView.InitMarketWithProducts();
                    ShowBuyPointsMenu(true);
            }
        }
        else
        {
            buttonBuyPointsConnectionBack.gameObject.SetActive(true);
            buyPointsConnectionMessage.SetText(Language.Instance.GetText("CHECK_NETWORK_REACHABILITY"));
            ShowConnectionProgressMenu(true);
        }
    }


    /// <summary>
    /// Opens the offer wall when the network is reachable; otherwise it hides the upgrade menu and
    /// shows the network message with a back button.
    /// </summary>
    private void OnButtonGetMorePointsChineseLmMobPressed(object sender, EventArgs ea)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            LmMobAndroidConnector.Instance.ShowOfferWall();
        }
        else
        {
            ShowCharacterUpgradeMenu(false);
            buttonBuyPointsConnectionBack.gameObject.SetActive(true);
            buyPointsConnectionMessage.SetText(Language.Instance.GetText("CHECK_NETWORK_REACHABILITY"));
            ShowConnectionProgressMenu(true);
        }
    }

    /// <summary>
    /// Ignored during the guide. Otherwise it refreshes the red dot, zooms out any card that is
    /// still zoomed in, runs the full-house achievement check on the pool, hides the upgrade menu
    /// and hands control back to the handler's perk selection menu.
    /// </summary>
    private void OnButtonBackFromLvlUpCharactersPressed(object sender, EventArgs ea)
    {
		if(IsGuideState())
		{
			return;
		}

        CheckRedDotState();

        if (CharacterCard.theMenuThatIsZooming != null)
        {
            CharacterCard.theMenuThatIsZooming.QuickZoomOut();
        }
        AchievementManager.AchCheckFullHouse(characterUpgradeMenus);
        ShowCharacterUpgradeMenu(false);
        GamePlayController.Handler.ShowPerkSelectionMenu();
    }

    /// <summary>
    /// The sound check and point refresh run on both show and hide. Showing also hides each card's
    /// zoomed-in level group and, on OUYA builds, requests the character product once.
    /// </summary>
    public void ShowCharacterUpgradeMenu(bool aValue)
    {
        CheckSoundReactivation();
        RefreshPointsText();
        m_upcharactersObj.SetActive(aValue);
        if (aValue)
        {
            Debug.Log("mark 0!!!!!!!!!");
            RefreshPointsText();
            // Two parents up from textLevelZoomedIn is the group that holds the zoomed-in level
            // display.
            for (int i = 0; i < characterUpgradeMenus.Items.Count; i++)
            {
                characterUpgradeMenus[i].textLevelZoomedIn.transform.parent.parent.gameObject.SetActive(false);
            }
            // On third-party store builds, the buy-points button is hidden unless the build uses
            // UseChineseLmMob or OUYA.
            if (GConst.Use3rdPartyAppStores && !GConst.UseChineseLmMob && !GConst.OuyaBuild)
            {
                if(buttonBuyPoints)
                buttonBuyPoints.gameObject.SetActive(false);
            }
            // Requested only while no character product is cached; the MORE_CHARACTERS tag lets
            // OuyaGetProductsOnSuccess cache it and update the price.
            if (GConst.OuyaBuild && moreCharactersOuyaProduct == null)
            {
                List<OuyaSDK.Purchasable> products = new List<OuyaSDK.Purchasable>();
                products.Add(new OuyaSDK.Purchasable("com.zenvavo.muffinknightfree.allcharacters"));
                OuyaSDK.requestProductList(products);
                ouyaRequestType = OuyaRequestType.MORE_CHARACTERS;
            }
        }
    }

    /// <summary>
    /// The message text object itself serves as the connection panel; callers toggle its back and
    /// finish buttons separately.
    /// </summary>
    private void ShowConnectionProgressMenu(bool p)
    {
        buyPointsConnectionMessage.gameObject.SetActive(p);
    }

    /// <summary>
    /// The five labels are rebuilt from localized words with fixed amounts of 5, 11, 23, 35 and 60
    /// points and prices in yuan. These are the same amounts messgae credits for codes 001 to 005.
    /// </summary>
    public void ShowBuyPointsMenu(bool b)
    {
        if (b)
        {
            if (chartboostRewardVideoCached)
            {
                buttonGetPointsFREE.gameObject.SetActive(true);
            }
            CheckSoundReactivation();
            buttonBuyPoints5.buttonText.SetText(Language.Instance.GetText("BUY") + " 5" + Language.Instance.GetText("POINTS") + "\n3" + Language.Instance.GetText("YUAN"));
            buttonBuyPoints15.buttonText.SetText(Language.Instance.GetText("BUY") + " 11" + Language.Instance.GetText("POINTS") + "\n6" + Language.Instance.GetText("YUAN"));
            buttonBuyPoints25.buttonText.SetText(Language.Instance.GetText("BUY") + " 23" + Language.Instance.GetText("POINTS") + "\n12" + Language.Instance.GetText("YUAN"));
            buttonBuyPoints50.buttonText.SetText(Language.Instance.GetText("BUY") + " 35" + Language.Instance.GetText("POINTS") + "\n18" + Language.Instance.GetText("YUAN"));
            buttonBuyPoints100.buttonText.SetText(Language.Instance.GetText("BUY") + " 60" + Language.Instance.GetText("POINTS") + "\n30" + Language.Instance.GetText("YUAN"));
        }
        groupBuyPointsMenu.SetActive(b);
    }

    /// <summary>
    /// Performs the same steps as the single-argument overload.
    /// </summary>
    public void ShowBuyPointsMenu(bool b,GameObject a)
    {
        if (b)
        {
            if (chartboostRewardVideoCached)
            {
                buttonGetPointsFREE.gameObject.SetActive(true);
            }
            CheckSoundReactivation();
            buttonBuyPoints5.buttonText.SetText(Language.Instance.GetText("BUY") + " 5" + Language.Instance.GetText("POINTS") + "\n3" + Language.Instance.GetText("YUAN"));
            buttonBuyPoints15.buttonText.SetText(Language.Instance.GetText("BUY") + " 11" + Language.Instance.GetText("POINTS") + "\n6" + Language.Instance.GetText("YUAN"));
            buttonBuyPoints25.buttonText.SetText(Language.Instance.GetText("BUY") + " 23" + Language.Instance.GetText("POINTS") + "\n12" + Language.Instance.GetText("YUAN"));
            buttonBuyPoints50.buttonText.SetText(Language.Instance.GetText("BUY") + " 35" + Language.Instance.GetText("POINTS") + "\n18" + Language.Instance.GetText("YUAN"));
            buttonBuyPoints100.buttonText.SetText(Language.Instance.GetText("BUY") + " 60" + Language.Instance.GetText("POINTS") + "\n30" + Language.Instance.GetText("YUAN"));
        }
        groupBuyPointsMenu.SetActive(b);
    }

    /// <summary>
    /// A "$" currency goes in front of the price, for example "$" and "0.99" give "$0.99". Any
    /// other currency goes after it with a space, using the symbol from CurrencyTable.
    /// </summary>
    private string GetPriceAndCurrency(string price, string currencyString)
    {
        if (currencyString.Equals("$"))
        {
            return currencyString + price;
        }
        else
        {
            return price + " " + CurrencyTable.GetSymbolStringforCurrency(currencyString);
        }
    }

    /// <summary>
    /// The all-levels and all-characters purchases switch their DEMO_MODE flags off and show the
    /// result directly. Any other product is consumed, and its points are credited only when the
    /// consume succeeds, in OnConsumeProductSuccessfull.
    /// </summary>
    private void OnPurchaseSuccessFullAndroid(GooglePurchase purchase)
    {
        if (purchase.productId.Equals("com.zenvavo.muffinknightfree.alllevels"))
        {
            PrefsWriter.SetValue<bool>("DEMO_MODE_LVLS", false);
            ShowTransactionStatusDemoUpgrade("Levels");
        }
        else if (purchase.productId.Equals("com.zenvavo.muffinknightfree.allcharacters"))
        {
            PrefsWriter.SetValue<bool>("DEMO_MODE_CHARACTERS", false);
            ShowTransactionStatusDemoUpgrade("Characters");
        }
        else
        {
            GoogleIAB.consumeProduct(purchase.productId);
        }
    }

    /// <summary>
    /// Each product id is matched exactly, in its own if; an id that matches none credits nothing
    /// and shows nothing.
    /// </summary>
    private void OnConsumeProductSuccessfull(GooglePurchase purchase)
    {
        string productId = purchase.productId;
        if (productId.Equals("com.zenvavo.muffinknight.5points.m"))
        {
            ShowTransactionStatusAndroid(5, true);
        }
        if (productId.Equals("com.zenvavo.muffinknight.15points.m"))
        {
            ShowTransactionStatusAndroid(product2Points, true);
        }
        if (productId.Equals("com.zenvavo.muffinknight.25points.m"))
        {
            ShowTransactionStatusAndroid(product3Points, true);
        }
        if (productId.Equals("com.zenvavo.muffinknight.50points.m"))
        {
            ShowTransactionStatusAndroid(product4Points, true);
        }
        if (productId.Equals("com.zenvavo.muffinknight.100points.m"))
        {
            ShowTransactionStatusAndroid(product5Points, true);
        }
    }

    /// <summary>
    /// Owned all-levels and all-characters purchases in the inventory switch their DEMO_MODE flags
    /// off again, which restores the unlocks after a reinstall or pref reset.
    /// </summary>
    private void OnProductQuerySuccessfullAndroid(List<GooglePurchase> purchases, List<GoogleSkuInfo> inventory)
    {
        foreach (GooglePurchase tempPurchase in purchases)
        {
            if (tempPurchase.productId.Equals("com.zenvavo.muffinknightfree.alllevels"))
            {
                PrefsWriter.SetValue<bool>("DEMO_MODE_LVLS", false);
            }
            else if (tempPurchase.productId.Equals("com.zenvavo.muffinknightfree.allcharacters"))
            {
                PrefsWriter.SetValue<bool>("DEMO_MODE_CHARACTERS", false);
            }
            else
            {
                GoogleIAB.purchaseProduct(tempPurchase.productId);
            }
        }
    }

    private void OnPurchaseCancelledAndroid(string error)
    {
        OnPurchaseCancelled(error);
    }

    /// <summary>
    /// The error text is not shown; the user sees a fixed English message and the finish button.
    /// </summary>
    private void OnPurchaseCancelled(string error)
    {
        ShowTransactionStatus("Transaction cancelled.", false);
    }

    private void OnPurchaseFailedAndroid(string product, string payload)
    {
        OnPurchaseFailed(product);
    }

    /// <summary>
    /// UseAmazonIAP builds show a fixed English message, and other builds show the localized hint
    /// to restore purchases.
    /// </summary>
    private void OnPurchaseFailed(string error)
    {
        if (GConst.UseAmazonIAP)
        {
            ShowTransactionStatus("Purchase failed", false);
        }
        else
        {
            ShowTransactionStatus(Language.Instance.GetText("PURCHASE_FAILED_TRY_RESTORE"), false);
        }
    }

    /// <summary>
    /// Stops the transaction timer so its countdown cannot overwrite the result, then shows what
    /// was bought and the finish button.
    /// </summary>
    private void ShowTransactionStatusDemoUpgrade(string p)
    {
        buyPointsConnectionMessage.gameObject.SetActive(true);
        StopCoroutine("BuyPointsTimer");
        buyPointsConnectionMessage.SetText(Language.Instance.GetText("YOU_HAVE_PURCHASED") + "\n" + p);
        buttonFinishTransaction.gameObject.SetActive(true);
    }

    /// <summary>
    /// Counts down 30 seconds of frame time. Once less than 15 seconds remain, the message adds the
    /// rounded-up seconds left, for example 12.3 shows ": 13". When the time runs out, it shows the
    /// taking-too-long text and the finish button.
    /// </summary>
    private IEnumerator BuyPointsTimer()
    {
        buyPointsConnectionMessage.SetText("WAIT_FOR_TRANSACTION_TO_FINISH");
        float timer = 30;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            if (timer < 15)
            {
                buyPointsConnectionMessage.SetText(Language.Instance.GetText("WAIT_FOR_TRANSACTION_TO_FINISH") + " : " + Mathf.CeilToInt(timer));
            }
            yield return null;
        }
        buyPointsConnectionMessage.SetText(Language.Instance.GetText("PURCHASE_TAKING_TO_LONG"));
        buttonFinishTransaction.gameObject.SetActive(true);
    }

    /// <summary>
    /// Waits 30 seconds of frame time without any countdown, then reports that the server cannot be
    /// reached and shows the back button. Whoever handles the store reply has to stop it first.
    /// </summary>
    private IEnumerator BuyPointAppleTimer()
    {
        buyPointsConnectionMessage.SetText(Language.Instance.GetText("CONNECTING_TO_SERVER"));
        float timer = 30;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            yield return null;
        }
        buyPointsConnectionMessage.SetText(Language.Instance.GetText("CANNOT_CONNECT_TO_SERVER"));
        buttonBuyPointsConnectionBack.gameObject.SetActive(true);
    }

    /// <summary>
    /// The finish button shown here returns to the character upgrade menu through
    /// OnButtonFinishTransactionPressed.
    /// </summary>
    private void ShowTransactionStatus(string message, bool success)
    {
        buttonFinishTransaction.gameObject.SetActive(true);
        buyPointsConnectionMessage.SetText(message);
    }

    private void ShowTransactionStatusOuya(string message, bool success)
    {
        buttonFinishTransaction.gameObject.SetActive(true);
        buyPointsConnectionMessage.SetText(message);
    }

    /// <summary>
    /// Stops the transaction timer, then credits pt level-up points. Example: with 20 stored and pt
    /// 15, the value 35 is written to both the "L.U.P." pref and LevelUpPoints, and the popup and
    /// the panel message confirm the amount.
    /// </summary>
    private void ShowTransactionStatusAndroid(int pt, bool success)
    {
        StopCoroutine("BuyPointsTimer");
        if (success)
        {
            Debug.Log("mark 3!!!!!!!!");
            int pope = GamePlayController.Instance.PrefKeeper.LevelUpPoints;
            pope += pt;
            // RefreshPointsText reads the count back from the "L.U.P." key and overwrites
            // LevelUpPoints with it, so the stored key is the value that sticks.
            GamePlayController.Instance.PrefKeeper.SetValueCS<int>("L.U.P.", pope);
            GamePlayController.Instance.PrefKeeper.LevelUpPoints = pope;
            RefreshPointsText();
            GamePlayController.Instance.popUpSystem.AddSimpleMessage(Language.Instance.GetText("YOU_HAVE_PURCHASED") + " " + pt + " " + Language.Instance.GetText("POINTS")
                        , OnPopUpHideOnClickClicked, GamePlayController.Instance.popUpSystem.popupSimple, false, GamePlayController.Instance.soundPop);
            GamePlayController.Instance.popUpSystem.ShowAllMessages();
            buyPointsConnectionMessage.SetText(string.Format(Language.Instance.GetText("YOU_HAVE_RECEIVED_LEVEL_UP_POINTS"), pt));
        }
        else
        {
            buyPointsConnectionMessage.SetText("PURCHASE_NOT_MADE");
        }
    }

    /// <summary>
    /// Credits points the same way as a purchase, but with no popup and no panel message.
    /// </summary>
    private void ShowChartboostRewardVideoCompleted(int points)
    {
        Debug.Log("mark 4!!!!!!!!!");
        int pope = GamePlayController.Instance.PrefKeeper.LevelUpPoints;
        pope += points;
        GamePlayController.Instance.PrefKeeper.SetValueCS<int>("L.U.P.", pope);
        GamePlayController.Instance.PrefKeeper.LevelUpPoints = pope;
        RefreshPointsText();
    }

    /// <summary>
    /// Shows the store's failure text unchanged and offers the back button.
    /// </summary>
    public void OnProductListRequestFailed(string message)
    {
        buyPointsConnectionMessage.SetText(message);
        buttonBuyPointsConnectionBack.gameObject.SetActive(true);
    }

    /// <summary>
    /// Ignored while a purchase overlay is open. If the life guide is pending and the SongBing
    /// count is at least 20, the guide opens; otherwise ShowShuangXian runs, which opens its panel
    /// only in the VIP state. In every case the handler is then told that the upgrade menu was
    /// pressed.
    /// </summary>
    private void OnButtonLevelUpCharactersPressed(object sender, System.EventArgs ea)
    {
        if (m_showItemPurchase)
        {
            return;
        }

        int showGuide = ToolsFun.GetInstance().GetGuideLifeState();
        int songBing = ToolsFun.GetInstance().GetSongBing();
        if (showGuide == 1 && songBing >= 20)
        {
            ShowLifeUpGuide(); 
        }
        else
        {
            ShowShuangXian();
        }

        
        GamePlayController.Handler.OnCharacterUpgradeMenuPressed(this);
    }

    /// <summary>
    /// Ignored while a purchase overlay or the level-up guide is shown.
    /// </summary>
    private void OnButtonRestartPressed(object sender, EventArgs ea)
    {
        if (m_showItemPurchase)
        {
            return;
        }

        if (m_levelUpGudieObj.activeInHierarchy)
        {
            return;
        }


        int deadTimes = ToolsFun.GetInstance().GetPlayerDiedTimes();
        Debug.Log("cur died times = " + deadTimes);
        // getTanChuangState is called before the static PurchaseAndroid.m_showVipState is read.
        PurchaseAndroid.getInstance().getTanChuangState();
		bool vipState = PurchaseAndroid.m_showVipState;
		int bLiBaoState = ToolsFun.GetInstance().GetBuyLiBaoState();
        // The item offer replaces the restart only when no bundle has been bought, the death count
        // is a positive multiple of 3 (3, 6, 9 and so on), the offer has not already been closed
        // once, and the VIP state is on.
        if (bLiBaoState == 0 && deadTimes > 0 && deadTimes % 3 == 0 && !m_hadShowItemLayer && vipState == true)
        {
            ConditionalCompile.ToggleCursor(false); 
            ShowItemPurchase();
        }
        else
        {
            ConditionalCompile.ToggleCursor(false);
            // The revive flag is cleared before the handler restarts the level, and the texts are
            // refreshed afterwards.
            GamePlayController.Instance.SetHadRevive(false);
            GamePlayController.Handler.OnButtonRestartPressed();
            GamePlayController.Instance.updateAllText();
        }
    }

    public void SetHadShowItemLayer(bool stateEnable)
    {
        m_hadShowItemLayer = stateEnable;
    } 

    /// <summary>
    /// Opens the item purchase layer and deactivates this GameObject. Deactivating it also stops
    /// every coroutine running on this component, such as LevelSelectAnimate or
    /// DelayCheckStartButtonPress.
    /// </summary>
    public void ShowItemPurchase()
    {
        m_itemPurchase.gameObject.SetActive(true);
        m_showItemPurchase = true;
        this.gameObject.SetActive(false);
        m_itemPurchase.GetComponent<AddItems>().SetInPauseState(true);
    }

    /// <summary>
    /// Reverses ShowItemPurchase, marks the offer as seen so it is not shown again, and then
    /// restarts the level straight away.
    /// </summary>
    public void CloseItemPurchase()
    {
        m_showItemPurchase = false;
        m_itemPurchase.gameObject.SetActive(false);
        this.gameObject.SetActive(true);
        SetHadShowItemLayer(true); 
        ConditionalCompile.ToggleCursor(false);
        GamePlayController.Handler.OnButtonRestartPressed();
    }

    /// <summary>
    /// Does nothing unless PurchaseAndroid reports the VIP state; otherwise it opens the ShuangXian
    /// layer and hides this object in the same way ShowItemPurchase does.
    /// </summary>
    public void ShowShuangXian()
    {
  		PurchaseAndroid.getInstance().getTanChuangState();
		bool vipState = PurchaseAndroid.m_showVipState;

		if(vipState == true)
		{
			m_shuangxianPurchase.gameObject.SetActive(true);
			m_showItemPurchase = true;
			this.gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// Reverses ShowShuangXian; unlike CloseItemPurchase, it does not restart the level.
    /// </summary>
    public void CloseShuangxian()
    {
        m_shuangxianPurchase.gameObject.SetActive(false);
        m_showItemPurchase = false;
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Counts muffins as this run's MuffinsGathered plus the saved MuffinCount, because the run has
    /// not yet been added to the stored total. A GetBuyState(0, 1) value of 1 skips the character
    /// preview.
    /// </summary>
    public void ShowNextUnlockProgress()
    {
        int totalMuffins = GamePlayController.Handler.MuffinsGathered + GamePlayController.Instance.PrefKeeper.MuffinCount;
        int value = ToolsFun.GetInstance().GetBuyState(0, 1);
        if (!AllCharactersHaveBeenUnlocked(totalMuffins) && value != 1)
        {
            pauseNextCharacterUnlockMuffinCount.transform.parent.gameObject.SetActive(false);
            ShowNextUnlockGroup(PauseMenuController.NextCharacterUnlockThumb.pauseThumb, totalMuffins);
        }
        else
        {
            pauseNextCharacterUnlockMuffinCount.transform.parent.gameObject.SetActive(false);
        }
        if (!GamePlayController.Instance.PrefKeeper.GetLevelUnlock("LevelUnlocked" + GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1].sceneName) && GamePlayController.Instance.LEVEL_ACTUALLY_LOADED < GConst.levelInfo.Count - 1)
        {
            // The label reads gathered/required, for example "12/40" for 12 muffins this run
            // against a requirement of 40.
            pauseNextLevelUnlockMuffinCount.SetText(GamePlayController.Handler.MuffinsGathered + "/" + DifficultyManager.MuffinsRequierdToUnlockLevel(GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1));
            pauseNextLevelUnlockMuffinCount.transform.parent.parent.gameObject.SetActive(false);
        }
        else
        {
            pauseNextLevelUnlockMuffinCount.transform.parent.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing unless the first perk list is active. It clears PERK_0 to PERK_5 to 0 and then
    /// writes 1 only for the perks picked in the active lists, so a perk that is no longer picked
    /// is switched off.
    /// </summary>
    public void WritePerksToPrefs()
    {
        if (perkScrollList1.gameObject.activeInHierarchy)
        {

#region PerkUpgrade
            for (int i = 0; i < 6; i++)
            {					
				GamePlayController.Handler.OnWritePerksToPrefs("PERK_" + i, 0);
            }
            
            // PerksUnlocked is 0 to 5 and is raised by one when it is not zero, giving the
            // exclusive limit on perk values. Example: 2 slots gives 3, so perks 1 and 2 can be
            // written but perk 3 cannot.
            int perksUnlocked = this.PerksUnlocked();
            if (perksUnlocked != 0)
            {
                perksUnlocked++;
            }
            if (perkScrollList1.gameObject.activeInHierarchy)
            {
                // A null selection, or an index equal to the list's Count, means no perk.
                if (perkScrollList1.SelectedItem == null || perkScrollList1.SelectedItem.Index == perkScrollList1.Count)//this is to select PerkType.none
                {
                    perkSelected1 = PerkType.None;
                }
                else
                {
                    // List item i is perk i + 1, the same mapping SetPerkListToSelectedPerk
                    // reverses.
                    perkSelected1 = (PerkType)(perkScrollList1.SelectedItem.Index + 1);
                }
                if (perksUnlocked > (int)perkSelected1)
                {
					GamePlayController.Handler.OnWritePerksToPrefs("PERK_" + ((int)perkSelected1), 1);
                }
            }
            if (perkScrollList2.gameObject.activeInHierarchy)
            {
                if (perkScrollList2.SelectedItem == null || perkScrollList2.SelectedItem.Index == perkScrollList2.Count)//this is to select PerkType.none
                {
                    perkSelected2 = PerkType.None;
                }
                else
                {
                    perkSelected2 = (PerkType)(perkScrollList2.SelectedItem.Index + 1);
                }
                if (perksUnlocked > (int)perkSelected2)
                {
					GamePlayController.Handler.OnWritePerksToPrefs("PERK_" + ((int)perkSelected2), 1);
                }
            }
#endregion
        }
    }

    /// <summary>
    /// Ignored while an overlay or the guide is shown. It saves leaderboard and achievement data,
    /// but unlike SaveGameProgress it does not add this run's muffins or XP.
    /// </summary>
    private void OnButtonBackToMenuPressed(object sender, EventArgs ea)
    {
        if (m_showItemPurchase)
        {
            return;
        }

        if (m_levelUpGudieObj.activeInHierarchy)
        {
            return;
        }

        OnSceneExit();
        AchievementManager.SaveCachedToPrefs();
        GamePlayController.Handler.OnButtonBackToMenuPressed();
    }

    private void OnButtonBackToMenuFromMultiGC(object sender, EventArgs ea)
    {
        GamePlayController.Handler.OnButtonBackToMenuFromGCPressed();
    }

    private void OnButtonBluetoothHelpBackPressed(object sender, EventArgs ea)
    {
        buttonBluetoothHelpBack.transform.parent.gameObject.SetActive(false);
        ShowOptionsMenu(true);
    }

	/// <summary>
	/// Flips the stored bluetooth flag and relabels the button as ARCADE or OFF.
	/// </summary>
	private void OnButtonBluetoothTogglePressed(object sender, EventArgs ea)
	{
        bool active = !PrefsWriter.GetValue<bool>("BluetoothArcadeOn", false);
        PrefsWriter.SetValue<bool>("BluetoothArcadeOn", active);
        buttonBluetoothToggle.buttonText.SetText(PrefsWriter.GetValue<bool>("BluetoothArcadeOn", true) ? Language.Instance.GetText("BLUETOOTH") + "\n" + Language.Instance.GetText("ARCADE") : Language.Instance.GetText("BLUETOOTH") + "\n" + Language.Instance.GetText("OFF"));
	}
    

	private void OnButtonBluetoothHelpPressed(object sender, EventArgs ea)
	{
		buttonBluetoothHelpBack.transform.parent.gameObject.SetActive(true);
        ShowOptionsMenu(false);
    }

    /// <summary>
    /// Two overloads exist because the old-style Button passes sender and EventArgs while the UI
    /// Button's onClick passes nothing; both return from the points menu to the upgrade menu.
    /// </summary>
    private void OnButtonBackFromBuyPointsMenuPressed(object sender, EventArgs ea)
    {
        ShowCharacterUpgradeMenu(true);
        ShowBuyPointsMenu(false);
    }

    private void OnButtonBackFromBuyPointsMenuPressed()
    {
        ShowCharacterUpgradeMenu(true);
        ShowBuyPointsMenu(false);
    }

    /// <summary>
    /// Stops the purchase timer so it cannot write to the panel after it closes, then hides the
    /// panel and its back button and returns to the upgrade menu.
    /// </summary>
    private void OnButtonBackFromConnectionProcessMenuPressed(object sender, EventArgs ea)
    {
        StopCoroutine("BuyPointsTimer");
        ShowConnectionProgressMenu(false);
        buttonBuyPointsConnectionBack.gameObject.SetActive(false);
        ShowCharacterUpgradeMenu(true);
    }

    /// <summary>
    /// Same steps as the connection back button, but for the finish button.
    /// </summary>
    private void OnButtonFinishTransactionPressed(object sender, System.EventArgs ea)
    {
        StopCoroutine("BuyPointsTimer");
        ShowConnectionProgressMenu(false);
        buttonFinishTransaction.gameObject.SetActive(false);
        ShowCharacterUpgradeMenu(true);
    }
 
    /// <summary>
    /// The five buy buttons pass indices 0 to 4 to SingletonClass.MelroVikBuyItem, in the same
    /// order as the labels set in ShowBuyPointsMenu.
    /// </summary>
    private void OnButtonBuyPoints5Pressed(object sender, EventArgs ea)
    {
		SingletonClass.MelroVikBuyItem(0);

    }

    private void OnButtonBuyPoints15Pressed(object sender, System.EventArgs ea)
    {
		SingletonClass.MelroVikBuyItem(1);

    }

    private void OnButtonBuyPoints25Pressed(object sender, System.EventArgs ea)
    {
		SingletonClass.MelroVikBuyItem(2);

    }

    private void OnButtonBuyPoints50Pressed(object sender, System.EventArgs ea)
    {
		SingletonClass.MelroVikBuyItem(3);

    }

    private void OnButtonBuyPoints100Pressed(object sender, System.EventArgs ea)
    {
		SingletonClass.MelroVikBuyItem(4);

    }
    /// <summary>
    /// Maps result codes to the point amounts shown on the buy buttons: 001 credits 5, 002 credits
    /// 11, 003 credits 23, 004 credits 35 and 005 credits 60, all through
    /// ShowTransactionStatusAndroid.
    /// </summary>
    void messgae(string str)
    {
        switch (str)
        {
            case "001":
                ShowTransactionStatusAndroid(5, true);
                break;
            case "002":
                ShowTransactionStatusAndroid(11, true);
                break;
            case "003":
                ShowTransactionStatusAndroid(23, true);
                break;
            case "004":
                ShowTransactionStatusAndroid(35, true);
                break;
            case "005":
                ShowTransactionStatusAndroid(60, true);
                break;
            // Any other string counts as a failed purchase: the points menu closes and the
            // connection panel shows the restore hint with a back button.
            default:
                buttonBuyPointsConnectionBack.gameObject.SetActive(true);
                buyPointsConnectionMessage.SetText(Language.Instance.GetText("PURCHASE_FAILED_TRY_RESTORE"));
                ShowBuyPointsMenu(false);
                ShowConnectionProgressMenu(true);
                break;

        }
    }

    /// <summary>
    /// Starts a purchase by productId on the GoogleIAB or OuyaSDK path and shows the waiting
    /// message. When billing is unavailable, it shows the not-allowed message with a back button
    /// instead.
    /// </summary>
    private void PurchaseProduct(string productId)
    {
        if (GConst.UseAmazonIAP)
        {
        }
        else if (GConst.ChineseOnlyBuild)
        {
            
        }
        else if (!GConst.OuyaBuild)
        {
            if (MainMenuView.google_billing_supported)
            {
                GoogleIAB.purchaseProduct(productId);
                ShowBuyPointsMenu(false);
                buyPointsConnectionMessage.SetText(Language.Instance.GetText("WAIT_FOR_TRANSACTION_TO_FINISH"));
                ShowConnectionProgressMenu(true);
            }
            else
            {
                buttonBuyPointsConnectionBack.gameObject.SetActive(true);
                buyPointsConnectionMessage.SetText(Language.Instance.GetText("YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS"));
                ShowBuyPointsMenu(false);
                ShowConnectionProgressMenu(true);
            }

        }
        else
        {
            if (OuyaSDK.isIAPInitComplete())
            {
                Debug.Log(string.Format("Purchase Identifier: {0}", productId));
                // The product id string is cast explicitly to OuyaSDK.Purchasable.
                OuyaSDK.requestPurchase((OuyaSDK.Purchasable)productId);
                buyPointsConnectionMessage.SetText(Language.Instance.GetText("WAIT_FOR_TRANSACTION_TO_FINISH"));
                ShowConnectionProgressMenu(true);
            }
            else
            {
                buttonBuyPointsConnectionBack.gameObject.SetActive(true);
                buyPointsConnectionMessage.SetText(Language.Instance.GetText("YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS"));
                ShowBuyPointsMenu(false);
                ShowConnectionProgressMenu(true);
            }
        }
    }

    /// <summary>
    /// Reads the saved PerkSlots count and clamps it to 0 to 5. A stored 6 therefore returns 5,
    /// while ShowPerkSelectionMenu compares the raw value with 6 to decide whether both lists are
    /// shown.
    /// </summary>
    public int PerksUnlocked()
    {
        int perksUnlocked = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>(PlayerType.CharacterType.PerkSlots.ToString(), 0);
        return Mathf.Clamp(perksUnlocked, 0, 5);
    }

    /// <summary>
    /// Selects which next-unlock layout ShowNextUnlockGroup fills: the small or the large
    /// after-death group, or the pause menu thumbnail.
    /// </summary>
    private enum NextCharacterUnlockThumb
    {
        afterDeathSmall,
        afterDeathLarge,
        pauseThumb,
    }

    /// <summary>
    /// Hides both after-death groups; the pause thumbnail is not touched.
    /// </summary>
    private void HideNextUnlockGroup()
    {
        nextUnlockText[0].transform.parent.gameObject.SetActive(false);
        nextUnlockText[1].transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Walks GConst.UNLOCK_ORDER from the end to find the furthest character whose muffin
    /// requirement totalMuffins already meets; the next entry in that order is the next one to
    /// unlock. Example: with requirements 0, 100 and 300 in unlock order and 150 muffins, the
    /// second entry is the last one met, the third is next, and the text shows 300 - 150 = 150
    /// muffins to go.
    /// </summary>
    private void ShowNextUnlockGroup(PauseMenuController.NextCharacterUnlockThumb nextCharacterUnlockThumb, int totalMuffins)
    {
        CharacterCard nextLockedChar = null;
        for (int index = GConst.UNLOCK_ORDER.Length - 1; index >= 0; index--)
        {
            if (totalMuffins >= characterUpgradeMenus[(int)GConst.UNLOCK_ORDER[index]].muffinsRequiredToUnlock)
            {
                if ((int)GConst.UNLOCK_ORDER[index + 1] < characterUpgradeMenus.Items.Count)
                {
                    nextLockedChar = characterUpgradeMenus[(int)GConst.UNLOCK_ORDER[index + 1]];
                }
                break;
            }
        }
        // When no requirement is met, the card at pool index 0 is used.
        if (nextLockedChar == null)
        {
            nextLockedChar = characterUpgradeMenus[0];
        }
        int thumbMuffinCount = nextLockedChar.muffinsRequiredToUnlock - totalMuffins;

        switch (nextCharacterUnlockThumb)
        {
            // Small after-death layout: it sets the thumbnail, the "next unlock" label and the
            // required text, shows this group and hides the large one.
            case NextCharacterUnlockThumb.afterDeathSmall:
                nextUnlockThumb[1].material.mainTexture = ResourceLoader.LoadCharacterTexture(nextLockedChar.playerType, true);
                nextUnlockText[1].SetText(Language.Instance.GetText("NEXT_UNLOCK") + " : ");
                GConst.SetRequiredText(textMeshRequiredSmall, textMeshUnlockCost, thumbMuffinCount);
                nextUnlockText[1].transform.parent.gameObject.SetActive(true);
                nextUnlockText[0].transform.parent.gameObject.SetActive(false);
                break;
            // Large after-death layout: it sets the thumbnail and the large required text, shows
            // this group and hides the small one.
            case NextCharacterUnlockThumb.afterDeathLarge:
                nextUnlockThumb[0].material.mainTexture = ResourceLoader.LoadCharacterTexture(nextLockedChar.playerType, true);
                GConst.SetRequiredTextLarge(nextUnlockText[0], textMeshRequiredLarge, thumbMuffinCount);
                nextUnlockText[0].transform.parent.gameObject.SetActive(true);
                nextUnlockText[1].transform.parent.gameObject.SetActive(false);
                break;
            // Pause layout: only the count and the thumbnail are set here; ShowNextUnlockProgress
            // decides whether the group is visible.
            case NextCharacterUnlockThumb.pauseThumb:
                pauseNextCharacterUnlockMuffinCount.SetText(thumbMuffinCount.ToString());
                pauseNextUnlockThumb.material.mainTexture = ResourceLoader.LoadCharacterTexture(nextLockedChar.playerType, true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reverses ShowPerkSelectionMenu. It notifies OnShowPauseMenu subscribers with false, hides
    /// the after-death group and the multiplayer back button, stops the high-score tween and stops
    /// the audio source so the looping XP sound ends.
    /// </summary>
    public void HidePerkSelectionMenu()
    {
        if (OnShowPauseMenu != null)
        {
            OnShowPauseMenu(false);
        }

        CheckSoundReactivation();
        groupAfterDeathMenu.SetActive(false); 
        Debug.Log("groupAfterDeathMenu set visible false");
        if (buttonBackToMainMenuFromMultiplayerGC)
        {
            buttonBackToMainMenuFromMultiplayerGC.gameObject.SetActive(false);
        }

        iTween.StopByName(textBelowXPBar.gameObject, "HighScoreTextAnimation");
        GetComponent<AudioSource>().Stop();//NOTE:to stop the xp progress bar sound

    }

    /// <summary>
    /// Moves the restart button between the centred and the corner layout. Example for the corner
    /// layout: a collider 4 units wide becomes 2 units wide at the corner transform's position and
    /// scale. The pixel rectangle is recomputed afterwards so touch input matches the new spot.
    /// </summary>
    public void SetRestartbuttonPosition(bool toCenterPosition)
    {
        BoxCollider b = buttonRestart.GetComponent<Collider>() as BoxCollider;
        if (toCenterPosition)
        {
            restartButtonInRightCorner = false;
            // The centred layout uses a different start prompt for each controller build; the OUYA
            // symbol is only shown when the language is English.
            if (GConst.OuyaBuild)
            {
                buttonRestart.buttonText.SetText("PRESS_U_TO_START");
                if (Language.Instance.CurrentLanguage == SystemLanguage.English)
                {
                    ouyaSymbolRestartU.SetActive(true);
                }
                else
                {
                    ouyaSymbolRestartU.SetActive(false);
                }
            }
            else if (GConst.GameStickBuild)
            {
                buttonRestart.buttonText.SetText("PRESS_X_TO_START");
            }
            else if (GConst.AmazonStreamingBox)
            {
                buttonRestart.buttonText.SetText("PRESS_A_TO_START");
            }
            else
            {
                buttonRestart.buttonText.SetText("TAP_HERE_TO_START");
            }
            b.size = restartButtonColliderSize;
            buttonRestart.transform.position = restartButtonInitPos;
            buttonRestart.transform.localScale = restartButtonInitScale;
            // Recomputed after the move; input would otherwise still test against the old
            // rectangle.
            buttonRestart.ComputeRectangleBoundaries();
        }
        else
        {
            restartButtonInRightCorner = true;
            buttonRestart.buttonText.SetText("TAP_HERE_TO_START_SP");
            buttonRestart.transform.position = restartButtonRightTransform.position;
            buttonRestart.transform.localScale = restartButtonRightTransform.localScale;
            Vector3 smallColliderSize = restartButtonColliderSize;
            smallColliderSize.x = smallColliderSize.x / 2;
            b.size = smallColliderSize;
            buttonRestart.ComputeRectangleBoundaries();
        }
    }

    /// <summary>
    /// Opens the after-death menu. It resets the restart button and XP bar, shows the next-unlock
    /// preview or the perk lists depending on how many perk slots are unlocked, selects the saved
    /// perks and opens the level-up guide when its conditions hold.
    /// </summary>
    public void ShowPerkSelectionMenu()
    {
        bool isMpOrFB = !(PrefsWriter.PlayMode == PlayMode.SinglePlayer) && PrefsWriter.PlayMode != PlayMode.NotSet;
        // Writes any pending PlayerPrefs changes to disk before the menu is used.
        PlayerPrefs.Save();
        int levelsUnlocked = 0;
        levelsUnlocked = PerksUnlocked();
        // Compares the raw PerkSlots value, not the clamped PerksUnlocked, with 6.
        bool allPerksUnlocked = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>(PlayerType.CharacterType.PerkSlots.ToString(), 0) == 6;
        if (OnShowPauseMenu != null)
        {
            OnShowPauseMenu(true);
        }

        if (!GConst.GameStickBuild && !GConst.OuyaBuild)
        {
            // On builds other than GameStick and OUYA, the restart button's polled key list is
            // replaced with an empty one.
            buttonRestart.pollForKeys = new List<KeyCode>();
        }

        ConditionalCompile.ToggleCursor(true);
        CheckSoundReactivation();
        if (buttonEveryPlayShareReplay)
        {
            buttonEveryPlayShareReplay.gameObject.SetActive(false);
        }
        groupAfterDeathMenu.SetActive(true);

        // With at least one perk slot and an adState of 2, Random.Range(0, 100) returns 0 to 99,
        // so the i < 30 branch runs for 30 of the 100 possible values.
        if(levelsUnlocked > 0 && PurchaseAndroid.adState == 2)
        {
            int i;
            i = UnityEngine.Random.Range(0,product5Points);
            if (i < 30)
            {
                PurchaseAndroid.getInstance().ShowCp();
            }
        }

        // When the shenqiAd flag is set and SingletonClass.isAD(1, 3) returns 1, the Android
        // activity's InstitialAd method is called through the JNI object.
        if(GConst.shenqiAd == true && SingletonClass.isAD(1,3) == 1)
        {
            SingletonClass.activity.Call("InstitialAd");
        }
        // The tween is stopped first so the scale reset is not overwritten by a running animation.
        iTween.StopByName(textBelowXPBar.gameObject, "HighScoreTextAnimation");
        textBelowXPBar.transform.localScale = textBelowXPBarInitialLocalScale;

        // The button always goes back to the centred layout here; other code can move it to the
        // corner afterwards.
        SetRestartbuttonPosition(true);

        XpProgressBar.gameObject.SetActive(true);
        multiplierText.gameObject.SetActive(false);
        AnimateLevelSelectIfNeeded();
        buttonLevelSelect.gameObject.SetActive(true);
        buttonLevelUpCharacters.gameObject.SetActive(true);
        // When points > 0, only the badge text is updated and its active state is left as it is;
        // with no points, the badge is hidden.
        int points = GamePlayController.Instance.PrefKeeper.LevelUpPoints;
        if (points > 0)
        {
            notificationBadgeText.SetText(points.ToString());
        }
        else
        {
            notificationBadge.gameObject.SetActive(false);
        }

        int muffins = GamePlayController.Instance.PrefKeeper.MuffinCount;
        if (levelsUnlocked == 0)//level 6 is unlocked at the same time as first perk
        {
            perkScrollList1.gameObject.SetActive(false);
            perkScrollList2.gameObject.SetActive(false);
            // GetBuyState(0, 1) equal to 1 hides the next-unlock preview, the same check
            // ShowNextUnlockProgress makes.
            int noads = ToolsFun.GetInstance().GetBuyState(0, 1);
            if (!AllCharactersHaveBeenUnlocked(muffins) && noads != 1)
            {
                ShowNextUnlockGroup(PauseMenuController.NextCharacterUnlockThumb.afterDeathLarge, muffins);
            }
            else
            {
                HideNextUnlockGroup();
            }
            textBelowXPBar.gameObject.SetActive(false);
        }
        else
        {
            int noads = ToolsFun.GetInstance().GetBuyState(0, 1);
            if (!AllCharactersHaveBeenUnlocked(muffins) && noads != 1)
            {
                ShowNextUnlockGroup(PauseMenuController.NextCharacterUnlockThumb.afterDeathSmall, muffins);
                textBelowXPBar.gameObject.SetActive(false);
            }
            else
            {
                HideNextUnlockGroup();
                textBelowXPBar.gameObject.SetActive(true);
                if (!allPerksUnlocked)
                {
                    textBelowXPBar.SetText("CHOOSE_YOUR_PERK");
                }
                else
                {
                    textBelowXPBar.SetText("CHOOSE_YOUR_PERKS");
                }
            }
            // Until all 6 slots are unlocked, a single list is centred at x = 0. With all 6, two
            // lists are shown, the first moved to x = -5.8 while keeping the y and z recorded in
            // Awake.
            if (!allPerksUnlocked)
            {
                Vector3 listPos = perkScrollList1.transform.localPosition;
                listPos.x = 0f;
                perkScrollList1.transform.localPosition = (listPos);
                perkScrollList1.gameObject.SetActive(true);
                perkScrollList2.gameObject.SetActive(false);
                AddPerksInList(levelsUnlocked, perkScrollList1);
            }
            else
            {
                Vector3 list1Pos = new Vector3(-5.8f, oldPerkSelectPoz.y, oldPerkSelectPoz.z);
                perkScrollList1.transform.localPosition = list1Pos;
                perkScrollList1.gameObject.SetActive(true);
                perkScrollList2.gameObject.SetActive(true);
                AddPerksInList(levelsUnlocked, perkScrollList1);
                AddPerksInList(levelsUnlocked, perkScrollList2);
            }
            // Runs after the lists are activated, because SetPerkListToSelectedPerk skips lists
            // that are not active in the hierarchy.
            SetPerkListToSelectedPerk();
        }
        // Steam builds show both lists at 70 percent scale.
        if (GConst.SteamBuild)
        {
            perkScrollList1.transform.localScale = Vector3.one * 0.7f;
            perkScrollList2.transform.localScale = Vector3.one * 0.7f;
        }

        GamePlayController.Instance.PrefKeeper.WriteAch2Prefs();
        // Gives the restart button controller focus when the menu opens.
        buttonRestart.Selected = true;

        // Same guide condition as OnButtonLevelUpCharactersPressed: guide state 1 and at least 20
        // SongBing.
        int showGuide = ToolsFun.GetInstance().GetGuideLifeState();
        int songBing = ToolsFun.GetInstance().GetSongBing();
        if (showGuide == 1 && songBing >= 20)
        {
            ShowLevelUpGuide();
        }

        int songbingValue = ToolsFun.GetInstance().GetSongBing();
        PurchaseAndroid.getInstance().SendEevent(24,"" + songbingValue, "", "");
    }


	/// <summary>
	/// Shows the level-up guide and hides both perk lists, recording in m_beforeList1Visible and
	/// m_beforeList2Visible whether each one was visible so BackFromGuide can restore it.
	/// </summary>
	public void ShowLevelUpGuide()
	{
		m_levelUpGudieObj.SetActive(true);

		if(perkScrollList1.gameObject.activeInHierarchy)
		{
			m_beforeList1Visible = true;

			perkScrollList1.gameObject.SetActive(false);
		}
		else
		{
			m_beforeList1Visible = false;
		}

		if(perkScrollList2.gameObject.activeInHierarchy)
		{
			m_beforeList2Visible = true;
			perkScrollList2.gameObject.SetActive(false);
		}
		else
		{
			m_beforeList2Visible = false;
		}

	}

	/// <summary>
	/// Hides the guide and restores the lists from the saved flags. Called before ShowLevelUpGuide
	/// has ever run, both flags are still false and both lists end up hidden.
	/// </summary>
	public void BackFromGuide()
	{
		m_levelUpGudieObj.SetActive(false);

		perkScrollList1.gameObject.SetActive(m_beforeList1Visible);

		perkScrollList2.gameObject.SetActive(m_beforeList2Visible);
	}
	
	/// <summary>
	/// Written only by ShowLevelUpGuide and read only by BackFromGuide.
	/// </summary>
	private bool m_beforeList1Visible;
	private bool m_beforeList2Visible;

	/// <summary>
	/// Only activates the second guide object; the perk lists are left alone.
	/// </summary>
	public void ShowLifeUpGuide()
	{
		m_levelUpGudieObj1.SetActive(true);
	}

    /// <summary>
    /// Whatever enabled is, BackFromGuide then deactivates m_levelUpGudieObj again and restores the
    /// lists, so only m_levelUpGudieObj1 keeps the requested state.
    /// </summary>
    public void SetGuideObjectState(bool enabled)
    {
        m_levelUpGudieObj1.SetActive(enabled);
        m_levelUpGudieObj.SetActive(enabled);
        BackFromGuide();
    }

	/// <summary>
	/// True only while m_levelUpGudieObj1 is active in the hierarchy and the stored guide state is
	/// 1; the buy-points and back-from-level-up handlers do nothing while it is true.
	/// </summary>
	public bool IsGuideState()
	{
		int showGuide = ToolsFun.GetInstance().GetGuideLifeState();
		bool enabled = false;
		if (showGuide == 1)
		{
			enabled = true;
		}

		return (m_levelUpGudieObj1.activeInHierarchy && enabled);
	}

    public GameObject m_levelUpGudieObj1;
	public GameObject m_redIcon;

    /// <summary>
    /// Runs once per pending reactivation: it clears GamePlayController.WaitingSoundReactivation
    /// and then restarts the gameplay music fade and the sound effects, each only if its saved
    /// setting is on.
    /// </summary>
    private static void CheckSoundReactivation()
    {
        if (GamePlayController.Instance.WaitingSoundReactivation)
        {
            GamePlayController.Instance.WaitingSoundReactivation = false;

            if (PrefsWriter.GetValue<bool>("MusicOn", true))
            {
                GamePlayController.Instance.musicManager.StopCoroutine("FadeGameplayMusic");
                GamePlayController.Instance.musicManager.StartCoroutine("FadeGameplayMusic", false);
            }
            if (PrefsWriter.GetValue<bool>("SoundOn", true))
            {
                AudioUtils.SfxOn = true;
            }

        }
    }

    /// <summary>
    /// All characters count as unlocked once totalMuffins reaches the requirement of the last entry
    /// in GConst.UNLOCK_ORDER.
    /// </summary>
    private bool AllCharactersHaveBeenUnlocked(int totalMuffins)
    {
        int upgradeLength = GConst.UNLOCK_ORDER.Length;
        return totalMuffins >= characterUpgradeMenus[(int)GConst.UNLOCK_ORDER[upgradeLength - 1]].muffinsRequiredToUnlock;
    }

    /// <summary>
    /// Starts the pulsing animation only for a SinglePlayer handler whose AnimateLevelSelectButton
    /// flag is set.
    /// </summary>
    private void AnimateLevelSelectIfNeeded()
    {
        if (GamePlayController.Instance.eventsHandler is SinglePlayer)
        {
            SinglePlayer sp = (SinglePlayer)GamePlayController.Instance.eventsHandler;
            if (sp.AnimateLevelSelectButton)
            {
                StartCoroutine("LevelSelectAnimate");
            }
        }
    }

    /// <summary>
    /// Pulses the level-select button once per second for as long as the after-death group is
    /// active, and ends by itself when the group is hidden.
    /// </summary>
    private IEnumerator LevelSelectAnimate()
    {
        while (groupAfterDeathMenu.activeInHierarchy)
        {
            iTweenExtensions.PunchScale(buttonLevelSelect.gameObject, Vector3.one * 0.2f, 1, 1.0f);
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Same pulse loop for the level-up button, but it waits one second before the first pulse; it
    /// is started from outside this class.
    /// </summary>
    public IEnumerator LvlUpCharactersAnimate()
    {
        yield return new WaitForSeconds(1f);
        while (groupAfterDeathMenu.activeInHierarchy)
        {
            iTweenExtensions.PunchScale(buttonLevelUpCharacters.gameObject, Vector3.one * 0.2f, 1, 1f);
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Adds only the missing items, so repeated calls do not duplicate them. Example with 2 perks
    /// and an empty list: PERK_NAME_0 is added, then the loop runs for i = 0 and 1 and adds
    /// PERK_NAME_1 and PERK_NAME_2. A second call with 2 starts at i = 2 and adds nothing.
    /// </summary>
    private void AddPerksInList(int perksUnlocked, UIScrollList scrollList)
    {
        if (perksUnlocked > 0 && scrollList.Count == 0)
        {
            scrollList.CreateItem(scrollListItemPrefab, 0, Language.Instance.GetText("PERK_NAME_0"), thumbsPerks[0]);
        }
        for (int i = scrollList.Count - 1; i < perksUnlocked; i++)
        {
            scrollList.CreateItem(scrollListItemPrefab, i, Language.Instance.GetText("PERK_NAME_" + (i + 1)), thumbsPerks[(i + 1)]);
        }
    }

    /// <summary>
    /// Saves this run's muffins: a new per-level best (except in local co-op), the running total,
    /// and the SongBing count, which can be multiplied. It returns true only when a new best was
    /// stored.
    /// </summary>
    public bool MuffinCountSet(int muffinsGathered)
    {
        bool returnValue = false;
        string highscoreString = "LevelHighScore_" + GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].sceneName;
        int previousScore = GamePlayController.Instance.PrefKeeper.LevelHighScore;
        // Only a strictly higher score counts; the best is written to both the pref and the cached
        // LevelHighScore, and it is also checked for achievements and posted to the leaderboard.
        if (previousScore < muffinsGathered && PrefsWriter.PlayMode != PlayMode.MultiplayerCOOPLocal)
        {
            returnValue = true;
            GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>(highscoreString, muffinsGathered);
            GamePlayController.Instance.PrefKeeper.LevelHighScore = muffinsGathered;
            AchievementManager.AchLevelHighscoreCheck(GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, muffinsGathered);
            PostLeaderBoardHighScore(muffinsGathered);
        }
        // The total grows by the plain muffin count before any SongBing buff is applied.
        int prevtot = GamePlayController.Instance.PrefKeeper.MuffinCount;
        int totalMuffins = prevtot + muffinsGathered;
        GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("TOTAL_COUNT", totalMuffins);
        GamePlayController.Instance.PrefKeeper.MuffinCount = totalMuffins;

        // A buff value of 1 doubles and 2 triples the amount added to SongBing. Example: 40
        // muffins with buff 1 adds 40 to the total but 80 to SongBing.
        int songBingNum = ToolsFun.GetInstance().GetSongBing();
        int val = ToolsFun.GetInstance().GetSongBingBuff();
        if (val == 1)
        {
            muffinsGathered = 2 * muffinsGathered;
        }
        else if (val == 2)
        {
            muffinsGathered = 3 * muffinsGathered;
        }

        int finalSongBing = songBingNum + muffinsGathered;
        ToolsFun.GetInstance().SetSongBing(finalSongBing);

        return returnValue;
    }

    /// <summary>
    /// Posts to the leaderboard of the loaded level, marked as online co-op when that mode is
    /// active; a level that is not in the switch posts nothing.
    /// </summary>
    private void PostLeaderBoardHighScore(int muffinsGathered)
    {
        bool mpOnline = PrefsWriter.PlayMode == PlayMode.MultiplayerCOOPOnline;
        switch (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED)
        {
            case (int)GConst.Level.Level_Bridge:
                Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelBridge, muffinsGathered, mpOnline);
                break;
            case (int)GConst.Level.Level_Forest:
                Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelForest, muffinsGathered, mpOnline);
                break;
            case (int)GConst.Level.Level_Graveyard:
                Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelGraveyard, muffinsGathered, mpOnline);
                break;
            case (int)GConst.Level.Level_Windmill:
                Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelWindMill, muffinsGathered, mpOnline);
                break;
            case (int)GConst.Level.Level_Castle:
                Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelCastle, muffinsGathered, mpOnline);
                break;
            case (int)GConst.Level.Level_GhostTown:
                Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelGhostTown, muffinsGathered, mpOnline);
                break;
            case (int)GConst.Level.Level_LavaPit:
                Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelLavaPit, muffinsGathered, mpOnline);
                break;
            case (int)GConst.Level.Level_Christmas:
                Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelChristmas, muffinsGathered, mpOnline);
                break;
            case (int)GConst.Level.Level_Beanstalk:
                Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelBeanstalk, muffinsGathered, mpOnline);
                break;

        }
    }

    /// <summary>
    /// End-of-run XP path. The adjusted XP is saved at once through UpdatePointsAndStuff, and the
    /// bar then replays the gain from the old level and XP. Afterwards every level whose
    /// player-level requirement is now met is unlocked and announced with a popup. The difficulty,
    /// prestige and multiplayer arithmetic matches SaveCurrentXpandHighscore.
    /// </summary>
    public void XpSet(int gatheredXP)
    {
        int currentPlayerLevel = GamePlayController.Instance.PrefKeeper.PlayerLevel;
        int XPbaseToDisplay = 0;
        int XPeffectiveToSave = 0;
        if (GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier < 1)
        {
            XPbaseToDisplay = Mathf.CeilToInt(gatheredXP * GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier);
            XPeffectiveToSave = XPbaseToDisplay;
        }
        else
        {
            XPbaseToDisplay = gatheredXP;
            XPeffectiveToSave = Mathf.CeilToInt(XPbaseToDisplay * GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier);
        }
        if (GamePlayController.Instance.playerController.PrestigeModeLevel > 0)
        {
            XPeffectiveToSave += Mathf.CeilToInt(gatheredXP * GConst.PRESTIGE_MODE_MULTIPLIER[GamePlayController.Instance.playerController.PrestigeModeLevel - 1] - gatheredXP);
        }
        if (GamePlayController.Handler is MultiPlayerGC || GamePlayController.Handler is MultiplayerSTEAM)
        {
            XPeffectiveToSave += Mathf.CeilToInt(gatheredXP * 1.2f - gatheredXP);
        }

        int xpFromPrefs = GamePlayController.Instance.PrefKeeper.XP;

        // In demo character mode, from player level 20 nothing is saved; the bar is drawn full and
        // the label reads as the maximum level.
        if (!GConst.DemoModeCharacters || currentPlayerLevel < 20)
        {
            UpdatePointsAndStuff(currentPlayerLevel, XPeffectiveToSave + xpFromPrefs);
            // The saved values already include the gain, so the coroutine gets the pre-gain level
            // and XP and only animates toward what was stored.
            StartCoroutine(UpdateXPBarWithMultipliers(currentPlayerLevel, XPbaseToDisplay, xpFromPrefs));
        }
        else
        {
            XpProgressBar.SetValues(0, DifficultyManager.PlayerLevelUpAt(currentPlayerLevel), DifficultyManager.PlayerLevelUpAt(currentPlayerLevel));
            playerLevelText.SetText(Language.Instance.GetText("MAX") + " " + Language.Instance.GetText("PLAYER_LEVEL"));
        }

        // Checks level indices from 2 up to the last; each level that is still locked and whose
        // required player level is now reached gets unlocked.
        for (int i = 2; i < GConst.levelInfo.Count; i++)
        {
            string key = "LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName;
            if (!GamePlayController.Instance.PrefKeeper.GetLevelUnlock(key) && GamePlayController.Instance.PrefKeeper.PlayerLevel >= DifficultyManager.PlayerLevelRequierdToUnlockLevel(i))
            {
                StartCoroutine("LevelSelectAnimate");
                // The unlock is written to both the pref and PrefKeeper's unlock table, and then
                // reported to the handler's remote level status.
                GamePlayController.Instance.PrefKeeper.SetValueCSPM<bool>(key, true);
                GamePlayController.Instance.PrefKeeper.SetLevelUnlock(key, true);
                GamePlayController.Handler.OnUpdateRemoteLevelStatus(key, 1);

                PurchaseAndroid.getInstance().SendEevent(i + 2,"","","");
                int onindex = ToolsFun.GetInstance().GetCurLevelIndex();
                PurchaseAndroid.getInstance().SetLevelState(1,"level" + onindex);

                Texture nextLevelThumb = GamePlayController.Instance.levelThumbsMaterials[i - 3].GetTexture("_MainTex");
                string message = Language.Instance.GetText(GConst.levelInfo[(GConst.Level)i].levelNameKey) + Language.Instance.GetText("LEVEL_UNLOCKED");
                if (GamePlayController.Instance.eventsHandler is SinglePlayer)
                {
                    SinglePlayer sp = (SinglePlayer)GamePlayController.Instance.eventsHandler;
                    // The level-select pulse is turned on for the next visit, except in
                    // UseChineseLmMob builds.
                    if (!GConst.UseChineseLmMob)
                    {
                        sp.AnimateLevelSelectButton = true;
                    }
                    // In tutorial mode the popup offers a button to visit the forest level;
                    // otherwise a plain level-unlocked popup is queued.
                    if (sp.TutorialMode)
                    {
                        GamePlayController.Instance.popUpSystem.AddLevelUnlockWithButtonsMessage(nextLevelThumb, i, Language.Instance.GetText("TUTORIAL_FOREST_UNLOCKED_POPUP"), message,
                                new EventHandler(sp.OnVisitLevelForestClicked),
                                new EventHandler(OnPopUpHideOnClickClicked),
                                 GamePlayController.Instance.popUpSystem.popupWithThumbAndConfirmButtons,
                                 GamePlayController.Instance.popUpSystem.soundUnlock);
                    }
                    else
                    {
                        GamePlayController.Instance.popUpSystem.AddLevelUnlockedMessage(nextLevelThumb, i, message,
                                new EventHandler(OnPopUpHideOnClickClicked),
                                 GamePlayController.Instance.popUpSystem.popupLevelUnlocked,
                                 GamePlayController.Instance.popUpSystem.soundUnlock);
                    }
                    GamePlayController.Instance.PrefKeeper.SetValueCS<bool>("noob at device", false);
                }
                else
                {
                    GamePlayController.Instance.popUpSystem.AddLevelUnlockedMessage(nextLevelThumb, i, message,
                                new EventHandler(OnPopUpHideOnClickClicked),
                                 GamePlayController.Instance.popUpSystem.popupLevelUnlocked,
                                 GamePlayController.Instance.popUpSystem.soundUnlock);
                }
            }
        }
        // Runs after saving and queuing the popups: the run's points are reset, all queued popups
        // are shown and the red dot is refreshed.
        GamePlayController.Handler.ResetPlayerPoints();
        GamePlayController.Instance.popUpSystem.ShowAllMessages();

        CheckRedDotState();
    }

    ////////// POPUPS

    public void OnPopUpHideOnClickClicked(object sender, System.EventArgs args)
    {
        GamePlayController.Instance.popUpSystem.HidePopUpMessage();
    }

    /// <summary>
    /// Shows or hides the red notification dot on the level-up button.
    /// </summary>
    public void ShowRedIcon(bool enaable)
    {
        m_redIcon.SetActive(enaable);
    }

    public void OnNewCharacterUnlockedAnyButtonPressed(object sender, System.EventArgs ea)
    {
    }

    /// <summary>
    /// Plays the XP gain in up to four stages: the base amount, the difficulty bonus, the prestige
    /// bonus and the online bonus. Each stage waits for UpdateXPBar before the next one starts, and
    /// UpdateXPBar carries the shown level and XP forward. At the end it tells the handler the
    /// level that is shown.
    /// </summary>
    private IEnumerator UpdateXPBarWithMultipliers(int playerlevel, int xpGathered, int xpFromPrefs)
    {
        // Waits until the bar is visible, because UpdateXPBar does nothing on an inactive bar.
        while (!XpProgressBar.gameObject.activeInHierarchy)
        {
            yield return null;
        }
        displayPlayerLevel = playerlevel;
        displayXpFromPrefs = xpFromPrefs;
        // The bar starts at the stored XP for the pre-gain level.
        XpProgressBar.SetValues(0, DifficultyManager.PlayerLevelUpAt(playerlevel), xpFromPrefs);

        playerLevelText.SetText(string.Format(Language.Instance.GetText("LEVEL_CHARACTER"), playerlevel.ToString()));

        
        // With no base XP, no stage plays and OnFinishedUpdatingXPBar is not called.
        if (xpGathered > 0)
        {
            AnimateMultiplierMessage(xpGathered, "+" + xpGathered);
            AudioUtils.PlayClipAtPoint(xpMultiplierSound, transform.position);
            AudioUtils.PlayLoopingSound(GetComponent<AudioSource>(), xpLoopSound);
            yield return StartCoroutine(UpdateXPBar(displayPlayerLevel, xpGathered));
            AudioUtils.StopLoopingSound(GetComponent<AudioSource>(), xpLoopSound);
            StopAnimateMultiplierMessage();
            if (!(GamePlayController.Handler is SinglePlayer))
            {
                playerLevelText.gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(0.5f);
            // Difficulty stage: with 40 XP and a multiplier of 1.5, this adds ceil(60 - 40) = 20
            // and the message reads +50. A multiplier of 1 or less makes multiplierXp zero or
            // negative, and the stage is skipped.
            int multiplierXp = Mathf.CeilToInt(xpGathered * GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier - xpGathered);
            int percent = Mathf.RoundToInt((GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier - 1) * 100);
            if (multiplierXp > 0 && XpProgressBar.gameObject.activeInHierarchy)
            {
                AudioUtils.PlayClipAtPoint(xpMultiplierSound, transform.position);
                AnimateMultiplierMessage(multiplierXp, "+" + percent + Language.Instance.GetText("XP_BAR_MSG_LEVEL"));
                AudioUtils.PlayLoopingSound(GetComponent<AudioSource>(), xpLoopSound);
                yield return StartCoroutine(UpdateXPBar(displayPlayerLevel, multiplierXp));
                AudioUtils.StopLoopingSound(GetComponent<AudioSource>(), xpLoopSound);
                StopAnimateMultiplierMessage();
                yield return new WaitForSeconds(.1f);
            }
            // Prestige stage: the extra is the gathered XP times (multiplier - 1), rounded up, and
            // is shown as a percentage next to the handler's prestige title.
            if (GamePlayController.Instance.playerController.PrestigeModeLevel > 0)
            {
                int prestigeXp = Mathf.CeilToInt(xpGathered * GConst.PRESTIGE_MODE_MULTIPLIER[GamePlayController.Instance.playerController.PrestigeModeLevel - 1] - xpGathered);
                percent = Mathf.RoundToInt((GConst.PRESTIGE_MODE_MULTIPLIER[GamePlayController.Instance.playerController.PrestigeModeLevel - 1] - 1) * 100);
                if (prestigeXp > 0 && XpProgressBar.gameObject.activeInHierarchy)
                {
                    AudioUtils.PlayClipAtPoint(xpMultiplierSound, transform.position);
                    AnimateMultiplierMessage(prestigeXp, "+" + percent + "% " + GamePlayController.Handler.CurrentPrestigeModeTitle() + " " + Language.Instance.GetText("MULTIPLIER"));
                    AudioUtils.PlayLoopingSound(GetComponent<AudioSource>(), xpLoopSound);
                    yield return StartCoroutine(UpdateXPBar(displayPlayerLevel, prestigeXp));
                    AudioUtils.StopLoopingSound(GetComponent<AudioSource>(), xpLoopSound);
                    StopAnimateMultiplierMessage();
                    yield return new WaitForSeconds(.1f);
                }
            }
            // Online stage: every handler other than SinglePlayer gets a +20 percent stage, and
            // the level label is shown again afterwards.
            if (!(GamePlayController.Handler is SinglePlayer))
            {
                int onlineXp = Mathf.CeilToInt(xpGathered * 1.2f- xpGathered);
                percent = Mathf.RoundToInt((1.2f - 1) * 100);
                if (onlineXp > 0 && XpProgressBar.gameObject.activeInHierarchy)
                {
                    AudioUtils.PlayClipAtPoint(xpMultiplierSound, transform.position);
                    AnimateMultiplierMessage(onlineXp, "+" + percent + Language.Instance.GetText("XP_BAR_MSG_ONLINE"));
                    AudioUtils.PlayLoopingSound(GetComponent<AudioSource>(), xpLoopSound);
                    yield return StartCoroutine(UpdateXPBar(displayPlayerLevel, onlineXp));
                    AudioUtils.StopLoopingSound(GetComponent<AudioSource>(), xpLoopSound);
                    StopAnimateMultiplierMessage();
                    yield return new WaitForSeconds(.1f);
                }
                playerLevelText.gameObject.SetActive(true);
            }
            GamePlayController.Handler.OnFinishedUpdatingXPBar(this, displayPlayerLevel);
        }
    }


    /// <summary>
    /// Shows the message and slides it 1 unit left over 2 seconds under the tween name that
    /// StopAnimateMultiplierMessage stops.
    /// </summary>
    public void AnimateMultiplierMessage(int multiplierXp, string message)
    {
        multiplierText.SetText(message);
        multiplierText.gameObject.SetActive(true);
        iTweenExtensions.MoveBy(multiplierText.gameObject, new Vector3(-1, 0, 0), 2.0f, 0, "MultiTextMoveByAnime");
    }

    /// <summary>
    /// Stops the slide, hides the text and puts it back at the position recorded in Awake, ready
    /// for the next stage.
    /// </summary>
    public void StopAnimateMultiplierMessage()
    {
        iTween.StopByName(multiplierText.gameObject, "MultiTextMoveByAnime");
        multiplierText.gameObject.SetActive(false);
        multiplierText.transform.position = multiplierTextPoz;
    }

    /// <summary>
    /// Animates xpGathered on top of displayXpFromPrefs. If the sum stays below the current level's
    /// threshold, the bar fades once to the sum; otherwise the level-up loop runs. Either way, the
    /// shown level and XP then move forward for the next stage.
    /// </summary>
    public IEnumerator UpdateXPBar(int currentPlayerLevel, int xpGathered)
    {
        // The bar's fill speed is set to the amount being added.
        XpProgressBar.RelativeSpeed = xpGathered;
        if (XpProgressBar.gameObject.activeInHierarchy)
        {
            if ((xpGathered + displayXpFromPrefs) < DifficultyManager.PlayerLevelUpAt(currentPlayerLevel))
            {
                XpProgressBar.StopCoroutine("SetBarToValueFade");
                yield return XpProgressBar.StartCoroutine("SetBarToValueFade", (float)(xpGathered + displayXpFromPrefs));
            }
            else
            {
                yield return StartCoroutine(OnPlayerLevelChangedXpUpdate((xpGathered + displayXpFromPrefs), currentPlayerLevel));
            }
            // Carries the shown level and remainder forward to the next stage even after a
            // level-up.
            UpdateDisplayPointsAndStuffAfterXpBar(currentPlayerLevel, xpGathered + displayXpFromPrefs);
        }
        Debug.Log("mark 8!!!!!!!!!");
        RefreshPointsText();
    }

    /// <summary>
    /// Repeats the level arithmetic of UpdatePointsAndStuff on the shown values only. Example:
    /// level 4 with a threshold of 100, level 5 with 120, and 250 XP give level 6 with 30 left. At
    /// level 350 with the threshold reached, nothing changes.
    /// </summary>
    private void UpdateDisplayPointsAndStuffAfterXpBar(int currentPlayerLevel, int currentDisplayXP)
    {
        if (currentPlayerLevel == 350 && currentDisplayXP >= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel))
        {
            return;
        }
        while (currentDisplayXP >= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel))
        {
            currentDisplayXP -= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel);
            currentPlayerLevel++;
        }
        displayPlayerLevel = currentPlayerLevel;
        displayXpFromPrefs = currentDisplayXP;
    }

    /// <summary>
    /// For each threshold crossed: fill the bar to the threshold, subtract it, go up one level,
    /// play the level-up punch, reset the bar for the new level, update the badge and start filling
    /// toward the remainder. At level 350 the bar fills once and the loop stops.
    /// </summary>
    private IEnumerator OnPlayerLevelChangedXpUpdate(int xp, int pLevel)
    {
        while (xp >= DifficultyManager.PlayerLevelUpAt(pLevel) && XpProgressBar.gameObject.activeInHierarchy)
        {
            if (pLevel == 350)
            {
                yield return XpProgressBar.StartCoroutine("SetBarToValueFade", (float)DifficultyManager.PlayerLevelUpAt(pLevel));
                break;
            }
            XpProgressBar.changing = true;
            XpProgressBar.StopCoroutine("SetBarToValueFade");
            yield return XpProgressBar.StartCoroutine("SetBarToValueFade", (float)DifficultyManager.PlayerLevelUpAt(pLevel));
            xp -= DifficultyManager.PlayerLevelUpAt(pLevel);
            pLevel++;
            XpBarLevelUpAnimation(pLevel);
            XpProgressBar.SetValues(0, DifficultyManager.PlayerLevelUpAt(pLevel), 0);
            NotificationBadgeAnimation(GamePlayController.Instance.PrefKeeper.LevelUpPoints.ToString());
            XpProgressBar.StopCoroutine("SetBarToValueFade");
            // This fade is not waited on; the loop condition is checked again straight away, and
            // the next pass stops this fade before starting its own.
            XpProgressBar.StartCoroutine("SetBarToValueFade", (float)xp);
        }
    }

    /// <summary>
    /// Turns currentXP into levels. Each threshold crossed subtracts PlayerLevelUpAt for that
    /// level, adds one level and one level-up point, and sends an event. Example: level 4
    /// (threshold 100), level 5 (threshold 120) and 250 XP give level 6, 30 XP and 2 more points.
    /// Level, XP and points are then written to the prefs and to the PrefKeeper cache.
    /// </summary>
    public void UpdatePointsAndStuff(int currentPlayerLevel, int currentXP)
    {
        int pope = GamePlayController.Instance.PrefKeeper.LevelUpPoints;
        if (GamePlayController.Instance.eventsHandler is SinglePlayer)
        {
            SinglePlayer sp = (SinglePlayer)GamePlayController.Instance.eventsHandler;
            // In tutorial mode, tutorial message 5 is shown when the XP reaches at least one
            // level-up.
            if (sp.TutorialMode && currentXP >= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel))
            {
                sp.CheckAndShowTutorialMessage(5);
            }
        }

        while (currentXP >= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel))
        {
            // At level 350 or above, the XP is pinned to that level's threshold and no further
            // points are added.
            if (currentPlayerLevel >= 350)
            {
                currentXP = DifficultyManager.PlayerLevelUpAt(currentPlayerLevel);
                break;
            }
            pope++;
            currentXP -= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel);
            // Clamped so the level can never go past 350.
            currentPlayerLevel = Mathf.Clamp(currentPlayerLevel + 1, 0, 350);
            PurchaseAndroid.getInstance().SendEevent(26, "HeroLevel" + currentPlayerLevel, "", "");
        }
        GamePlayController.Instance.PrefKeeper.SetValueCS<int>("L.U.P.", pope);
        GamePlayController.Instance.PrefKeeper.LevelUpPoints = pope;
        GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("PLAYER_LEVEL", currentPlayerLevel);
        GamePlayController.Instance.PrefKeeper.PlayerLevel = currentPlayerLevel;
        GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("XP", currentXP);
        GamePlayController.Instance.PrefKeeper.XP = currentXP;

        AchievementManager.AchPlayerLvlNrCheck(currentPlayerLevel);
    }

    /// <summary>
    /// Shows the queued popups half a second later instead of straight away.
    /// </summary>
    private IEnumerator DelayedShowUnlockMessage()
    {
        yield return new WaitForSeconds(0.5f);
        GamePlayController.Instance.popUpSystem.ShowAllMessages();
    }

    /// <summary>
    /// Punches the bar frame and the level label; from level 350 on, the label reads as the maximum
    /// level.
    /// </summary>
    private void XpBarLevelUpAnimation(int newPlayerLevel)
    {
        iTweenExtensions.PunchScale(XpProgressBarFrame, Vector3.one * 0.18f, 1, 0);
        if (newPlayerLevel >= 350)
        {
            playerLevelText.SetText(Language.Instance.GetText("MAX") + " " + Language.Instance.GetText("LEVEL"));//"Max level reached"
        }
        else
        {
            playerLevelText.SetText(string.Format(Language.Instance.GetText("LEVEL_CHARACTER"), newPlayerLevel.ToString()));//"Reached level "
        }
        iTweenExtensions.PunchScale(playerLevelText.gameObject, Vector3.one * 0.18f, 1, 1);
    }

    /// <summary>
    /// Shows the badge, punches it and sets it to the new point count.
    /// </summary>
    private void NotificationBadgeAnimation(string lupPoints)
    {
        notificationBadge.gameObject.SetActive(true);
        iTweenExtensions.PunchScale(notificationBadge.gameObject, Vector3.one * 0.18f, 1, 0);
        notificationBadgeText.SetText(lupPoints);
    }

    /// <summary>
    /// Treats the "L.U.P." pref as the true value: it copies it into LevelUpPoints, writes it back,
    /// and refreshes the point and SongBing labels.
    /// </summary>
    public void RefreshPointsText()
    {
        Debug.Log("I'm refresh @@@!!!!!i'm new!!!!!!!");
        int pope = PrefsWriter.GetValueCS<int>("L.U.P.", 0);
        GamePlayController.Instance.PrefKeeper.LevelUpPoints = pope;
        GamePlayController.Instance.PrefKeeper.SetValueCS<int>("L.U.P.", pope);
        
        pointsText.SetText(Language.Instance.GetText("POINTS") + ": \n" + pope);
        // The older pointsText is filled but kept hidden; m_newPontText shows the plain number.
        pointsText.gameObject.SetActive(false);
        m_newPontText.SetText("" + pope);
        int songBing = ToolsFun.GetInstance().GetSongBing();
        m_songbingText.SetText("" + songBing);
        // Counts above 999 are shown as "999+".
        if (songBing > 999)
        {
            m_songbingText.SetText("999+");
        }
    }

    /// <summary>
    /// Shows or hides the buy-all-characters popup. The popup is created on first show and reused
    /// afterwards, and the character cards behind it are disabled while it is up. On ChinaMobile
    /// builds, showing it goes straight back from the level-up menu instead.
    /// </summary>
    public void ShowBuyMoreCharactersPopUp(bool value)
    {
		// The market is initialised on every call for non-third-party builds and for UseAmazonIAP
		// builds, whether the popup is being shown or hidden.
		if(!GConst.Use3rdPartyAppStores || GConst.UseAmazonIAP )
		{
			MainMenuView.InitMarketWithProducts();
		}

        if (!GConst.ChinaMobile)
        {
            // Cards in the background are enabled again when value is false.
            GamePlayController.Instance.SetEnableCharCardsInBackground(!value, null);
        }

        if (value)
        {
            if (GConst.ChinaMobile)
            {
                OnButtonBackFromLvlUpCharactersPressed(this, System.EventArgs.Empty);
			}
			else
			{
				if (popupBuyAllCharacters)
				{
					popupBuyAllCharacters.gameObject.SetActive(true);
				}
				else
				{
					if (GConst.OuyaBuild)
					{
						popupBuyAllCharacters = Instantiate<PopUpScreenshotsLevels>(popupBuyAllCharactersPrefabOuya);
						if (moreCharactersOuyaProduct != null)
						{
							// The price is shown in dollars, priceInCents divided by 100f, for
							// example 299 gives $2.99.
							popupBuyAllCharacters.buttonUnlockAllLevels.buttonText.SetText(Language.Instance.GetText("UNLOCK") + "\n$" + moreCharactersOuyaProduct.priceInCents / 100f);
						}
                    }
                    else
                    {
                        popupBuyAllCharacters = Instantiate<PopUpScreenshotsLevels>(popupBuyAllCharactersPrefab);
                    }
                    
                    MonoBehaviourExtensions.AddNewTextMeshesToLanguageUpdates(popupBuyAllCharacters.gameObject);
                    if (GConst.UseAmazonIAP)
                    {
                        // In UseAmazonIAP builds the full-version button only closes the popup,
                        // just like the dismiss button.
                        popupBuyAllCharacters.buttonGetFullVersion.clicked += OnButtonBuyLaterPressed;
                    }
                    else
                    {
                        popupBuyAllCharacters.buttonGetFullVersion.clicked += OnButtonBuyFullGamePressed;
                    }
                    popupBuyAllCharacters.buttonDismissPopup.clicked += OnButtonBuyLaterPressed;
                    if (popupBuyAllCharacters.buttonUnlockAllLevels)
                    {
                        popupBuyAllCharacters.buttonUnlockAllLevels.clicked += OnButtonBuyOtherCharactersPressed;
                    }
                    if (popupBuyAllCharacters.buttonGetFullVersion && popupBuyAllCharacters.buttonUnlockAllLevels)
                    {
                        // GConst.PrepForKorean receives the parents of the two buttons together
                        // with a fixed offset.
                        GConst.PrepForKorean(popupBuyAllCharacters.buttonGetFullVersion.transform.parent, popupBuyAllCharacters.buttonUnlockAllLevels.transform.parent.gameObject, -1.023897f);
                    }
                }
                // The back button stays disabled while the popup is up; the buy, full-game and
                // later handlers enable it again.
                buttonBackFromLvlUpCharacters.enabled = false;
                if (popupBuyAllCharacters.buttonUnlockAllLevels)
                {
                    popupBuyAllCharacters.buyLevelsText.SetText(textUnlockAllCharactersPrice);
                }
            }
        }
        else if (popupBuyAllCharacters)
        {
            popupBuyAllCharacters.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Sets the unlock label from the all-characters product's price and updates the popup at once
    /// if it already exists; otherwise the label is used when the popup is next shown.
    /// </summary>
    private void PopulateDemoPopUpPricesOuya(List<OuyaSDK.Product> productList)
    {
        foreach (OuyaSDK.Product p in productList)
        {
            if (p.identifier == "com.zenvavo.muffinknightfree.allcharacters")
            {
                textUnlockAllCharactersPrice = Language.Instance.GetText("UNLOCK") + "\n" + p.priceInCents / 100 + " USD";
                if (popupBuyAllCharacters != null)
                {
                    popupBuyAllCharacters.buyLevelsText.SetText(textUnlockAllCharactersPrice);
                }
            }
        }
    }

    /// <summary>
    /// Keeps a copy of the returned products. A MORE_LEVELS request only hides the connection
    /// panel; any other request caches the all-characters product and refreshes the price label.
    /// </summary>
    public void OuyaGetProductsOnSuccess(List<OuyaSDK.Product> products)
    {
        ouya_products = new List<OuyaSDK.Product>(products);

        if (ouyaRequestType == OuyaRequestType.MORE_LEVELS)
        {
            ShowConnectionProgressMenu(false);
        }
        else
        {
            foreach (OuyaSDK.Product p in ouya_products)
            {
                if (p.identifier == "com.zenvavo.muffinknightfree.allcharacters")
                {
                    moreCharactersOuyaProduct = p;
                    break;
                }
            }
            PopulateDemoPopUpPricesOuya(ouya_products);
        }
    }

    /// <summary>
    /// Shows the store's error text unchanged and offers the back button.
    /// </summary>
    public void OuyaGetProductsOnFailure(int errorCode, string errorMessage)
    {
        buyPointsConnectionMessage.SetText(errorMessage);
        buttonBuyPointsConnectionBack.gameObject.SetActive(true);
    }

    public void OuyaGetProductsOnCancel()
    {
        ShowTransactionStatus("Transaction cancelled.", false);
    }

    /// <summary>
    /// Unlock products switch their DEMO_MODE flag off and show what was unlocked; for any other
    /// product, its identifier is shown with the finish button.
    /// </summary>
    public void OuyaPurchaseOnSuccess(OuyaSDK.Product product)
    {
        if (product.identifier.Equals("com.zenvavo.muffinknightfree.alllevels"))
        {
            PrefsWriter.SetValue<bool>("DEMO_MODE_LVLS", false);
            ShowTransactionStatusDemoUpgrade("Levels");
        }
        else if (product.identifier.Equals("com.zenvavo.muffinknightfree.allcharacters"))
        {
            PrefsWriter.SetValue<bool>("DEMO_MODE_CHARACTERS", false);
            ShowTransactionStatusDemoUpgrade("All the Characters");
        }
        else 
        {
            ShowTransactionStatusOuya(product.identifier, true);
        }
    }

    /// <summary>
    /// Failure and cancel both show a fixed message with the finish button; the error details are
    /// not shown.
    /// </summary>
    public void OuyaPurchaseOnFailure(int errorCode, string errorMessage)
    {
        ShowTransactionStatusOuya("Purchase failed", false);
    }

    public void OuyaPurchaseOnCancel()
    {
        ShowTransactionStatusOuya("Purchase cancelled", false);
    }
}
