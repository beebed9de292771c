// Stand-in for Unity's Transform: local position, rotation and scale under a parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;
		Transform par;
		internal readonly List<Transform> kids = new List<Transform>();

		internal Transform() { }

		public Transform parent
		{
			get => par;
			set
			{
				if (ReferenceEquals(value, par)) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				Attach(value);
				position = p;
				rotation = r;
				localScale = value == null ? s : Div(s, value.lossyScale);
				gameObject.Changed();
			}
		}
		internal void Attach(Transform p)
		{
			par?.kids.Remove(this);
			par = p;
			p?.kids.Add(this);
		}
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);

		public int childCount => kids.Count;
		public Transform GetChild(int index) => kids[index];
		public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (var part in name.Split('/'))
				if ((t = t.kids.Find(k => k.name == part)) == null) return null;
			return t;
		}

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

		public Vector3 position { get => par == null ? lp : par.TransformPoint(lp); set => lp = par == null ? value : par.InverseTransformPoint(value); }
		public Quaternion rotation { get => par == null ? lr : par.rotation * lr; set => lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// Multiplies the scales axis by axis and ignores rotation, unlike Unity, which derives
		/// lossyScale from the world matrix: a child turned 90° about z under a parent scaled
		/// (2,1,1) gets (2,1,1) here but (1,2,1) in Unity.
		/// </summary>
		public Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);

		public Vector3 forward => rotation * Vector3.forward;

		public Matrix4x4 localToWorldMatrix => par == null ? Matrix4x4.TRS(lp, lr, ls) : par.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls);

		public Vector3 TransformPoint(Vector3 p)
		{
			p = lp + lr * Vector3.Scale(ls, p);
			return par == null ? p : par.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (par != null) p = par.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(lr) * (p - lp), ls);
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) lr *= Quaternion.Euler(eulers);
			else rotation = Quaternion.Euler(eulers) * rotation;
		}
		public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) lr *= Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
	}
}
