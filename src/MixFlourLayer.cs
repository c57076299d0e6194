/*
 * Drives a batter-making step: the player pours water and salt into a bowl, spoons flour into a
 * sieve three times, shakes the sieve three times by tap or by tilting the device, then picks a
 * hand or electric mixer and stirs until mixing completes. Start connects the drag callbacks of
 * each child of m_Ingredients to OnDragActionTrigger, OnDragBegin and OnDragEnd, and each drop is
 * routed by the dragged object's BaseObject tag. Stage changes meet in FinishAddIngredient,
 * reached when m_addCount hits 2 after water and salt, when it reaches 5 after three spoonfuls,
 * and when m_sieveCount reaches 3. ShowMixTool then hooks the mixer tools, whose hover callbacks
 * feed the shared MixMananger singleton configured by ResetMix; six fast strokes spill the batter
 * and restart mixing. OnFinish runs once and hands over to the next step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace JALVETRO
{
	public class MixFlourLayer : BaseLayer 
	{
        /// icon index 内部定义
        enum IngredientTag
        {
            /// <summary>
            /// Values are compared with the BaseObject tag of the dragged object; ResetMix and
            /// OnDragBegin use the literals 0 and 2 for eMixToolNormal and eFloorSpoon, so
            /// renumbering these breaks them.
            /// </summary>
            eMixToolNormal    = 0,
            eMixTollElectric  = 1,
            eFloorSpoon       = 2,
            eSalt             = 3,
            eWater            = 4,
        };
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
        /// The mixer chosen in OnDragActionTrigger, either m_mixToolElectric or m_mixToolNormal; it
        /// stays null until a mixer icon is dropped, and ResetMix, the hover handler and OnFinish
        /// all dereference it.
        /// </summary>
        private GameObject m_mixTool;

        public Material m_bowMat;
		public GameObject m_progress;

		public ScreenCaptureRect m_capture;
		/// <summary>
		/// Snapshot of the bowl contents taken once in ShowMixTool before mixing starts; the spill
		/// sequence redraws the bowl from it.
		/// </summary>
		private Texture2D m_mixtureTextrue = null;
		/// <summary>
		/// Chooses the argument passed to MixMananger.DoMix: true while it is 0.
		/// </summary>
		private int m_mixCount = 0;
		/// <summary>
		/// Pour count shared by water, salt and flour: 2 after water and salt, then three flour
		/// spoonfuls bring it to 5.
		/// </summary>
		private int m_addCount = 0;
		/// <summary>
		/// Completed sieve passes, 0 to 3; set back to 0 when the flour stage ends.
		/// </summary>
		private int m_sieveCount = 0;
		/// <summary>
		/// Gates Update so tilt shaking only counts while the sieve waits for a shake; cleared
		/// during each sieve animation.
		/// </summary>
		private bool m_accEnable = false;
		/// <summary>
		/// Number of qualifying tilt swings since the last sieve pass.
		/// </summary>
		private int m_accCount = 0;
		private int m_accStep = 0;
		/// <summary>
		/// 0 selects the cornflour bowl images in SieveFlour and any other value the flour images;
		/// set to 1 when flour sieving starts.
		/// </summary>
		private int m_sieveType = 0;
		/// <summary>
		/// Baseline acceleration that each new reading is compared against.
		/// </summary>
		private Vector3 m_startAcc = new Vector3();


		/// <summary>
		/// Tool position at the previous hover callback; Vector3.zero means no sample yet, so the
		/// next callback stores the current position and measures zero movement.
		/// </summary>
		private Vector3 m_toolPosition = new Vector3();
		/// <summary>
		/// Fast strokes in the current drag; reset on drag end and hover exit, and reaching 6
		/// spills the batter.
		/// </summary>
		private int m_fastCount = 0;
		/// <summary>
		/// Hooks only the children of m_Ingredients that carry the matching components; the mixer
		/// icons are wired later in ShowMixTool.
		/// </summary>
		protected override void Start()
		{
			base.Start ();
			foreach (Transform item in m_Ingredients.transform) {
				if(item.GetComponent<CollisionSpriteTool>()){
					item.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
				}
				if(item.GetComponent<SpriteDrag>()){
					item.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
					item.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
				}
			}
			m_progress.SetActive(true);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide,1f,0.3f,true);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_springrolls,1f,0.5f,true);

            ModuleManager.Instance.EnterModule("food1.0_core_springrolls",false);
		}
		protected void Update()
		{
			// Tilt shaking: each time x acceleration moves more than 0.3 from the baseline, the
			// baseline jumps to the new reading and one swing is counted; every 40th swing
			// triggers one sieve pass.
			if(!m_accEnable){
				return;
			}
			Vector3 acc = Input.acceleration;
			if (m_accStep == 0) {
				if (Mathf.Abs(acc.x - m_startAcc.x) > 0.3f) {
					m_startAcc = acc;
					m_accCount++;
					if(m_accCount % 40 == 0) {
						m_accCount = 0;
						SieveFlour ();
					}


				}

			}
		}
		/// <summary>
		/// Stops the looping stir sound when the layer ends.
		/// </summary>
		protected override void OnEnd()
		{
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
		}
		/// <summary>
		/// Guards OnFinish so the finishing sequence and OnNextStep run at most once.
		/// </summary>
		private bool finished = false;
		/// <summary>
		/// Drop handler for every ingredient and mixer icon that reaches its target; a drop while a
		/// pour or egg crack is in progress sends the object back unchanged.
		/// </summary>
		private void OnDragActionTrigger(SpriteDrag dragSprite,CollisionSpriteTool tool)
		{
			GameObject go = dragSprite.gameObject;
			int tag = go.GetComponent<BaseObject>().tag;
			Debug.Log("=========="+"tag=="+tag);
			if(PourIngredient.isPouring ||CrackEgg.isCracking){
				dragSprite.BackPosition();
				return;
			}
			SortLayerManager layer= go.GetComponent<SortLayerManager>();
			if(layer){
				// Draws the dropped object on the "Make" sorting layer while it acts; OnDragBegin
				// had moved it to "Tool".
				layer.SetSortLayer ("Make");
			}
			if(tag ==(int)IngredientTag.eWater) {
                 //水
				GameObject particleWater;
				GameObject particleWaterDrop;
				// Reuses the water particle objects under this layer if an earlier pour created
				// them, so repeated pours don't stack new instances.
				if(transform.Find ("waterParticle")){
					particleWater =transform.Find ("waterParticle").gameObject;
				}else{
					particleWater = Instantiate(Resources.Load(AppConfigs.RootPath+"Prefab/Water")as GameObject);
					particleWater.name ="waterParticle";
					particleWater.transform.SetParent(transform,false);
				}
				particleWater.GetComponent<Particle2DSystem>().sortingLayerName ="MakeFront";
				if(transform.Find ("dropParticle")){
					particleWaterDrop = transform.Find ("dropParticle").gameObject;
				}else{
					particleWaterDrop = Instantiate(Resources.Load(AppConfigs.RootPath+"Prefab/WaterDrop")as GameObject);
					particleWaterDrop.name ="dropParticle";
					particleWaterDrop.transform.SetParent(transform,false);
				}
				particleWaterDrop.GetComponent<Particle2DSystem>().sortingLayerName ="MakeFront";
				PourIngredient pour = go.GetComponent<PourIngredient>();
				// While pouring, the kettle switches to its tilted sprite, water is added to the
				// bowl image, and both particle systems emit from the PourIngredient trigger
				// point.
				pour.onPouring =()=>{
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_juice,1f,0f,true);
					go.GetComponent<DynamicAsset>().url =AppConfigs.RootPath+"Ingredient/kettle1.png";
					m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath+"Ingredient/inbowl/water1.png",m_bowMat,true,3f);
					particleWater.transform.position =go.GetComponent<PourIngredient>().triggle.transform.position;
					particleWater.GetComponent<Particle2DSystem>().Play();
					particleWaterDrop.transform.position =go.GetComponent<PourIngredient>().triggle.transform.position;
					particleWaterDrop.GetComponent<Particle2DSystem>().Play();
				};
				pour.onPourFinish =()=>{
					particleWater.GetComponent<Particle2DSystem>().Stop(false);
					particleWaterDrop.GetComponent<Particle2DSystem>().Stop(false);
					// Water and salt each add one; whichever finishes second brings the count to 2
					// and reveals the flour, spoon and sieve.
					m_addCount ++;
					if(m_addCount == 2){
						FinishAddIngredient (0);
					}
					go.GetComponent<DynamicAsset>().url =AppConfigs.RootPath+"Ingredient/kettle0.png";
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good,1f,0f,true);
				};
				pour.DoPourIngredient();
			}else if(tag==(int)IngredientTag.eSalt) {
                 //盐
				GameObject particle = Instantiate(Resources.Load(AppConfigs.RootPath+"Prefab/PourSugar")as GameObject);
				particle.transform.SetParent(go.transform,false);
				particle.GetComponent<Particle2DSystem>().sortingLayerName ="MakeFront";
				particle.transform.localRotation = Quaternion.Euler(new Vector3(0f,0f,-go.GetComponent<PourIngredient>().rotateAngle));
				PourIngredient pour = go.GetComponent<PourIngredient>();
				pour.onPouring =()=>{
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_salt_shaker,1f,0f,true);
					m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath+"Ingredient/inbowl/bowl_salt.png",m_bowMat,true,3f);
					particle.transform.position =go.GetComponent<PourIngredient>().triggle.transform.position;
					particle.GetComponent<Particle2DSystem>().Play();
				};
				pour.onPourFinish =()=>{
					particle.GetComponent<Particle2DSystem>().Stop(false);
					m_addCount ++;
					if(m_addCount == 2){
						FinishAddIngredient (0);
					}
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great,1f,0f,true);
				};
				pour.DoPourIngredient();
			}else if(tag==(int)IngredientTag.eFloorSpoon) {
                 //勺子
				GameObject particle = null;
				// Reuses the flour particle under the spoon's parent when it already exists.
				if(go.transform.parent.Find ("PourFlour")){
					particle =go.transform.parent.Find ("PourFlour").gameObject;
				}else{
					particle = Instantiate(Resources.Load(AppConfigs.RootPath+"Prefab/PourFlour")as GameObject);
					particle.name ="PourFlour";
					particle.transform.SetParent(go.transform.parent,false);
				}
				particle.GetComponent<Particle2DSystem>().sortingLayerName ="MakeFront";
				// Flour spoonfuls are counted from m_addCount 2, after water and salt.
				int step = 2;
				go.GetComponent<PourIngredient>().onPouring =()=>{
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pour_flour,1f,0f,true);
					particle.transform.position =go.GetComponent<PourIngredient>().triggle.transform.position;
					particle.GetComponent<Particle2DSystem>().Play();
					m_flourSpoon.GetComponent<Container>().PourFood(true,2.5f);
					// Sieve image per spoonful: m_addCount 2, 3 and 4 give index 0, 1 and 2, so
					// sieve_flour4, sieve_flour2 and sieve_flour1; the first spoonful also adds
					// sieve_flour5 before it.
					int[] num = new int[]{4,2,1};
					if(m_addCount == step){
						m_sieve.GetComponent<Container>().AddFood(AppConfigs.RootPath+"Ingredient/inbowl/sieve_flour5.png",null,true,1f);
					}
					Debug.Log("==============================m_addCount==="+m_addCount);
					m_sieve.GetComponent<Container>().AddFood(AppConfigs.RootPath+"Ingredient/inbowl/sieve_flour"+num[m_addCount-step]+".png",null,true,1f);

				};
				go.GetComponent<PourIngredient>().onPourFinish =()=>{
					particle.GetComponent<Particle2DSystem>().Stop(false);
					m_addCount ++;
					// At 5, the third spoonful, the flour and spoon disappear and sieving begins;
					// otherwise the spoon goes back and is refilled once its return time
					// backDuring has passed.
					if(m_addCount >= step+3){
						m_flour.GetComponent<UIEffect>().disAppear(true);
						go.GetComponent<UIEffect>().disAppear(true);
						FinishAddIngredient (1);
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_fabulous,1f,0f,true);
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_sieve_flour,1f,0.8f,true);
					}else{
						go.GetComponent<SpriteDrag>().BackPosition();
						Sequence seq =DOTween.Sequence();
						seq.AppendInterval(go.GetComponent<SpriteDrag>().backDuring)
							.AppendCallback(()=>{
								AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_spoon,1f,0f,true);
								go.GetComponent<Container>().AddFood(AppConfigs.RootPath+"Ingredient/flour_spoon1.png",null,false,3f);
							});
					}
				};
				PourIngredient pourFlour = go.GetComponent<PourIngredient>();
				pourFlour.DoPourIngredient();
			} else if(tag ==(int)IngredientTag.eMixTollElectric) {
                 //电动搅拌机
				(m_mixToolNormalIcon.GetComponent<UIEffect>()).disAppear(true);
				m_mixToolElectric.SetActive(true);
				m_mixTool = m_mixToolElectric;
				m_mixTool.transform.position = m_bowl.transform.position+ new Vector3(1f,3f);
				go.GetComponent<UIEffect>().Restart();
				go.SetActive(false);
			}else if(tag ==(int)IngredientTag.eMixToolNormal) {
                //普通的搅拌机
				m_mixToolElectricIcon.GetComponent<UIEffect>().disAppear(true);
				m_mixToolNormal.SetActive(true);
				m_mixTool = m_mixToolNormal;
				m_mixTool.transform.position = m_bowl.transform.position+ new Vector3(1f,1f);
				go.GetComponent<UIEffect>().Restart();
				go.SetActive(false);
			}

			//电动搅拌机  标准搅拌机
			if( tag ==(int)IngredientTag.eMixToolNormal || tag ==(int)IngredientTag.eMixTollElectric)
			{
                 
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_hit,1f,0f,true);
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_know_what_want,1f,0.3f,true);
				m_mixTool.GetComponent<SpriteDrag>().enabled = true;
				ResetMix();
			}
		}
		/// <summary>
		/// Configures the shared MixMananger for this bowl and resets the progress bar; runs when a
		/// mixer is picked and again after a spill. It uses three mix steps at speed 300 for the
		/// hand mixer (tag 0) and 200 for the electric one; the hover handler divides progress by
		/// their product, 900 or 600.
		/// </summary>
		private void ResetMix()
		{
			int tag = m_mixTool.GetComponent<BaseObject>().tag;
			MixMananger.Instance.Reset();
			MixMananger.Instance.m_mixStartIndex = 0;
			MixMananger.Instance.m_mixNumbs = 3;
			if(tag == 0){
				MixMananger.Instance.m_mixSpeed = 300;
			}else{
				MixMananger.Instance.m_mixSpeed = 200;
			}
			MixMananger.Instance.m_mixRotateSpeed = 0;
			MixMananger.Instance.m_mixPath = AppConfigs.RootPath+"1springrolls/batter/batter";
			MixMananger.Instance.m_mixture = m_bowl.GetComponent<Container>().foodRoot;
			MixMananger.Instance.m_material =m_bowMat;
			// Completing the mix ends the layer through OnFinish.
			MixMananger.Instance.onMixFinishEvent =()=>{
				Debug.Log("========mix finished =======");
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_nice,1f,0f,true);
				OnFinish();
			};
			MixMananger.Instance.onMixCallbackEvent =(step)=>{
				if(step == 1){
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_keep_stir_even,1f,0.3f,true);
				}
				// Each mix step callback sets the bowl's food root to 0.9 scale, the same scale
				// the spill restore uses.
				m_bowl.GetComponent<Container>().foodRoot.transform.localScale = Vector3.one *0.9f;
			};
			m_progress.SetActive(true);
			m_progress.GetComponent<UIEffect>().show();
			m_progress.GetComponent<Progress>().Reset();
			m_progress.GetComponent<Progress>().type = Progress.ProgressType.Normal;
		}
		#region user gesture
		/***
		 * 事件绑定（监听）  
		 * 
		 */
		public void OnDragBegin(SpriteDrag drag)
		{
			// Lifts the dragged object to the "Tool" sorting layer and clears the hover position
			// sample.
			GameObject go = drag.gameObject;
			SortLayerManager layer= go.GetComponent<SortLayerManager>();
			if(layer){
				layer.SetSortLayer ("Tool");
			}
			int tag = go.GetComponent<BaseObject>().tag;
			if(tag == 2){
				// The spoon's flag marks its first pick: only that drag fills the spoon and
				// switches the flour bag sprite; later refills come from the pour-finish sequence.
				if(go.GetComponent<BaseObject>().flag == 0){
					go.GetComponent<Container>().AddFood(AppConfigs.RootPath+"Ingredient/flour_spoon1.png",null,false,3f);
					m_flour.GetComponent<DynamicAsset>().url = AppConfigs.RootPath+"Ingredient/flour1.png";
				}
				go.GetComponent<BaseObject>().flag = 1;
				m_flourSpoon.GetComponent<SpriteRenderer>().enabled = true;
			}
           
            m_toolPosition = Vector3.zero;
		}
		public void OnDragEnd(SpriteDrag go)
		{
			// Ending any drag stops the stir sound and forgets fast strokes.
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
            m_fastCount = 0;
		}
		/// <summary>
		/// Called while a mixer hovers over the mix collider; it measures movement since the
		/// previous call and either counts a fast stroke or advances the mix.
		/// </summary>
		public void OnToolHoverCollision(Collider2D col,SpriteDrag drag)
		{
            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_liquid_mix,1f,true,false,true);

            GameObject go = drag.gameObject;
            if(m_toolPosition.Equals(Vector3.zero))
            {
                m_toolPosition = go.transform.position;
            }
            Vector3 tmp = go.transform.position;
            Vector3 difference = tmp - m_toolPosition;
             
            // Movement is the larger axis change; a step of (0.2, -0.4) gives p = 0.4, which
            // exceeds 0.3 and counts as fast.
            float p = Mathf.Max(Mathf.Abs(difference.x), Mathf.Abs(difference.y));
            m_toolPosition = tmp;
            if(p>0.3f)
            {
                m_bowl.transform.DOShakePosition(0.3f, 0.1f, 5, 1.0f, false, true);
                m_fastCount++;
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit, 1f, 0f, true);
               
            }
            // Six fast strokes without a drag end or hover exit spill the batter: the bowl shakes
            // harder, its tweens are killed and completed, and dragging stays off until the reset
            // sequence ends.
            if(m_fastCount >=6)
            {
                m_bowl.transform.DOShakePosition(0.3f, 0.2f, 5, 1.0f, false, true);
                m_fastCount = 0;
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_failure, 1f, 0f, true);
                DOTween.Kill(m_bowl.transform, true);

                GameObject particle;
                // Reuses the batter particle under the parent when it already exists.
                if(transform.parent.Find("batter_particle"))
                {
                    particle = transform.parent.Find("batter_particle").gameObject;
                }
                else
                {
                    particle = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Batter") as GameObject);
                    particle.name = "batter_particle";
                    particle.transform.SetParent(transform.parent, false);
                }
                particle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
                particle.GetComponent<Particle2DSystem>().Play();

                m_mixTool.GetComponent<SpriteDrag>().enabled = false;
                m_mixTool.GetComponent<SpriteDrag>().canDrag = false;
                AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);

                 
                // After 1 s the bowl and tool slide 6 units right together; the bowl is then
                // redrawn from the captured texture, slides back while the tool moves to (0, 2),
                // and mixing restarts with dragging re-enabled.
                Sequence seq = DOTween.Sequence();
                 seq.AppendInterval(1f)
                    .Append(m_bowl.transform.DOMoveX(6, 1).SetRelative())
                    .Join(m_mixTool.transform.DOMoveX(6, 1).SetRelative()).AppendCallback(()=>
                    {
                        particle.GetComponent<Particle2DSystem>().Stop(false);
                        m_bowl.GetComponent<Container>().ResetFood();
                        GameObject matter = m_bowl.GetComponent<Container>().AddFood(m_mixtureTextrue, null, false, 3f);
                        Vector3 scale = Vector3.one;

                        // Scales the captured-texture sprite by 100 times the ratio of the
                        // Native2dScreenUtil screen size to Screen size, divided by the scene
                        // manager's x scale, which both axes use.
                        scale.x *= Native2dScreenUtil.GetScreenWidth() * 100f / Screen.width / m_sceneManager.transform.localScale.x;
                        scale.y *= Native2dScreenUtil.GetScreenHeight() * 100f / Screen.height / m_sceneManager.transform.localScale.x;
                         
                        matter.transform.localScale = scale;
                        m_bowl.GetComponent<Container>().foodRoot.transform.localScale = Vector3.one * 0.9f;
                        if (m_mixTool.GetComponent<BaseObject>().tag == (int)IngredientTag.eMixTollElectric)
                        {
                            m_mixTool.GetComponent<Agitator>().StopStickAnimation();
                        }
                        m_mixTool.GetComponent<Agitator>().StopWork();
                        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_try_again, 1f, 0f, true);

                    })
                    .AppendInterval(0.5f)
                    .Append(m_bowl.transform.DOMoveX(-6, 1).SetRelative())
                    .Join(m_mixTool.transform.DOMove(new Vector3(0, 2), 1))
                    .AppendCallback(()=>
                    {
                        ResetMix();
                        m_mixTool.GetComponent<SpriteDrag>().enabled = true;
                        m_mixTool.GetComponent<SpriteDrag>().canDrag = true;
                    });
                    
            }
            else
            {
			 
                int tag = m_mixTool.GetComponent<BaseObject>().tag;
                float tmpDistance = 0f;
                // Minimum movement that counts as stirring: 0.01 for the hand mixer and 0 for the
                // electric one, so every hover call with the electric mixer advances the mix.
                if (tag == (int)IngredientTag.eMixToolNormal)
                {//普通搅拌机
                    tmpDistance = 0.01f;
                }

                if (p >= tmpDistance)
                {
                    if (m_mixCount == 0)
                    {
                        MixMananger.Instance.DoMix(true);
                    }
                    else
                    {
                        MixMananger.Instance.DoMix(false);
                    }
                    // Progress percent is mixCurrentCount over steps times speed; 450 of 900 with
                    // the hand mixer shows 50.
                    float maxCount = MixMananger.Instance.m_mixNumbs * MixMananger.Instance.m_mixSpeed;
                    m_progress.GetComponent<Progress>().UpdateManualPercent(100f * MixMananger.Instance.mixCurrentCount / maxCount);
                }
            }
             
            return;
         
		}
		/// <summary>
		/// Leaving the bowl stops the stir sound and forgets fast strokes.
		/// </summary>
		public void OnToolHoverOutCollision(Collider2D col,SpriteDrag drag)
		{
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
            m_fastCount = 0;
		}
		/// <summary>
		/// End of a drag of a mixer tool: stops the agitator, plus its stick animation for the
		/// electric mixer, and clears the position sample so the next drag starts fresh.
		/// </summary>
		public void OnSpriteDragToolEnd(SpriteDrag drag)
		{
            Debug.LogError("========OnSpriteDragToolEnd =======");
 
			GameObject go = drag.gameObject;
			int tag = go.GetComponent<BaseObject>().tag;
			if(tag == (int)IngredientTag.eMixTollElectric){
				m_mixTool.GetComponent<Agitator>().StopStickAnimation();
				m_mixTool.GetComponent<Agitator>().StopWork();
			}
			if(tag == (int)IngredientTag.eMixToolNormal){
				m_mixTool.GetComponent<Agitator>().StopWork();
			}
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
            m_toolPosition = Vector3.zero;
		}

		/// <summary>
		/// Public entry that performs one sieve pass, the same as a completed tilt shake.
		/// </summary>
		public void OnSieveClick()
		{
			SieveFlour();
		}
		/// <summary>
		/// One sieve pass: tap and tilt input are off during the 2 s shake so passes don't overlap,
		/// the sieve's last layer moves into the bowl, and input is re-enabled afterwards until
		/// three passes are done.
		/// </summary>
		private void SieveFlour(){
			GameObject curSievel = m_sieve;
			GuideManager.Instance.RemoveAllGuides();
			curSievel.GetComponent<SpriteTouchEvent>().enabled = false;
			m_accEnable = false;
			AudioManager.Instance.PlayMusic(SoundConifgs.Sound_shake,1f,true,false,true);

			curSievel.GetComponent<SpriteTouchEvent>().enabled = false;
			curSievel.GetComponent<Container>().PourFoodLastLayer(1.6f);
			// Bowl image by pass: m_sieveCount 0, 1 and 2 pick num[2], num[1] and num[0], giving
			// images 1, 2 and 4.
			int[] num = new int[]{4,2,1};
			if(m_sieveType ==0){
				m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath+"Ingredient/inbowl/sieve_cornflour"+num[2-m_sieveCount]+".png",m_bowMat,true,1f);
			}else{
				m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath+"Ingredient/inbowl/sieve_flour"+num[2-m_sieveCount]+".png",m_bowMat,true,1f);
			}
			curSievel.GetComponent<FlourFall>().ShowAnimation();
			Sequence seq = DOTween.Sequence();
			seq.Append(curSievel.transform.DOShakePosition(2,0.5f,5,0))
				.AppendCallback(()=>
					{
						m_sieveCount++;
						curSievel.GetComponent<FlourFall>().StopAnimation();
						AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_shake);
						// The third pass removes the sieve and opens the mixer stage.
						if(m_sieveCount >=3){
							AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good_job,1f,0f,true);
							curSievel.GetComponent<UIEffect>().disAppear(true);
							FinishAddIngredient(2);
						}else{
							GuideManager.Instance.ShowGuideDisplay("shake",curSievel.transform.position+new Vector3(0, 1f),true);
							curSievel.GetComponent<SpriteTouchEvent>().enabled = true;
							m_accEnable = true;
						}
					});
		}
		/// <summary>
		/// Stage switch: 0 after water and salt reveals the flour tools with sieve touch off, 1
		/// after three spoonfuls arms the sieve, 2 after three sieve passes shows the mixers.
		/// </summary>
		private void FinishAddIngredient(int step)
		{
			if(step == 0){
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide,1f,0f,true);
				m_flour.SetActive(true);
				m_flourSpoon.SetActive(true);
				m_sieve.SetActive(true);
				m_sieve.GetComponent<SpriteTouchEvent>().enabled = false;
			}
			else if(step == 1){

				m_sieveType = 1;
				m_sieveCount = 0;
				GuideManager.Instance.ShowGuideDisplay("shake",m_sieve.transform.position+new Vector3(0, 1f),true);
				m_sieve.GetComponent<SpriteTouchEvent>().enabled = true;
				m_accEnable = true;
			}else if(step == 2){
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide,1f,0f,true);
				ShowMixTool();
				//搅拌方式引导

			}
		}
		private void ShowMixTool()
		{
			// Captures the bowl once, within a 4.8 by 4 unit rectangle centred on the food mask,
			// so a spill can restore this look.
			if(m_mixtureTextrue == null){
				GameObject matter = m_bowl.GetComponent<Container>().foodMask;
				m_capture.SetLefTopPosition(matter.transform.position + new Vector3(-2.4f,2f,0));
				m_capture.SetRightBottomPosition(matter.transform.position + new Vector3(2.4f,-2f,0));
				m_capture.AddCaptureTarget(matter.transform);
				m_mixtureTextrue = m_capture.Capture(true);
			}
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_try_automatic_mixer,1f,0.5f,true);
            m_mixCollider.SetActive(true);
            m_mixToolElectricIcon.SetActive(true);
            m_mixToolNormalIcon.SetActive(true);
            // The icons stay undraggable until their show effect ends, which re-enables their
            // SpriteDrag.
            m_mixToolNormalIcon.GetComponent<SpriteDrag>().enabled = false;
			m_mixToolElectricIcon.GetComponent<SpriteDrag>().enabled = false;
			m_mixToolNormalIcon.GetComponent<UIEffect>().OnShowEnd += ()=>{
				m_mixToolNormalIcon.GetComponent<SpriteDrag>().enabled = true;
			};
			m_mixToolElectricIcon.GetComponent<UIEffect>().OnShowEnd += ()=>{
				m_mixToolElectricIcon.GetComponent<SpriteDrag>().enabled = true;
			};
			m_mixToolElectricIcon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
			m_mixToolNormalIcon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
			m_mixToolElectricIcon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
			m_mixToolElectricIcon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
			m_mixToolNormalIcon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
			m_mixToolNormalIcon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;

			// Hover callbacks on the actual tools drive stirring, and their drag end stops the
			// agitator.
			CollisionSpriteTool electric =(CollisionSpriteTool)m_mixToolElectric.GetComponent("CollisionSpriteTool");
			electric.m_onHoverCollisions+=OnToolHoverCollision;
			electric.m_onHoverOutCollisions+=OnToolHoverOutCollision;
			m_mixToolElectric.GetComponent<SpriteDrag>().OnEndDragAction += OnSpriteDragToolEnd;
			CollisionSpriteTool normal =(CollisionSpriteTool)m_mixToolNormal.GetComponent("CollisionSpriteTool");
			normal.m_onHoverCollisions+=OnToolHoverCollision;
			normal.m_onHoverOutCollisions+=OnToolHoverOutCollision;
			m_mixToolNormal.GetComponent<SpriteDrag>().OnEndDragAction += OnSpriteDragToolEnd;


		}
		/// <summary>
		/// Disables the mixer, hides it and the progress bar, and moves on after 1 s.
		/// </summary>
		private void OnFinish()
		{
			if(finished){
				return;
			}
			finished = true;
			m_mixTool.GetComponent<SpriteDrag>().enabled = false;
            m_mixTool.GetComponent<UIEffect>().disAppear(true);
            m_progress.GetComponent<UIEffect>().disAppear(true);
            OnNextStep(1f, -1);
        }
		#endregion

	}
}
