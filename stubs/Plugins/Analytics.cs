// Stand-in for the analytics plugin (Flurry-style Analytics.logEvent): prints the event to the log.
using UnityEngine;

public static class Analytics
{
	public static void logEvent(string eventName, params object[] parameters)
	{
		Debug.Log("Analytics: " + eventName + " " + string.Join(", ", parameters));
	}
}
