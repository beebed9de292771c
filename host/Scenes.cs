// The game's scenes, as the Unity scene files would hold them (the files and the art are not here): the engine
// builds each scene's roots and fills their unset references with blanks; the art, the first root of a scene and
// awake before the others, then gives them what the scene file holds: arrays, colliders, the player prefab,
// pools with their contents. The host registers them; the tests start the same scenes.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

public static class Scenes
{
	/// <summary>
	/// There are CHARACTERS + 2 = 20 upgrade cards with as many CARD_VALUES rows, CHARACTERS + 3
	/// characters in the player prefab, and CHARACTERS role cards.
	/// </summary>
	public const int CHARACTERS = 18;

	// the layer of the pause menu's panels, which only its camera sees
	public const int GUI = 14;
	// the pop-ups' layer, which only their camera sees
	public const int POPUP = 15;

	// the level's LevelSetUp.maxEnemiesAtATime
	public static int MaxEnemies = 5;

	// The MainMenu scene: its art, then the menu on the camera with the components it takes from its own object.
	public static SceneObject[] MainMenu()
	{
		return new[] {
			new SceneObject("art", null, typeof(MainMenuArt)),
			new SceneObject("MainMenu", "MainCamera", typeof(Camera), typeof(MainMenuView), typeof(LanBroadcastService), typeof(NetworkView), typeof(AudioSource)),
			// the online games' messenger, kept across scene loads
			new SceneObject("TestGC", null, typeof(TestGCWithRPC), typeof(NetworkView))
		};
	}

	// The GamePlay scene and the level scenes.
	public static void Register()
	{
		Engine.NameLayer(POPUP, "GUI_UnlockPopUp");
		// The last card (index CHARACTERS + 1 = 19) is the perk card; GamePlayArt casts
		// cards[CHARACTERS + 1] to PerksCharacterCard. Cards 0 to 17 follow the character types,
		// and 18 is the extra life.
		var cards = Objects(CHARACTERS + 2, i => new SceneObject(CardName(i), null, i == CHARACTERS + 1 ? typeof(PerksCharacterCard) : typeof(CharacterCard)));
		// There are 21 characters, named by the enum. Arm finds each one's pool and emitter by
		// this name, and its switch cases use the same names.
		var characters = Objects(CHARACTERS + 3, i => new SceneObject(((PlayerType.CharacterType)i).ToString(), null, CharacterClass((PlayerType.CharacterType)i)));
		characters = characters.Concat(Weapons());
		Engine.RegisterScene("GamePlay",
			new SceneObject("art", null, typeof(GamePlayArt)),
			new SceneObject("Camera2D", null, typeof(Camera2D), typeof(AudioSource)) { Children = new[] {
				new SceneObject("Main Camera", "MainCamera", typeof(Camera), typeof(AudioSource), typeof(CameraFade)) } },
			// the level unlocked message, with the level's picture
			new SceneObject("levelUnlocked", null, typeof(PopUpWithThumbMaterial)),
			new SceneObject("Amanager", "Amanager", typeof(GamePlayController), typeof(TutorialGUI), typeof(Instantiator), typeof(NetworkView)),
			// the upgrade menu with its cards
			new SceneObject("upgradeMenu", null) { Children = new[] { new SceneObject("cards", null) { Children = cards } } },
			Muffins("muffins"),
			Muffins("silverMuffins"),
			Muffins("goldMuffins"),
			// prefabs: active themselves, out of the scene under an inactive holder, as Unity's prefabs are
			new SceneObject("assets", null) { Children = new[] { new SceneObject("prefabs", null) { Active = false, Children = new[] {
				new SceneObject("player", null, typeof(PlayerController), typeof(CharacterController), typeof(AudioSource), typeof(NetworkPlayerSyncGC)) { Children = characters },
				new SceneObject("perkItem", null, typeof(BoxCollider), typeof(MeshRenderer), typeof(ScrollListItem)) { Children = new[] { new SceneObject("text", null, typeof(TextMesh)) } } } } } });
		// This relies on the enum order: only levels from Level_Bridge on get a scene.
		foreach (var level in GConst.levelInfo)
			if (level.Key >= GConst.Level.Level_Bridge)
				Engine.RegisterScene(level.Value.sceneName, LevelScene(level.Key));
	}

	// an upgrade card is named after its upgrade, as the game keeps the upgrade's timer under that name
	static string CardName(int i)
	{
		// i = 18 gives "Character Upgrade Menu_19__ExtraLife"; i = 19 gives "Character Upgrade
		// Menu_20__ExtraPerk".
		string upgrade = i < CHARACTERS ? ((PlayerType.CharacterType)i).ToString() : i == CHARACTERS ? "ExtraLife" : "ExtraPerk";
		return "Character Upgrade Menu_" + (i + 1).ToString("00") + "__" + upgrade;
	}

	static SceneObject Muffins(string name)
	{
		return new SceneObject(name, null) { Children = Objects(3, i => new SceneObject(name + i, null, typeof(MuffinScript), typeof(MuffinObjectDrop), typeof(BoxCollider)) { Active = false }) };
	}

	// the characters whose weapon is a particle emitter: its script (and collider, for those hurting by the
	// particles' collisions), the emitters under it
	static readonly Dictionary<PlayerType.CharacterType, (Type[] components, string[] parts)> EMITTERS = new Dictionary<PlayerType.CharacterType, (Type[], string[])> {
		{ PlayerType.CharacterType.Gnome, (new[] { typeof(ShotgunEmitter) }, new string[0]) },
		{ PlayerType.CharacterType.Mage, (new[] { typeof(ElectricityEmitter), typeof(WorldParticleCollider) }, new[] { "energySparks" }) },
		{ PlayerType.CharacterType.Cyclops, (new[] { typeof(WeaponEmitter) }, new string[0]) },
		{ PlayerType.CharacterType.Dragon, (new[] { typeof(FlamethrowerEmitter) }, new[] { "roundFlamesEmitter", "burningFlamesEmitter", "glowBackgroundEmitter", "jetStartFlamesEmitter" }) },
		{ PlayerType.CharacterType.Zombie, (new[] { typeof(PukeEmitter), typeof(WorldParticleCollider) }, new[] { "candyEmitter0", "candyEmitter1" }) },
		{ PlayerType.CharacterType.Yeti, (new[] { typeof(FrostBreath) }, new string[0]) } };

	// the characters' pooled shots: how many, their script and parts; each with its mesh below
	static readonly Dictionary<PlayerType.CharacterType, (int count, Type[] components)> PROJECTILES = new Dictionary<PlayerType.CharacterType, (int, Type[])> {
		{ PlayerType.CharacterType.Knight, (4, new[] { typeof(ArrowScript), typeof(BoxCollider) }) },
		{ PlayerType.CharacterType.Archer, (6, new[] { typeof(ArrowScript), typeof(BoxCollider) }) },
		{ PlayerType.CharacterType.Cyclops, (2, new[] { typeof(BlackHoleScript), typeof(BoxCollider), typeof(MeshRenderer) }) },
		{ PlayerType.CharacterType.NinjaKitty, (6, new[] { typeof(Shuriken), typeof(BoxCollider), typeof(ObjectRotator) }) },
		{ PlayerType.CharacterType.Monkey, (3, new[] { typeof(BoomerangScript), typeof(BoxCollider), typeof(ObjectRotator), typeof(AudioSource) }) },
		{ PlayerType.CharacterType.Unicorn, (3, new[] { typeof(MineScript), typeof(BoxCollider), typeof(ObjectDrop) }) },
		{ PlayerType.CharacterType.Bird, (6, new[] { typeof(EggScript), typeof(SphereCollider), typeof(Rigidbody) }) },
		{ PlayerType.CharacterType.RainbowMan, (3, new[] { typeof(NukeScript) }) },
		{ PlayerType.CharacterType.PumpKing, (2, new[] { typeof(Pumpkin), typeof(CharacterController) }) } };

	// The player's weapons. Under particlesParent, which turns to the player's facing (its front at -x): the ammo
	// spawn points, the emitters, the Frog's tongue, the Grizzly's claws and the Panda's slam. Under
	// weaponProjectilesParent, which the player lets go of at start: each character's pooled shots and the Yeti's ice.
	static SceneObject[] Weapons()
	{
		var front = new List<SceneObject> { new SceneObject("ammoSpawnPosition", null), new SceneObject("lowerAmmoSpawnPosition", null) };
		foreach (var emitter in EMITTERS)
		{
			// Every emitter carries a ParticleEmitter, which Arm reads as main.
			var components = new List<Type> { typeof(ParticleEmitter), typeof(MeshRenderer) };
			components.AddRange(emitter.Value.components);
			front.Add(new SceneObject(emitter.Key.ToString(), null, components.ToArray()) {
				Children = Array.ConvertAll(emitter.Value.parts, part => new SceneObject(part, null, typeof(ParticleEmitter), typeof(MeshRenderer))) });
		}
		front.Add(new SceneObject("Frog", null, typeof(LaserScript), typeof(LineRendererDummyAnimation), typeof(Animation)) { Active = false,
			Children = new[] { new SceneObject("tongueStart", null), new SceneObject("tongueEnd", null) } });
		foreach (string claw in new[] { "triggerL", "triggerR", "triggerSpin" })
			front.Add(new SceneObject(claw, null, typeof(GrizzlyClawTrigger), typeof(SphereCollider)) { Active = false });
		front.Add(new SceneObject("slamTrigger", null, typeof(PandaSlamTrigger)) { Active = false });

		var pools = new List<SceneObject>();
		foreach (var shots in PROJECTILES)
			pools.Add(new SceneObject(shots.Key.ToString(), null) { Children = Objects(shots.Value.count, i => new SceneObject(shots.Key + "Shot" + i, null, shots.Value.components) { Active = false,
				Children = new[] { shots.Key == PlayerType.CharacterType.PumpKing
					? new SceneObject("head", null, typeof(SphereCollider), typeof(MeshRenderer), typeof(TrailRenderer), typeof(PumpkinTriggerScript), typeof(ObjectRotator))
					: new SceneObject("mesh", null, typeof(MeshRenderer)) } }) });
		pools.Add(new SceneObject("smallIceCubesPool", null) { Children = Objects(3, i => new SceneObject("smallIce" + i, null, typeof(IceCube), typeof(BoxCollider)) { Active = false }) });
		pools.Add(new SceneObject("largeIceCubesPool", null) { Children = Objects(2, i => new SceneObject("largeIce" + i, null, typeof(IceCube), typeof(BoxCollider)) { Active = false }) });
		pools.Add(new SceneObject("iceWallsPool", null) { Children = Objects(2, i => new SceneObject("iceWall" + i, null, typeof(IceWall), typeof(BoxCollider)) { Active = false }) });

		// Arm finds both parents by these names.
		return new[] { new SceneObject("particlesParent", null) { Children = front.ToArray() }, new SceneObject("weaponProjectilesParent", null) { Children = pools.ToArray() } };
	}

