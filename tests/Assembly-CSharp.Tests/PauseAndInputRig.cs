using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

// The controller with its input, HUD layouts, layout editor, pause menu, camera, player and spawner, wired as the
// scene wires them; every other field gets a blank object under a holder of its own, as the prefabs keep them.
public class GamePlayRig
{
	public readonly GamePlayController gc;
	public readonly InputController input;
	public readonly PauseMenuController pause;
	public readonly Camera2D cam;
	public readonly Camera mainCamera;
	public readonly GUILayoutCreator editor;
	public readonly MainGUILayout phone;
	public readonly CustomGUILayout custom;
	public readonly TutorialGUI tutorial;

	public PlayerController Player { get { return gc.playerController; } }

	public GamePlayRig()
	{
		// the level, chosen in the menu, so it and the ones before are unlocked
		int level = PrefsWriter.GetValue("LevelToLoad", 2);
		Engine.RegisterScene(GConst.LevelByNumber(level));
		for (int i = 2; i <= level; i++)
			PrefsWriter.SetValueCSPM("LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName, true);
		GameObject root = new GameObject("GamePlayController") { tag = "Amanager" };
		root.SetActive(false);

		cam = Add<Camera2D>("Camera2D", root.transform);
		cam.transform.position = new Vector3(0f, 0f, -10f);
		mainCamera = Add<Camera>("Main Camera", cam.transform);
		mainCamera.tag = "MainCamera";
		cam.cameraFader = mainCamera.gameObject.AddComponent<CameraFade>();
		cam.springiness = 1f;
		cam.zoomOutPoint = new GameObject("Zoom Out Point").transform;
		cam.zoomOutPoint.position = new Vector3(0f, 0f, -30f);

		gc = root.AddComponent<GamePlayController>();
		tutorial = root.AddComponent<TutorialGUI>();
		root.AddComponent<Instantiator>();
		gc.currCamera = cam;
		gc.playerController = Add<PlayerController>("Player", root.transform);
		gc.playerController.gameObject.AddComponent<CharacterController>();
		gc.playerController.gameObject.AddComponent<AudioSource>();
		// the free characters, and the Bull whose charge the menus end
		gc.playerController.characters = new PlayerType[(int)PlayerType.CharacterType.Yeti + 1];
		foreach (PlayerType.CharacterType type in new[] { GConst.UNLOCK_ORDER[0], GConst.UNLOCK_ORDER[1], GConst.UNLOCK_ORDER[2], GConst.UNLOCK_ORDER[3], PlayerType.CharacterType.Bull })
		{
			PlayerType character = type == PlayerType.CharacterType.Bull ? Add<Bull>("Bull", gc.playerController.transform) : Add<PlayerType>(type.ToString(), gc.playerController.transform);
			character.meshParentTransform = Add<Animation>("Mesh", character.transform).transform;
			character.weaponProjectilesPool = Child("Shots", character.transform);
			for (int i = 0; i < 3; i++)
				Child("Shot", character.weaponProjectilesPool).gameObject.SetActive(false);
			gc.playerController.characters[(int)type] = character;
		}

		// the ground the player stands on
		Transform ground = Child("Ground", root.transform);
		ground.position = new Vector3(0f, -1.5f, 0f);
		ground.gameObject.AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 1f);

		// the HUD in front of the camera: its buttons under one parent, in the group that the pause hides
		input = Add<InputController>("Input", root.transform);
		Transform hud = Child("HUD", mainCamera.transform);
		hud.localPosition = new Vector3(0f, 0f, 10f);
		Transform buttons = Child("Buttons", hud);
		input.buttonLeft = Box("ArrowLeft", buttons, -5f, -3f);
		input.buttonRight = Box("ArrowRight", buttons, -2f, -3f);
		input.buttonAttack = Box("Attack", buttons, 2f, -3f);
		input.buttonJump = Box("Jump", buttons, 5f, -3f);
		input.buttonPerk = Box("Perk", buttons, 5f, 0f);
		input.buttonPause = Box("Pause", buttons, 6f, 3.5f);
		input.buttonDianming = Box("Dianming", buttons, -6f, 0f);
		input.buttonChangeRole = Box("ChangeRole", buttons, -6f, 1.5f);
		input.buttonStop = Box("Stop", buttons, -6f, 3f);
		phone = Layout<MainGUILayout>("Phone Layout", input.transform, 0f);
		MainGUILayout tablet = Layout<MainGUILayout>("Tablet Layout", input.transform, 0.5f);
		custom = Layout<CustomGUILayout>("Custom Layout", input.transform, 0f);
		custom.tempGUIParent.SetActive(false);
		input.mainGUILayouts = new MainGUILayout[] { phone, tablet, custom };

		// the pause menu and its screens, each under its own parent as the menu's prefab has them
		pause = Add<PauseMenuController>("Pause Menu", root.transform);
		pause.gameObject.AddComponent<AudioSource>();
		Transform screen = Child("Pause Screen", pause.transform);
		pause.buttonResumeGame = Button("Resume", screen);
		pause.buttonQuitToMenu = Button("Quit", screen);
		pause.buttonOptions = Button("Options", screen);
		pause.buttonHelp = Button("Help", screen);
		screen = Child("Confirm Quit", pause.transform);
		pause.buttonQuitYes = Button("Yes", screen);
		pause.buttonQuitNo = Button("No", screen);
		screen = Child("Options Screen", pause.transform);
		pause.buttonOptionsBack = Button("Back", screen);
		pause.buttonSoundToggle = Button("Sound", screen);
		pause.buttonMusicToggle = Button("Music", screen);
		pause.buttonVoiceFXToggle = Button("Voice", screen);
		pause.buttonBluetoothToggle = Button("Bluetooth", screen);
		pause.buttonSetGameplayButtonPositions = Button("Button Positions", screen);
		pause.buttonHelpBack = Button("Back", Child("Help Screen", pause.transform));
		screen = Child("Button Positions Screen", pause.transform);
		pause.buttonBackButtonPositions = Button("Back", screen);
		pause.buttonResetButtonPositions = Button("Reset", screen);
		// away from the buttons being placed
		pause.buttonBackButtonPositions.transform.position = new Vector3(0f, 100f, 0f);
		pause.buttonResetButtonPositions.transform.position = new Vector3(0f, 100f, 0f);
		pause.groupAfterDeathMenu = Child("After Death", pause.transform).gameObject;
		pause.buttonRestart = Button("Restart", pause.groupAfterDeathMenu.transform);
		pause.buttonLevelSelect = Button("Level Select", pause.groupAfterDeathMenu.transform);
		pause.buttonLevelUpCharacters = Button("Upgrade", pause.groupAfterDeathMenu.transform);
		pause.m_upcharactersObj = Child("Character Upgrade", pause.transform).gameObject;
		pause.buttonBuyPoints = Button("Buy Points", pause.m_upcharactersObj.transform);
		pause.groupBuyPointsMenu = Child("Buy Points Screen", pause.transform).gameObject;
		pause.buttonBuyPoints5 = Button("5", pause.groupBuyPointsMenu.transform);
		pause.m_itemPurchase = Child("Item Purchase", root.transform).gameObject;
		pause.m_itemPurchase.AddComponent<AddItems>();
		pause.m_itemPurchase.SetActive(false);
		pause.scrollListItemPrefab = Add<BoxCollider>("Perk Item", root.transform).gameObject;
		pause.scrollListItemPrefab.AddComponent<ScrollListItem>();
		pause.scrollListItemPrefab.transform.position = new Vector3(0f, 1000f, 0f);
		Add<TextMesh>("Text", pause.scrollListItemPrefab.transform);
		pause.buttonsCharactersPool = Child("Character Cards", pause.transform);
		pause.buttonsCharactersPool.gameObject.SetActive(false);
		gc.pauseMenuController = pause;
		gc.inputController = input;

		// the layout editor, shown from the options
		editor = Add<GUILayoutCreator>("Button Positions", root.transform);
		editor.gameObject.SetActive(false);
		pause.draggButtonsParent = editor.transform;
		editor.arrowLeft = Drag("ArrowLeft", -5f, -3f);
		editor.arrowRight = Drag("ArrowRight", -2f, -3f);
		editor.attack = Drag("Attack", 2f, -3f);
		editor.jump = Drag("Jump", 5f, -3f);
		editor.slowDownperk = Drag("Perk", 5f, 0f);
		editor.illegalZone = Drag("Illegal Zone", 0f, 3f);
		editor.guilayouts = new MainGUILayout[] { phone, tablet };
		custom.layoutCreator = editor;

		foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true))
			Fill(script, 0);
		// the level unlocked popup shows the level's picture
		PopUpWindow levelUnlocked = Add<PopUpWithThumbMaterial>("Level Unlocked", gc.popUpSystem.transform);
		levelUnlocked.gameObject.SetActive(false);
		Fill(levelUnlocked, 1);
		gc.popUpSystem.popupLevelUnlocked = levelUnlocked;
		foreach (Transform menu in pause.transform)
			if (menu.name.EndsWith("Screen") || menu.name == "Confirm Quit" || menu.name == "After Death" || menu.name == "Character Upgrade")
				menu.gameObject.SetActive(false);
		for (int i = 0; i < GConst.UNLOCK_ORDER.Length; i++)
		{
			CharacterCard card = Add<CharacterCard>(GConst.CHARACTER_NAMES[i], pause.buttonsCharactersPool);
			card.playerType = (PlayerType.CharacterType)i;
			card.muffinsRequiredToUnlock = Mathf.Max(0, Array.IndexOf(GConst.UNLOCK_ORDER, card.playerType) - 3) * 100;
			// the stats: three properties, from nothing at the first level to all at the third
			card.propertyValues = new CharacterCard.ValueWRTLevelArray[3];
			card.minMaxValuesPerProperty = new CharacterCard.MinMaxValuePair[3];
			for (int p = 0; p < 3; p++)
			{
				card.propertyValues[p] = new CharacterCard.ValueWRTLevelArray { percentActiveByLevel = new[] { 0, 50, 100 } };
				card.minMaxValuesPerProperty[p] = new CharacterCard.MinMaxValuePair { maxValue = 1f };
			}
			card.buttonUpgrade = Button("Upgrade", card.transform);
			card.textLevelZoomedIn = Add<TextMesh>("Level", Child("Zoomed In", card.transform));
			card.buttonSlot = Button("Slot", card.transform);
		}
		root.SetActive(true);

		// the level's pools and spawn points, as its LevelSetUp hands them over
		Instantiator spawner = Instantiator.Instance;
		Transform levelScene = Child("Level", root.transform);
		spawner.normalMuffinsPool = Pool<MuffinScript>("Muffins", levelScene);
		spawner.silverMuffinsPool = Pool<MuffinScript>("Silver Muffins", levelScene);
		spawner.goldMuffinsPool = Pool<MuffinScript>("Gold Muffins", levelScene);
		spawner.muffinSpawnPositionsPool = Pool<MuffinSpawnPoint>("Muffin Spawn Points", levelScene);
		MuffinSpawnPoint[] points = spawner.muffinSpawnPositionsPool.GetComponentsInChildren<MuffinSpawnPoint>(true);
		for (int i = 0; i < points.Length; i++)
		{
			// on the ground, each leading to the others
			points[i].transform.position = new Vector3(4f * i - 4f, 0f, 0f);
			points[i].nextMuffinSpawnPoints = Array.FindAll(points, other => other != points[i]);
			points[i].gameObject.SetActive(true);
		}
		spawner.enemySpawnPositionsPool = Pool<Transform>("Enemy Spawn Points", levelScene);
		spawner.PopulateArrays();
		gc.InititializePlayerSpawnPositions(Pool<Transform>("Player Spawn Points", levelScene));
		Engine.Step();
	}

	static Transform Pool<T>(string name, Transform parent) where T : Component
	{
		Transform pool = Child(name, parent);
		for (int i = 0; i < 3; i++)
		{
			Transform item = Child(name + " " + i, pool);
			item.gameObject.SetActive(false);
			if (typeof(T) != typeof(Transform))
				item.gameObject.AddComponent<T>();
		}
		return pool;
	}

	// The state of a level being played: the HUD shown, the player alive and in control.
	public void Play()
	{
		Player.Alive = true;
		Player.controllable = true;
		gc.ShowGamePlayGUI(true);
	}

	// A touch at the middle of a collider, as the camera sees it.
	public static Touch TouchOn(Component target, Camera camera)
	{
		return new Touch { position = InputManager.TranslateButtonPoz(target.GetComponent<Collider>(), camera).center, phase = TouchPhase.Began };
	}

	static T Add<T>(string name, Transform parent) where T : Component
	{
		return Child(name, parent).gameObject.AddComponent<T>();
	}

	static Transform Child(string name, Transform parent)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		t.localPosition = Vector3.zero;
		return t;
	}

	static Transform Box(string name, Transform parent, float x, float y)
	{
		Transform t = Child(name, parent);
		t.localPosition = new Vector3(x, y, 0f);
		t.gameObject.AddComponent<BoxCollider>();
		return t;
	}

	static Button Button(string name, Transform parent)
	{
		Button button = Add<Button>(name, parent);
		button.gameObject.AddComponent<BoxCollider>();
		Add<TextMesh>("Text", button.transform);
		return button;
	}

	DraggButton Drag(string name, float x, float y)
	{
		return Box(name, editor.transform, x, y).gameObject.AddComponent<DraggButton>();
	}

	// A layout as its prefab holds it: the button transforms under the temporary parent, placed and sized.
	static T Layout<T>(string name, Transform parent, float scale) where T : MainGUILayout
	{
		T layout = Add<T>(name, parent);
		Transform temp = Child("Temp", layout.transform);
		layout.tempGUIParent = temp.gameObject;
		layout.arrowLeft = Box("ArrowLeft", temp, -9.4f, -3.5f);
		layout.arrowRight = Box("ArrowRight", temp, -6f, -3.5f);
		layout.attackButton = Box("Attack", temp, 3f, -3.5f);
		layout.jumpButton = Box("Jump", temp, 5f, -3.5f);
		layout.perkButton = Box("Perk", temp, 7f, -1f);
		layout.pauseButton = Box("Pause", temp, 8f, 3.5f);
		layout.topLeftUI = Child("Top Left", temp);
		layout.rageMeter = Child("Rage Meter", temp);
		foreach (Transform t in new[] { layout.arrowLeft, layout.arrowRight, layout.attackButton, layout.jumpButton, layout.perkButton, layout.pauseButton })
		{
			t.localScale = Vector3.one * (1f + scale);
			((BoxCollider)t.GetComponent<Collider>()).size = new Vector3(2f, 2f, 1f);
		}
		return layout;
	}

	// Empty fields of Unity object types, as a scene leaves none: a blank object (a button with its text), arrays of
	// twelve, lists of assets of twelve and other lists empty.
	static void Fill(Component c, int depth)
	{
		for (Type t = c.GetType(); t.Assembly == typeof(GamePlayController).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				Type ft = f.FieldType;
				Array a = f.GetValue(c) as Array;
				if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()) && (a == null || a.Length == 0))
				{
					a = Array.CreateInstance(ft.GetElementType(), 12);
					for (int i = 0; i < a.Length; i++)
						a.SetValue(Blank(ft.GetElementType(), f.Name + i, c.transform, depth), i);
					f.SetValue(c, a);
				}
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
				{
					System.Collections.IList list = (System.Collections.IList)(f.GetValue(c) ?? Activator.CreateInstance(ft));
					Type item = ft.GetGenericArguments()[0];
					while (list.Count < 12 && typeof(Object).IsAssignableFrom(item) && !typeof(Component).IsAssignableFrom(item))
						list.Add(Blank(item, f.Name + list.Count, c.transform, depth));
					f.SetValue(c, list);
				}
				else if (typeof(Object).IsAssignableFrom(ft) && f.GetValue(c) == null)
				{
					f.SetValue(c, Blank(ft, f.Name, c.transform, depth));
				}
			}
	}

	static Object Blank(Type type, string name, Transform owner, int depth)
	{
		if (type.IsAbstract)
			return null;
		if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
		{
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			if (asset is Material)
				((Material)asset).mainTexture = new Texture2D();
			return asset;
		}
		// off the screen, so that touches on the HUD don't reach it
		Transform holder = Child(name + " Holder", owner);
		holder.position = new Vector3(0f, 1000f, 0f);
		Transform blank = Child(name, Child(name + " Group", holder));
		// a quad with its collider, as most scene objects are; the parts of parts and the objects (screens, guides,
		// effects) stay hidden until the game shows them
		blank.gameObject.AddComponent<MeshFilter>();
		blank.gameObject.AddComponent<MeshRenderer>();
		blank.gameObject.AddComponent<BoxCollider>();
		blank.gameObject.SetActive(depth == 0 && type != typeof(GameObject));
		if (type == typeof(GameObject))
			return blank.gameObject;
		if (type == typeof(Transform))
			return blank;
		Component component = typeof(Button).IsAssignableFrom(type) ? Button(name, blank) : blank.gameObject.AddComponent(type);
		if (component is Camera)
			((Camera)component).cullingMask = 0;
		if (depth < 3 && component is MonoBehaviour)
			Fill(component, depth + 1);
		return component;
	}
}
