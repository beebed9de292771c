// The start: does the engine's part for the game's scripts. It registers the scene table (Scenes), loads the
// first scene (MainMenu, or the scene named on the command line), runs frames (a count on the command line,
// default 600) and prints the log, which Debug.Log writes to the console.
using System;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		string first = args.Length > 0 ? args[0] : "MainMenu";
		int frames = args.Length > 1 ? int.Parse(args[1]) : 600;
		int errors = 0;
		Application.logMessageReceived += (text, stack, type) => { if (type != LogType.Log && type != LogType.Warning) errors++; };
		Engine.RegisterScene("MainMenu", Scenes.MainMenu());
		Scenes.Register();
		Application.LoadLevel(first);
		Engine.Run(frames);
		Console.WriteLine("host: " + frames + " frames of " + Application.loadedLevelName + ", " + errors + " errors logged");
		return 0;
	}
}
