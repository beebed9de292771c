// Stand-in for iTween (the project's modified copy) and its iTweenExtensions helpers: a tween is a component on
// its target that moves, scales or rotates it over its time after its delay, ends exactly at the target (a punch
// or shake ends where it started) and then sends its oncomplete message to its oncompletetarget.
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public enum EaseType { easeInSine, easeOutSine, easeInExpo, easeOutExpo, easeOutQuint, easeInElastic, spring }

public class iTween : MonoBehaviour
{
	internal enum Kind { Position, Scale, Rotation }
	internal enum Mode { To, Punch, Shake }

	internal string tweenName;
	internal Kind kind;
	internal Mode mode;
	internal Vector3 from, to, amount;
	internal float time, delay, elapsed, lastRealTime;
	internal EaseType ease = EaseType.easeOutExpo;
	internal bool isLocal, ignoreTimeScale, started, byAmount;
	internal string onComplete;
	internal GameObject onCompleteTarget;

	internal static iTween Launch(GameObject target, Kind kind, Mode mode, Vector3 value, float time, float delay, string name)
	{
		foreach (iTween other in target.GetComponents<iTween>())
			if (other.kind == kind && other.mode == mode && other.enabled)
			{
				if (other.started && mode != Mode.To)
					other.Set(other.from);
				other.Stop(false);
			}
		iTween t = target.AddComponent<iTween>();
		t.kind = kind; t.mode = mode; t.to = value; t.amount = value; t.time = time; t.delay = delay; t.tweenName = name;
		t.lastRealTime = Time.realtimeSinceStartup;
		return t;
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time, bool ignoreTimeScale, GameObject onCompleteTarget, string onComplete)
	{
		iTween t = Launch(target, Kind.Scale, Mode.To, scale, time, 0, null);
		t.ignoreTimeScale = ignoreTimeScale; t.onCompleteTarget = onCompleteTarget; t.onComplete = onComplete;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time, float delay, bool isLocal, bool ignoreTimeScale)
	{
		iTween t = Launch(target, Kind.Position, Mode.To, position, time, delay, null);
		t.isLocal = isLocal; t.ignoreTimeScale = ignoreTimeScale;
	}

	public static void ShakeRotation(GameObject target, Vector3 amount, float time, string name, bool isLocal, string onComplete, GameObject onCompleteTarget)
	{
		ShakeRotation(target, amount, time, 0, name, isLocal, onComplete, onCompleteTarget);
	}

