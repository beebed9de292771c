// Stand-in for Unity's LayerMask: Unity's built-in layer names, and the project's own as the host names them (what
// Unity's tag manager holds).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		internal static readonly string[] names = new string[32];
		static LayerMask() => new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" }.CopyTo(names, 0);

		public int value { get; set; }

		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };

		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
	}

	public static partial class Engine
	{
		// a project layer's name, as the tag manager gives it (not in Unity)
		public static void NameLayer(int layer, string name) => LayerMask.names[layer] = name;
	}
}
