/*
 * Launches an object with a force and shrinks it while it falls. It hides the object soon after it
 * hits the mask or shrinks below a tenth of its size. Enabling restores the first scale and local
 * position, so the object can be reused.
 */
using System;
using System.Timers;
using System.Collections;
using UnityEngine;

public class ObjectBounceDrop: MonoBehaviour
{
	public LayerMask collisionMask;
	public float gravity = 10f;
	private Vector3 velocity = Vector3.zero;
	private Vector3 position;
	private Vector3 moveThisFrame;
	private float distanceThisFrame;
	private Transform xForm;
	private Vector3 initialLocalScale;
	private Vector3 initialLocalPosition;

	private void Awake() {
		xForm = transform;
		initialLocalScale = xForm.localScale;
		initialLocalPosition = xForm.localPosition;
	}

	private void OnEnable ()
	{
		xForm.localScale = initialLocalScale;
		xForm.localPosition = initialLocalPosition;
	}

	/// <summary>
	/// Sets the raycast start point as well as the velocity, so call it on every launch.
	/// </summary>
	public void Bounce(Vector3 force) {
		position = transform.position;
		velocity = force;
	}

	private void Update ()
	{
		velocity.y -= gravity * Time.deltaTime;
		moveThisFrame = velocity * Time.deltaTime;
		xForm.localScale *= 1f - Time.deltaTime;
		distanceThisFrame = moveThisFrame.magnitude;

		if (Physics.Raycast (position, moveThisFrame, distanceThisFrame, collisionMask) || xForm.localScale.x < initialLocalScale.x * .1f) {
			// Disabling stops Update, but the coroutine keeps running and deactivates the object
			// after 0.3 to 1 seconds.
			enabled = false;
			StartCoroutine(DeactivateDelayed());
		} else {
			position += moveThisFrame;
			xForm.position = new Vector3 (position.x, position.y + .15f, position.z);
		}
	}

	private IEnumerator DeactivateDelayed() {
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.3f,1f));
		gameObject.SetActive (false);
	}
}
