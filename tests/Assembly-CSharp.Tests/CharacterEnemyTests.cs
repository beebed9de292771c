/*
 * Checks the enemies from the level's pools and the formation pools that feed the waves. Most
 * cases start a level-2 round through Play and place enemies with Enemy, both from the other part
 * of this class. The lava ball case starts a level-10 round directly. Each case then advances the
 * engine by frames and asserts on position, state or counters. The formation case builds its own
 * objects and needs no scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The enemies of the level's pools: flying, the lava ball, kills, rage, the waves.
public partial class CharacterTests
{
	[Fact]
	public void FlyingEnemiesHomeOnTheNearestPlayer()
	{
		Play();
		// Pool 2 is the flying pool; the enemy starts 8 units left of the player, facing left, and
		// is raised 3 units off the floor.
		EnemyModel enemy = Enemy(2, -8, -1);
		enemy.XForm.position += Vector3.up * 3;

		Engine.Run(90);

		Assert.Same(pc.XForm, enemy.target);
		// A sign of 1 means it has turned right, toward the player it was placed left of.
		Assert.Equal(1, enemy.MovementDirectionSign);
		// It must have moved right of its start at the player's x minus 8.
		Assert.True(enemy.XForm.position.x > pc.XForm.position.x - 8);
	}

	[Fact]
	public void TheLavaBallRollsAndExplodes()
	{
		// a ball of the lava pit's pool
		gc = GamePlayScene.StartRound(10, 0);
		pc = gc.playerController;
		pc.GodMode = true;
		// Pool 3 of level 10 is cast to EnemyLavaBall; it is spawned at index 0, facing left and
		// not angry.
		EnemyLavaBall lava = (EnemyLavaBall)Instantiator.Instance.SpawnEnemySimple(3, 0, 0, -1, false);
		GameObject ball = lava.gameObject;
		// It is set 2 units left and 1 unit above the player, so it has to fall to the floor
		// before rolling.
		ball.transform.position = pc.XForm.position + new Vector3(-2, 1, 0);
		float x = ball.transform.position.x;

		Engine.Run(30);
		// Facing left, it must roll more than one unit left in 30 frames.
		Assert.True(ball.transform.position.x < x - 1);
		Assert.True(lava.CharacterController.isGrounded);
		// The product is positive only when the spin and the movement share a sign, so the ball
		// turns the way it rolls.
		Assert.True(lava.objectRotator.rotateSpeed * lava.MovementDirectionSign > 0);

		lava.ApplyDamage(new WeaponTable.AttackInfo(300, pc, 1, PlayerType.CharacterType.Knight));
		Engine.Run(2);
		Assert.True(lava.IsDead);
		Assert.True(lava.fragmentsBouncer.gameObject.activeSelf);
		// Once dead, the fragments object is shown and the ball itself is deactivated.
		Assert.False(ball.activeSelf);
	}

	[Fact]
	public void AKillGivesXpAndCountsForTheAchievementsAndTheLoadingScreen()
	{
		Play();
		// The static counters are read first, so the checks compare increments whatever earlier
		// cases left in them.
		int small = AchievementManager.STATS_DEAD_COUNT_ENEMY_SMALL;
		int largeAngry = AchievementManager.STATS_DEAD_COUNT_ENEMY_LARGE_ANGRY;
		int kills = pc.CurrentPlayerType.STATS_KILL_COUNT;

		Enemy(0, 4).ApplyDamage(new WeaponTable.AttackInfo(60, pc, 1, PlayerType.CharacterType.Knight));
		// A small kill gives 1 XP.
		Assert.Equal(1, GamePlayController.Handler.XpGathered);
		EnemyModel large = Enemy(1, 6);
		// Rage is set before the hit, so the kill counts under the angry large counter.
		large.IsInRageMode = true;
		large.ApplyDamage(new WeaponTable.AttackInfo(120, pc, 1, PlayerType.CharacterType.Knight));

		// The large kill adds 4, which makes 5 in all.
		Assert.Equal(1 + 4, GamePlayController.Handler.XpGathered);
		Assert.Equal(small + 1, AchievementManager.STATS_DEAD_COUNT_ENEMY_SMALL);
		Assert.Equal(largeAngry + 1, AchievementManager.STATS_DEAD_COUNT_ENEMY_LARGE_ANGRY);
		Assert.Equal(kills + 2, pc.CurrentPlayerType.STATS_KILL_COUNT);
	}

	[Fact]
	public void RageSpeedsAnEnemyUpAndColoursIt()
	{
		Play();
		EnemyModel enemy = Enemy(0, -5, -1);
		// The enemy gets 10 frames to settle before its 30-frame walk is measured.
		Engine.Run(10);
		float x = enemy.XForm.position.x;
		Engine.Run(30);
		float walked = x - enemy.XForm.position.x;

		enemy.IsInRageMode = true;
		enemy.RefreshEnemyAnimationSpeed();
		Assert.Equal(enemy.angryColor, enemy.monsterRenderer.material.color);
		x = enemy.XForm.position.x;
		Engine.Run(30);
		// In rage it must cover more than 1.2 times the distance of the earlier 30 frames; for
		// example, more than 2.4 if it walked 2.
		Assert.True(x - enemy.XForm.position.x > walked * 1.2f);

		// one angry from its first spawn has its own colour again out of rage
		ObjectPool<EnemyModel> pool = Instantiator.Instance.enemyPools[0];
		// The last argument true spawns it already angry, into the first inactive slot of pool 0.
		EnemyModel angry = Instantiator.Instance.SpawnEnemySimple(0, pool.Items.FindIndex(e => !e.gameObject.activeSelf), 0, -1, true);
		angry.IsInRageMode = false;
		// The shared material is checked once rage is switched off.
		Assert.NotEqual(angry.angryColor, angry.monsterRenderer.sharedMaterial.color);
	}

	[Fact]
	public void FormationPoolsGiveTheirGroupsInOrderOrAtRandomWithoutRepeats()
	{
		List<EnemyFormation> formations = new List<EnemyFormation>();
		for (int i = 0; i < 3; i++)
		{
			EnemyFormation formation = new EnemyFormation();
			// Every formation has two groups: spawn point 1 with a 0.5 timeout, then spawn point 2
			// with a timeout of -1.
			formation.AddGroup(new EnemyFormationElement(i, 1, 0.5f));
			formation.AddGroup(new EnemyFormationElement(i, 2, -1));
			formations.Add(formation);
		}
		EnemyFormationPool pool = new EnemyFormationPool(formations, 2);

		// The in-order sequence begins at the second formation and wraps around: 1, 2, 0.
		Assert.Same(formations[1], pool.GetNextFormation());
		Assert.Same(formations[2], pool.GetNextFormation());
		Assert.Same(formations[0], pool.GetNextFormation());
		// a formation's groups in turn, the last one (timeout -1) ending it
		EnemyFormation first = formations[0];
		Assert.Equal(1, first.GetNextGroup().spawnPointIndex);
		Assert.Equal(2, first.GetNextGroup().spawnPointIndex);
		// A third call wraps back to the first group, which has the 0.5 timeout.
		Assert.Equal(0.5f, first.GetNextGroup().spawnTimeout);

		EnemyFormation last = pool.GetNextRandomFormation();
		// Across 50 random draws, no formation may be returned twice in a row.
		for (int i = 0; i < 50; i++)
		{
			EnemyFormation next = pool.GetNextRandomFormation();
			Assert.NotSame(last, next);
			last = next;
		}
		Assert.Equal(2, pool.FormationSpawnTimeout);
		// Each of the three formations holds two groups, so the expected average is 2.
		Assert.Equal(2, pool.GetAverageEnemiesNumberPerFormation());
	}
}
