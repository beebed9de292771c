/*
 * Spins its object every LateUpdate around one local axis at rotateSpeed degrees per second. The
 * default 45 gives a quarter turn in two seconds.
 */
using UnityEngine;

public class ObjectRotator : MonoBehaviour
{
	public float rotateSpeed = 45f;
	public Axis rotateAxis = Axis.Y;

	public enum Axis
	{
		X,

		Y,

		Z
	}

	private void LateUpdate ()
	{
		switch (rotateAxis)
		{
			case Axis.X:
				transform.Rotate (rotateSpeed * Time.deltaTime, 0f, 0f);
				break;
			case Axis.Y:
				transform.Rotate (0f, rotateSpeed * Time.deltaTime, 0f);
				break;
			case Axis.Z:
				transform.Rotate (0f, 0f, rotateSpeed * Time.deltaTime);
				break;
		}
	}
}
