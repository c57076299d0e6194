/*
 * Handles moving the dumplings from the plate into the steamer by drag and drop. Start copies the
 * flavour indices and, if the plate is empty, builds four sprites on it. Once the steamer's show
 * animation ends, every plate child becomes draggable, with a collision tool aimed at the steamer.
 * Each drop that hits snaps the piece to the next steamer slot and writes its flavour back into
 * GameDatas. When every piece is placed, the plate hides and the next step starts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALVETRO
{
	public class PositionDimsumLayer : BaseLayer
	{
		public GameObject m_steamer;
		public GameObject m_steamerCover;

		public GameObject m_plate;
		int m_total;
		int m_addCount = 0;
		/// <summary>
		/// A local copy is used because drops overwrite GameDatas.Instance.m_flavorsIndex while
		/// tags are still read against the original order.
		/// </summary>
		int[] m_flavorsIndex;
		protected override void Start()
		{
			base.Start();
			m_flavorsIndex = new int[GameDatas.Instance.m_flavorsIndex.Length];
			GameDatas.Instance.m_flavorsIndex.CopyTo(m_flavorsIndex, 0);
			m_total = m_plate.transform.childCount;
			m_plate.transform.SetParent(transform);
			m_plate.SetActive(true);
			m_total = m_plate.transform.childCount;
			// For an empty plate, four sprites are laid out in a 2x2 grid: i=0 at (1.0, 0.43), i=1
			// at (-0.35, 0.43), i=2 at (0.5, -0.002) and i=3 at (-0.85, -0.002).
			if(m_total == 0)
			{
				m_total = 4;
				for (int i = 0; i < m_total; i++) {
					Vector3 pos = new Vector3(1.0f - (i % 2) * 1.35f - (i / 2) * 0.5f, 0.43f - (i / 2) * 0.432f);
					GameObject go = Material.Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/SpriteDynamic") as GameObject);
					// Sprite i shows flavour m_flavorsIndex[3 - i], so the plate holds the
					// flavours in reverse order, and the copied array needs at least four entries.
					go.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dimsum/2/dumpling" + (m_flavorsIndex[3 - i] + 1) + "_4.png";
					go.GetComponent<SpriteRenderer>().sortingOrder = i + 10;
					go.transform.SetParent(m_plate.transform);
					go.transform.localPosition = pos;
				}
			}

			// Dumplings become draggable only after the steamer has finished appearing.
			m_steamer.GetComponent<UIEffect>().OnShowEnd += () => {
				GuideManager.Instance.ShowGuideMove(m_plate.transform.position, m_steamer.transform.position);
				int count = 0;
				foreach(Transform t in m_plate.transform)
				{
					BaseObject bo = t.gameObject.AddComponent<BaseObject>();
					if(count > 1)
					{
						t.position = new Vector3(t.position.x, t.position.y, -1);
					}
					// Tags count down in child order, so the first child gets m_total - 1 and the
					// last gets 0. For generated sprites this matches the reversed lookup above,
					// so m_flavorsIndex[tag] is that piece's flavour.
					bo.tag = m_total - 1 - (count ++);
					t.gameObject.AddComponent<SortLayerManager>();
					if(t.gameObject.GetComponent<BoxCollider2D>() == null)
						t.gameObject.AddComponent<BoxCollider2D>();
					
					t.gameObject.GetComponent<BoxCollider2D>().offset = new Vector2(0, 0.2f);
					t.gameObject.GetComponent<BoxCollider2D>().size = new Vector2(1.4f, 1);

					SpriteDrag spriteDrag = t.gameObject.AddComponent<SpriteDrag>();
					CollisionSpriteTool spriteTool = t.gameObject.AddComponent<CollisionSpriteTool>();
					spriteTool.collidersContainer = m_steamer.transform;
					spriteTool.updateContainer();			
							
					spriteDrag.OnBeginDragAction += OnDragBegin;
					spriteDrag.OnEndDragAction += OnDragEnd;
					spriteTool.DragActionTriggerEvent = OnDragActionTrigger;

					// A drop that misses the steamer tweens back to where the drag began.
					spriteDrag.releaseAutoBack = true;
					spriteDrag.backEffect = SpriteDrag.DragBackEffect.TweenPosition;
				}

				// Shows a line guide at each steamer slot, staggered by 0.1 s. Each drop removes
				// one of them by the current drop count.
				for (int i = 0; i < m_total; i++) {
					Vector3 pos = m_steamer.transform.position + new Vector3(1.0f - (i % 2) * 1.4f - (i / 2) * 0.2f, 0.8f - (i / 2) * 0.8f);
					GuideManager.Instance.ShowGuideDisplay(AppConfigs.RootPath + "dimsum/3/line", pos, false, 0.1f * i);
				}
			};
		}
		protected override void OnStart()
		{
			base.OnStart();
			GuideManager.Instance.LoadTexute(AppConfigs.RootPath + "dimsum/3/line", null);
		}
		void Update()
		{

		}
		/// <summary>
		/// While it is dragged, a piece sorts on the Tool layer; on release it goes back to
		/// Default.
		/// </summary>
		void OnDragBegin(SpriteDrag dragSprite)
		{
			GameObject go = dragSprite.gameObject;
			SortLayerManager sortLayerManager = go.GetComponent<SortLayerManager>();
			if (sortLayerManager)
			{
				sortLayerManager.SetSortLayer("Tool");
			}

		}
		void OnDragEnd(SpriteDrag dragSprite)
		{
			GameObject go = dragSprite.gameObject;
			SortLayerManager sortLayerManager = go.GetComponent<SortLayerManager>();
			if (sortLayerManager)
			{
				sortLayerManager.SetSortLayer("Default");
			}
		}
		/// <summary>
		/// Runs when a dragged dumpling triggers the steamer. The k-th drop, counted from 0, goes
		/// to steamer + (1.0, 0.5), (-0.4, 0.5), (0.8, 0) and (-0.6, 0) for k = 0 to 3, with
		/// sorting order 10 + k.
		/// </summary>
		void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
		{
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bread_fall, 1f, 0, true);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob(), 1f, 0.5f, true);

			GuideManager.Instance.RemoveGuideMove();
			GuideManager.Instance.RemoveGuideDisplay(m_addCount);

			GameObject go = dragSprite.gameObject;
			go.transform.SetParent(m_steamer.transform);
			go.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
			Vector3 targetPos = m_steamer.transform.position + new Vector3(1.0f - (m_addCount % 2) * 1.4f - (m_addCount / 2) * 0.2f, 0.5f - (m_addCount / 2) * 0.5f);
			go.GetComponent<SpriteRenderer>().sortingOrder = m_addCount + 10;
			go.transform.DOMove(targetPos, 0.5f);

			BaseObject bo = go.GetComponent<BaseObject>();
			m_addCount++;
			Debug.LogError("==========="+(m_total - m_addCount));
			Debug.LogError("======tag====="+m_flavorsIndex[bo.tag]);
			// After the count is raised, the k-th drop writes to index m_total - 1 - k. The first
			// drop fills the last entry and the final drop fills index 0, so GameDatas holds
			// flavours in reverse drop order.
			GameDatas.Instance.m_flavorsIndex[m_total - m_addCount] = m_flavorsIndex[bo.tag];
			// All pieces are placed, so the step ends.
			if (m_addCount == m_total)
			{
				m_plate.GetComponent<UIEffect>().disAppear();
				m_steamerCover.SetActive(true);
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slushy_cup, 0.8f, 0, true);
				OnNextStep(2, -1);
			}
		}
	}
}
