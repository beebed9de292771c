/*
 * Window whose muffin icon and count are hidden by Initiate and shown when SetMuffinCount writes
 * the count, such as 12 as "12".
 */
using UnityEngine;

public class PopUpWithMuffinCount : PopUpWindow
{
	public Transform muffinIcon;
	public TextMesh muffinCount;

	public override void Initiate()
	{
		base.Initiate();
		muffinCount.gameObject.SetActive(false);
		muffinIcon.gameObject.SetActive(false);
	}

	public void SetMuffinCount(int count)
	{
		muffinIcon.gameObject.SetActive(true);
		muffinCount.gameObject.SetActive(true);
		muffinCount.SetText(count.ToString("0"));
	}
}