	/// <summary>
	/// Characters without a class of their own are plain PlayerType.
	/// </summary>
	static Type CharacterClass(PlayerType.CharacterType type)
	{
		switch (type)
		{
			case PlayerType.CharacterType.RainbowMan: return typeof(MrRainbow);
			case PlayerType.CharacterType.Grizzly: return typeof(Grizzly);
			case PlayerType.CharacterType.Bull: return typeof(Bull);
			case PlayerType.CharacterType.PumpKing: return typeof(PumpKing);
			case PlayerType.CharacterType.Panda: return typeof(Panda);
			case PlayerType.CharacterType.Unicorn: return typeof(Unicorn);
			case PlayerType.CharacterType.Yeti: return typeof(SnowMan);
			default: return typeof(PlayerType);
		}
	}

	// A floor over a fire pit, two enemy spawners above it, three muffin spawn points, two player spawn points; the lava
	// boss and his balls on the lava pit, the climbing modules on the beanstalk, Santa's gifts and chimneys at Christmas.
	static SceneObject[] LevelScene(GConst.Level level)
	{
		// "art" comes first, so LevelArt wakes before the rest; LevelSetUp is added last.
		var roots = new List<SceneObject> {
			new SceneObject("art", null, typeof(LevelArt)),
			Pool("smallEnemies", 4, typeof(EnemySmall)),
			Pool("bigEnemies", 2, typeof(EnemyLarge)),
			Pool("flyingEnemies", 2, typeof(EnemyFlying)),
			new SceneObject("enemySpawnPositions", null) { Children = Objects(2, i => new SceneObject("spawner" + i, null)) },
			new SceneObject("muffinSpawnPoints", null) { Children = Objects(3, i => new SceneObject("MuffinSpawnPoint_" + (i + 1), null, typeof(MuffinSpawnPoint))) },
			new SceneObject("playerSpawnPoints", null) { Children = Objects(2, i => new SceneObject("spawn" + i, null)) },
			new SceneObject("camera", null) { Children = Objects(4, i => new SceneObject(CAMERA_POINTS[i], null)) },
			new SceneObject("floor", null, typeof(BoxCollider)),
			new SceneObject("pit", null, typeof(FallOffTrigger))
		};
		if (level == GConst.Level.Level_LavaPit)
		{
			roots.Add(Pool("lavaBalls", 3, typeof(EnemyLavaBall)));
			roots.Add(new SceneObject("boss", null, typeof(LavaBoss), typeof(Animation)) { Children = new[] {
				new SceneObject("ballsToSpit", null) { Children = Objects(3, i => new SceneObject("ball" + i, null) { Active = false, Children = new[] { new SceneObject("flames", null, typeof(ParticleEmitter)) } }) } } });
		}
		if (level == GConst.Level.Level_Beanstalk)
			roots.Add(new SceneObject("modules", null, typeof(LevelModuleController)) { Children = Objects(3, i => new SceneObject("module" + i, null, typeof(LevelModule)) {
				Children = new[] { new SceneObject("player0", null), new SceneObject("player1", null), new SceneObject("enemy", null),
					new SceneObject("platformLeft", null, typeof(BoxCollider)), new SceneObject("platformRight", null, typeof(BoxCollider)) }
					.Concat(Objects(3, j => new SceneObject("muffin" + j, null, typeof(MuffinSpawnPoint)))) }) });
		// LevelArt takes the level for Christmas by its "chimneyON" root, which only this level
		// has.
		if (level == GConst.Level.Level_Christmas)
		{
			foreach (string pool in new[] { "gifts", "silverGifts", "goldGifts" })
				roots.Add(new SceneObject(pool, null) { Children = Objects(3, i => new SceneObject(pool + i, null, typeof(SantaGiftScript), typeof(ObjectDrop), typeof(BoxCollider), typeof(Rigidbody), typeof(AudioSource)) {
					Active = false, Children = new[] { new SceneObject("gift", null, typeof(MeshRenderer)) } }) });
			roots.Add(new SceneObject("chimneyON", null, typeof(BoxCollider)));
			roots.Add(new SceneObject("chimneyOFF", null, typeof(BoxCollider)));
			roots.Add(new SceneObject("santa", null, typeof(Animation)));
			roots.Add(new SceneObject("door", null, typeof(Animation), typeof(AudioSource)));
			roots.Add(new SceneObject("teleport", null));
		}
		roots.Add(new SceneObject("level", null, typeof(LevelSetUp)));
		return roots.ToArray();
	}

	// the camera's limits and its view of the whole level
	static readonly string[] CAMERA_POINTS = { "left", "down", "up", "zoomOut" };

	/// <summary>
	/// A new array, a's items then b's; neither input is changed.
	/// </summary>
	static SceneObject[] Concat(this SceneObject[] a, SceneObject[] b)
	{
		var all = new List<SceneObject>(a);
		all.AddRange(b);
		return all.ToArray();
	}

	static SceneObject Pool(string name, int count, Type enemy)
	{
		return new SceneObject(name, null) { Children = Objects(count, i => new SceneObject(name + i, null, enemy, typeof(CharacterController), typeof(AudioSource)) { Active = false }) };
	}

	static SceneObject[] Objects(int count, Func<int, SceneObject> make)
	{
		return Blanks(count, make);
	}

	/// <summary>
	/// make is called for 0 to count - 1 in order. A count of 0 gives an empty array; a negative
	/// count throws OverflowException.
	/// </summary>
	public static T[] Blanks<T>(int count, Func<int, T> make)
	{
		var a = new T[count];
		for (int i = 0; i < count; i++)
			a[i] = make(i);
		return a;
	}

