/*
 * Queues popup messages and shows them one at a time over a grey background, pausing play while
 * each is on screen. The Add methods only build a PopUpMessage subclass, bind it to a window and
 * append it to messageList. ShowAllMessages then runs a coroutine that waits until neither this
 * system nor any excluded system is showing, and pops the next entry. ShowMessageInternal scales
 * the window in from zero, and OnCompleteScaleIn disables pause-menu buttons until
 * HidePopUpMessage or HideSimpleMessage re-enables them. Achievements use their own list and
 * coroutine, which slide one shared window on and off screen, and status messages bypass both
 * queues.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopUpSystem : MonoBehaviour
{
	/// <summary>
	/// Buttons that OnCompleteScaleIn disabled for the current popup. The hide methods re-enable
	/// exactly these, so buttons that were already off stay off.
	/// </summary>
	[SerializeField]
	private List<Button> buttonsThatNeedToBeEnabledBack = new List<Button>();
	/// <summary>
	/// Other popup systems whose visible message holds back this one's queue; ShowAllMessagesCR
	/// polls them through ExcludedPopUpsActive.
	/// </summary>
	public PopUpSystem[] excludedPopUps;
	public PopUpWindow popupLevelUnlocked;
	/// <summary>
	/// Only slideTime gets the 1.0 default here. fadeTime starts at 0 unless set in the Inspector,
	/// and it is the duration of the scale-in tween in ShowMessageInternal.
	/// </summary>
	public float fadeTime, slideTime = 1.0f;
	public PopUpWithDescription popupWithThumbAndDescription;
	public PopUpWindow popupSimple;
	public PopUpStatusWindow popupStatusMessage;
	public PopUpWindowWithHighScore popupHighScore;
	public PopUpWithConfirmButtons popupWithThumbAndConfirmButtons;
	public PopUpWithManyButtons popupRateGame;
	public PopUpWithConfirmButtons popupWithDescriptionAndConfirmButtons;
	public PopUpWithManyButtons popupWithThreeButtons;
	public PopUpWindow popupAchievement;
	public PopUpWithConfirmButtons popupPrestigeModeChoosePrefab;
	private PopUpWithConfirmButtons popupPrestigeModeChoose;
	/// <summary>
	/// Created from the prefab on first access, and again whenever the instance has been destroyed,
	/// because Unity's object truth test treats a destroyed object as false. A new instance
	/// registers its TextMeshes for language updates and starts inactive.
	/// </summary>
	public PopUpWithConfirmButtons PopupPrestigeModeChoose
	{
		get
		{
			if(popupPrestigeModeChoose)
				return popupPrestigeModeChoose;

			popupPrestigeModeChoose = Instantiate(popupPrestigeModeChoosePrefab) as PopUpWithConfirmButtons;
			popupPrestigeModeChoose.gameObject.AddNewTextMeshesToLanguageUpdates();
			popupPrestigeModeChoose.gameObject.SetActive(false);

			return popupPrestigeModeChoose;
		}
	}

	public PopUpWithImages popupTutorialWithImagePrefab;
	private PopUpWithImages popupTutorialWithImage;
	/// <summary>
	/// Same lazy creation as PopupPrestigeModeChoose, from the tutorial image prefab.
	/// </summary>
	public PopUpWithImages PopupTutorialWithImage
	{
		get
		{
			if(popupTutorialWithImage)
				return popupTutorialWithImage;

			popupTutorialWithImage = Instantiate(popupTutorialWithImagePrefab) as PopUpWithImages;
			popupTutorialWithImage.gameObject.AddNewTextMeshesToLanguageUpdates();
			popupTutorialWithImage.gameObject.SetActive(false);

			return popupTutorialWithImage;
		}
	}

	public Transform achivementOnSceenPos, achivementOffSceenPos;

	public AudioClip soundUnlock, soundAchivement;
	public Transform backgroundGrey;
	public GameObject tutorialGranny;

	private List<PopUpMessage> messageList;
	private List<PopUpMessage> messageAchievementsList;
	private List<int> shownMessageIndexes;
	/// <summary>
	/// Holds PopupData for each message. Windows are shared, so queueing a message overwrites
	/// window.PopupData. After queueing level 3 and then level 4 on popupLevelUnlocked, the window
	/// holds 4, and ShowMessageInternal puts back 3 when the first message shows.
	/// </summary>
	private Dictionary<PopUpMessage, int> popupDataByMessage = new Dictionary<PopUpMessage, int>();

	/// <summary>
	/// Index of the next message to show. It only grows, and messageList is never trimmed, so shown
	/// messages stay in the list.
	/// </summary>
	private int messageIndex = 0;
	private bool showingMessage = false;
	private bool showingAchievementsMessage = false;
	/// <summary>
	/// Set while a popup is up; other code reads it through BlockButtons.
	/// </summary>
	private bool blockButtons = false;

	public bool BlockButtons
	{
		get
		{
			return blockButtons;
		}
		set
		{
			blockButtons = value;
		}
	}

	public bool ShowingMessage
	{
		get
		{
			return showingMessage;
		}
		set
		{
			showingMessage = value;
		}
	}

	private PopUpWindow windowCurrentlyShowing;

	public PopUpWindow WindowCurrentlyShowing
	{
		get
		{
			return windowCurrentlyShowing;
		}
		set
		{
			windowCurrentlyShowing = value;
		}
	}

	public List<PopUpMessage> MessageList
	{
		get
		{
			return messageList;
		}
	}
	
	public bool IsShowingMessage
	{
		get
		{
			return showingMessage;
		}
	}
	
	// Use this for initialization
	void Awake ()
	{
		// The queues are created here, so messages can only be added once Awake has run.
		messageList = new List<PopUpMessage>();
		messageAchievementsList = new List<PopUpMessage>();
		shownMessageIndexes = new List<int>();
		messageIndex = 0;
	}
	
	public void AddCharacterUnlockWithDescriptionMessage(Texture colorTex, int characterNr, Texture lineTex, string message, string title, System.EventHandler onBackgroundButtonPressed, PopUpWindow window, AudioClip sound)
	{
		AddCharacterUnlockWithDescriptionMessage(colorTex, characterNr, lineTex, message, title, onBackgroundButtonPressed, null, window, sound, true);
	}

	public void AddCharacterUnlockWithDescriptionMessage(Texture colorTex, int characterNr, Texture lineTex, string message, string title, System.EventHandler onBackgroundButtonPressed, PopUpWindow window, AudioClip sound, bool fadeToColor)
	{
		AddCharacterUnlockWithDescriptionMessage(colorTex, characterNr, lineTex, message, title, onBackgroundButtonPressed, null, window, sound, fadeToColor);
	}

	/// <summary>
	/// The two shorter overloads forward here with onMessageShow null, and the first of them also
	/// passes fadeToColor true. characterNr goes to window.PopupData now and into
	/// popupDataByMessage, so it survives other messages reusing the same window.
	/// </summary>
	public void AddCharacterUnlockWithDescriptionMessage(Texture colorTex, int characterNr, Texture lineTex, string message, string title, System.EventHandler onBackgroundButtonPressed, System.EventHandler onMessageShow, PopUpWindow window, AudioClip sound, bool fadeToColor)
	{
		PopUpMessageWithDescription thumbMessage = new PopUpMessageWithDescription();
		
		thumbMessage.title = title;
		thumbMessage.description = message;
		thumbMessage.thumbColorTexture = colorTex;
		thumbMessage.thumbLineTexture = lineTex;
		thumbMessage.onBackgroundButtonPressed = onBackgroundButtonPressed;
		thumbMessage.onMessageShow = onMessageShow;
		thumbMessage.popUpWindow = window;
		thumbMessage.soundAppear = sound;
		thumbMessage.fadeToColor = fadeToColor;
		window.PopupData = characterNr;
		popupDataByMessage[thumbMessage] = characterNr;
		
		messageList.Add(thumbMessage);
	}

	public void AddSimpleMessage(string message, System.EventHandler onBackgroundButtonPressed, PopUpWindow window, bool showFairy = false)
	{
		AddSimpleMessage(message, onBackgroundButtonPressed, window, showFairy, null);
	}

	/// <summary>
	/// Plain text message. showFairy makes ShowMessageInternal activate tutorialGranny.
	/// </summary>
	public void AddSimpleMessage(string message, System.EventHandler onBackgroundButtonPressed, PopUpWindow window, bool showFairy, AudioClip soundOnAppear)
	{
		PopUpMessage simpleMessage = new PopUpMessage();
		
		simpleMessage.description = message;
		simpleMessage.onBackgroundButtonPressed = onBackgroundButtonPressed;
		simpleMessage.popUpWindow = window;
		simpleMessage.showFairy = showFairy;
		simpleMessage.soundAppear = soundOnAppear;
		
		messageList.Add(simpleMessage);
	}

	/// <summary>
	/// The stars are applied to the window right away, at queue time. The score goes only to
	/// window.PopupData and not to popupDataByMessage, so at display time the window keeps whatever
	/// PopupData was last assigned to it.
	/// </summary>
	public void AddHighScoreMessage(int starsToShow, int score, string title, string message, System.EventHandler onBackgroundButtonPressed, PopUpWindowWithHighScore window, AudioClip sound = null)
	{
		PopUpMessage simpleMessage = new PopUpMessage();
		
		simpleMessage.title = title;
		simpleMessage.description = message;
		simpleMessage.onBackgroundButtonPressed = onBackgroundButtonPressed;
		simpleMessage.popUpWindow = window;
		simpleMessage.soundAppear = sound;
		
		window.SetStars(starsToShow);
		window.PopupData = score;
		
		messageList.Add(simpleMessage);
	}

	public void AddLevelUnlockedMessage(Texture ColorTexture, int unlockedLevelNr, string title, System.EventHandler onBackgroundButtonPressed, PopUpWindow window, AudioClip sound)
	{
		AddLevelUnlockedMessage(ColorTexture, unlockedLevelNr, title, onBackgroundButtonPressed, null, window, sound);
	}

	public void AddLevelUnlockedMessage(Texture ColorTexture, int unlockedLevelNr, string title, System.EventHandler onBackgroundButtonPressed, System.EventHandler onMessageShow, PopUpWindow window, AudioClip sound)
	{
		PopUpMessageWithThumb simpleMessage = new PopUpMessageWithThumb();

		simpleMessage.title = title;
		simpleMessage.onBackgroundButtonPressed = onBackgroundButtonPressed;
		simpleMessage.popUpWindow = window;
		simpleMessage.thumbTexture = ColorTexture;
		simpleMessage.onMessageShow = onMessageShow;
		simpleMessage.soundAppear = sound;
		window.PopupData = unlockedLevelNr;
		popupDataByMessage[simpleMessage] = unlockedLevelNr;
		messageList.Add(simpleMessage);
	}

	public void AddLevelUnlockWithButtonsMessage(Texture ColorTexture, int unlockedLevelNr, string message, string title, System.EventHandler onPositiveButtonPressed, System.EventHandler onNegativeButtonPressed, PopUpWindow window, AudioClip sound)
	{
		PopUpMessageWithConfirmButtons simpleMessage = new PopUpMessageWithConfirmButtons();
		
		simpleMessage.title = title;
		simpleMessage.description = message;
		simpleMessage.onPositiveButtonPressed = onPositiveButtonPressed;
		simpleMessage.onNegativeButtonPressed = onNegativeButtonPressed;
		simpleMessage.popUpWindow = window;
		simpleMessage.thumbTexture = ColorTexture;
		simpleMessage.soundAppear = sound;
		window.PopupData = unlockedLevelNr;
		popupDataByMessage[simpleMessage] = unlockedLevelNr;
		
		// When the message equals the localized forest-unlock tutorial text, the negative button
		// is hidden and the positive button moves to x = 0, since pos + (-pos.x, 0, 0) cancels x;
		// for example, 1.5 becomes 0. This changes the shared window at queue time.
		string doNotHidePanel = Language.Instance.GetText("TUTORIAL_FOREST_UNLOCKED_POPUP");
		if (message.Equals(doNotHidePanel))
		{
			PopUpWithConfirmButtons windowShown = window.gameObject.GetComponent<PopUpWithConfirmButtons>();
			if (windowShown != null)
			{
				windowShown.negativeButton.gameObject.SetActive(false);
				Vector3 pos = windowShown.positiveButton.gameObject.transform.localPosition;
				windowShown.positiveButton.gameObject.transform.localPosition = pos + new Vector3(pos.x * -1.0f, 0, 0);
			}
		}
		
		
		messageList.Add(simpleMessage);
	}

	public void AddPopupWithButtonsMessage(string message, System.EventHandler[] onButtonsPressed, PopUpWindow window, AudioClip sound)
	{
		PopUpMessageWithManyButtons simpleMessage = new PopUpMessageWithManyButtons();
		
		simpleMessage.description = message;
		simpleMessage.onButtonPressedEvents = onButtonsPressed;
		simpleMessage.popUpWindow = window;
		simpleMessage.soundAppear = sound;
		
		messageList.Add(simpleMessage);
	}
	
	/// <summary>
	/// Prestige choice: it sets no title and no popupDataByMessage entry.
	/// </summary>
	public void AddPrestigeChooseWithButtonsMessage(Texture prestigeTexture, string message, System.EventHandler onPositiveButtonPressed, System.EventHandler onNegativeButtonPressed, PopUpWindow window, AudioClip sound)
	{
		PopUpMessageWithConfirmButtons simpleMessage = new PopUpMessageWithConfirmButtons();
		
		simpleMessage.description = message;
		simpleMessage.onPositiveButtonPressed = onPositiveButtonPressed;
		simpleMessage.onNegativeButtonPressed = onNegativeButtonPressed;
		simpleMessage.popUpWindow = window;
		simpleMessage.thumbTexture = prestigeTexture;
		simpleMessage.soundAppear = sound;
		
		messageList.Add(simpleMessage);
	}
	
	/// <summary>
	/// The prestige description fills the title slot, and confirmText fills the description.
	/// </summary>
	public void AddPrestigeConfirmWithButtonsMessage(string prestigeDescription, string confirmText, System.EventHandler onPositiveButtonPressed, System.EventHandler onNegativeButtonPressed, PopUpWindow window, AudioClip sound)
	{
		PopUpMessageWithConfirmButtons simpleMessage = new PopUpMessageWithConfirmButtons();

		simpleMessage.title = prestigeDescription;
		simpleMessage.description = confirmText;
		simpleMessage.onPositiveButtonPressed = onPositiveButtonPressed;
		simpleMessage.onNegativeButtonPressed = onNegativeButtonPressed;
		simpleMessage.popUpWindow = window;
		simpleMessage.soundAppear = sound;
		
		messageList.Add(simpleMessage);
	}

	/// <summary>
	/// Records the message as current and sets ShowingMessage, which holds back the queue
	/// coroutine. It then restores the message's PopupData and calls message.Show. Time.timeScale
	/// goes to 0 and the player loses control only when the pause menu is not already open.
	/// </summary>
	private void ShowMessageInternal(PopUpMessage message)
	{
		WindowCurrentlyShowing = message.popUpWindow;
		ShowingMessage = true;

		if(message.showFairy)
		{
			tutorialGranny.SetActive(true);
		}
		
		if (popupDataByMessage.ContainsKey(message))
		{
			message.popUpWindow.PopupData = popupDataByMessage[message];
		}
		message.Show();
		BlockButtons = true;
		if (!GamePlayController.Instance.InPauseMenu)
		{
			ConditionalCompile.ToggleCursor(true);
			Time.timeScale = 0;
			GamePlayController.Instance.playerController.controllable = false;
		}
		backgroundGrey.gameObject.SetActive(true);
		// The window grows from zero scale to its InitScale over fadeTime, and the tween then
		// calls OnCompleteScaleIn on this object by name.
		message.popUpWindow.transform.localScale = Vector3.zero;
		iTween.ScaleTo(message.popUpWindow.gameObject, message.popUpWindow.InitScale, fadeTime, true, gameObject, "OnCompleteScaleIn");
	} 

	/// <summary>
	/// Tutorial messages always set showFairy, so tutorialGranny appears with them. imageIndex is
	/// stored as imageToShow.
	/// </summary>
	public void AddTutorialMessageWithImage(string message, System.EventHandler onBackGroundButtonPressed, PopUpWindow window, int imageIndex, AudioClip soundOnAppear)
	{
		PopUpMessageWithImage simpleMessage = new PopUpMessageWithImage();
		
		simpleMessage.description = message;
		simpleMessage.onBackgroundButtonPressed = onBackGroundButtonPressed;
		simpleMessage.imageToShow = imageIndex;
		simpleMessage.popUpWindow = window;
		simpleMessage.soundAppear = soundOnAppear;

		simpleMessage.showFairy = true;
		
		messageList.Add(simpleMessage);
	}
	
	/// <summary>
	/// Achievements go to their own list and always use popupAchievement. Only
	/// ShowAllAchievementMessages shows them, not ShowAllMessages.
	/// </summary>
	public void AddAchivementMessage(string message)
	{
		PopUpMessage simpleMessage = new PopUpMessage();
		
		simpleMessage.description = message;
		simpleMessage.popUpWindow = popupAchievement;
		
		messageAchievementsList.Add(simpleMessage);
	}
	
	/// <summary>
	/// Shown immediately, outside the queue. It pauses like a queued message but does not set
	/// ShowingMessage, so it does not hold back the queue coroutine.
	/// </summary>
	public void ShowStatusMessage(string message)
	{
		popupStatusMessage.SetMessage(message);
		popupStatusMessage.SetForceDisconnectButtonAction(GamePlayController.Handler.OnButtonForceDisconnectPressed);
		popupStatusMessage.SetActive(true);
		BlockButtons = true;
		if(!GamePlayController.Instance.InPauseMenu)
		{
			Time.timeScale = 0;
			GamePlayController.Instance.playerController.controllable = false;
		}
		backgroundGrey.gameObject.SetActive(true);
	}
    
	public void HideStatusMessage(bool restoreTimeScale = true)
	{
		popupStatusMessage.SetActive(false);
		backgroundGrey.gameObject.SetActive(false);
		BlockButtons = false;
		// Time resumes only when no queued message is on screen and the caller allows it. Player
		// control returns only outside the pause menu.
		if(!ShowingMessage && restoreTimeScale)
		{	
			Time.timeScale = 1;
			if(!GamePlayController.Instance.InPauseMenu)
			{
				GamePlayController.Instance.playerController.controllable = true;
			}
		}
	}

	/// <summary>
	/// Hides popupSimple directly and re-enables the buttons disabled at scale-in. Unlike
	/// HideStatusMessage, it leaves Time.timeScale unchanged.
	/// </summary>
	public void HideSimpleMessage()
	{
		popupSimple.gameObject.SetActive(false);
		backgroundGrey.gameObject.SetActive(false);
		BlockButtons = false;
		if(!GamePlayController.Instance.InPauseMenu)
		{
			GamePlayController.Instance.playerController.controllable = true;
			ConditionalCompile.ToggleCursor(false);
		}
		foreach (Button button in buttonsThatNeedToBeEnabledBack)
		{
			button.enabled = true;
		}
		showingMessage = false;
	}

	public void ShowAllAchievementMessages()
	{
		StartCoroutine("ShowAllAchievementMessagesCR");
	}

	/// <summary>
	/// Waits for any earlier run to finish, then drains the list. Each pass works on a copy, so
	/// achievements added during a run land in messageAchievementsList and the outer loop picks
	/// them up. Each achievement slides on over slideTime, waits slideTime, slides off and waits
	/// 0.5 + slideTime; with slideTime 1, that is 2.5 s each.
	/// </summary>
	private IEnumerator ShowAllAchievementMessagesCR()
	{
		while (showingAchievementsMessage)
		{
			yield return new WaitForSeconds(0.5f);
		}
		popupAchievement.gameObject.SetActive(true);
		while (messageAchievementsList.Count > 0)
		{
			List<PopUpMessage> tempAchievementsList = new List<PopUpMessage>(messageAchievementsList);

			showingAchievementsMessage = true;
			foreach (PopUpMessage achievement in tempAchievementsList)
			{
				// Removed before display, so a second run waiting on showingAchievementsMessage
				// never shows it again.
				messageAchievementsList.Remove(achievement);
				
				popupAchievement.SetMessage(achievement.description);
				popupAchievement.transform.localScale = popupAchievement.InitScale;
				
				iTween.MoveTo(popupAchievement.gameObject, achivementOnSceenPos.position, slideTime, 0, false, true);
				AudioUtils.PlayClipAtPoint(soundAchivement, popupAchievement.transform.position);
				yield return new WaitForSeconds(slideTime);
				iTween.MoveTo(popupAchievement.gameObject, achivementOffSceenPos.position, slideTime, 0, false, true);
				yield return new WaitForSeconds(0.5f + slideTime);
			}
			yield return null;
		}
		popupAchievement.gameObject.SetActive(false);
		showingAchievementsMessage = false;
	}
	
	public void ShowAllMessages()
	{
		StartCoroutine("ShowAllMessagesCR");
	}

	/// <summary>
	/// Runs until messageIndex reaches the end of messageList, polling every 0.5 s while a message
	/// here or in an excluded system is showing. Count is re-read on each pass, so messages added
	/// during the run are picked up. Messages added after the run ends need another ShowAllMessages
	/// call.
	/// </summary>
	private IEnumerator ShowAllMessagesCR()
	{
		while (messageIndex < messageList.Count)
		{
			while (showingMessage || ExcludedPopUpsActive())
			{
				yield return new WaitForSeconds(0.5f);
			}
			PopAMessage();
		}
	}

	private bool ExcludedPopUpsActive()
	{
		foreach (PopUpSystem exPop in excludedPopUps)
		{
			if (exPop.IsShowingMessage)
			{
				return true;
			}
		}
		return false;
	}
	
	
	/// <summary>
	/// The index is marked as shown before display, so AllMessagesShown counts the message as soon
	/// as it is popped.
	/// </summary>
	private void PopAMessage()
	{
		if (messageIndex < messageList.Count)
		{
			PopUpMessage message = messageList[messageIndex];
			shownMessageIndexes.Add(messageIndex);
			messageIndex++;
			ShowMessageInternal(message);
		}
	}
	/// <summary>
	/// Records only buttons that are both active and enabled. Selected is saved before disabling
	/// and written back afterwards, so the button keeps its selection state while disabled.
	/// </summary>
	private void DisableAndEnableOnHidePopUp(Button aButton)
	{
		if (aButton.gameObject.activeInHierarchy && aButton.enabled)
		{
			bool tempSelect = aButton.Selected;
			aButton.enabled = false;
			aButton.Selected = tempSelect;
			buttonsThatNeedToBeEnabledBack.Add(aButton);
		}
	}

	/// <summary>
	/// Tween callback at the end of the scale-in. The list is cleared first so that it holds only
	/// the buttons disabled for this popup. Then each character card's upgrade and slot buttons and
	/// four pause-menu buttons are disabled, and the window recomputes its button bounds at the
	/// final scale.
	/// </summary>
	private void OnCompleteScaleIn()
	{
		buttonsThatNeedToBeEnabledBack.Clear();
		foreach (CharacterCard aCard in GamePlayController.Instance.pauseMenuController.characterUpgradeMenus.Items)
		{
			DisableAndEnableOnHidePopUp(aCard.buttonUpgrade);
			DisableAndEnableOnHidePopUp(aCard.buttonSlot);
		}
		//and some other buttons
		DisableAndEnableOnHidePopUp(GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters);
		DisableAndEnableOnHidePopUp(GamePlayController.Instance.pauseMenuController.buttonLevelSelect);
		DisableAndEnableOnHidePopUp(GamePlayController.Instance.pauseMenuController.buttonLevelUpCharacters);
		DisableAndEnableOnHidePopUp(GamePlayController.Instance.pauseMenuController.buttonRestart);

		windowCurrentlyShowing.OnScaleChangeFinished(this, System.EventArgs.Empty);
	}

	/// <summary>
	/// Re-enables the recorded buttons and restores the cursor outside the pause menu, then hands
	/// the rest of hiding to GamePlayController.Handler.OnHidePopUpMessage. The list is not cleared
	/// here; OnCompleteScaleIn clears it before the next popup.
	/// </summary>
	public void HidePopUpMessage()
	{
		foreach (Button aButton in buttonsThatNeedToBeEnabledBack)
		{
			aButton.enabled = true;
		}
		if (!GamePlayController.Instance.InPauseMenu)
		{
			ConditionalCompile.ToggleCursor(false);
		}
		GamePlayController.Handler.OnHidePopUpMessage(this);
	}
	
	/// <summary>
	/// Deactivates the current window and clears ShowingMessage so the queue can advance. It always
	/// sets timeScale to 1, while player control returns only outside the pause menu. The grey
	/// background and tutorialGranny stay up while unshown messages remain.
	/// </summary>
	private void OnCompleteFadeOut()
	{
		windowCurrentlyShowing.OnScaleChangeFinished(this, System.EventArgs.Empty);
		windowCurrentlyShowing.gameObject.SetActive(false);
		showingMessage = false;
		BlockButtons = false;
		Time.timeScale = 1;
		if(!GamePlayController.Instance.InPauseMenu)
		{
			GamePlayController.Instance.playerController.controllable = true;
		}

		windowCurrentlyShowing = null;
		if(AllMessagesShown())
		{
			tutorialGranny.gameObject.SetActive(false);
			backgroundGrey.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// True once every index of messageList appears in shownMessageIndexes, and true for an empty
	/// list. With three messages and only indexes {0, 1} shown, index 2 is missing, so the result
	/// is false.
	/// </summary>
	public bool AllMessagesShown()
	{
		bool allMessagesShown = true;

		for(int i = 0; i < messageList.Count; i++)
		{
			if(!shownMessageIndexes.Contains(i))
			{
				allMessagesShown = false;
				break;
			}
		}

		return allMessagesShown;
	}
}
