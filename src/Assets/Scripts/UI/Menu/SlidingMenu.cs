/*
 * Deactivates each sliding element and then the background in one call, leaving them all hidden.
 */
using UnityEngine;

public class SlidingMenu : MonoBehaviour
{
	public Transform slidingBackground;
	public Transform[] slidingElements;

	public void HideSlidingElements()
	{
		foreach (Transform element in slidingElements)
		{
			element.gameObject.SetActive(false);
		}
		slidingBackground.gameObject.SetActive(false);
	}
}
