/*
 * Each test makes the player one character, places enemies by their x offset from the player,
 * presses fire, runs the engine for a set count, and then checks health, death and the weapon's
 * pooled objects. An untouched enemy has 50 health, as the checks on unhurt enemies show. So one
 * hit is checked as 50 minus the current character's WeaponDamage. Negative offsets put the enemy
 * on the player's left, which the tests fire toward without turning.
 */
using UnityEngine;
using Xunit;

// Each character's attack, as the player prefab arms it and its card's values make it, hurts an enemy and kills it in
// a few hits; grouped by the weapon script the characters share. The powers ride on the same scripts.
public partial class CharacterTests
{
	[Theory]
	[InlineData(PlayerType.CharacterType.Knight)]
	[InlineData(PlayerType.CharacterType.Archer)]
	public void ArrowsHurtPushBackAndKill(PlayerType.CharacterType type)
	{
		Play(type);
		EnemyModel enemy = StandingEnemy(-4);
		// Taken before the shot so the knock-back shows as a drop in x.
		float x = enemy.XForm.position.x;

		Fire();
		Engine.Run(15);

		// (the Archer's second arrow flies behind)
		Assert.Equal(50 - pc.CurrentPlayerType.WeaponDamage, enemy.Health);
		// The enemy started 4 to the player's left, so a smaller x means it was pushed further
		// away.
		Assert.True(enemy.XForm.position.x < x);
		Assert.InRange(TapsToKill(enemy, -4, 20), 1, 2);
	}

	[Fact]
	public void ShurikensHurtAndKill()
	{
		Play(PlayerType.CharacterType.NinjaKitty);
		EnemyModel enemy = StandingEnemy(-4);

		Fire();
		Engine.Run(50);

		Assert.Equal(50 - pc.CurrentPlayerType.WeaponDamage, enemy.Health);
		Assert.Equal(2, TapsToKill(enemy, -4, 50));
	}

	[Fact]
	public void TheBoomerangHurtsAndKills()
	{
		Play(PlayerType.CharacterType.Monkey);
		EnemyModel enemy = StandingEnemy(-4);

		Fire();
		Engine.Run(60);

		Assert.Equal(50 - pc.CurrentPlayerType.WeaponDamage, enemy.Health);
		Assert.Equal(1, TapsToKill(enemy, -4, 60));
	}

	[Fact]
	public void TheGnomesShotgunHurtsAndKills()
	{
		Play(PlayerType.CharacterType.Gnome);
		EnemyModel enemy = StandingEnemy(-4);

		Fire();
		Engine.Run(50);

		Assert.True(enemy.Health < 50);
		Assert.InRange(TapsToKill(enemy, -4, 50), 0, 2);
	}

	[Theory]
	[InlineData(PlayerType.CharacterType.Mage)]
	[InlineData(PlayerType.CharacterType.Zombie)]
	public void TheBallsOfElectricityAndPukeHurtAndKill(PlayerType.CharacterType type)
	{
		Play(type);
		EnemyModel enemy = StandingEnemy(-4);

		Fire();
		Engine.Run(30);

		Assert.Equal(50 - pc.CurrentPlayerType.WeaponDamage, enemy.Health);
		Assert.Equal(2, TapsToKill(enemy, -4, 30));
	}

	[Fact]
	public void TheDragonsFlamesAndTheFlamesTheyLeaveOnTheGroundBurnToDeath()
	{
		Play(PlayerType.CharacterType.Dragon);
		EnemyModel enemy = StandingEnemy(-4);

		// A count given to Fire holds the key down that long, which the Yeti's wall further down
		// relies on.
		Fire(10);
		Engine.Run(10);
		Assert.True(enemy.Health < 50);
		Engine.Run(20);

		Assert.NotEmpty(Instantiator.Instance.GetComponentsInChildren<GroundFlames>());
		Assert.True(TapsToKill(enemy, -4, 60) <= 3);
	}

	[Fact]
	public void TheUnicornsMineExplodesUnderAnEnemy()
	{
		Play(PlayerType.CharacterType.Unicorn);
		// The asserts treat the first pooled projectile as the mine that the shot lays.
		Transform mine = Character(PlayerType.CharacterType.Unicorn).weaponProjectilesPool.GetChild(0);

		Fire();
		Engine.Run(60);
		Assert.True(mine.gameObject.activeSelf);
		Assert.True(mine.position.y < 0.5f);

		// The enemy is placed only after the mine has settled low, so the blast comes from the
		// enemy reaching it and not from the shot.
		EnemyModel enemy = Enemy(0, -6, 1);
		Engine.Run(90);

		Assert.True(enemy.IsDead);
		Assert.False(mine.gameObject.activeSelf);
	}

