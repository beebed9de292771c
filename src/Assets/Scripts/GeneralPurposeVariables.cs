/// <summary>
/// Flags passed between scenes and between the network callbacks and the game modes.
/// </summary>
public static class GeneralPurposeVariables
{
	public static bool skipToLevelSelectMenuInMainMenu;
	public static bool skipToPrestigeModeSelectInMainMenu;
	public static bool MultiInvitation;
	public static bool CanReceiveCloudUpdates;
	public static bool ReceivedUpdatesFromICloud;
	public static bool OtherLevelSetupReady;
	public static bool OtherPlayerDied;
	public static bool OtherPlayerFinishedActivating;
	public static bool OtherPlayerResumedGame;
	public static string GCOpponentName;
	public static string STEAMopponentName;
}

/// <summary>
/// Pref keys shared by several scripts.
/// </summary>
public static class Prefs
{
	public const string CONTROLLER_SET = "CONTROLLER_SET";
	public const string SANTA_S_IN_A_HURRY = "SANTA_S_IN_A_HURRY";
}
