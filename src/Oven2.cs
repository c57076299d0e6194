/*
 * Oven with a sliding door and a frame component. It relays the frame's onFrameOK, reports the end
 * of door moves, and signals when a timed bake ends. Touch starts locked. OnOvenClick locks it
 * again and toggles the door, and the owner unlocks it through SetOvenTouchEnable.
 */
using UnityEngine;
using DG.Tweening;
namespace JALVETRO
{
	public class Oven2 : MonoBehaviour {
		public GameObject m_body;
		public GameObject m_door;
		public GameObject m_frame;
		public delegate void VoidDelegate();
		public VoidDelegate onFrameOK;
		public VoidDelegate onBakeOK;
		public delegate void VoidDelegateDoor(bool open);
		public VoidDelegateDoor onDoorState;

		bool m_doorOpen;
		// Use this for initialization
		void Start () {
			m_frame.GetComponent<OvenFrame2> ().onFrameOK = delegate () {
				if(onFrameOK != null) {
					onFrameOK ();
				}
			};
			SetOvenTouchEnable(false);

		}
		
		// Update is called once per frame
		void Update () {

		}

		public void ShowFrame(bool show=true) {
			m_frame.GetComponent<OvenFrame2> ().ShowFrame (show);
		}

		/// <summary>
		/// Slides the door 5 world units along X relative to its position: -5 to open and +5 to
		/// close. onDoorState gets the requested state after 0.5 s.
		/// </summary>
		public void OpenDoor(bool open = true){
			m_doorOpen = open;
			Debug.Log ("======set door state ==="+open);
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_open_close_door,1,0);
			float dis = 5;
			if (open) {
				dis = -dis;
			}
			m_door.transform.DOMoveX(dis,0.5f).SetRelative().OnComplete(delegate {
				if(onDoorState != null) {
					onDoorState(open);
				}
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_great,1,0);
				});

		}

		/// <summary>
		/// Plays a looping sound and the frame animation for dt seconds, then stops the sound,
		/// plays a ding and raises onBakeOK.
		/// </summary>
		public void DoBake(float dt)
		{
			AudioManager.Instance.PlayMusic (SoundConifgs.Sound_freezer_running, 1f, true);
			m_frame.GetComponent<OvenFrame2> ().DoBakeAnimation (dt);
			Sequence seq = DOTween.Sequence ();
			seq.AppendInterval (dt);
			seq.AppendCallback (delegate {
				AudioManager.Instance.StopMusicByPath (SoundConifgs.Sound_freezer_running);
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_ding,1,0);
				if(onBakeOK != null) {
					onBakeOK();
				}
			});
		}

		public void OnOvenClick()
		{
			SetOvenTouchEnable(false);
			OpenDoor (!m_doorOpen);
		}

		public void SetOvenTouchEnable(bool enable = true) {
			// Acts on the first SpriteTouchEvent found on this object or its children.
			this.gameObject.GetComponentInChildren<SpriteTouchEvent> ().enabled = enable;
		}
	}
}
