/*
 * Runs the noodle-boiling step. The player drags a kettle, a thermometer and a plate onto the pot,
 * and each drop starts an animation chain that unlocks the next tool. Start wires the same drag
 * handlers to all three draggables, and OnDragActionTrigger branches on each one's BaseObject tag.
 * The finished water pour activates the thermometer, and dropping the thermometer shows
 * m_timeFrame. Its confirmation (OnTimeFrameOK) clicks the stove switch and reveals the plate.
 * Pouring the plate calls DoCook, which hands over to the next step through OnNextStep 15 seconds
 * later.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALVETRO{
	public class CookNoodleLayer : BaseLayer
	{
		/// <summary>
		/// Compared against the dragged object's BaseObject.tag in OnDragActionTrigger: eWater is
		/// 0, eTemp 1 and ePlate 2, so reordering the members changes which branch each object
		/// takes.
		/// </summary>
		private enum IngredientTag
		{

			eWater = 0,
			eTemp,
			ePlate,

		};

		public GameObject m_pot, m_stove;
		public GameObject m_plate, m_water, m_temperature;
		public Particle2DSystem m_smoke0, m_smoke1, m_smoke2;
		public Particle2DSystem m_bubble;
		public StoveButtonFrame m_timeFrame;
		public GameObject m_progress;

		/// <summary>
		/// Stays -1 until Start copies GameDatas.Instance.m_flavorIndex; the value becomes a folder
		/// in sprite paths, e.g. 3 gives "noodles/noodle/noodle/3/4.png" for both plate and pot.
		/// </summary>
		private int m_flavorIndex = -1;


		// Init
		protected override void Start()
		{
			base.Start();

			m_flavorIndex = GameDatas.Instance.m_flavorIndex;


			// The plate is filled with the flavor's noodle sprite up front, so it is ready when
			// the PointTo callback in OnTimeFrameOK activates it.
			m_plate.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/noodle/noodle/" + m_flavorIndex + "/4.png", null, false, 0, new Vector2(0.03f, 0.18f));
			m_plate.GetComponent<SpriteDrag>().OnBeginDragAction += new System.Action<SpriteDrag>(OnDragBegin);
			m_plate.GetComponent<SpriteDrag>().OnEndDragAction += new System.Action<SpriteDrag>(OnDragEnd);
			m_plate.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = new CollisionSpriteTool.DragActionTrigger(OnDragActionTrigger);
			// The plate cannot be dragged until its UIEffect show finishes; the OnShowEnd handler
			// below then points a guide at the pot and re-enables dragging.
			m_plate.GetComponent<SpriteDrag>().enabled = false;
			m_plate.GetComponent<UIEffect>().OnShowEnd += () => {
				GuideManager.Instance.ShowGuideMove(m_plate.transform.position, m_pot.transform.position, true);
				m_plate.GetComponent<SpriteDrag>().enabled = true;
			};


			m_water.GetComponent<SpriteDrag>().OnBeginDragAction += new System.Action<SpriteDrag>(OnDragBegin);
			m_water.GetComponent<SpriteDrag>().OnEndDragAction += new System.Action<SpriteDrag>(OnDragEnd);
			m_water.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = new CollisionSpriteTool.DragActionTrigger(OnDragActionTrigger);

			m_temperature.GetComponent<SpriteDrag>().OnBeginDragAction += new System.Action<SpriteDrag>(OnDragBegin);
			m_temperature.GetComponent<SpriteDrag>().OnEndDragAction += new System.Action<SpriteDrag>(OnDragEnd);
			m_temperature.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = new CollisionSpriteTool.DragActionTrigger(OnDragActionTrigger);


			// Each guide is drawn when that tool's show effect ends, not in Start;
			// OnDragActionTrigger clears all guides once any tool lands.
			m_water.GetComponent<UIEffect>().OnShowEnd += () => {
				GuideManager.Instance.ShowGuideMove(m_water.transform.position, m_pot.transform.position, true);
			};

			m_temperature.GetComponent<UIEffect>().OnShowEnd += () => {
				GuideManager.Instance.ShowGuideMove(m_temperature.transform.position, m_pot.transform.position, true);
			};


			// Assigned with =, so it replaces any handler the frame already had; this is the only
			// link from the time frame to the stove and boiling sequence.
			m_timeFrame.onFrameOK = OnTimeFrameOK;

			m_progress.SetActive(true);
		}

		// True start
		protected override void OnStart()
		{
			base.OnStart();
		}


		void Update()
		{

		}

		private void OnTimeFrameOK()
		{
			// The passed callback reveals the plate, blinks the thermometer and slides it out of
			// the way.
			m_temperature.GetComponent<Temperature>().PointTo(-160, 10, ()=>{
				m_plate.SetActive(true);

				AudioManager.Instance.PlayMusic(SoundConifgs.Sound_press);

				Sequence seq = DOTween.Sequence();
				// With Ease.Flash the 16 is the number of flashes, so the 1-second fade toward
				// half alpha blinks instead of fading smoothly.
				seq.Append(m_temperature.GetComponent<SpriteRenderer>().DOFade(0.5f, 1).SetEase(Ease.Flash, 16, 1));
				seq.AppendInterval(0.5f);
				seq.AppendCallback(() => {
					AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_press);
				});
				seq.AppendInterval(0.5f);
				// Join runs the 0.5-second Y move alongside the 1-second X move, so the
				// thermometer reaches y = 1 halfway while still travelling to x = 6.
				seq.Append(m_temperature.transform.DOMoveX(6, 1));
				seq.Join(m_temperature.transform.DOMoveY(1, 0.5f));
			});

			// These run at once, in parallel with PointTo above, not inside its callback.
			AudioManager.Instance.PlayMusic(SoundConifgs.Sound_fire_loop);
			m_stove.GetComponent<Stove>().SwitchEnable = true;
			m_stove.GetComponent<Stove>().OnSwitchClick();

			// Timeline from here: smoke0 at 3 s, smoke1 at 6 s, and the boiling effects at 9 s.
			Sequence seq2 = DOTween.Sequence();
			seq2.AppendInterval(3);
			seq2.AppendCallback(() => m_smoke0.gameObject.SetActive(true));
			seq2.AppendInterval(3);
			seq2.AppendCallback(() => m_smoke1.gameObject.SetActive(true));
			seq2.AppendInterval(3);
			seq2.AppendCallback(() => {
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_beautiful);
				// SetLoops(-1) repeats the 0.3-second shake of the pot's food without end.
				m_pot.GetComponent<Container>().foodRoot.transform.DOShakePosition(0.3f, 0.03f, 40).SetLoops(-1);
				AudioManager.Instance.PlayMusic(SoundConifgs.Sound_water_boiling);
				m_bubble.gameObject.SetActive(true);
			});
		}

		private void DoCook()
		{
			m_progress.SetActive(true);
			// Reset and type are applied before show and UpdatePercent, so the bar restarts for
			// this step.
			m_progress.GetComponent<Progress>().Reset();
			m_progress.GetComponent<Progress>().type = Progress.ProgressType.Normal;
			m_progress.GetComponent<UIEffect>().show();
			m_progress.GetComponent<Progress>().UpdatePercent(100, 15);

			// Callbacks fire at 2 s (smoke2) and at 2 + 13 = 15 s, matching the 15 given to
			// UpdatePercent. At 15 s the bar is hidden, the boiling and fire loops stop, and
			// OnNextStep advances.
			Sequence seq2 = DOTween.Sequence();
			seq2.AppendInterval(2);
			seq2.AppendCallback(() => m_smoke2.gameObject.SetActive(true));
			seq2.AppendInterval(13);
			seq2.AppendCallback(() => {
				m_progress.GetComponent<UIEffect>().disAppear(true);
				AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_water_boiling);
				AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_fire_loop);
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ding);
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_well_done, 1, 0.3f);
				OnNextStep(1f, -1);
			});
		}


		/// <summary>
		/// Moves the dragged sprite to the "Tool" sorting layer only when it has a
		/// SortLayerManager; other objects keep their layer.
		/// </summary>
		private void OnDragBegin(SpriteDrag dragSprite) {
			GameObject target = dragSprite.gameObject;
			SortLayerManager sortLayer = target.GetComponent<SortLayerManager>();
			if (sortLayer) {
				sortLayer.SetSortLayer("Tool");
			}
		}

		private void OnDragEnd(SpriteDrag dragSprite) {
		}

		/// <summary>
		/// Raised by CollisionSpriteTool for any of the three tools; the tag checks are exclusive,
		/// so at most one branch runs.
		/// </summary>
		private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
		{
			GameObject target = dragSprite.gameObject;


			BaseObject obj = target.GetComponent<BaseObject>();

			GuideManager.Instance.RemoveAllGuides();

			if (obj.tag == (int)IngredientTag.eWater)
			{
				GameObject particleWater, particleWaterDrop;
				// Emitters are looked up by name under this layer and created only on first use,
				// so later pours reuse the same two objects.
				if (transform.Find("waterParticle"))
				{
					particleWater = transform.Find("waterParticle").gameObject;
				}else{
					particleWater = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Water") as GameObject);
					particleWater.name = "waterParticle";
					particleWater.transform.SetParent(transform, false);
				}

				particleWater.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";

				if (transform.Find("dropParticle"))
				{
					particleWaterDrop = transform.Find("dropParticle").gameObject;
				}else{
					particleWaterDrop = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/WaterDrop") as GameObject);
					particleWaterDrop.name = "dropParticle";
					particleWaterDrop.transform.SetParent(transform, false);
				}

				particleWaterDrop.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";

				PourIngredient pour = target.GetComponent<PourIngredient>();
				// onPouring and onPourFinish are assigned, not added, so each trigger replaces the
				// previous handlers.
				pour.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_juice);
					target.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "Ingredient/kettle1.png";
					m_pot.GetComponent<Container>().AddFood(AppConfigs.RootPath + "tool/stove/pan_water1.png", null, true, 3, new Vector2(0.1f, 0.04f));

					// Both emitters are moved to the kettle's triggle point at pour time, since
					// the kettle can be anywhere when it is dropped.
					particleWater.transform.position = target.GetComponent<PourIngredient>().triggle.transform.position;
					particleWater.GetComponent<Particle2DSystem>().Play();
					particleWaterDrop.transform.position = target.GetComponent<PourIngredient>().triggle.transform.position;
					particleWaterDrop.GetComponent<Particle2DSystem>().Play();
				};

				pour.onPourFinish = () => {
					particleWater.GetComponent<Particle2DSystem>().Stop(false);
					particleWaterDrop.GetComponent<Particle2DSystem>().Stop(false);

					// The thermometer is activated only here, so it cannot be used before the
					// water is poured.
					m_temperature.SetActive (true);

					target.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "Ingredient/kettle0.png";
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_talented);
				};

				pour.DoPourIngredient();
			}

			if (obj.tag == (int)IngredientTag.eTemp)
			{
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit, 1, 0.4f);
				// Move and tilt run together over 0.5 s; the offset (-0.3, 0.5) puts the
				// thermometer above and left of the pot centre.
				target.transform.DOMove(m_pot.transform.position + new Vector3(-0.3f, 0.5f), 0.5f);
				target.transform.DOLocalRotate(new Vector3(0, 0, 10), 0.5f, RotateMode.Fast).OnComplete(() =>
				{
					// Unlike the water emitters, a new DipWater object is instantiated every time
					// this completes.
					GameObject particle = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/DipWater") as GameObject);
					particle.name = "DipWaterParticle";
					particle.transform.SetParent (transform, false);
					particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
					particle.transform.position = m_pot.transform.position; ;

					m_timeFrame.gameObject.SetActive(true);
					m_timeFrame.ShowFrame(true);


				});
			}

			if (obj.tag == (int)IngredientTag.ePlate)
			{
				PourIngredient pour = target.GetComponent<PourIngredient>();
				pour.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit);
					// The plate's food is poured out while noodle and water sprites are added to
					// the pot, so the noodles appear to move across.
					m_plate.GetComponent<Container>().PourFood(true, 0.5f);
					m_pot.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/noodle/noodle/" + m_flavorIndex + "/4.png", null, true, 2, new Vector2(0.03f, -0.3f));
					m_pot.GetComponent<Container>().AddFood(AppConfigs.RootPath + "dumpling/tool/pan_water1.png", null, true, 0.3f, new Vector2(0.13f, 0.28f));
				};

				pour.onPourFinish = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob());
					// Cooking starts only once the plate's pour animation has finished.
					DoCook();
				};

				pour.DoPourIngredient();

			}

		}
	}

}
