/*
 * Window with a two-layer thumbnail. When the scale-in ends, both layers are shown and the colour
 * layer's _TintColor alpha is set to 0. If fade is on, the colour layer then fades in over
 * thumbFadeLength seconds of real time, so the fade runs even while Time.timeScale is 0.
 */
using UnityEngine;
using System.Collections;

public class PopUpWithDescription : PopUpWindow
{
	public Renderer thumbColorRenderer;
	public Renderer thumbLineRenderer;
	public float thumbFadeLength;
	private Color initColor;
	public bool fade;
	public float fadeTreshold = 0.5f;
	
	public override void OnScaleChangeFinished (object sender, System.EventArgs args)
	{
		base.OnScaleChangeFinished (sender, args);
		
		thumbLineRenderer.gameObject.SetActive(true);
		thumbColorRenderer.gameObject.SetActive(true);
		
		initColor = thumbColorRenderer.GetComponent<Renderer>().material.GetColor("_TintColor");
		initColor = new Color(initColor.r, initColor.g, initColor.b, 0);
		thumbColorRenderer.GetComponent<Renderer>().material.SetColor("_TintColor", initColor);
		if(fade)
                {
			// Stopped by name first, so only one fade runs at a time.
			StopCoroutine("FadeThumbImage");
			StartCoroutine("FadeThumbImage", thumbFadeLength);
                }
	}
    
	private IEnumerator FadeThumbImage(float length)
	{
		float timeAtStart = Time.realtimeSinceStartup;
		float fadeValue = 0;
		while (length > Time.realtimeSinceStartup - timeAtStart)
		{
			fadeValue = (Time.realtimeSinceStartup - timeAtStart) / length;
			thumbColorRenderer.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(initColor.r, initColor.g, initColor.b, fadeValue));
			// Hides the line layer once alpha reaches fadeTreshold; with length 2 and threshold
			// 0.5, that happens after about 1 s.
			if(fadeValue >= fadeTreshold)
			{
				thumbLineRenderer.gameObject.SetActive(false);
			}
            
			yield return null;
		}
	}
}