	// The value of every serialized field of the type that is still unset or the engine's blank: made by make.
	public static void Dress<T>(Component c, Func<string, T> make)
	{
		// Only public instance fields whose declared type is exactly T are filled. A blank is
		// recognised as a UnityEngine.Object named after its field. For example, a Transform field
		// jumpButton that holds a blank named "jumpButton" is replaced by make("jumpButton"). If
		// make returns null, the field is set to null.
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			object v = f.GetValue(c);
			if (f.FieldType == typeof(T) && (v == null || v is UnityEngine.Object o && o.name == f.Name))
				f.SetValue(c, make(f.Name));
		}
	}

	// The touch buttons' layout of a device (its buttons placed and sized under a parent that the layout reads them from,
	// scaled for a larger screen), as the phone, tablet and custom layout prefabs hold it.
	public static T Layout<T>(Transform parent, float scale) where T : MainGUILayout
	{
		var g = new GameObject(typeof(T).Name + scale);
		// The object is inactive before the layout is added, so its Awake waits until it is shown;
		// the layout is returned inactive.
		g.SetActive(false);
		g.transform.parent = parent;
		T layout = g.AddComponent<T>();
		Transform temp = Under("tempGUIParent", layout.transform, Vector3.zero);
		layout.tempGUIParent = temp.gameObject;
		layout.arrowLeft = Box("ArrowLeft", temp, new Vector3(-9, -3.5f, 0)).transform;
		layout.arrowRight = Box("ArrowRight", temp, new Vector3(-6, -3.5f, 0)).transform;
		layout.attackButton = Box("Attack", temp, new Vector3(3, -3.5f, 0)).transform;
		layout.jumpButton = Box("Jump", temp, new Vector3(5, -3.5f, 0)).transform;
		layout.perkButton = Box("Perk", temp, new Vector3(7, -1, 0)).transform;
		layout.pauseButton = Box("Pause", temp, new Vector3(8, 3.5f, 0)).transform;
		layout.buttonDianming = Box("Dianming", temp, new Vector3(-3, 3.5f, 0)).transform;
		layout.buttonChangeRole = Box("ChangeRole", temp, new Vector3(0, 3.5f, 0)).transform;
		layout.buttonStop = Box("Stop", temp, new Vector3(3, 3.5f, 0)).transform;
		layout.topLeftUI = Under("TopLeft", temp, Vector3.zero);
		layout.rageMeter = Under("RageMeter", temp, Vector3.zero);
		foreach (Transform t in new[] { layout.arrowLeft, layout.arrowRight, layout.attackButton, layout.jumpButton, layout.perkButton, layout.pauseButton, layout.buttonDianming, layout.buttonChangeRole, layout.buttonStop })
		{
			// The collider's 2 × 2 is local, so at scale 1.5 a button covers 3 × 3.
			t.localScale = Vector3.one * scale;
			t.GetComponent<BoxCollider>().size = new Vector3(2, 2, 1);
		}
		return layout;
	}

	// The layout editor: a draggable copy of the touch buttons, its + and - buttons and the zone kept free (hidden until
	// it is opened).
	public static GUILayoutCreator LayoutEditor(Transform parent, params MainGUILayout[] layouts)
	{
		// The parent is hidden first, so the editor does not wake before its fields are set below.
		parent.gameObject.SetActive(false);
		GUILayoutCreator editor = parent.gameObject.AddComponent<GUILayoutCreator>();
		editor.guilayouts = layouts;
		editor.arrowLeft = Box("ArrowLeft", parent, Vector3.zero).AddComponent<DraggButton>();
		editor.arrowRight = Box("ArrowRight", parent, Vector3.zero).AddComponent<DraggButton>();
		editor.attack = Box("Attack", parent, Vector3.zero).AddComponent<DraggButton>();
		editor.jump = Box("Jump", parent, Vector3.zero).AddComponent<DraggButton>();
		editor.slowDownperk = Box("Perk", parent, Vector3.zero).AddComponent<DraggButton>();
		editor.illegalZone = Box("IllegalZone", parent, new Vector3(0, 3, 0)).AddComponent<DraggButton>();
		editor.centerPoint = Under("centerPoint", parent, Vector3.zero);
		editor.buttonPlusSize = Box("Plus", parent, new Vector3(-2, 1, 0)).AddComponent<Button>();
		editor.buttonMinusSize = Box("Minus", parent, new Vector3(2, 1, 0)).AddComponent<Button>();
		foreach (Button button in new[] { editor.buttonPlusSize, editor.buttonMinusSize })
			new GameObject("text").AddComponent<TextMesh>().transform.parent = button.transform;
		return editor;
	}

	// The menus' buttons, each in a place of its own, in rows across the view of the camera that sees them, depth in front
	// of it, a gap around each: a click at a button presses it, one beside it nothing. The last places may be other
	// points of the menus.
	public static void Grid(List<Transform> places, Camera camera, float depth)
	{
		// places must not be empty: with none, columns is 0 and the row count divides by zero.
		// Example: 20 places at aspect 16:9 gives sqrt(35.6) ≈ 5.97, so 6 columns and (20 + 5) / 6
		// = 4 rows.
		int columns = Mathf.CeilToInt(Mathf.Sqrt(places.Count * camera.aspect)), rows = (places.Count + columns - 1) / columns;
		// This is one cell's size in world units on the plane at depth.
		Vector3 cell = camera.ViewportToWorldPoint(new Vector3(1f / columns, 1f / rows, depth)) - camera.ViewportToWorldPoint(new Vector3(0, 0, depth));
		for (int i = 0; i < places.Count; i++)
		{
			// Column i % columns, row i / columns from the top. With 6 columns and 4 rows, i = 7
			// lands at viewport (0.25, 0.625).
			places[i].position = camera.ViewportToWorldPoint(new Vector3((i % columns + 0.5f) / columns, 1 - (i / columns + 0.5f) / rows, depth));
			if (places[i].GetComponent<Button>())
			{
				BoxCollider box = places[i].GetComponent<BoxCollider>() ? places[i].GetComponent<BoxCollider>() : places[i].gameObject.AddComponent<BoxCollider>();
				// The box covers 60% of its cell, leaving a fifth of the cell free on each side.
				// Places without a Button are moved but get no collider.
				box.size = new Vector3(cell.x * 0.6f, cell.y * 0.6f, 0.01f);
			}
		}
	}

	// A plane of touch buttons just in front of a camera, at a tenth of their size: the camera sees them as if 10 in front
	// of it, and nothing of the level meets their colliders.
	public static Transform Lens(string name, Transform camera)
	{
		Transform t = Under(name, camera, new Vector3(0, 0, 1));
		t.localScale = Vector3.one * 0.1f;
		return t;
	}

	public static Transform Under(string name, Transform parent, Vector3 localPosition)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		// This is set after parenting, as the parent change keeps the world position.
		t.localPosition = localPosition;
		// Setting parent keeps the world scale. Resetting to one makes the child take its parent's
		// scale, so under a Lens it ends at 0.1.
		t.localScale = Vector3.one;
		return t;
	}

	public static GameObject Box(string name, Transform parent, Vector3 localPosition)
	{
		GameObject g = Under(name, parent, localPosition).gameObject;
		g.AddComponent<BoxCollider>();
		return g;
	}

	// a material with its (blank) picture
	public static Material NewMaterial()
	{
		// Reading Renderer.material gives this renderer its own material instance. Each call
		// leaves a new "material" object in the scene.
		Material material = new GameObject("material").AddComponent<MeshRenderer>().material;
		material.mainTexture = new Texture2D();
		return material;
	}

	public static Transform Child(string path)
	{
		// path must hold a '/'. The root is found by name and the rest is searched below it;
		// Transform.Find also reaches inactive children, such as those under the inactive prefabs
		// holder. Example: "assets/prefabs/player" finds "assets", then "prefabs/player" within
		// it.
		string[] parts = path.Split('/', 2);
		return GameObject.Find(parts[0]).transform.Find(parts[1]);
	}
}

// The GamePlay scene's serialized contents.
public class GamePlayArt : MonoBehaviour
{
	/// <summary>
	/// This must name every root that Register puts in GamePlay. Any other root after the art is
	/// taken for an engine blank and moved onto a panel.
	/// </summary>
	static readonly string[] SCENE_ROOTS = { "art", "Camera2D", "levelUnlocked", "Amanager", "upgradeMenu", "muffins", "silverMuffins", "goldMuffins", "assets" };

	void Awake()
	{
		// the engine's blanks stand for objects that sit on a panel of a group; what an earlier scene kept (made before
		// the art) stays as it is
		var blanks = new List<Transform>();
		// ours turns true at the art's own transform and stays true, so only roots listed after it
		// count. The list is taken before the art makes anything, so the lives, materials and
		// panels made below are never moved.
		bool ours = false;
		foreach (Transform t in FindObjectsOfType<Transform>())
		{
			ours |= t == transform;
			if (ours && !t.parent && Array.IndexOf(SCENE_ROOTS, t.name) < 0)
				blanks.Add(t);
		}

		GamePlayController gc = GameObject.FindGameObjectWithTag("Amanager").GetComponent<GamePlayController>();
		Transform lives = new GameObject("lives").transform;
		gc.playerLivesUI = Scenes.Blanks(3, i => { var g = new GameObject("life" + i); g.transform.parent = lives; return g; });
		gc.muffinIconMaterials = Scenes.Blanks(9, i => Scenes.NewMaterial());
		gc.levelThumbsMaterials = new List<Material>(Scenes.Blanks(10, i => Scenes.NewMaterial()));
		gc.playersColors = new[] { Color.red, Color.blue };
		// The engine's blank is destroyed, and the scene's levelUnlocked root stands in its place.
		DestroyImmediate(gc.popUpSystem.popupLevelUnlocked.gameObject);
		gc.popUpSystem.popupLevelUnlocked = GameObject.Find("levelUnlocked").GetComponent<PopUpWindow>();
		foreach (GameObject icon in new[] { gc.inGameMuffinIcon, gc.inGameMuffinIconBlue, gc.highscoreMuffinIcon })
			icon.AddComponent<MeshRenderer>();

		// the camera rig: it follows the player, the Main Camera under it
		DestroyImmediate(gc.currCamera.gameObject);
		gc.currCamera = GameObject.Find("Camera2D").GetComponent<Camera2D>();
		gc.currCamera.transform.position = new Vector3(0, 2, -8);
		gc.currCamera.springiness = 1;
		gc.currCamera.shakeSpeed = 10;
		Transform camera = gc.currCamera.transform.Find("Main Camera");
		gc.currCamera.cameraFader = camera.GetComponent<CameraFade>();

		// The prefab sits under an inactive holder, so it is reached by path from the active
		// "assets" root.
		PlayerController prefab = Scenes.Child("assets/prefabs/player").GetComponent<PlayerController>();
		DestroyImmediate(gc.playerController.gameObject);
		gc.playerController = prefab;
		prefab.gameObject.layer = 10;
		prefab.characters = prefab.GetComponentsInChildren<PlayerType>(true);
		foreach (PlayerType character in prefab.characters)
		{
			foreach (GameObject mesh in new[] { character.playerMesh, character.capeMesh, character.santaBagMesh })
				mesh.AddComponent<MeshRenderer>();
			character.meshParentTransform.gameObject.AddComponent<Animation>();
			Arm(prefab, character);
		}
		// This takes the prefab's one PumpKing.
		prefab.GetComponentsInChildren<PumpKing>(true)[0].headTransform.gameObject.AddComponent<MeshRenderer>();

		PauseMenuController pause = gc.pauseMenuController;
		pause.gameObject.AddComponent<AudioSource>();
		pause.m_itemPurchase.AddComponent<AddItems>();
		pause.nextUnlockText = Scenes.Blanks(2, i => OnPanel("nextUnlockText" + i).AddComponent<TextMesh>());
		pause.nextUnlockThumb = Scenes.Blanks(2, i => (Renderer)OnPanel("nextUnlockThumb" + i).AddComponent<MeshRenderer>());
		pause.thumbsPerks = Scenes.Blanks(7, i => Scenes.NewMaterial());
		pause.scrollListItemPrefab = Scenes.Child("assets/prefabs/perkItem").gameObject;
		pause.scrollListItemPrefab.GetComponent<ScrollListItem>().thumbImage = pause.scrollListItemPrefab.GetComponent<Renderer>();
		// the upgrade menu's cards, each with its own upgrade
		DestroyImmediate(pause.m_upcharactersObj);
		pause.m_upcharactersObj = GameObject.Find("upgradeMenu");
		pause.buttonsCharactersPool = Scenes.Child("upgradeMenu/cards");
		// Index i is both the card's character type and its CARD_VALUES row.
		CharacterCard[] cards = pause.buttonsCharactersPool.GetComponentsInChildren<CharacterCard>();
		for (int i = 0; i < cards.Length; i++)
		{
			cards[i].playerType = (PlayerType.CharacterType)i;
			cards[i].m_levelUpIndex = i;
			cards[i].m_levelUpTipObj.AddComponent<LevelUptip>();
			// the free four, then one more each five muffins
			cards[i].muffinsRequiredToUnlock = i < 4 ? 0 : (i - 3) * 5;
			cards[i].pointsRequiredPerLevelUpgrade = cards[i] is PerksCharacterCard ? new[] { 1, 2, 3, 4, 5, 6 } : new[] { 1, 2, 3 };
			cards[i].propertyValues = Scenes.Blanks(4, p => new CharacterCard.ValueWRTLevelArray { percentActiveByLevel = new[] { 0, 50, 100 } });
			// Property p takes row i's pair (2p, 2p + 1); pairs the row lacks give 1 to 2. For the
			// Dragon row {0.5, 1}, property 0 is 0.5 to 1 and properties 1 to 3 are 1 to 2.
			cards[i].minMaxValuesPerProperty = Scenes.Blanks(4, p => 2 * p < CARD_VALUES[i].Length
				? new CharacterCard.MinMaxValuePair { minValue = CARD_VALUES[i][2 * p], maxValue = CARD_VALUES[i][2 * p + 1] }
				: new CharacterCard.MinMaxValuePair { minValue = 1, maxValue = 2 });
		}

		Instantiator inst = gc.GetComponent<Instantiator>();
		inst.normalMuffinsPool = GameObject.Find("muffins").transform;
		inst.silverMuffinsPool = GameObject.Find("silverMuffins").transform;
		inst.goldMuffinsPool = GameObject.Find("goldMuffins").transform;
		foreach (Transform pool in new[] { inst.normalMuffinsPool, inst.silverMuffinsPool, inst.goldMuffinsPool })
			foreach (Transform muffin in pool)
			{
				muffin.gameObject.layer = 13;
				muffin.GetComponent<Collider>().isTrigger = true;
			}

		ItemGuide(gc);

		// Only active components are found, and the HUD and layouts below are made after this.
		foreach (Component c in FindObjectsOfType(typeof(Component)))
		{
			// a button with its collider and text
			if (c is Button && !c.GetComponent<Collider>())
			{
				c.gameObject.AddComponent<BoxCollider>();
				new GameObject("text").AddComponent<TextMesh>().transform.parent = c.transform;
			}
			if (c is LevelStars && ((LevelStars)c).stars == null)
				((LevelStars)c).stars = Scenes.Blanks(5, i => new GameObject("star" + i));
			if (c is ParticleEmitter && !c.GetComponent<Renderer>())
				c.gameObject.AddComponent<MeshRenderer>();
			if (c is GrizzlyClawTrigger)
				c.gameObject.AddComponent<SphereCollider>();
			if (c is UIScrollList && !c.GetComponent<Collider>())
				c.gameObject.AddComponent<BoxCollider>();
			if (c is ProgressBar && !c.GetComponent<MeshFilter>())
				c.gameObject.AddComponent<MeshFilter>();
		}

		// the HUD in front of the camera: its buttons under one parent, in the group that the pause hides; the phone and
		// tablet layouts place them, the custom one where the layout editor (the pause menu's button positions) left them
		InputController input = gc.inputController;
		Transform buttons = Scenes.Under("Buttons", Scenes.Lens("HUD", camera), Vector3.zero);
		// Every Transform field of the input controller that is still unset or a blank gets a box
		// named after the field.
		Scenes.Dress(input, name => Scenes.Box(name, buttons, Vector3.zero).transform);
		// Layouts 0 and 1 are the phone (scale 1) and tablet (1.5); the lens is also stored as the
		// pause menu's draggButtonsParent.
		GUILayoutCreator editor = Scenes.LayoutEditor(pause.draggButtonsParent = Scenes.Lens("Button Positions", camera), Scenes.Layout<MainGUILayout>(input.transform, 1), Scenes.Layout<MainGUILayout>(input.transform, 1.5f));
		// Index 2 must stay the custom layout, for the cast below.
		input.mainGUILayouts = new[] { editor.guilayouts[0], editor.guilayouts[1], Scenes.Layout<CustomGUILayout>(input.transform, 1) };
		((CustomGUILayout)input.mainGUILayouts[2]).layoutCreator = editor;

		// the perk slots' card shows the six perks
		((PerksCharacterCard)cards[Scenes.CHARACTERS + 1]).perkThumbsRenderers = Scenes.Blanks(6, i => (Renderer)OnPanel("perkThumb" + i).AddComponent<MeshRenderer>());

		// last, the engine waking what it puts on a panel: the blanks made last (the fields of the others) first
		blanks.Reverse();
		// Blanks destroyed above (the pop-up, the camera, the player, the upgrade menu) test false
		// here and are skipped.
		foreach (Transform t in blanks)
			if (t)
			{
				t.parent = Panel(t.name);
				t.localPosition = Vector3.zero;
			}
		// PauseMenu must run after the blanks are on panels: SharePanel takes the first button's
		// parent as the panel, and a blank that is still a root has none.
		PauseMenu(pause);
		PopUps(gc.popUpSystem, gc.m_choiceRoleLayer);
		// the item purchase screen's close button
		var close = new GameObject("close");
		close.transform.parent = gc.m_panel.transform;
		Wire(close, gc.CloseItemPurchase);
		// what the game shows only when it needs it
		foreach (GameObject hidden in new[] { pause.m_levelUpGudieObj, pause.m_levelUpGudieObj1, gc.m_choiceRoleLayer, pause.m_itemPurchase, gc.m_panel })
			hidden.SetActive(false);
	}

