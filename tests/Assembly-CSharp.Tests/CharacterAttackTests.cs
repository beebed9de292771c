using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Each character's attack hurts enemies with the stats of its level, grouped by the weapon script the characters
// share; the powers ride on the same scripts.
public partial class CharacterTests
{
	[Theory]
	[InlineData(PlayerType.CharacterType.Knight)]
	[InlineData(PlayerType.CharacterType.Archer)]
	public void ArrowsHurtPushBackAndKill(PlayerType.CharacterType type)
	{
		Play();
		Arm<ArrowScript>(type, 4, a => a.arrowType = type == PlayerType.CharacterType.Knight ? ArrowScript.ArrowType.KnightArrow : ArrowScript.ArrowType.ArcherArrow);
		Stat(type, 0, 30, 60);
		Stat(type, 1, 25, 50);
		EnemyModel enemy = StandingEnemy(4);
		float x = enemy.XForm.position.x;

		Shoot(type);
		Engine.Run(15);

		Assert.Equal(20, enemy.Health);
		Assert.True(enemy.XForm.position.x > x);
		Engine.Run(30);
		Shoot(type);
		Engine.Run(15);
		Assert.True(enemy.IsDead);
	}

	[Fact]
	public void ShurikensHurt()
	{
		Play();
		Arm<Shuriken>(PlayerType.CharacterType.NinjaKitty, 3, s => s.objectRotator = s.gameObject.AddComponent<ObjectRotator>());
		Stat(PlayerType.CharacterType.NinjaKitty, 0, 20, 40);
		Stat(PlayerType.CharacterType.NinjaKitty, 1, 25, 50);
		EnemyModel enemy = StandingEnemy(4);

		Shoot(PlayerType.CharacterType.NinjaKitty);
		Engine.Run(15);

		Assert.Equal(30, enemy.Health);
	}

	[Fact]
	public void TheBoomerangHurts()
	{
		Play();
		Arm<BoomerangScript>(PlayerType.CharacterType.Monkey, 2, b => { b.rotatorr = b.gameObject.AddComponent<ObjectRotator>(); b.gameObject.AddComponent<AudioSource>(); });
		Stat(PlayerType.CharacterType.Monkey, 0, 20, 40);
		EnemyModel enemy = StandingEnemy(4);

		Shoot(PlayerType.CharacterType.Monkey);
		Engine.Run(15);

		Assert.Equal(30, enemy.Health);
	}

	[Fact]
	public void TheGnomesShotgunHurts()
	{
		Play();
		ShotgunEmitter shotgun = Emitter<ShotgunEmitter>(PlayerType.CharacterType.Gnome);
		shotgun.childParticleEmitters = new ParticleEmitter[0];
		shotgun.SetOwner(pc);
		Stat(PlayerType.CharacterType.Gnome, 0, 5, 10);
		Stat(PlayerType.CharacterType.Gnome, 1, 10, 20);
		EnemyModel enemy = StandingEnemy(4);

		Shoot(PlayerType.CharacterType.Gnome);
		Engine.Run(30);

		Assert.True(enemy.Health < 50);
	}

	[Fact]
	public void TheMagesElectricityHurts()
	{
		Play();
		ElectricityEmitter electricity = Emitter<ElectricityEmitter>(PlayerType.CharacterType.Mage);
		electricity.energySparks = Particles(electricity.transform);
		electricity.SetOwner(pc);
		Stat(PlayerType.CharacterType.Mage, 0, 15, 30);
		EnemyModel enemy = StandingEnemy(4);

		Shoot(PlayerType.CharacterType.Mage);
		Engine.Run(5);
		// a ball of it reaches the enemy
		electricity.SendMessage("OnParticleCollision", enemy.gameObject);

		Assert.Equal(35, enemy.Health);
	}

	[Fact]
	public void TheZombiesPukeHurts()
	{
		Play();
		PukeEmitter puke = Emitter<PukeEmitter>(PlayerType.CharacterType.Zombie);
		puke.candyEmitters = new ParticleEmitter[0];
		puke.SetOwner(pc);
		Stat(PlayerType.CharacterType.Zombie, 0, 15, 30);
		EnemyModel enemy = StandingEnemy(4);

		Shoot(PlayerType.CharacterType.Zombie);
		Engine.Run(5);
		puke.SendMessage("OnParticleCollision", enemy.gameObject);

		Assert.Equal(35, enemy.Health);
	}

