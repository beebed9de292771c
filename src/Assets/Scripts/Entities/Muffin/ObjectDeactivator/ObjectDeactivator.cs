/*
 * Hides its object deactivateTime seconds after each enable, so the object switches itself off
 * again every time.
 */
using UnityEngine;
using System.Collections;

public class ObjectDeactivator : MonoBehaviour {
	public float deactivateTime = 1f;

	private void OnEnable () {
		StartCoroutine (DeactivateObject ());
	}

	private IEnumerator DeactivateObject () {
		yield return new WaitForSeconds (deactivateTime);
		gameObject.SetActive (false);
	}
}
