using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The characters (issue 7), played in the GamePlay scene of level 2: the player on a floor far right of the level's
// muffins, the enemy waves stopped, each test placing its own enemies. What a prefab would hold (projectiles,
// emitters, triggers) is given by the test, as GamePlayScene gives the scene's art.
public partial class CharacterTests : IDisposable
{
	const float FLOOR_X = 100f;

	GamePlayController gc;
	PlayerController pc;

	public void Dispose()
	{
		Engine.Reset();
		AudioUtils.SfxOn = true;
	}

	PlayerController Play()
	{
		gc = GamePlayScene.Boot(2);
		pc = gc.playerController;
		if (!pc.muffinPickEffect.GetComponent<Renderer>())
			pc.muffinPickEffect.gameObject.AddComponent<MeshRenderer>();
		// sound off: the prefab's clips are not here
		AudioUtils.SfxOn = false;
		GamePlayController.Handler.OnButtonRestartPressed();
		Engine.Run(5);
		Instantiator.Instance.StopAllCoroutines();
		// the test drives the player's input fields itself
		gc.inputController.enabled = false;
		Block(new Vector3(FLOOR_X, -0.5f, 0), new Vector3(40, 1, 4));
		pc.SetPosition(new Vector3(FLOOR_X, 1, 0));
		// the spawn points sit in front of the player, as in the prefab
		Attach(pc.ammoSpawnPosition, new Vector3(1.5f, 0.5f, 0));
		Attach(pc.lowerAmmoSpawnPosition, new Vector3(1.5f, 0, 0));
		// the arrows that stick in enemies have their mesh
		foreach (StickyArrow arrow in Instantiator.Instance.GetComponentsInChildren<StickyArrow>(true))
			if (!arrow.GetComponent<Renderer>())
				arrow.gameObject.AddComponent<MeshRenderer>();
		pc.GodMode = true;
		// past every weapon's reload time
		Engine.Run(130);
		pc.CurrentPlayerType.LookRight();
		return pc;
	}

	static GameObject Block(Vector3 center, Vector3 size)
	{
		GameObject block = new GameObject("block");
		block.layer = 8;
		block.AddComponent<BoxCollider>().size = size;
		block.transform.position = center;
		return block;
	}

	void Attach(Transform part, Vector3 localPosition)
	{
		part.parent = pc.XForm;
		part.localPosition = localPosition;
	}

	PlayerType Character(PlayerType.CharacterType type)
	{
		return pc.characters[(int)type];
	}

	// The card's range for a stat, then the levels and stats read again, as after an upgrade.
	void Stat(PlayerType.CharacterType type, int property, float min, float max)
	{
		CharacterCard card = gc.pauseMenuController.characterUpgradeMenus[(int)type];
		card.minMaxValuesPerProperty[property] = new CharacterCard.MinMaxValuePair { minValue = min, maxValue = max };
		pc.UpdateCharacterLevelsLocal();
	}

	void Level(PlayerType.CharacterType type, int level)
	{
		gc.PrefKeeper.SetValueCSPM(type.ToString(), level);
		pc.UpdateCharacterLevelsLocal();
	}

	// count projectiles of type T in the character's pool (a trigger with a mesh below), pooled again as Initialize does
	List<T> Arm<T>(PlayerType.CharacterType type, int count, Action<T> dress = null) where T : BaseWeapon
	{
		PlayerType character = Character(type);
		List<T> made = new List<T>();
		for (int i = 0; i < count; i++)
		{
			GameObject go = new GameObject(typeof(T).Name + i);
			go.SetActive(false);
			go.transform.parent = character.weaponProjectilesPool;
			go.AddComponent<BoxCollider>().isTrigger = true;
			new GameObject("mesh").AddComponent<MeshRenderer>().transform.parent = go.transform;
			T weapon = go.AddComponent<T>();
			if (dress != null)
				dress(weapon);
			made.Add(weapon);
		}
		character.weaponProjectiles = new ObjectPool<Transform>(character.weaponProjectilesPool, pc);
		return made;
	}

