// Stand-in for Unity's player loop and scene loading (not a Unity type): the host and tests drive frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// One object of a registered scene: its name, tag, components and children.
	public class SceneObject
	{
		public readonly string Name, Tag;
		public readonly Type[] Components;
		public SceneObject[] Children = Array.Empty<SceneObject>();
		public bool Active = true;

		public SceneObject(string name, string tag, params Type[] components) { Name = name; Tag = tag; Components = components; }
	}

	public static partial class Engine
	{
		internal class Timer { internal MonoBehaviour owner; internal string method; internal double at; internal float rate; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Timer> invokes = new List<Timer>();
		internal static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
		internal static readonly List<(string name, SceneObject[] roots)> scenes = new List<(string, SceneObject[])>();
		internal static bool building, stepping;
		internal static (int index, bool additive)? pendingLoad;
		static double nextFixed;
		static int tick;

		public static float FrameTime { get; set; } = 1f / 60f;

		public static void RegisterScene(string name, params SceneObject[] roots)
		{
			int i = scenes.FindIndex(s => s.name == name);
			if (i < 0) scenes.Add((name, roots)); else scenes[i] = (name, roots);
		}

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

		public static void Step()
		{
			stepping = true;
			if (pendingLoad is var (index, additive)) { pendingLoad = null; Load(index, additive); }
			bool any = true;
			while (any)
			{
				any = false;
				foreach (var m in behaviours.ToArray())
					if (m.isOn && !m.started)
					{
						any = m.started = true;
						if (Send(m, "Start") is IEnumerator e && m.isOn) m.StartCoroutine(e);
					}
			}
			// Unlike Unity, which caps catch-up at Time.maximumDeltaTime, this runs as many fixed
			// steps as needed to reach Time.now.
			while (Time.fixedDeltaTime > 0f && nextFixed <= Time.now)
			{
				Time.fixedNow = nextFixed;
				nextFixed += Time.fixedDeltaTime;
				Time.inFixed = true;
				Each("FixedUpdate");
				Physics.Triggers();
				Resume(1);
				Time.inFixed = false;
			}
			Each("Update");
			Resume(0);
			foreach (var t in invokes.ToArray())
			{
				if (!invokes.Contains(t) || Time.now < t.at) continue;
				if (t.rate < 0f) invokes.Remove(t); else t.at += t.rate;
				var m = GameObject.FindMethod(t.owner.GetType(), t.method, Array.Empty<object>());
				if (m == null) Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
				else GameObject.Call(t.owner, m, Array.Empty<object>(), out _);
			}
			Each("LateUpdate");
			// OnGUI runs once per frame here; Unity calls it at least twice, for layout and
			// repaint, and again for each input event.
			Each("OnGUI");
			Resume(2);
			for (int i = 0; i < destroys.Count; i++)
				if (destroys[i].at <= Time.now) { var o = destroys[i].obj; destroys.RemoveAt(i--); Kill(o); }
			// Time advances by the fixed FrameTime, scaled, whatever the wall clock did; Unity
			// measures the real frame duration.
			Time.now += FrameTime * Time.timeScale;
			Time.real += FrameTime;
			Time.frameCount++;
			Input.EndFrame();
			stepping = false;
		}

		static void Each(string message)
		{
			foreach (var m in behaviours.ToArray()) if (m.isOn && m.started) Send(m, message);
		}

		// Calls a script's own message (Awake, Update...) if its class has one; returns what it returned.
		internal static object Send(MonoBehaviour m, string message)
		{
			GameObject.Call(m, GameObject.FindMethod(m.GetType(), message, Array.Empty<object>()), Array.Empty<object>(), out var result);
			return result;
		}

		// Coroutines: phase 0 after Update, 1 after FixedUpdate, 2 at the end of the frame.
		static void Resume(int phase)
		{
			tick++;
			foreach (var c in routines.ToArray())
				if (!c.done && Ready(c, phase)) Resume(c);
		}

		static bool Ready(Coroutine c, int phase)
		{
			object w = c.wait;
			if (w is WaitForFixedUpdate) return phase == 1 && c.tick < tick;
			if (w is WaitForEndOfFrame) return phase == 2 && c.tick < tick;
			if (phase != 0 || w is Coroutine || c.frame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.now >= c.until;
			if (w?.GetType().GetProperty("isDone") is PropertyInfo done && done.PropertyType == typeof(bool)) return (bool)done.GetValue(w);
			if (w?.GetType().GetProperty("keepWaiting") is PropertyInfo keep && keep.PropertyType == typeof(bool)) return !(bool)keep.GetValue(w);
			return true;
		}

		internal static void Resume(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (c.done) return;
			if (!more)
			{
				Stop(c);
				if (c.waiter != null && !c.waiter.done) Resume(c.waiter);
				return;
			}
			object w = c.routine.Current;
			if (w is IEnumerator nested) w = c.owner.StartCoroutine(nested);
			if (w is Coroutine n) { if (n.done) w = null; else n.waiter = c; }
			if (w is WaitForSeconds s) c.until = Time.now + s.seconds;
			c.wait = w;
			c.frame = stepping ? Time.frameCount : Time.frameCount - 1;
			c.tick = tick;
		}

		internal static void Stop(Coroutine c)
		{
			c.done = true;
			routines.Remove(c);
		}

		// Destroys at once: OnDisable and OnDestroy of its scripts, children with it.
		internal static void Kill(Object o)
		{
			if (o == null) return;
			// A Transform passed alone is ignored silently below; Unity logs an error when asked
			// to destroy one.
			if (o is GameObject g)
			{
				foreach (var c in g.comps.ToArray()) if (!(c is Transform)) Kill(c);
				foreach (var child in g.transform.kids.ToArray()) Kill(child.gameObject);
				g.transform.Attach(null);
				objects.Remove(g);
				g.transform.destroyed = true;
			}
			else if (o is Transform) return;
			else if (o is Component c)
			{
				c.go.comps.Remove(c);
				if (c is MonoBehaviour m)
				{
					behaviours.Remove(m);
					if (m.isOn) { m.isOn = false; Send(m, "OnDisable"); }
					if (m.awoken) Send(m, "OnDestroy");
					m.StopAllCoroutines();
					m.CancelInvoke();
				}
			}
			o.destroyed = true;
		}

		internal static void Load(int index, bool additive)
		{
			var (name, roots) = scenes[index];
			if (!additive)
			{
				foreach (var g in objects.ToArray()) if (!g.destroyed && !g.keep && g.transform.parent == null) Kill(g);
				Application.loadedLevel = index;
				Application.loadedLevelName = name;
				Time.levelStart = Time.now;
			}
			int first = objects.Count;
			building = true;
			foreach (var r in roots) Build(r, null);
			foreach (var g in objects.GetRange(first, objects.Count - first))
				foreach (var c in g.comps.ToArray()) Fill(c, 0);
			building = false;
			foreach (var g in objects.GetRange(first, objects.Count - first))
				foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour m) m.Wake();
			foreach (var g in objects.ToArray())
				if (g.activeInHierarchy) g.SendMessage("OnLevelWasLoaded", index, SendMessageOptions.DontRequireReceiver);
		}

		static void Build(SceneObject s, Transform parent)
		{
			var g = new GameObject(s.Name) { tag = s.Tag ?? "Untagged" };
			g.act = s.Active;
			g.transform.Attach(parent);
			foreach (var t in s.Components) g.AddComponent(t);
			foreach (var child in s.Children) Build(child, g.transform);
		}

		// Engine scenes are not written: null serialized fields get what Unity's serializer would leave (empty strings,
		// arrays and lists at any depth) or, three references deep from the scene, a blank placeholder.
		internal static void Fill(Component c, int depth)
		{
			for (var t = c.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null) continue;
					var ft = f.FieldType;
					object v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0)
						: ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(ft)
						: typeof(Object).IsAssignableFrom(ft) && depth < 3 ? Blank(ft, f.Name) : null;
					if (v == null) continue;
					f.SetValue(c, v);
					if (v is Component p) Fill(p, depth + 1);
				}
		}

		// A blank object of the type, named: a GameObject, one carrying the component, or a bare asset.
		internal static Object Blank(Type type, string name)
		{
			if (type.IsAbstract) return null;
			if (type == typeof(GameObject)) return new GameObject(name);
			if (type == typeof(Transform)) return new GameObject(name).transform;
			if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name).AddComponent(type);
			Object o;
			try { o = (Object)Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { o = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
			o.name = name;
			return o;
		}

		public static void Reset()
		{
			foreach (var g in objects.ToArray()) if (g.transform.parent == null) Kill(g);
			objects.Clear();
			behaviours.Clear();
			Network.Disconnect();
			routines.Clear();
			invokes.Clear();
			destroys.Clear();
			pendingLoad = null;
			Application.loadedLevel = -1;
			Application.loadedLevelName = "";
			Time.now = Time.real = Time.fixedNow = Time.levelStart = nextFixed = 0;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Input.Reset();
			PlayerPrefs.DropCache();
		}
	}
}
