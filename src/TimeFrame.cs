/*
 * A dial the player winds by rubbing over the colliders under m_time. ShowFrame(true) slides the
 * frame to the centre and then subscribes to the touch manager's first-touch move and end events.
 * Each move over a collider turns the pointer 3 degrees from m_timeRotate toward
 * m_timeTargetRotate. Lifting the finger calls FinishRound, which, once the target is reached,
 * unsubscribes, slides the frame back and invokes onFrameOK. m_frameIsAnimate makes ShowFrame
 * ignore calls while a slide is running.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALVETRO
{
	public class TimeFrame : MonoBehaviour
	{
		public GameObject m_time;
		public GameObject m_timePoint;
		public delegate void VoidDelegate();
		public VoidDelegate onFrameOK;
		/// <summary>
		/// Start and target pointer angles in degrees. With 100 and -32 the span is 132 degrees,
		/// which takes 44 moves of 3 degrees to finish.
		/// </summary>
		public float m_timeRotate = 100;
		public float m_timeTargetRotate = -32;
		Vector2 m_framePos;
		Vector2 m_frameScale;
		Collider2D[] m_timeColliders;
		/// <summary>
		/// Degrees wound so far, subtracted from m_timeRotate to give the pointer angle.
		/// </summary>
		int m_timeCount = 0;
		bool m_timeReady = false;

		void Start()
		{
			m_timePoint.transform.localRotation = Quaternion.Euler(0, 0, m_timeRotate);
			// Saves the frame's starting pose so ShowFrame(false) can return it there.
			m_framePos = gameObject.transform.localPosition;
			m_frameScale = gameObject.transform.localScale;
			m_timeColliders = m_time.GetComponentsInChildren<Collider2D>();

		}
		void Update()
		{

		}

		void OnDestroy()
		{
			// The touch manager outlives the scene, so a frame left before its round ends lets go here.
			SetFrameTouchEnable(false);
		}
		void OnTouchMoved(TouchEventArgs args)
		{
			int offset = 3;
			// Once the target is reached, further moves are ignored and the pointer stays at the
			// target.
			if (m_timeRotate - m_timeCount > m_timeTargetRotate)
			{
				foreach (Collider2D collider in m_timeColliders)
				{
					// Only the first collider that contains the touch counts, so overlapping
					// colliders still add just 3 degrees per move.
					if (collider.bounds.Contains(args.touchedPos))
					{
						m_timeCount += offset;
						if (m_timeRotate - m_timeCount <= m_timeTargetRotate)
						{
							m_timeReady = true;
							AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_clock_wind_up);
							AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great, 1.0f, 0.3f, true);

							GuideManager.Instance.RemoveGuideArrow(0, GuideManager.Direction.right);
							AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ding, 1.0f, 0, true);
						}
						else
						{
							// The wind-up loop plays while the dial is short of its target; OnTouchEnd
							// stops it.
							AudioManager.Instance.PlayMusic(SoundConifgs.Sound_clock_wind_up, 1.0f, true, false, true);
						}
						m_timePoint.transform.localRotation = Quaternion.Euler(0, 0, m_timeRotate - m_timeCount);

						break;
					}
				}
			}
		}
		/// <summary>
		/// Any touch end stops the wind-up sound. Before the target is reached, the dial stays
		/// where it is and touch stays subscribed, so winding can continue.
		/// </summary>
		public void OnTouchEnd(TouchEventArgs args)
		{
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_clock_wind_up);
			FinishRound();
		}
		/// <summary>
		/// Enabling also switches the touch manager on; disabling only removes the two handlers.
		/// </summary>
		public void SetFrameTouchEnable(bool enable)
		{
			if (enable)
			{
				TouchManager.Instance.enabled = true;
				TouchManager.Instance.onFirstTouchMoved += OnTouchMoved;
				TouchManager.Instance.onFirstTouchEnded += OnTouchEnd;
			}
			else
			{
				TouchManager.Instance.onFirstTouchMoved -= OnTouchMoved;
				TouchManager.Instance.onFirstTouchEnded -= OnTouchEnd;
			}
		}
		bool m_frameIsAnimate = false;
		/// <summary>
		/// Showing puts the frame on the Make layers, waits 1 s, then moves it to the world origin
		/// at scale 1 over 1 s before adding the arrow guide and touch input. Hiding reverses the
		/// move and then drops the frame to MakeBack with its renderer off.
		/// </summary>
		public void ShowFrame(bool show = true)
		{
			if (m_frameIsAnimate)
				return;
			
			Debug.Log("=========showFrame========0");
			if (show)
			{
				m_frameIsAnimate = true;
				gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Make";
				m_time.GetComponent<SpriteRenderer>().sortingLayerName = "MakeFront";
				foreach (Transform t in m_time.transform)
				{
					t.GetComponent<SpriteRenderer>().sortingLayerName = "MakeFront";
				}
				Sequence frameSeq = DOTween.Sequence();
				gameObject.GetComponent<SpriteRenderer>().enabled = true;
				frameSeq.Append(gameObject.transform.DOMove(new Vector2(0, 0), 1f));
				frameSeq.Join(gameObject.transform.DOScale(new Vector3(1, 1, 1), 1));
				frameSeq.AppendCallback(() => {
					GuideManager.Instance.ShowGuideArrow(m_time.transform.position + new Vector3(0, 1f), GuideManager.Direction.right, false);
					SetFrameTouchEnable(true);
					m_frameIsAnimate = false;
				});
				// PrependInterval adds the 1 s delay before the move, even though it is called
				// last.
				frameSeq.PrependInterval(1f);
			}
			else
			{
				m_frameIsAnimate = true;
				Sequence frameSeq = DOTween.Sequence();

				frameSeq.Append(gameObject.transform.DOLocalMove(m_framePos, 1f));
				frameSeq.Join(gameObject.transform.DOScale(m_frameScale, 1));
				frameSeq.AppendCallback(() => {
					gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "MakeBack";
					m_time.GetComponent<SpriteRenderer>().sortingLayerName = "MakeBack";
					foreach (Transform t in m_time.transform)
					{
						t.GetComponent<SpriteRenderer>().sortingLayerName = "MakeBack";
					}
					gameObject.GetComponent<SpriteRenderer>().enabled = false;
					m_frameIsAnimate = false;
				});
			}
		}
		/// <summary>
		/// Turns the pointer back to its starting angle over dt seconds.
		/// </summary>
		public void DoBakeAnimation(float dt)
		{
			Sequence seq = DOTween.Sequence();
			seq.Append(m_timePoint.transform.DOLocalRotate(new Vector3(0, 0, m_timeRotate), dt));
		}
		/// <summary>
		/// Does nothing until the target has been reached. After that it releases touch, hides the
		/// frame and reports completion.
		/// </summary>
		void FinishRound()
		{
			if (m_timeReady)
			{
				SetFrameTouchEnable(false);
				AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_clock_wind_up);
				ShowFrame(false);
				if (onFrameOK != null)
				{
					onFrameOK();
				}
			}
		}
	}
}