	public static void ShakeRotation(GameObject target, Vector3 amount, float time, float delay, string name, bool isLocal, string onComplete, GameObject onCompleteTarget)
	{
		iTween t = Launch(target, Kind.Rotation, Mode.Shake, amount, time, delay, name);
		t.isLocal = isLocal; t.onComplete = onComplete; t.onCompleteTarget = onCompleteTarget;
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time, string name, bool isLocal, string onComplete, GameObject onCompleteTarget)
	{
		iTween t = Launch(target, Kind.Position, Mode.Shake, amount, time, 0, name);
		t.isLocal = isLocal; t.onComplete = onComplete; t.onCompleteTarget = onCompleteTarget;
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween t in target.GetComponents<iTween>())
			if (t.tweenName == name)
				t.Stop(false);
	}

	public static void Stop()
	{
		foreach (iTween t in FindObjectsOfType(typeof(iTween)))
			t.Stop(false);
	}

	void Stop(bool complete)
	{
		enabled = false;
		Destroy(this);
		if (complete && onComplete != null)
			(onCompleteTarget != null ? onCompleteTarget : gameObject).SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float dt = ignoreTimeScale ? now - lastRealTime : Time.deltaTime;
		lastRealTime = now;
		if (!started)
		{
			delay -= dt;
			if (delay > 0)
				return;
			started = true;
			dt = 0;
			from = Get();
			if (byAmount)
				to = from + transform.rotation * amount;
			else if (kind == Kind.Rotation && mode == Mode.To)
				to = from + new Vector3(Angle(to.x - from.x), Angle(to.y - from.y), Angle(to.z - from.z));
		}
		elapsed += dt;
		float p = time > 0 ? Math.Min(elapsed / time, 1f) : 1;
		if (mode == Mode.To)
			Set(from + (to - from) * Ease(ease, p));
		else if (mode == Mode.Punch)
			Set(from + amount * (MathF.Sin(p * MathF.PI * 6) * (1 - p)));
		else
			Set(p < 1 ? from + new Vector3(amount.x * Random.Range(-1f, 1f), amount.y * Random.Range(-1f, 1f), amount.z * Random.Range(-1f, 1f)) * (1 - p) : from);
		if (p >= 1)
		{
			if (mode == Mode.To)
				Set(to);
			Stop(true);
		}
	}

	static float Angle(float d)
	{
		return ((d % 360 + 540) % 360) - 180;
	}

	static float Ease(EaseType e, float t)
	{
		switch (e)
		{
			case EaseType.easeInSine: return 1 - MathF.Cos(t * MathF.PI / 2);
			case EaseType.easeOutSine: return MathF.Sin(t * MathF.PI / 2);
			case EaseType.easeInExpo: return t <= 0 ? 0 : MathF.Pow(2, 10 * (t - 1));
			case EaseType.easeOutExpo: return t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
			case EaseType.easeOutQuint: return 1 - MathF.Pow(1 - t, 5);
			case EaseType.easeInElastic: return t <= 0 || t >= 1 ? t : -MathF.Pow(2, 10 * (t - 1)) * MathF.Sin((t - 1.075f) * 2 * MathF.PI / 0.3f);
			default: return 1 - MathF.Cos(t * MathF.PI * 2.5f) * MathF.Pow(1 - t, 2);
		}
	}

	Vector3 Get()
	{
		if (kind == Kind.Scale) return transform.localScale;
		if (kind == Kind.Position) return isLocal ? transform.localPosition : transform.position;
		return isLocal ? transform.localEulerAngles : transform.eulerAngles;
	}

	void Set(Vector3 v)
	{
		if (kind == Kind.Scale) transform.localScale = v;
		else if (kind == Kind.Position) { if (isLocal) transform.localPosition = v; else transform.position = v; }
		else if (isLocal) transform.localEulerAngles = v;
		else transform.eulerAngles = v;
	}
}

public static class iTweenExtensions
{
	public static void MoveTo(this GameObject target, Vector3 position, float time, float delay, EaseType easeType, string name = null)
	{
		iTween.Launch(target, iTween.Kind.Position, iTween.Mode.To, position, time, delay, name).ease = easeType;
	}

	public static void MoveBy(this GameObject target, Vector3 amount, float time, float delay, string name)
	{
		iTween.Launch(target, iTween.Kind.Position, iTween.Mode.To, amount, time, delay, name).byAmount = true;
	}

	public static void ScaleTo(this GameObject target, Vector3 scale, float time, float delay, EaseType easeType, string name = null)
	{
		iTween.Launch(target, iTween.Kind.Scale, iTween.Mode.To, scale, time, delay, name).ease = easeType;
	}

	public static void ScaleTo(this GameObject target, Vector3 scale, float time, EaseType easeType, bool ignoreTimeScale)
	{
		iTween t = iTween.Launch(target, iTween.Kind.Scale, iTween.Mode.To, scale, time, 0, null);
		t.ease = easeType; t.ignoreTimeScale = ignoreTimeScale;
	}

	public static void RotateTo(this GameObject target, Vector3 rotation, float time, float delay, EaseType easeType, string name = null)
	{
		iTween.Launch(target, iTween.Kind.Rotation, iTween.Mode.To, rotation, time, delay, name).ease = easeType;
	}

	public static void PunchScale(this GameObject target, Vector3 amount, float time, float delay = 0, string name = null)
	{
		iTween.Launch(target, iTween.Kind.Scale, iTween.Mode.Punch, amount, time, delay, name);
	}

	public static void PunchScale(this GameObject target, Vector3 amount, float time, float delay, bool ignoreTimeScale)
	{
		iTween.Launch(target, iTween.Kind.Scale, iTween.Mode.Punch, amount, time, delay, null).ignoreTimeScale = ignoreTimeScale;
	}

	public static void PunchRotation(this GameObject target, Vector3 amount, float time, float delay)
	{
		iTween.Launch(target, iTween.Kind.Rotation, iTween.Mode.Punch, amount, time, delay, null);
	}
}
