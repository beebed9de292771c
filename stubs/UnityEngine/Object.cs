// Stand-in for Unity's Object: null semantics for destroyed objects, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string nm = "";

		public string name
		{
			get => this is Component c ? c.gameObject.name : nm;
			set { if (this is Component c) c.gameObject.name = value; else nm = value; }
		}

		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => (o == null || o is Object) && this == (Object)o;
		public override int GetHashCode() => base.GetHashCode();

		static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);

		public static void Destroy(Object obj, float t = 0f) { if (!Dead(obj)) Engine.destroys.Add((obj, Time.now + t)); }
		public static void DestroyImmediate(Object obj) => Engine.Kill(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			var g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null) g.keep = true;
		}

		public static Object FindObjectOfType(Type type) { var a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var g in Engine.objects)
				if (g.activeInHierarchy)
				{
					if (type.IsInstanceOfType(g)) found.Add(g);
					foreach (var c in g.comps) if (type.IsInstanceOfType(c)) found.Add(c);
				}
			var a = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Object[])a;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, default);

		static Object Clone(Object o, Vector3? pos, Quaternion rot)
		{
			var src = o as GameObject ?? (o as Component)?.gameObject;
			if (src == null)
			{
				// A non-GameObject object such as a Material is copied shallowly, so reference
				// fields like its property dictionary stay shared with the original. Unity's
				// Instantiate gives an independent copy.
				var copy = (Object)o.MemberwiseClone();
				copy.name = o.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			bool was = Engine.building;
			Engine.building = true;
			var root = CloneTree(src, null, map);
			root.name = src.name + "(Clone)";
			root.transform.position = pos ?? src.transform.position;
			root.transform.rotation = pos.HasValue ? rot : src.transform.rotation;
			foreach (var e in map)
				if (e.Key is Component c && !(c is Transform)) CopyFields(c, (Component)e.Value, map);
			Engine.building = was;
			if (!was) root.Changed();
			return map[o];
		}

		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(s.name) { tag = s.tag, layer = s.layer };
			g.act = s.act;
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.Attach(parent);
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localRotation = s.transform.localRotation;
			g.transform.localScale = s.transform.localScale;
			foreach (var c in s.comps)
				if (!(c is Transform)) map[c] = g.Add((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (var child in s.transform.kids) CloneTree(child.gameObject, g.transform, map);
			return g;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			// Every instance field down to the MonoBehaviour, Behaviour or Component base is
			// copied here when its value has a qualifying type, including private, non-serialized
			// and readonly fields. Unity's Instantiate copies only serialized fields and leaves
			// the others as the clone's initializers set them.
			for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(from);
					var vt = v?.GetType();
					// Objects Unity can't serialize (dictionaries, delegates...) stay as the clone's own initializers made them.
					if (v == null || v is string || v is Object || v is IList || vt.IsValueType || vt.IsSerializable && !(v is Delegate) && !(vt.Namespace ?? "").StartsWith("System"))
						f.SetValue(to, Remap(v, map));
				}
			if (from is Behaviour b) ((Behaviour)to).en = b.en;
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var r) ? r : v;
			if (v is Array a)
			{
				var n = (Array)a.Clone();
				if (a.Rank == 1) for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in l) n.Add(Remap(e, map));
				return n;
			}
			return v;
		}
	}
}
