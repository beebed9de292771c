/*
 * Handles anything falling into a pit: every entry fires the optional flame particles, then the
 * collider's layer picks the reaction. Layer 10 is handled as the player and reported with the
 * respawn point if alive, and layer 9 as an enemy if not dead. Layer 13 is handled as a muffin
 * except on the Christmas level. Layers 23 and 25 are exploded or broken, layer 8 is left alone,
 * and anything else is deactivated.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class FallOffTrigger : MonoBehaviour
{
  public Transform playerRespawnPoint;

  public ParticleEmitter flamesPitOneShot;

  private void OnTriggerEnter (Collider col)
  {
    if (flamesPitOneShot)
      flamesPitOneShot.Emit ();

    if (col.gameObject.layer == 10) {
      // Layer 10 colliders must carry a PlayerController, since pc.Alive is read directly.
      PlayerController pc = col.GetComponent<PlayerController> ();

      if (pc.Alive)
        GamePlayController.Handler.OnPlayerFallThroughHole (col.GetComponent<PlayerController> (), playerRespawnPoint.position);
    } else if (col.gameObject.layer == 9) {
      EnemyModel enemy = col.GetComponent<EnemyModel> ();
      if (enemy && !enemy.IsDead)
        GamePlayController.Handler.OnEnemyFallThroughHole (enemy);
    } else if (col.gameObject.layer == 13) {
      if (!GamePlayController.Instance.ChristmasLevelLoaded) {
        GamePlayController.Handler.OnMuffinFallThroughHole (col.GetComponent<MuffinScript> ());
      }
    } else if (col.gameObject.layer == 23) {
      col.gameObject.SendMessage ("Explode", SendMessageOptions.DontRequireReceiver);
    } else if (col.gameObject.layer == 25) {
      col.gameObject.GetComponent<IceCube> ().ForceBreake ();
    } else if (col.gameObject.layer != 8) { //if not player or enemy or muffin or level element, it is of no use so we deactivate it
      col.gameObject.SetActive (false);
    }
  }
}
