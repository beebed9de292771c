using UnityEngine;

// The China store's purchase screen for one paid item, showing its image.
public class ItemTip : MonoBehaviour {
	public GameObject[] images;

	public void SetImage (int index) {
		for (int i = 0; i < images.Length; i++) {
			images[i].SetActive(i == index);
		}
	}
}
