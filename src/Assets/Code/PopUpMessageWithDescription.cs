/*
 * After the base Show, passes fadeToColor to a PopUpWithDescription window and applies the color
 * and line textures to its renderers' _MainTex. A missing color texture or renderer logs an error,
 * while a missing line texture or renderer is skipped without a log.
 */
using UnityEngine;

public class PopUpMessageWithDescription : PopUpMessage
{
	public Texture thumbColorTexture;
	public Texture thumbLineTexture;
	public bool fadeToColor = false;
	
	public override void Show()
	{
		base.Show();

		((PopUpWithDescription)popUpWindow).fade = fadeToColor;

		if (thumbColorTexture && ((PopUpWithDescription)popUpWindow).thumbColorRenderer)
		{
			((PopUpWithDescription)popUpWindow).thumbColorRenderer.material.SetTexture("_MainTex", thumbColorTexture);
		} else {
			DebugMuffin.LogError("thumbColorTexture not set on message showing a thumbnail image");
		}

		if (thumbLineTexture && ((PopUpWithDescription)popUpWindow).thumbLineRenderer)
		{
			((PopUpWithDescription)popUpWindow).thumbLineRenderer.material.SetTexture("_MainTex", thumbLineTexture);
		}
	}
}
