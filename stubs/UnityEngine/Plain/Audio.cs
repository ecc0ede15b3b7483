// Stand-in for the Unity engine (UnityEngine audio): sources keep their settings and playing state; no sound is made.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public float length { get; set; }
		public int samples { get; set; }
		public int channels { get; set; } = 2;
		public int frequency { get; set; } = 44100;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
	}

	public class AudioSource : Behaviour
	{
		bool m_playing;
		float m_startTime;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public float spread { get; set; }
		public float panStereo { get; set; }
		public bool bypassEffects { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public int priority { get; set; } = 128;
		public AudioRolloffMode rolloffMode { get; set; }
		// A one-shot clip stops playing once its length has passed (in unscaled time).
		public bool isPlaying
		{
			get
			{
				if (m_playing && !loop && clip != null && clip.length > 0f && Time.realtimeSinceStartup - m_startTime >= clip.length / System.Math.Max(System.Math.Abs(pitch), 0.01f)) m_playing = false;
				return m_playing;
			}
		}
		public float time { get { return isPlaying ? Time.realtimeSinceStartup - m_startTime : 0f; } set { m_startTime = Time.realtimeSinceStartup - value; } }
		public void Play() { m_playing = clip != null; m_startTime = Time.realtimeSinceStartup; }
		/// <summary>
		/// The delay is ignored, so playback starts at once, while Unity waits the given time
		/// before starting; PlayDelayed below does the same.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		/// <summary>
		/// One-shot plays are ignored here and leave isPlaying unchanged.
		/// </summary>
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { m_playing = false; }
		public void Pause() { m_playing = false; }
		public void UnPause() { m_playing = clip != null; }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
