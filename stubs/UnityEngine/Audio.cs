// Stands in for the Unity engine (UnityEngine): audio. Nothing is heard; AudioSource.Play records
// the clip and reports it through Headless.onLog.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get { return 1; } }
	}

	public sealed class AudioSource : Behaviour
	{
		[System.NonSerialized] bool m_playing;
		[System.NonSerialized] float m_startTime;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		// A clip plays for its length unless it loops.
		public bool isPlaying
		{
			get { return m_playing && isActiveAndEnabled && (loop || clip == null || Time.realtimeSinceStartup - m_startTime < clip.length); }
		}
		public void Play()
		{
			m_playing = true;
			m_startTime = Time.realtimeSinceStartup;
			Headless.Log("Play: " + (clip ? clip.name : "(no clip)") + (loop ? " (loop)" : ""));
		}
		public void Pause() { m_playing = false; }
		public void Stop() { m_playing = false; }
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1;
		public static bool pause { get; set; }
		internal static void Reset() { volume = 1; pause = false; }
	}
}
