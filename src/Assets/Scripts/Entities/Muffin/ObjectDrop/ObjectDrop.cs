/*
 * Drops an object under gravity in fixed steps and stops at the first hit in collisionMask. It
 * then reports the landing through events: a player check first, then a general landing event.
 */
using UnityEngine;
using System;

public class ObjectDrop : MonoBehaviour
{
	public LayerMask collisionMask;
	public EventHandler onLand;
	public EventHandler onFallOnPlayer;
	public float gravity = 10f;
	public float groundOffset = 0.15f;
	public float bounceScaleOnImpact = -2f;

	private Vector3 position;
	private Vector3 moveThisFrame;
	private float distanceThisFrame;
	private Vector3 velocity = Vector3.zero;
	[HideInInspector]
	public Collider hitCollider;
	private readonly LayerMask layerMaskPlayer = 1024;

	public Vector3 BounceForce
	{
		set
		{
			velocity = value;
		}
	}

	private void OnEnable ()
	{
		position = transform.position;
	}

	private void PushBounce ()
	{
		if (bounceScaleOnImpact != 0f)
		{
			gameObject.PunchScale (Vector3.up * bounceScaleOnImpact, 1f);
		}
	}

	private void FixedUpdate ()
	{
		velocity.y -= gravity * Time.fixedDeltaTime;
		moveThisFrame = velocity * Time.fixedDeltaTime;
		distanceThisFrame = moveThisFrame.magnitude;

		RaycastHit hit;
		// The ray covers exactly this step's movement from the unoffset position. The object
		// therefore stays at its previous step rather than moving to the hit point.
		if (Physics.Raycast (position, moveThisFrame, out hit, distanceThisFrame, collisionMask))
		{
			hitCollider = hit.collider;
			PushBounce ();
			enabled = false;

			if (onFallOnPlayer != null) {
				//we check for players, if so we also trigger death Event!
				Collider [] hitColliders = Physics.OverlapSphere (position, 0.6f, layerMaskPlayer);
				if (hitColliders.Length > 0) {
					enabled = false;
					// Here the sender is the first overlapping player collider, not this
					// component. onLand still fires afterwards.
					onFallOnPlayer (hitColliders [0], EventArgs.Empty);
				}
			}

			if (onLand != null) {
				onLand (this, EventArgs.Empty);    
			}
				
		}
		else
		{
			position += moveThisFrame;
			transform.position = new Vector3 (position.x, position.y + groundOffset, position.z);
		}
	}
}