	[Fact]
	public void TheDragonsFlamesAndTheFlamesTheyLeaveOnTheGroundHurt()
	{
		Play();
		FlamethrowerEmitter flames = Emitter<FlamethrowerEmitter>(PlayerType.CharacterType.Dragon);
		flames.roundFlamesEmitter = Particles(flames.transform);
		flames.roundFlamesEmitter.localVelocity = new Vector3(0, 6, 0);
		flames.burningFlamesEmitter = Particles(flames.transform);
		flames.glowBackgroundEmitter = Particles(flames.transform);
		flames.jetStartFlamesEmitter = Particles(flames.transform);
		foreach (ParticleEmitter emitter in flames.GetComponentsInChildren<ParticleEmitter>(true))
			emitter.emit = false;
		flames.fireAttackDistance = 0.6f;
		flames.SetOwner(pc);
		Stat(PlayerType.CharacterType.Dragon, 0, 10, 20);
		EnemyModel enemy = StandingEnemy(4);

		Shoot(PlayerType.CharacterType.Dragon);
		Engine.Run(40);
		Assert.True(enemy.Health < 50);

		EnemyModel burnt = StandingEnemy(-6);
		GameObject fire = new GameObject("groundFlame");
		fire.SetActive(false);
		fire.AddComponent<ParticleSystemActivator>().particleEmitters = new ParticleEmitter[0];
		GroundFlames groundFlames = fire.AddComponent<GroundFlames>();
		fire.transform.position = burnt.XForm.position;
		fire.SetActive(true);
		groundFlames.SetOwner(pc);
		groundFlames.Activate();
		Engine.Run(15);
		Assert.Equal(50 - 2 * 9, burnt.Health, 3);
	}

	[Fact]
	public void TheUnicornsMineExplodesUnderAnEnemy()
	{
		Play();
		List<MineScript> mines = Arm<MineScript>(PlayerType.CharacterType.Unicorn, 2, m => m.gameObject.AddComponent<ObjectDrop>().collisionMask = 1 << 8);
		Stat(PlayerType.CharacterType.Unicorn, 0, 10, 20);
		Stat(PlayerType.CharacterType.Unicorn, 1, 0.2f, 0.4f);

		Shoot(PlayerType.CharacterType.Unicorn);
		Engine.Run(60);
		Assert.True(mines[0].gameObject.activeSelf);
		Assert.True(mines[0].transform.position.y < 0.5f);

		EnemyModel enemy = Enemy(0, 6, -1);
		Engine.Run(90);

		Assert.True(enemy.IsDead);
		Assert.False(mines[0].gameObject.activeSelf);
	}

	[Fact]
	public void TheBirdsEggExplodesOnAnEnemy()
	{
		Play();
		Arm<EggScript>(PlayerType.CharacterType.Bird, 2, e => { e.gameObject.AddComponent<SphereCollider>(); e.gameObject.AddComponent<Rigidbody>(); });
		Stat(PlayerType.CharacterType.Bird, 0, 20, 40);
		Stat(PlayerType.CharacterType.Bird, 1, 2, 4);
		EnemyModel enemy = StandingEnemy(2.5f);

		Shoot(PlayerType.CharacterType.Bird);
		Engine.Run(5);

		Assert.Equal(30, enemy.Health);
	}

	[Fact]
	public void TheGrizzlysClawsHurtAtEachLevel()
	{
		Play();
		Grizzly grizzly = (Grizzly)Character(PlayerType.CharacterType.Grizzly);
		grizzly.weaponProjectilesPool = null;
		foreach (GrizzlyClawTrigger claw in new[] { grizzly.triggerL, grizzly.triggerR, grizzly.triggerSpin })
			Attach(claw.transform, new Vector3(1, 0, 0));
		Stat(PlayerType.CharacterType.Grizzly, 0, 10, 20);
		EnemyModel enemy = Enemy(1, 1.8f);
		enemy.SetEnemySpeedTo(0);

		Shoot(PlayerType.CharacterType.Grizzly);
		Engine.Run(5);
		Assert.Equal(50, enemy.Health);

		// the spin of level 3, on the enemy back in reach
		Level(PlayerType.CharacterType.Grizzly, 2);
		Engine.Run(60);
		enemy.XForm.position = new Vector3(pc.XForm.position.x + 1.8f, 1, 0);
		Shoot(PlayerType.CharacterType.Grizzly);
		Engine.Run(5);
		Assert.True(enemy.IsDead);
	}

