// Stand-in for Unity's Debug: prints to the console and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Emit(message, "", LogType.Log);
		public static void LogWarning(object message) => Emit(message, "", LogType.Warning);
		public static void LogError(object message) => Emit(message, Environment.StackTrace, LogType.Error);
		public static void LogException(Exception exception) => Emit(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);

		/// <summary>
		/// Both overloads draw nothing here, unlike Unity, where the line appears in the Scene
		/// view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

		static void Emit(object message, string stackTrace, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type == LogType.Exception ? text + "\n" + stackTrace : type + ": " + text);
			Application.Raise(text, stackTrace, type);
		}
	}
}
