/*
 * Cross-fades between two cameras: cam1 is redirected into a render texture that OnGUI draws over
 * the whole screen with alpha falling from 1 to 0, revealing cam2. After the fade, cam1 and this
 * component are disabled; StopFading sets a flag so that cleanup is skipped.
 */
using UnityEngine;

public class CameraFade : MonoBehaviour
{
    private Texture tex;
    private RenderTexture renderTex;
    private Texture2D tex2D;
    private float alpha;
    private bool wasInterupted;

    float fadeTime = 1f;

    private void OnGUI()
    {
        // Lower GUI depth draws on top, so the overlay covers other OnGUI output.
        GUI.depth = -9999999;
        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
        GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), tex);
    }

    /// <summary>
    /// Time 0.5 gives rate 2, so alpha reaches zero after about half a second.
    /// </summary>
    System.Collections.IEnumerator AlphaTimer(float time)
    {
        float rate = 1f / time;
        alpha = 1f;
        while (alpha > 0f)
        {
            yield return null;
            alpha -= Time.deltaTime * rate;
        }
    }

    void CameraSetup(Camera cam1, Camera cam2, bool enableThis)
    {
        if (enableThis) enabled = true;
        cam1.enabled = true;
        cam2.enabled = true;
    }

    void CameraCleanup(Camera cam1)
    {
        cam1.enabled = false;
        enabled = false;
    }

    public void CrossFade(Camera cam1, Camera cam2, float time)
    {
        fadeTime = time;
        CameraSetup(cam1, cam2, true);
        StartCoroutine(CrossFadePro(cam1));
    }

    public void StopFading(Camera cam1)
    {
        wasInterupted = true;
        FinishFading(cam1);
        enabled = false;
    }

    internal void FinishFading(Camera cam1)
    {
        cam1.targetTexture = null;
        if (renderTex) {
            renderTex.Release();
        }
    }

    /// <summary>
    /// The render texture is created once and reused; FinishFading releases it and detaches cam1.
    /// </summary>
    System.Collections.IEnumerator CrossFadePro(Camera cam1)
    {
        wasInterupted = false;
        if (!renderTex) {
            renderTex = new RenderTexture(Screen.width, Screen.height, 24);
        }
        cam1.targetTexture = renderTex;
        tex = renderTex;

        yield return StartCoroutine(AlphaTimer(fadeTime));

        if (!wasInterupted)
        {
            FinishFading(cam1);
            CameraCleanup(cam1);
        }
    }
}
