/*
 * Plays clips chosen by a float index, so an animation can key playIndex. An index of -1 stops
 * playback, onChanage reports each new index, and StopAudio and ResumeAudio pause and resume
 * around it.
 */
using System;
using UnityEngine;

namespace JALVETRO
{
	[RequireComponent(typeof(AudioSource))]
	[ExecuteInEditMode]
	public class AnimationAudios : MonoBehaviour {

		public AudioClip[] clips;
		public float playIndex = -1;
		public Action<int> onChanage;

		AudioSource m_audioSource;

		int m_currIndex;

		bool m_isStopped;
		bool m_cacheIsPlay;

		void Awake()
		{
			m_audioSource = GetComponent<AudioSource> ();
			m_audioSource.playOnAwake = false;
		}

		// Use this for initialization
		void Start () {

			m_currIndex = Mathf.RoundToInt (playIndex);

			if (m_currIndex == -1) {
				m_audioSource.Stop ();
			} else {
				if (onChanage != null) {
					onChanage (m_currIndex);
				}
			}
		}

		// Update is called once per frame
		void Update () {
			int currIndex = Mathf.RoundToInt (playIndex);

			// Acts only when playIndex sits on a whole number: 1.4 rounds to 1 but differs from
			// it, so it is skipped until the value is exactly 1.
			if (currIndex != playIndex) {
				return;
			}

			if (m_currIndex != currIndex) {
				if (currIndex == -1) {
					m_audioSource.Stop ();
				} else {
					// An index past the end of clips still becomes the current index and is
					// reported, but leaves the clip unchanged.
					if (currIndex < clips.Length) {
						m_audioSource.clip = clips [currIndex];
						if (!m_isStopped) {
							m_audioSource.Play ();
						}
					}
				}

				m_currIndex = currIndex;
				if (onChanage != null) {
					onChanage (m_currIndex);
				}
			}
		}

		public void StopAudio(){
			m_isStopped = true;
			m_cacheIsPlay = m_audioSource.isPlaying;
			if (m_audioSource.isPlaying) {
				m_audioSource.Pause ();
			}
		}

		public void ResumeAudio(){
			m_isStopped = false;
			if (m_cacheIsPlay) {
				m_audioSource.Play ();
			}
		}
	}
}
