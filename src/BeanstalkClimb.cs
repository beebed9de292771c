using System.Collections.Generic;
using UnityEngine;

// The climb that SinglePlayerBeanstalk and LevelModuleController hold, for the two-player Beanstalk forms.
public static class BeanstalkClimb
{
	private const float initialHeight = 0.5915878f;

	// the player's height in whole metres, counted once he has jumped
	public static int Height(PlayerController pc)
	{
		return pc.HadFirstJumped ? Mathf.FloorToInt(pc.XForm.position.y - initialHeight) : 0;
	}

	// the next module is due when a player has climbed past the spawn height while a muffin is still above him
	public static bool ModuleDue(List<PlayerController> players)
	{
		float spawnHeight = GamePlayController.Instance.LevelModuleController.SpawnHeight;
		foreach (PlayerController pc in players)
		{
			float y = pc.XForm.position.y;
			if (!pc.Alive || y <= spawnHeight)
				continue;
			foreach (ObjectPool<MuffinScript> pool in Instantiator.Instance.muffinPools)
			{
				foreach (MuffinScript muffin in pool.Items)
				{
					if (muffin.gameObject.activeInHierarchy && y < muffin.transform.position.y)
						return true;
				}
			}
		}
		return false;
	}
}