	[Fact]
	public void TheBirdsEggExplodesOnAnEnemy()
	{
		Play(PlayerType.CharacterType.Bird);
		EnemyModel enemy = StandingEnemy(-2.5f);

		Fire();
		Engine.Run(5);

		Assert.Equal(50 - pc.CurrentPlayerType.WeaponDamage, enemy.Health);
		Engine.Run(60);
		Assert.Equal(1, TapsToKill(enemy, -2.5f, 5));
	}

	[Fact]
	public void TheGrizzlysClawsHurtAtEachLevel()
	{
		Play(PlayerType.CharacterType.Grizzly);
		EnemyModel enemy = StandingEnemy(-1.8f, 1);

		Fire();
		Engine.Run(5);
		Assert.Equal(50, enemy.Health);

		// the spin of level 3, on the enemy back in reach
		Level(PlayerType.CharacterType.Grizzly, 2);
		// Level's index counts from zero: 2 here is the level 3 named above, as 1 is the Yeti's
		// level two.
		Engine.Run(60);
		Assert.Equal(1, TapsToKill(enemy, -1.8f, 5));
	}

	[Fact]
	public void TheFrogsTongueKillsWhatItReaches()
	{
		Play(PlayerType.CharacterType.Frog);
		Transform tongue = Character(PlayerType.CharacterType.Frog).weaponProjectilesPool;
		// The far enemy at -10 is beyond the tongue's reach and must stay at 50 while the one at
		// -4 dies.
		EnemyModel far = StandingEnemy(-10);
		EnemyModel enemy = StandingEnemy(-4);

		Fire();
		Engine.Run(10);

		Assert.True(enemy.IsDead);
		Assert.Equal(50, far.Health);
		Engine.Run(60);
		Assert.False(tongue.gameObject.activeSelf);
	}

	[Fact]
	public void MrRainbowsNukeKillsAllAroundLevelPlusOneTimes()
	{
		Play();
		// Level index 1 is set before switching to MrRainbow, so the nuke goes off 1 + 1 = 2
		// times: NukeReuseCount reads 1, then 0, and stays 0 on a third press.
		Level(PlayerType.CharacterType.RainbowMan, 1);
		pc.ChangeWeaponLocal(PlayerType.CharacterType.RainbowMan);
		EnemyModel near = StandingEnemy(-5);
		EnemyModel far = StandingEnemy(-11);

		Fire();
		Engine.Run(5);

		Assert.True(near.IsDead);
		Assert.True(far.IsDead);
		MrRainbow rainbow = (MrRainbow)pc.CurrentPlayerType;
		Assert.Equal(1, rainbow.NukeReuseCount);
		Engine.Run(150);
		Fire();
		Assert.Equal(0, rainbow.NukeReuseCount);
		Engine.Run(150);
		Fire();
		Assert.Equal(0, rainbow.NukeReuseCount);
	}

	[Fact]
	public void TheBullChargesThroughEnemiesThenRageEndsInThePreviousCharacter()
	{
		Play(PlayerType.CharacterType.Archer);
		pc.ChangeWeaponLocal(PlayerType.CharacterType.Bull);
		// the rage begins with the close-up on the player, who waits
		Assert.False(pc.controllable);
		Engine.Run(90);
		pc.GodMode = false;
		// he turns away from the muffin, which would change his character
		float side = GamePlayScene.ActiveMuffin().transform.position.x > pc.XForm.position.x ? -1 : 1;
		// side is -1 when the muffin is to his right, and facing left needs no key; otherwise one
		// step with RightArrow down turns him right.
		if (side > 0)
		{
			Engine.SetKey(KeyCode.RightArrow, true);
			Engine.Step();
			Engine.SetKey(KeyCode.RightArrow, false);
		}
		EnemyModel enemy = StandingEnemy(3 * side);
		float x = pc.XForm.position.x;

		Fire(10);
		Engine.Run(20);

		// Multiplying by side fits both ways: side -1 and a move from 0 to -3 gives 3, above 2.
		Assert.True((pc.XForm.position.x - x) * side > 2);
		Assert.True(enemy.IsDead);
		Engine.Run(300);
		Assert.Equal(PlayerType.CharacterType.Archer, pc.CurrentPlayerCharacterType);
	}

