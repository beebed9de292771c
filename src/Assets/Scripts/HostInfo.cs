using System;

/// <summary>
/// A player of a network game, as announced by a server or sent on connecting.
/// </summary>
public class HostInfo
{
	public string serverName;
	public string serverIP;
	public string maxLevelUnlockedName;
	public int multiplayerVersionNumber;
	public PlayMode playerMode;
	public DateTime messageReceivedTime;
	public bool notSet = true;

	public HostInfo(string aServerName, bool aPrestigeMode)
	{
		serverName = aServerName;
	}
}
