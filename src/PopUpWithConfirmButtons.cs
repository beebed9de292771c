/*
 * Window with positive and negative buttons. Awake wires both buttons once to private handlers,
 * and the setters change which action those handlers call. Clicks are dropped during delay time or
 * when no action is set. ClearAllEvents empties both actions, and OnScaleChangeFinished recomputes
 * the bounds of both buttons.
 */
using UnityEngine;

public class PopUpWithConfirmButtons : PopUpWindow
{
	public Button positiveButton;
	public Button negativeButton;
	public Renderer thumbRenderer;
	
	private System.EventHandler positiveButtonAction;
	private System.EventHandler negativeButtonAction;
	
	public override void Awake ()
	{
		// The base runs first, so the background and Facebook buttons are wired as well.
		base.Awake();
		positiveButton.clicked += new System.EventHandler(OnPositiveButtonPressed);
		negativeButton.clicked += new System.EventHandler(OnNegativeButtonPressed);
	}
	
	public void SetPostitiveButtonAction(System.EventHandler action)
	{
		positiveButtonAction = action;
	}

	public void SetNegativeButtonAction(System.EventHandler action)
	{
		negativeButtonAction = action;
	}
	
	private void OnPositiveButtonPressed(object sender, System.EventArgs args)
	{
		if(!inDelayTime && positiveButtonAction != null)
		{
			positiveButtonAction(sender, args);
		}
	}
	
	private void OnNegativeButtonPressed(object sender, System.EventArgs args)
	{
		if(!inDelayTime && negativeButtonAction != null)
		{
			negativeButtonAction(sender, args);
		}
	}
	
	public override void ClearAllEvents()
	{
		base.ClearAllEvents();
		
		negativeButtonAction = null;
		positiveButtonAction = null;
	}

	public override void OnScaleChangeFinished(object sender, System.EventArgs args)
	{
		base.OnScaleChangeFinished(sender, args);
		
		positiveButton.ComputeRectangleBoundaries();
		negativeButton.ComputeRectangleBoundaries();
	}
}
