// Stand-in for Unity: the entry points through which the host and tests set input state (not in Unity).
namespace UnityEngine
{
	public static partial class Engine
	{
		public static void SetKey(KeyCode key, bool down) => Input.Press(key, down);
		public static void SetButton(string name, bool down) => Input.Press(name, down);
		public static void SetAxis(string name, float value) => Input.SetAxis(name, value);
		// button < 0 only moves the mouse.
		public static void SetMouse(Vector3 position, int button, bool down)
		{
			Input.mousePosition = position;
			if (button >= 0) Input.Press(KeyCode.Mouse0 + button, down);
		}
		public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);
	}
}