	[Fact]
	public void PumpKingsHeadRollsHurtsAndExplodesOnTheSecondPress()
	{
		Play(PlayerType.CharacterType.PumpKing);
		PumpKing pumpKing = (PumpKing)pc.CurrentPlayerType;
		EnemyModel first = StandingEnemy(-5);

		Fire();
		Engine.Run(40);
		Assert.False(pumpKing.headTransform.gameObject.activeSelf);
		Assert.True(first.Health < 50);

		EnemyModel second = StandingEnemy(8);
		Fire();
		Engine.Run(2);
		// The second press kills the first enemy within 2, while the one at +8, on the other side,
		// stays whole.
		Assert.True(first.IsDead);
		Assert.Equal(50, second.Health);
		Engine.Run(20);
		Assert.True(pumpKing.headTransform.gameObject.activeSelf);
	}

	[Fact]
	public void ThePandaDivesAndSlamsTheGround()
	{
		Play(PlayerType.CharacterType.Panda);
		Panda panda = (Panda)pc.CurrentPlayerType;
		EnemyModel enemy = StandingEnemy(-1.2f);
		int slams = 0;
		// && skips the post-increment once the enemy is dead, so a kill on the second pass leaves
		// slams at 2, while four passes without one end at 5.
		while (!enemy.IsDead && slams++ < 4)
		{
			// Each pass puts the enemy back 1.2 to the player's left at height 1, wherever the
			// last slam left them.
			enemy.XForm.position = new Vector3(pc.XForm.position.x - 1.2f, 1, 0);
			Engine.SetKey(KeyCode.UpArrow, true);
			Engine.Run(10);
			Engine.SetKey(KeyCode.UpArrow, false);
			// UpArrow held for 10 leaves the Panda in the air, so the press that follows dives.
			Assert.False(pc.TouchingGround);

			Fire();
			Assert.True(panda.slamTrailRenderer.gameObject.activeSelf);
			Engine.Run(20);

			Assert.True(pc.TouchingGround);
			Assert.True(enemy.Health < 50);
			Assert.False(panda.slamTrailRenderer.gameObject.activeSelf);
			Engine.Run(60);
		}
		Assert.Equal(2, slams);
	}

	[Fact]
	public void TheYetisBreathFreezesThenHurtsAndItsWallGrowsFromLevelTwo()
	{
		Play(PlayerType.CharacterType.Yeti);
		SnowMan yeti = (SnowMan)pc.CurrentPlayerType;
		EnemyModel enemy = StandingEnemy(-3);

		Fire();
		Engine.Run(20);
		Assert.True(enemy.Frozen);
		Assert.Equal(50, enemy.Health);
		Assert.NotEqual(Color.white, enemy.monsterRenderer.material.color);

		// the breath over the frozen enemy hurts it
		Engine.Run(60);
		Fire();
		Engine.Run(40);
		// Two breaths: the first only froze the enemy, and the second, over the frozen enemy, took
		// it from 50 to 25.
		Assert.Equal(25, enemy.Health);
		Engine.Run(200);
		Assert.False(enemy.Frozen);
		Assert.Equal(Color.white, enemy.monsterRenderer.material.color);

		// built while the fire key is held
		Level(PlayerType.CharacterType.Yeti, 1);
		Engine.Run(60);
		Fire(100);
		IceWall wall = yeti.iceWallsPool.GetChild(0).GetComponent<IceWall>();
		Assert.True(wall.gameObject.activeSelf);
		Engine.Run(330);
		Assert.False(wall.gameObject.activeSelf);
	}

	[Fact]
	public void TheCyclopsBlackHoleSwallowsEnemies()
	{
		Play(PlayerType.CharacterType.Cyclops);
		EnemyModel enemy = StandingEnemy(-5);
		int xp = GamePlayController.Handler.XpGathered;

		Fire();
		Engine.Run(60);

		Assert.False(enemy.gameObject.activeSelf);
		Assert.True(GamePlayController.Handler.XpGathered > xp);
	}
}
