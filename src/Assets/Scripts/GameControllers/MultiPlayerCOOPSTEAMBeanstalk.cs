using System.Collections;
using UnityEngine;

// Steam co-op on the Beanstalk: the local player's score rises to the height he climbs (muffins still count);
// the server spawns the level's modules for both.
public class MultiPlayerCOOPSTEAMBeanstalk : MultiplayerCOOPSTEAM
{
	public void SpawnPlatformGC(byte[] bytes)
	{
		gc.LevelModuleController.SpawnModule(int.Parse(StringUtils.GetStringFromBytes(bytes)));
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
			int height = BeanstalkClimb.Height(gc.playerController);
			if (height > muffinsPerPlayer[gc.playerController])
			{
				muffinsPerPlayer[gc.playerController] = muffinsGathered = height;
				UpdateInGameMuffinCount();
			}
			if (isOnlineMultiplayerServer && BeanstalkClimb.ModuleDue(playerControllers))
			{
				SpawnLevelModule();
			}
			yield return null;
		}
	}
}
