/*
 * Runs the chocolate-melting step. The player drags a chocolate choice out of the scroll view,
 * taps the chocolate button four times to drop chunks into the pot, then stirs with the spoon
 * until MixMananger reports the mix finished and OnNextStep is called. The scroll view's trigger
 * handler sets m_flavorIndex, and ChocolateClick and ShowSpoon both use it to build sprite paths.
 * ChocolateClick counts taps in m_touchCount and calls ShowSpoon on the fourth tap, which sets up
 * MixMananger and its callbacks. While the player stirs, the spoon's hover callbacks drive DoMix
 * and the manual progress bar.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;

namespace JALVETRO
{
	public class MakeSyrupLayer : BaseLayer
	{
		public GameObject m_flavorScrollView;
		public GameObject m_stove;
		public GameObject m_pot;

		public GameObject m_chocolateButton;

		public GameObject m_spoon;

		/// <summary>
		/// Start replaces this with its own instance, so the texture changes apply to this layer's
		/// copy and not to the shared material asset.
		/// </summary>
		public Material m_bowMat;

		GameObject m_curFlavorBottle;
		int m_flavorIndex;


		int m_guideBottleIndex;

		/// <summary>
		/// Chocolate taps so far. ChocolateClick switches to stirring when this reaches 4.
		/// </summary>
		int m_touchCount;

		public GameObject m_progress;


		protected override void Start()
		{
			base.Start();

			m_spoon.GetComponent<CollisionSpriteTool>().m_onHoverCollisions = OnToolHoverCollision;
			m_spoon.GetComponent<CollisionSpriteTool>().m_onHoverOutCollisions = OnToolHoverOutCollision;
			m_spoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
			m_spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;

			// Random.Range with int arguments excludes the maximum, so this is 1 or 2.
			m_guideBottleIndex = UnityEngine.Random.Range(1, 3);
			GuideManager.Instance.LoadTexute(AppConfigs.RootPath + "cookie/syrup/icon/chocolate"+m_guideBottleIndex);

			m_bowMat = Instantiate(m_bowMat);

			// The load callback sets both _MainTex and _MaskTex to the texture of the pot mask
			// sprite.
			ResManager.Instance.LoadAsset(new ResManager.Asset(AppConfigs.RootPath + "cookie/tool/pot_mask.png", ResManager.AssetType.Sprite), (ResManager.Asset asset)=>{
				m_bowMat.SetTexture("_MainTex", asset.sprite.texture);
				m_bowMat.SetTexture("_MaskTex", asset.sprite.texture);
			});
			ShowFlavorScrollView();

			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);
			m_progress.SetActive(true);
			//后添加的ProgressBar,初始化过程后添加，重置代码
			m_progress.GetComponent<Progress>().Reset();
			m_progress.GetComponent<Progress>().type = Progress.ProgressType.Manual;

		}

		protected void Update()
		{
		}

		protected override void OnStart()
		{
			base.OnStart();

			m_preLoadPath.Add("cookie/tool/pot2.png");
			m_preLoadPath.Add("cookie/tool/light2.png");
			m_preLoadPath.Add("cookie/tool/pot.png");
			m_preLoadPath.Add("cookie/tool/spoon1.png");
			m_preLoadPath.Add("cookie/syrup/wet/bowl_down.png");
			m_preLoadPath.Add("cookie/syrup/wet/bowl_up.png");
			m_preLoadPath.Add("cookie/syrup/icon/plate.png");
			for(int i=0; i<8; i++)
			{
				m_preLoadPath.Add("cookie/syrup/icon/chocolate" + (i+1) + ".png");
			}

			// The chunk and mix paths use m_flavorIndex as it stands when this runs. The scroll
			// view's trigger handler assigns it from the dragged item's tag.
			for(int i=0; i<4; i++)
			{
				m_preLoadPath.Add("cookie/syrup/cut/chocolate" + (m_flavorIndex+1) + "_chunk" + (i+1) + ".png");
			}
			for(int i=0; i<7; i++)
			{
				m_preLoadPath.Add("cookie/syrup/mix/chocolate" + (m_flavorIndex+1) + "_" + (i+1) + ".png");
			}
		}

		private void ShowFlavorScrollView()
		{
			ContainerDragScrollView flavorScrollView = m_flavorScrollView.GetComponent<ContainerDragScrollView>();
			m_flavorScrollView.SetActive(true);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bar_in);
			flavorScrollView.m_onDragBegin += (GameObject go)=>{
			};

			flavorScrollView.m_onDragEnd += (GameObject go)=>{
			};

			flavorScrollView.onDragActionTriggerEvent += (GameObject go, Collider2D col)=>{
				go.SetActive(false);
				m_chocolateButton.SetActive(true);
				GuideManager.Instance.ShowGuideTouch(m_chocolateButton.transform.position);

				// The dragged item's BaseObject.tag is the chocolate index, and it is also stored
				// in GameDatas as m_sauceIndex.
				m_flavorIndex = go.GetComponent<BaseObject>().tag;
				GameDatas.Instance.m_sauceIndex = m_flavorIndex;

				// A previously chosen item is shown again and sent back with BackPosition, so
				// switching choices returns the old one to the list.
				if(m_curFlavorBottle != null)
				{
					m_curFlavorBottle.SetActive(true);
					m_curFlavorBottle.transform.position = m_chocolateButton.transform.position;
					m_curFlavorBottle.GetComponent<UGUIDrag>().BackPosition();
				}

				go.transform.position = m_chocolateButton.transform.position;
				m_curFlavorBottle = go;

				GuideManager.Instance.RemoveGuideMove(-1);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice());
				m_chocolateButton.SetActive(true);
				m_chocolateButton.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/syrup/cut/chocolate" + (m_flavorIndex+1) + "_chunk1.png";
				// The chosen item stays hidden, and the chocolate button, showing chunk1 of that
				// flavor, stands in for it.
				m_curFlavorBottle.SetActive(false);

			};
			flavorScrollView.onFinishShow += ()=>{
				GuideManager.Instance.ShowGuideMove(new Vector3(0f, 2f), m_pot.transform.position);
			};
		}

		private void ShowSpoon()
		{
			CollisionSpriteTool col = m_spoon.GetComponent<CollisionSpriteTool>();
			// This extra end-drag handler is added here, when stirring starts, and not in Start.
			m_spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnSpriteDragToolEnd;

			MixMananger.Instance.Reset();
			MixMananger.Instance.m_mixture = m_pot.GetComponent<Container>().foodRoot;
			MixMananger.Instance.m_mixStartIndex = 3;
			MixMananger.Instance.m_mixNumbs = 4;
			MixMananger.Instance.m_mixSpeed = 300;
			MixMananger.Instance.m_mixRotateSpeed = 0;
			MixMananger.Instance.m_mixPath = AppConfigs.RootPath + "cookie/syrup/mix/chocolate"+(m_flavorIndex+1)+"_";
			MixMananger.Instance.m_material = m_bowMat;
			MixMananger.Instance.m_mixtureOrderLayer = m_pot.GetComponent<Container>().m_sortingLayerName;
			MixMananger.Instance.onMixFinishEvent = ()=>{
				m_spoon.GetComponent<SpriteDrag>().enabled = false;
				m_spoon.GetComponent<SpriteDrag>().canDrag = false;

				AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob());
				m_progress.GetComponent<UIEffect>().disAppear(true);
				m_spoon.GetComponent<UIEffect>().disAppear(true);
				OnNextStep(4f);
				
			};
			MixMananger.Instance.onMixCallbackEvent = (int step)=>{
				if(step == 2)//25%
				{
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_keep_stir_smooth);
				}
			};

			m_progress.GetComponent<UIEffect>().show();
			m_spoon.SetActive(true);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);
		}
			
		public void OnFlavorBottleActionTrigger(GameObject go, Collider2D col)
		{
			m_flavorScrollView.SetActive(false);
			m_chocolateButton = go;

		}
			

		public void OnDragBegin(SpriteDrag go)
		{
            go.GetComponent<SortLayerManager>().SetSortLayer("Tool");
		}

		public void OnDragEnd(SpriteDrag go)
		{
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
		}
			
		private enum IngredientTag
		{
			eMixToolNormal = 0,
			eMixTollElectric = 1,		
			eSpoon = 2
		}
			
		public void OnToolHoverCollision(Collider2D col, SpriteDrag drag)
		{
			BaseObject baseObject = drag.gameObject.GetComponent<BaseObject>();
			int tag = baseObject.tag;
			if(tag == (int)IngredientTag.eSpoon)
			{
				// Flag 0 means the spoon has just entered: swap to the spoon0 sprite, set flag to
				// 1 and start the mix loop sound. Later hover calls go to the else branch and
				// stir.
				if(baseObject.flag == 0)
				{
					drag.gameObject.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/tool/spoon0.png";
					baseObject.flag = 1;

					AudioManager.Instance.PlayMusic(SoundConifgs.Sound_liquid_mix);
				}
				else
				{
					MixMananger.Instance.DoMix();
					float totalCount = MixMananger.Instance.m_mixNumbs*MixMananger.Instance.m_mixSpeed;
					// Progress is mixCurrentCount as a percent of m_mixNumbs*m_mixSpeed. With 4
					// and 300 the total is 1200, so a count of 600 gives 50. totalCount is a
					// float, so the division is not truncated.
					m_progress.GetComponent<Progress>().UpdateManualPercent(100 * MixMananger.Instance.mixCurrentCount/totalCount);

				}

			}
		}

		public void OnToolHoverOutCollision(Collider2D col, SpriteDrag drag)
		{
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);

			BaseObject baseObject = drag.gameObject.GetComponent<BaseObject>();
			int tag = baseObject.tag;
			if(tag == (int)IngredientTag.eSpoon)
			{
				// Leaving resets the spoon to spoon1 and flag 0, so the next entry only swaps the
				// sprite before stirring resumes.
				if(baseObject.flag == 1)
				{
					drag.gameObject.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/tool/spoon1.png";

					baseObject.flag = 0;
				}

			}

		}
		public void OnSpriteDragToolEnd(SpriteDrag drag)
		{
			Debug.Log("========OnSpriteDragToolEnd =======");
			GameObject go = drag.gameObject;
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);

		}

		/// <summary>
		/// 巧克力点击
		/// </summary>
		public void ChocolateClick()
		{
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit);
			m_chocolateButton.GetComponent<SpriteTouchEvent>().enabled = false;
			GuideManager.Instance.RemoveAllGuides();
			// The viewport mask is turned on and scrolling stopped before the scroll view hides,
			// since the choice is fixed after the first tap.
			m_flavorScrollView.transform.Find("Viewport").gameObject.GetComponent<Mask>().enabled = true;
			m_flavorScrollView.GetComponent<DragItemScrollViewController>().scrollEnable = false;
			m_flavorScrollView.GetComponent<UIEffect>().disAppear(true);
			m_touchCount++;
			GameObject go = Resources.Load(AppConfigs.RootPath + "Prefab/Chocolate") as GameObject;
			{
				GameObject particle = Instantiate (go);
				// The particle draws with the chunk texture of the chosen flavor, loaded from
				// Resources.
				particle.GetComponent<Particle2DSystem>().configValues.texture = Resources.Load(AppConfigs.RootPath + "Texture/cookie/chocolate" + (m_flavorIndex+1) +"_chunk") as Texture2D;
				particle.transform.SetParent(m_chocolateButton.transform.parent, false);
				particle.GetComponent<Particle2DSystem> ().sortingLayerName = "MakeFront";
				particle.transform.position = m_chocolateButton.transform.position;
			}

			// Each tap drops four chunk sprites into the pot at random offsets, x from -1 to 1 and
			// y from -1.1 to 0.5, so four taps add sixteen.
			for(int i=0; i<4; i++)
			{
				m_pot.GetComponent<Container>().AddFood(AppConfigs.RootPath + "cookie/syrup/cut/chocolate"+(m_flavorIndex+1)+"_chunk.png", m_bowMat, true, 3f, new Vector2(UnityEngine.Random.value*2-1f, UnityEngine.Random.value*1.6f-1.1f));
			}

			if(m_touchCount == 1)
			{
				m_pot.GetComponent<Container>().foodRoot.transform.DOScale(Vector3.one*1.3f, 0.3f);
			}
			if(m_touchCount <4)
			{
				m_chocolateButton.GetComponent<SpriteTouchEvent>().enabled = true;
				// The button shows the next chunk image: after tap 1 it shows chunk2, and after
				// tap 3 it shows chunk4.
				m_chocolateButton.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/syrup/cut/chocolate"+(m_flavorIndex+1)+"_chunk"+(m_touchCount+1)+".png";
			}
			else if(m_touchCount >= 4)
			{
				// The fourth tap hides the button and moves on to stirring.
				m_chocolateButton.SetActive(false);
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_talented);

				ShowSpoon();

			}

		}
	}
}
