/*
 * Runs a three-stage mixing step. First, water and salt are poured into a bowl. Then three
 * spoonfuls of flour are loaded into a sieve and shaken into the bowl. Finally, the bowl is
 * stirred with a hand or electric tool until the mixer reports completion. The stages are chained
 * through one shared counter, m_addCount, plus m_sieveCount, and FinishAddIngredient turns on the
 * objects for each next stage. Pour, sieve and mix progress arrive through callbacks registered on
 * PourIngredient, DOTween sequences and MixMananger. Update only polls the accelerometer for the
 * sieve-shake gesture.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace JALVETRO
{
    public class MixCookieFlourLayer1 : BaseLayer
    {
        /// <summary>
        /// Values match the integer tag on each draggable's BaseObject; OnDragActionTrigger and
        /// OnDragBegin branch on them.
        /// </summary>
        private enum IngredientTag
        {
            eMixToolNormal = 0,
            eMixTollElectric = 1,
            eFloorSpoon = 2,
            eSalt = 3,
            eWater = 4
        }

        public GameObject m_bowl;
        public GameObject m_Ingredients;
		public GameObject m_water;
		public GameObject m_salt;
		public GameObject m_flour;
		public GameObject m_flourSpoon;
		public GameObject m_sieve;


        public GameObject m_mixToolElectricIcon;
        public GameObject m_mixToolNormalIcon;
        public GameObject m_mixToolElectric;
        public GameObject m_mixToolNormal;
        public GameObject m_mixCollider;

        /// <summary>
        /// The real mixing tool the player picked (electric or normal); it is null until a tool
        /// icon reaches the bowl, and OnFinish relies on it being set by then.
        /// </summary>
        private GameObject m_mixTool;


        public Material m_bowMat;
        public GameObject m_progress;

        /// <summary>
        /// Passed to DoMix as a flag while it is 0; nothing in this class changes it.
        /// </summary>
        private int m_mixCount = 0;
        /// <summary>
        /// Shared progress counter: water and salt each add 1, and FinishAddIngredient(0) fires on
        /// reaching 2. Each flour spoonful then adds 1, and flour ends at 5. The flour image index
        /// is also computed from it.
        /// </summary>
        private int m_addCount = 0;
        /// <summary>
        /// Number of completed sieve shakes (0 to 3); it also picks the bowl image through temp[2 -
        /// m_sieveCount].
        /// </summary>
        private int m_sieveCount = 0;

        /// <summary>
        /// Reference acceleration that each tilt is measured against; it is replaced every time a
        /// swing is counted.
        /// </summary>
        private Vector3 m_startAcc = Vector3.zero;
        /// <summary>
        /// True only while the sieve is waiting to be shaken; it also gates Update so no shake is
        /// counted during a running sieve animation.
        /// </summary>
        private bool m_accEnable = false;
        /// <summary>
        /// Swings counted toward the next sieve pour; 40 swings trigger one pour.
        /// </summary>
        private int m_accCount = 0;
        private int m_accStep = 0;
        
        private int m_sieveType = 0; // 0:cornflour 1:flour
        /// <summary>
        /// Hooks every child of m_Ingredients into the shared drop handler and the drag begin/end
        /// handlers before any ingredient can be dragged.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            foreach (Transform trans in m_Ingredients.transform)
            {
                if (trans.GetComponent<CollisionSpriteTool>())
                {
                    trans.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = this.OnDragActionTrigger;
                }

                if (trans.GetComponent<SpriteDrag>())
                {
                    trans.GetComponent<SpriteDrag>().OnBeginDragAction += this.OnDragBegin;
                    trans.GetComponent<SpriteDrag>().OnEndDragAction += this.OnDragEnd;
                }
            }

            m_progress.SetActive(true);

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 1f, 0.3f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_springrolls, 1f, 0.5f);

            ModuleManager.Instance.EnterModule("food1.0_core_corndog");
        }
        bool finished = false;
        /// <summary>
        /// Counts a "swing" each time the device's x acceleration moves more than 0.3 from the last
        /// recorded value. Every 40 swings, it runs one sieve pour. For example, readings
        /// alternating between -0.2 and 0.2 differ by 0.4, so each reading counts, and 40 of them
        /// call SieveFlour once.
        /// </summary>
        protected void Update()
        {
            if (!m_accEnable)
                return;

            Vector3 acc = Input.acceleration;
            if (m_accStep == 0 && Mathf.Abs(acc.x - m_startAcc.x) > 0.3f)
            {
                m_startAcc = acc;
                m_accCount++;
                // Resetting to 0 right after the modulo hit means the next pour needs another full
                // 40 swings.
                if (m_accCount % 40 == 0)
                {
                    m_accCount = 0;
                    SieveFlour();
                }
            }
        }
        /// <summary>
        /// Stops the looping mix sound so it cannot outlive the layer.
        /// </summary>
        protected override void OnEnd()
        {
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
        }
        /// <summary>
        /// Central drop handler, called when a dragged ingredient or tool hits its target collider.
        /// It starts the matching pour animation or installs the chosen mixing tool. For either
        /// mixing tool, it then configures the shared MixMananger and resets the progress bar.
        /// </summary>
        private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
        {
            GameObject obj = dragSprite.gameObject;

            int tag = obj.GetComponent<BaseObject>().tag;

            Debug.Log("==========tag==" + tag);

            // Only one pour or egg crack may run at a time; a drop made during one sends the
            // object back instead of starting a second.
            if (PourIngredient.isPouring || CrackEgg.isCracking)
            {
                dragSprite.BackPosition();
                return;
            }

            SortLayerManager sortLayerMgr = obj.GetComponent<SortLayerManager>();
            // Drops the object into the "Make" sort layer for the pour; OnDragBegin lifted it to
            // "Tool" while it was dragged.
            if (sortLayerMgr)
                sortLayerMgr.SetSortLayer("Make");

            if (tag == (int)IngredientTag.eWater)
            {
                GameObject particleWater;
                // Looks for a particle child named "waterParticle" under this layer and
                // instantiates it from Resources only if absent, so repeated water pours reuse one
                // emitter.
                if (transform.Find("waterParticle"))
                {
                    particleWater = transform.Find("waterParticle").gameObject;
                }
                else
                {
                    particleWater = GameObject.Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Water") as GameObject) as GameObject;
                    particleWater.name = "waterParticle";
                    particleWater.transform.SetParent(transform, false);
                }
                particleWater.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";

                GameObject particleWaterDrop;
                if (transform.Find("dropParticle"))
                {
                    particleWaterDrop = transform.Find("dropParticle").gameObject;
                }
                else
                {
                    particleWaterDrop = GameObject.Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/WaterDrop") as GameObject) as GameObject;
                    particleWaterDrop.name = "dropParticle";
                    particleWaterDrop.transform.SetParent(transform, false);
                }
                particleWaterDrop.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";

                PourIngredient water = obj.GetComponent<PourIngredient>();
                // Runs when the pour starts. It swaps the kettle to its pouring image, fades water
                // into the bowl, and places both particle systems at the kettle's spout trigger
                // before playing them.
                water.onPouring = ()=>{
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_juice, 1f, 0f);
                    obj.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "Ingredient/kettle1.png";
                    m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/inbowl/water1.png", m_bowMat, true, 3f);

                    particleWater.transform.position = obj.GetComponent<PourIngredient>().triggle.transform.position;
                    particleWater.GetComponent<Particle2DSystem>().Play();

                    particleWaterDrop.transform.position = obj.GetComponent<PourIngredient>().triggle.transform.position;
                    particleWaterDrop.GetComponent<Particle2DSystem>().Play();
                };
                // Stops the particles and counts this ingredient. If salt was already counted,
                // m_addCount reaches 2 and the flour stage opens.
                water.onPourFinish = () => {
                    particleWater.GetComponent<Particle2DSystem>().Stop();
                    particleWaterDrop.GetComponent<Particle2DSystem>().Stop();

                    m_addCount++;
                    if(m_addCount ==2)
                        FinishAddIngredient(0);

                    obj.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "Ingredient/kettle0.png";
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good, 1f, 0f);
                };
                water.DoPourIngredient();
            }
            else if (tag == (int)IngredientTag.eSalt)
            {
                // Unlike water, a fresh PourSugar particle is instantiated on every salt drop and
                // parented to the shaker. It is rotated by the negative of the shaker's
                // rotateAngle.
                GameObject particle = GameObject.Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/PourSugar") as GameObject) as GameObject;
                particle.transform.SetParent(obj.transform, false);
                particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
                particle.transform.localRotation = Quaternion.Euler(new Vector3(0,0,-obj.GetComponent<PourIngredient>().rotateAngle));
				PourIngredient salt = obj.GetComponent<PourIngredient>();
				salt.onPouring = ()=>{
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_salt_shaker, 1f, 0f);
					m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/inbowl/bowl_salt.png", m_bowMat, true, 3f);


                    particle.transform.position = obj.GetComponent<PourIngredient>().triggle.transform.position;
                    particle.GetComponent<Particle2DSystem>().Play();
				};
				salt.onPourFinish = ()=>{
                    particle.GetComponent<Particle2DSystem>().Stop();

					m_addCount++;
					// The same check as the water branch, so whichever of water or salt finishes
					// second opens the flour stage.
					if(m_addCount ==2)
						FinishAddIngredient(0);
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great, 1f, 0f);
				};
				salt.DoPourIngredient();
			}
			else if (tag == (int)IngredientTag.eFloorSpoon)
			{
                GameObject particle = null;
                // The flour particle is cached under the spoon's parent rather than this layer, so
                // it is found again on the next spoonful.
                if (obj.transform.parent.Find("PourFlour"))
                {
                    particle = obj.transform.parent.Find("PourFlour").gameObject;
                }
                else
                {
                    particle = GameObject.Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/PourFlour") as GameObject) as GameObject;
                    particle.name = "PourFlour";
                    particle.transform.SetParent(obj.transform.parent, false);
                }
                particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";

                // preStep is the m_addCount value at which the flour stage begins (after water and
                // salt), so m_addCount - preStep is the spoonful index 0, 1 or 2.
                int preStep = 2;
				// Empties the spoon into the sieve and sets the sieve's flour image. On the first
				// spoonful (m_addCount 2), sieve_flour5 is added before the indexed one. The index
				// then maps through temp: m_addCount 2 gives 4, 3 gives 2, and 4 gives 1.
				obj.GetComponent<PourIngredient>().onPouring = ()=>{
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pour_flour, 1f, 0f);

                    particle.transform.position = obj.GetComponent<PourIngredient>().triggle.transform.position;
                    particle.GetComponent<Particle2DSystem>().Play();

                    m_flourSpoon.GetComponent<Container>().PourFood(true, 2.5f);
                    int[] temp={4,2,1};
					if (m_addCount == preStep)
						m_sieve.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/inbowl/sieve_flour5.png", null, true, 1f);

                    Debug.Log("==============================m_addCount==="+m_addCount);
					m_sieve.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/inbowl/sieve_flour"+temp[m_addCount - preStep]+".png", null, true, 1f);
					};
                // After each spoonful, m_addCount grows by one. At 5 (three spoonfuls), the flour
                // bag and spoon fade out and the sieve stage starts. Otherwise the spoon flies
                // back and is refilled once its return tween (backDuring) has ended.
                obj.GetComponent<PourIngredient>().onPourFinish = () =>
                {
                    particle.GetComponent<Particle2DSystem>().Stop();

                    m_addCount++;
                    if (m_addCount >= preStep+3)
                    {
                        m_flour.GetComponent<UIEffect>().disAppear(true);
                        obj.GetComponent<UIEffect>().disAppear(true);
                        FinishAddIngredient(1);

                        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_fabulous, 1f, 0f);
                        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_sieve_flour, 1f, 0.8f);
                    }
                    else
                    {
                        obj.GetComponent<SpriteDrag>().BackPosition();

                        // The refill waits for the return tween so the full-spoon image appears
                        // only once the spoon is back at the bag.
                        Sequence seq = DOTween.Sequence();
                        seq.AppendInterval(obj.GetComponent<SpriteDrag>().backDuring);
                        seq.AppendCallback(()=>{
                            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_spoon, 1f, 0f);
                            obj.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/flour_spoon1.png",null,false,3f);
                        });
                    }
				};
				PourIngredient flourPour = obj.GetComponent<PourIngredient>();
				flourPour.DoPourIngredient();
			}
			else if (tag == (int)IngredientTag.eMixTollElectric)
			{
                // Choosing one mixer hides the other icon and shows the real tool above the bowl.
                // The electric tool sits at offset (1, 3) and the normal tool at (1, 1). The
                // dropped icon itself is hidden.
                m_mixToolNormalIcon.GetComponent<UIEffect>().disAppear(true);
				m_mixToolElectric.SetActive(true);
				m_mixTool = m_mixToolElectric;
				m_mixTool.transform.position = m_bowl.transform.position + new Vector3(1f, 3f, 0f);
                obj.GetComponent<UIEffect>().Restart();
                obj.SetActive(false);
            }
            else if (tag == (int)IngredientTag.eMixToolNormal)
            {
                m_mixToolElectricIcon.GetComponent<UIEffect>().disAppear(true);
                m_mixToolNormal.SetActive(true);
                m_mixTool = m_mixToolNormal;
                m_mixTool.transform.position = m_bowl.transform.position + new Vector3(1f, 1f, 0f);
                obj.GetComponent<UIEffect>().Restart();
                obj.SetActive(false);

            }

            // Setup shared by both tools: enable dragging on the real tool, reset MixMananger, and
            // configure it to mix the bowl's food root using the batter image path.
            if (tag == (int)IngredientTag.eMixTollElectric || tag == (int)IngredientTag.eMixToolNormal)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_hit, 1f, 0f);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_know_what_want, 1f, 0.3f);

                m_mixTool.GetComponent<SpriteDrag>().enabled = true;

                MixMananger.Instance.Reset();
                MixMananger.Instance.m_mixStartIndex = 0;
                MixMananger.Instance.m_mixNumbs = 3;
                // The normal tool needs 300 units per stage and the electric tool 200, so with 3
                // stages the electric mixer finishes in 600 units against 900.
                if(tag == (int)IngredientTag.eMixToolNormal)
                    MixMananger.Instance.m_mixSpeed = 300;
                else
                    MixMananger.Instance.m_mixSpeed = 200;
                MixMananger.Instance.m_mixRotateSpeed = 0;
                MixMananger.Instance.m_mixPath = AppConfigs.RootPath + "1springrolls/batter/batter";
                MixMananger.Instance.m_mixture = m_bowl.GetComponent<Container>().foodRoot;
                MixMananger.Instance.m_material = m_bowMat;
                // MixMananger calls this when mixing completes; OnFinish guards against repeated
                // calls.
                MixMananger.Instance.onMixFinishEvent = ()=>
                {
                    Debug.Log("========mix finished =======");
                    OnFinish();
                };
                MixMananger.Instance.onMixCallbackEvent = (int step)=>{
                    if (step == 1)
                    {
                        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_keep_stir_even, 1f, 0.3f);
                    }
                };

                // The bar is reset and set to Normal type, then filled manually from
                // OnToolHoverCollision.
                m_progress.SetActive(true);
                m_progress.GetComponent<UIEffect>().show();
                m_progress.GetComponent<Progress>().Reset();
                m_progress.GetComponent<Progress>().type = Progress.ProgressType.Normal;
			}
		}
		
		/// <summary>
		/// Lifts any dragged object into the "Tool" sort layer. For the flour spoon, its first drag
		/// (flag 0) fills the spoon and swaps the flour bag to its opened image. Setting flag to 1
		/// stops later drags from refilling here; refills after that come from the spoon's
		/// onPourFinish.
		/// </summary>
		public void OnDragBegin( SpriteDrag drag)
		{
			GameObject go = drag.gameObject;
            SortLayerManager sortLayerMgr = go.GetComponent<SortLayerManager>();
			if(sortLayerMgr)
				sortLayerMgr.SetSortLayer("Tool");

            int tag = go.GetComponent<BaseObject> ().tag;

			if (tag == (int)IngredientTag.eFloorSpoon)
			{
				if (go.GetComponent<BaseObject>().flag == 0)
				{
					go.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/flour_spoon1.png", null, false, 3f);
					m_flour.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "Ingredient/flour1.png";
				}
				go.GetComponent<BaseObject>().flag = 1;
				m_flourSpoon.GetComponent<SpriteRenderer>().enabled = true;
			}
		}
		
		public void OnDragEnd( SpriteDrag go)
		{
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
        }
        /// <summary>
        /// Fires while the mixing tool hovers over the bowl collider. It keeps the mix sound
        /// looping, advances MixMananger, and converts its count to a percentage. For the normal
        /// tool, the total is 3 × 300 = 900, so a mixCurrentCount of 450 shows 50%.
        /// </summary>
        public void OnToolHoverCollision(Collider2D col, SpriteDrag drag)
        {
            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_liquid_mix, 1f, true);

            if (m_mixCount ==0)
            {
                MixMananger.Instance.DoMix(true);
            }
            else
            {
                MixMananger.Instance.DoMix(false);
            }

            float totalMix = MixMananger.Instance.m_mixNumbs * MixMananger.Instance.m_mixSpeed;
            m_progress.GetComponent<Progress>().UpdateManualPercent(100.0f * MixMananger.Instance.mixCurrentCount / totalMix);
        }
		/// <summary>
		/// Leaving the bowl silences the mixing loop; mixing progress stays where it is.
		/// </summary>
		public void OnToolHoverOutCollision(Collider2D col, SpriteDrag drag)
		{
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
        }
		/// <summary>
		/// Releasing the electric mixer also stops its Agitator stick animation; releasing either
		/// mixer stops the mix sound.
		/// </summary>
		public void OnSpriteDragToolEnd( SpriteDrag drag)
		{
			Debug.LogError("========OnSpriteDragToolEnd =======");
			GameObject go = drag.gameObject;
            int tag = go.GetComponent<BaseObject>().tag;
            if (tag == (int)IngredientTag.eMixTollElectric)
			{
				Debug.LogError("========OnSpriteDragToolEnd ====1111===");
				m_mixTool.GetComponent<Agitator>().StopStickAnimation();
			}
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);


        }

        /// <summary>
        /// Tap entry point for the sieve; it does the same as a completed accelerometer shake.
        /// </summary>
        public void OnSieveClick()
        {
            SieveFlour();
        }
        /// <summary>
        /// Performs one sieve pour of a 2-second shake. Touch and the accelerometer are disabled
        /// first so no second pour can start mid-shake. The sieve's top layer is emptied and a bowl
        /// flour layer is added. Its image index goes temp[2]=1, temp[1]=2, then temp[0]=4 as
        /// m_sieveCount rises from 0 to 2.
        /// </summary>
        private void SieveFlour()
        {
            GameObject curSievel = m_sieve;

            GuideManager.Instance.RemoveAllGuides();

            curSievel.GetComponent<SpriteTouchEvent>().enabled = false;
            m_accEnable = false;
            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_shake, 1f, true);

            curSievel.GetComponent<SpriteTouchEvent>().enabled = false;
            curSievel.GetComponent<Container>().PourFoodLastLayer(1.6f);
            int[] temp ={4,2,1};

            // m_sieveType selects the cornflour or flour image set; FinishAddIngredient(1) sets it
            // to 1 before the sieve is enabled.
            if(m_sieveType == 0)
                m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/inbowl/sieve_cornflour"+ temp[2 - m_sieveCount]+".png", m_bowMat, true, 1f);
            else
                m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/inbowl/sieve_flour" + temp[2 - m_sieveCount] + ".png", m_bowMat, true, 1f);

            curSievel.GetComponent<FlourFall>().ShowAnimation();

            Sequence seq = DOTween.Sequence();
            seq.Append(curSievel.transform.DOShakePosition(2, 0.5f, 5, 0));
            // Runs after the shake tween. It counts the pour and stops the fall animation and
            // sound. After the third pour, the sieve fades out and the mixing stage opens;
            // otherwise the shake guide is shown and input is re-enabled for the next pour.
            seq.AppendCallback(()=>{
                m_sieveCount++;
                curSievel.GetComponent<FlourFall>().StopAnimation();
                AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_shake);
                if (m_sieveCount >= 3)
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good_job, 1f, 0f);
                    curSievel.GetComponent<UIEffect>().disAppear(true);
                    FinishAddIngredient(2);
                }
                else
                {
                    GuideManager.Instance.ShowGuideDisplay("shake", curSievel.transform.position + new Vector3(0f, 1f, 0f));
                    curSievel.GetComponent<SpriteTouchEvent>().enabled = true;
                    m_accEnable = true;
                }
            });
        }

        /// <summary>
        /// Opens the next stage by its index. Step 0 follows water and salt, step 1 follows three
        /// flour spoonfuls, and step 2 follows three sieve pours.
        /// </summary>
        private void FinishAddIngredient( int step)
		{
            if(step ==0)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 1f, 0f);
                m_flour.SetActive(true);
                m_flourSpoon.SetActive(true);
                m_sieve.SetActive(true);
                // The sieve is shown now but stays untouchable until the flour is in; step 1
                // enables it.
                m_sieve.GetComponent<SpriteTouchEvent>().enabled = false;
            }
            else if(step ==1)
            {
                m_sieveType = 1;
                // Resets the shake count so SieveFlour's temp[2 - m_sieveCount] lookup starts at
                // index 2.
                m_sieveCount = 0;
                GuideManager.Instance.ShowGuideDisplay("shake", m_sieve.transform.position + new Vector3(0f, 1f, 0f));
                m_sieve.GetComponent<SpriteTouchEvent>().enabled = true;
                m_accEnable = true;
            }
            else if(step ==2)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 1f, 0f);
                ShowMixTool();
            }
        }
        /// <summary>
        /// Shows both mixer icons and wires every handler the mixing stage needs. Icon drags are
        /// enabled only when each icon's show animation ends. Drops on the icons go to
        /// OnDragActionTrigger. Hover and release events on both real tools go to the hover
        /// handlers and OnSpriteDragToolEnd.
        /// </summary>
        private void ShowMixTool()
        {
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_try_automatic_mixer, 1f, 0.5f);

            m_mixCollider.SetActive (true);
            m_mixToolElectricIcon.SetActive(true);
            m_mixToolNormalIcon.SetActive(true);
            m_mixToolNormalIcon.GetComponent<SpriteDrag>().enabled = false;
            m_mixToolElectricIcon.GetComponent<SpriteDrag>().enabled = false;
            m_mixToolNormalIcon.GetComponent<UIEffect>().OnShowEnd += ()=>{
                m_mixToolNormalIcon.GetComponent<SpriteDrag>().enabled = true;
            };
            m_mixToolElectricIcon.GetComponent<UIEffect>().OnShowEnd += ()=>
            {
                m_mixToolElectricIcon.GetComponent<SpriteDrag>().enabled = true;
            };

            m_mixToolElectricIcon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = this.OnDragActionTrigger;
            m_mixToolNormalIcon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = this.OnDragActionTrigger;


            m_mixToolElectricIcon.GetComponent<SpriteDrag>().OnBeginDragAction += this.OnDragBegin;
            m_mixToolElectricIcon.GetComponent<SpriteDrag>().OnEndDragAction += this.OnDragEnd;
            m_mixToolNormalIcon.GetComponent<SpriteDrag>().OnBeginDragAction += this.OnDragBegin;
            m_mixToolNormalIcon.GetComponent<SpriteDrag>().OnEndDragAction += this.OnDragEnd;


            CollisionSpriteTool collisionToolEle = m_mixToolElectric.GetComponent<CollisionSpriteTool>();
            collisionToolEle.m_onHoverCollisions += this.OnToolHoverCollision;
            collisionToolEle.m_onHoverOutCollisions += this.OnToolHoverOutCollision;
            m_mixToolElectric.GetComponent<SpriteDrag>().OnEndDragAction += this.OnSpriteDragToolEnd;

            CollisionSpriteTool collisionTool = m_mixToolNormal.GetComponent<CollisionSpriteTool>();
            collisionTool.m_onHoverCollisions += this.OnToolHoverCollision;
            collisionTool.m_onHoverOutCollisions += this.OnToolHoverOutCollision;
            m_mixToolNormal.GetComponent<SpriteDrag>().OnEndDragAction += this.OnSpriteDragToolEnd;
        }

        /// <summary>
        /// The finished flag makes this run once even if the mix-finish event fires again. It
        /// disables and hides the tool, hides the progress bar, and advances after 1 second.
        /// </summary>
        private void OnFinish()
        {
            if (finished)
                return;


            finished = true;

            m_mixTool.GetComponent<SpriteDrag>().enabled = false;
            m_mixTool.GetComponent<UIEffect>().disAppear();

            m_progress.GetComponent<UIEffect>().disAppear();

            OnNextStep(1f);
        }
    }
}
