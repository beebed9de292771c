/*
 * At value 0 the result is start; at 1 it is about 99.9% of the way (2^-10 short) and never
 * exactly end.
 */
using UnityEngine;

namespace MyUtils
{
	public static class Mathfx
	{
		// exponential ease out: quick start, slow arrival
		public static float EaseOutExpo(float start, float end, float value)
		{
			return Mathf.Lerp(start, end, 1f - Mathf.Pow(2f, -10f * value));
		}

		public static Vector3 EaseOutExpo(Vector3 start, Vector3 end, float value)
		{
			return Vector3.Lerp(start, end, 1f - Mathf.Pow(2f, -10f * value));
		}
	}
}
