/*
 * A gift variant of the muffin. Before PickedUp is set, a touch by layer 10 reports a collection.
 * After that, while a Carrier is held, touching either chimney object reports a delivery for that
 * carrier. PickedUp and Carrier are set from outside this class, and OnEnable resets both for
 * reuse.
 */
using UnityEngine;

public class SantaGiftScript : MuffinScript {
	public AudioClip SoundPickup;

	public PlayerController Carrier { get; set; }
	public Transform MainParent { get; set; }
	public ObjectDrop ObjectDropComponent { get; private set; }
	public bool PickedUp { get; set; }

	/// <summary>
	/// Awake runs before OnEnable, so ObjectDropComponent is cached before OnEnable uses it.
	/// </summary>
	private void Awake () {
		MainParent = transform.parent;
		ObjectDropComponent = GetComponent<ObjectDrop> ();
	}

	/// <summary>
	/// Does not call base, so it enables ObjectDrop rather than MuffinObjectDrop.
	/// </summary>
	protected override void OnEnable () {
		PickedUp = false;
		Carrier = null;
		MakeInvisible (false);
		ObjectDropComponent.enabled = true;
	}

	public void SetCarrier (PlayerController pc) {
		Carrier = pc;
	}

	public void MakeInvisible (bool invisible) {
		foreach (Renderer giftRenderer in GetComponentsInChildren<Renderer> ()) {
			giftRenderer.enabled = !invisible;
		}
	}

	protected override void OnTriggerEnter (Collider col) {
		GamePlayController gc = GamePlayController.Instance;
		if (!PickedUp) {
			if (col.gameObject.layer == 10) {
				GamePlayController.Handler.OnPlayerCollectedGift (col.GetComponent<PlayerController> (), this);
			}
		} else if (Carrier && (col.gameObject == gc.ChimneyON || col.gameObject == gc.ChimneyOFF)) {
			GamePlayController.Handler.OnPlayerDeliveredGift (Carrier, this);
		}
	}
}
