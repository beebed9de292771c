/*
 * Moves a rainbow trail piece up from its parent's origin each frame with random sideways jitter
 * until its world height passes maxY, then deactivates it. The coroutine starts again on every
 * enable.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class RainbowTrails : MonoBehaviour {
	private const float maxDistortAmount = 5f;
	const float radius = 2f;
	const float maxHeight = 20f;
	
	private Transform xForm;
	
	public Vector3 launchDirection;
	public float speed = 5f;
	
	public float maxY = 20f;
	
	Vector3 initialPosition = Vector3.zero;
	
	void Awake()
	{
		xForm = transform;
		initialPosition = xForm.localPosition;
	}
	
	void OnEnable()
	{
		StartCoroutine(LaunchRandom());
	}
	
	public float gravity = 9.8f;
	
	void OnDrawGizmosSelected()
	{
	}
	
	IEnumerator LaunchRandom()
	{
		// Each run starts at the local origin, not at the stored initialPosition.
		xForm.localPosition = Vector3.zero;
		while(xForm.position.y < maxY) {
			// Each frame's step is straight up plus a random unit-sphere vector passed through
			// MaskMultiply with radius, 0 and radius, all scaled by speed and deltaTime.
			xForm.localPosition += (Vector3.up + Random.onUnitSphere.MaskMultiply(radius, 0f, radius)) * Time.deltaTime * speed;
			yield return null;
		}
		this.gameObject.SetActive(false);
	}
	
	IEnumerator Launch()
	{
		GetComponent<Renderer>().enabled  = true;
		xForm.localPosition = initialPosition;
		Vector3 newLaunchDirection = launchDirection;
		while(xForm.position.y > -30) {
			xForm.localPosition += newLaunchDirection * Time.deltaTime * speed;
			newLaunchDirection.y -= gravity * Time.deltaTime * speed;
			yield return null;
		}
		xForm.localPosition = initialPosition;
		GetComponent<Renderer>().enabled = false;
		this.gameObject.SetActive(false);
	}
}
