/*
 * Gives a scroll list entry an extra array of star mesh renderers.
 */
using UnityEngine;

public class LevelScrollListitem : ScrollListItem
{
	public MeshRenderer[] starMeshes;
}
