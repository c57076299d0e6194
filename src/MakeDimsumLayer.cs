/*
 * Runs the dimsum filling and folding step, one wrapper at a time, for the wrappers on the board.
 * Start reuses the wrappers already on the board, or adds four built from
 * GameDatas.Instance.m_flavorsIndex, then fans them out on an arc and brings the last one forward.
 * Spoon collisions drive a state machine in BaseObject.flag: the spoon scoops from the bowl, then
 * pours filling onto the wrapper. After that, three taps through OnWrapperClickUp fold the
 * dumpling and send a copy to the plate. m_finishCount and m_rollCount carry progress between
 * these callbacks, and the step ends through OnNextStep(2) once every wrapper is finished.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

namespace JALVETRO
{
	public class MakeDimsumLayer : BaseLayer {

		public GameObject m_grayTrans;
		public GameObject m_board;
		public GameObject m_bowl;
		public GameObject m_plate;
		public GameObject m_spoon;
		public GameObject m_wrapper;
		public GameObject m_starParticle;

		
		/// <summary>
		/// Flavor index of the wrapper being filled, used to build the dumpling image paths.
		/// </summary>
		int m_curFlavor;
		/// <summary>
		/// Wrappers to fill; the step ends when m_finishCount reaches this count.
		/// </summary>
		int m_wrappersTotal = 0;
		/// <summary>
		/// Starting position of m_wrapper, restored after each finished dumpling so the same object
		/// is reused for the next wrapper.
		/// </summary>
		Vector3 m_wrapperOrigPos;
		/// <summary>
		/// Taps on the current filled wrapper, from 0 to 3; it returns to 0 when a dumpling is
		/// finished.
		/// </summary>
		int m_rollCount = 0;
		/// <summary>
		/// Dumplings already placed on the plate; it picks the next wrapper, its flavor and its
		/// plate slot.
		/// </summary>
		int m_finishCount = 0;
		
		protected override void Start() {
			base.Start();
			m_spoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
			m_spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
			m_spoon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
			m_wrapperOrigPos = m_wrapper.transform.position;

			m_board.transform.SetParent(transform);
			m_board.transform.DOMove(new Vector3(0.9f, -2.6f), 0.5f);
			// Wrappers left on the board's food root by the earlier step are counted and reused as
			// they are.
			m_wrappersTotal = m_board.GetComponent<Container>().foodRoot.transform.childCount;
			// When the board is empty, four wrappers are built from the saved flavors, using the
			// same offsets as the wrapper-making step: i=0 gives (0.7, -0.1) and i=3 gives (-0.5,
			// 0.2).
			if (m_wrappersTotal == 0) {
				m_wrappersTotal = 4;
				for(int i = 0; i < m_wrappersTotal ; i++)
				{
					Vector3 offset = new Vector3(0.7f - 0.4f * i, -0.1f + 0.1f * i);
					m_board.GetComponent<Container>().AddFood(AppConfigs.RootPath+"dimsum/1/wrapper" + (GameDatas.Instance.m_flavorsIndex[i] + 1) + ".png" , null, false , 1 , offset );
				}
			}
			// Starts with the last child's flavor, because ShowWrapper(0) takes child
			// m_wrappersTotal - 1.
			m_curFlavor = GameDatas.Instance.m_flavorsIndex[m_wrappersTotal - 1];
            StartCoroutine(ShowWrappers());

			m_spoon.GetComponent<UIEffect>().OnShowEnd +=  () => {GuideManager.Instance.ShowGuideMove(m_spoon.transform.position , m_bowl.transform.position , true);};
        }

		void Update () {
		}

		/// <summary>
		/// After 1.5 s each wrapper slides to a point on a circle of radius 1.8, with x offset by
		/// -0.3 and y by -0.5. For i=0, n=1.6 and p=sqrt(3.24-2.56)≈0.82, giving (1.3, 0.32). For
		/// i=3, n=-0.2 and p≈1.79, giving (-0.5, 1.29). One second later the first wrapper is shown
		/// and the spoon appears.
		/// </summary>
		IEnumerator ShowWrappers () {
			yield return new WaitForSeconds(1);

			Transform root = m_board.GetComponent<Container>().foodRoot.transform;
			Sequence seq = DOTween.Sequence();
			seq.AppendInterval(0.5f);
			seq.AppendCallback(() => 
				{
					for(int i = 0 ; i < m_wrappersTotal ; i++)
					{
						Transform trans = root.GetChild(i);
						float r = 1.8f ;
						float n = 1.6f - 0.6f * i;
						float p = Mathf.Pow(Mathf.Pow(r, 2) - Mathf.Pow(n, 2), 0.5f);
						Vector3 pos = new Vector3(n - 0.3f , p - 0.5f);
						trans.DOLocalMove(pos , 0.5f);
						trans.DOScale(Vector3.one * 0.7f , 0.5f);
					}
				});
			seq.AppendInterval(1);
			seq.AppendCallback(() => {
					ShowWrapper(0);
					m_spoon.SetActive(true);
				});
        }

		void OnDragBegin (SpriteDrag dragSprite) {
			GameObject go = dragSprite.gameObject;
			SortLayerManager layer = go.GetComponent<SortLayerManager>();
			if (layer) {
				layer.SetSortLayer("Tool");
			}
			

		}

		void OnDragEnd (SpriteDrag dragSprite) {
		}

		/// <summary>
		/// Flag 0 means the spoon is empty and aims at the bowl, 1 means it is loaded and aims at
		/// the wrapper, and -1 means an animation is running and the trigger is ignored. Dragging
		/// is disabled while the flag is -1, and the flag is set back only in the last callback of
		/// each sequence.
		/// </summary>
		void OnDragActionTrigger (SpriteDrag dragSprite, CollisionSpriteTool tool) {
			GameObject go = dragSprite.gameObject;
			BaseObject baseObj = go.GetComponent<BaseObject>();
			if (baseObj.flag == 0) { //  ========================= 勺子装面材

				baseObj.flag = -1;
				dragSprite.enabled = false;
				GuideManager.Instance.RemoveAllGuides();
				Sequence seq = DOTween.Sequence();
				seq.Append(go.transform.DOMove(m_bowl.transform.position + new Vector3(0.8f, 0.8f), 0.5f));
				seq.Append(go.transform.DORotate(new Vector3(0, 0, 30), 0.5f));
				seq.AppendCallback( () => {
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_spoon_icecream);
						go.GetComponent<Container>().AddFood(AppConfigs.RootPath+"dimsum/2/spoon1.png");
				   });
				seq.Append(go.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
				seq.Append(m_spoon.transform.DORotate(new Vector3(0, 0, 0), 0.2f));
				seq.AppendCallback( () => {
						baseObj.flag = 1;
						go.GetComponent<SortLayerManager>().SetSortLayer("Tool");
						// Collision targets switch from the bowl to the wrapper, so the next
						// trigger hits the flag 1 branch.
						go.GetComponent<CollisionSpriteTool>().collidersContainer = m_wrapper.transform;
						go.GetComponent<CollisionSpriteTool>().updateContainer();
						dragSprite.enabled = true;
						GuideManager.Instance.ShowGuideMove(go.transform.position , m_wrapper.transform.position , true);
					});
			}
			else if (baseObj.flag == 1) {
				dragSprite.enabled = false;
				GuideManager.Instance.RemoveAllGuides();
				baseObj.flag = -1;
				// m_wrappersTotal - m_finishCount - 1 is the same child index that
				// ShowWrapper(m_finishCount) displayed. With 4 wrappers and 1 finished this gives
				// index 2, so the filling matches the wrapper shown.
				m_curFlavor = GameDatas.Instance.m_flavorsIndex[m_wrappersTotal - m_finishCount - 1];
				Sequence seq = DOTween.Sequence();
				seq.Append(go.transform.DOMove(m_wrapper.transform.position + new Vector3(1 , 1.5f), 0.5f));
				seq.Append(go.transform.DORotate(new Vector3(0, 0, 30), 0.5f));
				seq.AppendCallback( () => {
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_sauce);
						go.GetComponent<Container>().PourFood(true , 2.5f);
					});
				seq.AppendInterval(0.5f);
				seq.AppendCallback(() => {
						m_wrapper.GetComponent<DynamicAsset>().url = AppConfigs.RootPath+"dimsum/2/dumpling" + (m_curFlavor +1)+"_1.png";
					});
				seq.Append(m_spoon.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
				seq.AppendCallback( () => {
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.AuHa_Good());
						go.GetComponent<SpriteDrag>().BackPosition();
						m_grayTrans.SetActive(true);
						m_wrapper.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
						m_plate.SetActive(true);
					});
				// The filled wrapper grows to 1.5 times its size at the world origin above the
				// gray overlay. Only after that is the spoon reset to flag 0 with the bowl as its
				// target, and the wrapper opened to taps.
				seq.Append(m_wrapper.transform.DOScale(Vector3.one * 1.5f , 1));
				seq.Join(m_wrapper.transform.DOMove(Vector3.zero , 1));
				seq.AppendCallback( () => {
						baseObj.flag = 0;
						m_spoon.GetComponent<CollisionSpriteTool>().collidersContainer = m_bowl.transform;
						m_spoon.GetComponent<CollisionSpriteTool>().updateContainer();
						GuideManager.Instance.ShowGuideTouch(m_wrapper.transform.position , true);
						m_wrapper.GetComponent<SpriteTouchEvent>().enabled = true;
					});
			}
		}

		/// <summary>
		/// Index counts from the end of the board's children: index 0 gives the last child. The
		/// board sprite's image is copied onto m_wrapper, and the board sprite flies to m_wrapper's
		/// spot and is hidden there, so m_wrapper stands in for it.
		/// </summary>
		void ShowWrapper (int index) {
			Transform root = m_board.GetComponent<Container>().foodRoot.transform;
			Transform trans = root.GetChild(m_wrappersTotal - 1 - index);
			if(trans)
			{
				m_wrapper.GetComponent<DynamicAsset>().url = trans.GetComponent<DynamicAsset>().url;
				trans.transform.DOMove(m_wrapper.transform.position , 0.5f).OnComplete(
					() => {
						m_wrapper.SetActive(true);
						trans.gameObject.SetActive(false);
					}
				);
				trans.DOScale(Vector3.one , 0.5f);
			}
		}

		/// <summary>
		/// Taps 1, 2 and 3 load the dumpling images _2, _3 and _4; _1 is set when the filling is
		/// poured. Each tap stretches the wrapper to 1.2 on x, then rescales to 1 after 0.2 s.
		/// </summary>
		public void OnWrapperClickUp () {
			m_rollCount ++;
			GuideManager.Instance.RemoveAllGuides();
			m_wrapper.GetComponent<DynamicAsset>().url = AppConfigs.RootPath+"dimsum/2/dumpling" + (m_curFlavor +1) + "_" + (m_rollCount + 1) + ".png";
			m_wrapper.transform.DOScaleX(1.2f , 0.5f);
			m_wrapper.transform.DOScale(1 , 0.2f).SetDelay(0.2f);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
			m_starParticle.SetActive(true);
			m_starParticle.GetComponent<Particle2DSystem>().Play();
			if (m_rollCount == 3) {
				// The plate slot is computed before m_finishCount is incremented, with two slots
				// per row because the division is integer. Slot 0 is (1, 0.5), 1 is (-0.35, 0.5),
				// 2 is (0.5, 0) and 3 is (-0.85, 0).
				Vector3 pos = new Vector3(1f - m_finishCount % 2 * 1.35f - m_finishCount / 2 * 0.5f , 0.5f - m_finishCount / 2 * 0.5f);
				m_finishCount ++;
				m_rollCount = 0;
				m_wrapper.GetComponent<SpriteTouchEvent>().enabled = false;
				m_grayTrans.SetActive(false);
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.SmellGood());
				Sequence seq = DOTween.Sequence();
				seq.AppendInterval(0.5f);
				seq.AppendCallback(() => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Loading());
				});
				seq.Append(m_wrapper.transform.DOScale(Vector3.one , 0.5f));
				seq.Join(m_wrapper.transform.DOMove(m_plate.transform.position + pos, 0.5f));
				seq.AppendCallback(
					() => {
						m_wrapper.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
						// A copy stays on the plate and m_wrapper is hidden and moved back for the
						// next wrapper. sortingOrder m_finishCount + 5 draws later dumplings over
						// earlier ones.
						GameObject newWrapper = Instantiate(m_wrapper);
						newWrapper.transform.SetParent(m_plate.transform);
						newWrapper.transform.localScale = Vector3.one * 0.8f;
						newWrapper.GetComponent<SpriteRenderer>().sortingOrder = m_finishCount + 5;
						newWrapper.transform.localPosition = pos;
						m_wrapper.SetActive(false);
						m_wrapper.transform.position = m_wrapperOrigPos;
						GameObject go = (GameObject)GameObject.Instantiate( Resources.Load(AppConfigs.RootPath+"Prefab/Win") as GameObject );
						go.transform.SetParent(transform);
						go.name = "FinishParticle";
						go.transform.position = newWrapper.transform.position;
						go.GetComponent<Particle2DSystem>().sortingOrder = 100;
						go.GetComponent<Particle2DSystem>().Play();
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_magic_effect);
						if (m_finishCount == m_wrappersTotal) {
							OnNextStep(2);
						} else {
							m_spoon.GetComponent<SpriteDrag>().enabled = true;
							GuideManager.Instance.ShowGuideMove(m_spoon.transform.position , m_bowl.transform.position , true);
							ShowWrapper(m_finishCount);
						}
					});
			}
		}
	}
} 
