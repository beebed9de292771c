/*
 * Plays voice lines in two ways: static methods drive a caller-owned AudioSource behind the vfxOn
 * switch and pick taunts at random by mode and tone, while the lazily created shared instance
 * plays positional clips through AudioUtils, so those follow SfxOn instead. The instance throttles
 * by remembering when its last clip started and how long it was, and both of its play methods
 * share that record, so either one can block the other.
 */
using UnityEngine;

public class VoiceManager {

	/// <summary>
	/// With these starting values the first PlayVoice call plays at once, while
	/// PlayVoiceWithTimeout's first call needs Time.time above 1, since Time.time - (-1) - 0 - 2
	/// reduces to Time.time - 1.
	/// </summary>
	private float currentAudioLength = 0f;
	private float lastPlayStartTime = -1; 
	private const float TIMEOUT_BETWEEN_PLAYS = 2f;
	
	private static readonly string[] TauntsVersusPositive = new string[] {"Excuisite", "Flawless", "Sweet"};
	private static readonly string[] TauntsVersusNegative = new string[] {"BadLuck", "HadToHurt", "NastyBoy", "WhatKnightAreYou", "Woopsie"};
	
	private static readonly string[] TauntsCoopPositive = new string[]	{"DoingGreat", "Excellent", "GreatJob", "NiceShot",
		                                                                 "ThatsIt", "ThatsMoreLikeIt", "ThatsMyBoy", "WellDone", "Yes"};
	private static readonly string[] TauntsCoopNegative = new string[] {"GetAMoveOn", "MuffinsAreGood", "Noo", "TryAgain"};
	
	private static bool vfxOn = true;
	private static VoiceManager instance;

	/// <summary>
	/// Integer Random.Range excludes its upper bound, so each index stays inside its array; clips
	/// load from paths such as "VFX/Taunts/Versus/Positive/Sweet".
	/// </summary>
	public static void PlayTaunt(AudioSource audioSource, bool versusMode, bool positiveTaunt) {
		if (versusMode) {
			if (positiveTaunt){
				PlayLadyVoice(audioSource, ResourceLoader.LoadAudioClip("VFX/Taunts/Versus/Positive/"+TauntsVersusPositive[Random.Range(0,TauntsVersusPositive.Length)]));
			} else {
				PlayLadyVoice(audioSource, ResourceLoader.LoadAudioClip("VFX/Taunts/Versus/Negative/"+TauntsVersusNegative[Random.Range(0,TauntsVersusNegative.Length)]));
			}
		} else {
			if (positiveTaunt) {
				PlayLadyVoice(audioSource,  ResourceLoader.LoadAudioClip("VFX/Taunts/COOP/Positive/"+TauntsCoopPositive[Random.Range(0,TauntsCoopPositive.Length)]));
			} else {
				PlayLadyVoice(audioSource,  ResourceLoader.LoadAudioClip("VFX/Taunts/COOP/Negative/"+TauntsCoopNegative[Random.Range(0,TauntsCoopNegative.Length)]));
			}		
		}
	}
	
	public static VoiceManager Instance 
	{
		get
		{
			if (instance == null)
			{
				instance = new VoiceManager();
			}
			 return instance;
		}
	}
	
	/// <summary>
	/// Write-only; it gates PlayLadyVoice and PlayLadyTaunt but not StopLadyVoice.
	/// </summary>
	public static bool VfxOn {
		set {
			vfxOn = value;
		}
	}
	
	public static void StopLadyVoice(AudioSource audioSource) {
		if (audioSource.isPlaying) {
			audioSource.Stop();
		}
	}
	
	/// <summary>
	/// Replaces the source's clip and cuts off whatever was playing; PlayLadyTaunt uses PlayOneShot
	/// instead, which layers the clip without changing the assigned one.
	/// </summary>
	public static void PlayLadyVoice(AudioSource audioSource, AudioClip audioClip) {
		if (vfxOn) {
			if (audioSource.isPlaying) {
				audioSource.Stop();
			}
			audioSource.clip = audioClip;
			audioSource.Play();
		}
	}
	
	public static void PlayLadyTaunt(AudioSource audioSource, AudioClip audioClip) {
		if (vfxOn) {
			audioSource.PlayOneShot(audioClip);
		}
	}
	
	public void PlayVoiceWithTimeout(AudioClip audioClip, Vector3 position) {
		
		// Plays only once the previous clip has ended plus 2 s: a 1.5 s clip started at t=10
		// blocks calls until after t=13.5. Pitch varies randomly from 0.7 to 1.3.
		if (Time.time - lastPlayStartTime - currentAudioLength - TIMEOUT_BETWEEN_PLAYS > 0) {
			AudioUtils.PlayClipAtPointWithPitchAndVolume(audioClip, position, 1f + Random.Range(-0.3f,0.3f), 1.3f);
			lastPlayStartTime = Time.time;
			currentAudioLength = audioClip.length;
			
		}
	}
	
	public void PlayVoice(AudioClip audioClip, Vector3 position) {
		
		// Same check without the 2 s gap, and a narrower pitch range of 0.8 to 1.2.
		if (Time.time - lastPlayStartTime - currentAudioLength > 0) {
			AudioUtils.PlayClipAtPointWithPitchAndVolume(audioClip, position, 1f + Random.Range(-0.2f,0.2f) , 1.3f);
			lastPlayStartTime = Time.time;
			currentAudioLength = audioClip.length;
		}
	}
	
}
