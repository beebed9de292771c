/*
 * Window with an array of buttons. SetButtonAction subscribes a handler to a button and stores it
 * so that ClearAllEvents can unsubscribe it, but only the latest handler per index is stored.
 * OnScaleChangeFinished recomputes the bounds of every button.
 */
using UnityEngine;

public class PopUpWithManyButtons : PopUpWindow
{
	public Button[] buttons;
	private System.EventHandler[] eventHandlerList;
	
	public override void Awake ()
	{
		base.Awake();
		// One slot per button, filled by SetButtonAction.
		eventHandlerList = new System.EventHandler[buttons.Length];
	}
	
	public void SetButtonAction(int buttonIndex, System.EventHandler action)
	{
		buttons[buttonIndex].clicked += action;
		eventHandlerList[buttonIndex] = action;
	}

	public override void ClearAllEvents()
	{
		base.ClearAllEvents();
		for(int i = 0; i < buttons.Length; i++)
		{
			buttons[i].clicked -= eventHandlerList[i];
		}
	}

	public override void OnScaleChangeFinished (object sender, System.EventArgs args)
	{
		base.OnScaleChangeFinished (sender, args);
		foreach (Button aButton in buttons)
		{
			aButton.ComputeRectangleBoundaries();
		}
	}
}
