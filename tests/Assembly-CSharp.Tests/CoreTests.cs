using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The game's core classes (issue 4): saved progress, sound options, scene changes, texts and input.
public class CoreTests : IDisposable
{
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "muffin-core-" + Guid.NewGuid().ToString("N"));

	public CoreTests()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
		Engine.Reset();
		PrefsWriter.prefValues.Clear();
		AudioUtils.SfxOn = true;
		MusicManager.MusicOn = true;
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(dataPath))
			Directory.Delete(dataPath, true);
	}

	// the game restarting: PrefsWriter's cache and PlayerPrefs' cache are gone, the file stays
	static void Restart()
	{
		PrefsWriter.prefValues.Clear();
		Engine.Reset();
	}

	[Fact]
	public void ProgressWrittenThroughPrefsWriterComesBackAfterARestart()
	{
		PrefsWriter.SetValue("CharacterSlot", 1);
		PrefsWriter.SetValueCS("PlayerMode", 2);
		PrefsWriter.SetValueCS("L.U.P.", 7);
		PrefsWriter.SetValueCSPM("XP", 120);
		PrefsWriter.SetValueCSPM("LevelUnlockedForest", true);
		PrefsWriter.SetValueCS("L.U.P.", 3, 0);

		Restart();

		Assert.Equal(1, PrefsWriter.GetValue("CharacterSlot", 0));
		Assert.Equal(2, PrefsWriter.GetValueCS("PlayerMode", 0));
		Assert.Equal(7, PrefsWriter.GetValueCS("L.U.P.", 0));
		Assert.Equal(120, PrefsWriter.GetValueCSPM("XP", 0));
		Assert.Equal(120, PrefsWriter.GetValue("XPSlot_1_Mode_2", 0));
		Assert.True(PrefsWriter.GetValueCSPM("LevelUnlockedForest", false));
		// the other character slot keeps its own progress
		Assert.Equal(3, PrefsWriter.GetValueCS("L.U.P.", 0, 0));
		Assert.Equal(0, PrefsWriter.GetValueCSPM("XP", 0, 0, 0));
	}

	[Fact]
	public void EveryTypeOfValueComesBackAsItsOwnType()
	{
		PrefsWriter.SetValue("anInt", 42);
		PrefsWriter.SetValue("aFloat", 1.5f);
		PrefsWriter.SetValue("aBool", true);
		PrefsWriter.SetValue("aString", "127.0.0.1");

		Restart();

		Assert.Equal(42, PrefsWriter.GetValue("anInt", 0));
		Assert.Equal(1.5f, PrefsWriter.GetValue("aFloat", 0f));
		Assert.True(PrefsWriter.GetValue("aBool", false));
		Assert.Equal("127.0.0.1", PrefsWriter.GetValue("aString", string.Empty));
		Assert.Equal(5, PrefsWriter.GetValue("missing", 5));
	}

	[Fact]
	public void ReadingAValueAsAnotherTypeLogsAnErrorAndGivesFalse()
	{
		var errors = new List<string>();
		Application.LogCallback log = (condition, stack, type) => { if (type == LogType.Error) errors.Add(condition); };
		Application.logMessageReceived += log;
		try
		{
			PrefsWriter.SetValue("mixed", 5);
			Assert.False(PrefsWriter.GetValue("mixed", true));
		}
		finally
		{
			Application.logMessageReceived -= log;
		}
		Assert.Contains(errors, e => e.StartsWith("Error reading prefs"));
	}

	[Fact]
	public void RemovedPrefIsGoneAfterARestart()
	{
		PrefsWriter.SetValue("PR_LastUsedIp", "127.0.0.1");
		PrefsWriter.RemovePrefForKey("PR_LastUsedIp");

		Restart();

		Assert.Equal("none", PrefsWriter.GetValue("PR_LastUsedIp", "none"));
	}

	[Theory]
	[InlineData("127.0.0.1", true)]
	[InlineData("192.168.1.20", true)]
	[InlineData("not an address", false)]
	[InlineData("", false)]
	public void OnlyAValidIPAddressIsAccepted(string address, bool valid)
	{
		Assert.Equal(valid, PrefsWriter.IsValidIP(address));
	}

	[Fact]
	public void SoundEffectsPlayOnlyWhenTheSoundOptionIsOn()
	{
		var clip = new AudioClip();

		AudioUtils.SfxOn = false;
		AudioUtils.PlayClipAtPoint(clip, Vector3.zero);
		Assert.Null(GameObject.Find("Custom One shot audio"));

		AudioUtils.SfxOn = true;
		AudioUtils.PlayClipAtPointWithPitchAndVolume(clip, Vector3.one, 1.2f, 0.5f);
		GameObject played = GameObject.Find("Custom One shot audio");
		Assert.NotNull(played);
		Assert.True(played.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(Vector3.one, played.transform.position);

		// the one-shot object goes once the clip is over
		Engine.Run(Mathf.CeilToInt(clip.length / Engine.FrameTime) + 2);
		Assert.Null(GameObject.Find("Custom One shot audio"));
	}

	[Fact]
	public void MusicPlaysOnlyWhenTheMusicOptionIsOnAndFadesIn()
	{
		var go = new GameObject("Music");
		var music = go.AddComponent<MusicManager>();
		music.gamePlayAudioSource = go.AddComponent<AudioSource>();
		music.gamePlayAudioSource.clip = new AudioClip();

		MusicManager.MusicOn = false;
		music.StartMusic();
		music.StartCoroutine("FadeGameplayMusic", true);
		Engine.Step();
		Assert.False(music.gamePlayAudioSource.isPlaying);

		MusicManager.MusicOn = true;
		music.StartCoroutine("FadeGameplayMusic", true);
		Engine.Step();
		Assert.True(music.gamePlayAudioSource.isPlaying);
		Assert.True(music.gamePlayAudioSource.volume < 1f);
		// the fade runs in real time, so also while the game is paused
		Time.timeScale = 0f;
		Engine.Run(Mathf.CeilToInt(1f / Engine.FrameTime) + 2);
		Assert.Equal(1f, music.gamePlayAudioSource.volume);
		Assert.True(music.gamePlayAudioSource.isPlaying);

		music.StopCoroutine("FadeGameplayMusic");
		music.StopMusic();
		Assert.False(music.gamePlayAudioSource.isPlaying);
	}

	[Fact]
	public void MusicPitchFadesToItsTarget()
	{
		var go = new GameObject("Music");
		var music = go.AddComponent<MusicManager>();
		music.gamePlayAudioSource = go.AddComponent<AudioSource>();

		music.FadePitch(0.5f, 0.5f);
		Engine.Run(10);
		Assert.InRange(music.gamePlayAudioSource.pitch, 0.5f, 0.99f);
		Engine.Run(Mathf.CeilToInt(0.5f / Engine.FrameTime) + 2);
		Assert.Equal(0.5f, music.gamePlayAudioSource.pitch);
	}

	[Fact]
	public void SceneChangesLoadTheSceneAndSetTheMainMenuFlags()
	{
		Engine.RegisterScene("MainMenu");
		Engine.RegisterScene("GamePlay");
		GeneralPurposeVariables.skipToLevelSelectMenuInMainMenu = false;
		GeneralPurposeVariables.skipToPrestigeModeSelectInMainMenu = false;

		ApplicationTools.LoadLevelGamePlay();
		Engine.Step();
		Assert.Equal("GamePlay", Application.loadedLevelName);

		Time.timeScale = 0f;
		ApplicationTools.LoadLevelMainMenu(true);
		Engine.Step();
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(GeneralPurposeVariables.skipToLevelSelectMenuInMainMenu);
		Assert.Equal(1f, Time.timeScale);

		ApplicationTools.LoadLevelGamePlay();
		Engine.Step();
		Time.timeScale = 0f;
		ApplicationTools.LoadLevelMainMenuAtPrestigeModeSelect();
		Engine.Step();
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(GeneralPurposeVariables.skipToPrestigeModeSelectInMainMenu);
		Assert.Equal(1f, Time.timeScale);
	}

	[Theory]
	[InlineData("CHARACTER_NAME_", 0, 19)]
	[InlineData("CHARACTER_DESCRIPTION_", 0, 19)]
	[InlineData("PERK_NAME_", 0, 6)]
	[InlineData("PERK_DESCRIPTION_", 0, 5)]
	[InlineData("LOADING_TIP_", 1, 5)]
	public void TheNumberedTextFamiliesAreAllThere(string family, int first, int last)
	{
		for (int i = first; i <= last; i++)
			Assert.NotEqual(family + i, Language.Instance.GetText(family + i));
	}

	[Fact]
	public void TextMeshesShowTheTextForAKeyAndAnyOtherTextAsItIs()
	{
		var text = new GameObject("Text").AddComponent<TextMesh>();

		text.SetText("WAIT_FOR_TRANSACTION_TO_FINISH");
		Assert.Equal("Wait for the transaction to finish.", text.text);
		text.SetText("12");
		Assert.Equal("12", text.text);
		text.SetText("NO_SERVER_CREATE_ONE", true);
		Assert.NotEqual("NO_SERVER_CREATE_ONE", text.text);
		Assert.Equal("Level 3", Language.LevelNumberLanguageOrder(Language.Instance.GetText("LEVEL"), " ", "3"));
	}

	[Fact]
	public void NewTextMeshesAreTranslated()
	{
		var popup = new GameObject("Popup");
		var title = new GameObject("Title").AddComponent<TextMesh>();
		title.transform.parent = popup.transform;
		title.text = "WARNING";

		popup.AddNewTextMeshesToLanguageUpdates();

		Assert.Equal("Warning", title.text);
	}

	[Fact]
	public void ATextMessageShowsForItsSecondsThenClears()
	{
		var owner = new GameObject("Menu").AddComponent<Owner>();
		var text = new GameObject("Messages").AddComponent<TextMesh>();

		text.DisplayTextMessage(owner, 1f, "Connecting");
		Engine.Step();
		Assert.Equal("Connecting", text.text);
		Engine.Run(Mathf.CeilToInt(1f / Engine.FrameTime) + 2);
		Assert.Equal(string.Empty, text.text);
	}

	[Fact]
	public void GameplayKeysAndGamepadPresetsDriveTheInputFlags()
	{
		JoyStickInputHelper.SetupGenericController();

		Engine.SetKey(KeyCode.LeftArrow, true);
		Engine.SetKey(KeyCode.Space, true);
		Engine.SetKey(KeyCode.E, true);
		JoyStickInputHelper.UpdateGamePlayInput();
		Assert.True(JoyStickInputHelper.leftMove);
		Assert.False(JoyStickInputHelper.rightMove);
		Assert.True(JoyStickInputHelper.shootPressed);
		Assert.False(JoyStickInputHelper.jumpPressed);
		Assert.True(JoyStickInputHelper.perkPressed);

		// the perk is pressed once, not held
		Engine.Step();
		JoyStickInputHelper.UpdateGamePlayInput();
		Assert.True(JoyStickInputHelper.shootPressed);
		Assert.False(JoyStickInputHelper.perkPressed);

		Engine.SetKey(KeyCode.LeftArrow, false);
		Engine.SetAxis("Horizontal", 1f);
		JoyStickInputHelper.UpdateGamePlayInput();
		Assert.False(JoyStickInputHelper.leftMove);
		Assert.True(JoyStickInputHelper.rightMove);

		JoyStickInputHelper.SetupXboxController();
		Engine.SetKey(KeyCode.JoystickButton0, true);
		JoyStickInputHelper.UpdateGamePlayInput();
		Assert.True(JoyStickInputHelper.jumpPressed);
		Assert.Equal("JoystickButton0", cInput.GetText("SelectNAV", 2));
	}

	[Fact]
	public void InitializingTheControlsKeepsARebindingMadeBefore()
	{
		JoyStickInputHelper.SetupGenericController();
		cInput.SetKey("Jump", "W", "JoystickButton5");

		JoyStickInputHelper.InitializeControls();

		Assert.Equal("W", cInput.GetText("Jump"));
	}

	[Theory]
	[InlineData(KeyCode.Escape, true)]
	[InlineData(KeyCode.JoystickButton7, true)]
	[InlineData(KeyCode.P, false)]
	public void PauseIsEscapeOrTheGamepadStartButton(KeyCode key, bool pauses)
	{
		Engine.SetKey(key, true);
		Assert.Equal(pauses, JoyStickInputHelper.GamePlayPausePressed());
		Engine.Step();
		Assert.False(JoyStickInputHelper.GamePlayPausePressed());
	}

	[Fact]
	public void TheMouseStandsInForATouch()
	{
		Assert.Empty(InputGUI.touches);

		Engine.SetMouse(new Vector3(10f, 20f, 0f), 0, true);
		TouchGUI touch = Assert.Single(InputGUI.touches);
		Assert.Equal(TouchPhase.Began, touch.phase);
		Assert.Equal(new Vector2(10f, 20f), touch.position);

		Engine.Step();
		Assert.Equal(TouchPhase.Moved, Assert.Single(InputGUI.touches).phase);

		Engine.SetMouse(new Vector3(10f, 20f, 0f), 0, false);
		Assert.Equal(TouchPhase.Ended, Assert.Single(InputGUI.touches).phase);

		Engine.SetTouches(new Touch { position = new Vector2(5f, 5f), phase = TouchPhase.Began, fingerId = 1 });
		touch = Assert.Single(InputGUI.touches);
		Assert.Equal(1, touch.fingerId);
		Assert.Equal(new Vector2(5f, 5f), touch.position);
	}

	[Theory]
	[InlineData(KeyCode.UpArrow, KeyCode.UpArrow)]
	[InlineData(KeyCode.Return, KeyCode.Return)]
	[InlineData(KeyCode.A, KeyCode.None)]
	public void MenuNavigationKeysArePassedOn(KeyCode pressed, KeyCode expected)
	{
		Engine.SetKey(pressed, true);
		Assert.Equal(expected, InputGUI.ArrowPressed);
		Engine.Step();
		Assert.Equal(KeyCode.None, InputGUI.ArrowPressed);
	}

	[Fact]
	public void AButtonsColliderGivesItsScreenRectangleAndIsHitThere()
	{
		var cam = new GameObject("Camera").AddComponent<Camera>();
		cam.orthographic = true;
		cam.transform.position = new Vector3(0f, 0f, -10f);
		var button = new GameObject("Button").AddComponent<BoxCollider>();
		button.size = new Vector3(2f, 2f, 1f);
		Vector2 center = new Vector2(cam.pixelWidth / 2f, cam.pixelHeight / 2f);

		Rect rect = InputManager.TranslateButtonPoz(button, cam);

		Assert.Equal(MonoBehaviourExtensions.ColliderRectangleBoundaries(cam, button), rect);
		Assert.True(rect.Contains(center));
		Assert.False(rect.Contains(Vector2.zero));
		Assert.Same(button, InputGUI.GetHitCollider(center, cam));
		Assert.Null(InputGUI.GetHitCollider(Vector2.zero, cam));
	}

	[Fact]
	public void TheXPBarClampsItsValueAndShowsIt()
	{
		var go = new GameObject("XPBar");
		go.AddComponent<MeshFilter>();
		var bar = go.AddComponent<ProgressBarXP>();
		bar.barText = new GameObject("XPText").AddComponent<TextMesh>();

		bar.SetValues(0f, 200f, 50f);
		Assert.Equal("50/200 XP", bar.barText.text);

		bar.SetBarToValueInstant(500f);
		Assert.Equal(200f, bar.currValue);
		Assert.Equal("200/200 XP", bar.barText.text);
	}

	// a script to run coroutines on
	public class Owner : MonoBehaviour
	{
	}
}
