// Stand-in for Unity's immediate-mode GUI and Gizmos: they draw nothing; a text field returns its text with the characters
// typed this frame (Input.inputString) added and backspace applied.
namespace UnityEngine
{
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static GUISkin skin { get; set; }

		public static void Label(Rect position, string text) { }
		/// <summary>
		/// Every field takes typed text; Unity edits only the focused one.
		/// </summary>
		public static string TextField(Rect position, string text)
		{
			foreach (char c in Input.inputString)
				text = c != '\b' ? text + c : text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
			return text;
		}
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public class GUISkin : Object { }

	public class GUITexture : Behaviour { }

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}
}
