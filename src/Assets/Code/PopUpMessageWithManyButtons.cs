/*
 * After the base Show, binds each non-null entry of onButtonPressedEvents through SetButtonAction
 * using its index; null entries are skipped.
 */
using UnityEngine;
using System;

public class PopUpMessageWithManyButtons : PopUpMessage
{
	public EventHandler[] onButtonPressedEvents; // array index must match onbuttonpressed id
	
	public override void Show()
	{
		base.Show();
		
		for (int i = 0; i < onButtonPressedEvents.Length; ++i) {
			EventHandler onButtonPressedEvent = onButtonPressedEvents[i];
			if (onButtonPressedEvent != null) {
				((PopUpWithManyButtons)popUpWindow).SetButtonAction(i, onButtonPressedEvent);
			}
		}
	}
}
