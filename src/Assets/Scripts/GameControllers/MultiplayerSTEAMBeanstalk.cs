using System.Collections;
using UnityEngine;

// Steam versus on the Beanstalk: each player's tally rises to the height he climbs (muffins still count), so the
// versus race holds; the server spawns the level's modules for both.
public class MultiplayerSTEAMBeanstalk : MultiplayerSTEAM
{
	public void SpawnPlatformGC(byte[] bytes)
	{
		gc.LevelModuleController.SpawnModule(int.Parse(StringUtils.GetStringFromBytes(bytes)));
	}

	// as a collected muffin: climbing past a fallen opponent ends the round
	public void SetRemoteHeightGC(byte[] bytes)
	{
		string[] bytesToString = StringUtils.GetStringParamsFromBytes(bytes);
		SetHeight(int.Parse(bytesToString[0]), int.Parse(bytesToString[1]));
	}

	public override void SpawnLevelModule()
	{
		int moduleIndex = gc.LevelModuleController.SpawnModule(-1);
		SteamController.Instance.SendBytesMessage("SpawnPlatformGC", StringUtils.GetBytesFromString(moduleIndex.ToString()));
	}

	protected override void RestartLevel()
	{
		base.RestartLevel();
		gc.LevelModuleController.ResetToInitialState();
		StopCoroutine("Climb");
		StartCoroutine("Climb");
	}

	private IEnumerator Climb()
	{
		if (isOnlineMultiplayerServer)
		{
			SpawnLevelModule();
		}
		while (true)
		{
			PlayerController pc = gc.playerController;
			int height = BeanstalkClimb.Height(pc);
			if (height > muffinsPerPlayer[pc])
			{
				SteamController.Instance.SendBytesMessage("SetRemoteHeightGC", StringUtils.GetBytesFromParams(pc.PlayerID, height));
				SetHeight(pc.PlayerID, height);
			}
			if (isOnlineMultiplayerServer && BeanstalkClimb.ModuleDue(playerControllers))
			{
				SpawnLevelModule();
			}
			yield return null;
		}
	}

	private void SetHeight(int aPlayerID, int height)
	{
		PlayerController pc = playerControllers[aPlayerID];
		if (pc.IsLocal)
		{
			muffinsGathered = height;
		}
		muffinsPerPlayer[pc] = height;
		if (maxCollectedMuffins < height)
		{
			maxCollectedMuffins = height;
			if (deadPlayers > 0)
			{
				DeactivatePlayerRPC(aPlayerID);
				ShowDeathScreen();
			}
		}
		UpdateInGameMuffinCount();
	}
}
