// Stand-in for Unity's Matrix4x4 (column vectors, as in Unity); stored in a System.Numerics matrix, same [row, column] order.
using N = System.Numerics.Matrix4x4;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		N m;

		Matrix4x4(N m) { this.m = m; }

		public static Matrix4x4 identity => new Matrix4x4(N.Identity);
		public static Matrix4x4 zero => new Matrix4x4(default);

		public Matrix4x4 inverse => N.Invert(m, out N r) ? new Matrix4x4(r) : zero;

		public static Matrix4x4 TRS(Vector3 p, Quaternion q, Vector3 s)
		{
			float x = q.x, y = q.y, z = q.z, w = q.w;
			return new Matrix4x4(new N(
				(1f - 2f * (y * y + z * z)) * s.x, 2f * (x * y - w * z) * s.y, 2f * (x * z + w * y) * s.z, p.x,
				2f * (x * y + w * z) * s.x, (1f - 2f * (x * x + z * z)) * s.y, 2f * (y * z - w * x) * s.z, p.y,
				2f * (x * z - w * y) * s.x, 2f * (y * z + w * x) * s.y, (1f - 2f * (x * x + y * y)) * s.z, p.z,
				0f, 0f, 0f, 1f));
		}

		public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
			m.M11 * p.x + m.M12 * p.y + m.M13 * p.z + m.M14,
			m.M21 * p.x + m.M22 * p.y + m.M23 * p.z + m.M24,
			m.M31 * p.x + m.M32 * p.y + m.M33 * p.z + m.M34);

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4(a.m * b.m);
		/// <summary>
		/// Compares the elements exactly, unlike Unity, whose == compares the four columns within a
		/// small tolerance.
		/// </summary>
		public static bool operator ==(Matrix4x4 a, Matrix4x4 b) => a.m == b.m;
		public static bool operator !=(Matrix4x4 a, Matrix4x4 b) => a.m != b.m;
	}
}