	// The pause menu's buttons, the death screen's among them, in front of its camera, the one camera that sees their
	// layer, the restart button's place in the corner after them; each on the panel that the menu shows and hides (the
	// pause menu's, the options', the quit question's, the help's, the button positions', the death screen's group),
	// hidden until it is shown.
	static void PauseMenu(PauseMenuController pause)
	{
		var places = new List<Transform>();
		foreach (FieldInfo f in typeof(PauseMenuController).GetFields())
			if (f.GetValue(pause) is Button button)
				places.Add(button.transform);
		// The restart place gets a grid spot but no collider unless it holds a Button.
		places.Add(pause.restartButtonRightTransform);
		// the upgrade menu's cards: their buttons, their tips' after them
		CharacterCard[] cards = pause.buttonsCharactersPool.GetComponentsInChildren<CharacterCard>(true);
		foreach (CharacterCard card in cards)
			foreach (Button button in new[] { card.buttonSlot, card.buttonUpgrade, card.m_buttonLevelUpOk, card.m_buttonLevelUpCancel, card.m_buttonLastLevelUpOk, card.m_buttonLastLevelUpCancel, card.m_buttonShopTipOk, card.m_buttonShopTipCancel })
				places.Add(button.transform);
		foreach (Transform place in places)
			place.gameObject.layer = Scenes.GUI;
		// First every camera loses both menu layers, then the pause camera gets the GUI layer back
		// alone. The pop-up camera, made later in PopUps, sees only POPUP. The cleared bits are 1
		// << 14 | 1 << 15 = 0xC000.
		foreach (Camera c in FindObjectsOfType<Camera>())
			c.cullingMask &= ~(1 << Scenes.GUI | 1 << Scenes.POPUP);
		pause.pauseCamera.cullingMask = 1 << Scenes.GUI;
		pause.pauseCamera.orthographic = true;
		// The camera sits at the panels' height (Panel puts groups at y 1000). At depth 10 the
		// grid plane is z 0, where the cards are also put.
		pause.pauseCamera.transform.position = new Vector3(0, 1000, -10);
		// Grid runs before the buttons go to their panels and cards. Reparenting keeps world
		// positions, so each button keeps its grid place.
		Scenes.Grid(places, pause.pauseCamera, 10);

		SharePanel(pause.buttonResumeGame, pause.buttonQuitToMenu, pause.buttonOptions, pause.buttonHelp);
		SharePanel(pause.buttonOptionsBack, pause.buttonSoundToggle, pause.buttonMusicToggle, pause.buttonVoiceFXToggle, pause.buttonBluetoothToggle, pause.buttonBluetoothHelp, pause.buttonSetGameplayButtonPositions, pause.buttonMoreGames);
		SharePanel(pause.buttonQuitYes, pause.buttonQuitNo);
		SharePanel(pause.buttonHelpBack);
		SharePanel(pause.buttonBackButtonPositions, pause.buttonResetButtonPositions);
		SharePanel(pause.buttonBackMoga);
		SharePanel(pause.buttonBackMogaPro);
		SharePanel(pause.buttonBluetoothHelpBack);
		Group(pause.groupAfterDeathMenu, pause.buttonRestart, pause.buttonLevelSelect, pause.buttonLevelUpCharacters);
		Group(pause.groupBuyPointsMenu, pause.buttonBuyPoints5, pause.buttonBuyPoints15, pause.buttonBuyPoints25, pause.buttonBuyPoints50, pause.buttonBuyPoints100, pause.buttonGetPointsFREE, pause.buttonBuyPointsBack);
		Group(pause.m_upcharactersObj, pause.buttonBackFromLvlUpCharacters, pause.buttonBuyPoints);
		Group(pause.m_needMoreSonbging, pause.m_songBingTip);
		// each card in the middle of the view, where it zooms in, its buttons on it and its tips' on the tips
		foreach (CharacterCard card in cards)
		{
			// The view's middle is (0, 1000, 0), the panels' height.
			card.transform.position = card.zoomedInTransform.position = pause.pauseCamera.transform.position + Vector3.forward * 10;
			card.buttonSlot.transform.parent = card.buttonUpgrade.transform.parent = card.transform;
			Group(card.m_levelUpTipObj, card.m_buttonLevelUpOk, card.m_buttonLevelUpCancel);
			Group(card.m_lastLevelUpTipObj, card.m_buttonLastLevelUpOk, card.m_buttonLastLevelUpCancel);
			Group(card.m_shopTipObj, card.m_buttonShopTipOk, card.m_buttonShopTipCancel);
			foreach (GameObject tip in new[] { card.m_levelUpTipObj, card.m_lastLevelUpTipObj, card.m_shopTipObj })
				tip.transform.parent = card.transform;
		}
		// and the buttons that it shows themselves
		foreach (Button button in new[] { pause.buttonBuyPointsConnectionBack, pause.buttonFinishTransaction, pause.buttonBackToMainMenuFromMultiplayerGC, pause.buttonEveryPlayShareReplay, pause.buttonEveryPlayShareReplaySmall })
			button.gameObject.SetActive(false);
	}

