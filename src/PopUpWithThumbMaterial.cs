/*
 * Window that adds only a thumbnail renderer field.
 */
using UnityEngine;

public class PopUpWithThumbMaterial : PopUpWindow
{
	public Renderer thumbRenderer;
}
