/*
 * Shows a status message and, each time SetActive(true) is called, waits 5 real-time seconds and
 * then counts down the rest of showDisconnectDelay on hideTimerText. After the countdown it
 * reveals the force-disconnect button and the cursor. The waits use realtimeSinceStartup, so they
 * keep running when Time.timeScale is zero. Button clicks are forwarded to the action stored by
 * SetForceDisconnectButtonAction.
 */
using UnityEngine;
using System.Collections;
using System;

public class PopUpStatusWindow : MonoBehaviour
{
	public TextMesh hideTimerText;
	public TextMesh description;
	public Button forceDisconnectButton;
	public GameObject paperHideMessage;
	public float showDisconnectDelay = 15f;

	private EventHandler forceDisconnectButtonAction;
	const float showHidingMessageDelay = 5f;

	public void Awake()
	{
		forceDisconnectButton.clicked += OnForceDisconnectButtonPressed;
	}

	public void SetMessage(string message)
	{
		if (description) {
			description.SetText(message, true);
		}
	}

	IEnumerator RealTimePause(float amount)
	{
		float destinationTime = Time.realtimeSinceStartup + amount;
		while (Time.realtimeSinceStartup <= destinationTime)     
			yield return null;
	}

	public void SetActive(bool aValue)
	{
		gameObject.SetActive(aValue);
		if (aValue) {
			if (paperHideMessage) {
				paperHideMessage.SetActive(false);
			}
			if (hideTimerText) {
				hideTimerText.gameObject.SetActive(false);
			}
			if (forceDisconnectButton) {
				forceDisconnectButton.gameObject.SetActive(false);
			}
			// Restarting by name resets the countdown each time the window is shown again.
			StopCoroutine("ShowForceDisconnectButton");
			StartCoroutine("ShowForceDisconnectButton");
		}
	}

	IEnumerator ShowForceDisconnectButton()
	{
		// wait a tad before showing button text "hidding in"
		yield return StartCoroutine("RealTimePause", showHidingMessageDelay);

		// show button in x seconds
		float timer = showDisconnectDelay - showHidingMessageDelay;
		// With the default of 15, the timer starts at 10 and shows 10 down to 1, one second each.
		// A value of 5 or less skips the countdown, and 12.5 would show 7.5 down to 0.5.
		while (timer > 0)
		{
			hideTimerText.gameObject.SetActive(true);
			if (paperHideMessage) {
				paperHideMessage.SetActive(true);
			}
			hideTimerText.text = Language.Instance.GetText ("HIDING_IN") + " " + timer.ToString();
			yield return StartCoroutine("RealTimePause",	1f);
			--timer;
		}
		hideTimerText.gameObject.SetActive(false);
		if (forceDisconnectButton) {
			forceDisconnectButton.gameObject.SetActive(true);
			ConditionalCompile.ToggleCursor (true);
		}
	}


	public void SetForceDisconnectButtonAction(EventHandler action)
	{
		forceDisconnectButtonAction = action;
	}

	private void OnForceDisconnectButtonPressed(object sender, System.EventArgs args)
	{
		if (forceDisconnectButtonAction != null) {
			forceDisconnectButtonAction(sender, args);
		}
	}
}
