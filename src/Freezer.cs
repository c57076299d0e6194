/*
 * Simulates a freezer with a sliding door, an on/off switch and timed frost and ice visuals, and
 * reports progress through onDoorState and onFreezeState. The expected order is: the door is
 * opened silently, a door touch calls OnDoorMoveEnd to close it with animation, and a switch press
 * starts DoFreeze, which raises FreezeStart and, after m_freezeDuration, FreezeOk. The owner then
 * calls DoFreezeBad, which raises FreezeBad unless a second switch press raises FreezeStop first,
 * letting the owner pause the tagged tweens through StopFreeze.
 */
using UnityEngine;
using DG.Tweening;
namespace JALVETRO
{
	public class Freezer : MonoBehaviour {
		public enum FreezeState { FreezeStart,FreezeOk,FreezeStop,FreezeBad};
		public GameObject m_door;
		public GameObject m_badIce;
		public GameObject m_glass;
		public GameObject m_glass2;
		public GameObject m_switch;


		/// <summary>
		/// Durations in seconds: the glass fade time, the window after the ding before the alarm,
		/// and the time from the alarm to FreezeBad.
		/// </summary>
		public float m_freezeDuration = 7;
		public float m_freezeOKDuration = 4;
		public float m_freezeBadDuration = 5;
		public delegate void VoidDelegate(FreezeState state);
		public VoidDelegate onFreezeState;
		public delegate void VoidDelegateDoor(bool open);
		public VoidDelegateDoor onDoorState;
		bool m_doorOpen;
		bool m_switchOn;
		/// <summary>
		/// True while a door tween runs, and OnDoorMoveEnd ignores touches during that time.
		/// </summary>
		bool m_doorIsAnimaion=false;
		// Use this for initialization
		void Start () {
			SetSwitchEnable (false);
		}
		
		// Update is called once per frame
		void Update () {

		}

