using UnityEngine;

// The China store's item purchase screen; it remembers whether the pause menu opened it.
public class AddItems : MonoBehaviour {
	private bool inPauseState;

	/// <summary>
	/// true when the pause menu is the one opening this screen
	/// </summary>
	public void SetInPauseState (bool value) {
		inPauseState = value;
	}
}