	// The pop-ups' windows, hidden until shown, in the middle of the view of a camera of their own, the one camera that
	// sees their layer (the layer that Button lets through while a pop-up shows); each window's buttons on it, in rows
	// with the cards of the role choice, which stands over the round as they do.
	static void PopUps(PopUpSystem popUps, GameObject roleChoice)
	{
		// At y 2000 the pop-ups stay clear of the pause menu at y 1000; the camera 10 behind puts
		// the grid on the windows' plane.
		Vector3 middle = new Vector3(0, 2000, 0);
		Camera camera = new GameObject("popUpCamera").AddComponent<Camera>();
		camera.orthographic = true;
		camera.cullingMask = 1 << Scenes.POPUP;
		camera.transform.position = middle - Vector3.forward * 10;
		// the three buttons' pop-up holds three (a versus match's end: rematch, new stage, quit)
		popUps.popupWithThreeButtons.buttons = Scenes.Blanks(3, i => new GameObject("button" + i).AddComponent<Button>());
		var places = new List<Transform>();
		foreach (FieldInfo f in typeof(PopUpSystem).GetFields())
			if (f.GetValue(popUps) is Component window && (window is PopUpWindow || window is PopUpStatusWindow))
			{
				window.transform.position = middle;
				foreach (FieldInfo b in window.GetType().GetFields())
					foreach (Button button in b.GetValue(window) as Button[] ?? new[] { b.GetValue(window) as Button })
						if (button)
						{
							button.transform.parent = window.transform;
							places.Add(button.transform);
						}
				// The window is hidden after its buttons are on it, so they hide with it.
				window.gameObject.SetActive(false);
			}
		roleChoice.transform.position = middle;
		foreach (Transform card in roleChoice.transform)
			places.Add(card);
		foreach (Transform place in places)
			place.gameObject.layer = Scenes.POPUP;
		Scenes.Grid(places, camera, 10);
	}

	// the buttons on the first one's panel, hidden
	static void SharePanel(Button first, params Button[] others)
	{
		// first must already be on a panel; a root has no parent.
		Group(first.transform.parent.gameObject, others);
	}

	static void Group(GameObject group, params Button[] buttons)
	{
		foreach (Button button in buttons)
			button.transform.parent = group.transform;
		group.SetActive(false);
	}

	// The item guide on m_guideObject: a page for each item with the item's button, whose onClick the scene wires on
	// through the guide (page 1 the change-role item, on to page 2; page 2 the stop item, on to page 0; page 0 the
	// pick-role item, which opens the role choice); the role choice's cards, one a character, end it. The HUD's item
	// buttons, wired to their items.
	static void ItemGuide(GamePlayController gc)
	{
		ItemGuideLayer guide = gc.m_guideObject.AddComponent<ItemGuideLayer>();
		guide.guides = Scenes.Blanks(3, i => { var page = new GameObject("page" + i); page.transform.parent = guide.transform; return page; });
		UnityAction hide = () => guide.gameObject.SetActive(false);
		// Listeners are added in this order: the item's action, hiding the guide, then the next
		// page.
		Wire(guide.guides[1], gc.onChangeRoleButtonPressed, hide, gc.ShowItemTutor2);
		Wire(guide.guides[2], gc.onStopChangeRoleButtonPressed, hide, gc.ShowItemTutor0);
		Wire(guide.guides[0], gc.onDianmingButtonPressed);
		Wire(gc.m_dianmingButton, gc.onDianmingButtonPressed);
		Wire(gc.m_changeRoleButton, gc.onChangeRoleButtonPressed);
		Wire(gc.m_stopRodamButton, gc.onStopChangeRoleButtonPressed);
		guide.gameObject.SetActive(false);

		// The layer is hidden before its 18 role cards are added.
		gc.m_choiceRoleLayer.SetActive(false);
		for (int i = 0; i < Scenes.CHARACTERS; i++)
		{
			var g = new GameObject("role" + i);
			g.transform.parent = gc.m_choiceRoleLayer.transform;
			SetStarCout card = g.AddComponent<SetStarCout>();
			card.playerType = (PlayerType.CharacterType)i;
			card.buttonUpgrade = g.AddComponent<Button>();
			card.m_dianmingGuide = guide.gameObject;
			card.thumbImageZoomedOut = g.AddComponent<MeshRenderer>();
			Renderer[] stars = Scenes.Blanks(3, j => { var star = new GameObject("star" + j); star.transform.parent = g.transform; return (Renderer)star.AddComponent<MeshRenderer>(); });
			card.star1 = stars[0];
			card.star2 = stars[1];
			card.star3 = stars[2];
			// Every Material field still unset or a blank gets a new material.
			Scenes.Dress(card, name => Scenes.NewMaterial());
		}
	}

	// a uGUI button with its onClick targets, as the scene file keeps them
	static void Wire(GameObject button, params UnityAction[] calls)
	{
		UnityEngine.UI.Button onClick = button.AddComponent<UnityEngine.UI.Button>();
		foreach (UnityAction call in calls)
			onClick.onClick.AddListener(call);
	}

	static GameObject OnPanel(string name)
	{
		var g = new GameObject(name);
		g.transform.parent = Panel(name);
		g.transform.localPosition = Vector3.zero;
		return g;
	}

	// the menus, away from the level
	static Transform Panel(string name)
	{
		Transform group = new GameObject(name + "Group").transform;
		group.position = new Vector3(0, 1000, 0);
		Transform panel = new GameObject(name + "Panel").transform;
		panel.parent = group;
		panel.localPosition = Vector3.zero;
		return panel;
	}

	// Each card's properties, least to most from the first level to the last, as its character's weapon reads them;
	// the rest 1 to 2.
	static readonly float[][] CARD_VALUES = {
		new float[] { 25, 50, 25, 40 }, // Knight: damage, arrow speed
		new float[] { 25, 40, 12, 16 }, // Gnome: damage of a pellet, pellet speed
		new float[] { 20, 40, 5, 10 }, // Mage: damage, balls a second
		new float[] { 20, 35, 25, 40 }, // Archer: damage of each of two arrows (front and back), speed
		new float[] { 3, 5, 2, 1.5f }, // Cyclops: black hole's reach, reload time
		new float[] { 20, 30, 20, 30 }, // NinjaKitty: damage, speed
		new float[] { 0.5f, 1 }, // Dragon: damage of a flame in a frame
		new float[] { 25, 40, 1, 2 }, // Monkey: damage, throws a second
		new float[] { 5, 10, 0.2f, 0.4f }, // Unicorn: 10 / reload time, blast's reach / 7.5
		new float[] { 20, 40, 10, 15 }, // Zombie: damage, speed
		new float[] { 10, 20 }, // Grizzly: 10 / reload time
		new float[] { 25, 50, 2, 3 }, // Bird: damage, blast's reach
		new float[] { 50, 80, 5, 8 }, // Frog: damage, tongue's length
		new float[0], // RainbowMan
		new float[] { 3, 6 }, // Bull: rage's length
		new float[] { 25, 40, 60, 100 }, // PumpKing: damage, pumpkin's strength
		new float[] { 25, 50, 4, 6 }, // Panda: damage, slam's reach
		new float[] { 10, 14, 0.5f, 0.8f }, // Yeti: breath's speed, its time
		new float[0], // Health
		new float[0] }; // PerkSlots

