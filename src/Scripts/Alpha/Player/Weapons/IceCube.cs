/*
 * FreezeEnemy records the enemy, the frost length and the start time, stops the enemy and swaps
 * its material color, keeping the old one. Update then follows the enemy each frame and breaks the
 * cube once the enemy is dead, inactive or the length has passed. ResetFreezelength restarts the
 * count from now. ForceBreake restores the color and animation speed.
 */
using UnityEngine;

// The block of ice (layer 25) a frozen enemy stands in: holds it still and tinted for the frost length.
public class IceCube : MonoBehaviour 
{
	public Color frozenColor = Color.cyan;

	private EnemyModel frozenEnemy;
	private Color colorBeforeFreeze;
	private float freezeLength;
	private float frozenAt;

	public void FreezeEnemy(EnemyModel enemy, float frostLength, PlayerController pc)
	{
		frozenEnemy = enemy;
		freezeLength = frostLength;
		frozenAt = Time.time;
		enemy.Frozen = true;
		enemy.SetEnemySpeedTo(0);
		colorBeforeFreeze = enemy.monsterRenderer.material.color;
		enemy.monsterRenderer.material.color = frozenColor;
	}

	public void ResetFreezelength()
	{
		frozenAt = Time.time;
	}

	public void ForceBreake()
	{
		frozenEnemy.Frozen = false;
		frozenEnemy.monsterRenderer.material.color = colorBeforeFreeze;
		frozenEnemy.RefreshEnemyAnimationSpeed();
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (frozenEnemy.IsDead || !frozenEnemy.gameObject.activeInHierarchy || Time.time - frozenAt > freezeLength)
		{
			ForceBreake();
		}
		else
		{
			transform.position = frozenEnemy.XForm.position;
		}
	}
}
