/*
 * Tutorial window whose Initiate shows only the image at ImageToActivate and hides the rest. The
 * default of -1 hides all of them.
 */
using UnityEngine;

public class PopUpWithImages : PopUpWindow
{
	public Transform[] tutorialImages;
	private int imageToActivate = -1;

	public int ImageToActivate
	{
		set
		{
			imageToActivate = value;
		}
	}

	public override void Initiate()
	{
		base.Initiate();
        
		for(int i = 0; i < tutorialImages.Length; i++)
		{
			if(i != imageToActivate)
			{
				tutorialImages[i].gameObject.SetActive(false);
			}
			else
			{
				tutorialImages[i].gameObject.SetActive(true);
			}
		}
	}
}
