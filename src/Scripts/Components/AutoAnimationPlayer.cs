/*
 * Each time the object is enabled, this rewinds and replays its Animation from the start, then
 * deactivates the object once the default clip's length has passed; without an Animation component
 * nothing happens.
 */
using UnityEngine;
using System.Collections;

public class AutoAnimationPlayer : MonoBehaviour {

  private Animation anim;
  private void Awake()
  {
    anim = GetComponent<Animation>();
  }


  private void OnEnable()
  {
    if (anim) {
      anim.Rewind();
      anim.Play();

      StopCoroutine("HideObjectAfterAnimationCompletes");
      StartCoroutine("HideObjectAfterAnimationCompletes");
    }
  }

  private IEnumerator HideObjectAfterAnimationCompletes () {
    yield return new WaitForSeconds(anim.clip.length);
    gameObject.SetActive(false);
  }
}
