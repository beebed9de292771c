/*
 * Exercises the game's static core helpers: PrefsWriter storage, sound and music switches, timed
 * text messages, input presets and the XP bar. Prefs keys are scoped by character slot (the CS
 * methods) or by slot and play mode (the CSPM methods), and the first case checks they survive a
 * restart on the same save folder. Most other cases build bare GameObjects with the components
 * they need and drive them through Engine frames and simulated keys or axes.
 */
using UnityEngine;
using Xunit;

// The game's core classes: saved progress, sound options, scene changes, texts and input.
public class CoreTests : EngineTest
{
	[Fact]
	public void ProgressWrittenThroughPrefsWriterComesBackAfterARestart()
	{
		PrefsWriter.SetValue("CharacterSlot", 1);
		PrefsWriter.SetValueCS("PlayerMode", 2);
		PrefsWriter.SetValueCS("L.U.P.", 7);
		PrefsWriter.SetValueCSPM("XP", 120);
		PrefsWriter.SetValueCSPM("LevelUnlockedForest", true);
		// The explicit last argument writes slot 0 while the current slot is 1.
		PrefsWriter.SetValueCS("L.U.P.", 3, 0);

		// Restarting on the same folder clears the in-memory caches, so every value below has to
		// come back from the save.
		Restart(Application.persistentDataPath);

		Assert.Equal(1, PrefsWriter.GetValue("CharacterSlot", 0));
		Assert.Equal(2, PrefsWriter.GetValueCS("PlayerMode", 0));
		Assert.Equal(7, PrefsWriter.GetValueCS("L.U.P.", 0));
		Assert.Equal(120, PrefsWriter.GetValueCSPM("XP", 0));
		// The CSPM key is built from the name, the slot and the mode: XP in slot 1, mode 2 gives
		// "XPSlot_1_Mode_2".
		Assert.Equal(120, PrefsWriter.GetValue("XPSlot_1_Mode_2", 0));
		Assert.True(PrefsWriter.GetValueCSPM("LevelUnlockedForest", false));
		// the other character slot keeps its own progress
		Assert.Equal(3, PrefsWriter.GetValueCS("L.U.P.", 0, 0));
		// XP was never written for slot 0, mode 0, so the default 0 comes back.
		Assert.Equal(0, PrefsWriter.GetValueCSPM("XP", 0, 0, 0));
	}

	[Fact]
	public void ReadingAValueAsAnotherTypeLogsAnErrorAndGivesFalse()
	{
		string error = null;
		// Only Error logs are kept; any other log type leaves the last error in place.
		Application.LogCallback log = (condition, stack, type) => error = type == LogType.Error ? condition : error;
		Application.logMessageReceived += log;
		PrefsWriter.SetValue("mixed", 5);
		// An int stored under the key is read as a bool, and the result is false rather than the
		// default true.
		Assert.False(PrefsWriter.GetValue("mixed", true));
		Application.logMessageReceived -= log;
		Assert.StartsWith("Error reading prefs", error);
	}

	[Theory]
	[InlineData("127.0.0.1", true)]
	[InlineData("not an address", false)]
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
		// With sound off, no one-shot object is created.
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
		// The fade coroutine is started by name with true; with music off, the source must stay
		// silent.
		music.StartCoroutine("FadeGameplayMusic", true);
		Engine.Step();
		Assert.False(music.gamePlayAudioSource.isPlaying);

		MusicManager.MusicOn = true;
		music.StartCoroutine("FadeGameplayMusic", true);
		Engine.Step();
		Assert.True(music.gamePlayAudioSource.isPlaying);
		// A volume still under 1 after one frame shows the fade is in progress.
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
	public void ATextMessageShowsForItsSecondsThenClears()
	{
		var owner = new GameObject("Menu").AddComponent<Owner>();
		var text = new GameObject("Messages").AddComponent<TextMesh>();

		// Owner is passed as the MonoBehaviour that holds the message's timing.
		text.DisplayTextMessage(owner, 1f, "Connecting");
		Engine.Step();
		Assert.Equal("Connecting", text.text);
		Engine.Run(Mathf.CeilToInt(1f / Engine.FrameTime) + 2);
		Assert.Equal(string.Empty, text.text);
	}

	[Fact]
	public void GameplayKeysAndGamepadPresetsDriveTheInputFlags()
	{
		// The generic preset maps Left, Space and E onto the gameplay flags; Space counts as
		// shoot, not jump.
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
		// With the arrow released, a horizontal axis of 1 sets right movement instead.
		Engine.SetAxis("Horizontal", 1f);
		JoyStickInputHelper.UpdateGamePlayInput();
		Assert.False(JoyStickInputHelper.leftMove);
		Assert.True(JoyStickInputHelper.rightMove);

		// The Xbox preset maps JoystickButton0 to jump and also names it as the SelectNAV binding
		// at index 2.
		JoyStickInputHelper.SetupXboxController();
		Engine.SetKey(KeyCode.JoystickButton0, true);
		JoyStickInputHelper.UpdateGamePlayInput();
		Assert.True(JoyStickInputHelper.jumpPressed);
		Assert.Equal("JoystickButton0", cInput.GetText("SelectNAV", 2));
	}

	[Theory]
	[InlineData(KeyCode.Escape, true)]
	[InlineData(KeyCode.P, false)]
	public void PauseIsEscapeOrTheGamepadStartButton(KeyCode key, bool pauses)
	{
		Engine.SetKey(key, true);
		Assert.Equal(pauses, JoyStickInputHelper.GamePlayPausePressed());
		// The key is still held, but pause counts only on the frame it was pressed.
		Engine.Step();
		Assert.False(JoyStickInputHelper.GamePlayPausePressed());
	}

	[Fact]
	public void TheXPBarClampsItsValueAndShowsIt()
	{
		var go = new GameObject("XPBar");
		go.AddComponent<MeshFilter>();
		var bar = go.AddComponent<ProgressBarXP>();
		bar.barText = new GameObject("XPText").AddComponent<TextMesh>();

		// A range of 0 to 200 with a value of 50 shows "50/200 XP".
		bar.SetValues(0f, 200f, 50f);
		Assert.Equal("50/200 XP", bar.barText.text);

		// 500 is clamped to the maximum of 200, and the text follows the clamped value.
		bar.SetBarToValueInstant(500f);
		Assert.Equal(200f, bar.currValue);
		Assert.Equal("200/200 XP", bar.barText.text);
	}

	// a script to run coroutines on
	public class Owner : MonoBehaviour
	{
	}
}
