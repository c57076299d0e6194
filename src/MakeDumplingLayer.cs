/*
 * Runs the wrapping step for four dumplings. The player drags a stuffing item from the scroll view
 * onto the wrapper. OnItemDragActionTrigger records the flavor in that dumpling's slot and
 * enlarges the wrapper to the center. Each tap then advances the wrapper image through four
 * stages. The fourth tap returns the wrapper to the board, increments m_finishCount, and calls
 * ShowDough for the next dough piece. After four finishes the layer moves to step 2, and before
 * that the scroll view reopens for the next choice.
 */
using UnityEngine;
using DG.Tweening;

namespace JALVETRO
{
	public class MakeDumplingLayer : BaseLayer
	{
		public GameObject m_grayTrans;
		public GameObject m_board;
		public GameObject m_dough;
		public GameObject m_wrapper;
		public GameObject m_stuffing;
		public GameObject m_scrollView;
		public Material m_stuffingMask;
		public Material m_SpriteDefault;
		public GameObject m_starParticle;
		
		GameObject m_curDough;
		int m_flavorIndex;
		int m_curFlavor;
		Vector3 m_wrapperOrigPos;
		int m_rollCount;
		int m_finishCount;

		protected override void Start()
		{
			base.Start();
			m_flavorIndex = GameDatas.Instance.m_flavorIndex;
			m_wrapperOrigPos = m_wrapper.transform.position;
			m_board.transform.SetParent(transform);
			m_dough.transform.SetParent(transform);
			m_curFlavor = GameDatas.Instance.m_flavorIndex;
			m_scrollView.GetComponent<ContainerDragScrollView>().onDragActionTriggerEvent += OnItemDragActionTrigger;
			m_scrollView.SetActive(true);
			m_wrapper.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dumpling/stuffing/0/" + (m_flavorIndex + 1).ToString() + ".png";
			m_scrollView.GetComponent<UIEffect>().OnShowEnd += () => {
				ShowDough(0);
			};
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight);
		}

		void Update()
		{
		}

		/// <summary>
		/// Sends the previous dough piece back from the wrapper spot to its place, then moves piece
		/// index onto the wrapper. When it arrives, the piece is hidden behind the wrapper and its
		/// image is set to the wrapped look. Indexes above 3 only return the last piece.
		/// </summary>
		void ShowDough(int index)
		{
			if (m_curDough != null)
			{
				GameObject preDough = m_curDough;
				Vector3 pos = preDough.transform.position;
				preDough.transform.position = m_wrapper.transform.position;
				preDough.SetActive(true);
				m_wrapper.SetActive(false);
				preDough.transform.DOMove(pos, 0.5f).OnComplete(()=>{
				});
			}
			if (index > 3)
			{
				return;
			}
			m_curDough = m_dough.GetComponent<Dough>().GetDough(index);
			Vector3 pos2 = m_curDough.transform.position;
			m_curDough.transform.DOMove(m_wrapper.transform.position, 0.5f).OnComplete(()=>{
				m_curDough.SetActive(false);
				m_wrapper.SetActive(true);
				m_curDough.transform.position = pos2;
				m_curDough.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dumpling/stuffing/4/" + (m_flavorIndex + 1).ToString() + ".png";
			});
		}

		void OnItemDragActionTrigger(GameObject go, Collider2D col)
		{
			int type = go.GetComponent<BaseObject>().tag;
			m_curFlavor = type;
			m_scrollView.SetActive(false);
			// Stores the chosen flavor in the slot of the dumpling being made, 0 to 3.
			GameDatas.Instance.m_flavorsIndex[m_finishCount] = m_curFlavor;
			go.SetActive(false);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_sauce);
			m_stuffing.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dumpling/stuffing/" + (m_curFlavor + 1).ToString() + ".png";
			m_stuffing.SetActive(true);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.AuHa_Good());
			m_wrapper.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
			m_stuffing.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
			Sequence seq = DOTween.Sequence();
			seq.PrependInterval(1);
			seq.AppendCallback(()=>{
				m_grayTrans.SetActive(true);
			});
			seq.Append(m_wrapper.transform.DOScale(Vector3.one * 1.5F, 1F));
			seq.Join(m_wrapper.transform.DOMove(Vector3.zero, 1F));
			seq.AppendCallback(()=>{
				GuideManager.Instance.ShowGuideTouch(m_wrapper.transform.position);
				m_wrapper.GetComponent<SpriteTouchEvent>().enabled = true;
				// The dragged item is shown again only after the wrapper animation ends.
				go.SetActive(true);
			});
		}

		public void OnWrapperClickUp()
		{
			m_rollCount++;
			GuideManager.Instance.RemoveAllGuides();
			m_wrapper.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dumpling/stuffing/" + m_rollCount + "/" + (m_flavorIndex + 1) + ".png";
			m_wrapper.transform.DOScaleX(1.2f, 0.5f);
			m_wrapper.transform.DOScale(1, 0.2f).SetDelay(0.2f);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Loading());
			m_starParticle.SetActive(true);
			m_starParticle.GetComponent<Particle2DSystem>().Play();
			// The third tap gives the stuffing a fresh instance of the mask material. Every other
			// tap restores the default material.
			if (m_rollCount == 3)
			{
				m_stuffing.GetComponent<SpriteRenderer>().material = Material.Instantiate(m_stuffingMask);
			}
			else
			{
				m_stuffing.GetComponent<SpriteRenderer>().material = m_SpriteDefault;
			}
			if (m_rollCount == 4)
			{
				m_stuffing.SetActive(false);
				// Board slots, with y always 0.5: count 0 gives x 1, count 1 gives -0.35, count 2
				// gives 0.5 (2/2 is 1 as an integer), and count 3 gives -0.85.
				Vector3 offset = new Vector3(1 - m_finishCount % 2 * 1.35F - m_finishCount / 2 * 0.5F, 0.5F);
				m_finishCount++;
				m_rollCount = 0;
				m_wrapper.GetComponent<SpriteTouchEvent>().enabled = false;
				m_grayTrans.SetActive(false);
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.SmellGood());
				Sequence seq = DOTween.Sequence();
				seq.AppendInterval(0.5F);
				seq.AppendCallback(()=>{
				});
				seq.Append(m_wrapper.transform.DOScale(Vector3.one, 0.5F));
				seq.Join(m_wrapper.transform.DOMove(m_board.transform.position + offset, 0.5F));
				seq.AppendCallback(()=>{
					// The wrapper is reset to its start position, sorting layer and base image, so
					// it can be reused for the next dumpling.
					GameObject preDough = m_curDough;
					m_wrapper.SetActive(false);
					m_wrapper.transform.position = m_wrapperOrigPos;
					m_wrapper.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
					m_stuffing.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
					m_wrapper.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dumpling/stuffing/0/" + (m_flavorIndex + 1).ToString() + ".png";
					
					GameObject particle = Instantiate((Resources.Load(AppConfigs.RootPath + "Prefab/Win")) as GameObject);
					particle.transform.SetParent(transform);
					particle.name = "FinishParticle";
					particle.transform.position = preDough.transform.position;
					particle.GetComponent<Particle2DSystem>().sortingOrder = 100;
					particle.GetComponent<Particle2DSystem>().Play();
					
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_magic_effect);
					ShowDough(m_finishCount);
					if (m_finishCount == 4)
					{
						OnNextStep(2);
					}
					else
					{
						m_scrollView.SetActive(true);
					}
				});
			}
		}
	}
}
