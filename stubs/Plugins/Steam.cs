// Stand-in for the game's Steam matchmaking bridge (SteamController over Steamworks) and its lobby data: with no
// Steam client there is no lobby to find or be in, no peer ever joins and messages sent reach nobody.
using System;

public class SteamLobbyData
{
	public string lobbyName;
	public int maxUnlockedLevelIndex;
}

public class SteamController
{
	public enum LobbyJoinType { Versus = 0, Coop = 1 }

	public static readonly SteamController Instance = new SteamController();

	public event Action onLobbyCreated;

	public bool IsServer { get { return false; } }
	public bool InLobby { get { return false; } }
	public bool RemoteUserConnected { get { return false; } }

	public void EnableLobbySearching() { }
	public void SearchForLobbies(uint joinType, int maxUnlockedLevelIndex) { }
	public void StopSearchingLobbies() { }
	public void SetSelectedLevelIndex(string data) { }
	public void SetLobbyJointReady() { }
	public void SendStringMessage(string method, string data) { }
	public void SendBytesMessage(string method, byte[] data) { }
	public void LeaveLobby() { }
	public void ResetFlags() { }
}
