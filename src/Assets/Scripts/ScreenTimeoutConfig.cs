/*
 * Offers static screen-timeout hooks whose bodies are empty, so calls return without effect.
 */
using UnityEngine;

public class ScreenTimeoutConfig : MonoBehaviour {

	public static void SetTimeout(int millisec) {
	}

	public static void RestoreTimeout() {
	}
}
