using UnityEngine;

/// <summary>
/// Used to set the camera and ray detph to use for input (Touch, Point, Etc.)
/// </summary>
[System.Serializable]
public class EZCameraSettings
{
    /// <summary>
    /// The Camera.
    /// </summary>
    public Camera camera;

    /// <summary>
    /// The LayerMask. Only what belong in the layermask will be used.
    /// </summary>
    public LayerMask mask = -1;

    /// <summary>
    /// The RayDepth. The length of the ray used to figure out what is colliding.
    /// </summary>
    public float rayDepth = Mathf.Infinity;
}