	// The character's weapon as the player prefab holds it (Scenes.Weapons), placed in front of the player; first the
	// player's parts, the same for each character.
	static void Arm(PlayerController player, PlayerType character)
	{
		Transform front = player.transform.Find("particlesParent");
		player.particlesParent = front;
		player.ammoSpawnPosition = front.Find("ammoSpawnPosition");
		player.ammoSpawnPosition.localPosition = new Vector3(-1.5f, 0.5f, 0);
		player.lowerAmmoSpawnPosition = front.Find("lowerAmmoSpawnPosition");
		player.lowerAmmoSpawnPosition.localPosition = new Vector3(-1.5f, 0, 0);
		player.weaponProjectilesParent = player.transform.Find("weaponProjectilesParent");
		// no pool but its shots', the Frog's tongue aside
		character.weaponProjectilesPool = player.weaponProjectilesParent.Find(character.name);
		if (character.weaponProjectilesPool)
			foreach (Transform shot in character.weaponProjectilesPool)
				if (shot.GetComponent<Collider>())
					shot.GetComponent<Collider>().isTrigger = true;
		Transform emitter = front.Find(character.name);
		// The Frog's child has the character's name but no BaseWeaponEmitter, so it skips this
		// block.
		if (emitter && emitter.GetComponent<BaseWeaponEmitter>())
		{
			// throwing its particles forward (local y), none until it shoots
			emitter.localPosition = new Vector3(-1.5f, 0.5f, 0);
			// A turn of +90 about z carries local y (0, 1, 0) to (-1, 0, 0), the player's front.
			emitter.localEulerAngles = new Vector3(0, 0, 90);
			foreach (ParticleEmitter particles in emitter.GetComponentsInChildren<ParticleEmitter>(true))
			{
				particles.emit = false;
				// Gnome and Cyclops set their own energy in the switch below, which runs after
				// this.
				particles.minEnergy = particles.maxEnergy = 1;
			}
			if (emitter.GetComponent<WorldParticleCollider>())
			{
				emitter.GetComponent<WorldParticleCollider>().sendCollisionMessage = true;
				emitter.GetComponent<WorldParticleCollider>().collidesWith = 1 << 9 | 1 << 8;
			}
			character.weaponParticleBaseWeaponEmitter = emitter.GetComponent<BaseWeaponEmitter>();
			// The emitter's child parts are named after this script's ParticleEmitter fields, so
			// each field gets its child. A field with no child of that name becomes null.
			Scenes.Dress(character.weaponParticleBaseWeaponEmitter, name => emitter.Find(name)?.GetComponent<ParticleEmitter>());
		}
		// main is null when no child has the character's name. Only the Gnome, Mage, Cyclops and
		// Yeti read it, and EMITTERS gives each of them one.
		ParticleEmitter main = emitter ? emitter.GetComponent<ParticleEmitter>() : null;
		Instantiator inst = FindObjectOfType<Instantiator>();
		switch (character.name)
		{
			case "Knight":
			case "Archer":
				// Only characters in PROJECTILES reach a case that reads weaponProjectilesPool; a
				// character without a pool would throw here.
				foreach (ArrowScript arrow in character.weaponProjectilesPool.GetComponentsInChildren<ArrowScript>(true))
					arrow.arrowType = character.name == "Knight" ? ArrowScript.ArrowType.KnightArrow : ArrowScript.ArrowType.ArcherArrow;
				// the arrows that stick in the enemies hit
				if (!inst.stickyArrow.GetComponent<Renderer>())
					inst.stickyArrow.gameObject.AddComponent<MeshRenderer>();
				break;
			case "NinjaKitty":
				foreach (Shuriken shuriken in character.weaponProjectilesPool.GetComponentsInChildren<Shuriken>(true))
					shuriken.objectRotator = shuriken.GetComponent<ObjectRotator>();
				inst.stickyShuriken.gameObject.AddComponent<MeshRenderer>();
				break;
			case "Monkey":
				foreach (BoomerangScript boomerang in character.weaponProjectilesPool.GetComponentsInChildren<BoomerangScript>(true))
					boomerang.rotatorr = boomerang.GetComponent<ObjectRotator>();
				break;
			case "Unicorn":
				// the mines drop onto the level
				foreach (ObjectDrop drop in character.weaponProjectilesPool.GetComponentsInChildren<ObjectDrop>(true))
					drop.collisionMask = 1 << 8;
				break;
			case "PumpKing":
				foreach (Pumpkin pumpkin in character.weaponProjectilesPool.GetComponentsInChildren<Pumpkin>(true))
				{
					pumpkin.gravity = 40;
					pumpkin.GetComponent<CharacterController>().height = 1;
					pumpkin.objectRotator = pumpkin.transform.Find("head").GetComponent<ObjectRotator>();
					pumpkin.objectRotator.GetComponent<Collider>().isTrigger = true;
				}
				break;
			case "Gnome":
				// a burst of pellets
				main.minEmission = main.maxEmission = 8;
				main.minEnergy = main.maxEnergy = 0.4f;
				break;
			case "Mage":
				main.localVelocity = new Vector3(0, 12, 0);
				break;
			case "Cyclops":
				main.minEmission = main.maxEmission = 5;
				main.minEnergy = main.maxEnergy = 0.2f;
				break;
			case "Dragon":
				// The cast holds because EMITTERS gives the Dragon a FlamethrowerEmitter. Its
				// roundFlamesEmitter and burningFlamesEmitter were filled by Dress above from the
				// parts of those names.
				FlamethrowerEmitter flames = (FlamethrowerEmitter)character.weaponParticleBaseWeaponEmitter;
				flames.fireAttackDistance = 0.6f;
				// the flames fall as they go
				flames.roundFlamesEmitter.localVelocity = flames.burningFlamesEmitter.localVelocity = new Vector3(-2, 6, 0);
				// and burn on the ground
				inst.groundFlame.gameObject.AddComponent<ParticleSystemActivator>();
				break;
			case "Zombie":
				PukeEmitter puke = (PukeEmitter)character.weaponParticleBaseWeaponEmitter;
				puke.candyEmitters = new[] { emitter.Find("candyEmitter0").GetComponent<ParticleEmitter>(), emitter.Find("candyEmitter1").GetComponent<ParticleEmitter>() };
				break;
			case "Grizzly":
				// The casts to Grizzly, Panda and SnowMan hold only while CharacterClass maps
				// those types to them.
				Grizzly grizzly = (Grizzly)character;
				grizzly.triggerL = front.Find("triggerL").GetComponent<GrizzlyClawTrigger>();
				grizzly.triggerR = front.Find("triggerR").GetComponent<GrizzlyClawTrigger>();
				grizzly.triggerSpin = front.Find("triggerSpin").GetComponent<GrizzlyClawTrigger>();
				grizzly.triggerL.transform.localPosition = new Vector3(-1.2f, 0.5f, 0);
				grizzly.triggerR.transform.localPosition = new Vector3(-1.2f, 1, 0);
				grizzly.triggerL.GetComponent<SphereCollider>().radius = grizzly.triggerR.GetComponent<SphereCollider>().radius = 1;
				// the spin reaches all around
				grizzly.triggerSpin.transform.localPosition = new Vector3(0, 0.5f, 0);
				grizzly.triggerSpin.GetComponent<SphereCollider>().radius = 2.5f;
				break;
			case "Frog":
				Transform tongue = front.Find("Frog");
				LineRendererDummyAnimation line = tongue.GetComponent<LineRendererDummyAnimation>();
				line.lineRenderer = tongue.GetComponent<LineRenderer>();
				line.dummyBezierPoints = new[] { tongue.Find("tongueStart"), tongue.Find("tongueEnd") };
				// The tongue runs 8 along -x, from x -0.8 to -8.8.
				line.dummyBezierPoints[0].localPosition = new Vector3(-0.8f, 0.5f, 0);
				line.dummyBezierPoints[1].localPosition = new Vector3(-8.8f, 0.5f, 0);
				// in place of the engine's blank, which goes
				tongue.GetComponent<LaserScript>().lineRendererDummyAnimator.gameObject.SetActive(false);
				tongue.GetComponent<LaserScript>().lineRendererDummyAnimator = line;
				character.weaponProjectilesPool = tongue;
				break;
			case "Panda":
				((Panda)character).slamTrigger = front.Find("slamTrigger").GetComponent<PandaSlamTrigger>();
				break;
			case "Yeti":
				SnowMan yeti = (SnowMan)character;
				FrostBreath frost = (FrostBreath)character.weaponParticleBaseWeaponEmitter;
				frost.mainEmitter = main;
				frost.frostAttackDistance = 0.6f;
				main.minEmission = main.maxEmission = 3;
				yeti.smallIceCubesPool = player.weaponProjectilesParent.Find("smallIceCubesPool");
				yeti.largeIceCubesPool = player.weaponProjectilesParent.Find("largeIceCubesPool");
				yeti.iceWallsPool = player.weaponProjectilesParent.Find("iceWallsPool");
				// Inactive ice is included (true), so all 7 pooled pieces are covered.
				foreach (IceCube ice in player.weaponProjectilesParent.GetComponentsInChildren<IceCube>(true))
				{
					// the frost breath finds the ice on its layer
					ice.gameObject.layer = 25;
					ice.GetComponent<Collider>().isTrigger = true;
				}
				foreach (IceWall wall in yeti.iceWallsPool.GetComponentsInChildren<IceWall>(true))
				{
					wall.gameObject.layer = 8;
					wall.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
				}
				break;
		}
	}
}

// A level scene's serialized contents: the LevelSetUp's pools and points, and none of the other levels' parts.
public class LevelArt : MonoBehaviour
{
	void Awake()
	{
		LevelSetUp level = FindObjectOfType<LevelSetUp>();
		// MaxEnemies is static, so it can be set before a level loads.
		level.maxEnemiesAtATime = Scenes.MaxEnemies;
		level.smallEnemiesPool = GameObject.Find("smallEnemies").transform;
		level.bigEnemiesPool = GameObject.Find("bigEnemies").transform;
		level.flyingEnemiesPool = GameObject.Find("flyingEnemies").transform;
		foreach (Transform pool in new[] { level.smallEnemiesPool, level.bigEnemiesPool, level.flyingEnemiesPool })
			foreach (Transform enemy in pool)
			{
				enemy.gameObject.layer = 9;
				enemy.GetComponent<EnemyModel>().gravity = 40;
				enemy.GetComponent<EnemyModel>().transformTween.AddComponent<Animation>();
				enemy.GetComponent<EnemyModel>().monsterRenderer.sharedMaterial = Scenes.NewMaterial();
			}
		level.enemySpawnPositionsPool = GameObject.Find("enemySpawnPositions").transform;
		level.enemySpawnPositionsPool.GetChild(0).position = new Vector3(-8, 8, 0);
		level.enemySpawnPositionsPool.GetChild(1).position = new Vector3(8, 8, 0);
		level.playerSpawnPointsPool = GameObject.Find("playerSpawnPoints").transform;
		level.playerSpawnPointsPool.GetChild(0).position = new Vector3(-3, 1, 0);
		level.playerSpawnPointsPool.GetChild(1).position = new Vector3(3, 1, 0);
		level.muffinSpawnPointsPool = GameObject.Find("muffinSpawnPoints").transform;
		MuffinSpawnPoint[] points = level.muffinSpawnPointsPool.GetComponentsInChildren<MuffinSpawnPoint>();
		for (int i = 0; i < points.Length; i++)
		{
			// The points are at x -6, 0, 6.
			points[i].transform.position = new Vector3(6 * i - 6, 2, 0);
			// Each point lists the next two in a cycle: 0 gives 1, 2; 1 gives 2, 0; 2 gives 0, 1.
			points[i].nextMuffinSpawnPoints = new[] { points[(i + 1) % points.Length], points[(i + 2) % points.Length] };
		}
		// the floor, 24 wide, over the fire pit
		GameObject floor = GameObject.Find("floor");
		floor.layer = 8;
		// With size 24 × 1 and centre y -0.5, the floor spans x -12 to 12 with its top at 0.
		floor.GetComponent<BoxCollider>().size = new Vector3(24, 1, 1);
		floor.transform.position = new Vector3(0, -0.5f, 0);
		GameObject pit = GameObject.Find("pit");
		pit.GetComponent<BoxCollider>().isTrigger = true;
		// The pit spans x -50 to 50 and y -9 to -7.
		pit.GetComponent<BoxCollider>().size = new Vector3(100, 2, 10);
		pit.transform.position = new Vector3(0, -8, 0);
		// the camera sees from the pit's edges to above the spawners, and the whole level from afar
		Transform camera = GameObject.Find("camera").transform;
		level.cameraLimitLeft = camera.Find("left");
		level.cameraLimitLeft.position = new Vector3(-14, 0, 0);
		level.cameraLimitDown = camera.Find("down");
		level.cameraLimitDown.position = new Vector3(0, -2, 0);
		level.cameraLimitUp = camera.Find("up");
		level.cameraLimitUp.position = new Vector3(0, 14, 0);
		level.cameraZoomOutPoint = camera.Find("zoomOut");
		level.cameraZoomOutPoint.position = new Vector3(0, 5, -20);

		// Every level drops these blanks first; the lava pit and beanstalk set lavaBoss,
		// lavaBallsPool and moduleController again below.
		Unset(ref level.lavaBoss);
		Unset(ref level.lavaBallsPool);
		Unset(ref level.moduleController);
		Unset(ref level.doubleRainbow);
		Unset(ref level.spawnerParticleEmitter1);
		Unset(ref level.spawnerParticleEmitter2);
		foreach (GameObject part in new[] { level.ropeOverPit, level.easyLevelLayout, level.hardLevelLayout })
			DestroyImmediate(part);
		if (GameObject.Find("chimneyON"))
			Christmas(level);
		else
		{
			Unset(ref level.santaIsComingAnime);
			Unset(ref level.playerTeleportPoint);
			Unset(ref level.doorAnimation);
			Unset(ref level.XmasGiftPool);
			Unset(ref level.GoldXmasGiftPool);
			Unset(ref level.SilverXmasGiftPool);
			foreach (GameObject part in new[] { level.ChimneyOFF, level.ChimneyON })
				DestroyImmediate(part);
		}

		if (GameObject.Find("boss"))
		{
			level.lavaBoss = GameObject.Find("boss").GetComponent<LavaBoss>();
			level.lavaBoss.ballsToSpitPool = level.lavaBoss.transform.Find("ballsToSpit");
			level.lavaBallsPool = GameObject.Find("lavaBalls").transform;
			foreach (Transform ball in level.lavaBallsPool)
			{
				ball.gameObject.layer = 9;
				ball.GetComponent<EnemyModel>().gravity = 40;
			}
		}
		if (GameObject.Find("modules"))
			Modules(level, points);
	}

