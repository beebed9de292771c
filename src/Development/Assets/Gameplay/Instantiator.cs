/*
 * Creates and reuses the play field's pooled objects: enemies, muffins, their spawn points and
 * short-lived effects. Awake builds the effect pools from prefabs. PopulateArrays must run before
 * any enemy or muffin call: it wraps the scene's pool parents, numbers their items and parses the
 * formation strings into a FormationManager. SpawnEnemiesCR picks formations by difficulty and
 * passes each free enemy to GamePlayController.Handler instead of activating it. SpawnEnemySimple
 * places and activates an enemy given its type and pool index, and records it in activeEnemies,
 * whose count CanSpawnEnemy caps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Instantiator : MonoBehaviour {

	public enum ParticleSpawnType {
		EnemyImpactSmall,
		EnemyImpactLarge,
		ElectricitySparks,
		PumpkinExplosion,
		UnicornPoopExplosion,
		EggExplosion
	}

	/// <summary>
	/// Number of copies EffectsPool makes of each effect prefab; nothing in this class adds more
	/// later.
	/// </summary>
	private const int EFFECTS_POOL_SIZE = 10;
	/// <summary>
	/// Wait in seconds after every group of a formation except the last, which gets -1 so the spawn
	/// loop knows the formation is over.
	/// </summary>
	private const float GROUP_SPAWN_TIMEOUT = 0.5f;

	// the waves of each difficulty: formations split by ',', groups by ' ';
	// S small, L large, F flying, then the side (1 or -1, 0 for either)
	private static readonly string[] FORMATIONS = {
		"S1 S-1,S0,S1 S1",
		"S1 S-1,L0,S0 S0 S0",
		"L1 S-1,S1 S-1 S0,L0 L0",
		"F0 S1 S-1,L1 L-1,S0 S0 L0",
		"F1 F-1,L0 S0 F0,S1 S-1 L1 L-1",
		"F0 F0 L0,L1 L-1 S0 S0,F1 S-1 F-1 S1",
		"L0 L0 L0,F0 F0 F0,S1 S-1 L0 F0",
		"F1 F-1 L1 L-1,L0 L0 F0 F0,S0 S0 S0 L0 F0"
	};

	public Transform smallEnemiesPool;
	public Transform bigEnemiesPool;
	public Transform flyingEnemiesPool;
	public Transform lavaRocksPool;
	public Transform enemySpawnPositionsPool;
	public Transform muffinSpawnPositionsPool;
	public Transform normalMuffinsPool;
	public Transform silverMuffinsPool;
	public Transform goldMuffinsPool;

	public ParticleEmitter[] spawnerParticleEmitter = new ParticleEmitter[2];
	/// <summary>
	/// One entry per spawn point, indexed like enemySpawnPositions. SpawnEnemySimple fires the
	/// entry for the point it used and skips a null slot.
	/// </summary>
	public ParticleEmitter[] spawnerParticleEmitterOnce = new ParticleEmitter[2];

	public TextMesh scoreText;
	public TextMesh floatingText;
	public Transform starsHitEffect;
	public Transform fireTrail;
	public Transform rainbowTrail;
	public GroundFlames groundFlame;
	public StickyArrow stickyArrow;
	public StickyArrow stickyShuriken;
	public Renderer blackHoleEffect;
	public ParticleEmitter enemyImpactSmall;
	public ParticleEmitter enemyImpactLarge;
	public ParticleEmitter electricitySparks;
	public ParticleEmitter pumpkinExplosion;
	public ParticleEmitter unicornPoopExplosion;
	public ParticleEmitter eggExplosion;

	/// <summary>
	/// Each enemy is listed at most once, added by SpawnEnemySimple. CanSpawnEnemy compares its
	/// count with maxAtATime and the difficulty cap.
	/// </summary>
	public List<EnemyModel> activeEnemies = new List<EnemyModel>();
	public List<ObjectPool<EnemyModel>> enemyPools;
	public List<ObjectPool<MuffinScript>> muffinPools;
	public ObjectPool<MuffinScript> normalMuffins;
	public ObjectPool<MuffinScript> silverMuffins;
	public ObjectPool<MuffinScript> goldMuffins;
	public ObjectPool<MuffinSpawnPoint> muffinSpawnPositions;
	public ObjectPool<Transform> enemySpawnPositions;

	public MuffinSpawnPoint CurrentMuffinSpawnPoint { get; set; }
	public bool StartedSpawningEnemies { get; set; }
	/// <summary>
	/// Setting this true makes SpawnEnemiesCR drop the current formation and go back to waiting for
	/// spawning to be allowed; the coroutine clears it at the start of each outer pass.
	/// </summary>
	public bool ResetEnemySpawner { get; set; }

	private FormationManager formationManager;
	private ObjectPool<TextMesh> scoreTexts, floatingTexts;
	private ObjectPool<Transform> starsHitEffects, fireTrails, rainbowTrails;
	private ObjectPool<GroundFlames> groundFlames;
	private ObjectPool<StickyArrow> stickyArrows, stickyShurikens;
	private ObjectPool<Renderer> blackHoles;
	private ObjectPool<ParticleEmitter>[] particleEffects;

	private static Instantiator singleInstance;

	/// <summary>
	/// Read before Awake, this searches the scene once and caches the result; it stays null if no
	/// Instantiator exists.
	/// </summary>
	public static Instantiator Instance {
		get {
			if (singleInstance == null) {
				singleInstance = FindObjectOfType<Instantiator>();
			}
			return singleInstance;
		}
	}

	void Awake () {
		singleInstance = this;
		scoreTexts = EffectsPool(scoreText);
		floatingTexts = EffectsPool(floatingText);
		starsHitEffects = EffectsPool(starsHitEffect);
		fireTrails = EffectsPool(fireTrail);
		rainbowTrails = EffectsPool(rainbowTrail);
		groundFlames = EffectsPool(groundFlame);
		stickyArrows = EffectsPool(stickyArrow);
		stickyShurikens = EffectsPool(stickyShuriken);
		blackHoles = EffectsPool(blackHoleEffect);
		// The order must match ParticleSpawnType, because SpawnParticleEffect indexes this array
		// by the enum's int value.
		particleEffects = new ObjectPool<ParticleEmitter>[] {
			EffectsPool(enemyImpactSmall), EffectsPool(enemyImpactLarge), EffectsPool(electricitySparks),
			EffectsPool(pumpkinExplosion), EffectsPool(unicornPoopExplosion), EffectsPool(eggExplosion)
		};
	}

	/// <summary>
	/// Builds a holder named after the prefab plus "Pool" under this object and fills it with
	/// EFFECTS_POOL_SIZE inactive copies. Only then is the ObjectPool built over the holder, so the
	/// copies are already its children.
	/// </summary>
	private ObjectPool<T> EffectsPool<T> (T prefab) where T : Component {
		Transform parent = new GameObject(prefab.name + "Pool").transform;
		parent.parent = transform;
		for (int i = 0; i < EFFECTS_POOL_SIZE; i++) {
			T item = (T)Instantiate(prefab);
			item.transform.parent = parent;
			item.gameObject.SetActive(false);
		}
		return new ObjectPool<T>(parent);
	}

	/// <summary>
	/// Every enemy, muffin and spawn point pool is null until this runs. Each muffin and enemy is
	/// told its position in its pool, so the indexes sent through OnInstantiatorSpawnedEnemy and
	/// passed back into SpawnEnemySimple or SpawnMuffin name the same object.
	/// </summary>
	public void PopulateArrays () {
		enemySpawnPositions = new ObjectPool<Transform>(enemySpawnPositionsPool);
		muffinSpawnPositions = new ObjectPool<MuffinSpawnPoint>(muffinSpawnPositionsPool);

		normalMuffins = new ObjectPool<MuffinScript>(normalMuffinsPool);
		silverMuffins = new ObjectPool<MuffinScript>(silverMuffinsPool);
		goldMuffins = new ObjectPool<MuffinScript>(goldMuffinsPool);
		foreach (ObjectPool<MuffinScript> pool in new ObjectPool<MuffinScript>[] {normalMuffins, silverMuffins, goldMuffins}) {
			for (int i = 0; i < pool.Items.Count; i++) {
				pool[i].PoolIndex = i;
			}
		}
		// The game mode's handler chooses which pools muffinPools holds and in what order; all
		// later muffin calls index that list, not the three fields.
		muffinPools = GamePlayController.Handler.OnPopulateMuffinsPool(normalMuffins, silverMuffins, goldMuffins);

		// indexed by EnemyModel.EnemyType()
		enemyPools = new List<ObjectPool<EnemyModel>>();
		// This order fixes the enemy type numbers: 0 small, 1 big, 2 flying, 3 lava rocks. It
		// matches "SLF".IndexOf for formation letters and the 3 used by SpawnLavaBall.
		foreach (Transform parent in new Transform[] {smallEnemiesPool, bigEnemiesPool, flyingEnemiesPool, lavaRocksPool}) {
			ObjectPool<EnemyModel> pool = new ObjectPool<EnemyModel>(parent);
			for (int i = 0; i < pool.Items.Count; i++) {
				pool[i].SetPoolIndexTo(i);
			}
			enemyPools.Add(pool);
		}

		formationManager = new FormationManager();
		// One formation pool per difficulty that has an on-screen cap; difficulties past the last
		// FORMATIONS entry reuse that last entry.
		for (int difficulty = 0; difficulty < GConst.MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY.Length; difficulty++) {
			EnemyFormationPool formations = new EnemyFormationPool(new List<EnemyFormation>(), DifficultyManager.FORMATION_INITIAL_TIMEOUT);
			// For "S1 S-1,S0,S1 S1" this gives three formations. The first is S1 (type 0, side 1,
			// wait 0.5) then S-1 (type 0, side -1, wait -1). A letter outside SLF gives type -1,
			// and a side that is not an integer makes int.Parse throw.
			foreach (string line in FORMATIONS[Mathf.Min(difficulty, FORMATIONS.Length - 1)].Split(',')) {
				EnemyFormation formation = new EnemyFormation();
				string[] groups = line.Split(' ');
				for (int i = 0; i < groups.Length; i++) {
					// the last group ends the formation
					formation.AddGroup(new EnemyFormationElement("SLF".IndexOf(groups[i][0]), int.Parse(groups[i].Substring(1)), i < groups.Length - 1 ? GROUP_SPAWN_TIMEOUT : -1));
				}
				formations.AddFormation(formation);
			}
			formationManager.AddPool(formations, difficulty);
		}
	}

	/// <summary>
	/// Runs forever once started. It waits until the handler allows spawning, waits initialTimeout,
	/// then plays formations at the current difficulty until ResetEnemySpawner is set, which
	/// repeats both waits.
	/// </summary>
	public IEnumerator SpawnEnemiesCR (int maxAtATime, float initialTimeout) {
		StartedSpawningEnemies = true;
		while (true) {
			ResetEnemySpawner = false;
			while (GamePlayController.Handler.ShouldNOTSpawnNewEnemies()) {
				yield return null;
			}
			yield return new WaitForSeconds(initialTimeout);

			while (!ResetEnemySpawner) {
				int muffins = GamePlayController.Handler.MuffinsGatheredToChangeFormation;
				int difficulty = DifficultyManager.GetCurrentDifficulty(muffins);
				EnemyFormation formation = formationManager.GetNextFormation(difficulty);
				EnemyFormationElement group;
				// Each group waits for room under both caps; a reset during that wait leaves the
				// group unspawned and ends the formation.
				do {
					group = formation.GetNextGroup();
					while (!ResetEnemySpawner && !CanSpawnEnemy(maxAtATime)) {
						yield return null;
					}
					if (ResetEnemySpawner) {
						break;
					}
					// With no inactive enemy of the group's type, the group is skipped, but its
					// wait still happens.
					EnemyModel enemy = FreeEnemy(group.enemyType);
					if (enemy) {
						GamePlayController.Handler.OnInstantiatorSpawnedEnemy(group.enemyType, enemy.PoolIndex, group.spawnPointIndex, false);
					}
					// The last group's -1 skips this wait and ends the do loop.
					if (group.spawnTimeout > 0) {
						yield return new WaitForSeconds(group.spawnTimeout);
					}
				} while (group.spawnTimeout != -1);

				// The pause comes from DifficultyManager, using this difficulty's cap and its
				// formations' average enemies and waits, plus a handicap from the muffin count
				// read before the formation began.
				yield return new WaitForSeconds(DifficultyManager.TimeBetweenFormations(GConst.MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY[difficulty], difficulty,
					formationManager.GetAverageEnemiesPerDifficultyFormations(difficulty),
					formationManager.GetAverageTimeoutsPerDifficultyFormations(difficulty))
					+ DifficultyManager.HandicapTimeBetweenFormations(muffins));
			}
		}
	}

	/// <summary>
	/// Difficulty is read again here, so the cap used can differ from the one the running formation
	/// was chosen for.
	/// </summary>
	private bool CanSpawnEnemy (int maxAtATime) {
		int difficulty = DifficultyManager.GetCurrentDifficulty(GamePlayController.Handler.MuffinsGatheredToChangeFormation);
		return activeEnemies.Count < maxAtATime && activeEnemies.Count < GConst.MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY[difficulty] &&
			!GamePlayController.Handler.ShouldNOTSpawnNewEnemies();
	}

	/// <summary>
	/// Returns the first enemy of the type whose own active flag is off, or null when all are in
	/// use; a type outside 0 to 3 makes the list index throw.
	/// </summary>
	private EnemyModel FreeEnemy (int enemyType) {
		return enemyPools[enemyType].Items.Find(e => !e.gameObject.activeSelf);
	}

	// spawnPointIndex: -1 the first spawn point, 1 the second, 0 either; enemies walk away from their side
	public int GetSpawnPointIndexAndMovementDirection (int spawnPointIndex, out int movementDirection) {
		if (spawnPointIndex == 0) {
			// Random.Range(0, 2) gives 0 or 1, which maps to -1 or 1.
			spawnPointIndex = Random.Range(0, 2) * 2 - 1;
		}
		movementDirection = -spawnPointIndex;
		// With two or more spawn positions, side -1 clamps to index 0 and side 1 to index 1; with
		// one position both map to 0.
		return Mathf.Clamp(spawnPointIndex, 0, enemySpawnPositions.Items.Count - 1);
	}

	/// <summary>
	/// spawnPoint also indexes spawnerParticleEmitterOnce, so it must stay below that array's
	/// length. Contains keeps a respawned enemy from being listed twice.
	/// </summary>
	public EnemyModel SpawnEnemySimple (int enemyType, int enemyPoolIndex, int spawnPoint, int movementDirection, bool angryEnemy) {
		EnemyModel enemy = enemyPools[enemyType][enemyPoolIndex];
		enemy.XForm.position = enemySpawnPositions[spawnPoint].position;
		enemy.gameObject.SetActive(true);
		enemy.SetInitialMovementDirection(movementDirection);
		enemy.IsInRageMode = angryEnemy;
		enemy.RefreshEnemyAnimationSpeed();
		if (!activeEnemies.Contains(enemy)) {
			activeEnemies.Add(enemy);
		}
		if (spawnerParticleEmitterOnce[spawnPoint]) {
			spawnerParticleEmitterOnce[spawnPoint].Emit();
		}
		return enemy;
	}

	public void SpawnLavaBall () {
		// Random.Range(-1, 2) gives -1, 0 or 1, the side codes that
		// GetSpawnPointIndexAndMovementDirection takes. Nothing spawns when every lava rock is
		// active.
		EnemyModel lavaBall = FreeEnemy(3);
		if (lavaBall) {
			GamePlayController.Handler.OnInstantiatorSpawnedEnemy(3, lavaBall.PoolIndex, Random.Range(-1, 2), false);
		}
	}

	public void DestroyEnemyNetworkViews () {
		foreach (ObjectPool<EnemyModel> pool in enemyPools) {
			foreach (EnemyModel enemy in pool.Items) {
				Destroy(enemy.GetComponent<NetworkView>());
			}
		}
	}

	public void SpawnMuffin (int muffinType, int muffinIndex, float x, float y, float z) {
		MuffinScript muffin = muffinPools[muffinType][muffinIndex];
		muffin.transform.position = new Vector3(x, y, z);
		muffin.gameObject.SetActive(true);
	}

	public void SpawnMuffin (int muffinType, int muffinIndex, float x, float y, float z, int spawnPointIndex) {
		muffinPools[muffinType][muffinIndex].SpawnPoint = muffinSpawnPositions[spawnPointIndex];
		SpawnMuffin(muffinType, muffinIndex, x, y, z);
	}

	/// <summary>
	/// Acts on muffinPools[0] only, whichever pool the index came from.
	/// </summary>
	public void DeactivateMuffin (int muffinIndex) {
		muffinPools[0][muffinIndex].gameObject.SetActive(false);
	}

	/// <summary>
	/// Checks only each pool's first muffin, so SetMuffinOwner must have run for that pool. It
	/// gives -1 when no pool matches, and GetMuffinForPlayerController then throws on index -1.
	/// </summary>
	public int GetMuffinTypeForPlayerController (PlayerController pc) {
		return muffinPools.FindIndex(pool => pool[0].Owner == pc);
	}

	public MuffinScript GetMuffinForPlayerController (PlayerController pc) {
		return muffinPools[GetMuffinTypeForPlayerController(pc)][0];
	}

	public void SetMuffinOwner (PlayerController pc, int muffinType) {
		foreach (MuffinScript muffin in muffinPools[muffinType].Items) {
			muffin.Owner = pc;
		}
	}

	public void SetMuffinColor (Color color, int muffinType) {
		foreach (MuffinScript muffin in muffinPools[muffinType].Items) {
			foreach (Renderer muffinRenderer in muffin.GetComponentsInChildren<Renderer>()) {
				// Reading .material gives each renderer its own material instance, so the tint
				// does not spread to other objects sharing the asset.
				muffinRenderer.material.color = color;
			}
		}
	}

	/// <summary>
	/// Switching off and then on restarts whatever runs on enable, so an effect that is still
	/// showing starts over at the new position.
	/// </summary>
	private void Restart (Transform effect, Vector3 position) {
		effect.position = position;
		effect.gameObject.SetActive(false);
		effect.gameObject.SetActive(true);
	}

	public void SpawnParticleEffect (Vector3 position, ParticleSpawnType type, float scale = 1) {
		ParticleEmitter effect = particleEffects[(int)type].GetNextObject();
		effect.transform.localScale = Vector3.one * scale;
		Restart(effect.transform, position);
		effect.Emit();
	}

	public void SpawnScoreText (Vector3 position, int score) {
		SpawnFloatingText(scoreTexts.GetNextObject(), position, "+" + score);
	}

	public void SpawnFloatingText (Vector3 position, string text) {
		SpawnFloatingText(floatingTexts.GetNextObject(), position, text);
	}

	private void SpawnFloatingText (TextMesh textMesh, Vector3 position, string text) {
		textMesh.text = text;
		Restart(textMesh.transform, position);
	}

	public void SpawnStarsHitEffect (Vector3 position, bool fromLeft) {
		Transform stars = starsHitEffects.GetNextObject();
		// fromLeft mirrors the effect on x by scaling it by -1.
		stars.localScale = new Vector3(fromLeft ? -1 : 1, 1, 1);
		Restart(stars, position);
	}

	public void SpawnFireTrail (Transform target, float height) {
		StartCoroutine(FollowTarget(fireTrails.GetNextObject(), target, Vector3.up * height));
	}

	/// <summary>
	/// Moves the trail to target plus offset each frame and hides it on the first frame the target
	/// is inactive in the hierarchy.
	/// </summary>
	private IEnumerator FollowTarget (Transform effect, Transform target, Vector3 offset) {
		Restart(effect, target.position + offset);
		while (target.gameObject.activeInHierarchy) {
			effect.position = target.position + offset;
			yield return null;
		}
		effect.gameObject.SetActive(false);
	}

	public void SpawnRainbowTrail (Vector3 position) {
		Restart(rainbowTrails.GetNextObject(), position);
	}

	public void SpawnGroundFlame (Vector3 position, PlayerController owner) {
		GroundFlames flame = groundFlames.GetNextObject();
		Restart(flame.transform, position);
		flame.SetOwner(owner);
		flame.Activate();
	}

	public void SpawnStickyArrow (Transform enemy, Transform arrow, Material material) {
		stickyArrows.GetNextObject().SpawnArrow(enemy, arrow, material);
	}

	public void SpawnStickyShuriken (Transform enemy, Transform shuriken, Material material) {
		stickyShurikens.GetNextObject().SpawnArrow(enemy, shuriken, material);
	}

	public void SpawnBlackHole (Vector3 position, float scale, Material material) {
		Renderer blackHole = blackHoles.GetNextObject();
		blackHole.sharedMaterial = material;
		blackHole.transform.localScale = Vector3.one * scale;
		Restart(blackHole.transform, position);
	}
}
