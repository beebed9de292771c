/*
 * Runs one level session as a scene-wide singleton. Awake reads the level to play, attaches the
 * BaseGameMode component that matches the current PlayMode (with a separate variant for the
 * Beanstalk level), loads the level scene additively and wires the input events. Other code
 * reaches the session through Instance and Handler. A long run of static ...GC methods forwards
 * incoming multiplayer byte messages to Handler, but only when it has the expected mode type.
 * Pausing is marked by the pause camera being enabled (InPauseMenu); the pause and resume methods
 * switch it together with Time.timeScale, the gameplay GUI and the music. Three consumable item
 * buttons keep their counts in ToolsFun, mirrored into PlayerPrefs, and a guide state of 1 changes
 * how each item press is handled.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;

/// <summary>
/// Instance finds this component on the GameObject tagged "Amanager", and Awake renames that
/// GameObject to the type name.
/// </summary>
public class GamePlayController : MonoBehaviour {
	
	public PauseMenuController pauseMenuController;
	public InputController inputController;
	/// <summary>
	/// Shown by showRoleChoice and hidden again by ChangeRoleByType.
	/// </summary>
	public GameObject m_choiceRoleLayer ;
	/// <summary>
	/// Must carry an ItemGuideLayer; the tutor coroutines skip their guide step when it is missing.
	/// </summary>
	public GameObject m_guideObject;
	
	[HideInInspector]
	public int LEVEL_ACTUALLY_LOADED;
    /// <summary>
    /// An override only counts when its int value is 2 or more; any lower value falls back to the
    /// stored level.
    /// </summary>
    public GConst.Level DebugLoadLevel;
	/// <summary>
	/// When above zero, Awake writes these debug values into the stored prefs. Awake then
	/// overwrites all three fields with the stored values, so the defaults of -1 leave the prefs
	/// untouched.
	/// </summary>
	public int debugMuffinCount = -1;
	public int debugPoints = -1;
	public int debugPlayerLevel = -1;
	
	public Transform badConnectionIcon;
	public Transform suppedDeathIcon;
	
	public PlayerController playerController;
	public Transform playerControllerMeshes;
	public Color[] playersColors;
	
	public Camera2D currCamera;
	
	public Camera cameraShowingOnlyPlayer;
	
	private Camera mainCamera;
	
	public AudioSource oldLadyAudioSource;
	public AudioClip soundPop;
	
	public Transform muffinRadarDotTransform;
	public Transform enemyRadarDotTransform;
	public Transform enemyLargeRadarDotTransform;
	public Transform playerRadarDotTransform;
	public RadarDot muffinRadarDot;
	public RadarDot muffinRadarDotRed;
	public RadarDot muffinRadarDotBlue;
	public RadarDot enemySmallRadarDot;
	public RadarDot enemyLargeRadarDot;
	public RadarDot playerRadarDot;

	public TextMesh textMultiplayerNotifications;
	public TextMesh multiplayerLoadingTextMesh;

	/// <summary>
	/// At least three icons are expected: UpdateExtraLivesUI and HideAllExtraLives use indices 0 to
	/// 2, and Awake reads icon 0's parent and scale.
	/// </summary>
	public GameObject[] playerLivesUI;
	public Transform playerLivesPositionInMultiplayer;

	public GameObject inGameMuffinIcon;
	public GameObject highscoreMuffinIcon;
	public GameObject inGameMuffinIconBlue;
	public Material[] muffinIconMaterials;
	public TextMesh inGameMuffinCount;
	
	public TextMesh inGameMessageTextCentered;
	public ProgressBar RageProgressBar;
	public ProgressBar BossHealthBar;	
	public PopUpSystem popUpSystem;
	
	public List<Material> characterMaterials;
	public List<Material> levelThumbsMaterials;
	
	public MusicManager musicManager;
	
	/// <summary>
	/// Filled by InititializePlayerSpawnPositions. initialPlayerSpawnPositions keeps the matching
	/// start positions, in the same order, for ResetToInitialPlayerSpawnPosition.
	/// </summary>
	public ObjectPool<Transform> playerSpawnPositions;
	public List<Vector3> initialPlayerSpawnPositions;
	
	public GameObject testGC;
	
	/// <summary>
	/// Written only through the StopCount setter, so the counter label stays in step with the
	/// value.
	/// </summary>
	private int m_stopCount = 0;

    public Text m_dianmingText;
    public Text m_changeRoleText;
    public Text m_stopRodamText;
    public GameObject m_dianmingButton;
    public GameObject m_changeRoleButton;
    public GameObject m_stopRodamButton;
    public GameObject m_panel;
    public ShowAdPoint adPointpanel;
    public TextMesh m_stopCountText;
    /// <summary>
    /// Its text is the prefix of the stop counter label; StopCount appends the number to it.
    /// </summary>
    public TextMesh m_stopCountTextInitStrin;

	private LoadingScreen loadingScreen;
	private TutorialGUI tutorialGUI;
	private LevelModuleController levelModuleController;
	private Animation santaIsComingAnime;
	private GameObject chimneyON;
	private GameObject chimneyOFF;
	public BaseGameMode eventsHandler;
	/// <summary>
	/// Set when an invite request arrives; StartMultiplayerGCMatch reads it to decide between
	/// asking peers for their play mode and starting co-op directly.
	/// </summary>
	private bool invitedToPlay;
	/// <summary>
	/// Raised by SendPlayModeGC and polled by WaitToReceiveOthersPlayMode, which clears it again.
	/// </summary>
	private bool receivedPlayMode;
	/// <summary>
	/// Captured in Awake from the parent of the first lives icon.
	/// </summary>
	public Vector3 initialPlayerLivesParentPosition;
	public Transform m_playerRevivePos;

	/// <summary>
	/// The setter clamps negative values to 0, rebuilds the label as prefix plus number and shows
	/// the label only while the count is positive. Setting -1 stores 0 and hides it; setting 2
	/// shows the prefix followed by "2". The stop-item handlers set it to 2.
	/// </summary>
	public int StopCount {
		get { return m_stopCount;}
		set {
			m_stopCount = value; 

			if(m_stopCount<0){
				m_stopCount=0;
			}

			m_stopCountText.text = m_stopCountTextInitStrin.text + m_stopCount;
			if(m_stopCount<=0){
				m_stopCountText.gameObject.SetActive(false);
			}
			else{
				m_stopCountText.gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Assigned in Awake, so the tag lookup in Instance only runs if Instance is read before this
	/// Awake.
	/// </summary>
	private static GamePlayController singleInstance = null;
	
	/// <summary>
	/// Unlike Instance, this never triggers the tag lookup, so it reports false until Awake has run
	/// or Instance has been read.
	/// </summary>
	public static bool Exists() {
		return (singleInstance != null);
	}
	
	public static GamePlayController Instance {
		get {
			if (singleInstance == null) {
				singleInstance = GameObject.FindGameObjectWithTag("Amanager").GetComponent<GamePlayController>();
			}
			
			return singleInstance;
		}
	}

	/// <summary>
	/// The BaseGameMode component that Awake attached for the current PlayMode.
	/// </summary>
	public static BaseGameMode Handler {
		get { return Instance.eventsHandler; }
	}

	public Transform PlayerTeleportPoint { get; set; }

	public Animation DoorAnimation { get; set; }

	public AudioClip SoundSantaIsComing { get; set; }

	public AudioClip SoundDoorSlam { get; set; }

	public TutorialGUI TutorialGUIManager {
		get { return tutorialGUI; }
	}

	public LoadingScreen LoadingScreenObject {
		get { return loadingScreen; }
	}

	/// <summary>
	/// The list is created in Awake, so RegisterPortals only works after Awake has run.
	/// </summary>
	public List<Portal> Portals {
		get { return portals; }
	}

	public Dracula Dracula {
		get { return dracula; }
	}

	public LevelModuleController LevelModuleController {
		get { return levelModuleController; }
		set { levelModuleController = value; }
	}

	public Animation SantaIsComingAnime {
		get { return santaIsComingAnime; }
		set { santaIsComingAnime = value; }
	}

	public GameObject ChimneyON {
		get { return chimneyON; }
		set { chimneyON = value; }
	}

	public GameObject ChimneyOFF {
		get { return chimneyOFF; }
		set { chimneyOFF = value; }
	}

	public Camera MainCamera {
		get { return mainCamera; }
	}


	/// <summary>
	/// The dot is created at the template transform and first parented to the template's parent, so
	/// copying localScale gives it the template's size. It is then moved under the main camera.
	/// Unity keeps the world pose when a parent is assigned, so the dot keeps its place and size
	/// but from then on moves with the camera. Initialize runs last, after target and camera are
	/// set.
	/// </summary>
	public RadarDot AttachRadarDotToTransform (Transform aTarget, Transform aInitialTransform, RadarDot aRadarDotPrefab) {
		RadarDot newRadarDot = Instantiate (aRadarDotPrefab, aInitialTransform.position, aInitialTransform.rotation) as RadarDot;
		newRadarDot.target = aTarget;
		newRadarDot.theCamera = Camera.main;
		newRadarDot.transform.parent = aInitialTransform.parent;
		
		newRadarDot.transform.localScale = aInitialTransform.localScale;
		
		newRadarDot.transform.parent = Camera.main.transform;
		
		newRadarDot.Initialize();
		
		return newRadarDot;
	}
	

	// 添加新手引导
	public void ShowItemTutor0() {
		// Resumes play, shows only the change-role and stop buttons and the stop counter if a stop
		// is active, then starts the coroutine by name so it can also be stopped by name.
		ResumeGameOnEffect ();
		SetItemVisibleInGuide (2);
		if(StopCount>0){
			m_stopCountText.gameObject.SetActive(true);
		}
		StartCoroutine("ShowItemTutor0Wait");
	}

	/// <summary>
	/// The 2-second wait uses scaled time, so it does not advance while Time.timeScale is 0.
	/// </summary>
	public IEnumerator ShowItemTutor0Wait(){

        yield return new WaitForSeconds(2f);

        // If a pop-up is visible, it is hidden and the wait covers its fade plus half a second;
        // with a fadeTime of 0.5 that is 1.0 second before the guide step.
        float waitTime = 0.5f;
        if (popUpSystem.IsShowingMessage)
        {
            popUpSystem.HidePopUpMessage();
            waitTime += popUpSystem.fadeTime;
			yield return new WaitForSeconds(waitTime);
        }

		ItemGuideLayer il = m_guideObject.GetComponent<ItemGuideLayer>();
		// Guide step 0 is only shown if the guide layer exists and the player is still alive;
		// otherwise play simply continues.
		if (il && playerController.Alive)
		{
			//Pause game
			PauseGameNoEffect();
			SetItemVisibleInGuide(2);
			il.ShowItemGuideByIndex(0);
		}
	}
	/// <summary>
	/// Acts only while the guide state is 1: it hides all three item buttons and then shows guide
	/// step 1 after a delay.
	/// </summary>
	public void ShowItemTutor1() {
		int eff = ToolsFun.GetInstance().GetGuideItemState(0);
		if(eff==1){

			SetItemEnable(false);
			StartCoroutine("ShowItemTutor1Wait");
		}
	}
	public IEnumerator ShowItemTutor1Wait(){

       // The wait is the pop-up fade time plus 0.5 seconds. PauseGameNoEffect then runs whether or
       // not the guide step is shown.
       yield return new WaitForSeconds(popUpSystem.fadeTime + 0.5f);
		//Pause game
		PauseGameNoEffect();

		
		ItemGuideLayer il = m_guideObject.GetComponent<ItemGuideLayer>();
		if (il && playerController.Alive)
		{
			il.ShowItemGuideByIndex(1);
			SetItemVisibleInGuide(1);
		}
	}
	/// <summary>
	/// Same flow as ShowItemTutor0 but leads to guide step 2, first showing only the change-role
	/// button.
	/// </summary>
	public void ShowItemTutor2() {
		ResumeGameOnEffect ();
		SetItemVisibleInGuide (1);
		StartCoroutine("ShowItemTutor2Wait");
	}

	public IEnumerator ShowItemTutor2Wait(){

        yield return new WaitForSeconds(2f);

        float waitTime = 0.5f;
        if (popUpSystem.IsShowingMessage)
        {
            popUpSystem.HidePopUpMessage();
            waitTime += popUpSystem.fadeTime;
            yield return new WaitForSeconds(waitTime);
        }

		ItemGuideLayer il = m_guideObject.GetComponent<ItemGuideLayer>();
		if (il && playerController.Alive)
		{
		   //Pause game
		    PauseGameNoEffect();
			il.ShowItemGuideByIndex(2);
		    SetItemVisibleInGuide(2);
		}
	}

	/// <summary>
	/// Index 1 shows only the change-role button, index 2 shows change-role and stop, and any other
	/// value shows all three item buttons.
	/// </summary>
	public void SetItemVisibleInGuide(int index){

		if(index == 1){
			m_changeRoleButton.SetActive(true);
			m_dianmingButton.SetActive(false);
			m_stopRodamButton.SetActive(false);
		}else if(index == 2){
			m_changeRoleButton.SetActive(true);
			m_dianmingButton.SetActive(false);
			m_stopRodamButton.SetActive(true);
		}else{
			m_changeRoleButton.SetActive(true);
			m_dianmingButton.SetActive(true);
			m_stopRodamButton.SetActive(true);	
		}
	}


    /// <summary>
    /// Rebuilds playerController.unlockedCharacters from scratch, so entries from earlier calls
    /// never remain.
    /// </summary>
    public void SetPrefsForLocalUnlockedCharacters()
    {
        playerController.unlockedCharacters.Clear();
        // The starting value of 4 is replaced in both branches below.
        int upper_limit_ch = 4;
        if (GConst.DemoModeCharacters)
        {
            upper_limit_ch = GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX;
        }
        else
        {
            upper_limit_ch = GConst.UNLOCK_ORDER.Length;
        }
        // The muffin total is compared with each character's muffinsRequiredToUnlock, looked up by
        // the character's enum value. This needs characterUpgradeMenus to be ordered by that enum.
        int unlocked_ch = PrefKeeper.MuffinCount;
        for (int i = 0; i < upper_limit_ch; i += 1)
        {
            // For example, with 120 muffins and a card that requires 100, that character is stored
            // as unlocked and added. Bull, Health, PerkSlots and Unknown are never unlocked this
            // way.
            if (unlocked_ch >= pauseMenuController.characterUpgradeMenus[(int)GConst.UNLOCK_ORDER[i]].muffinsRequiredToUnlock
                && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.Bull
                && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.Health
                && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.PerkSlots
                && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.Unknown)
            {
                string key_identifier = "CharacterUnlocked" + GConst.UNLOCK_ORDER[i];
                // The same key is written twice: once as a CSPM pref value and once through
                // SetCharacterUnlock.
                PrefKeeper.SetValueCSPM("CharacterUnlocked" + GConst.UNLOCK_ORDER[i], true);
                PrefKeeper.SetCharacterUnlock(key_identifier, true);
                playerController.unlockedCharacters.Add(GConst.UNLOCK_ORDER[i]);
            }
            else
            {
                // Bull falls into this branch, so it is added only when ToolsFun reports it
                // unlocked. Health, PerkSlots and Unknown are never added.
                PlayerType.CharacterType ctype = GConst.UNLOCK_ORDER[i];
                if (!ctype.Equals(PlayerType.CharacterType.Health) &&
                    !ctype.Equals(PlayerType.CharacterType.PerkSlots) &&
                    !ctype.Equals(PlayerType.CharacterType.Unknown))
                {
                    bool ch_unlocked = ToolsFun.GetInstance().GetPlayerUnLock(ctype);
                    if (ch_unlocked)
                    {
                        playerController.unlockedCharacters.Add(GConst.UNLOCK_ORDER[i]);
                    }
                }
            }
        }
        // Character levels are refreshed only after the list is complete.
        playerController.UpdateCharacterLevelsLocal();
    }

    void Start()
    {

        // A non-empty message queued by PrefsWriter is shown as a pop-up that Handler's
        // OnPopUpHideOnClickClicked closes.
        if (!PrefsWriter.goingSoloMessage.Equals(string.Empty))
        {
            popUpSystem.AddSimpleMessage(PrefsWriter.goingSoloMessage, new EventHandler(eventsHandler.OnPopUpHideOnClickClicked), popUpSystem.popupSimple, false);
        }
 


        // On that phone model, a coroutine watches the slide state and calls OnPhoneSlidOpen and
        // OnPhoneSlidClose.
        if (ConditionalCompile.IS_PLAYSTATION_PHONE)
        {
            StartCoroutine(ConditionalCompile.CheckForPhoneSlidedStatus(OnPhoneSlidOpen, OnPhoneSlidClose, this));
        }
    }

    void OnDestroy()
    {


    }

    /// <summary>
    /// Saves progress, removes the loading screen object if there is one, switches to Steam co-op
    /// and returns to the main menu with the invitation flag set.
    /// </summary>
    private void OnAcceptInvite(object sender, System.EventArgs ea)
    {
        GeneralPurposeVariables.MultiInvitation = true;
        pauseMenuController.SaveGameProgress();
        if (LoadingScreenObject)
        {
            Destroy(LoadingScreenObject.gameObject);
        }
        PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPSteam;

        ApplicationTools.LoadLevelMainMenu(true);
    }

    private void OnDeclineInvite(object sender, System.EventArgs ea)
    {
        GeneralPurposeVariables.MultiInvitation = false;
        popUpSystem.HidePopUpMessage();
    }

    /// <summary>
    /// Acts only when at least one lobby was reported and the game is in single-player mode. It
    /// then takes the same path as accepting an invite.
    /// </summary>
    private void OnSteamLObbiesReceived(List<SteamLobbyData> lobbyData)
    {
        if (lobbyData.Count > 0 && PrefsWriter.PlayMode == PlayMode.SinglePlayer)
        {
            GeneralPurposeVariables.MultiInvitation = true;
            pauseMenuController.SaveGameProgress();
            if (LoadingScreenObject)
            {
                Destroy(LoadingScreenObject.gameObject);
            }
            PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPSteam;
            ApplicationTools.LoadLevelMainMenu(true);
        }
    }

    private void OnInviteRequestWasReceived()
    {
        invitedToPlay = true;
    }

    /// <summary>
    /// Progress is saved before the match starts, because StartMultiplayerGCMatch leaves the level.
    /// </summary>
    private void OnMatchmakerFoundMatch(int count)
    {
        pauseMenuController.SaveGameProgress();
        StartMultiplayerGCMatch(null, null);
    }

    /// <summary>
    /// Answers a peer's request by sending this device's PlayMode as its integer text, under the
    /// message name SendPlayModeGC.
    /// </summary>
    public void GetOthersPlayModeGC(string s)
    {
        DebugConsole.LogRenrania(" GamePlayController GetOthersPlayModeGC");
        TestGCWithRPC.Instance.SendMessageToAllPeersWithString("SendPlayModeGC", "" + (int)PrefsWriter.PlayMode, true);
    }

    public void SendPlayModeGC(string s)
    {
        DebugConsole.LogRenrania("GamePlayController SendPlayModeGC " + (PlayMode)int.Parse(s));
        // A string that is not a number makes int.Parse throw, and PlayMode is then left
        // unchanged.
        PrefsWriter.PlayMode = (PlayMode)int.Parse(s);
        receivedPlayMode = true;
    }

    /// <summary>
    /// Invited players send "GetOthersPlayModeGC" (the name of the method above) to all peers and
    /// wait for their mode before leaving the level. Otherwise this device switches to online co-op
    /// and goes straight to the main menu.
    /// </summary>
    private void StartMultiplayerGCMatch(object sender, System.EventArgs args)
    {

        if (LoadingScreenObject)
        {
            Destroy(LoadingScreenObject.gameObject);
        }

        GeneralPurposeVariables.MultiInvitation = true;

        if (invitedToPlay)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithString("GetOthersPlayModeGC", string.Empty, true);
            invitedToPlay = false;
            StartCoroutine(WaitToReceiveOthersPlayMode());
        }
        else
        {
            PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPOnline;
            ApplicationTools.LoadLevelMainMenu(true);
        }
    }
    void OnApplicationQuit() {
	}

	public void SendPlayerPrefs()
	{
		iCloudPrefsManager.SetPlayerPrefs();
	}

    /// <summary>
    /// Cleared in Awake and exposed through WaitingSoundReactivation.
    /// </summary>
    private bool waitingSoundReactivation = false;

    /// <summary>
    /// Polls once per frame until SendPlayModeGC raises the flag, then resets it and loads the main
    /// menu.
    /// </summary>
    private IEnumerator WaitToReceiveOthersPlayMode()
    {
        while (!receivedPlayMode)
        {
            yield return null;
        }

        receivedPlayMode = false;
        ApplicationTools.LoadLevelMainMenu(true);
    }

    /// <summary>
    /// Saves progress and queues a pop-up; clicking it calls StartMultiplayerGCMatch.
    /// </summary>
    private void OnPlayerConnectedGC(string data) {
        if (LoadingScreenObject)
        {
            Destroy(LoadingScreenObject.gameObject);
        }
        pauseMenuController.SaveGameProgress();

		popUpSystem.AddSimpleMessage(Language.Instance.GetText("FOUND_ONLINE_MATCH"), new EventHandler(StartMultiplayerGCMatch), popUpSystem.popupSimple, false);
        popUpSystem.ShowAllMessages();
    }
    
    public bool HaloweenLevelLoaded {
    	// These checks only compare LEVEL_ACTUALLY_LOADED with fixed level numbers. The Beanstalk
    	// check also decides which handler Awake attaches.
    	get {return LEVEL_ACTUALLY_LOADED == 4;}
    }

	public bool BeanStalkLevelLoaded {
		get {return LEVEL_ACTUALLY_LOADED == 11;}
	}

	public bool ChristmasLevelLoaded {
		get {return LEVEL_ACTUALLY_LOADED == 9;}
	}

	
	/// <summary>
	/// The order matters: the level number must be known before the handler is chosen, because the
	/// Beanstalk variants depend on it. The handler must exist before ShowGamePlayGUI and the input
	/// callbacks use it, and the portals list must exist before the level scene is added.
	/// </summary>
	void Awake() {

        JoyStickInputHelper.InitializeControls();
		//设置帧率
		Application.targetFrameRate = 60;


		// Replaces any instance found earlier through the tag lookup.
		singleInstance = this;
		waitingSoundReactivation = false;


		// Called with false here; Update calls it with true every frame on devices that are not
		// tablets.
		ConditionalCompile.SetScreenOrientation(false);

		// Starts with no stop active, which also hides the counter label.
		StopCount = 0;

		// The counts come from ToolsFun. updateText copies them into PlayerPrefs, where
		// GetItemCount reads them when items are used.
		int dianming = ToolsFun.GetInstance().GetItemCount(0);
		int changeRole = ToolsFun.GetInstance().GetItemCount(1);
		int stopItemCount = ToolsFun.GetInstance().GetItemCount(2);
		
		updateText(0,dianming,m_dianmingText);
		updateText(1,changeRole,m_changeRoleText);
		updateText(2,stopItemCount,m_stopRodamText);

		if ((int)DebugLoadLevel >= 2) {
			LEVEL_ACTUALLY_LOADED = (int)DebugLoadLevel;
		} else {
			LEVEL_ACTUALLY_LOADED = PrefsWriter.GetValue("LevelToLoad", PrefsWriter.DEFAULT_LEVEL);
		}


		// GuideTip
		DebugConsole.LogRenrania(PrefsWriter.PlayMode.ToString());
		// Item buttons only appear in single player, and are also hidden while the guide state is
		// 1.
		if(PrefsWriter.PlayMode != PlayMode.SinglePlayer){ //multi
			SetItemEnable(false);
		}else{
			SetItemEnable(true);
			int eff = ToolsFun.GetInstance().GetGuideItemState(0);
			if(eff==1){
				
				SetItemEnable(false);
			}
		}

		// NotSet is treated as single player. Any other PlayMode value leaves eventsHandler as it
		// was set in the Inspector.
		switch (PrefsWriter.PlayMode)
		{
		case PlayMode.NotSet:
		case PlayMode.SinglePlayer:
			if (BeanStalkLevelLoaded) {
				eventsHandler = gameObject.AddComponent<SinglePlayerBeanstalk>();
			} else {
				eventsHandler = gameObject.AddComponent<SinglePlayer>();
			}
			break;
		case PlayMode.MultiplayerVSLocal:
			if (BeanStalkLevelLoaded) {
				eventsHandler = gameObject.AddComponent<MultiPlayerVersusBeanstalk>();
			}
			else {
				eventsHandler = gameObject.AddComponent<MultiPlayerVersus>();
			}
			break;
		case PlayMode.MultiplayerCOOPLocal:
			if (BeanStalkLevelLoaded) {
				eventsHandler = gameObject.AddComponent<MultiPlayerCOOPLocalBeanstalk>();
			}
			else {
				eventsHandler = gameObject.AddComponent<MultiPlayerCOOPLocal>();
			}
			break;
		case PlayMode.MultiplayerVSOnline:
			if (BeanStalkLevelLoaded) {
				eventsHandler = gameObject.AddComponent<MultiPlayerGCBeanstalk>();
			}
			else {
				eventsHandler = gameObject.AddComponent<MultiPlayerGC>();
			}
			break;
		case PlayMode.MultiplayerCOOPOnline:
			if (BeanStalkLevelLoaded) {
				eventsHandler = gameObject.AddComponent<MultiPlayerCOOPGCBeanstalk>();
			}
			else {
				eventsHandler = gameObject.AddComponent<MultiPlayerCOOPGC>();
			}
			break;
		case PlayMode.MultiplayerVSSteam:
			if (BeanStalkLevelLoaded) {
				eventsHandler = gameObject.AddComponent<MultiplayerSTEAMBeanstalk>();
			}
			else {
				eventsHandler = gameObject.AddComponent<MultiplayerSTEAM>();
			}
			break;
		case PlayMode.MultiplayerCOOPSteam:
			if (BeanStalkLevelLoaded) {
				eventsHandler = gameObject.AddComponent<MultiPlayerCOOPSTEAMBeanstalk>();
			}
			else {
				eventsHandler = gameObject.AddComponent<MultiplayerCOOPSTEAM>();
			}
			break;
		default:
			break;
		}
		
		mainCamera = Camera.main;
		
		// Remembers where the lives row sits, which needs icon 0 and its parent to exist.
		initialPlayerLivesParentPosition = playerLivesUI[0].transform.parent.localPosition;
		
		tutorialGUI = GetComponent<TutorialGUI>();
		
		GameObject loadingGameObject = GameObject.FindGameObjectWithTag("LoadingScreen");
        if (loadingGameObject) {
            loadingScreen = loadingGameObject.GetComponent<LoadingScreen>();
		}
		else {
			DebugMuffin.LogWarning("gameplay controller didn't find an object with the 'LoadingScreen' tag");
		}
		
		if (debugPlayerLevel > 0) {
			PrefKeeper.SetValueCSPM("PLAYER_LEVEL", debugPlayerLevel);
			PrefKeeper.PlayerLevel = debugPlayerLevel;
		}
		
		if (debugMuffinCount > 0) {
			PrefKeeper.SetValueCSPM("TOTAL_COUNT", debugMuffinCount);
			PrefKeeper.MuffinCount = debugMuffinCount;
		}
		
		if (debugPoints > 0) {
			PrefKeeper.SetValueCS("L.U.P.", debugPoints);
			PrefKeeper.LevelUpPoints = debugPoints;
		}
		
		// The fields now mirror the stored values, whether or not an override was applied.
		debugPlayerLevel = PrefKeeper.GetValueCSPM("PLAYER_LEVEL", 1);
		debugMuffinCount = PrefKeeper.GetValueCSPM("TOTAL_COUNT", 0);
		debugPoints = PrefKeeper.GetValueCS("L.U.P.", 0);

        if (playerLivesUI[0])
        {
            // Only the x scale is kept; UpdateExtraLivesUI restores icons to a uniform scale of
            // this size.
            extraLivesInitialScale = playerLivesUI[0].transform.localScale.x;
        }
        // The item buttons are routed to the overloads that take sender and event arguments.
        inputController.onPauseButtonPressed += OnButtonPausePressed;
        inputController.onPerkButtonPressed += OnButtonUsePerkPressed;
        inputController.onDianmingButtonPressed += onDianmingButtonPressed;
        inputController.onChangeRoleButtonPressed += onChangeRoleButtonPressed;
        inputController.onStopChangeRoleButtonPressed += onStopChangeRoleButtonPressed;

		// The gameplay GUI starts hidden; this call also refreshes the item labels.
		ShowGamePlayGUI(false);

		portals = new List<Portal>();

		{
			// The level scene is added on top of this one, so this controller stays alive.
			Application.LoadLevelAdditive(GConst.LevelByNumber(LEVEL_ACTUALLY_LOADED));
		}
		
		// The level-name event is logged only when the "R.I.P." pref is true.
		if (PrefsWriter.GetValue ("R.I.P.", false)) {
			Analytics.logEvent ("LEVELD", "LEVEL_NAME", GConst.levelInfo [(GConst.Level)LEVEL_ACTUALLY_LOADED].levelNameKey);
		}
		
		// Time.timeScale is global and is not reset between scenes, so a scale left at 0 by an
		// earlier pause would otherwise freeze the new level.
		Time.timeScale = 1.0f;

		//添加成就系统
		AchievementManager.InitAchManager();

		gameObject.name = GetType().ToString();
	
	}


	/// <summary>
	/// Every static ...GC relay here does the same thing: it checks the runtime type of Handler and
	/// passes the received bytes on. When the type does not match, the message is silently dropped.
	/// </summary>
	public static void PlayerChangeWeaponGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).PlayerChangeWeaponGC(bytes);
		}
	}

	public static void StunGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).StunGC(bytes);
		}
	}

	public static void PerkUpdateGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).PerkUpdateGC(bytes);
		}
	}

	public static void GodModeTimerGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).GodModeTimerGC(bytes);
		}
	}

	public static void EnemyInRageModeGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).EnemyInRageModeGC(bytes);
		}
	}

	public static void RestoreTimeScaleGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).RestoreTimeScaleGC(bytes);
		}
	}

	public static void DiabloHasDiedGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).DiabloHasDiedGC(bytes);
		}
	}

	public static void UpdateRemoteLevelStatusGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).UpdateRemoteLevelStatusGC(bytes);
		}
	}

	public static void OtherPlayerResumedGameGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).OtherPlayerResumedGameGC(bytes);
		}
	}

	public static void CountDownAndStartGameGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).CountDownAndStartGameGC(bytes);
		}
	}

	public static void PlayerTouchedGiftGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).PlayerTouchedGiftGC(bytes);
		}
	}

	public static void UnicornShootAmmoGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).UnicornShootAmmoGC(bytes);
		}
	}

	public static void CharacterLevelUpdateGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).CharacterLevelUpdateGC(bytes);
		}
	}

	public static void SetRemotePrestigeModeGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).SetRemotePrestigeModeGC(bytes);
		}
	}

	public static void InstantiatePlayerControllerGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).InstantiatePlayerControllerGC(bytes);
		}
	}

	public static void PlayerDiedGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).PlayerDiedGC(bytes);
		}
	}

	/// <summary>
	/// Goes only to a MultiPlayerGCBeanstalk handler, unlike the relays that check for
	/// MultiPlayerGC.
	/// </summary>
	public static void PlayerDiedBSGC(byte[] bytes) {
		if (Handler is MultiPlayerGCBeanstalk) {
			((MultiPlayerGCBeanstalk)Handler).PlayerDiedBSGC(bytes);
		}
	}

	public static void KillFallEnemyGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).KillFallEnemyGC(bytes);
		}
	}

	public static void RespawnAtPositionGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).RespawnAtPositionGC(bytes);
		}
	}

	public static void MineExplodedGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).MineExplodedGC(bytes);
		}
	}

	public static void DiabloStartLaughingGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).DiabloStartLaughingGC(bytes);
		}
	}

	public static void DeadFallGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).DeadFallGC(bytes);
		}
	}

	public static void PlayerTouchedMuffinGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).PlayerTouchedMuffinGC(bytes);
		}
	}

	/// <summary>
	/// Goes only to a MultiPlayerCOOPGC handler.
	/// </summary>
	public static void PlayerTouchedGiftGCCOOP(byte[] bytes) {
		if (Handler is MultiPlayerCOOPGC) {
			((MultiPlayerCOOPGC)Handler).PlayerTouchedGiftGCCOOP(bytes);
		}
	}

	public static void PlayerTurnEdgesRedForImmunityGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).PlayerTurnEdgesRedForImmunityGC(bytes);
		}
	}

	public static void PausePressedGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).PausePressedGC(bytes);
		}
	}

	public static void HidePopUpGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).HidePopUpGC(bytes);
		}
	}

	public static void OnBananaHitPlayerGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).OnBananaHitPlayerGC(bytes);
		}
	}

	public static void OnPumpkinHitPlayerGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).OnPumpkinHitPlayerGC(bytes);
		}
	}

	public static void ChangeGameSpeedGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).ChangeGameSpeedGC(bytes);
		}
	}

	public static void SpawnMuffinGC(byte[] bytes) {
		// Also accepts the Steam versus handler, which has its own SpawnMuffinGC.
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).SpawnMuffinGC(bytes);
		}
		else if (Handler is MultiplayerSTEAM) {
			((MultiplayerSTEAM)Handler).SpawnMuffinGC(bytes);
		}
	}

	public static void ThrowABallOnBossHeadGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).ThrowABallOnBossHeadGC(bytes);
		}
	}

	public static void ActivatePlayerGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).ActivatePlayerGC(bytes);
		}
	}

	public static void OtherPlayerFinishedActivatingGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).OtherPlayerFinishedActivatingGC(bytes);
		}
	}

	public static void InitPlayerGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).InitPlayerGC(bytes);
		}
	}

	public static void RequestApprovalForChangingLevelGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).RequestApprovalForChangingLevelGC(bytes);
		}
	}

	public static void LoadLevelMainMenuGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).LoadLevelMainMenuGC(bytes);
		}
	}

	public static void ClearParticlesAndShowGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).ClearParticlesAndShowGC(bytes);
		}
	}

	public static void ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpGC(bytes);
		}
	}

	public static void NotAllowLevelSelectGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).NotAllowLevelSelectGC(bytes);
		}
	}

	public static void PauseRemoteGameBecauseLocalPlayerUnlockedSomethingGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).PauseRemoteGameBecauseLocalPlayerUnlockedSomethingGC(bytes);
		}
	}

	public static void DeactivateEnemyGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).DeactivateEnemyGC(bytes);
		}
	}

	public static void RemotePlayerIsReadyToRestartGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).RemotePlayerIsReadyToRestartGC(bytes);
		}
	}

	public static void OtherLevelSetupReadyGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).OtherLevelSetupReadyGC(bytes);
		}
	}

	public static void DeactivateEnemiesGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).DeactivateEnemiesGC(bytes);
		}
	}

	public static void OtherPlayerFinishedLoadingGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).OtherPlayerFinishedLoadingGC(bytes);
		}
	}

	public static void InitializePerksGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).InitializePerksGC(bytes);
		}
	}

	public static void SpawnEnemyRemoteGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).SpawnEnemyRemoteGC(bytes);
		}
	}

	/// <summary>
	/// The bytes are received but not passed on; the handler's acknowledgement method takes no
	/// arguments.
	/// </summary>
	public static void OtherLevelSetupReadyAckGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).OtherLevelSetupReadyAckGC();
		}
	}

	public static void LocalPlayerWithIDUnlockedNewCharGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).LocalPlayerWithIDUnlockedNewCharGC(bytes);
		}
	}

	public static void SetCharacterLevelGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).SetCharacterLevelGC(bytes);
		}
	}

	public static void DeactivatePlayerGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).DeactivatePlayerGC(bytes);
		}
	}

	/// <summary>
	/// Like the acknowledgement above, this drops the payload.
	/// </summary>
	public static void OtherPlayerReadyToSpawnEnemiesGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).OtherPlayerReadyToSpawnEnemiesGC();
		}
	}

	public static void ExplodeLavaBallGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).ExplodeLavaBallGC(bytes);
		}
	}

	public static void PingReceived(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).PingReceived(bytes);
		}
	}

	public static void PingResponse(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).PingResponse(bytes);
		}
	}

	/// <summary>
	/// Passes the bytes on to UpdatePlayerVariables, a method whose name has no GC suffix.
	/// </summary>
	public static void UpdatePlayerVariablesGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).UpdatePlayerVariables(bytes);
		}
	}

	public static void UpdateEnemyVariablesGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).UpdateEnemyVariables(bytes);
		}
	}

	public static void StartKillPlayerGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).StartKillPlayerGC(bytes);
		}
	}

	public static void SetScoreGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).SetScoreGC(bytes);
		}
	}

	public static void ApplicationPauseOrFocusGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).ApplicationPauseOrFocusGC(bytes);
		}
	}

	public static void SpawnNextMuffinGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).SpawnNextMuffinGC(bytes);
		}
	}

	public static void OtherPlayerFinishedActivatingAckGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).OtherPlayerFinishedActivatingAckGC(bytes);
		}
	}

	public static void OtherPlayerFinishedLoadingAckGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).OtherPlayerFinishedLoadingAckGC(bytes);
		}
	}

	/// <summary>
	/// An instance method that takes a string, unlike the static byte-array relays.
	/// </summary>
	public void DisconnectFromGameGC(string s) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).DisconnectFromGameGC(s);
		}
	}

	public static void RemotePlayerIsReadyToRestartAckGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).RemotePlayerIsReadyToRestartAckGC(bytes);
		}
	}

	public static void BackToMenuGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).BackToMenuGC(bytes);
		}
	}

	public static void DeactivatePortalsGC(byte[] bytes) {
		if (Handler is MultiPlayerGC) {
			((MultiPlayerGC)Handler).DeactivatePortalsGC(bytes);
		}
	}
	/// <summary>
	/// The two type checks are independent rather than else-if, so a handler matching both would
	/// receive the message twice.
	/// </summary>
	public static void FreezeEnemyGC(byte[] bytes){
        if (Handler is MultiPlayerGC)
        {
            ((MultiPlayerGC)Handler).FreezeEnemyGC(bytes);
        }

        if (Handler is MultiPlayerCOOPGC)
        {
            ((MultiPlayerCOOPGC)Handler).FreezeEnemyGC(bytes);
        }
	}

	public static void SpawnIceWallGC(byte[] bytes){
        if (Handler is MultiPlayerGC)
        {
            ((MultiPlayerGC)Handler).SpawnIceWallGC(bytes);
        }
	}

	public static void SetRemoteHeightGC(byte[] bytes) {
		if (Handler is MultiPlayerGCBeanstalk) {
			((MultiPlayerGCBeanstalk)Handler).SetRemoteHeightGC(bytes);
		}
	}

	public static void ResetToInitialStateGC(byte[] bytes) {
		if (Handler is MultiPlayerGCBeanstalk) {
			((MultiPlayerGCBeanstalk)Handler).ResetToInitialStateGC(bytes);
		}
	}

	public static void ResetToInitialStateAckGC(byte[] bytes) {
		if (Handler is MultiPlayerGCBeanstalk) {
			((MultiPlayerGCBeanstalk)Handler).ResetToInitialStateAckGC(bytes);
		}
	}

	public static void SpawnPlatformGC(byte[] bytes) {
		if (Handler is MultiPlayerGCBeanstalk) {
			((MultiPlayerGCBeanstalk)Handler).SpawnPlatformGC(bytes);
		}
	}

	/// <summary>
	/// Tries the co-op handler first and then its Beanstalk variant.
	/// </summary>
	public static void ReviveDeadPlayerGC(byte[] bytes) {
		if (Handler is MultiPlayerCOOPGC) {
			((MultiPlayerCOOPGC)Handler).ReviveDeadPlayerGC(bytes);
		} else if (Handler is MultiPlayerCOOPGCBeanstalk) {
			((MultiPlayerCOOPGCBeanstalk)Handler).ReviveDeadPlayerGC(bytes);
		}
	}

	public static void ConfigureMuffinsGC(byte[] bytes) {
		if (Handler is MultiPlayerCOOPGC) {
			((MultiPlayerCOOPGC)Handler).ConfigureMuffinsGC(bytes);
		} else if (Handler is MultiPlayerCOOPGCBeanstalk) {
			((MultiPlayerCOOPGCBeanstalk)Handler).ConfigureMuffinsGC(bytes);
		}
	}

	public static void ForceEnterDeathScreenGC(byte[] bytes) {
		if (Handler is MultiPlayerGCBeanstalk) {
			((MultiPlayerGCBeanstalk)Handler).ForceEnterDeathScreenGC(bytes);
		}
	}


	/// <summary>
	/// Two separate enemy speed factors, both starting at 1.0: one set by the perk and one set for
	/// other reasons. SetGlobalEnemyAnimationSpeed updates one of them and leaves the other
	/// unchanged.
	/// </summary>
	private float globalEnemyPerkSlowdown = 1.0f;
	public float GlobalEnemyPerkSlowdown {
		get {return globalEnemyPerkSlowdown;}
	}
	
	private float globalEnemySlowdown = 1.0f;
	public float GlobalEnemySlowdown {
		get {return globalEnemySlowdown;}
	}
	
	
	public void SetGlobalEnemyAnimationSpeed(float newEnemySpeed, bool slowedDownByPerk) {
		if (slowedDownByPerk) {
			globalEnemyPerkSlowdown = newEnemySpeed;
		}
		else {
			globalEnemySlowdown = newEnemySpeed;
		}
	}
	
	
	/// <summary>
	/// Inner writes overlap, but the last write to item j happens when i equals j. So each spawn
	/// point ends at its own start position from initialPlayerSpawnPositions.
	/// </summary>
	public void ResetToInitialPlayerSpawnPosition() {
		for (int i=0; i<playerSpawnPositions.Items.Count; i++) {
			for (int j=i; j<playerSpawnPositions.Items.Count; j++) {
				playerSpawnPositions.Items[j].transform.position = initialPlayerSpawnPositions[i];
			}
		}
	}
	
	/// <summary>
	/// Starts at -1, so the first UpdateExtraLivesUI call never plays a hide animation.
	/// </summary>
	private int currentExtraLivesToShow = -1;
	private float extraLivesInitialScale = 1.0f;
	/// <summary>
	/// Starts at -10 so the first slowdown is allowed as soon as Time.time is above 0, because
	/// Time.time - (-10) is then above 10.
	/// </summary>
	private float lastSlowDownTime = -10.0f;

	public float LastSlowDownTime {
		get { return lastSlowDownTime; }
		set { lastSlowDownTime = value; }
	}
	
	/// <summary>
	/// Read and written only through GetHadRevive and SetHadRevive.
	/// </summary>
	private bool m_hadRevive = false;

    public GameObject m_adTip;
    public GameObject m_christmasTip;
	private PrefsKeeper prefsKeeper;

	private int unlockedCharacterIndex = -1;
	public int UnlockedCharacterIndex {
		get { return unlockedCharacterIndex; }
		set { unlockedCharacterIndex = value; }
	}
	
	private int maxEnemiesAtATime;

	public int MaxEnemiesAtATime {
		get {return maxEnemiesAtATime;}
		set {maxEnemiesAtATime = value;}
	}
	
	private float playerControllerRadius;

	public float PlayerControllerRadius {
		get { return playerControllerRadius; }
		set { playerControllerRadius = value; }
	}
	
	private ParticleEmitter flamesPitOneShotLeft;
	private ParticleEmitter flamesPitOneShotRight;
	
	private LavaBoss lavaBoss;
	
	
	public ParticleEmitter FlamesPitOneShotLeft {
		get {return flamesPitOneShotLeft;}
		set {flamesPitOneShotLeft = value;}
	}
	
	public ParticleEmitter FlamesPitOneShotRight {
		get {return flamesPitOneShotRight;}
		set {flamesPitOneShotRight = value;}
	}
	
	public LavaBoss Diablo {
		get {return lavaBoss;}
		set {lavaBoss = value;}
	}
	
	private bool rageModeEnabled;
	public bool RageModeEnabled {
		get { return rageModeEnabled; }
	}
	 
	private DoubleRainbow doubleRainbow;


	/// <summary>
	/// Created on first use and then reused, so every caller shares the same PrefsKeeper.
	/// </summary>
	public PrefsKeeper PrefKeeper {
		get {
			if (prefsKeeper == null) {
				prefsKeeper = new PrefsKeeper();
			}
			
			return prefsKeeper;
		}
	}
	
	
	public DoubleRainbow DoubleRainbowEffect {
		get { return doubleRainbow; }
		set { doubleRainbow = value; }
	}

	public bool WaitingSoundReactivation
	{
		get
		{
			return waitingSoundReactivation;
		}
		set
		{
			waitingSoundReactivation = value;
		}
	}
	
	/// <summary>
	/// When the phone slides open, the touch controls are hidden and the focused button is marked
	/// as selected.
	/// </summary>
	public void OnPhoneSlidOpen(System.Object sender, System.EventArgs ea)
	{
		SetControlButtonsActive(false);
		
		if (Button.focusedButton) {
			Button.focusedButton.Selected = true;
		}
	}
	
	public void OnPhoneSlidClose(System.Object sender, System.EventArgs ea) {
		SetControlButtonsActive(true);
		
		if (Button.focusedButton) {
			Button.focusedButton.Selected = false;
		}
	}

	public void OnButtonPausePressed(System.Object sender, System.EventArgs ea)
	{
		eventsHandler.OnButtonPausePressed(sender, ea);
	}

	/// <summary>
	/// Going to the background opens the pause menu, except in Chinese-only builds, while the
	/// after-death, buy-points or upgrade menus are showing, or while the loading screen is
	/// visible.
	/// </summary>
	void OnApplicationPause(bool pause) {

        if (pause)
        {

            if (!GConst.ChineseOnlyBuild && !pauseMenuController.groupAfterDeathMenu.activeInHierarchy && !pauseMenuController.groupBuyPointsMenu.activeInHierarchy && !pauseMenuController.m_upcharactersObj.activeInHierarchy) {
            

                if( !loadingScreen || !loadingScreen.gameObject.activeInHierarchy )
                {
                    OnButtonPausePressed(this,System.EventArgs.Empty);
                }
			}

        }
	}

	private bool waitSoundFxActive = true;
    void Update()
    {
        // Runs every frame so the orientation is applied again on phones.
        if (!ConditionalCompile.IsTablet)
        {
            ConditionalCompile.SetScreenOrientation(true);
        }

        // Editor-only shortcuts: the number row and punctuation keys switch the local character,
        // and "]" triggers the perk.
        if (Application.isEditor)
        {
            if (Input.GetKeyDown("1"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Knight);
            }
            else if (Input.GetKeyDown("2"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Gnome);
            }
            else if (Input.GetKeyDown("3"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Mage);
            }
            else if (Input.GetKeyDown("4"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Archer);
            }
            else if (Input.GetKeyDown("5"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Cyclops);
            }
            else if (Input.GetKeyDown("6"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.NinjaKitty);
            }
            else if (Input.GetKeyDown("7"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Dragon);
            }
            else if (Input.GetKeyDown("8"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Monkey);
            }
            else if (Input.GetKeyDown("9"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Unicorn);
            }
            else if (Input.GetKeyDown("0"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Zombie);
            }
            else if (Input.GetKeyDown("-"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Grizzly);
            }
            else if (Input.GetKeyDown("="))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Bird);
            }
            else if (Input.GetKeyDown("`"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Frog);
            }
            else if (Input.GetKeyDown(KeyCode.Backspace))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.RainbowMan);
            }
            else if (Input.GetKeyDown(KeyCode.P))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Bull);
            }
            else if (Input.GetKeyDown("]"))
            {
                OnButtonUsePerkPressed(this, System.EventArgs.Empty);
            }
            else if (Input.GetKeyDown("["))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.PumpKing);
            }
            else if (Input.GetKeyDown("\\"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Panda);
            }
            else if (Input.GetKeyDown("'"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Yeti);
            }
        }
    }

    public void OnButtonUsePerkPressed(System.Object sender, System.EventArgs ea)
	{
		// The slowdown perk needs the game to be unpaused, the player to be controllable and perk
		// slot 3 to be active.
		if (!InPauseMenu && playerController.controllable) {
			// Cooldown of 10 seconds of scaled time. A slowdown at time 30 blocks the next one
			// until time is above 40; time spent paused at scale 0 does not count.
			if (playerController.ActivePerk[3] && Time.time - LastSlowDownTime > 10)
			{
				Handler.ChangeGameSpeed(5f, 0.5f, true, playerController.PlayerID);
				// Started by name; it shows the perk button again once the cooldown has passed.
				StartCoroutine("DisplayPerkButtonWhenSlowdownIsAvailableAgain");
				LastSlowDownTime = Time.time;
			}
		}
	}


    //道具计数显示
    public int updateText(int i, int count, Text text) {

		// Also stores the count as text under "item_three" plus the index, which GetItemCount
		// reads back. The return value is always 0.
		string str = "" + count;
		text.text = str;

		PlayerPrefs.SetString("item_three" + i, str);

		return 0;
	}

	public int GetItemCount(int i){
		// A missing key gives "3", so each item starts with 3 uses. A stored string that is not a
		// number makes int.Parse throw.
		string str = PlayerPrefs.GetString("item_three"+i, "3");
		int count = int.Parse(str);

		return count;
	}
	
	/// <summary>
	/// This input-event version only takes one use and updates the label. It neither pauses the
	/// game nor opens the role choice.
	/// </summary>
	public void onDianmingButtonPressed(System.Object sender, System.EventArgs ea) {
		if (!InPauseMenu && playerController.Alive)
		{
			Debug.Log("onDianmingButtonPressed ");
			int count = GetItemCount(0);
			if(count>0){
				count--;
				updateText(0,count,m_dianmingText);
			}
		}
	}


    public void onDianmingButtonPressed()
    {
        // While a pop-up is showing, a press only closes the pop-up.
        if (popUpSystem.IsShowingMessage)
        {
            popUpSystem.HidePopUpMessage();
        }
        else if (playerController.Alive)
        {

            int effect= ToolsFun.GetInstance().GetGuideItemState(0);
            // A guide state of 1 allows use even while paused.
            if (!InPauseMenu || effect ==1)
            {
                Debug.Log("onDianmingButtonPressed ");
                int count = GetItemCount(0);
                // With no uses left, the purchase panel opens instead.
                if (count <= 0)
                {
                    Debug.Log("count not enough");
                    ShowItemPurchase();


                }
                else
                {

				PurchaseAndroid.getInstance().SendEevent(32, string.Empty, string.Empty, string.Empty);

                    // The button is disabled at once to block double presses; TimerDianming turns
                    // it back on.
                    UnityEngine.UI.Button button = m_dianmingButton.GetComponent<UnityEngine.UI.Button>();
                    if (button)
                    {
                        button.enabled = false;
                        EnablButton(0);
                    }

                    // While the guide state is 1 the use is given back: a count of 3 goes to 2 and
                    // back to 3, so guided uses cost nothing.
                    count--;
                    int eff = ToolsFun.GetInstance().GetGuideItemState(0);
                    if (eff == 1)
                    {
                        count++;
                    }
                    updateText(0, count, m_dianmingText);
                    // Opening the role choice pauses the game, so the 0.5-second re-enable timer
                    // does not run until play resumes.
                    showRoleChoice();
                }

            }

        }

    }

    private void EnablButton(int index)
    {
        Debug.Log("updateTexdtByOneSecond");
        StartCoroutine("TimerDianming", index);
    }
    /// <summary>
    /// Waits in scaled time, then re-enables the button every 0.5 seconds until the coroutine is
    /// stopped or the object is disabled. Each press starts one more of these loops.
    /// </summary>
    private IEnumerator TimerDianming(int index)
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            enableDianming(index);
        }
    }
    /// <summary>
    /// Shows the role layer, lets the handler prepare the choice and then pauses with music stop
    /// and grayscale. ChangeRoleByType undoes this.
    /// </summary>
    public void showRoleChoice()
    {


        Debug.Log("showRoleChoice");
        m_choiceRoleLayer.SetActive(true);
		eventsHandler.ShowRoleChoice ();
        PauseGame();
     }
    public bool GetHadRevive()
    {
        return m_hadRevive;
    }

    public void SetHadRevive(bool enable)
    {
        m_hadRevive = enable;

    }

    /// <summary>
    /// Pauses without the music or grayscale change, hides the gameplay GUI and shows the ad tip.
    /// </summary>
    public void ShowAdTip()
    {
        PauseGameNoEffect();
		ShowGamePlayGUI (false);
        m_adTip.SetActive(true);
        
    }



    /// <summary>
    /// Closes the role layer, lets the handler switch the player's character and resumes through
    /// ResumeGame.
    /// </summary>
    public void ChangeRoleByType(PlayerType.CharacterType roleTyp)
    {
        m_choiceRoleLayer.gameObject.SetActive(false);

        eventsHandler.ChangeRoleByTpye(playerController, roleTyp);


        ResumeGame();



    }
    /// <summary>
    /// This input-event version takes one use without the guide refund, the pop-up check or the
    /// button cooldown.
    /// </summary>
    public void onChangeRoleButtonPressed(System.Object sender, System.EventArgs ea)
    {
        if (!InPauseMenu && playerController.Alive)
        {
            int count = GetItemCount(1);
            if (count <= 0)
            {
                ShowItemPurchase();
            }
            else
            {

                count--;

                eventsHandler.OnChangeRoleButtonPressed(playerController);
                updateText(1, count, m_changeRoleText);

                Debug.Log("cur count  item_three1 = " + count);
            }
        }

    }

    /// <summary>
    /// Follows the same steps as the parameterless role-choice handler above, but asks the handler
    /// to change role instead of opening the choice layer.
    /// </summary>
    public void onChangeRoleButtonPressed()
    {

        if (popUpSystem.IsShowingMessage)
        {
            popUpSystem.HidePopUpMessage();

        }
        else if (playerController.Alive)
        {
            int effect = ToolsFun.GetInstance().GetGuideItemState(0);
            if (!InPauseMenu ||effect==1)
            {
                int count = GetItemCount(1);
                if (count <= 0)
                {
                    ShowItemPurchase();
                }
                else
                {

				PurchaseAndroid.getInstance().SendEevent(30, string.Empty, string.Empty, string.Empty);

                    UnityEngine.UI.Button button = m_changeRoleButton.GetComponent<UnityEngine.UI.Button>();
                    if (button)
                    {
                        button.enabled = false;
                        EnablButton(1);
                    }



                    count--;
                    int eff = ToolsFun.GetInstance().GetGuideItemState(0);
                    if (eff == 1)
                    {
                        count++;
                    }

                    eventsHandler.OnChangeRoleButtonPressed(playerController);
                    updateText(1, count, m_changeRoleText);

                    Debug.Log("cur count  item_three1 = " + count);

                }
            }
        }

    }

	
	/// <summary>
	/// The input-event version: when no stop is active it sets StopCount to 2 but stores the count
	/// unchanged, so no use is taken.
	/// </summary>
	public void onStopChangeRoleButtonPressed(System.Object sender, System.EventArgs ea) {
		if (!InPauseMenu && playerController.Alive)
		{
			int count = GetItemCount(2);
			if(count<=0){
				ShowItemPurchase();
			}else{ 
				if(StopCount >0){

				}
				else{
					StopCount = 2;


					updateText(2,count,m_stopRodamText);
				}
			}
			
		}
		
	}


    /// <summary>
    /// When a stop is already active the button is still disabled for its cooldown, but no use is
    /// taken and StopCount keeps its value.
    /// </summary>
    public void onStopChangeRoleButtonPressed()
    {

        if (popUpSystem.IsShowingMessage)
        {
            popUpSystem.HidePopUpMessage();

        }
        else if (playerController.Alive)
        {
            int effect = ToolsFun.GetInstance().GetGuideItemState(0);
            if (!InPauseMenu || effect ==1)
            {
                int count = GetItemCount(2);
                if (count <= 0)
                {
                    ShowItemPurchase();
                }
                else 
                { 

				PurchaseAndroid.getInstance().SendEevent(31, string.Empty, string.Empty, string.Empty);

                    UnityEngine.UI.Button button = m_stopRodamButton.GetComponent<UnityEngine.UI.Button>();
                    if (button)
                    {
                        button.enabled = false;
                        EnablButton(2);
                    }
                    if (StopCount > 0)
                    {

                    }
                    else
                    {
                        // A use costs one count, refunded while the guide state is 1, and gives a
                        // StopCount of 2.
                        count--;
                        int eff = ToolsFun.GetInstance().GetGuideItemState(0);
                        if (eff == 1)
                        {
                            count++;
                        }
                        StopCount = 2;


                        updateText(2, count, m_stopRodamText);
                    }
                }
            }
        }
    
    }
    /// <summary>
    /// Shows the purchase panel with the picture for the given item index and pauses with the full
    /// pause effect.
    /// </summary>
    public void ShowBuyItem(int index) {
        m_panel.SetActive(true);
        m_panel.GetComponent<ItemTip>().SetImage(index);
        PauseGame();


    }
    /// <summary>
    /// Only acts when not already paused. It freezes time and hides the perk group and GUI, but
    /// leaves the music and the grayscale effect alone.
    /// </summary>
    public void PauseGameNoEffect()
    {
        if (!InPauseMenu)
        {

            Debug.Log("PauseGameNoEffect");


            pauseMenuController.pauseCamera.enabled = (true);
            inputController.buttonPerk.parent.parent.gameObject.SetActive(false);

            // Stops a running countdown pause so that it cannot restore the time scale later.
            StopCoroutine("RealTimePause");

			ShowGamePlayGUI (false);
            Time.timeScale = 0;
        }
    }
    /// <summary>
    /// The counterpart of PauseGameNoEffect: it sets Time.timeScale back to 1 right away and shows
    /// the perk group again.
    /// </summary>
    public void ResumeGameOnEffect()
    {
        if (InPauseMenu)
        {

            Debug.Log("ResumeGameOnEffect");


            pauseMenuController.pauseCamera.enabled = (false);
            inputController.buttonPerk.parent.parent.gameObject.SetActive(true);

            StopCoroutine("RealTimePause");

			ShowGamePlayGUI (true);
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// The full pause: it stops and mutes the gameplay music and turns on the grayscale effect.
    /// While the guide state is 1 it runs even when already paused.
    /// </summary>
    public void PauseGame()
    {
        int eff = ToolsFun.GetInstance().GetGuideItemState(0);
        if (!InPauseMenu ||eff==1)
        {

            pauseMenuController.pauseCamera.enabled = (true);

            musicManager.StopCoroutine("FadeGameplayMusic");
            musicManager.StopMusic();
            pauseMenuController.mainCameraGrayscaleEffect.enabled = true;

            StopCoroutine("RealTimePause");

			ShowGamePlayGUI (false );
            Time.timeScale = 0;
        }
    }


	


    public void PauseMusic()
    {
        musicManager.StopCoroutine("FadeGameplayMusic");
		musicManager.StopMusic();
    }

    /// <summary>
    /// Restarts the gameplay music fade on the instance's music manager after stopping any fade
    /// already running.
    /// </summary>
    public void ResumeMisuc()
    {
        

        Instance.musicManager.StopCoroutine("FadeGameplayMusic");
        Instance.musicManager.StartCoroutine("FadeGameplayMusic", true);
    }

    /// <summary>
    /// Unlike ResumeGameOnEffect, this does not set Time.timeScale itself. It leaves control off
    /// and hands the rest to Handler.OnResumeGamePrepare.
    /// </summary>
    public void ResumeGame()
    {
        if (InPauseMenu)
        {

            pauseMenuController.pauseCamera.enabled = (false);
			
            pauseMenuController.mainCameraGrayscaleEffect.enabled = false;

			ShowGamePlayGUI (true);
           ResumeGameFromPause();

        }
    }

	public void CloseByPointsTip(){
		ResumeGame ();

		updateAllText ();


	}

	/// <summary>
	/// Reads the counts straight from ToolsFun and does not refresh the PlayerPrefs copy that
	/// GetItemCount uses.
	/// </summary>
	public void updateAllText(){
		 m_dianmingText.text = "" + ToolsFun.GetInstance().GetItemCount(0);
		m_changeRoleText.text = "" + ToolsFun.GetInstance().GetItemCount(1);
		m_stopRodamText.text = "" + ToolsFun.GetInstance().GetItemCount(2);
	}
	
	/// <summary>
	/// Does nothing while this GameObject is inactive in the hierarchy; otherwise it pauses and
	/// opens the purchase panel.
	/// </summary>
	public void ShowItemPurchase(){
		//if not-active in hierarchy, don't process
		if(!this.gameObject.activeInHierarchy){
            return;
		}

		PauseGame();
		m_panel.SetActive (true);
		
	}

	/// <summary>
	/// Makes sure this GameObject is active, resumes and then refreshes the item labels after a
	/// possible purchase.
	/// </summary>
	public void CloseItemPurchase(){
		m_panel.SetActive(false);
		gameObject.SetActive (true);

		ResumeGame ();

		updateAllText ();
	}
	


	/// <summary>
	/// Index 0 is the dianming button, 1 change-role and 2 stop; any other index does nothing.
	/// </summary>
	public void enableDianming(int index){
		UnityEngine.UI.Button button=null;
		if(index == 0){
			button = m_dianmingButton.GetComponent<UnityEngine.UI.Button>();
		}else if(index == 1){
			button = m_changeRoleButton.GetComponent<UnityEngine.UI.Button>();
		}else if(index == 2){
			 button = m_stopRodamButton.GetComponent<UnityEngine.UI.Button>();
		
		}
		
		if(button){
			button.enabled = true;
		}
	}

	public void enableChangeRole(){
		UnityEngine.UI.Button button =  m_changeRoleButton.GetComponent<UnityEngine.UI.Button>();
		if (button) {
			button.enabled = true;
		}
	}

	public void enableStop(){
		UnityEngine.UI.Button button =  m_stopRodamButton.GetComponent<UnityEngine.UI.Button>();
		if (button) {
			button.enabled = true;
		}
	}


	
	private List<Portal> portals;
	
	public void RegisterPortals(Portal portal) {
		portals.Add(portal);
	}
	
	private Dracula dracula;

	public void RegisterDracula(Dracula dracula) {
		this.dracula = dracula;
	}

	/// <summary>
	/// Waits the same 10 seconds as the slowdown cooldown in scaled time. The perk button only
	/// returns if the game is not paused and the perk is still active.
	/// </summary>
	public IEnumerator DisplayPerkButtonWhenSlowdownIsAvailableAgain()
	{
		yield return new WaitForSeconds(10.0f);
		if (!InPauseMenu)
		{
			if (playerController.ActivePerk[3])
			{
				inputController.SetPerkButtonActive(true);
			}
		}
	}
	
	/// <summary>
	/// Applies the percentage to every enemy currently listed as active by Instantiator.
	/// </summary>
	public void SetAllEnemiesToSpeedPercent(float movementPercent)
	{
		foreach (EnemyModel model in Instantiator.Instance.activeEnemies)
		{
			model.SetEnemySpeedTo(movementPercent);
		}
	}
	
	public Vector3 GetRndSpawnPosition()
	{
		// Random.Range with int arguments never returns the upper bound, so the index is always a
		// valid pool position.
		int index = UnityEngine.Random.Range(0, playerSpawnPositions.Items.Count);
		return playerSpawnPositions[index].transform.position;
	}
	
	public float GetPropertyValue(PlayerType.CharacterType aCharacterType, int aPropertyIndex)
	{
		// Uses the stored level for the character, which defaults to 0.
		return GetPropertyValue(aCharacterType, aPropertyIndex, GetCharacterLevel(aCharacterType));
	}
	
	/// <summary>
	/// Maps the level's raw value from the level-0-to-last-level range onto the card's min-to-max
	/// range. With levels [10, 20, 30, 50], level 2 and a range of 1 to 5, the result is 1 + (30 -
	/// 10) * 4 / 40 = 3.
	/// </summary>
	public float GetPropertyValue(PlayerType.CharacterType aCharacterType, int aPropertyIndex, int characterLevel)
	{
		CharacterCard theCard = pauseMenuController.characterUpgradeMenus[(int)aCharacterType];
		
		// Cards are looked up by enum value; a mismatch is logged, but the lookup goes ahead
		// anyway.
		if (theCard.playerType !=  aCharacterType) {
			DebugMuffin.LogError("upgrade menus are not ordered in the objectPool");
		}

		
		float value = theCard.propertyValues[aPropertyIndex].percentActiveByLevel[characterLevel];

		float baseValue = theCard.propertyValues[aPropertyIndex].percentActiveByLevel[0];
		float maxValue = theCard.propertyValues[aPropertyIndex].percentActiveByLevel[theCard.propertyValues[aPropertyIndex].percentActiveByLevel.Length - 1];
		
		float minPropertyValue = theCard.minMaxValuesPerProperty[aPropertyIndex].minValue;
		float maxPropertyValue = theCard.minMaxValuesPerProperty[aPropertyIndex].maxValue;
		
		float normalizedValue = minPropertyValue + (value - baseValue) * (maxPropertyValue - minPropertyValue) / (maxValue - baseValue);
		
		return normalizedValue;
	}
	
	public int GetCharacterLevel(PlayerType.CharacterType charType) {
		return PrefKeeper.GetValueCSPM(charType.ToString(), 0);
	}
	
	public void UpdateBossHealthBar(float healthPercent) {
		if (BossHealthBar) {
			BossHealthBar.UpdateProgressBar(healthPercent); 
		}
	}
	
	/// <summary>
	/// The three achievement updates run on three separate frames. The kill count is reset only
	/// after all three have read it.
	/// </summary>
	public IEnumerator PlayerAchievementChecks(PlayerType currentPlayerType)
	{
		yield return null;
		
		AchievementManager.PlayerKillLoadingTipsUpdate(currentPlayerType);
		
		yield return null;
		AchievementManager.AchCharacterKillCheck (currentPlayerType);
		
		yield return null;
		AchievementManager.PlayerUsedLoadingTipsUpdate(currentPlayerType);

		currentPlayerType.STATS_KILL_COUNT = 0;
	}
	
	/// <summary>
	/// Item labels are refreshed either way. When showing, the item buttons stay hidden in guide
	/// state 1 and outside single player. The handler's GUI and muffin counter, the perk button,
	/// lives, rage bar and boss bar are set up again, and control buttons stay hidden on controller
	/// and set-top builds.
	/// </summary>
	public void ShowGamePlayGUI(bool aValue)
	{
		updateAllText ();

		SetItemEnable (aValue);
		if (aValue)
		{
                int eff = ToolsFun.GetInstance().GetGuideItemState(0);
                if (eff == 1)
                {
                    SetItemEnable(false);
                }
        if (PrefsWriter.PlayMode != PlayMode.SinglePlayer)
        {
            SetItemEnable(false);
        }
		}
		inputController.buttonPerk.parent.parent.gameObject.SetActive(aValue);
		if (aValue)
		{
			inputController.SetPerkButtonActive(false);
            Handler.ShowGUI();
            Handler.ResetInGameMuffinCount();
			Handler.UpdateInGameMuffinCount();



			inputController.SetPerkButtonActive(playerController.ActivePerk[3]);
            inputController.InitUI();
			inputController.PlayerControllerRef = playerController;
			inGameMessageTextCentered.gameObject.SetActive(false);

            UpdateExtraLivesUI(playerController.ExtraLifesAvailable);
			
			
			if (rageModeEnabled) {
				RageProgressBar.transform.parent.gameObject.SetActive(true);
			} else {
				RageProgressBar.transform.parent.gameObject.SetActive(false);
			}
			


			if (BossHealthBar) {
				BossHealthBar.transform.parent.gameObject.SetActive(false);
			}
			// The boss bar is hidden first and shown again only when a lava boss is registered.
			if (Diablo) {
				BossHealthBar.transform.parent.gameObject.SetActive(true);
			}
			
			//In PSP Phone disable control buttons if slided
			if ( ConditionalCompile.PSPhoneSlided || GConst.AmazonStreamingBox || GConst.OuyaBuild || GConst.GameStickBuild || JoyStickInputHelper.IsSHIELD || MogaController.connected || JoyStickInputHelper.OuyaController || JoyStickInputHelper.SamsungController)
			{ 
				SetControlButtonsActive(false);
			}

		}
		
		// Multiplayer notices are hidden every time, whether the GUI is shown or hidden.
		textMultiplayerNotifications.gameObject.SetActive(false);
	}


	/// <summary>
	/// The InputController item buttons are only ever switched off in this class. The visible item
	/// buttons are the m_ objects set here.
	/// </summary>
	public void SetItemEnable(bool enable){
		inputController.buttonDianming.gameObject.SetActive(false);
		inputController.buttonChangeRole.gameObject.SetActive(false);
		inputController.buttonStop.gameObject.SetActive(false);

		m_dianmingButton.SetActive(enable);
		m_changeRoleButton.SetActive(enable);
		m_stopRodamButton.SetActive(enable);
	
	}

	/// <summary>
	/// Switches the touch movement, attack, jump and pause buttons and the m_ item buttons
	/// together.
	/// </summary>
	public void SetControlButtonsActive(bool value) {
		inputController.buttonLeft.gameObject.SetActive(value);
		inputController.buttonAttack.gameObject.SetActive(value);
		inputController.buttonRight.gameObject.SetActive(value);
		inputController.buttonJump.gameObject.SetActive(value);
		inputController.buttonPause.gameObject.SetActive(value);

		inputController.buttonDianming.gameObject.SetActive(false);
		inputController.buttonChangeRole.gameObject.SetActive(false);
		inputController.buttonStop.gameObject.SetActive(false);

		m_dianmingButton.SetActive(value);
		m_changeRoleButton.SetActive(value);
		m_stopRodamButton.SetActive(value);

	}
	
	/// <summary>
	/// Shows a full boss bar only when a lava boss is registered.
	/// </summary>
	public void ShowBossHealthBar() {
		if (lavaBoss) {
			BossHealthBar.transform.parent.gameObject.SetActive(true);
			BossHealthBar.UpdateProgressBar(1.0f);
		}
	}
	
	
	/// <summary>
	/// Only icons that are active are animated away, and no pop sound is played.
	/// </summary>
	public void HideAllExtraLives() {
		for (int i=0; i<3; i++) {
			if (playerLivesUI[i].activeInHierarchy) {
				StartCoroutine(HideExtraLife(i, false));
			}
		}
	}
	
	/// <summary>
	/// Rage mode is turned on once the gathered total reaches the Bull requirement, outside demo
	/// mode. The bar is set up and the kill count reset only on the exact total: with a requirement
	/// of 100, a total of 100 sets up the bar, while 101 only keeps the flag on.
	/// </summary>
	public void CheckIfBullUnlocked(int totalMuffinsGathered)
	{
		//if Bull is unlocked
		if (totalMuffinsGathered >= pauseMenuController.characterUpgradeMenus[(int)PlayerType.CharacterType.Bull].muffinsRequiredToUnlock && 
			!GConst.DemoModeCharacters)
		{
			if (totalMuffinsGathered == pauseMenuController.characterUpgradeMenus[(int)PlayerType.CharacterType.Bull].muffinsRequiredToUnlock)
			{	
				RageProgressBar.transform.parent.gameObject.SetActive(true);
				RageProgressBar.Init();
				Handler.KillCount = 0;
				RageProgressBar.UpdateProgressBar(0.0f);

Debug.Log ("CheckIfBullUnlocked");
				//enable ragemode just once
			}
			
			rageModeEnabled = true; 

		}
	}
	
	public void ResumeGameFromPause()
	{
		StopCoroutine("RealTimePause");
		ResumeGamePrepare();
	}



	
	/// <summary>
	/// Shows one more icon than the extra-life count: 2 shows three icons, 1 shows two and anything
	/// else shows one or none. A drop of one life animates the removed icon away; a drop from 2
	/// straight to 0 hides all icons at once.
	/// </summary>
	public void UpdateExtraLivesUI(int extraLives) {
		switch (extraLives) {
		case 2:
			playerLivesUI[0].SetActive(true);
			playerLivesUI[1].SetActive(true);
			playerLivesUI[2].SetActive(true);
			
			// Cancels a running hide tween, so an icon that was being hidden returns at full
			// scale.
			iTween.StopByName(playerLivesUI[0], "hideExtraLife");
			iTween.StopByName(playerLivesUI[1], "hideExtraLife");
			iTween.StopByName(playerLivesUI[2], "hideExtraLife");
			
			playerLivesUI[0].transform.localScale = Vector3.one * extraLivesInitialScale;
			playerLivesUI[1].transform.localScale = Vector3.one * extraLivesInitialScale;
			playerLivesUI[2].transform.localScale = Vector3.one * extraLivesInitialScale;

			currentExtraLivesToShow = 2;

			break;
		case 1:
			if (currentExtraLivesToShow == 2) {
				StartCoroutine(HideExtraLife(2, true));
			}
			else {
				playerLivesUI[2].SetActive(false);
			}
			playerLivesUI[0].SetActive(true);
			playerLivesUI[1].SetActive(true);
			
			iTween.StopByName(playerLivesUI[0], "hideExtraLife");
			iTween.StopByName(playerLivesUI[1], "hideExtraLife");
			
			playerLivesUI[0].transform.localScale = Vector3.one * extraLivesInitialScale;
			playerLivesUI[1].transform.localScale = Vector3.one * extraLivesInitialScale;
			currentExtraLivesToShow = 1;

			break;
		default:
			// Icon 1 is animated away, but it is only switched off when the coroutine ends.
			if (currentExtraLivesToShow == 1) {
				StartCoroutine(HideExtraLife(1, true));
				playerLivesUI[0].SetActive(true);
				playerLivesUI[2].SetActive(false);
				iTween.StopByName(playerLivesUI[0], "hideExtraLife");
				playerLivesUI[0].transform.localScale = Vector3.one * extraLivesInitialScale;
			}
			else {
				playerLivesUI[0].SetActive(false);
				playerLivesUI[1].SetActive(false);
				playerLivesUI[2].SetActive(false);
			}
			currentExtraLivesToShow = 0;

			break;
		}
	}
	

    /// <summary>
    /// Counts real time, so it still finishes while Time.timeScale is 0. It is started by name so
    /// that the pause and resume methods can stop it.
    /// </summary>
    private IEnumerator RealTimePause(float amount)
    {
          float destinationTime = Time.realtimeSinceStartup + amount;
          while (Time.realtimeSinceStartup <= destinationTime)
          {
                yield return (null);
          }
          yield break;
    }
	

	/// <summary>
	/// Player control stays off until the handler's resume sequence gives it back.
	/// </summary>
	private void ResumeGamePrepare()
	{
		playerController.controllable = false;
		Instance.musicManager.StopCoroutine("FadeGameplayMusic");
		Instance.musicManager.StartCoroutine("FadeGameplayMusic", true);
		Handler.OnResumeGamePrepare();
	}
	
	public void ShowWaitingMessage()
	{
		popUpSystem.ShowStatusMessage(Language.Instance.GetText("WAITING_FOR_PLAYERS"));
	}
	
	/// <summary>
	/// Shows 3, 2 and 1, each for one real second, then lets the handler restore the time scale.
	/// Stopping RealTimePause elsewhere ends this countdown early.
	/// </summary>
	public IEnumerator CountDownAndStartGame()
	{
		DebugConsole.Log("Counting Down and Starting Game");
		popUpSystem.HideStatusMessage(false);
		inGameMessageTextCentered.gameObject.SetActive(true);
		
		int i = 3;


		
		while (i > 0)
		{
			inGameMessageTextCentered.SetText(i.ToString(), true);
			yield return StartCoroutine("RealTimePause", 1.0f);
			i--;
		}
		
		inGameMessageTextCentered.gameObject.SetActive(false);

		Handler.OnRestoreTimeScale();
	}
	
	private IEnumerator HideExtraLife(int lifeIndex, bool playSound) {
		// The tween is named so that UpdateExtraLivesUI can cancel it. The pop sound plays after
		// 0.3 seconds and the icon is switched off after 0.5 seconds, when the 0.5-second shrink
		// is done.
		iTweenExtensions.ScaleTo(playerLivesUI[lifeIndex], Vector3.zero, 0.5f, 0.0f, EaseType.easeInElastic, "hideExtraLife");
		yield return new WaitForSeconds(0.3f);
		
		if (playSound) {
			AudioUtils.PlayClipAtPoint(soundPop, transform.position);
		}
		
		yield return new WaitForSeconds(0.2f);
		playerLivesUI[lifeIndex].SetActive(false);
	}

	
	/// <summary>
	/// The pause state is taken from the pause camera alone, so every pause and resume method must
	/// switch that camera.
	/// </summary>
	public bool InPauseMenu {
		get {
			return pauseMenuController.pauseCamera.enabled;
		}
	}
	
	/// <summary>
	/// Turns the slot buttons of all cards on or off, except the given card.
	/// </summary>
	internal void SetEnableCharCardsInBackground(bool p, CharacterCard except)
	{
		foreach( CharacterCard card in pauseMenuController.characterUpgradeMenus.Items )
		{
			if( card != except)
			{
				card.buttonSlot.enabled = p;
			}
		}
	}



	
	/// <summary>
	/// Replaces the pool and records every spawn point's current position in pool order, for
	/// ResetToInitialPlayerSpawnPosition.
	/// </summary>
	public void InititializePlayerSpawnPositions(Transform playerSpawnPointsPool) {


		playerSpawnPositions = new ObjectPool<Transform>(playerSpawnPointsPool);
		initialPlayerSpawnPositions = new List<Vector3>();
		foreach (Transform tr in playerSpawnPositions.Items) {
			initialPlayerSpawnPositions.Add(tr.position);
		}
	}

    /// <summary>
    /// Checks the same level number as ChristmasLevelLoaded.
    /// </summary>
    public void ShowChristmasTip()
    {
        if (LEVEL_ACTUALLY_LOADED == 9)
        {

            m_christmasTip.SetActive(true);
        }

    }

    /// <summary>
    /// Respawns the player at the first spawn point and resumes with time scale 1. In single player
    /// all enemies are cleared. A recorded enemy is then spawned again with a random side value of
    /// -1, 0 or 1. The angry record is cleared after its respawn.
    /// </summary>
    public void RevivePlayer()
    {
        playerController.StopMovingByItself = false;
		ShowGamePlayGUI (true);
        Handler.OnPlayerControllerSurvivedFire(playerController, playerSpawnPositions[0].position);
		ResumeGameOnEffect ();

        if (Handler is SinglePlayer)
        {
            ((SinglePlayer)Handler).ClearAllEnemy();
        }
        bool angryValue = ToolsFun.GetInstance().GetAnagry();
        if (angryValue)
        {

            int angryEnemyType = ToolsFun.GetInstance().GetAnagryType();
            int angryEnemyPoolIndex = ToolsFun.GetInstance().GetAnagryPoolIndex();
            Handler.OnInstantiatorSpawnedEnemy(angryEnemyType, angryEnemyPoolIndex, UnityEngine.Random.Range(-1, 2),angryValue);

            ToolsFun.GetInstance().SetAnagry(false, 0, 0);
        }

        bool hadFlyEnemy = ToolsFun.GetInstance().HadFlyEnemy();
        if (hadFlyEnemy)
        {
            
            int flyEnemyPoolIndex = ToolsFun.GetInstance().HadFlyEnemyIndex();
            Handler.OnInstantiatorSpawnedEnemy(2, flyEnemyPoolIndex, UnityEngine.Random.Range(-1, 2),false);
        }
        

     


    }


}