	// Christmas: Santa brings gifts down the chimneys; a gift taken to the lit chimney counts, and its carrier comes out
	// of the door by the teleport point.
	static void Christmas(LevelSetUp level)
	{
		level.XmasGiftPool = GameObject.Find("gifts").transform;
		level.SilverXmasGiftPool = GameObject.Find("silverGifts").transform;
		level.GoldXmasGiftPool = GameObject.Find("goldGifts").transform;
		foreach (Transform pool in new[] { level.XmasGiftPool, level.SilverXmasGiftPool, level.GoldXmasGiftPool })
			foreach (Transform gift in pool)
			{
				gift.gameObject.layer = 13;
				gift.GetComponent<Collider>().isTrigger = true;
				gift.GetComponent<ObjectDrop>().collisionMask = 1 << 8;
			}
		level.ChimneyON = GameObject.Find("chimneyON");
		level.ChimneyOFF = GameObject.Find("chimneyOFF");
		foreach (GameObject chimney in new[] { level.ChimneyON, level.ChimneyOFF })
		{
			chimney.GetComponent<BoxCollider>().isTrigger = true;
			chimney.GetComponent<BoxCollider>().size = new Vector3(2, 2, 2);
			chimney.transform.position = new Vector3(-10, 1, 0);
		}
		level.santaIsComingAnime = GameObject.Find("santa").GetComponent<Animation>();
		level.doorAnimation = GameObject.Find("door").GetComponent<Animation>();
		level.playerTeleportPoint = GameObject.Find("teleport").transform;
		level.playerTeleportPoint.position = new Vector3(10, 1, 0);
	}

	// The beanstalk: three modules 4 high, one on the other, each compatible with the others, each with its own spawn
	// points; a module's platform has a gap to jump through, left, in the middle or right.
	static void Modules(LevelSetUp level, MuffinSpawnPoint[] points)
	{
		LevelModuleController controller = GameObject.Find("modules").GetComponent<LevelModuleController>();
		level.moduleController = controller;
		controller.modules = new List<LevelModule>(controller.GetComponentsInChildren<LevelModule>());
		for (int m = 0; m < controller.modules.Count; m++)
		{
			LevelModule module = controller.modules[m];
			module.height = 4;
			module.muffinSpawnPoints = module.GetComponentsInChildren<MuffinSpawnPoint>();
			// its platform up at 4, the muffins over it by more than their spawn radius (1.3): they land on it
			float gap = 6 * m - 6;
			Platform(module.transform.Find("platformLeft"), -12, gap - 2);
			Platform(module.transform.Find("platformRight"), gap + 2, 12);
			for (int i = 0; i < module.muffinSpawnPoints.Length; i++)
				module.muffinSpawnPoints[i].transform.localPosition = new Vector3(6 * i - 6 == gap ? gap + 3 : 6 * i - 6, 5.5f, 0);
			module.playerSpawnPoints = new[] { module.transform.Find("player0"), module.transform.Find("player1") };
			module.playerSpawnPoints[1].localPosition = new Vector3(3, 0, 0);
			module.enemySpawnPoint = module.transform.Find("enemy");
			module.gameObject.SetActive(false);
		}
		// Every module is compatible with every module, 3 × 3.
		controller.compatibilities = new List<LevelModuleController.Compatible>(Scenes.Blanks(3, i => new LevelModuleController.Compatible { compatible = new List<bool> { true, true, true } }));
		controller.propGroups = new List<GameObject> { new GameObject("props") };
		controller.changePropsAtHeights = 20;
		controller.distanceBetweenPlatforms = 0;
		controller.muffinSpawnPoints = points;
	}

	// a slab of the level from left to right, 1 thick, its top at 4
	static void Platform(Transform platform, float left, float right)
	{
		platform.gameObject.layer = 8;
		platform.GetComponent<BoxCollider>().size = new Vector3(right - left, 1, 1);
		// The centre is at 3.5 and the height 1, so the top is at 4.
		platform.localPosition = new Vector3((left + right) / 2, 3.5f, 0);
	}

	// a part this level hasn't: the engine's blank goes
	static void Unset<T>(ref T part) where T : Component
	{
		// part must be set: its gameObject is read.
		DestroyImmediate(part.gameObject);
		part = null;
	}
}

// The MainMenu scene's serialized contents: the engine fills the menu's references with blanks; the art, awake
// before them, gives them the parts the menu reaches into and puts each on a panel of a group.
public class MainMenuArt : MonoBehaviour
{
	// hidden until the game shows them itself: the purchase status's message and finish button (the status panel shows
	// with all it holds), the intruder message, and the Korean full version's button, which nothing shows
	static readonly string[] HIDDEN = { "m_qqLoginObj", "m_firstLoginTip", "m_exchangeCodeUI", "checkmarkLoadingAnimation", "purchaseStatusMessage", "buttonPurchaseFinish", "UnauthorizedUserMsg", "buttonPurchaseFullVersionKorean" };
	// Each screen: the buttons, pools and groups that its Show method shows and hides with the first's panel (a Back's,
	// Single player's for the main menu) or with the first itself (a group of the menu's).
	static readonly string[][] SCREENS = {
		new[] { "buttonSinglePlayer", "buttonMultiplayer", "buttonMultiplayerLocal", "buttonMultiplayerOnline", "buttonOptions", "buttonOptionsLowerRight", "buttonOptionsTopLeft", "buttonOptionsTopRight", "buttonQuit", "buttonGameCenter", "buttonAchievements", "buttonLeaderboards", "buttonNearMe", "buttonTheApps", "buttonFacebook", "buttonYouTube", "buttonTwitter", "buttonMoreGames", "buttonMoreGamesChinaMobile", "buttonCustomerChinaMobile" },
		new[] { "buttonBackOptions", "buttonSoundToggle", "buttonMusicToggle", "buttonVfxToggle", "buttonJoystickUpToggle", "buttonJoystickUpToggleMac", "buttonBluetoothToggle", "buttonBluetoothHelp", "buttonRestorePurchases", "buttonCredits", "buttonCharacterSlots", "buttonLanguage", "buttonEveryPlayRecordingMode", "buttonEveryPlayWatchVideos", "buttonCustomizeButtonPositions", "buttonAwesomeGames", "qualityOptionsParent", "steamMultiOptionsParent" },
		// the options' groups that the Steam build shows, and the graphics question that replaces the options
		new[] { "qualityOptionsParent", "qualityLowButton", "qualityMediumButton", "qualityHighButton" },
		new[] { "steamMultiOptionsParent", "multiPublicButton", "multiFriendsButton" },
		new[] { "confirmGraphicsSettingsParent", "confirmGraphicsYES", "confirmGraqphicsNO" },
		new[] { "buttonBackCredits" },
		new[] { "buttonBackCustomer" },
		new[] { "buttonBackCharacterSlots", "characterSlotsPool" },
		new[] { "buttonBackPlayerModes", "playerModesPool" },
		new[] { "buttonBackLanguages" },
		new[] { "buttonBluetoothHelpBack" },
		new[] { "buttonBackButtonPositions", "buttonResetButtonPositions" },
		new[] { "buttonBackMoga" },
		new[] { "buttonBackMogaPro" },
		new[] { "buttonBackAwesomeGames", "buttonPredators", "buttonAVP", "buttonGB", "buttonPocketRPG" },
		new[] { "buttonBackLevelSelect", "buttonPlayLevelSelect", "buttonForceUnlockLevel", "buttonGCFindMatch", "buttonBuyMorePoints" },
		new[] { "buttonBackLevelSelectWL", "buttonPlayLevelSelectWL" },
		new[] { "buttonBackLevelSelectGC", "buttonPlayLevelSelectGC", "buttonOtherPlayerLevel" },
		new[] { "buttonBackLevelSelectSTEAM", "buttonPlayLevelSelectSTEAM", "buttonOtherPlayerLevelSTEAM" },
		new[] { "groupBuyPointsMenu", "buttonBuyPoints5", "buttonBuyPoints15", "buttonBuyPoints25", "buttonBuyPoints50", "buttonBuyPoints100", "buttonBuyPoints100add1", "buttonBuyPoints100add2", "buttonBuyPoints100add3", "buttonBackFromBuyPointsMenu" },
		new[] { "buttonBackLocalModeMenu", "buttonLocalVersus", "buttonLocalCoop" },
		new[] { "buttonBackOnlineModeMenu", "buttonOnlineVersus", "buttonOnlineCoop" },
		new[] { "buttonBackSteamModeMenu", "buttonSteamVersus", "buttonSteamCoop" },
		new[] { "buttonBackLocalMultiplayer", "buttonCreateWifiServer", "buttonJoin", "butonAboutMultiplyer" },
		new[] { "buttonBackMultiplayerHelp" },
		new[] { "buttonBackLobby", "buttonManualConnect", "buttonManualConnectEstablishConnection", "hostButtonPool" },
		new[] { "buttonBackSteamMultiplayer", "buttonJoinSteam", "buttonCreateSteamServer" },
		new[] { "buttonBackSTEAMLobby", "hostButtonPoolSteam" }
	};
	static readonly string[] PRESETS = { "buttonPreset1", "buttonPreset2", "buttonPreset3", "buttonBackPresets" };
	// the languages that the game names
	static readonly SystemLanguage[] LANGUAGES = { SystemLanguage.English, SystemLanguage.Chinese, SystemLanguage.Korean };
	readonly List<Transform> buttons = new List<Transform>();

