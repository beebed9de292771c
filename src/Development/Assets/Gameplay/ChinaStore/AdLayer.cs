using UnityEngine;

// The China store's ad screen, shown after the player's death.
public class AdLayer : MonoBehaviour {
	public static AdLayer Instance { get; private set; }

	void Awake () {
		Instance = this;
		gameObject.SetActive(false);
	}

	public void Show () {
		gameObject.SetActive(true);
	}
}
