// Stand-in for Unity's audio: nothing is heard; a source reports playing until its clip's length has passed (or while it loops).
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, maxDistance = 500f, time;
		public bool loop, bypassEffects;
		public AudioRolloffMode rolloffMode;
		float endTime = -1f;

		public bool isPlaying => endTime >= 0f && (loop || Time.realtimeSinceStartup < endTime);
		public void Play() => endTime = Time.realtimeSinceStartup + (clip != null ? clip.length : 0f);
		public void Stop() => endTime = -1f;
		public void PlayOneShot(AudioClip clip) { }
	}
}
