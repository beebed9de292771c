/*
 * Plays a two-part rainbow effect. Animate restarts the object, plays the first cloud and scrolls
 * the first rainbow's texture. The second cloud starts 0.4 s later, and the whole object hides
 * itself 1.8 s after starting.
 */
using UnityEngine;
using System.Collections;

public class DoubleRainbow : MonoBehaviour
{
  public Renderer[] RainbowRenderer;
  public Animation[] CloudAnimation;
  private const float ANIMATION_LENGTH = 1f;

  public void Animate ()
  {
    // Stopping coroutines and toggling the object off and on lets a new call restart the effect
    // from the beginning, even in the middle of a run.
    StopAllCoroutines ();
    gameObject.SetActive (false);
    gameObject.SetActive (true);

    StartCoroutine (AnimateDoubleRainbow ());
  }

  private IEnumerator AnimateDoubleRainbow ()
  {
    if (CloudAnimation [0]) {
      CloudAnimation [0].gameObject.SetActive (true);

      CloudAnimation [0].Play ();
      StartCoroutine (AnimateUVs (0));
    }

    yield return new WaitForSeconds (0.4f);

    if (CloudAnimation [1]) {
      CloudAnimation [1].gameObject.SetActive (true);

      CloudAnimation [1].Play ();
      StartCoroutine (AnimateUVs (1));
    }

    yield return new WaitForSeconds (1.4f);
    gameObject.SetActive (false);
  }

  private IEnumerator AnimateUVs (int rainbowIndex)
  {
    float timer = ANIMATION_LENGTH;

    while (timer > 0) {
      // Over one second the x offset moves from 0.48 to -0.5048528; halfway, with the timer at
      // 0.5, it is about -0.0124.
      float xOffset = Mathf.Lerp (0.48f, -0.5048528f, 1 - timer / ANIMATION_LENGTH);
      RainbowRenderer[rainbowIndex].material.SetTextureOffset ("_MainTex", new Vector2 (xOffset, 0));
      timer -= Time.deltaTime;
      yield return null;
    }

    // Each cloud is hidden once its own scroll ends, before the object hides itself.
    if (CloudAnimation [rainbowIndex]) {
      CloudAnimation [rainbowIndex].gameObject.SetActive (false);
    }
  }
}
