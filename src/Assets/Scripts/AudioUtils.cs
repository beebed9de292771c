/*
 * Plays sound effects through Unity AudioSources behind one global switch, SfxOn. The
 * point-playing methods each spawn a temporary GameObject at the given position with a fresh
 * AudioSource, set linear 3D falloff, start the clip and schedule the object's destruction, so
 * callers need no source of their own. The looping helpers instead reuse a caller-owned
 * AudioSource and swap its clip only when it differs.
 */
using UnityEngine;

public class AudioUtils {

	/// <summary>
	/// Shared by all callers; when false, every play method here does nothing, while the two stop
	/// methods still run.
	/// </summary>
	private static bool sfxOn = true;
	
	public static bool SfxOn {
		get {
			return sfxOn;
		}
		set {
			sfxOn = value;
		}
	}

	public static void PlayClipAtPoint(AudioClip soundClip, Vector3 position) {
		if (sfxOn) {
			PlayOneShotDestroy(soundClip, position);
		}
	}
	
	public static void PlayClipAtPointWithPitchAndVolume(AudioClip soundClip, Vector3 position, float pitch, float volume) {
		if (sfxOn) {
			PlayOneShotDestroy(soundClip, position, pitch, volume);
		}
	}
	
	/// <summary>
	/// The object is destroyed after the clip's length in seconds, measured at normal pitch; linear
	/// rolloff with a 40-unit max distance fades the sound to silence at that distance from the
	/// position.
	/// </summary>
	private static void PlayOneShotDestroy(AudioClip soundClip, Vector3 position) {
		
		if (sfxOn) {
			GameObject audioObject = new GameObject("Custom One shot audio");
			audioObject.transform.position = position;
			AudioSource audioSource = (AudioSource) audioObject.AddComponent(typeof( AudioSource));
			audioSource.clip = soundClip;
			audioSource.bypassEffects = true;
			audioSource.maxDistance = 40f;
			audioSource.rolloffMode = AudioRolloffMode.Linear;
			audioSource.Play();
			Object.Destroy(audioObject, soundClip.length);
		}
	}

	private static void PlayOneShotDestroy(AudioClip soundClip, Vector3 position, float pitch, float volume) {
		
		if (sfxOn) {
			GameObject audioObject = new GameObject("Custom One shot audio");
			audioObject.transform.position = position;
			AudioSource audioSource = (AudioSource) audioObject.AddComponent(typeof( AudioSource));
			audioSource.clip = soundClip;
			
			// A negative pitch plays the clip backwards, so the playhead is moved to the end of
			// the clip before playing.
			if (pitch < 0f) {
				audioSource.time = soundClip.length;
			}
			
			audioSource.bypassEffects = true;
			audioSource.maxDistance = 40f;
			audioSource.pitch = pitch;
			audioSource.volume = volume;
			audioSource.rolloffMode = AudioRolloffMode.Linear;
			audioSource.Play();
			Object.Destroy(audioObject, soundClip.length);
		}
	}
	
	/// <summary>
	/// Only the source's position is used; the source itself is not played and its own settings
	/// have no effect.
	/// </summary>
	public static void PlaySoundClip(AudioSource audioSource, AudioClip soundClip) {
		if (sfxOn) {
			PlayOneShotDestroy(soundClip, audioSource.transform.position);
		}
	}

	public static void PlayLoopingSound(AudioSource audioSource, AudioClip soundClip) {

		if (sfxOn) {
			// The source is stopped and given the new clip only when the clip differs.
			if (audioSource.clip != soundClip) {
				audioSource.Stop();
				audioSource.clip = soundClip;
			}

			audioSource.loop = true;
			audioSource.Play();
		}
	}
	
	public static void StopLoopingSound(AudioSource audioSource, AudioClip soundClip) {

		audioSource.loop = false;
		// Loop is cleared in every case, so a different clip on this source finishes its current
		// pass and then stops; only a matching clip is cut off at once.
		if (audioSource.clip == soundClip) {
			audioSource.Stop();
		}
	}
	
	public static void StopLoopingSounds(AudioSource audioSource) {
		
		// Only clears looping, so the current pass still plays to its end.
		audioSource.loop = false;
	}
	
}
