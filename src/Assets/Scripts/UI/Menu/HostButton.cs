/*
 * A button for one announced host; its getters read HostInfoProperty, which must be set first.
 */
using UnityEngine;

public class HostButton : Button
{
	public HostInfo HostInfoProperty { get; set; }

	public string HostName
	{
		get { return HostInfoProperty.serverName; }
	}

	public string ServerIP
	{
		get { return HostInfoProperty.serverIP; }
	}

	public int MultiplayerVersionNumber
	{
		get { return HostInfoProperty.multiplayerVersionNumber; }
	}
}
