/*
 * After the base Show, hooks the non-null positive and negative handlers onto a
 * PopUpWithConfirmButtons window. When that window has a thumbRenderer, it puts thumbTexture into
 * the material's _MainTex, or logs a warning if no texture is set.
 */
using UnityEngine;
using System;

public class PopUpMessageWithConfirmButtons : PopUpMessage
{
	public EventHandler onPositiveButtonPressed;
	public EventHandler onNegativeButtonPressed;
	public Texture thumbTexture;

	public override void Show()
	{
		base.Show();

		if (onPositiveButtonPressed != null) {
			((PopUpWithConfirmButtons)popUpWindow).SetPostitiveButtonAction(onPositiveButtonPressed);
		}

		if (onNegativeButtonPressed != null) {
			((PopUpWithConfirmButtons)popUpWindow).SetNegativeButtonAction(onNegativeButtonPressed);
		}

		if (((PopUpWithConfirmButtons)popUpWindow).thumbRenderer) {
			if (thumbTexture != null) {
				((PopUpWithConfirmButtons)popUpWindow).thumbRenderer.material.SetTexture("_MainTex", thumbTexture);
			} else {
				DebugMuffin.LogWarning("thumbTexture not set on message showing a thumbnail image");
			}
		}
	}
}
