// Stand-in for Unity's GameObject: components, activation, tags, Find and SendMessage by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool act = true, keep;

		public Transform transform { get; }
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is accepted here; Unity throws when the tag is not defined in the tag
		/// manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// No range check here; Unity logs an error for layers outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = (Transform)Add(new Transform());
			Engine.objects.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public bool activeSelf => act;
		public bool activeInHierarchy => act && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (act == value) return;
			act = value;
			Changed();
		}

		// Brings every script below this object in line with its activation: Awake, OnEnable, OnDisable.
		internal void Changed()
		{
			foreach (var c in comps.ToArray()) if (c is MonoBehaviour m) m.Wake();
			foreach (var child in transform.kids.ToArray()) child.gameObject.Changed();
		}

		internal Component Add(Component c)
		{
			c.go = this;
			comps.Add(c);
			if (c is MonoBehaviour m) Engine.behaviours.Add(m);
			return c;
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in r.types) if (GetComponent(t) == null) AddComponent(t);
			var c = Add((Component)Activator.CreateInstance(componentType, true));
			Engine.Fill(c, 3);
			if (c is MonoBehaviour m && !Engine.building) m.Wake();
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type) => comps.Find(type.IsInstanceOfType);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(string type) => comps.Find(c => c.GetType().Name == type);
		public T[] GetComponents<T>() => comps.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

		public T GetComponentInChildren<T>() { var a = GetComponentsInChildren<T>(); return a.Length > 0 ? a[0] : default; }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var found = new List<Component>();
			Collect(type, includeInactive, found);
			return found.ToArray();
		}
		void Collect(Type type, bool all, List<Component> found)
		{
			if (!all && !activeInHierarchy) return;
			found.AddRange(comps.FindAll(type.IsInstanceOfType));
			foreach (var child in transform.kids) child.gameObject.Collect(type, all, found);
		}

		public static GameObject Find(string name)
		{
			var path = name.TrimStart('/').Split('/', 2);
			foreach (var g in Engine.objects)
				if (g.name == path[0] && g.activeInHierarchy)
				{
					var t = path.Length > 1 ? g.transform.Find(path[1]) : g.transform;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			return null;
		}

		/// <summary>
		/// An undefined tag gives null here, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.Find(g => g.tag == tag && g.activeInHierarchy);

		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Inactive objects get no messages; disabled scripts do.
		bool Deliver(string methodName, object value)
		{
			bool got = false;
			if (!activeInHierarchy) return false;
			foreach (var c in comps.ToArray())
				if (c is MonoBehaviour m && !m.destroyed)
					got |= value != null ? InvokeMethod(m, methodName, new[] { value }) || InvokeMethod(m, methodName, Array.Empty<object>())
						: InvokeMethod(m, methodName, Array.Empty<object>()) || InvokeMethod(m, methodName, new object[] { null });
			return got;
		}

		static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();

		// Public or private instance method of the object's class or a base class, whose parameters take args.
		internal static MethodInfo FindMethod(Type type, string name, object[] args)
		{
			var key = (type, name, args.Length == 0 ? typeof(void) : args[0]?.GetType());
			if (args.Length > 1 || !methods.TryGetValue(key, out var found))
			{
				found = null;
				for (var t = type; t != null && found == null; t = t.BaseType)
					foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						var ps = m.GetParameters();
						if (m.Name != name || ps.Length != args.Length || m.ContainsGenericParameters) continue;
						int i = 0;
						while (i < ps.Length && (args[i] == null || ps[i].ParameterType.IsInstanceOfType(args[i]))) i++;
						if (i == ps.Length) { found = m; break; }
					}
				if (args.Length <= 1) methods[key] = found;
			}
			return found;
		}

		// Calls the named method on a script; an exception is logged. False when there is no such method.
		internal static bool InvokeMethod(Component target, string method, object[] args) => Call(target, FindMethod(target.GetType(), method, args), args, out _);

		internal static bool Call(object target, MethodInfo m, object[] args, out object result)
		{
			result = null;
			if (m == null) return false;
			try { result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) { Debug.LogException(e); }
			return true;
		}
	}
}
