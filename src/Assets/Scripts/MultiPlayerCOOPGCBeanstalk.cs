using System.Collections;
using UnityEngine;

// Online co-op on the Beanstalk: the local player's score rises to the height he climbs (muffins still count);
// the server spawns the level's modules for both.
internal class MultiPlayerCOOPGCBeanstalk : MultiPlayerCOOPGC {

	public void SpawnPlatformGC(byte[] bytes)
	{
		// Peers receive the module index as decimal text and spawn that same module, so both
		// levels match.
		gc.LevelModuleController.SpawnModule(int.Parse(StringUtils.GetStringFromBytes(bytes)));
	}

	public override void SpawnLevelModule()
	{
		int moduleIndex = gc.LevelModuleController.SpawnModule(-1);
		// The server spawns first and then sends the index it actually got.
		TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes("SpawnPlatformGC", StringUtils.GetBytesFromString(moduleIndex.ToString()));
	}

	protected override void RestartLevel()
	{
		base.RestartLevel();
		gc.LevelModuleController.ResetToInitialState();
		// Stop first so a restart never leaves two Climb loops running.
		StopCoroutine("Climb");
		StartCoroutine("Climb");
	}

	private IEnumerator Climb()
	{
		if (isOnlineMultiplayerServer)
			SpawnLevelModule();
		while (true)
		{
			int height = BeanstalkClimb.Height(gc.playerController);
			if (height > muffinsPerPlayer[gc.playerController])
			{
				// The score only rises. For example, a score of 10 at height 12 becomes 12, and
				// dropping back to 8 keeps 12.
				muffinsPerPlayer[gc.playerController] = muffinsGathered = height;
				UpdateInGameMuffinCount();
			}
			if (isOnlineMultiplayerServer && BeanstalkClimb.ModuleDue(playerControllers))
				SpawnLevelModule();
			yield return null;
		}
	}
}
