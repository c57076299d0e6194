/*
 * Runs a step in which the player drags a flavour from a scroll view onto a bottle and then tilts
 * the device or taps the bottle to pour it over the board, which adds a fading drip and a coloured
 * dough image. Start wires the scroll view's drag callbacks and the board's show-end event.
 * OnFlavorSelected loads the dropped item into m_flavorBottle and arms tilt, and Update turns
 * accelerometer readings into bottle rotation and a call to PourFlavor. PourFlavor sets
 * PourIngredient's onPouring and onPourFinish callbacks before starting the pour. These paths
 * share m_accEnable, m_isPour, m_curBottle and m_flavorIndex.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace JALVETRO
{
	public class ColorDoughLayer : BaseLayer
	{
		public GameObject m_board;
		public GameObject m_dough;


		public GameObject m_flavorBottle;
		public GameObject m_flavorScrollView;

		/// <summary>
		/// -1 means nothing has been poured yet. PourFlavor sets it from the item's tag, and
		/// Btn_Next copies it into GameDatas, so -1 is stored if Next is pressed before any pour.
		/// </summary>
		int m_flavorIndex = -1;
		/// <summary>
		/// The scroll-view item now loaded in the bottle. It is hidden while loaded and sent back
		/// to its slot when replaced or after pouring. Null means the bottle is empty.
		/// </summary>
		GameObject m_curBottle;
		/// <summary>
		/// Gates the accelerometer reading in Update.
		/// </summary>
		bool m_accEnable;

		/// <summary>
		/// True from PourFlavor until onPourFinish. While it is set, a flavour dropped on the
		/// bottle is sent back.
		/// </summary>
		bool m_isPour = false;
		protected override void Start()
		{
			base.Start();
			ModuleManager.Instance.EnterModule("food1.0_core_sweetdumplings", false);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_dumplings, 1f, 0.0f, true);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_make_sticky_rice, 1.0f, 4.0f, true);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight, 1.0f, 0, true);
			m_flavorScrollView.GetComponent<DragItemScrollViewController>().onFinishShow += () =>
			{
				m_gameUI.ShowButton("Btn_Next", true);
			};
			m_flavorScrollView.GetComponent<DragItemScrollViewController>().onDragActionTriggerEvent += OnFlavorSelected;
			// Starting a drag disarms tilt and straightens the bottle, so a pour cannot fire while
			// an item is being dragged.
			m_flavorScrollView.GetComponent<DragItemScrollViewController>().m_onDragBegin += (GameObject go) =>
			{
				m_accEnable = false;
				m_flavorBottle.transform.localEulerAngles = Vector3.zero;
			};
			m_flavorScrollView.GetComponent<DragItemScrollViewController>().m_onDragEnd += (GameObject go) =>
			{
				// Tilt is only re-armed if a flavour is on the bottle. A drag that ends without
				// a selection leaves it off.
				if (m_curBottle != null)
				{
					m_accEnable = true;
					m_flavorBottle.GetComponent<SpriteTouchEvent>().enabled = true;
				}
					
			};
			// The flavour list is only activated after the board's show animation ends.
			m_board.GetComponent<UIEffect>().OnShowEnd += () =>
			{
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bread_fall, 1f, 0, true);
				m_flavorScrollView.SetActive(true);
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight, 0.3f, 0,true);
			};
		}
		/// <summary>
		/// Only a leftward tilt (negative x) moves the bottle, using z angle = -x * 90. For
		/// example, x = -0.2 gives 18 degrees. Once x passes -0.3 (27 degrees), it pours once.
		/// Positive x leaves the last rotation in place.
		/// </summary>
		void Update()
		{

			if (!m_accEnable )
				return;

			Vector3 v = Input.acceleration;
			if(v.x < 0)
			{
				m_flavorBottle.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -v.x * 90));
				if(v.x < -0.3f)
				{
					// Cleared before pouring so that following frames do not start the pour again.
					m_accEnable = false;
					PourFlavor();
				}
					
			}
		}

		protected override void OnStart()
		{
			base.OnStart();

			m_gameUI.onClick += OnGameUIClick;
		}
		protected override void OnEnd()
		{
			base.OnEnd();
			m_gameUI.onClick -= OnGameUIClick;

			m_flavorScrollView.SetActive(false);
		}
		protected override void OnGameUIClick(GameObject go)
		{
			if (go.name == "Btn_Next")
			{
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button, 1f, 0, true);
				GuideManager.Instance.RemoveAllGuides();
				m_gameUI.ShowButton("Btn_Next", false);
				m_gameUI.ShowButton("Btn_Reset", false);
				GameDatas.Instance.m_flavorIndex = m_flavorIndex;
				OnNextStep(1, -1);
			}
			else if (go.name == "Btn_Reset")
			{
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_reset, 1f, 0, true);
				GuideManager.Instance.RemoveAllGuides();
				// Reset clears the board's added food and the chosen index, then replays the list
				// animation so a new flavour can be picked.
				m_board.GetComponent<Container>().Reset();
				m_flavorIndex = -1;
				m_flavorScrollView.SetActive(true);
				m_flavorScrollView.GetComponent<DragItemScrollViewController>().ShowAnimation();
				m_gameUI.ShowButton("Btn_Next", true);
				m_gameUI.ShowButton("Btn_Reset", false);
			}
		}
		/// <summary>
		/// Called when a dragged flavour item triggers the scroll view's drop action. It places the
		/// bottle at a fixed spot upright, shows the tilt guide and returns any previous item to
		/// the list. It then stores and hides the new item and switches the bottle sprite to that
		/// item's flavour.
		/// </summary>
		void OnFlavorSelected(GameObject go, Collider2D col)
		{
			if (m_isPour)
			{
				go.GetComponent<UGUIDrag>().BackPosition();
				return;
			}
			m_accEnable = true;
			m_flavorBottle.GetComponent<SpriteTouchEvent>().enabled = true;
			m_flavorBottle.transform.position = new Vector3(1.94f, -0.11f);
			m_flavorBottle.SetActive(true);
			m_flavorBottle.transform.localEulerAngles = Vector3.zero;
			go.transform.position = m_flavorBottle.transform.position;
			GuideManager.Instance.ShowGuideDisplay("tilt", m_flavorBottle.transform.position + new Vector3(-1, 1, 0));
			// Only one item can be loaded, so the earlier one is shown again and tweened back to
			// its slot.
			if (m_curBottle != null)
			{
				m_curBottle.SetActive(true);
				m_curBottle.transform.position = m_flavorBottle.transform.position;
				m_curBottle.GetComponent<UGUIDrag>().BackPosition();
			}

			go.transform.position = m_flavorBottle.transform.position;
			m_curBottle = go;

			GuideManager.Instance.RemoveGuideMove();
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice(), 1, 0, true);
			// The bottle image is chosen by the item's tag. Tag 2, for example, loads
			// dumpling/color/1/2.png under the root path.
			m_flavorBottle.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dumpling/color/1/" + go.GetComponent<BaseObject>().tag + ".png";
			Transform cap = m_flavorBottle.transform.Find("Cap");
			if (cap)
			{
				cap.gameObject.SetActive(true);
			}
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bottle_open, 1, 0, true);

			m_curBottle.SetActive(false);
		}
		/// <summary>
		/// Tap handler for the bottle; it pours straight away, just as a full tilt does.
		/// </summary>
		public void OnFlavorBottleClick()
		{
			PourFlavor();
		}

		/// <summary>
		/// Locks out further input and records the flavour. It installs both PourIngredient
		/// callbacks before calling DoPourIngredient, so they are in place when the pour starts.
		/// </summary>
		void PourFlavor()
		{
			m_isPour = true;
			m_accEnable = false;

			m_flavorBottle.GetComponent<SpriteTouchEvent>().enabled = false;

			GuideManager.Instance.RemoveAllGuides();
			m_flavorScrollView.SetActive(false);
			m_gameUI.ShowButton("Btn_Next", false);

			Transform cap = m_flavorBottle.transform.Find("Cap");

			if (cap)
			{
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bottle_open, 1, 0, true);
				cap.gameObject.SetActive(false);
			}
			// The tag of the loaded item becomes the flavour index used in every asset path below.
			m_flavorIndex = m_curBottle.GetComponent<BaseObject>().tag;
			Transform stream = m_flavorBottle.transform.Find("Stream");
			// For each pouring callback, the stream shows and a drip is added to the board. Its
			// sequence waits 0.8 s, grows to 1.5x over 1 s, fades to half over 1 s, adds the
			// dough, grows to 3x over 1 s and fades out over 1.5 s, about 5.3 s in all. Dough
			// images count from 1, so flavour 0 loads dough/1.png.
			m_flavorBottle.GetComponent<PourIngredient>().onPouring = () =>
			{
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_water_drop, 1, 0, true);
				if (stream)
				{
					stream.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dumpling/color/2/flow" + m_flavorIndex + ".png";
					stream.GetComponent<SpriteRenderer>().DOFade(1f, 0.3f);
				}

				GameObject drip = m_board.GetComponent<Container>().AddFood(AppConfigs.RootPath + "dumpling/color/2/drip" + m_flavorIndex + ".png", null, true, 1, new Vector3(0, 0.5f));
				Sequence seq = DOTween.Sequence();
				seq.AppendInterval(0.8f);
				seq.Append(drip.transform.DOScale(Vector3.one * 1.5f, 1f));
				seq.Append(drip.GetComponent<SpriteRenderer>().DOFade(0.5f, 1f));
				seq.AppendCallback(() =>
				{
					//dough
					m_board.GetComponent<Container>().AddFood(AppConfigs.RootPath + "dumpling/dough/dough/" + (m_flavorIndex + 1) + ".png", null, true, 2, m_dough.transform.localPosition);
				});
				seq.Append(drip.transform.DOScale(Vector3.one * 3f, 1f));
				seq.Append(drip.GetComponent<SpriteRenderer>().DOFade(0f, 1.5f));
			};
			// When the pour ends, the stream hides, a sparkle plays at the board centre and the
			// item goes back to the list. The pour lock is released, Next and Reset are shown, and
			// the bar images for the chosen flavour are loaded.
			m_flavorBottle.GetComponent<PourIngredient>().onPourFinish = () =>
			{
				//sparkle
				if (stream)
				{
					stream.GetComponent<SpriteRenderer>().DOFade(0f, 0.1f);
				}
				GameObject sparkGO;
				// Reuses a sparkle left by an earlier pour. A new one is named StarParticle so
				// that later pours find it.
				if (m_board.transform.Find("StarParticle"))
				{
					sparkGO = m_board.transform.Find("StarParticle").gameObject;
				}
				else
				{
					sparkGO = Material.Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Star") as GameObject);
					sparkGO.name = "StarParticle";
					sparkGO.transform.SetParent(m_board.transform, false);
				}

				sparkGO.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
				sparkGO.transform.localPosition = Vector3.zero;
				sparkGO.GetComponent<Particle2DSystem>().Play();

				if (m_curBottle != null)
				{
					m_curBottle.SetActive(true);
					m_curBottle.transform.position = m_flavorBottle.transform.position;
					m_curBottle.GetComponent<UGUIDrag>().BackPosition();
				}
				// With the bottle empty, the next drag end does not re-arm tilt.
				m_curBottle = null;
				m_isPour = false;
				m_gameUI.ShowButton("Btn_Next", true);
				m_gameUI.ShowButton("Btn_Reset", true);
				//dough
				for (int i = 0; i < 4; i++)
				{
					// Flavour 0, for example, loads bar/1/1.png through bar/1/4.png.
					LoadAssetURL("dumpling/dough/bar/" + (m_flavorIndex + 1) + "/" + (i + 1) + ".png");
				}
			};

			PourIngredient pourIngredient = m_flavorBottle.GetComponent<PourIngredient>();
			pourIngredient.DoPourIngredient();
		}
	}
}