		/// <summary>
		/// Moves the door 3 units along local Y, up to open and down to close, relative to where it
		/// is, so calls must alternate to keep the door in two positions. Only the animated path
		/// plays sounds and raises onDoorState, which happens after the 0.5 s tween.
		/// </summary>
		public void OpenDoor(bool open = true,bool animation = false) {
			m_doorOpen = open;
			float dis = 3f;
			if (open) {
				if (animation) {
					AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_open_close_door,1,0);
					AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_good_job,1,0.5f);
					m_doorIsAnimaion = true;
					Sequence seq = DOTween.Sequence ();
					seq.Append (m_door.transform.DOLocalMoveY (m_door.transform.localPosition.y+dis, 0.5f));
					seq.AppendCallback (delegate {
						if (onDoorState != null) {
							onDoorState (m_doorOpen);
						}
					m_doorIsAnimaion = false;
					});
				} else {
					m_door.transform.localPosition += new Vector3 (0, dis);
				}
			} else {
				if (animation) {
					AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_open_close_door,1,0);
					AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_good_job,1,0.5f);
					m_doorIsAnimaion = true;
					Sequence seq = DOTween.Sequence ();
					seq.Append (m_door.transform.DOLocalMoveY (m_door.transform.localPosition.y-dis, 0.5f));
					seq.AppendCallback (delegate {
						if (onDoorState != null) {
							onDoorState (m_doorOpen);
						}
						m_doorIsAnimaion = false;
					});
				} else {
					m_door.transform.localPosition -= new Vector3 (0,dis);
				}
			}
		}

		public void SetSwitchEnable(bool enable = true) {
			Debug.Log("==========SetSwitchEnable======"+enable);
			m_switch.GetComponent<SpriteTouchEvent> ().enabled = enable;
			m_switch.GetComponent<BoxCollider2D> ().enabled = enable;
		}

		public void SetDoorEnable(bool enable = true) {
			m_door.GetComponent<SpriteTouchEvent> ().enabled = enable;
			m_door.GetComponent<BoxCollider2D> ().enabled = enable;
		}


		public void OnSwitchClick()
		{
			Debug.Log("==========OnSwitchClick======");
			SetSwitchEnable (false);
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_press_keyboard,1,0);
			// The switch toggles: the first press starts freezing and the second raises
			// FreezeStop. The switch is locked on every press, and the owner unlocks it.
			m_switchOn = !m_switchOn;
			if (m_switchOn) {
				m_switch.GetComponent<DynamicAsset> ().url = "tool/freezer/ice_off.png";
				DoFreeze ();
			} else {
				if(onFreezeState!=null) {
					onFreezeState(FreezeState.FreezeStop);
				}
				m_switch.GetComponent<DynamicAsset> ().url = "tool/freezer/ice_on.png";
			}
		}

		public void OnDoorMoveEnd()
		{
			Debug.Log("==========OnDoorMoveEnd======");
			if (!m_doorIsAnimaion) {
				SetDoorEnable(false);
				OpenDoor (false,true);
			}
		}

		public void DoFreeze()
		{
			Debug.Log("==============onStartFreeze===");
			AudioManager.Instance.PlayMusic (SoundConifgs.Sound_freezer_running,1,true);
			if (onFreezeState != null) {
				onFreezeState(FreezeState.FreezeStart);
			}
			Sequence seq = DOTween.Sequence ();
			// Glass alpha fades to 1 over m_freezeDuration, then the ding plays and FreezeOk is
			// raised.
			seq.Append (m_glass.GetComponent<SpriteRenderer> ().DOFade (1, m_freezeDuration));
			seq.AppendCallback (delegate {
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_ding,1,0);
				if(onFreezeState!=null) {
					onFreezeState(FreezeState.FreezeOk);
				}
			});
		}


		public void DoFreezeBad()
		{
			Debug.Log("==============DoFreezeBad===");
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_ice_craking,m_freezeOKDuration,0);

			// With defaults OK=4 and Bad=5: glass2 fades from 0 to 1 over 9 s; bad ice starts at 4
			// s and fades over 5 s; the alarm starts at 4 s; at 9 s FreezeBad is raised and both
			// loops stop. The string ids let StopFreeze pause these tweens.
			Color color = Color.white;
			color.a = 0;
			m_glass2.GetComponent<SpriteRenderer> ().color = color;
			m_badIce.GetComponent<SpriteRenderer> ().color = color;

			m_glass2.GetComponent<SpriteRenderer> ().DOFade (1, m_freezeBadDuration+m_freezeOKDuration).SetId("glass2").SetEase(Ease.Linear);
			m_badIce.GetComponent<SpriteRenderer> ().DOFade (1, m_freezeBadDuration).SetDelay(m_freezeOKDuration).SetId("m_badIce").SetEase(Ease.Linear);
			Sequence seq = DOTween.Sequence ().SetId("FreezeBad");
			seq.PrependInterval (m_freezeOKDuration);
			seq.AppendCallback (delegate {
				AudioManager.Instance.PlayMusic (SoundConifgs.Sound_alarm_warning,1,true);
			});
			seq.AppendInterval(m_freezeBadDuration);
			seq.AppendCallback (delegate {
				if(onFreezeState!=null) {
					onFreezeState(FreezeState.FreezeBad);
				}	
				AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_alarm_warning);
				AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_freezer_running);
			});

			
		}

		/// <summary>
		/// Pauses rather than kills the tweens, so the frost and ice stay as they are at the moment
		/// of the stop.
		/// </summary>
		public void StopFreeze()
		{
			AudioManager.Instance.StopSoundEffect (SoundConifgs.Sound_ice_craking);
			AudioManager.Instance.StopMusicByPath (SoundConifgs.Sound_freezer_running);
			AudioManager.Instance.StopMusicByPath (SoundConifgs.Sound_alarm_warning);
			DOTween.Pause ("glass2");
			DOTween.Pause ("m_badIce");
			DOTween.Pause ("FreezeBad");

		}

		/// <summary>
		/// Hides all three sprites (white at alpha 0), turns the switch off and locks it, and
		/// restores its icon. The door position is left alone.
		/// </summary>
		public void Reset()
		{
			Color color = Color.white;
			color.a = 0;
			m_glass.GetComponent<SpriteRenderer> ().color = color;
			m_glass2.GetComponent<SpriteRenderer> ().color = color;
			m_badIce.GetComponent<SpriteRenderer> ().color = color;
			m_switchOn = false;
			SetSwitchEnable (false);
			m_doorOpen = false;
			m_doorIsAnimaion = false;
			m_switch.GetComponent<DynamicAsset> ().url = "tool/freezer/ice_on.png";
		}
	}
}
