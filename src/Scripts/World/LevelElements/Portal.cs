/*
 * Registers with GamePlayController on Awake and reports any layer-10 collider entering it to the
 * handler, unless blocked. Each StartDeactivationTimer call restarts a block lasting
 * deactivationTime seconds.
 */
using UnityEngine;
using System.Collections;

public class Portal : MonoBehaviour
{
  public Portal destinationPortal;
  public float deactivationTime = 1.5f;

  private bool deactivated;

  private void Awake ()
  {
    GamePlayController.Instance.RegisterPortals (this);
  }

  public void StartDeactivationTimer ()
  {
    StopCoroutine ("DeactivationTimer");
    StartCoroutine ("DeactivationTimer");
  }

  private IEnumerator DeactivationTimer ()
  {
    deactivated = true;
    yield return new WaitForSeconds (deactivationTime);
    deactivated = false;
  }

  private void OnTriggerEnter (Collider col)
  {
    if (!deactivated && col.gameObject.layer == 10)
      GamePlayController.Handler.OnPlayerEnterPortal (col.GetComponent<PlayerController> (), this);
  }
}
