using System;
using UnityEngine;
using Xunit;

// The characters, played in a round of level 2 as the host's GamePlay scene starts it, with no enemy waves:
// the player on the level's floor, facing left (the first muffin is down to the right), each test placing its own
// enemies and playing by the keys.
public partial class CharacterTests : EngineTest
{
	GamePlayController gc;
	PlayerController pc;

	// the round, with the character as a muffin gives it, past its weapon's reload time
	PlayerController Play(PlayerType.CharacterType type = PlayerType.CharacterType.Knight)
	{
		gc = GamePlayScene.StartRound(2, 0);
		pc = gc.playerController;
		// at the right of the two spawn points, whichever the round chose
		pc.SetPosition(gc.playerSpawnPositions[1].position);
		// God mode keeps stray hits from ending the round while a test sets up.
		pc.GodMode = true;
		if (type != PlayerType.CharacterType.Knight)
			pc.ChangeWeaponLocal(type);
		Engine.Run(70);
		return pc;
	}

	PlayerType Character(PlayerType.CharacterType type)
	{
		return pc.characters[(int)type];
	}

	void Level(PlayerType.CharacterType type, int level)
	{
		gc.PrefKeeper.SetValueCSPM(type.ToString(), level);
		// The pref alone is not seen; the player must read the levels again.
		pc.UpdateCharacterLevelsLocal();
	}

	// an enemy of the level's pools (0 small, 1 large, 2 flying) standing on the floor, dx from the player
	EnemyModel Enemy(int type, float dx, int direction = -1)
	{
		ObjectPool<EnemyModel> pool = Instantiator.Instance.enemyPools[type];
		// This is the first inactive enemy of the pool.
		int index = pool.Items.FindIndex(e => !e.gameObject.activeSelf);
		EnemyModel enemy = Instantiator.Instance.SpawnEnemySimple(type, index, 0, direction, false);
		enemy.XForm.position = new Vector3(pc.XForm.position.x + dx, 1, 0);
		return enemy;
	}

	EnemyModel StandingEnemy(float dx, int type = 0)
	{
		// Heading right at speed 0, it stands still where it is put.
		EnemyModel enemy = Enemy(type, dx, 1);
		enemy.SetEnemySpeedTo(0);
		return enemy;
	}

	// the fire key pressed for the frames, then let go
	static void Fire(int frames = 1)
	{
		Engine.SetKey(KeyCode.Space, true);
		Engine.Run(frames);
		Engine.SetKey(KeyCode.Space, false);
		// One frame with the key up, so the next Fire is a new press and not a held key.
		Engine.Step();
	}

	// the fire key tapped each frames at a standing enemy put back dx from the player (its push back undone), until
	// it dies: the taps it took
	int TapsToKill(EnemyModel enemy, float dx, int frames)
	{
		int taps = 0;
		// The cap of 8 ends the loop on an enemy that won't die; the result is then 8.
		while (!enemy.IsDead && taps < 8)
		{
			// The enemy is put back each time, because hits push it away.
			enemy.XForm.position = new Vector3(pc.XForm.position.x + dx, 1, 0);
			Fire();
			Engine.Run(frames);
			taps++;
		}
		return taps;
	}

	// ---- changing character, moving

	[Fact]
	public void ChangingCharacterShowsTheNewOneWithTheFacingTheBullsPreviousTypeAndTheNukes()
	{
		Play();
		PlayerType knight = pc.CurrentPlayerType;
		// The knight faces right first, so it can be seen that the archer keeps the facing.
		knight.LookRight();

		pc.ChangeWeaponLocal(PlayerType.CharacterType.Archer);

		PlayerType archer = Character(PlayerType.CharacterType.Archer);
		Assert.Same(archer, pc.CurrentPlayerType);
		Assert.False(knight.playerMesh.activeSelf);
		Assert.True(archer.playerMesh.activeSelf);
		Assert.False(archer.LookingLeft());

		pc.ChangeWeaponLocal(PlayerType.CharacterType.Bull);
		// A second change to the Bull must not record the Bull as its own previous type.
		pc.ChangeWeaponLocal(PlayerType.CharacterType.Bull);
		Assert.Equal(PlayerType.CharacterType.Archer, ((Bull)pc.CurrentPlayerType).PreviousPlayerCharacterType);

		Level(PlayerType.CharacterType.RainbowMan, 1);
		pc.ChangeWeaponLocal(PlayerType.CharacterType.RainbowMan);
		// At level 1 the Rainbow Man gets 2 nuke reuses.
		Assert.Equal(2, ((MrRainbow)pc.CurrentPlayerType).NukeReuseCount);
	}

