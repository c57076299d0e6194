using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALVETRO
{
	/// <summary>
	/// Plays the game's sounds by key (SoundConifgs): one background music, looping music by key
	/// and sound effects with a volume and a delay. Clips are loaded from searchPath + key.
	/// </summary>
	public class AudioManager : MonoBehaviour
	{
		public enum AudioLoadPath
		{
			Resources,
			StreamingAssets
		}

		private static AudioManager m_instance = null;
		public static AudioManager Instance
		{
			get
			{
				if (m_instance == null)
				{
					GameObject go = new GameObject("[AudioManager]");
					return go.AddComponent<AudioManager>();
				}
				return m_instance;
			}
		}

		public string searchPath = "";
		public AudioLoadPath loadPath = AudioLoadPath.Resources;

		private AudioSource m_bgSource;
		private float m_bgMusicVolume = 1;
		private Dictionary<string, AudioSource> m_musics = new Dictionary<string, AudioSource>();
		private List<AudioSource> m_effects = new List<AudioSource>();

		public float bgMusicVolume
		{
			get { return m_bgMusicVolume; }
			set
			{
				m_bgMusicVolume = value;
				m_bgSource.volume = value;
			}
		}

		void Awake()
		{
			if (m_instance != null)
			{
				Destroy(this.gameObject);
			}
			else
			{
				m_instance = this;
				DontDestroyOnLoad(gameObject);
				m_bgSource = gameObject.AddComponent<AudioSource>();
				m_bgSource.playOnAwake = false;
			}
		}

		private AudioClip LoadClip(string path)
		{
			return Resources.Load<AudioClip>(searchPath + path);
		}

		public void PlayBgMusic(string path, bool loop = true, bool restart = true)
		{
			AudioClip clip = LoadClip(path);
			if (!restart && m_bgSource.isPlaying && m_bgSource.clip != null && m_bgSource.clip.name == clip.name)
			{
				return;
			}
			m_bgSource.clip = clip;
			m_bgSource.loop = loop;
			m_bgSource.volume = m_bgMusicVolume;
			m_bgSource.Play();
		}

		/// <summary>
		/// Looping sound by key that StopMusicByPath stops; stopOthers stops the other music
		/// first, restart starts it over when it already plays.
		/// </summary>
		public void PlayMusic(string path, float volume = 1, bool loop = true, bool stopOthers = false, bool restart = false)
		{
			if (stopOthers)
			{
				foreach (string key in new List<string>(m_musics.Keys))
				{
					if (key != path)
					{
						StopMusicByPath(key);
					}
				}
			}
			AudioSource source;
			if (m_musics.TryGetValue(path, out source) && source.isPlaying && !restart)
			{
				source.volume = volume;
				return;
			}
			if (source == null)
			{
				source = gameObject.AddComponent<AudioSource>();
				source.playOnAwake = false;
				m_musics[path] = source;
			}
			source.clip = LoadClip(path);
			source.volume = volume;
			source.loop = loop;
			source.Play();
		}

		public void StopMusicByPath(string path)
		{
			AudioSource source;
			if (m_musics.TryGetValue(path, out source))
			{
				source.Stop();
			}
		}

		/// <summary>
		/// With once, the effect is not started again while the same clip still plays.
		/// </summary>
		public void PlaySoundEffect(string path, float volume = 1, float delay = 0, bool once = false)
		{
			if (delay > 0)
			{
				StartCoroutine(DelayPlaySoundEffect(path, volume, delay, once));
			}
			else
			{
				DoPlaySoundEffect(path, volume, once);
			}
		}

		private IEnumerator DelayPlaySoundEffect(string path, float volume, float delay, bool once)
		{
			yield return new WaitForSeconds(delay);
			DoPlaySoundEffect(path, volume, once);
		}

		private void DoPlaySoundEffect(string path, float volume, bool once)
		{
			AudioClip clip = LoadClip(path);
			AudioSource free = null;
			foreach (AudioSource s in m_effects)
			{
				if (s.isPlaying && s.clip.name == clip.name && once)
				{
					return;
				}
				if (!s.isPlaying && free == null)
				{
					free = s;
				}
			}
			if (free == null)
			{
				free = gameObject.AddComponent<AudioSource>();
				free.playOnAwake = false;
				m_effects.Add(free);
			}
			free.clip = clip;
			free.volume = volume;
			free.loop = false;
			free.Play();
		}

		public void StopSoundEffect(string path)
		{
			string name = LoadClip(path).name;
			foreach (AudioSource s in m_effects)
			{
				if (s.clip != null && s.clip.name == name)
				{
					s.Stop();
				}
			}
		}

		/// <summary>
		/// Stops the effects, the pending delayed ones, and the music; the background music too
		/// unless stopBgMusic is false.
		/// </summary>
		public void StopAll(bool stopBgMusic = true)
		{
			StopAllCoroutines();
			foreach (AudioSource s in m_effects)
			{
				s.Stop();
			}
			foreach (AudioSource s in m_musics.Values)
			{
				s.Stop();
			}
			if (stopBgMusic)
			{
				m_bgSource.Stop();
			}
		}
	}
}
