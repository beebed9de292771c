/*
 * Drops an object under gravity in fixed steps from where it was enabled. It stops with a scale
 * punch at the first level hit along a step.
 */
using UnityEngine;

public class MuffinObjectDrop : MonoBehaviour {
	public  float gravity = 10f;
	public float groundOffset = 0.15f;
	private readonly LayerMask levelCollisionMask = 256;
	public float bounceScaleOnImpact = -2f;

	/// <summary>
	/// Simulated position, kept apart from the transform so groundOffset is added once when drawn
	/// and never accumulates.
	/// </summary>
	private Vector3 position;
	private Vector3 moveThisFrame;
	private float distanceThisFrame;
	private Vector3 velocity = Vector3.zero;

	public Vector3 BounceForce {
		set {
			velocity = value;
		}
	}

	private void OnEnable () {
		position = transform.position;
	}

	private void PushBounce () {
		if (bounceScaleOnImpact != 0f) {
			gameObject.PunchScale (Vector3.up * bounceScaleOnImpact, 1f);
		}
	}

	private void FixedUpdate () {
		velocity.y -= gravity * Time.fixedDeltaTime;
		moveThisFrame = velocity * Time.fixedDeltaTime;
		distanceThisFrame = moveThisFrame.magnitude;
		if (Physics.Raycast(position, moveThisFrame,distanceThisFrame, levelCollisionMask)) {
			PushBounce ();
			enabled = false;
		} else {
			position += moveThisFrame;
			transform.position = new Vector3 (position.x, position.y + groundOffset, position.z);
		}
	}
}
