/*
 * A pooled collectible muffin: enabling it re-enables its drop component, and a touch by an object
 * on layer 10 goes to the gameplay handler.
 */
using UnityEngine;

public class MuffinScript : IndexedPoolItem {
	public PlayerController Owner { get; set; }
	public MuffinSpawnPoint SpawnPoint { get; set; }

	protected virtual void OnEnable () {
		MuffinObjectDrop drop = GetComponent<MuffinObjectDrop> ();
		if (drop) {
			drop.enabled = true;
		}
	}

	protected virtual void OnTriggerEnter (Collider col) {
		if (col.gameObject.layer == 10) {
			GamePlayController.Handler.OnPlayerTouchedMuffin (col.GetComponent<PlayerController> (), this);
		}
	}
}
