/*
 * Static wrappers that pass messages on to Unity's Debug log; the host counts LogError output as
 * errors but not Log or LogWarning output.
 */
using UnityEngine;

public static class DebugMuffin
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}

	// the per-run statistics logs are for development builds only
	public static bool StatsDebugEnabled()
	{
		// Always false, so any statistics logging gated on it stays off.
		return false;
	}
}

public static class DebugConsole
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogRenrania(object message)
	{
		Debug.Log(message);
	}

	public static void LogAndrei(object message)
	{
		Debug.Log(message);
	}
}
