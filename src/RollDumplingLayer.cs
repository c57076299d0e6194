/*
 * Runs the flour-coating step for four dumplings. Each roll is dragged, and while it hovers over
 * its target every hover call raises a counter on its BaseObject that fades in a flour overlay. At
 * exactly 200 calls the roll is hidden, frozen and tweened to its own slot by the upper plate with
 * a win particle, and the fourth finish calls OnNextStep. The drag, hover and hover-out handlers
 * share one flour particle object that they move between rolls and toggle, and one looping spring
 * sound that hover starts and the others stop.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
namespace JALVETRO
{
	public class RollDumplingLayer:BaseLayer
	{
		public  List<GameObject> m_rolls ;
		public  GameObject m_plate ;
		public  GameObject m_plateUp ;
		public  GameObject m_flourParticle ;
		
		private int		m_eatCount ;
		private int		m_flavorIndex = 0 ;
		private int 	m_finishCount = 0 ;
		
		
		protected override void Start ()
		{
			base.Start ();
			m_flavorIndex = GameDatas.Instance.m_flavorIndex ;
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_fall_down , 1.0f , 0.5f);
			
			m_plate.transform.SetParent ( transform ) ;
			
			foreach (var item in m_rolls)
			{
				item.GetComponent<SpriteDrag> ().OnBeginDragAction  += OnDragBegin ;
				item.GetComponent<SpriteDrag> ().OnEndDragAction  += OnDragEnd ;
				
				item.GetComponent<CollisionSpriteTool> ().m_onHoverCollisions = OnHoverCollisions ;
				item.GetComponent<CollisionSpriteTool> ().m_onHoverOutCollisions = OnHoverOutCollisions ;

				// Image files are numbered from 1, so flavour index 0 loads the file named 1.png.
				// The Flour child uses the same number under folder 2.
				item.GetComponent<DynamicAsset> ().url = JALVETRO.AppConfigs.RootPath + "dumpling/dumpling/1/"+(m_flavorIndex+1)+".png";

				Transform flour = item.transform.Find ("Flour");
				if (flour) {
					flour.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dumpling/dumpling/2/"+(m_flavorIndex+1)+".png";
				}

				item.GetComponent<SpriteDrag>().OnTweenBackAction +=(SpriteDrag go)=>{};

			}


			// Once the plate has finished showing, a move guide points from the plate to a spot 1
			// unit right and 0.5 up.
			m_plate.GetComponent<UIEffect>().OnShowEnd += ()=>{
				GuideManager.Instance.ShowGuideMove (m_plate.transform.position , m_plate.transform.position+new Vector3(1f , 0.5f) );
			};

			
		}
		
		void Update()
		{
		}

		public void OnDragBegin(SpriteDrag dragSprite)
		{
			GameObject go = dragSprite.gameObject ;
			
			
			SortLayerManager sort = go.GetComponent<SortLayerManager>() ;
			if(sort)	
			{
				sort.SetSortLayer("Tool" );
			}


			// The one shared particle object is reparented to whichever roll is being dragged,
			// keeping its local transform values, and then centred on it.
			m_flourParticle.transform.SetParent ( go.transform , false );
			m_flourParticle.transform.localPosition = Vector3.zero;
			m_flourParticle.SetActive ( true );


		}
		
		public void OnDragEnd(SpriteDrag dragSprite)
		{
			GameObject go = dragSprite.gameObject ;
			
			SortLayerManager sort = go.GetComponent<SortLayerManager>() ;
			if(sort)	
			{
				sort.SetSortLayer("Default" );
			}


			// The released roll's body is made static so physics no longer moves it, and
			// BackPosition then returns the sprite to its start.
			go.GetComponent<Rigidbody2D> ().bodyType = RigidbodyType2D.Static;

			dragSprite.BackPosition();

			AudioManager.Instance.StopMusicByPath ( SoundConifgs.Sound_spring ) ;

			m_flourParticle.SetActive ( false );

			// While fewer than four dumplings are finished, the move guide is shown again after
			// every release.
			if (m_finishCount < 4) {
				GuideManager.Instance.ShowGuideMove (m_plate.transform.position , m_plate.transform.position+new Vector3(1f , 0.5f) , true , 5f );
			}

		}
		
		
		void OnHoverCollisions(Collider2D col , SpriteDrag	dragSprite)
		{
			GameObject go = dragSprite.gameObject;
			
			
			SortLayerManager sort = go.GetComponent<SortLayerManager>() ;
			if(sort)	
			{
				sort.SetSortLayer("Default" );
			}
			
			
			BaseObject fillingsBase = go.GetComponent<BaseObject>();
			// Each hover call adds one, so the counter measures how long the roll has been rubbed
			// over the target.
			fillingsBase.flag ++;

			Transform flour =  go.transform.Find ("Flour");
			if (flour) {
				// Alpha rises by 0.03 per call from 0.1: flag 10 gives 0.4, and flag 30 already
				// gives 1.0, so the overlay is fully visible well before the finish at 200.
				flour.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,0.1f+fillingsBase.flag*0.03f);
			}

			AudioManager.Instance.PlayMusic ( SoundConifgs.Sound_spring , 1f , true );

			m_flourParticle.SetActive ( true );

			// Equality means this branch runs only on the call that brings the counter to exactly
			// 200.
			if(fillingsBase.flag==200)
			{
				GuideManager.Instance.RemoveAllGuides();


				if (flour) {
					flour.GetComponent<SpriteRenderer>().DOFade(1f , 0.5f);
				}

				if(sort)	
				{
					// The offset is twice the number finished before this roll (0, 2, 4, 6), which
					// gives each finished roll a different sort index.
					sort.AddSortLayerIndex(m_finishCount * 2 );
				}
				if(sort)	
				{
					sort.SetSortLayer ("Default" );
				}

				m_flourParticle.SetActive ( false );

				go.GetComponent<SpriteRenderer>().enabled = false;
				go.GetComponent<Rigidbody2D> ().bodyType = RigidbodyType2D.Static;

				dragSprite.enabled = false;
				
				// Slots form two rows of two, using integer division. For counts 0 to 3 the
				// offsets are (-0.5, 0.5), (0.7, 0.5), (-1.0, 0.1) and (0.2, 0.1) from the upper
				// plate.
				Vector3 pos = m_plateUp.transform.position + new Vector3 ( -0.5f+1.2f*(m_finishCount%2) - (m_finishCount/2)*0.5f , 0.5f-0.4f*(m_finishCount/2));


				// The sequence waits 0.5 s and plays a sound. It then shrinks the roll to half
				// size over 0.5 s while moving it to its slot in 0.3 s, and finally runs the
				// finish callback.
				Sequence seq = DOTween.Sequence ();
				
				seq.AppendInterval (0.5f);
				seq.AppendCallback (()=>{
					AudioManager.Instance.PlaySoundEffect (SoundConifgs.Loading () , 1.0f , 0f);
				});

				seq.Append (go.transform.DOScale ( Vector3.one*0.5f , 0.5f ))
				.Join ( go.transform.DOMove ( pos , 0.3f ) );


				seq.AppendCallback (()=>{

					GameObject	particle 	= GameObject.Instantiate((Resources.Load(AppConfigs.RootPath+"Prefab/Win"))as GameObject)as GameObject;
					
					particle.transform.SetParent ( transform );
					particle.name = "FinishParticle";
					
					particle.transform.position  = go.transform.position;
					particle.GetComponent<Particle2DSystem>().sortingOrder = 100;
					particle.GetComponent<Particle2DSystem>().Play();

					
					AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_magic_effect , 1.0f , 0f);

					AudioManager.Instance.StopMusicByPath ( SoundConifgs.Sound_spring ) ;

					// The count rises only when the finish animation ends, so the fourth roll
					// calls OnNextStep with 2 only after its particle has started.
					m_finishCount ++;

					if(m_finishCount==4)
					{
						OnNextStep (2f);
					}

				
				});
				// This move is not part of the sequence and starts at once. The roll drifts toward
				// 1 left and 0.5 up from the upper plate for 0.5 s, and then the sequence moves it
				// on to its slot.
				go.transform.DOMove ( m_plateUp.transform.position  + new Vector3 ( -1f , 0.5f ) , 0.5f );



			}
		}
		
		void OnHoverOutCollisions(Collider2D col , SpriteDrag	dragSprite)
		{
			GameObject go = dragSprite.gameObject;

			SortLayerManager sort = go.GetComponent<SortLayerManager>() ;
			if(sort)	
			{
				// Leaving the target while still dragging puts the roll back on the Tool layer and
				// stops the sound and particle that hovering started.
				sort.SetSortLayer("Tool" );
			}


			AudioManager.Instance.StopMusicByPath ( SoundConifgs.Sound_spring ) ;
			m_flourParticle.SetActive ( false );


		}
	}
}