	[Fact]
	public void TheKeysMoveJumpDoubleJumpAndShootForwardEitherWay()
	{
		Play();
		Assert.True(pc.TouchingGround);

		// away from the muffin, which would change his character
		bool left = GamePlayScene.ActiveMuffin().transform.position.x > pc.XForm.position.x;
		KeyCode away = left ? KeyCode.LeftArrow : KeyCode.RightArrow, back = left ? KeyCode.RightArrow : KeyCode.LeftArrow;
		float x = pc.XForm.position.x, ahead = left ? -1 : 1;
		Engine.SetKey(away, true);
		Engine.Run(10);
		Engine.SetKey(away, false);
		// Ten frames of the key move the player more than 1 unit.
		Assert.True((pc.XForm.position.x - x) * ahead > 1);
		Assert.Equal(left, pc.CurrentPlayerType.LookingLeft());

		float y = pc.XForm.position.y;
		Engine.SetKey(KeyCode.UpArrow, true);
		Engine.Run(5);
		Engine.SetKey(KeyCode.UpArrow, false);
		Assert.True(pc.XForm.position.y > y + 0.5f);

		// in the air a second jump needs its perk
		Engine.SetKey(KeyCode.UpArrow, true);
		// Without the perk, a jump pressed in the air does nothing.
		Engine.Step();
		Engine.SetKey(KeyCode.UpArrow, false);
		Engine.Step();
		Assert.Equal(0, pc.Stats_Double_Jump_Count);
		pc.ActivePerk[2] = true;
		Engine.SetKey(KeyCode.UpArrow, true);
		Engine.Step();
		Assert.Equal(1, pc.Stats_Double_Jump_Count);
		Assert.True(pc.VerticalVelocity > 0);
		Engine.SetKey(KeyCode.UpArrow, false);
		// Forty frames let the player land before shooting.
		Engine.Run(40);

		// the arrow leaves in front of the player, then the other way
		Transform arrow = Character(PlayerType.CharacterType.Knight).weaponProjectilesPool.GetChild(0);
		Engine.SetKey(KeyCode.Space, true);
		Engine.Step();
		Assert.True(arrow.gameObject.activeSelf);
		Assert.True((arrow.position.x - pc.XForm.position.x) * ahead > 1);
		Assert.True(pc.CurrentPlayerType.IsShooting);
		Engine.SetKey(KeyCode.Space, false);
		Engine.Step();
		Assert.False(pc.CurrentPlayerType.IsShooting);
		// One frame of the back key turns the player round.
		Engine.SetKey(back, true);
		Engine.Step();
		Engine.SetKey(back, false);
		Engine.Run(20);
		arrow = Character(PlayerType.CharacterType.Knight).weaponProjectilesPool.GetChild(1);
		Fire();
		Assert.True((arrow.position.x - pc.XForm.position.x) * ahead < -1);
	}

	[Fact]
	public void CharacterLevelsComeFromThePrefsAndSetTheWeaponStats()
	{
		Play();
		CharacterCard.MinMaxValuePair damage = gc.pauseMenuController.characterUpgradeMenus[(int)PlayerType.CharacterType.Archer].minMaxValuesPerProperty[0];

		Level(PlayerType.CharacterType.Archer, 2);

		PlayerType archer = Character(PlayerType.CharacterType.Archer);
		Assert.Equal(2, archer.CharacterLevel);
		// Level 2 gives the top damage and level 1 the middle: min 10 and max 20 would give 15.
		Assert.Equal(damage.maxValue, archer.WeaponDamage);
		Level(PlayerType.CharacterType.Archer, 1);
		Assert.Equal((damage.minValue + damage.maxValue) / 2, archer.WeaponDamage);
	}

	// an enemy of the level put against the player for a physics step, then taken away
	void Touch(Vector3 offset)
	{
		EnemyModel enemy = Enemy(0, 0);
		enemy.XForm.position = pc.XForm.position + offset;
		// One frame for the physics contact and one for handling the hit.
		Engine.Run(2);
		// The enemy is disabled so it can't hit again in later frames.
		enemy.gameObject.SetActive(false);
	}

	[Fact]
	public void AHitIsSavedByAPerkGodModeAnExtraLifeOrTheBullElseThePlayerDiesAndTheModeKnows()
	{
		Play();
		Touch(new Vector3(0.6f, 0, 0));
		Assert.True(pc.Alive);
		pc.GodMode = false;

		// from above, the hopper perk hurts the enemy and hops
		pc.ActivePerk[1] = true;
		pc.SetPosition(pc.XForm.position + Vector3.up);
		// Raised 1, with the enemy 0.9 below, the player lands on it from above.
		Touch(Vector3.down * 0.9f);
		Assert.True(pc.Alive);
		Assert.Equal(1, pc.Stats_Hopper_Kill_Count);
		pc.ActivePerk[1] = false;
		Engine.Run(60);

		// The extra life, and not god mode or a perk, takes this hit.
		Assert.Equal(1, pc.ExtraLifesAvailable);
		Touch(new Vector3(0.6f, 0, 0));
		Assert.True(pc.Alive);
		Assert.Equal(0, pc.ExtraLifesAvailable);
		Engine.Run(130);

		pc.ChangeWeaponLocal(PlayerType.CharacterType.Bull);
		Touch(new Vector3(0.6f, 0, 0));
		Assert.True(pc.Alive);
		pc.ChangeWeaponLocal(PlayerType.CharacterType.Knight);

		int gathered = gc.eventsHandler.MuffinsGathered;
		Touch(new Vector3(0.6f, 0, 0));
		Assert.False(pc.Alive);
		// The reborn muffins are saved only some frames after the death.
		Assert.Equal(-1, PlayerPrefs.GetInt("rebornMuffins", -1));
		Engine.Run(120);
		Assert.Equal(gathered, PlayerPrefs.GetInt("rebornMuffins", -1));
	}
}
