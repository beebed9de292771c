/*
 * Resets the world rotation to fixed Euler angles every frame, undoing any parent rotation.
 */
using UnityEngine;

public class ConstantWorldRotation : MonoBehaviour
{
  public Vector3 eulerAngles = new Vector3(0,180,0);

	void Update ()
	{
    transform.eulerAngles = eulerAngles;
	}
}
