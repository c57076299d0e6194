/*
 * Runs the cookie-shaping step. Each dough piece under the board is dragged into the bowl, tapped
 * through its cookie stages and moved onto the plate, and after six finished pieces the layer
 * calls OnNextStep. Start hooks the drag, trigger and tween-back events of every board child, and
 * dragging stays off until the board's show effect ends. BaseObject.flag holds each piece's state:
 * 0 is treated as dough on the board, 1 as the piece in the bowl and -1 as a piece on the plate.
 * OnDragActionTrigger and OnWrapperClicked can both finish a piece, and they share m_curWrapper,
 * m_step and m_finishCount.
 */
using UnityEngine;
using DG.Tweening;

namespace JALVETRO
{
	//make cookie
	public class MakeCookieLayer : BaseLayer
	{
		public GameObject m_board;
		public GameObject m_bowl;
		public GameObject m_bowlTrigger;

		public GameObject m_plate;

		/// <summary>
		/// The piece now in the bowl. While it is set, any other dough dropped on the bowl is sent
		/// back.
		/// </summary>
		GameObject m_curWrapper;

		int m_flavorIndex;

		/// <summary>
		/// Pieces placed on the plate so far. It picks the plate slot and ends the layer when it
		/// reaches 6.
		/// </summary>
		int m_finishCount;
		/// <summary>
		/// Tap stage of m_curWrapper. It is 0 when the piece lands in the bowl, each tap raises it,
		/// and it selects the cookieN.png sprite.
		/// </summary>
		int m_step; //当前层的游戏阶段


		protected override void Start()
		{
			base.Start();
			// Every sprite path below uses m_flavorIndex+1, so index 0 maps to folder 1.
			m_flavorIndex = GameDatas.Instance.m_flavorIndex;

			foreach(Transform board in m_board.transform)
			{
				board.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/dough/cookie/" + (m_flavorIndex+1) + "/round.png";
				board.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
				board.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
				board.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
				// Touch stays off until the piece lands in the bowl, and drag stays off until the
				// board's show effect ends.
				board.GetComponent<SpriteTouchEvent>().enabled = false;
				board.GetComponent<SpriteDrag>().enabled = false;
				board.GetComponent<SpriteDrag>().OnTweenBackAction += (SpriteDrag obj)=>{
					BaseObject baseObj = obj.GetComponent<BaseObject>();
					obj.enabled = true;
					obj.canDrag = true;
					// flag 1 is a piece already in the bowl; if it returns from a drag it must show
					// its tap stage again, because OnDragBegin swapped it.
					if(baseObj.flag == 1)
					{
						obj.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/dough/cookie/" + (m_flavorIndex+1) + "/cookie" + m_step + ".png";
					}
				};
			}

			m_board.GetComponent<UIEffect>().OnShowEnd += ()=>{
				GuideManager.Instance.ShowGuideMove(m_board.transform.position, m_bowl.transform.position, true);
				foreach(Transform bo in m_board.transform)
				{
					bo.GetComponent<SpriteDrag>().enabled = true;
				}
			};
		}

		protected override void OnStart()
		{
			base.OnStart();

			m_preLoadPath.Add("dumpling/tool/stick.png");
			m_preLoadPath.Add("cookie/tool/round_shape.png");
			m_preLoadPath.Add("cookie/tool/chopping_board.png");
			m_preLoadPath.Add("cookie/tool/cup0.png");
			m_preLoadPath.Add("cookie/tool/oven1.png");
			m_preLoadPath.Add("cookie/tool/oven1_0.png");
			for(int i=0; i<3; i++)
			{
				m_preLoadPath.Add("cookie/dough/cookie/" + (m_flavorIndex+1) + "/cookie" + i + ".png");
			}
			m_preLoadPath.Add("cookie/dough/cookie/" + (m_flavorIndex+1) + "/round.png");
			m_preLoadPath.Add("cookie/dough/cookie/" + (m_flavorIndex+1) + "/cookie.png");

		}
			
		private void Update()
		{
		}
			
		public void OnDragBegin(SpriteDrag dragSprite)
		{
			GameObject go = dragSprite.gameObject;

			SortLayerManager slm = go.GetComponent<SortLayerManager>();
			if(slm)
			{
				slm.SetSortLayer("Tool");
			}

			BaseObject baseObj = go.GetComponent<BaseObject>();
			if(baseObj.flag == 1)
			{
				// A bowl piece shows the plain cookie sprite while it is dragged. If the drop
				// misses, the tween-back handler in Start restores the stage sprite.
				go.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/dough/cookie/" + (m_flavorIndex+1) + "/cookie.png";
			}
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_drag_corn);
		}

		public void OnDragEnd(SpriteDrag dragSprite)
		{
			
		}

