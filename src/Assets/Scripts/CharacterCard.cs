using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class CharacterCard : MonoBehaviour {
	private bool m_showShopTip = false;
	public static CharacterCard theMenuThatIsZooming;

	public int m_levelUpIndex = 0;
	public List<ProgressBar> properties;
	public List<ProgressBar> propertiesNextLevel;
	public Button buttonUpgrade;
	public Button m_buttonLevelUpOk;
	public Button m_buttonLevelUpCancel;
	public GameObject m_levelUpTipObj;
		public GameObject m_shopTipObj;
		public GameObject m_papaerObj;
		Transform m_paperObjTransformCopy;
		public GameObject m_lastLevelUpTipObj;
	public Button m_buttonLastLevelUpOk;
	public Button m_buttonLastLevelUpCancel;
		public Button m_buttonShopTipOk;
		public Button m_buttonShopTipCancel;
	public int requiredPlayerLevelToUnlock = 1;
	public Button buttonSlot;
	public bool characterReady = true;

	public GameObject m_upSongBingNeed;
	public TextMesh m_levelUpSongBingText;
	public TextMesh m_levelUpTimeText;
	public TextMesh m_lastUpTimeText1;
	public GameObject m_lastUpTimeText1Bkg;

	public int m_lastLevelUpIndex = 0;

	

	public Renderer star1;
	public Renderer star2;
	public Renderer star3;
	public Material starFullMaterial;
	public Material starEmptyMaterial;
	public Material thumbLockedMaterial;
	public Material characterMaterial;
	public TextMesh textLevelZoomedIn;
	public TextMesh textCharacterDescription;

	public int[] pointsRequiredPerLevelUpgrade;

	[Serializable]
	public class MinMaxValuePair{
		public float minValue;
		public float maxValue;
	}
	
	public MinMaxValuePair[] minMaxValuesPerProperty;

	[Serializable]
	public class ValueWRTLevelArray{
		public int[] percentActiveByLevel;
	}
	public ValueWRTLevelArray[] propertyValues;
	public int muffinsRequiredToUnlock;

	private enum CharacterStatus{Locked = 0, Unlocked = 1}
	public PlayerType.CharacterType playerType;
	public enum UpgradeMenuState{Zooming, ZoomedIn, ZoomedOut}
	protected int currentLevel;
	
	public Transform zoomedInTransform;
	public Renderer thumbImageZoomedIn;
	public Renderer thumbImageZoomedOut;
	
	private Transform xForm;
	private CharacterStatus characterStatus;
	private UpgradeMenuState currentState = UpgradeMenuState.ZoomedOut;
	private Transform zoomedOutTransform;
	private int maxLevel;
	public GameObject m_guideLifeObj;
	
	public event EventHandler clickedWhenLocked;

	private string[] m_levelUpStateName = new string[]{
		"Character Upgrade Menu_01__Knight", "Character Upgrade Menu_02__Gnome", 
		"Character Upgrade Menu_03__Mage", "Character Upgrade Menu_04__Archer", 
		"Character Upgrade Menu_05__Cyclops", "Character Upgrade Menu_06__NinjaKitty", 
		"Character Upgrade Menu_07__Dragon", "Character Upgrade Menu_08__Monkey",
		"Character Upgrade Menu_09__Unicorn", "Character Upgrade Menu_10__Zombie", 
		"Character Upgrade Menu_11__Grizzly", "Character Upgrade Menu_12__Bird",
		"Character Upgrade Menu_13__Frog", "Character Upgrade Menu_14__RainbowMan", 
		"Character Upgrade Menu_15__Bull", "Character Upgrade Menu_16__PumpKing", 
		"Character Upgrade Menu_17__Panda", "Character Upgrade Menu_18__Yeti", 
		"Character Upgrade Menu_19__ExtraLife", "Character Upgrade Menu_20__ExtraPerk"};

	public int CurrentLevel{
		get{ return currentLevel; }
	}

	static bool m_showTip = false;

	protected virtual void SetStarsLevel(int starsLevel){
		
		if( characterReady == false ) {
			star1.gameObject.SetActive(false);
			star2.gameObject.SetActive(false);
			star3.gameObject.SetActive(false);
		} else { 
			switch(maxLevel){
			case 1: star1.gameObject.SetActive(true); star2.gameObject.SetActive(false); star3.gameObject.SetActive(false); break;
			case 2: star1.gameObject.SetActive(true); star2.gameObject.SetActive(true); star3.gameObject.SetActive(false); break;
			case 3: star1.gameObject.SetActive(true); star2.gameObject.SetActive(true); star3.gameObject.SetActive(true); break;
			}
			switch(starsLevel){
			case 0: star1.gameObject.SetActive(false); star2.gameObject.SetActive(false); star3.gameObject.SetActive(false); break;
			case 1: star1.sharedMaterial = starFullMaterial;  star2.sharedMaterial = starEmptyMaterial;  star3.sharedMaterial = starEmptyMaterial; break;
			case 2: star1.sharedMaterial = starFullMaterial;  star2.sharedMaterial = starFullMaterial;  star3.sharedMaterial = starEmptyMaterial; break;
			case 3: star1.sharedMaterial = starFullMaterial;  star2.sharedMaterial = starFullMaterial;  star3.sharedMaterial = starFullMaterial; break;
			}

			//添加升级这个角色需要的歌饼数量.
			if(currentLevel < pointsRequiredPerLevelUpgrade.Length) {
				int count = pointsRequiredPerLevelUpgrade[currentLevel];
				setSongBingCount(count);
			} else {
				m_upSongBingNeed.SetActive(false);
			}
		}
	}

	public void setSongBingCount(int count){
		if (m_levelUpSongBingText) {
			m_levelUpSongBingText.SetText("x" + count);
		}
	}

	private IEnumerator Zoom(){
		if(characterStatus == CharacterStatus.Locked){
			if(clickedWhenLocked!=null) clickedWhenLocked(this, null);
			iTweenExtensions.PunchRotation(gameObject, Vector3.forward * 20, 1, 0);
			AudioUtils.PlayClipAtPoint(GamePlayController.Instance.pauseMenuController.upgradeNotPossibleSound,xForm.position);
			yield return new WaitForSeconds(1);
		} else {
			theMenuThatIsZooming = this;
			if(buttonUpgrade != null) buttonUpgrade.gameObject.SetActive(false);
			UpgradeMenuState stateBeforeZooming = currentState;	
			currentState = UpgradeMenuState.Zooming;
			Transform destinationMenu;
			
			
			if(stateBeforeZooming == UpgradeMenuState.ZoomedOut){
				Debug.Log (" to max");
				//zooming in
				destinationMenu = zoomedInTransform;
				this.textLevelZoomedIn.transform.parent.parent.gameObject.SetActive(true);

				if(!characterReady) {
					buttonUpgrade.transform.parent.gameObject.SetActive(false);
					textLevelZoomedIn.gameObject.SetActive(false);
					textCharacterDescription.SetText("COMING_SOON_CHARACTER");
				}

				UpdateProperties();
				if(buttonUpgrade != null && currentLevel + 1 > MaxLevel){
					buttonUpgrade.gameObject.SetActive(false);
					buttonSlot.excludeButtons.Clear();
				}
				GamePlayController.Instance.SetEnableCharCardsInBackground(false,this);
				AudioUtils.PlayClipAtPointWithPitchAndVolume(GamePlayController.Instance.pauseMenuController.cardFlipSound,xForm.position,1,1);
				GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.enabled = false;
				GamePlayController.Instance.pauseMenuController.buttonBuyPoints.enabled = false;
				iTweenExtensions.MoveTo(gameObject, destinationMenu.position, 0.5f, 0, EaseType.easeOutExpo);
				iTweenExtensions.ScaleTo(gameObject, destinationMenu.localScale, 0.5f, 0, EaseType.spring);
				iTweenExtensions.RotateTo(gameObject, destinationMenu.localEulerAngles, 0.7f, 0, EaseType.easeOutQuint);
				iTweenExtensions.ScaleTo(m_papaerObj, m_paperObjTransformCopy.localScale, 0.25f, 0, EaseType.spring);
				yield return new WaitForSeconds(0.7f);
			} else {
				//zooming out
				GamePlayController.Instance.SetEnableCharCardsInBackground(true,this);
				AudioUtils.PlayClipAtPointWithPitchAndVolume(GamePlayController.Instance.pauseMenuController.cardFlipBackSound,xForm.position,1,1);
				destinationMenu = zoomedOutTransform;
				GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.setSelectedOnEnable = false;
				GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.enabled = true;
				GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.setSelectedOnEnable = true;
				GamePlayController.Instance.pauseMenuController.buttonBuyPoints.enabled = true;
				iTweenExtensions.MoveTo(gameObject, destinationMenu.position, 0.5f, 0, EaseType.easeOutExpo);
				iTweenExtensions.ScaleTo(gameObject, destinationMenu.localScale, 0.5f, 0, EaseType.spring);
				Vector3 scale = new Vector3(m_paperObjTransformCopy.localScale.x * 0.3f, m_paperObjTransformCopy.localScale.y * 0.3f, m_paperObjTransformCopy.localScale.z * 0.3f);
				iTweenExtensions.ScaleTo(m_papaerObj, scale, 0.25f, 0, EaseType.spring);
				iTweenExtensions.RotateTo(gameObject, destinationMenu.localEulerAngles, .5f, 0, EaseType.spring);
				yield return new WaitForSeconds(0.2f);
				this.textLevelZoomedIn.transform.parent.parent.gameObject.SetActive(false);

			}
			currentState = (stateBeforeZooming == UpgradeMenuState.ZoomedIn) ? UpgradeMenuState.ZoomedOut : UpgradeMenuState.ZoomedIn;
			if(buttonUpgrade!=null){
				if(currentState == UpgradeMenuState.ZoomedIn && currentLevel + 1 <= MaxLevel && characterReady){

					int levelUpState = ToolsFun.GetInstance().GetCurrentLevelUpState(m_levelUpStateName[m_levelUpIndex]);
					if(levelUpState == 0) {
						buttonUpgrade.gameObject.SetActive(true); 
					} else {
						buttonUpgrade.gameObject.SetActive(false); 
					}
					buttonUpgrade.ComputeRectangleBoundaries();
					if(!buttonSlot.excludeButtons.Contains(buttonUpgrade)) {
						buttonSlot.excludeButtons.Add(buttonUpgrade);
					}

					if(characterStatus == CharacterStatus.Locked){
						textLevelZoomedIn.SetText(Language.Instance.GetText("CHARACTER_NAME_" + (int)playerType) + " - " + Language.LevelNumberLanguageOrder(Language.Instance.GetText("LEVEL")," ",(currentLevel + 1).ToString()));
						SetStarsLevel(currentLevel + 1);
					}
				} else {
					buttonUpgrade.gameObject.SetActive(false);
					buttonSlot.excludeButtons.Clear();
				}
			}

			if(currentState == UpgradeMenuState.ZoomedOut){
				Button.focusedButton.Selected = false;
				buttonSlot.Selected = true;
				buttonSlot.ComputeRectangleBoundaries();
				theMenuThatIsZooming = null;
				buttonSlot.pollForKeys.Clear();
				GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.pollForKeys.Add(KeyCode.UpArrow);
				GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.pollForKeys.Add(KeyCode.Escape);
			} else {
				buttonSlot.Selected = false;
				if(buttonUpgrade.gameObject.activeInHierarchy) buttonUpgrade.Selected = true;
				buttonSlot.pollForKeys.Add(KeyCode.UpArrow);
				buttonSlot.pollForKeys.Add(KeyCode.Escape);
				GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.pollForKeys.Clear();
				buttonSlot.SetButtonBoundaries(new Rect(0,0,Screen.width,Screen.height));
			}
		}		
	}

	public virtual int MaxLevel{
		get{ return propertyValues[0].percentActiveByLevel.Length - 1; }
	}

	void Awake(){
		foreach(ProgressBar prop in properties){
			prop.Init();
		}

		foreach(ProgressBar prop in propertiesNextLevel){
			prop.Init();
		}

		if(textCharacterDescription){
			#if UNITY_EDITOR
			textCharacterDescription.SetText("CHARACTER_DESCRIPTION_" + (int)playerType);
			#else
			textCharacterDescription.SetText("CHARACTER_DESCRIPTION_" + (int)playerType);
			#endif
		}
		if(propertyValues.Length>0){
			maxLevel = propertyValues[0].percentActiveByLevel.Length;
		}
		buttonUpgrade.clicked += OnButtonUpgradeClicked;
		buttonSlot.clicked += OnButtonSlotClicked;
	}

	
	public void OnButtonLevelUp(object sender, EventArgs args){
		if(m_showShopTip){
			return;
		}
		int pointCount = ToolsFun.GetInstance().GetPointCount();
		Debug.Log("OnButtonLevelUp!!!!!!!!!");
		if(pointCount >= 10){
			OnButtonCloseLevelUpTip(null, System.EventArgs.Empty);
			pointCount -= 10;
			GamePlayController.Instance.PrefKeeper.SetValueCS("L.U.P.", pointCount);
			GamePlayController.Instance.PrefKeeper.LevelUpPoints = pointCount;

			levelUp();

			//充值统计	
			if(m_levelUpIndex < 18) {
				PurchaseAndroid.getInstance().SendEevent(28,"heroId" + m_levelUpIndex,"heroId" + currentLevel,"");
			}
		} else {
			#if UNITY_EDITOR
			//前往商店页面.
			Debug.Log("go on to show tip ----");
			ShowShopTip();
			#else
			ShowShopTip();
			#endif
		}
	}

	public void OnButtonCloseLevelUpTip(object sender, System.EventArgs args){
		if(m_showShopTip){
			return;
		}
		m_buttonLevelUpOk.clicked -= OnButtonLevelUp;
		m_buttonLevelUpCancel.clicked -= OnButtonCloseLevelUpTip;
		m_levelUpTipObj.SetActive(false);
		m_showTip = false;
		GamePlayController.Instance.pauseMenuController.m_backFrmLevelUpCharacterObj.SetActive(true);
		GamePlayController.Instance.pauseMenuController.m_buttonBuyPointsObj.SetActive(true);
		Debug.Log("OnButtonCloseLevelUpTip!!!!!!!!!");
	}

		public void ShowShopTip(){
			if(m_showShopTip){
				return;
			}
			m_showShopTip = true;
			m_shopTipObj.SetActive(true);
			m_buttonShopTipOk.clicked += OnShowShopButtonClicked;
			m_buttonShopTipCancel.clicked += OnCancelShopButtonClicked;
		}

		public void OnCancelShopButtonClicked(object sender, System.EventArgs args){
			m_showShopTip = false;
			m_shopTipObj.SetActive(false);
			m_buttonShopTipOk.clicked -= OnShowShopButtonClicked;
			m_buttonShopTipCancel.clicked -= OnCancelShopButtonClicked;

			Debug.Log("OnCancelShopButtonClicked!!!!!!!!!");
		}
		public void OnShowShopButtonClicked(object sender, System.EventArgs args){
			OnCancelShopButtonClicked(sender, args);
			Debug.Log("OnShowShopButtonClicked!!!!!!!!!");
			GamePlayController.Instance.pauseMenuController.ShowShop();
		}


	void Start() {
		xForm = transform;
		zoomedOutTransform = new GameObject().transform;
		zoomedOutTransform.parent = xForm.parent;
		zoomedOutTransform.name = "Zoomed Out Transform for " + playerType;
		zoomedOutTransform.localPosition = xForm.localPosition;
		zoomedOutTransform.localEulerAngles = xForm.localEulerAngles;
		zoomedOutTransform.localScale = xForm.localScale;

		m_paperObjTransformCopy = new GameObject().transform;
		m_paperObjTransformCopy.localScale = m_papaerObj.transform.localScale;
	}

	void OnEnable() {
		resetTimeText ();
		currentLevel = GamePlayController.Instance.PrefKeeper.GetValueCSPM(playerType.ToString(), 0);
		int levelUpState = ToolsFun.GetInstance().GetCurrentLevelUpState(m_levelUpStateName[m_levelUpIndex]);
		if(levelUpState == 1) {
			m_lastUpTimeText1Bkg.SetActive(true);
			m_lastUpTimeText1.gameObject.SetActive(true);
			updateLastTime ();
			if(ToolsFun.GetInstance().GetCurrentLevelUpState(m_levelUpStateName[m_levelUpIndex]) == 1) {
				updateTexdtByOneSecond();
			}
		} else {
			m_lastUpTimeText1Bkg.SetActive(false);
			m_lastUpTimeText1.gameObject.SetActive(false);
		}
		characterStatus = (GamePlayController.Instance.PrefKeeper.MuffinCount >= muffinsRequiredToUnlock && GamePlayController.Instance.PrefKeeper.PlayerLevel >= requiredPlayerLevelToUnlock) ? CharacterStatus.Unlocked : CharacterStatus.Locked;
		bool isUnlocked = ToolsFun.GetInstance().GetPlayerUnLock(playerType);
		if(isUnlocked){
			characterStatus = CharacterStatus.Unlocked;
		}
		if(characterStatus == CharacterStatus.Locked || currentState == UpgradeMenuState.ZoomedOut){
			if(buttonUpgrade != null) buttonUpgrade.gameObject.SetActive(false);
		}
		UpdateProperties();
		SetStarsAndMaterial();
	}

	protected virtual void SetStarsAndMaterial () {
		if(characterStatus == CharacterStatus.Locked ) {
			thumbImageZoomedOut.sharedMaterial = thumbLockedMaterial;
			SetStarsLevel(0);
		} else if(GConst.DemoModeCharacters && CardIndex(playerType) >= GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX) { // i.e. demo mode and character will be shown as unavailable
			Texture thumb = ResourceLoader.LoadLvlUpCharacterThumbSketch(playerType);
			thumbImageZoomedOut.GetComponent<Renderer>().material.SetTexture("_MainTex", thumb);
			SetStarsLevel(0);
		} else {
			SetStarsLevel(currentLevel + 1); 
			thumbImageZoomedOut.sharedMaterial = characterMaterial;
		}
	}

	int CardIndex(PlayerType.CharacterType playerType) {
		for (int ii = 0; ii < GConst.UNLOCK_ORDER.Length; ++ii) {
			if (GConst.UNLOCK_ORDER[ii] == playerType) {
				return ii;
			}
		}
		return 0;
	}

	public IEnumerator DeactivateUpgradeButtonsBoundariesDelayed(){
		yield return null;
		buttonSlot.excludeButtons.Clear();
	}
	
	protected virtual void UpdateProperties(){
		currentLevel = Mathf.Clamp(currentLevel, 0, propertyValues[0].percentActiveByLevel.Length-1);
		for(int i=0; i<properties.Count; ++i){
			properties[i].UpdateProgressBar(propertyValues[i].percentActiveByLevel[currentLevel] / 100f);

			//对下一级属性的描述只用0..1之间的值.
			propertiesNextLevel[i].UpdateProgressBar((float)propertyValues[i].percentActiveByLevel[Mathf.Clamp(currentLevel + 1,0,(characterStatus == CharacterStatus.Locked) ? currentLevel:maxLevel - 1)] / 100f);
		}
		
		if(playerType == PlayerType.CharacterType.Health){
			textLevelZoomedIn.SetText(Language.Instance.GetText("CHARACTER_NAME_" + (int)playerType) + ": " + (currentLevel+1).ToString());
		} else {
			textLevelZoomedIn.SetText(Language.Instance.GetText("CHARACTER_NAME_" + (int)playerType) + " - " + Language.LevelNumberLanguageOrder(Language.Instance.GetText("LEVEL")," ",(currentLevel + 1).ToString()));
		}
		SetStarsLevel(currentLevel + 1);
		thumbImageZoomedIn.material = characterMaterial;
		thumbImageZoomedOut.material = characterMaterial;
		if(currentLevel + 1 > propertyValues[0].percentActiveByLevel.Length-1 && buttonUpgrade != null){
			buttonUpgrade.gameObject.SetActive(false);
			StartCoroutine(DeactivateUpgradeButtonsBoundariesDelayed());
		}else if (buttonUpgrade != null){
			buttonUpgrade.buttonText.SetText(Language.Instance.GetText("UPGRADE") + "\n" + pointsRequiredPerLevelUpgrade[currentLevel] + " " + Language.Instance.GetText("POINTS"));
		}
		
	}

	protected void OnButtonUpgradeClicked(object sender, EventArgs args){
		bool showSongtip = GamePlayController.Instance.pauseMenuController.ShowSongBingTipEnable;

		if(showSongtip) {
			return;
		}
		int pointCount = PrefsWriter.GetValueCS("L.U.P.",0);
		int songBingCount = ToolsFun.GetInstance().GetSongBing();
		int needSongBing = pointsRequiredPerLevelUpgrade[currentLevel];

		if(songBingCount >= needSongBing){
			songBingCount -= pointsRequiredPerLevelUpgrade[currentLevel];
			ToolsFun.GetInstance().SetSongBing(songBingCount);
			ToolsFun.GetInstance().SetCurrentLevelUpState(m_levelUpStateName[m_levelUpIndex], 1);
			ToolsFun.GetInstance().SaveCurrentTimeData(gameObject.name.ToString());
			m_lastUpTimeText1.gameObject.SetActive(true);
			m_lastUpTimeText1Bkg.SetActive(true);
			updateLastTime();
			updateTexdtByOneSecond();
			buttonUpgrade.gameObject.SetActive(false);
			if(GamePlayController.Instance) {
				Debug.Log("mark outline!!!!!!!!!");
				GamePlayController.Instance.pauseMenuController.RefreshPointsText();
			}
			if(GamePlayController.Instance.pauseMenuController.upgradeSound){
				//播放一个升级的声音.
				AudioUtils.PlayClipAtPoint( GamePlayController.Instance.pauseMenuController.upgradeSound, xForm.position);
			}

			//充值层级界面升级统计
			if(m_levelUpIndex < 18) {
				PurchaseAndroid.getInstance().SendEevent(27,"heroId" + m_levelUpIndex,"heroId" + currentLevel,"");
			}

			if(m_levelUpIndex == 18) {
				ToolsFun.GetInstance().SetGuideLifeState(0);
				ToolsFun.GetInstance().SavePlayerData();
				
				m_guideLifeObj.SetActive(false);
				GamePlayController.Instance.pauseMenuController.SetGuideObjectState(false);
			}
			
		} else {
			//have no songBing hint songbing not enough
			GamePlayController.Instance.pauseMenuController.ShowSongBingTipEnable = true;
			GamePlayController.Instance.pauseMenuController.ShowSongBingTip();
		}
	}

	public void resetTimeText() {
		if(m_levelUpIndex <= 17) {//普通人物刷新时间
			if(currentLevel == 0) {
				m_levelUpTimeText.SetText("1:00:00");
			} else if(currentLevel == 1) {
				m_levelUpTimeText.SetText("3:00:00");
			}
		} else {
			m_levelUpTimeText.SetText("8:00:00");
		}


	}

	public void levelUp(){
		currentLevel++;
		ToolsFun.GetInstance().SetLevelUpTimeSub(gameObject.name.ToString(), 0);
		if(currentState == UpgradeMenuState.ZoomedIn && characterReady){
			buttonUpgrade.gameObject.SetActive(true);
		}
		
		UpdateProperties();

		int levelUpState = ToolsFun.GetInstance().GetCurrentLevelUpState(m_levelUpStateName[m_levelUpIndex]);
		if(levelUpState == 1) {
			ToolsFun.GetInstance().SetCurrentLevelUpState(m_levelUpStateName[m_levelUpIndex], 0);
			StopCoroutine("Timer");
			resetTimeText();
			m_lastUpTimeText1.gameObject.SetActive(false);
			m_lastUpTimeText1Bkg.SetActive(false);
		}
		GamePlayController.Handler.OnCharacterLevelUpdate((int)playerType,currentLevel);
		if(GamePlayController.Instance) {
			GamePlayController.Instance.pauseMenuController.RefreshPointsText();
		}

		if(GamePlayController.Instance.pauseMenuController.upgradeSound){
			AudioUtils.PlayClipAtPoint( GamePlayController.Instance.pauseMenuController.upgradeSound, xForm.position);
		}

		//记录冰蛋蛋等级.
		if(m_levelUpIndex == 19) {
			PurchaseAndroid.getInstance().SendEevent(25,"skillLevel" + currentLevel,"","");
		} else if(m_levelUpIndex == 18) {
			if(currentLevel < maxLevel-1) {
			PurchaseAndroid.getInstance().SendEevent(48,"","","");
			} else {
				PurchaseAndroid.getInstance().SendEevent(49,"","","");
			}

		} else {
			//充值层级界面升级统计
			PurchaseAndroid.getInstance().SendEevent(29,"heroId" + m_levelUpIndex,"heroId" + currentLevel,"");
		}
	}


	private void updateLastTime() {
		int secondsLeft = ToolsFun.GetInstance().GetLastSecond(gameObject.name.ToString(), currentLevel, m_levelUpIndex);
		if(secondsLeft <= 0) {
			levelUp ();
		} else {
			int hour = secondsLeft / 3600;
			int remain = secondsLeft % 3600;
			int minute = remain / 60;
			int s = remain - minute * 60;
			if(m_levelUpTimeText){
				string sStr = "" + s;
				if(s < 10) {
					sStr = "0" + s;
				}
				string mStr = "" + minute;
				if(minute < 10) {
					mStr = "0" + minute;
				}
				m_levelUpTimeText.SetText("" + hour + ":" + mStr + ":" + sStr);
				m_lastUpTimeText1.SetText(m_levelUpTimeText.text);
			}
		}
	}
	private void updateTexdtByOneSecond() {
		StartCoroutine ("Timer");
	}
	IEnumerator Timer() {
		while (true) {
			yield return new WaitForSeconds(1.0f);
			updateLastTime ();
		}

	}

	private void OnButtonSlotClicked(object sender, EventArgs args){
		bool showSongtip = GamePlayController.Instance.pauseMenuController.ShowSongBingTipEnable;
		if(showSongtip) {
			Debug.Log("OnButtonSlotClicked enable");
			return;
		}

		if(GamePlayController.Instance.pauseMenuController.IsGuideState() && m_levelUpIndex != 18){
			Debug.Log("OnButtonSlotClicked enable OnButtonSlotClicked enabl !=18");
			return;
		}

		if(m_levelUpIndex == 18 && m_guideLifeObj.activeInHierarchy){
			Debug.Log("OnButtonSlotClicked enable OnButtonSlotClicked enabl ==18");
			return;
		}

		if(m_showTip) {
			Debug.Log("OnButtonSlotClicked enable m_showTip" );
			return;
		}
		
		if(GConst.DemoModeCharacters && CardIndex(playerType) >= GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX && characterStatus != CharacterStatus.Locked ) {
			GamePlayController.Instance.pauseMenuController.ShowBuyMoreCharactersPopUp(true);					
		} else if(theMenuThatIsZooming == null || theMenuThatIsZooming == this){

			if(currentState != UpgradeMenuState.Zooming){

				if(currentState == UpgradeMenuState.ZoomedOut && characterStatus != CharacterStatus.Locked ){//放大时,已解锁
					int levelUpState = ToolsFun.GetInstance().GetCurrentLevelUpState(m_levelUpStateName[m_levelUpIndex]);
					if(levelUpState == 1) {//已经在合成
						showTip();
						return;
					} else {//没有进行合成过程.判断是不是升级完成需要提示续升队列的人物

						if(CurrentLevel < pointsRequiredPerLevelUpgrade.Length) {
							//判断是不是要提示需要续上升级队列中第一个或者最后一个正在刷新时间的人物.
							bool hasLevelUp = false;
							int lastIndex = 0;
							int levelUpCount = 1;
							int lastTime = 0;
							for(int i = 0; i != m_levelUpStateName.Length; i++) {
								int curLevelUpState = ToolsFun.GetInstance().GetCurrentLevelUpState(m_levelUpStateName[i]);
								if(curLevelUpState == 1) {//已经在合成
									hasLevelUp = true;
									string gameNameStr = m_levelUpStateName[i];
									GameObject gameObj = GameObject.Find(gameNameStr);
									CharacterCard card = gameObj.GetComponent<CharacterCard>();
									if(card) {
										int lastLevelUpTime = card.GetLastLevelUpSecond();
										if(lastLevelUpTime > lastTime) {
											lastTime = lastLevelUpTime;
											lastIndex = i;
										}
									} else {
										lastIndex = i;
									}
									levelUpCount = levelUpCount + 1;
								} 
							}
							levelUpCount = levelUpCount -1;
							m_lastLevelUpIndex = lastIndex;
							Debug.Log(" gameObjcet name = " + gameObject.name + " cur index = m_lastLevelUpIndex " + m_lastLevelUpIndex);
							if(hasLevelUp) {//有升级
								int count = ToolsFun.GetInstance().GetLevelUpCount();
								if(levelUpCount >= count) {
									showLevelUpLastTip();
									return;
								}
							}
							
						}

					}
				}

				if(GamePlayController.Instance.pauseMenuController.IsGuideState()) {
					ShowGuideLifeObj();
				}
				StartCoroutine( Zoom() );
			}
		}
	}
	public int GetLastLevelUpSecond() {
		string time = m_lastUpTimeText1.text;
		string[] lastTime = time.Split(':');
		int index = 0;
		int totalSecond = 0;
		foreach(string curValStr in lastTime) {
			int curVal = int.Parse(curValStr);
			if(index == 0) {
				totalSecond = totalSecond + curVal * 3600;
			} else if(index == 1) {
				totalSecond = totalSecond + curVal * 60;
			} else {
				totalSecond = totalSecond + curVal;
			}
			index ++;
		}
		Debug.Log ("time last = " + totalSecond);
		return totalSecond;
	}
	public void showTip() {
		Debug.Log ("showTip cur gameObjName = " + gameObject.name);
		if(!m_showTip){
			m_levelUpTipObj.SetActive(true);
			m_buttonLevelUpOk.clicked += OnButtonLevelUp;
			m_buttonLevelUpCancel.clicked += OnButtonCloseLevelUpTip;
			m_showTip = true;
			m_levelUpTipObj.GetComponent<LevelUptip>().SetCurLevelUpObjName(gameObject.name.ToString());
			GamePlayController.Instance.pauseMenuController.m_backFrmLevelUpCharacterObj.SetActive(false);
			GamePlayController.Instance.pauseMenuController.m_buttonBuyPointsObj.SetActive(false);
		}
	}

	//多角色升级完成时,提示下一个有正在升级的角色
	public void showLevelUpLastTip() {
		Debug.Log ("showLevelUpLastTip cur gameObjName = " + gameObject.name);
		if(!m_showTip){
			m_lastLevelUpTipObj.SetActive(true);
			m_buttonLastLevelUpOk.clicked += OnButtonLastLevelUp;
			m_buttonLastLevelUpCancel.clicked += OnButtonCloseLastLevelUpTip;
			m_showTip = true;
		}

	}

	public void OnButtonLastLevelUp(object sender, EventArgs args){
		if(m_showShopTip){
			return;
		}
		int pointCount = ToolsFun.GetInstance().GetPointCount();
		Debug.Log("OnButtonLastLevelUp!!!!!!!!! curPoint = " + pointCount);
		if(pointCount >= 10){
			OnButtonCloseLastLevelUpTip(null, System.EventArgs.Empty);
			pointCount -= 10;
			GamePlayController.Instance.PrefKeeper.SetValueCS("L.U.P.", pointCount);
			GamePlayController.Instance.PrefKeeper.LevelUpPoints = pointCount;
			string gameNameStr = m_levelUpStateName[m_lastLevelUpIndex];
			Debug.Log(" OnButtonLastLevelUp gameObjcet name = " + gameObject.name + " cur index = m_lastLevelUpIndex " + m_lastLevelUpIndex);
			GameObject gameObj = GameObject.Find(gameNameStr);
			CharacterCard card = gameObj.GetComponent<CharacterCard>();
			if(card) {
				card.levelUp();

				//充值层级界面升级统计
				if(m_levelUpIndex < 18) {
					PurchaseAndroid.getInstance().SendEevent(28,"heroId" + m_levelUpIndex,"heroId" + currentLevel,"");
				}
			}
		} else {
			ShowShopTip();
		}
	}
	public void OnButtonCloseLastLevelUpTip(object sender, System.EventArgs args){
		if(m_showShopTip){
			return;
		}
		m_buttonLastLevelUpOk.clicked -= OnButtonLastLevelUp;
		m_buttonLastLevelUpCancel.clicked -= OnButtonCloseLastLevelUpTip;
		m_lastLevelUpTipObj.SetActive(false);
		m_showTip = false;

		Debug.Log("OnButtonCloseLevelUpTip!!!!!!!!!");
	}

	public void QuickZoomOut(){
		iTween.Stop();
		
		currentState = UpgradeMenuState.ZoomedOut;
		buttonSlot.excludeButtons.Clear();
		xForm.CopyTransform(zoomedOutTransform);
		theMenuThatIsZooming = null;
		buttonSlot.ComputeRectangleBoundaries();
	}

	public UpgradeMenuState CurrentState{ get {return currentState;} }

	public void ShowGuideLifeObj() {
		if (m_guideLifeObj) {
			m_guideLifeObj.SetActive (true);
		}
	}
}
