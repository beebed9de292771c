// Stand-in for Unity's Input: state set through Engine.SetKey/SetButton/SetAxis/SetMouse/SetTouches (EngineInput.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		// Held keys (KeyCode, mouse buttons as Mouse0..) and buttons (string); edges last until EndFrame.
		static readonly HashSet<object> held = new HashSet<object>(), down = new HashSet<object>(), up = new HashSet<object>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode>
		{
			["backspace"] = KeyCode.Backspace, ["tab"] = KeyCode.Tab, ["clear"] = KeyCode.Clear, ["return"] = KeyCode.Return,
			["pause"] = KeyCode.Pause, ["escape"] = KeyCode.Escape, ["space"] = KeyCode.Space, ["delete"] = KeyCode.Delete,
			["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["right"] = KeyCode.RightArrow, ["left"] = KeyCode.LeftArrow,
			["insert"] = KeyCode.Insert, ["home"] = KeyCode.Home, ["end"] = KeyCode.End, ["page up"] = KeyCode.PageUp, ["page down"] = KeyCode.PageDown,
			["[.]"] = KeyCode.KeypadPeriod, ["[/]"] = KeyCode.KeypadDivide, ["[*]"] = KeyCode.KeypadMultiply, ["[-]"] = KeyCode.KeypadMinus,
			["[+]"] = KeyCode.KeypadPlus, ["enter"] = KeyCode.KeypadEnter, ["equals"] = KeyCode.KeypadEquals,
			["numlock"] = KeyCode.Numlock, ["caps lock"] = KeyCode.CapsLock, ["scroll lock"] = KeyCode.ScrollLock,
			["right shift"] = KeyCode.RightShift, ["left shift"] = KeyCode.LeftShift, ["right ctrl"] = KeyCode.RightControl, ["left ctrl"] = KeyCode.LeftControl,
			["right alt"] = KeyCode.RightAlt, ["left alt"] = KeyCode.LeftAlt, ["right cmd"] = KeyCode.RightCommand, ["left cmd"] = KeyCode.LeftCommand,
		};
		static Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition { get; internal set; }
		// The characters of the keys pressed this frame (letters unshifted), backspace as '\b'.
		public static string inputString { get; private set; } = "";
		public static DeviceOrientation deviceOrientation => DeviceOrientation.Unknown;

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetKeyDown(string name) => GetKeyDown(KeyNamed(name));
		/// <summary>
		/// An unknown button reads false here; Unity throws ArgumentException for buttons not set
		/// up in the input manager.
		/// </summary>
		public static bool GetButton(string name) => held.Contains(name);
		public static bool GetButtonDown(string name) => down.Contains(name);
		/// <summary>
		/// An axis never set reads 0 here; Unity throws ArgumentException for an axis not set up in
		/// the input manager.
		/// </summary>
		public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;
		/// <summary>
		/// Same value as GetAxis here; Unity's GetAxis applies smoothing from the input settings
		/// while GetAxisRaw does not.
		/// </summary>
		public static float GetAxisRaw(string name) => GetAxis(name);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		public static int touchCount => touchList.Length;
		public static Touch[] touches => (Touch[])touchList.Clone();
		public static Touch GetTouch(int index) => touchList[index];
		/// <summary>
		/// Always empty here; Unity lists the connected joysticks.
		/// </summary>
		public static string[] GetJoystickNames() => new string[0];

		// Unity's key names: "a", "1", "-", "space", "left", "left shift", "[1]", "f1", "mouse 0", "joystick button 0", "joystick 1 button 0".
		static KeyCode KeyNamed(string n)
		{
			if (names.TryGetValue(n, out var k)) return k;
			if (n.Length == 1 && Enum.IsDefined((KeyCode)n[0])) return (KeyCode)n[0];
			if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
			var p = n.Split(' ');
			if (p.Length == 1 && n.StartsWith("f") && int.TryParse(n.Substring(1), out int f) && f >= 1 && f <= 15) return KeyCode.F1 + (f - 1);
			if (p.Length == 2 && p[0] == "mouse" && int.TryParse(p[1], out int m)) return KeyCode.Mouse0 + m;
			if (p.Length == 3 && p[0] == "joystick" && p[1] == "button" && int.TryParse(p[2], out int b)) return KeyCode.JoystickButton0 + b;
			if (p.Length == 4 && p[0] == "joystick" && p[2] == "button" && int.TryParse(p[1], out int j) && int.TryParse(p[3], out b))
				return KeyCode.Joystick1Button0 + (j - 1) * 20 + b;
			throw new ArgumentException("Input Key named: " + n + " is unknown");
		}

		internal static void Press(object id, bool isDown)
		{
			if (isDown && held.Add(id))
			{
				down.Add(id);
				if (id is KeyCode k && (k == KeyCode.Backspace || k >= KeyCode.Space && k < KeyCode.Delete)) inputString += (char)k;
			}
			else if (!isDown && held.Remove(id)) up.Add(id);
		}
		internal static void SetAxis(string name, float value) => axes[name] = value;
		internal static void SetTouches(Touch[] t) => touchList = t ?? new Touch[0];

		// End of a frame: edges end; a touch that began or moved now rests, an ended one is gone.
		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			inputString = "";
			touchList = Array.FindAll(touchList, t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
			for (int i = 0; i < touchList.Length; i++) { touchList[i].phase = TouchPhase.Stationary; touchList[i].deltaPosition = Vector2.zero; }
		}

		internal static void Reset()
		{
			held.Clear(); down.Clear(); up.Clear(); axes.Clear();
			inputString = "";
			touchList = new Touch[0];
			mousePosition = Vector3.zero;
		}
	}
}
