using System.Collections.Generic;

/// <summary>
/// The other player's progress in a network game, as he sends it; kept in memory only.
/// </summary>
public static class RemotePrefs
{
	private static Dictionary<string, int> levelStatus = new Dictionary<string, int>();
	private static Dictionary<string, int> perks = new Dictionary<string, int>();
	private static Dictionary<PlayerType.CharacterType, int> characterLevels = new Dictionary<PlayerType.CharacterType, int>();

	public static int PrestigeMode { get; set; }

	public static void UpdateLevelStatus(string level, int value)
	{
		levelStatus[level] = value;
	}

	// 1 = unlocked by the other player
	public static int GetLevelStatus(string level)
	{
		int value;
		return levelStatus.TryGetValue(level, out value) ? value : 0;
	}

	public static void UpdatePerk(string perk, int value)
	{
		perks[perk] = value;
	}

	public static int GetPerkValue(string perk)
	{
		int value;
		return perks.TryGetValue(perk, out value) ? value : 0;
	}

	public static void UpdateCharacterLevel(PlayerType.CharacterType character, int level)
	{
		characterLevels[character] = level;
	}
}
