using UnityEngine;

// The China store's guide to the paid items, one page per item.
public class ItemGuideLayer : MonoBehaviour {
	public GameObject[] guides;

	public void ShowItemGuideByIndex (int index) {
		gameObject.SetActive(true);
		for (int i = 0; i < guides.Length; i++) {
			guides[i].SetActive(i == index);
		}
	}
}
