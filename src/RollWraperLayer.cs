/*
 * Runs the wrapper-rolling step with one rolling pin and four dough pieces. The first hover of the
 * pin only zooms the layer and background in and points the pin's collision container at the
 * wrapper. After that, every hover call counts a move and starts a looping squash tween tagged
 * "dough" along with a rolling sound. Every 100 moves the wrapper image advances through three
 * rolled stages. After the third stage ShowDough returns the finished piece and brings in the next
 * one. After the fourth piece the pin disappears, the view zooms back and OnNextStep is called.
 * Drag end and hover-out stop the loop by killing that id and stop the sound.
 */
using UnityEngine;


using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace JALVETRO
{
	public class RollWraperLayer:BaseLayer
	{
		public GameObject	m_bg ;
		public GameObject	m_board ;
		public GameObject	m_dough ;
		public GameObject	m_wrapper ;
		public GameObject	m_tool ;

		
		GameObject	m_curDough ;

		private int 	m_flavorIndex ;
		private	int		m_moveCount ;
		private	int		m_finishCount ;
		
		private int		m_rollCount ;

		/// <summary>
		/// True while the looping squash tween and rolling sound are running, so repeated hover
		/// calls do not start a second loop.
		/// </summary>
		private	bool	m_isRoll ;
		/// <summary>
		/// False until the first hover, which is used for the zoom-in setup rather than counted as
		/// a move.
		/// </summary>
		private bool	m_ready ;
		
		protected override void Start ()
		{
			base.Start ();
			
			
			m_flavorIndex = GameDatas.Instance.m_flavorIndex ;


			m_board.transform.SetParent (transform);
			m_dough.transform.SetParent(transform);
			


			m_tool.GetComponent<SpriteDrag> ().OnBeginDragAction  += OnDragBegin ;
			m_tool.GetComponent<SpriteDrag> ().OnEndDragAction  += OnDragEnd ;
			
			m_tool.GetComponent<CollisionSpriteTool> ().DragActionTriggerEvent = OnDragActionTrigger;

			m_tool.GetComponent<CollisionSpriteTool> ().m_onHoverCollisions = OnHoverCollisions ;
			m_tool.GetComponent<CollisionSpriteTool> ().m_onHoverOutCollisions = OnHoverOutCollisions ;

			// The first dough (index 0) is brought onto the wrapper, the guide is shown and the
			// pin becomes draggable only after the pin's show effect ends.
			m_tool.GetComponent<UIEffect>().OnShowEnd += ()=>{
				ShowDough ( 0 );
				GuideManager.Instance.ShowGuideMove ( m_tool.transform.position , m_board.transform.position );
				m_tool.GetComponent<SpriteDrag>().enabled = true;
			};

			AudioManager.Instance.PlaySoundEffect ( SoundConifgs.Sound_rolling_pin_fall , 1f ,0f );




		}
		
		void Update()
		{
		}
		

		void OnDragBegin(SpriteDrag dragSprite)
		{
			GameObject go = dragSprite.gameObject ;

			


			SortLayerManager sort = go.GetComponent<SortLayerManager>() ;
			if(sort)	
			{
				sort.SetSortLayer("Tool" );
			}

		}
		
		void OnDragEnd(SpriteDrag dragSprite)
		{

			m_isRoll = false;
			// Kills every tween with id "dough", which is the looping squash sequence. Clearing
			// m_isRoll lets the next hover restart it.
			DOTween.Kill ("dough");

			AudioManager.Instance.StopMusicByPath ( SoundConifgs.Sound_rolling_pin ) ;
		}
		
		void OnDragActionTrigger ( SpriteDrag	dragSprite , CollisionSpriteTool tool )
		{

		}
		
		void OnHoverCollisions(Collider2D col , SpriteDrag	dragSprite)
		{
			GameObject go = dragSprite.gameObject;
			

			if(!m_ready)
			{
				m_ready = true;
				GuideManager.Instance.RemoveAllGuides();

				Sequence seq = DOTween.Sequence ();

				// The layer and background grow to 1.3 times their size and rise 1 unit together
				// over one second. The fourth-finish branch below reverses both with scale 1 and a
				// relative move of -1.
				seq.Append (transform.DOScale ( Vector3.one*1.3f , 1f ));
				seq.Join (transform.DOMoveY ( 1f , 1f ).SetRelative());

				seq.Join (m_bg.transform.DOScale ( Vector3.one*1.3f , 1f ));
				seq.Join (m_bg.transform.DOMoveY ( 1f , 1f ).SetRelative());




				dragSprite.enabled = true;
				dragSprite.canDrag = true;

				CollisionSpriteTool tool = go.GetComponent<CollisionSpriteTool> ();
				tool.isMove = true;
				tool.collidersContainer = m_wrapper.transform;
				tool.updateContainer();
				

				// Returning here keeps this first contact from counting as a move.
				return;
			}


			

			m_moveCount ++;

			if (!m_isRoll) {
				m_isRoll = true;


				Sequence seq = DOTween.Sequence ();
				// The wrapper is squashed to 90% height and then to 90% width, 0.3 s each, looping
				// forever (-1) until it is killed by its id.
				seq.Append (m_wrapper.transform.DOScale ( new Vector3 ( 1f , 0.9f , 1f ) , 0.3f ));
				seq.Append (m_wrapper.transform.DOScale ( new Vector3 ( 0.9f , 1f , 1f ) , 0.3f ));
				seq.SetLoops ( -1 );

				seq.SetId ("dough");


				AudioManager.Instance.PlayMusic ( SoundConifgs.Sound_rolling_pin , 1f , true );
			}



			// Every 100 hover calls make one stage. For example, after 300 calls m_rollCount has
			// gone 1, 2, 3, and the wrapper has shown the wrapper/1, wrapper/2 and wrapper/3
			// images for this flavour.
			if (m_moveCount % 100 == 0) {
				m_moveCount = 0;

				m_rollCount ++;


				m_wrapper.GetComponent<DynamicAsset>().url = AppConfigs.RootPath+"dumpling/dough/wrapper/"+m_rollCount+"/"+(m_flavorIndex+1)+".png";

				// Three stages finish one piece: the stage count resets, the finished count rises
				// and ShowDough animates this piece out and the next one in.
				if (m_rollCount == 3) {
					m_rollCount = 0;

					m_finishCount ++;

					ShowDough (m_finishCount);

							


					m_isRoll = false;
					DOTween.Kill ("dough");
					AudioManager.Instance.StopMusicByPath ( SoundConifgs.Sound_rolling_pin ) ;


					// At four pieces the pin is disabled and faded out, and after 0.6 s the zoom
					// is undone.
					if (m_finishCount == 4) {
						
						AudioManager.Instance.PlaySoundEffect ( SoundConifgs.Sound_ding );
						AudioManager.Instance.PlaySoundEffect ( SoundConifgs.Vo_beautiful , 1f , 0.5f );

						dragSprite.enabled = false;
						dragSprite.gameObject.GetComponent<UIEffect>().disAppear ( true );

						Sequence seq = DOTween.Sequence ();
						seq.AppendInterval (0.6f);
						seq.Append (transform.DOScale ( Vector3.one*1f , 1f ));
						seq.Join (transform.DOMoveY ( -1f , 1f ).SetRelative());

						seq.Join (m_bg.transform.DOScale ( Vector3.one*1f , 1f ));
						seq.Join (m_bg.transform.DOMoveY ( -1f , 1f ).SetRelative());


						OnNextStep ( 2f, -1);
					}
					else
					{
						dragSprite.enabled = false;
						// Otherwise the pin is disabled while it slides to 0.5 below the wrapper,
						// and it is enabled again when it arrives.
						go.transform.DOMove ( m_wrapper.transform.position + new Vector3 ( 0f , -0.5f ) , 0.5f ).OnComplete (()=>{
							dragSprite.enabled = true;
						});
					}


				}
			}
			
		}
		
		void OnHoverOutCollisions(Collider2D col , SpriteDrag	dragSprite)
		{
			GameObject go = dragSprite.gameObject;
			
			m_isRoll = false;
			DOTween.Kill ("dough");
			AudioManager.Instance.StopMusicByPath ( SoundConifgs.Sound_rolling_pin ) ;

		
		}


		/// <summary>
		/// If a piece is current, it is placed on the wrapper, shown in the wrapper's place and
		/// slid back to its home spot, where a star particle plays. The particle is reused from the
		/// board if one exists and otherwise created from the Win prefab. For index 0 to 3, the
		/// next piece is then slid onto the wrapper, hidden and swapped for the wrapper showing the
		/// cut-dough image. Its own image is switched to the rolled stage 3, so it looks finished
		/// when it later returns.
		/// </summary>
		void ShowDough( int index)
		{
			if (m_curDough) {
				GameObject go = m_curDough ;
				Vector3 pos = go.transform.position;
				go.transform.position = m_wrapper.transform.position;
				go.SetActive ( true );
				m_wrapper.SetActive ( false );
				go.transform.DOMove( pos , 0.5f ).OnComplete (() => {

					GameObject	particle ;
					if(m_board.transform.Find ("StarParticle")){
						particle = m_board.transform.Find ("StarParticle").gameObject ;
					}else{
						particle 	= GameObject.Instantiate((Resources.Load(AppConfigs.RootPath+"Prefab/Win"))as GameObject)as GameObject;
						particle.name = "StarParticle";
					}

					particle.transform.SetParent ( m_board.transform , false );
					particle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";

					particle.transform.position  = pos;

					particle.GetComponent<Particle2DSystem>().Play();

					
					AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_magic_effect , 1.0f , 0f);
				
				});

			}



			// Index 4, reached after the fourth piece, only plays the return animation, and no
			// fifth piece is fetched.
			if (index > 3) {
				return;
			}

			m_curDough = m_dough.GetComponent<Dough> ().GetDough (index);
			
			// The piece's home position is kept so it can be put back there after it is hidden on
			// the wrapper.
			Vector3 pos2 = m_curDough.transform.position;
			m_curDough.transform.DOMove (m_wrapper.transform.position , 0.5f).OnComplete (()=>{
				m_curDough.SetActive (false);
				m_wrapper.SetActive(true);

				m_curDough.transform.position = pos2;
				m_curDough.GetComponent<DynamicAsset> ().url = AppConfigs.RootPath+"dumpling/dough/wrapper/3/"+(m_flavorIndex+1)+".png";

				m_wrapper.GetComponent<DynamicAsset> ().url = AppConfigs.RootPath+"dumpling/dough/cut/"+(m_flavorIndex+1)+".png";
	


			});


		}
	}
}
