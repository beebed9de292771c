// Stand-in for Unity's Resources: files under the output's Resources/ folder; a missing asset is a blank one.
using System;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; } = "";
	}

	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : Array.Empty<string>();
			if (files.Length > 0 && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(files[0]) };
			return Engine.Blank(systemTypeInstance, Path.GetFileName(path));
		}
	}
}
