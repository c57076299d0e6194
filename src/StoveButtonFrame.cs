/*
 * Drives a stove dial that the player winds by dragging over it. ShowFrame(true) slides and scales
 * the frame into view, shows two guide images and subscribes to the shared TouchManager's
 * first-touch move and end events. Each move that lands inside one of the button's child colliders
 * turns the pointer 3 degrees from its start angle toward the target. Once the target is reached,
 * the next touch end hides the frame, unsubscribes, resets the count and invokes onFrameOK.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

using UnityEngine.UI;

namespace JALVETRO
{	
	public class StoveButtonFrame : MonoBehaviour
	{
		public delegate void VoidDelegate();
		
		public VoidDelegate onFrameOK;
		public GameObject m_root;
		public GameObject m_button;
		public GameObject m_buttonPoint;
		/// <summary>
		/// These are the start and target angles in degrees. With the defaults the pointer must
		/// turn 132 degrees, which is 44 counted moves of 3.
		/// </summary>
		public float m_buttonRotate = 100f;
		public float m_buttonTargetRotate = -32f;

		private Vector2 m_framePos  ;
		private Vector2 m_frameScale  ;
		
		private Collider2D[] m_buttonColliders;
		/// <summary>
		/// Degrees turned so far, subtracted from the start angle to get the pointer's current
		/// angle.
		/// </summary>
		private int m_buttonCount = 0;		

		private bool m_buttonReady = false;
		private bool m_frameIsAnimate = false;

		void Start()
		{
			m_buttonPoint.transform.localRotation = Quaternion.Euler (0f , 0f , m_buttonRotate);
			
			// The frame's resting position and scale are stored before any animation so that
			// ShowFrame(false) can tween back to them.
			m_framePos  = m_root.transform.localPosition ;
			m_frameScale  = m_root.transform.localScale ;
			
			m_buttonColliders = m_button.GetComponentsInChildren<Collider2D>();


			// Preloads the two guide images that ShowFrame displays.
			GuideManager.Instance.LoadTexute( AppConfigs.RootPath +"tool/stove/up" );
			GuideManager.Instance.LoadTexute( AppConfigs.RootPath +"tool/stove/down" );




		}

		void Update ()
		{
		}

		void OnDestroy ()
		{
			// The touch manager outlives the scene, so a frame left before its round ends lets go here.
			SetFrameTouchEnable (false);
		}
		
		void OnTouchMoved (TouchEventArgs args)
		{
			int count = 3;
			// Winding happens only while the angle is still above the target, so moves after that
			// are ignored.
			if (m_buttonRotate - m_buttonCount > m_buttonTargetRotate)
			{
				foreach (Collider2D B in m_buttonColliders) 
				{
					if (B.bounds.Contains ((Vector3)args.touchedPos)) 
					{
						m_buttonCount += count;	

						// With the defaults, the 44th counted move gives 100 - 132 = -32 and marks
						// the dial ready. Earlier moves keep the looping wind-up sound playing.
						if( m_buttonRotate - m_buttonCount <= m_buttonTargetRotate )
						{
							m_buttonReady = true;
							AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_clock_wind_up);
							AudioManager.Instance.PlaySoundEffect ( SoundConifgs.Vo_great , 1f , 0.3f );

							GuideManager.Instance.RemoveAllGuides();

							AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_ding , 1.0f , 0f);

						}
						else
						{
							AudioManager.Instance.PlayMusic ( SoundConifgs.Sound_clock_wind_up,1f,true );
						}

						m_buttonPoint.transform.localRotation = Quaternion.Euler (0f , 0f , m_buttonRotate - m_buttonCount);	

						
						// Stopping at the first collider hit means one move never adds more than 3
						// degrees.
						break;
					}
				}
				
			}			
		}
		
		public void OnTouchEnd (TouchEventArgs args)
		{
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_clock_wind_up);
			
			// Lifting the finger before the target leaves the count unchanged, so the next drag
			// carries on from the same angle.
			FinishRound ();		
		}
		
		public void SetFrameTouchEnable (bool enable)
		{
			if (enable){
				TouchManager.Instance.enabled = true;
				// Removal with a newly built delegate works because delegates with the same target
				// and method compare equal.
				TouchManager.Instance.onFirstTouchMoved += new TouchEventHandler (this.OnTouchMoved);							
				TouchManager.Instance.onFirstTouchEnded += new TouchEventHandler (this.OnTouchEnd);						
			}else{
				TouchManager.Instance.onFirstTouchMoved -= new TouchEventHandler (this.OnTouchMoved);							
				TouchManager.Instance.onFirstTouchEnded -= new TouchEventHandler (this.OnTouchEnd);				
			}	
		}
		
		public void ShowFrame ( bool show = true)
		{
			// Calls are ignored while a show or hide tween runs, and each sequence's final
			// callback clears the flag.
			if (m_frameIsAnimate) {
				return ;
			}
			
			Debug.Log("=========showFrame========0");
			if( show ){
				m_frameIsAnimate = true;
				Sequence temp = DG.Tweening.DOTween.Sequence ();
				this.gameObject.GetComponent<Image>().enabled = true; 
				// The frame moves to world origin at full scale over 1 s. The prepended 1 s
				// interval delays everything, so the guides and touch input start about 2 s after
				// the call.
				temp.Append (m_root.transform.DOMove (  new Vector3 ( 0,0,0) , 1f ));
				temp.Join (m_root.transform.DOScale (  new Vector3 ( 1,1,1) , 1f ));
				temp.AppendCallback (() => {

					GuideManager.Instance.ShowGuideDisplay ( AppConfigs.RootPath +"tool/stove/up" , m_root.transform.position+new Vector3 (-1f , 1f) );
					GuideManager.Instance.ShowGuideDisplay ( AppConfigs.RootPath +"tool/stove/down" , m_root.transform.position+new Vector3 (1f , -1f) );

					SetFrameTouchEnable (true);
					m_frameIsAnimate = false;
				});
				temp.PrependInterval(1f);
			}else{
				m_frameIsAnimate = true;
				Sequence temp = DG.Tweening.DOTween.Sequence ();
				temp.Append (m_root.transform.DOLocalMove ((Vector3)m_framePos , 1f));
				temp.Join (m_root.transform.DOScale ( (Vector3)m_frameScale , 1f ));				
				temp.AppendCallback (() => {
					// Hiding ends by deactivating this whole object.
					this.gameObject.SetActive(false);
					m_frameIsAnimate = false;

				});

				
			}
			
		}



		public void DoBakeAnimation ( float dt )
		{
			Sequence seq = DOTween.Sequence ();
			
			// Turns the pointer back to its start angle over dt seconds.
			seq.Append ( m_buttonPoint.transform.DOLocalRotate ( new Vector3( 0 ,0 , m_buttonRotate ), dt , RotateMode.Fast ) ) ;
			

			
		}
		
		private void FinishRound ()
		{
			// Nothing happens unless the target angle was reached, so an early lift keeps the
			// frame open.
			if(m_buttonReady)
			{
				m_buttonReady = false;
				m_buttonCount = 0;
				SetFrameTouchEnable (false);
				AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_clock_wind_up);
				ShowFrame ( false);
				
				if (onFrameOK != null)
				{
					onFrameOK.Invoke ();
				}
			}

			
		}
	}
}
