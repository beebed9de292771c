/*
 * Passes the component's OnClick message on to OnButtonClick subscribers, with itself as sender.
 * It does nothing when there are none.
 */
using UnityEngine;

public class GameButton : MonoBehaviour
{
	public delegate void ButtonClickHandler(GameButton sender);

	public UILabel label;
	public UIButton UIButton;

	public event ButtonClickHandler OnButtonClick;

	private void OnClick()
	{
		if (OnButtonClick != null)
		{
			OnButtonClick(this);
		}
	}
}
