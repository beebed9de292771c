// Stand-in for Unity's legacy Animation: nothing moves; a played state reports playing until its length has passed (or while it loops).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length = 1f;
	}

	public class AnimationState
	{
		public float speed = 1f, length = 1f, weight = 1f;
		public int layer;
		public WrapMode wrapMode;
		float stoppedTime, startTime;
		bool on;

		public float time
		{
			get => on ? (Time.time - startTime) * speed : stoppedTime;
			set { stoppedTime = value; startTime = Time.time - (speed != 0f ? value / speed : 0f); }
		}

		internal bool playing => on && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || time < length);
		internal void Play() { if (!on) { time = stoppedTime; on = true; } }
		internal void Stop() { on = false; stoppedTime = 0f; }

		public void AddMixingTransform(Transform mix, bool recursive = true) { }

		public static implicit operator bool(AnimationState state) => (object)state != null;
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip = new AnimationClip();
		sealed class States : Dictionary<string, AnimationState> { internal Animation owner; }
		States own;
		// A clone (Instantiate copies fields) starts with states of its own.
		States states => own != null && (object)own.owner == this ? own : own = new States { owner = this };

		// Unknown names get a state of length 1 s, so scene placeholders can play anything.
		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState();
				return s;
			}
		}

		public void Play()
		{
			if (clip == null) return;
			this[clip.name ?? ""].length = clip.length;
			Play(clip.name ?? "");
		}

		public bool Play(string name)
		{
			AnimationState s = this[name];
			foreach (AnimationState other in states.Values) if (other != s && other.layer == s.layer) other.Stop();
			s.Play();
			return true;
		}

		public void CrossFade(string name, float fadeLength = 0.3f) => Play(name);
		public bool IsPlaying(string name) => states.TryGetValue(name, out AnimationState s) && s.playing;
		public void Stop() { foreach (AnimationState s in states.Values) s.Stop(); }
		public void Stop(string name) => this[name].Stop();
		public void Rewind() { foreach (AnimationState s in states.Values) s.time = 0f; }
	}
}
