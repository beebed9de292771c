using System.Collections;
using UnityEngine;

/// <summary>
/// The music of a scene: plays only while the music option is on. Fades run in real time, so also while paused.
/// </summary>
public class MusicManager : MonoBehaviour
{
	private const float FADE_TIME = 1f;
	public static bool MusicOn = true;
	public AudioSource gamePlayAudioSource;

	void Awake()
	{
		MusicOn = PrefsWriter.GetValue<bool>("MusicOn", true);
	}

	public void StartMusic()
	{
		if (MusicOn)
			gamePlayAudioSource.Play();
	}

	public void StopMusic()
	{
		gamePlayAudioSource.Stop();
	}

	// started by name; fadeIn starts from silence (a level starting or resuming), else at full volume
	IEnumerator FadeGameplayMusic(bool fadeIn)
	{
		if (!MusicOn)
			yield break;
		gamePlayAudioSource.loop = true;
		if (!gamePlayAudioSource.isPlaying)
			gamePlayAudioSource.Play();
		for (float start = Time.realtimeSinceStartup; fadeIn && Time.realtimeSinceStartup - start < FADE_TIME; )
		{
			gamePlayAudioSource.volume = (Time.realtimeSinceStartup - start) / FADE_TIME;
			yield return null;
		}
		gamePlayAudioSource.volume = 1f;
	}

	IEnumerator FadePauseMusic()
	{
		float from = gamePlayAudioSource.volume;
		for (float start = Time.realtimeSinceStartup; Time.realtimeSinceStartup - start < FADE_TIME; )
		{
			gamePlayAudioSource.volume = from * (1f - (Time.realtimeSinceStartup - start) / FADE_TIME);
			yield return null;
		}
		StopMusic();
	}

	public void FadePitch(float pitch, float time)
	{
		StopCoroutine("FadePitchCR");
		StartCoroutine("FadePitchCR", new Vector2(pitch, time));
	}

	IEnumerator FadePitchCR(Vector2 pitchAndTime)
	{
		float from = gamePlayAudioSource.pitch;
		for (float start = Time.realtimeSinceStartup; Time.realtimeSinceStartup - start < pitchAndTime.y; )
		{
			gamePlayAudioSource.pitch = Mathf.Lerp(from, pitchAndTime.x, (Time.realtimeSinceStartup - start) / pitchAndTime.y);
			yield return null;
		}
		gamePlayAudioSource.pitch = pitchAndTime.x;
	}
}
