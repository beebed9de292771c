/*
 * Shows the first count stars of the array and hides the rest.
 */
using UnityEngine;

public class LevelStars : MonoBehaviour
{
	public GameObject[] stars;

	public void SetStarsCount(int count)
	{
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].SetActive(i < count);
		}
	}
}
