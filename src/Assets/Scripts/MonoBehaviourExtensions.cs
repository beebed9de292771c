using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtensions
{
	/// <summary>
	/// Translates the text meshes of a newly made object: their texts are language keys until then.
	/// </summary>
	public static void AddNewTextMeshesToLanguageUpdates(this GameObject aObject)
	{
		foreach (TextMesh textMesh in aObject.GetComponentsInChildren<TextMesh>(true))
		{
			textMesh.SetText(textMesh.text);
		}
	}

	/// <summary>
	/// The screen rectangle (in pixels) covered by a collider as seen by a camera.
	/// </summary>
	public static Rect ColliderRectangleBoundaries(Camera aCamera, Collider aCollider)
	{
		Vector3 min = aCamera.WorldToScreenPoint(aCollider.bounds.min);
		Vector3 max = aCamera.WorldToScreenPoint(aCollider.bounds.max);
		return new Rect(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Abs(max.x - min.x), Mathf.Abs(max.y - min.y));
	}

	// waits in real time, so it also runs while the game is paused (timeScale 0)
	public static IEnumerator RealWaitForSeconds(float seconds)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
		{
			yield return null;
		}
	}

	public static void CopyTransform(this Transform aTransform, Transform aSource)
	{
		aTransform.position = aSource.position;
		aTransform.rotation = aSource.rotation;
		aTransform.localScale = aSource.localScale;
	}

	public static Vector3 MaskMultiply(this Vector3 aVector, float x, float y, float z)
	{
		return new Vector3(aVector.x * x, aVector.y * y, aVector.z * z);
	}
}
