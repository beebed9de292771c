// Stand-in for Unity's Time: advanced by Engine.Step, one Engine.FrameTime per frame.
namespace UnityEngine
{
	public static class Time
	{
		internal static double now, real, fixedNow, levelStart;
		internal static bool inFixed;

		public static float time => (float)(inFixed ? fixedNow : now);
		public static float deltaTime => inFixed ? fixedDeltaTime : Engine.FrameTime * timeScale;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime => (float)fixedNow;
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup => (float)real;
		public static float timeSinceLevelLoad => (float)(now - levelStart);
		public static int frameCount { get; internal set; }
	}
}
