/*
 * Holds one pop-up's title, text, sound and callbacks and applies them to popUpWindow in Show.
 * Subclasses call the base Show first and then cast popUpWindow to their own window type.
 */
using UnityEngine;
using System;

public class PopUpMessage
{
	public String title;
	public String description;
	public bool showFairy;
	public AudioClip soundAppear;
	public PopUpWindow popUpWindow;
	public EventHandler onBackgroundButtonPressed;
	public EventHandler onMessageShow;

	public virtual void Show()
	{
		if (soundAppear) {
			// While the tutorial granny is active, the clip plays through the lady voice source
			// instead of at the window's position.
			if (GamePlayController.Exists() && GamePlayController.Instance.popUpSystem.tutorialGranny.activeInHierarchy) {
				VoiceManager.PlayLadyVoice(GamePlayController.Instance.oldLadyAudioSource, soundAppear);
			} else {
				AudioUtils.PlayClipAtPoint(soundAppear, popUpWindow.transform.position);
			}
		}

		if (title != null) {
			popUpWindow.SetTitle(title);
		}

		if (description != null) {
			popUpWindow.SetMessage(description);
		}

		popUpWindow.gameObject.SetActive(true);

		if (onMessageShow != null) {
			onMessageShow(this, null);
		}

		if (onBackgroundButtonPressed != null) {
			popUpWindow.SetBackGroundButtonAction(onBackgroundButtonPressed);
		}
	}

	public void Hide()
	{
		popUpWindow.gameObject.SetActive(false);
	}
}