	[Fact]
	public void TheFrogsTongueHurtsWhatItReaches()
	{
		Play();
		PlayerType frog = Character(PlayerType.CharacterType.Frog);
		GameObject tongue = new GameObject("tongue");
		tongue.SetActive(false);
		tongue.AddComponent<Animation>();
		LineRendererDummyAnimation line = tongue.AddComponent<LineRendererDummyAnimation>();
		line.lineRenderer = tongue.GetComponent<LineRenderer>() ?? tongue.AddComponent<LineRenderer>();
		line.dummyBezierPoints = new Transform[2];
		for (int i = 0; i < 2; i++)
		{
			line.dummyBezierPoints[i] = new GameObject("point" + i).transform;
			Attach(line.dummyBezierPoints[i], new Vector3(1 + 5 * i, 0.5f, 0));
		}
		LaserScript laser = tongue.AddComponent<LaserScript>();
		laser.lineRendererDummyAnimator = line;
		frog.weaponProjectilesPool = tongue.transform;
		laser.SetOwner(pc);
		Stat(PlayerType.CharacterType.Frog, 0, 20, 40);
		Stat(PlayerType.CharacterType.Frog, 1, 8, 10);
		EnemyModel enemy = StandingEnemy(4);

		Shoot(PlayerType.CharacterType.Frog);
		Engine.Run(10);

		Assert.Equal(30, enemy.Health);
		Engine.Run(60);
		Assert.False(tongue.activeSelf);
	}

	[Fact]
	public void MrRainbowsNukeKillsAllAroundLevelPlusOneTimes()
	{
		Play();
		Camera.main.transform.parent = new GameObject("cameraRig").transform;
		Arm<NukeScript>(PlayerType.CharacterType.RainbowMan, 3);
		Level(PlayerType.CharacterType.RainbowMan, 1);
		EnemyModel near = StandingEnemy(5);
		EnemyModel far = StandingEnemy(-12);

		Shoot(PlayerType.CharacterType.RainbowMan);
		Engine.Run(5);

		Assert.True(near.IsDead);
		Assert.True(far.IsDead);
		MrRainbow rainbow = (MrRainbow)pc.CurrentPlayerType;
		Assert.Equal(1, rainbow.NukeReuseCount);
		Engine.Run(150);
		Shoot(PlayerType.CharacterType.RainbowMan);
		Assert.Equal(0, rainbow.NukeReuseCount);
		Engine.Run(150);
		pc.ShootButton = false;
		pc.ShootButton = true;
		Assert.Equal(0, rainbow.NukeReuseCount);
	}

	[Fact]
	public void TheBullChargesThroughEnemiesThenRageEndsInThePreviousCharacter()
	{
		Play();
		Stat(PlayerType.CharacterType.Bull, (int)WeaponProperty.RageLength, 3, 6);
		pc.ChangeWeaponLocal(PlayerType.CharacterType.Archer);
		pc.ChangeWeaponLocal(PlayerType.CharacterType.Bull);
		// the rage begins with the close-up on the player, who waits
		Assert.False(pc.controllable);
		Engine.Run(90);
		pc.GodMode = false;
		EnemyModel enemy = StandingEnemy(3);
		float x = pc.XForm.position.x;

		Shoot(PlayerType.CharacterType.Bull);
		Engine.Run(30);

		Assert.True(pc.XForm.position.x > x + 2);
		Assert.True(enemy.IsDead);
		Engine.Run(300);
		Assert.Equal(PlayerType.CharacterType.Archer, pc.CurrentPlayerCharacterType);
	}

	[Fact]
	public void PumpKingsHeadRollsHurtsAndExplodesOnTheSecondPress()
	{
		Play();
		PumpKing pumpKing = (PumpKing)Character(PlayerType.CharacterType.PumpKing);
		Arm<Pumpkin>(PlayerType.CharacterType.PumpKing, 2, p =>
		{
			p.gameObject.AddComponent<CharacterController>();
			GameObject head = new GameObject("head");
			head.transform.parent = p.transform;
			head.AddComponent<SphereCollider>().isTrigger = true;
			head.AddComponent<MeshRenderer>();
			head.AddComponent<TrailRenderer>();
			head.AddComponent<PumpkinTriggerScript>();
			p.objectRotator = head.AddComponent<ObjectRotator>();
		});
		Stat(PlayerType.CharacterType.PumpKing, 0, 20, 40);
		Stat(PlayerType.CharacterType.PumpKing, 1, 100, 200);
		EnemyModel first = StandingEnemy(5);

		Shoot(PlayerType.CharacterType.PumpKing);
		Engine.Run(40);
		Assert.False(pumpKing.headTransform.gameObject.activeSelf);
		Assert.True(first.Health < 50);

		EnemyModel second = StandingEnemy(-8);
		Shoot(PlayerType.CharacterType.PumpKing);
		Engine.Run(2);
		Assert.True(first.IsDead);
		Assert.Equal(50, second.Health);
		Engine.Run(20);
		Assert.True(pumpKing.headTransform.gameObject.activeSelf);
	}

