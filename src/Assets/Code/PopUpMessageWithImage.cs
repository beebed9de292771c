/*
 * Shows the base pop-up, sets the image index on a PopUpWithImages window, and then calls
 * Initiate.
 */
using UnityEngine;

public class PopUpMessageWithImage : PopUpMessage
{
	public int imageToShow = 1;

	public override void Show()
	{
		base.Show();
		((PopUpWithImages)popUpWindow).ImageToActivate = imageToShow;
		popUpWindow.Initiate();
	}
}