	void Awake()
	{
		MainMenuView menu = FindObjectOfType<MainMenuView>();
		// Only buttons active when the art wakes are found; pool and language buttons are dressed
		// as they are made.
		foreach (Button button in FindObjectsOfType<Button>())
			Dress(button);
		foreach (UIScrollList list in new[] { menu.levelSelectScrollList, menu.levelSelectScrollListWL, menu.levelSelectScrollListGC, menu.levelSelectScrollListSTEAM })
		{
			list.gameObject.AddComponent<BoxCollider>();
			list.sceneItems = new GameObject[11];
			for (int i = 0; i < list.sceneItems.Length; i++)
				list.sceneItems[i] = LevelItem(i);
		}
		menu.levelMaterials = new Material[10];
		for (int i = 0; i < menu.levelMaterials.Length; i++)
			menu.levelMaterials[i] = new GameObject("material").AddComponent<MeshRenderer>().material;
		menu.textFieldIp.gameObject.AddComponent<BoxCollider>();
		Controls(menu, menu.customizeControlsMenu);
		menu.languageButtons = Array.ConvertAll(LANGUAGES, language =>
		{
			LanguageButton button = new GameObject(language.ToString()).AddComponent<LanguageButton>();
			button.language = language;
			Dress(button);
			return button;
		});
		// the loading screen: a root tagged LoadingScreen (kept into the level), hidden until shown, its parts on it
		LoadingScreen loading = menu.loadingScreen;
		loading.gameObject.tag = "LoadingScreen";
		loading.tipText.transform.parent = loading.transform;
		loading.disconnectButton.transform.parent = loading.transform;
		loading.gameObject.SetActive(false);
		menu.buttonBackFromBuyPoint.AddComponent<UnityEngine.UI.Button>();
		// the touch buttons' layout editor in front of its camera, which stands where the menu's camera does
		Transform layouts = new GameObject("layouts").transform;
		Scenes.LayoutEditor(Scenes.Lens("layout", menu.buttonPostionCamera.transform), Scenes.Layout<MainGUILayout>(layouts, 1), Scenes.Layout<MainGUILayout>(layouts, 1.5f));
		// The slot and mode buttons are active; host buttons start hidden.
		Pool(menu.characterSlotsPool, 3, typeof(Button), true);
		Pool(menu.playerModesPool, 5, typeof(Button), true);
		Pool(menu.hostButtonPool, 4, typeof(HostButton), false);
		Pool(menu.hostButtonPoolSteam, 4, typeof(SteamHostButton), false);
		foreach (string name in HIDDEN)
			Part(menu, name).SetActive(false);
		// the pop-ups, hidden until shown, hold their buttons, each on a panel of its own (the Korean store's buy-levels
		// pop-up hides its unlock button's); the buy-levels prefabs, active themselves, out of the scene under a hidden holder
		Transform prefabs = new GameObject("prefabs").transform;
		prefabs.gameObject.SetActive(false);
		foreach (Component popup in new Component[] { menu.popUpWindow, menu.popupSignIntoFacebook, menu.popupQuit, menu.popupWithDescriptionAndConfirmButtons, menu.popupStatusMessage, menu.popupBuyAllLevelsPrefab, menu.popupBuyAllLevelsOuyaPrefab, menu.popupBuyAllLevelsAmazonPrefab })
		{
			// The buy-levels prefabs stay active under the hidden holder; the other pop-ups are
			// hidden.
			if (popup is PopUpScreenshotsLevels)
				popup.transform.parent = prefabs;
			else
				popup.gameObject.SetActive(false);
			foreach (FieldInfo f in popup.GetType().GetFields())
				if (f.GetValue(popup) is Button button)
					button.transform.parent = Scenes.Under(f.Name + "Panel", popup.transform, Vector3.zero);
		}
		// last, as putting a blank on a panel wakes it
		OnPanels(menu.popupBuyAllLevelsPrefab);
		OnPanels(menu);
		// This runs after OnPanels, because the back button's parent only exists once the blank is
		// on its panel. The same holds for the finish button below.
		foreach (LanguageButton button in menu.languageButtons)
			button.transform.parent = menu.buttonBackLanguages.transform.parent;
		// the purchase status's finish button on its message's panel
		menu.buttonPurchaseFinish.transform.parent = menu.purchaseStatusMessage.transform.parent;
		// Order matters: the options screen first moves qualityOptionsParent and
		// steamMultiOptionsParent onto its panel. Their own screens then use them as panels (they
		// are not Buttons) and hide them.
		foreach (string[] screen in SCREENS)
		{
			GameObject first = Part(menu, screen[0]);
			// A screen headed by a Button uses that button's panel. Otherwise the first entry is
			// itself the group.
			Transform panel = first.GetComponent<Button>() ? first.transform.parent : first.transform;
			for (int i = 1; i < screen.Length; i++)
				Part(menu, screen[i]).transform.parent = panel;
			// hidden until shown, but the main menu
			panel.gameObject.SetActive(screen == SCREENS[0]);
		}
		Scenes.Grid(buttons, menu.GetComponent<Camera>(), 10);
	}

	// NGUI's customize-controls menu on its own camera, which sees the UI layer: its buttons (a collider, a label, a
	// UIButton and a key navigation each) in rows in front of it, the controls apart from the presets (hidden).
	static void Controls(MainMenuView menu, CustomizeControlsMenu controls)
	{
		Destroy(menu.NGUICamera.gameObject);
		// The Camera read back is on the controls' own object.
		menu.NGUICamera = controls.gameObject.AddComponent<UICamera>().GetComponent<Camera>();
		menu.NGUICamera.cullingMask = 1 << LayerMask.NameToLayer("UI");
		controls.parentCustomizeControls.transform.parent = controls.transform;
		controls.parentPresetControls.transform.parent = controls.transform;
		controls.parentPresetControls.SetActive(false);
		int i = 0;
		foreach (FieldInfo f in typeof(CustomizeControlsMenu).GetFields())
			if (f.GetValue(controls) is GameButton button)
			{
				button.transform.parent = (Array.IndexOf(PRESETS, f.Name) >= 0 ? controls.parentPresetControls : controls.parentCustomizeControls).transform;
				// A counter across both parents puts 5 buttons a row, x from -8 to 8, rows rising
				// by 2.5 from y -4. Button 7 is at (0, -1.5, 10).
				button.transform.localPosition = new Vector3(i % 5 * 4f - 8f, i++ / 5 * 2.5f - 4f, 10f);
				button.gameObject.layer = LayerMask.NameToLayer("UI");
				button.gameObject.AddComponent<BoxCollider>();
				button.gameObject.AddComponent<UIKeyNavigation>();
				// Destroy is deferred, so the old object lasts until the frame ends.
				Destroy(button.UIButton.gameObject);
				button.UIButton = button.gameObject.AddComponent<UIButton>();
				button.label.transform.parent = button.transform;
			}
		// hidden until its opener shows it
		controls.gameObject.SetActive(false);
	}

	static void OnPanels(Component owner)
	{
		foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			object v = f.GetValue(owner);
			GameObject g = v is Component c ? c.gameObject : v as GameObject;
			// Only roots are moved; the owner's own object and the loading screen stay roots.
			if (g && !g.transform.parent && g != owner.gameObject && !(v is LoadingScreen))
			{
				Transform panel = new GameObject(f.Name + "Panel").transform;
				panel.parent = new GameObject(f.Name + "Group").transform;
				g.transform.parent = panel;
			}
		}
	}

	// the object of the menu's field named
	static GameObject Part(MainMenuView menu, string name)
	{
		// name must be a public field of MainMenuView, or GetField returns null.
		object v = typeof(MainMenuView).GetField(name).GetValue(menu);
		return v as GameObject ?? ((Component)v).gameObject;
	}

	// A button: its renderer, its checkmark (with its tick) first, then its text; its place in front of the menu's camera.
	void Dress(Button button)
	{
		buttons.Add(button.transform);
		button.gameObject.AddComponent<MeshRenderer>();
		GameObject checkmark = new GameObject("checkmark");
		checkmark.AddComponent<MeshRenderer>();
		checkmark.transform.parent = button.transform;
		new GameObject("tick").AddComponent<MeshRenderer>().transform.parent = checkmark.transform;
		new GameObject("text").AddComponent<TextMesh>().transform.parent = button.transform;
	}

	// The buttons of a pool, named by their number; host buttons show only for the hosts found.
	void Pool(Transform pool, int count, Type type, bool active)
	{
		for (int i = 0; i < count; i++)
		{
			GameObject g = new GameObject(i.ToString());
			// Active is set before the button is added, so a hidden host button does not wake yet.
			g.SetActive(active);
			g.transform.parent = pool;
			Dress((Button)g.AddComponent(type));
		}
	}

	// A level of the lists: its thumbnail and five stars.
	static GameObject LevelItem(int index)
	{
		GameObject g = new GameObject("level" + index);
		g.AddComponent<BoxCollider>();
		MeshRenderer[] stars = new MeshRenderer[5];
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i] = new GameObject("star" + i).AddComponent<MeshRenderer>();
			stars[i].transform.parent = g.transform;
		}
		LevelScrollListitem item = g.AddComponent<LevelScrollListitem>();
		item.thumbImage = g.AddComponent<MeshRenderer>();
		item.starMeshes = stars;
		return g;
	}
}
