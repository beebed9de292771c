/*
 * Awake turns updates off. Initialize stores this object's screen depth and turns LateUpdate on.
 * Each frame the target's screen point decides whether the dot's renderers show. When they do, the
 * point is clamped into the screen, given the stored depth and turned back into a world position.
 */
using UnityEngine;

// Shows at the screen's edge where an off-screen target is.
public class RadarDot : MonoBehaviour {
	public Transform target;
	public Camera theCamera;

	private Renderer[] dotRenderers;
	private float depth;

	void Awake () {
		dotRenderers = GetComponentsInChildren<Renderer>();
		enabled = false;
	}

	public void Initialize () {
		depth = theCamera.WorldToScreenPoint(transform.position).z;
		enabled = true;
	}

	void LateUpdate () {
		Vector3 screenPosition = theCamera.WorldToScreenPoint(target.position);
		// An inactive target counts as on-screen, so the dot hides.
		bool offScreen = target.gameObject.activeInHierarchy &&
			(screenPosition.x < 0 || screenPosition.x > Screen.width || screenPosition.y < 0 || screenPosition.y > Screen.height);
		foreach (Renderer dotRenderer in dotRenderers) {
			dotRenderer.enabled = offScreen;
		}
		if (offScreen) {
			screenPosition.x = Mathf.Clamp(screenPosition.x, 0, Screen.width);
			screenPosition.y = Mathf.Clamp(screenPosition.y, 0, Screen.height);
			screenPosition.z = depth;
			transform.position = theCamera.ScreenToWorldPoint(screenPosition);
		}
	}
}
