// Stand-in for Unity's Random.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		public static float value => (float)rng.NextDouble();
		/// <summary>
		/// Never returns max, which Unity's float Range can.
		/// </summary>
		public static float Range(float min, float max) => min + value * (max - min);
		public static int Range(int min, int max) => min < max ? rng.Next(min, max) : max < min ? rng.Next(max + 1, min + 1) : min;

		public static Vector3 insideUnitSphere
		{
			get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
		}
		public static Vector3 onUnitSphere
		{
			get { Vector3 v; do v = insideUnitSphere; while (v.sqrMagnitude < 1e-4f); return v.normalized; }
		}
	}
}