		/// <summary>
		/// 拖动触发 区域点击
		/// </summary>
		/// <param name="dragSprite">拖动对象</param>
		/// <param name="tool">接触到的Tool</param>
		private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
		{
			GameObject go = dragSprite.gameObject;
			BaseObject baseObj = go.GetComponent<BaseObject>();
			GuideManager.Instance.RemoveAllGuides();
			//面饼拖动到碗里
			if(baseObj.flag == 0)
			{
				if(m_curWrapper)
				{
					dragSprite.BackPosition();
					return;
				}

				m_curWrapper = go;
				go.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/dough/cookie/" + (m_flavorIndex+1) + "/cookie0.png";
				go.transform.DOMove(m_bowlTrigger.transform.position, 0.3f).OnComplete( ()=>
					{
						// The flag changes only after the move ends; m_curWrapper is set before
						// it, so a second dough dropped during the 0.3 s tween is sent back.
						baseObj.flag = 1;
						GuideManager.Instance.ShowGuideTouch(m_curWrapper.transform.position);
						m_step = 0;
						m_curWrapper.GetComponent<SpriteTouchEvent>().enabled = true;
						m_plate.SetActive(true);
					});
			}
			//面饼饼干拖动到盘子
			else if(baseObj.flag == 1)
			{
				// The flag is set at once, so the piece matches neither branch if the trigger
				// fires again while it moves.
				baseObj.flag = -1;
				go.GetComponent<SpriteTouchEvent>().enabled = false;
				Vector3 platePos = m_plate.transform.position;
				// Pieces are laid out in three columns. Column m_finishCount%3 gives x of -0.9, 0
				// or 0.9, and row m_finishCount/3 (integer division) gives y of 0.4 or -0.25. For
				// example, the fifth piece (m_finishCount 4) gets offset (0, -0.25).
				Vector3 offset = new Vector3(-0.9f + 0.9f*(m_finishCount%3), 0.4f-0.65f*(m_finishCount/3));
				go.transform.SetParent(m_plate.transform);
				Sequence seq = DOTween.Sequence();
				seq.Append(go.transform.DOMove(platePos+offset, 0.5f));
				seq.Join(go.transform.DOLocalRotate(new Vector3(0f, 0f, 360f), 0.5f, RotateMode.FastBeyond360));
				seq.AppendCallback(()=>
					{
						GameObject particle = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Win")) as GameObject;
						particle.transform.SetParent(go.transform);
						particle.name = "FinishParticle";
						particle.transform.position = go.transform.position;
						particle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
						particle.GetComponent<Particle2DSystem>().Play();

						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_magic_effect);
					});
				// The count and m_curWrapper change right away, before the tween plays, so new
				// dough can enter the bowl while this piece is still moving.
				m_finishCount++;
				m_curWrapper = null;
				// The sixth piece adds the exit to the sequence: hide the board and bowl, slide
				// the plate to (0, -2), then call OnNextStep once the earlier tweens have played.
				if(m_finishCount == 6)
				{
					seq.AppendCallback(()=>
						{
							m_board.GetComponent<UIEffect>().disAppear(true);
							m_bowl.GetComponent<UIEffect>().disAppear(true);
						});
					seq.AppendInterval(0.5f);
					seq.Append(m_plate.transform.DOMove(new Vector3(0f, -2f), 0.5f));
					seq.AppendCallback(()=>
						{
							OnNextStep(1f);
						});
				}
			}
		}

		/// <summary>
		/// 面饼 点击
		/// </summary>
		public void OnWrapperClicked()
		{
			// The first tap moves m_step from 0 to 1 and shows cookie1. The second tap reaches 2
			// and sends the piece to the plate.
			m_step ++;
			GuideManager.Instance.RemoveAllGuides();
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Loading());
			m_curWrapper.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/dough/cookie/" + (m_flavorIndex+1) + "/cookie" + m_step + ".png";
			// Touch is off while the stage changes, so quick taps can't skip a stage. The branches
			// below decide whether touch comes back.
			m_curWrapper.GetComponent<SpriteTouchEvent>().enabled = false;
			if(m_step == 2)
			{
				//播放一个烤面饼的音乐
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.SmellGood(), 1f, 0.5f);
				m_curWrapper.GetComponent<SpriteTouchEvent>().enabled = false;
				Vector3 platePos = m_plate.transform.position;
				// Same slot layout as the drag path. It is computed before m_finishCount is
				// raised, so the slot index equals the number of pieces already placed.
				Vector3 offset = new Vector3(-0.9f + 0.9f*(m_finishCount%3), 0.4f-0.65f*(m_finishCount/3));
				m_curWrapper.transform.SetParent(m_plate.transform);
				m_curWrapper.GetComponent<BaseObject>().flag = -1;
				Sequence seq = DOTween.Sequence();
				seq.AppendInterval(0.5f);
				seq.AppendCallback(()=>
					{
						m_curWrapper.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/dough/cookie/" + (m_flavorIndex+1) + "/cookie.png";
					});
				seq.Append(m_curWrapper.transform.DOMove(platePos+offset, 1f));
				seq.Join(m_curWrapper.transform.DOLocalRotate(new Vector3(0f, 0f, 360f), 1f, RotateMode.FastBeyond360));
				seq.AppendCallback(()=>
					{
						//添加Particle
						GameObject particle = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Win")) as GameObject;
						particle.transform.SetParent(m_curWrapper.transform);
						particle.name = "FinishParticle";
						particle.transform.position = m_curWrapper.transform.position;
						particle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
						particle.GetComponent<Particle2DSystem>().Play();

						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_magic_effect);

						// Cleared only at the end of the 1.5 s sequence (0.5 s wait plus 1 s
						// move). Until then the bowl counts as occupied and new dough is sent
						// back.
						m_curWrapper = null;

					});
				m_finishCount++;
				if(m_finishCount == 6)
				{
					seq.AppendCallback(()=>
						{
							m_board.GetComponent<UIEffect>().disAppear(true);
							m_bowl.GetComponent<UIEffect>().disAppear(true);
						});
					seq.AppendInterval(0.5f);
					seq.Append(m_plate.transform.DOMove(new Vector3(0f, -2f), 0.5f));
					seq.AppendCallback(()=>
						{
							OnNextStep(1f);
						});
				}
			}
			else
			{
				Sequence seq = DOTween.Sequence();
				seq.AppendInterval(0.5f);
				seq.AppendCallback(()=>
					{
						// A drag to the plate during the 0.5 s wait clears m_curWrapper, and in
						// that case touch is not turned back on.
						if(m_curWrapper)
						{
							m_curWrapper.GetComponent<SpriteTouchEvent>().enabled = true;
						}
					});
			}
		}
	}
}