	[Fact]
	public void ThePandaDivesAndSlamsTheGround()
	{
		Play();
		Panda panda = (Panda)Character(PlayerType.CharacterType.Panda);
		Stat(PlayerType.CharacterType.Panda, 0, 20, 40);
		Stat(PlayerType.CharacterType.Panda, 1, 5, 10);
		Attach(panda.slamTrigger.transform, Vector3.zero);
		EnemyModel enemy = StandingEnemy(3);
		pc.ChangeWeaponLocal(PlayerType.CharacterType.Panda);
		pc.movementVector = new Vector2(0, 1);
		Engine.Run(10);
		pc.movementVector = Vector2.zero;
		Assert.False(pc.TouchingGround);

		Shoot(PlayerType.CharacterType.Panda);
		Assert.True(panda.slamTrailRenderer.gameObject.activeSelf);
		Engine.Run(20);

		Assert.True(pc.TouchingGround);
		Assert.True(enemy.Health < 50);
		Assert.False(panda.slamTrailRenderer.gameObject.activeSelf);
	}

	[Fact]
	public void TheYetisBreathFreezesThenHurtsAndItsWallGrowsFromLevelTwo()
	{
		Play();
		SnowMan yeti = (SnowMan)Character(PlayerType.CharacterType.Yeti);
		FrostBreath frost = Emitter<FrostBreath>(PlayerType.CharacterType.Yeti);
		frost.mainEmitter = frost.GetComponent<ParticleEmitter>();
		frost.mainEmitter.minEmission = frost.mainEmitter.maxEmission = 3;
		frost.frostAttackDistance = 0.6f;
		foreach (Transform pool in new[] { yeti.smallIceCubesPool, yeti.largeIceCubesPool, yeti.iceWallsPool })
			for (int i = 0; i < 2; i++)
			{
				GameObject ice = new GameObject("ice");
				ice.SetActive(false);
				ice.transform.parent = pool;
				if (pool == yeti.iceWallsPool)
					ice.AddComponent<IceWall>();
				else
					ice.AddComponent<IceCube>();
			}
		yeti.Initialize(PlayerType.CharacterType.Yeti, pc.ammoSpawnPosition, pc);
		Stat(PlayerType.CharacterType.Yeti, 0, 8, 16);
		Stat(PlayerType.CharacterType.Yeti, 1, 1, 2);
		EnemyModel enemy = StandingEnemy(3);
		pc.ChangeWeaponLocal(PlayerType.CharacterType.Yeti);

		Shoot(PlayerType.CharacterType.Yeti);
		Engine.Run(20);
		Assert.True(enemy.Frozen);
		Assert.Equal(50, enemy.Health);
		Assert.NotEqual(Color.white, enemy.monsterRenderer.material.color);

		// the breath over the frozen enemy hurts it
		Engine.Run(60);
		Shoot(PlayerType.CharacterType.Yeti);
		Engine.Run(40);
		Assert.Equal(25, enemy.Health);
		Engine.Run(200);
		Assert.False(enemy.Frozen);
		Assert.Equal(Color.white, enemy.monsterRenderer.material.color);

		Level(PlayerType.CharacterType.Yeti, 1);
		Engine.Run(60);
		Shoot(PlayerType.CharacterType.Yeti);
		Engine.Run(100);
		IceWall wall = yeti.iceWallsPool.GetChild(0).GetComponent<IceWall>();
		Assert.True(wall.gameObject.activeSelf);
		Engine.Run(330);
		Assert.False(wall.gameObject.activeSelf);
	}

	[Fact]
	public void TheCyclopsBlackHoleSwallowsEnemies()
	{
		Play();
		PlayerType cyclops = Character(PlayerType.CharacterType.Cyclops);
		Attach(cyclops.weaponParticleBaseWeaponEmitter.transform, new Vector3(1.5f, 0.5f, 0));
		Arm<BlackHoleScript>(PlayerType.CharacterType.Cyclops, 2, b => b.gameObject.AddComponent<MeshRenderer>());
		Stat(PlayerType.CharacterType.Cyclops, 0, 2, 4);
		EnemyModel enemy = StandingEnemy(5);
		int xp = GamePlayController.Handler.XpGathered;

		Shoot(PlayerType.CharacterType.Cyclops);
		Engine.Run(60);

		Assert.False(enemy.gameObject.activeSelf);
		Assert.True(GamePlayController.Handler.XpGathered > xp);
	}
}