	// the character's emitter, in front of the player and throwing forward, in place of the pool it doesn't have
	T Emitter<T>(PlayerType.CharacterType type) where T : BaseWeaponEmitter
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		go.AddComponent<ParticleEmitter>();
		Attach(go.transform, new Vector3(1.5f, 0.5f, 0));
		go.transform.rotation = Quaternion.Euler(0, 0, -90);
		T emitter = go.AddComponent<T>();
		PlayerType character = Character(type);
		character.weaponProjectilesPool = null;
		character.weaponParticleBaseWeaponEmitter = emitter;
		return emitter;
	}

	static ParticleEmitter Particles(Transform parent)
	{
		GameObject go = new GameObject("particles");
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		return go.AddComponent<ParticleEmitter>();
	}

	// an enemy of the level's pools (0 small, 1 large, 2 flying) standing on the floor, dx ahead of the player
	EnemyModel Enemy(int type, float dx, int direction = -1)
	{
		ObjectPool<EnemyModel> pool = Instantiator.Instance.enemyPools[type];
		int index = pool.Items.FindIndex(e => !e.gameObject.activeSelf);
		EnemyModel enemy = Instantiator.Instance.SpawnEnemySimple(type, index, 0, direction, false);
		enemy.XForm.position = new Vector3(pc.XForm.position.x + dx, 1, 0);
		return enemy;
	}

	EnemyModel StandingEnemy(float dx)
	{
		EnemyModel enemy = Enemy(0, dx);
		enemy.SetEnemySpeedTo(0);
		return enemy;
	}

	void Shoot(PlayerType.CharacterType type)
	{
		if (pc.CurrentPlayerCharacterType != type)
			pc.ChangeWeaponLocal(type);
		pc.CurrentPlayerType.LookRight();
		pc.ShootButton = false;
		pc.ShootButton = true;
	}

	// ---- changing character, moving

	[Fact]
	public void ChangingCharacterShowsTheNewOneWithTheFacingTheBullsPreviousTypeAndTheNukes()
	{
		Play();
		PlayerType knight = pc.CurrentPlayerType;
		knight.LookRight();

		pc.ChangeWeaponLocal(PlayerType.CharacterType.Archer);

		PlayerType archer = Character(PlayerType.CharacterType.Archer);
		Assert.Same(archer, pc.CurrentPlayerType);
		Assert.False(knight.playerMesh.activeSelf);
		Assert.True(archer.playerMesh.activeSelf);
		Assert.False(archer.LookingLeft());

		pc.ChangeWeaponLocal(PlayerType.CharacterType.Bull);
		pc.ChangeWeaponLocal(PlayerType.CharacterType.Bull);
		Assert.Equal(PlayerType.CharacterType.Archer, ((Bull)pc.CurrentPlayerType).PreviousPlayerCharacterType);

		Level(PlayerType.CharacterType.RainbowMan, 1);
		pc.ChangeWeaponLocal(PlayerType.CharacterType.RainbowMan);
		Assert.Equal(2, ((MrRainbow)pc.CurrentPlayerType).NukeReuseCount);
	}

	[Fact]
	public void TheInputFieldsMoveJumpDoubleJumpAndShoot()
	{
		Play();
		List<ArrowScript> arrows = Arm<ArrowScript>(PlayerType.CharacterType.Knight, 2);
		Assert.True(pc.TouchingGround);

		float x = pc.XForm.position.x;
		pc.movementVector = new Vector2(-1, 0);
		Engine.Run(10);
		Assert.True(pc.XForm.position.x < x - 1);
		Assert.True(pc.CurrentPlayerType.LookingLeft());

		float y = pc.XForm.position.y;
		pc.movementVector = new Vector2(0, 1);
		Engine.Run(5);
		Assert.True(pc.XForm.position.y > y + 0.5f);

		// in the air a second jump needs its perk
		pc.jumpStartButton = true;
		Engine.Run(1);
		Assert.Equal(0, pc.Stats_Double_Jump_Count);
		pc.ActivePerk[2] = true;
		pc.jumpStartButton = true;
		Engine.Run(1);
		Assert.Equal(1, pc.Stats_Double_Jump_Count);
		Assert.True(pc.VerticalVelocity > 0);

		pc.ShootButton = true;
		Assert.True(arrows[0].gameObject.activeSelf);
		Assert.True(pc.CurrentPlayerType.IsShooting);
		pc.ShootButton = false;
		Assert.False(pc.CurrentPlayerType.IsShooting);
	}

	[Fact]
	public void CharacterLevelsComeFromThePrefsAndSetTheWeaponStats()
	{
		Play();
		Stat(PlayerType.CharacterType.Archer, 0, 20, 60);

		Level(PlayerType.CharacterType.Archer, 2);

		PlayerType archer = Character(PlayerType.CharacterType.Archer);
		Assert.Equal(2, archer.CharacterLevel);
		Assert.Equal(60, archer.WeaponDamage);
		Level(PlayerType.CharacterType.Archer, 1);
		Assert.Equal(40, archer.WeaponDamage);
	}

	// an enemy of the level put against the player for a physics step, then taken away
	void Touch(Vector3 offset)
	{
		EnemyModel enemy = Enemy(0, 0);
		enemy.XForm.position = pc.XForm.position + offset;
		Engine.Run(2);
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
		Touch(Vector3.down * 0.9f);
		Assert.True(pc.Alive);
		Assert.Equal(1, pc.Stats_Hopper_Kill_Count);
		pc.ActivePerk[1] = false;
		Engine.Run(60);

		Assert.Equal(1, pc.ExtraLifesAvailable);
		Touch(new Vector3(0.6f, 0, 0));
		Assert.True(pc.Alive);
		Assert.Equal(0, pc.ExtraLifesAvailable);
		Engine.Run(130);

		pc.ChangeWeaponLocal(PlayerType.CharacterType.Bull);
		Touch(new Vector3(0.6f, 0, 0));
		Assert.True(pc.Alive);
		pc.ChangeWeaponLocal(PlayerType.CharacterType.Knight);

		Touch(new Vector3(0.6f, 0, 0));
		Assert.False(pc.Alive);
		Assert.Equal(-1, PlayerPrefs.GetInt("rebornMuffins", -1));
		Engine.Run(120);
		Assert.Equal(0, PlayerPrefs.GetInt("rebornMuffins", -1));
	}
}
