/*
 * Holds one static WWW download reference that all callers share.
 */
using UnityEngine;

public class LoadAssetBundles : MonoBehaviour
{
	public static WWW Download;
}
