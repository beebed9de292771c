using UnityEngine;

// Throws its child fragments (ObjectBounceDrop) apart, as when a lava ball explodes.
public class FragmentsBouncer : MonoBehaviour
{
  public float explosionForce = 8f;

  public void ExplodeFragments (Vector3 velocity)
  {
    foreach (ObjectBounceDrop fragment in GetComponentsInChildren<ObjectBounceDrop> (true)) {
      fragment.gameObject.SetActive (true);
      fragment.enabled = true;
      fragment.Bounce (velocity + new Vector3 (Random.Range (-1f, 1f), Random.Range (0.5f, 1f), 0) * explosionForce);
    }
  }
}
