// Stand-in for Unity's MonoBehaviour and its coroutines and Invoke timers; the Engine runs them.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, isOn;

		// Awake on the first activation, then OnEnable/OnDisable as enabled and activeInHierarchy change.
		internal void Wake()
		{
			if (destroyed || !go.comps.Contains(this)) return;
			bool active = go.activeInHierarchy;
			if (active && !awoken && !Engine.building) { awoken = true; Engine.Send(this, "Awake"); }
			bool on = awoken && en && go.activeInHierarchy && !destroyed;
			if (on != isOn) { isOn = on; Engine.Send(this, on ? "OnEnable" : "OnDisable"); }
			if (!go.activeInHierarchy) StopAllCoroutines();
		}

		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var args = value == null ? Array.Empty<object>() : new[] { value };
			var m = GameObject.FindMethod(GetType(), methodName, args) ?? GameObject.FindMethod(GetType(), methodName, args = Array.Empty<object>())
				?? GameObject.FindMethod(GetType(), methodName, args = new object[] { null });
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return GameObject.Call(this, m, args, out var e) && e is IEnumerator r ? Launch(r, methodName) : null;
		}
		public Coroutine StartCoroutine(IEnumerator routine) => Launch(routine, null);

		Coroutine Launch(IEnumerator routine, string methodName)
		{
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { routine = routine, owner = this, methodName = methodName };
			Engine.routines.Add(c);
			Engine.Resume(c);
			return c;
		}

		public void StopCoroutine(string methodName) => Engine.routines.FindAll(c => ReferenceEquals(c.owner, this) && c.methodName == methodName).ForEach(Engine.Stop);
		public void StopAllCoroutines() => Engine.routines.FindAll(c => ReferenceEquals(c.owner, this)).ForEach(Engine.Stop);

		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);
		/// <summary>
		/// Takes any repeatRate, unlike Unity, whose InvokeRepeating throws for a rate at or below
		/// 0.00001 other than 0; Invoke passes -1 through it here.
		/// </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.invokes.Add(new Engine.Timer { owner = this, method = methodName, at = Time.now + time, rate = repeatRate });
		public void CancelInvoke() => Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal string methodName;
		internal object wait;
		internal int frame, tick;
		internal double until;
		internal bool done;
		internal Coroutine waiter;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
}
