/*
 * Runs the noodle-frying scene as a chain of stages: oil goes into the pan, then the cooked
 * noodles from the sieve, then meat and vegetable choices from two scroll views, then salt, pepper
 * and soy, then spoon mixing, and last the pan is tipped onto a plate. Start wires drag, trigger
 * and show-end handlers onto the scene objects. OnDragActionTrigger dispatches each completed drag
 * by the item's integer tag to pour callbacks, and those callbacks, the Next button and the
 * seasoning counter call FinishAddIngredient with the next stage number, which reveals that
 * stage's tools. m_insertType and m_insertCount are shared by the scroll-view handler and the
 * Next/Reset buttons, and sprites added to the pan during pours are later faded, swapped or hidden
 * by the mix and capture code.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

namespace JALVETRO {
	public class FryNoodleLayer: BaseLayer {

		/// <summary>
		/// Copied from GameDatas in Start and used to build the cooked and fried noodle image
		/// paths, for example flavor 2 gives "noodles/noodle/cooked/2.png".
		/// </summary>
		private int m_flavorIndex = -1;

		public GameObject m_pan;
		public GameObject m_stove;
		public GameObject m_sieve;
		public GameObject m_bowl;
		public GameObject m_plate;
		public GameObject m_ingredients;
		public GameObject m_oil;
		public GameObject m_oilStream;
		public GameObject m_salt;
		public GameObject m_pepper;
		public GameObject m_pepperHandle;
		public GameObject m_soy;
		public GameObject m_spoon;
		public Collider2D m_spoonPhysicsCol;
		public Particle2DSystem m_smoke0;
		public Particle2DSystem m_smoke1;
		public Particle2DSystem m_smoke2;
		public GameObject m_meatScrollView;
		public GameObject m_vegeScrollView;
		public ScreenCaptureRect m_capture;
		public GameObject m_progress;
		/// <summary>
		/// Every piece added for each meat or vegetable choice is kept here so Reset can destroy
		/// them.
		/// </summary>
		private List<GameObject> m_meatList;
		private List<GameObject> m_vegetList;

		/// <summary>
		/// Pan sprites created inside pour callbacks and used by later stages. They stay null until
		/// their pour has run, so the mix and capture code depends on those pours having happened
		/// first.
		/// </summary>
		private GameObject m_noodlePan;
		private GameObject m_pepperPan;
		private GameObject m_soyPan;
		private GameObject m_oilPan;
		private GameObject m_bubblePan;

		/// <summary>
		/// Completed seasoning pours. Stage 4 starts when this reaches 3.
		/// </summary>
		private int m_addCount;
		/// <summary>
		/// Choices dropped into the pan for the current type. It is reset on each stage change and
		/// by Reset, so Next appears after the first choice.
		/// </summary>
		private int m_insertCount;
		/// <summary>
		/// 0 while meat is being chosen and 1 for vegetables. It starts at 0 and only stage 2
		/// changes it.
		/// </summary>
		private int m_insertType;

		private bool m_isInBowl;

		private int m_moveCount = 0;

		protected override void Start(){
			base.Start();

			m_flavorIndex = GameDatas.Instance.m_flavorIndex;

			m_meatList = new List<GameObject>();
			m_vegetList = new List<GameObject>();
			// Each draggable child of m_ingredients gets the shared trigger and drag handlers.
			// Children without these components are skipped.
			for(int i=0;i<m_ingredients.transform.childCount;i++){
				Transform child = m_ingredients.transform.GetChild(i).transform;
				if( child.GetComponent<CollisionSpriteTool>() ){
					child.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
				}

				if( child.GetComponent<SpriteDrag>() ){
					child.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
					child.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
				}
			}

			m_bowl.GetComponent<Container>().AddFront(AppConfigs.RootPath + "noodles/tool/bowl_up.png", "Front", new Vector3(0.0f, 0.02f));
			m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/tool/water1.png", null, false, 0.0f, new Vector3(-0.15f, -0.06f));

			m_sieve.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/noodle/cooked/" + m_flavorIndex +".png", null, false, 0.0f, new Vector3(0.03f,-0.3f));

			// The sieve stays undraggable until its show effect finishes, which also places the
			// sieve-to-pan guide.
			m_sieve.GetComponent<SpriteDrag>().enabled = false;

			m_pan.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
			m_pan.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
			m_pan.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;

			m_sieve.GetComponent<UIEffect>().OnShowEnd += () => {
				GuideManager.Instance.ShowGuideMove(m_sieve.transform.position, m_pan.transform.position, true);
				m_sieve.GetComponent<SpriteDrag>().enabled = true;
			};

			m_spoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnSpoonDragBegin;
			m_spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnSpoonDragEnd;

			m_spoon.GetComponent<CollisionSpriteTool>().m_onHoverCollisions = OnSpoonHoverCollisions;
			m_spoon.GetComponent<CollisionSpriteTool>().m_onHoverOutCollisions = OnSpoonHoverOutCollisions;

			m_oil.GetComponent<UIEffect>().OnShowEnd += () => {
				GuideManager.Instance.ShowGuideMove(m_oil.transform.position, m_stove.transform.position, true);
			};

			// When the plate has appeared, the physics pieces in the pan are made static so they
			// stay in place while the pan is dragged, and the pan becomes draggable for the final
			// pour.
			m_plate.GetComponent<UIEffect>().OnShowEnd += () => {
				GuideManager.Instance.ShowGuideMove(m_pan.transform.position, m_plate.transform.position, true);
				foreach(Transform child in m_pan.GetComponent<Container>().foodRoot.transform){
					Rigidbody2D rig = child.GetComponent<Rigidbody2D>();
					if( rig ){
						rig.bodyType = RigidbodyType2D.Static;
					}
				}
				m_pan.GetComponent<SpriteDrag>().enabled = true;
			};

			m_meatScrollView.GetComponent<ContainerDragScrollView>().onDragActionTriggerEvent += OnItemDragActionTrigger;
			m_vegeScrollView.GetComponent<ContainerDragScrollView>().onDragActionTriggerEvent += OnItemDragActionTrigger;

			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight, 1, 0, true);

			m_progress.SetActive(true);
		}

		protected override void OnStart(){
			base.OnStart();

			// The handler is subscribed here and removed in OnEnd, so it is attached only while
			// the layer is running.
			if( m_gameUI ){
				m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
			}
		}

		protected override void OnEnd(){
			base.OnEnd();

			if( m_gameUI ){
				m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
			}
		}

		private void Update(){
		}

		protected override void OnGameUIClick(GameObject go){
			string btnName = go.name;
			switch(btnName){
			case "Btn_Next" :
				m_gameUI.ShowButton("Btn_Next", false);
				m_gameUI.ShowButton("Btn_Reset", false);
				// Next moves on from the current choice type: stage 2 ends meat and opens
				// vegetables, and stage 3 ends vegetables and opens the seasonings.
				if( m_insertType == 0 ){
					FinishAddIngredient(2);
				}
				else if( m_insertType == 1 ){
					FinishAddIngredient(3);
				}
				break;
			case "Btn_Reset" :
				m_gameUI.ShowButton("Btn_Next", false);
				m_gameUI.ShowButton("Btn_Reset", false);

				// Reset destroys every piece placed for the current type, though the list still
				// holds the destroyed entries, and clears the choice count so Next shows again.
				if( m_insertType == 0 ){
					foreach(GameObject go1 in m_meatList){
						GameObject.Destroy(go1);
					}
				}
				else if( m_insertType == 1 ){
					foreach(GameObject go1 in m_vegetList){
						GameObject.Destroy(go1);
					}
				}
				m_insertCount = 0;
				break;
			}
		}

		/// <summary>
		/// Called when a scroll-view item is dropped on the pan. It adds ten pieces of that item
		/// and uses the item's tag in the image name.
		/// </summary>
		private void OnItemDragActionTrigger(GameObject go, Collider2D col){
			int itemID = go.GetComponent<BaseObject>().tag;
			for(int i=0;i<10;i++){
				GameObject food = null;
				// Each axis is UnityEngine.Random.value*2-1, which spreads the pieces over the
				// range -1 to 1 around the pan's food origin.
				Vector3 posInPan = new Vector3(UnityEngine.Random.value*2-1, UnityEngine.Random.value*2-1);
				if( m_insertType == 0 ){
					// Image variants cycle with i%3, so the ten pieces use variants
					// 0,1,2,0,1,2,0,1,2,0. The float argument falls between 0.2 and 0.4.
					food = m_pan.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/dec/meat/" + itemID + "_"+ (i%3) +".png",null, true,0.2f+UnityEngine.Random.value*0.2f, posInPan);
					m_meatList.Add(food);
				}
				else if( m_insertType == 1 ){
					food = m_pan.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/dec/vegetable/"+ itemID + "_"+ (i%3) +".png",null, true,0.2f+UnityEngine.Random.value*0.2f, posInPan);
					m_vegetList.Add(food);
				}

				// Pieces are dynamic with zero gravity, so they do not fall, but their small
				// circle colliders can be pushed by other bodies such as the spoon's collider.
				Rigidbody2D rig = food.AddComponent<Rigidbody2D>();
				rig.bodyType = RigidbodyType2D.Dynamic;
				rig.gravityScale = 0;
				CircleCollider2D col1 = food.AddComponent<CircleCollider2D>();
				col1.radius = 0.1f;
			}

			m_insertCount++;
			// Only the first choice shows Next. Later choices keep adding pieces without changing
			// the buttons.
			if( m_insertCount == 1 ){
				m_gameUI.ShowButton("Btn_Next", true);
			}

			AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice(), 1, 0, true);
		}

		private void OnDragBegin(SpriteDrag dragSprite){
			GameObject sprite1 = dragSprite.gameObject;
			SortLayerManager sortLayerMng = sprite1.GetComponent<SortLayerManager>();
			if( sortLayerMng ){
				sortLayerMng.SetSortLayer("Tool");
			}
		}

		private void OnDragEnd(SpriteDrag dragSprite){
		}

		enum IngredientTag{
			eSpoon = 0,
			eSieve,
			eOil,
			eSalt,
			ePepper,
			eSoy,
			ePan,
		}

		private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool){
			// While any pour or egg crack is running, a new drop is refused and the item goes back
			// to its drag start.
			if( PourIngredient.isPouring || CrackEgg.isCracking){
				dragSprite.BackPosition();
				return;
			}
			GameObject go = dragSprite.gameObject;
			BaseObject obj = go.GetComponent<BaseObject>();
			GuideManager.Instance.RemoveAllGuides();

			// Each dropped item must carry a PourIngredient. The callbacks below are assigned
			// after DoPourIngredient is called, so they run only if the pour invokes them later,
			// not during that call.
			PourIngredient pour = go.GetComponent<PourIngredient>();
			pour.DoPourIngredient();

			// The item's BaseObject.tag is compared against IngredientTag to pick the stage
			// behaviour.
			if( obj.tag == (int)IngredientTag.eOil ){
				pour.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_sauce, 1, 0, true);
					go.GetComponent<Container>().ResetFood();
					go.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/fry/bottle_oil1.png", null, false, 3.0f, default(Vector2));
					m_oilStream.GetComponent<SpriteRenderer>().DOFade(1, 0.3f);
					m_oilStream.GetComponent<AnimationHelp>().SetAnimationList(AppConfigs.RootPath + "noodles/fry/oil", 0, 2, true);
					m_oilStream.GetComponent<AnimationHelp>().m_loop = true;
					m_oilStream.GetComponent<AnimationHelp>().PlayAnimation();
					// Kept in m_oilPan because the final capture hides and shows it again.
					m_oilPan = m_pan.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/fry/pot2_oil1.png", null, true, 3.0f, default(Vector2));
				};
				pour.onPourFinish = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob(), 1, 0, true);
					go.GetComponent<Container>().ResetFood();
					m_oilStream.GetComponent<AnimationHelp>().StopAnimation();
					m_oilStream.SetActive(false);
					m_bubblePan = m_pan.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/fry/pot2_oil2.png", null, true, 3.0f, default(Vector2));
					// Oil bubbles spin one full turn every 20 seconds with endless loops. The
					// mix-finish handler kills this tween.
					m_bubblePan.transform.DOLocalRotate(new Vector3(0, 0, 360), 20, RotateMode.FastBeyond360).SetLoops(-1);
					FinishAddIngredient(0);
				};
			}
			else if( obj.tag == (int)IngredientTag.eSalt ){
				// The sprinkle particle is parented to the bottle and rotated by the negative of
				// the pour's rotateAngle in local space, which offsets a tilt of that angle on the
				// bottle. On each pouring call it moves to the pour trigger's position.
				GameObject particle = GameObject.Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/PourSugar")) as GameObject;
				particle.transform.SetParent(go.transform, false);
				particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
				particle.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -go.GetComponent<PourIngredient>().rotateAngle));
				pour.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_salt_shaker, 1, 0, true);
					particle.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
					particle.GetComponent<Particle2DSystem>().Play();
				};
				pour.onPourFinish= () => {
					particle.GetComponent<Particle2DSystem>().Stop(false);
					// Salt, pepper and soy share this counter, and seasoning ends on the third
					// finished pour, one for each bottle.
					m_addCount++;
					if( m_addCount == 3 ){
						FinishAddIngredient(4);
					}
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great, 1, 0, true);
				};
			}
			else if( obj.tag == (int)IngredientTag.ePepper ){
				GameObject particle = GameObject.Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/PourSugar")) as GameObject;
				particle.transform.SetParent(go.transform, false);
				particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
				particle.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -go.GetComponent<PourIngredient>().rotateAngle));
				pour.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_rubbing, 1, 0, true);
					particle.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
					particle.GetComponent<Particle2DSystem>().Play();
					// The grinder handle spins around Y for three half-second turns while pepper
					// is added to the pan.
					m_pepperHandle.transform.DORotate(new Vector3(0, 360, 0), 0.5f, RotateMode.FastBeyond360).SetLoops(3);
					m_pepperPan =m_pan.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/fry/pepper2.png", null, true, 3.0f, default(Vector2));
				};
				pour.onPourFinish= () => {
					particle.GetComponent<Particle2DSystem>().Stop(false);
					m_addCount++;
					if( m_addCount == 3 ){
						FinishAddIngredient(4);
					}
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob(), 1, 0, true);
				};
			}
			else if( obj.tag == (int)IngredientTag.eSoy ){
				GameObject particle = GameObject.Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/SoyDrop")) as GameObject;
				particle.transform.SetParent(go.transform, false);
				particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
				particle.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -go.GetComponent<PourIngredient>().rotateAngle));
				pour.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_sauce, 1, 0, true);
					particle.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
					particle.GetComponent<Particle2DSystem>().Play();
					// Kept in m_soyPan so the first mix step can fade it out.
					m_soyPan = m_pan.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/fry/soy2.png", null, true, 3.0f, default(Vector2));
				};
				pour.onPourFinish = () => {
					particle.GetComponent<Particle2DSystem>().Stop(false);
					m_addCount++;
					if( m_addCount == 3 ){
						FinishAddIngredient(4);
					}
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great, 1, 0, true);
				};
			}
			else if( obj.tag == (int)IngredientTag.eSieve ){
				pour.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pour_cereal, 1, 0, true);
					AudioManager.Instance.PlayMusic(SoundConifgs.Sound_frying_food, 1, true, false, true);
					// Emptying the sieve and adding the noodle sprite to the pan happen together.
					// The frying music started here is stopped only after mixing finishes.
					go.GetComponent<Container>().PourFood(true, 2.5f);
					m_noodlePan = m_pan.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/noodle/cooked/" + m_flavorIndex +".png", null, true, 3.0f, default(Vector2));
				};
				pour.onPourFinish = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_yummy, 1, 0, true);
					FinishAddIngredient(1);
				};
			}
			else if( obj.tag == (int)IngredientTag.ePan ){
				// For the final pour, the pan's food root is moved onto the plate, so the food
				// leaves the pan's hierarchy.
				pour.onPouring = () => {
					Transform foodRoot = m_pan.GetComponent<Container>().foodRoot.transform;
					foodRoot.SetParent(m_plate.transform);
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bread_fall, 1, 0.3f, true);
					Sequence seq = DOTween.Sequence();
					// Move and shrink to 0.8 run together for 0.5s, then a squash to (1, 0.9) for
					// 0.5s, then a settle to 0.9 for 0.2s, which gives 1.2s before the capture.
					seq.Append(foodRoot.DOMove(m_plate.transform.position, 0.5f));
					seq.Join(foodRoot.DOScale(Vector3.one*0.8f, 0.5f));
					seq.Append(foodRoot.DOScale(new Vector3(1.0f, 0.9f, 1.0f), 0.5f));
					seq.Append(foodRoot.DOScale(Vector3.one*0.9f, 0.2f));
					seq.AppendCallback(()=>{
						// The capture box is 4 units wide and 3 tall, centred on the food. The oil
						// and noodle sprites are turned off only for the Capture call and turned
						// on again right after it.
						m_capture.AddCaptureTarget(m_pan.GetComponent<Container>().foodRoot.transform);
						m_capture.SetLefTopPosition(foodRoot.transform.position + new Vector3(-2, 1.5f));
						m_capture.SetRightBottomPosition(foodRoot.transform.position + new Vector3(2, -1.5f));
						m_oilPan.SetActive(false);
						m_noodlePan.SetActive(false);
						m_capture.Capture(true);
						m_oilPan.SetActive(true);
						m_noodlePan.SetActive(true);
					});
				};

				pour.onPourFinish = () => {
					GameObject starParticle = GameObject.Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Star")) as GameObject;
					starParticle.name = "StarParticle";
					starParticle.transform.SetParent(m_plate.transform, false);
					starParticle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
					starParticle.transform.localPosition = Vector3.zero;
					// The star effect is placed at the plate's centre on the UI layer before the
					// layer moves to its next step one second later.
					OnNextStep(1.0f);
				};
			}
		}

		public void OnSpoonDragBegin(SpriteDrag dragSprite){
			GameObject sprite = dragSprite.gameObject;
			SortLayerManager sortLayerMng = sprite.GetComponent<SortLayerManager>();
			if( sortLayerMng ){
				sortLayerMng.SetSortLayer("Tool");
			}
		}

		public void OnSpoonDragEnd(SpriteDrag dragSprite){
			GameObject sprite = dragSprite.gameObject;
		}

		/// <summary>
		/// While the spoon hovers over the pan, its physics collider becomes solid so it can push
		/// the pieces. Each hover call runs one mix step and updates the bar as a percent of
		/// mixNumbs*mixSpeed, so with 3 and 200 a count of 300 shows 50%.
		/// </summary>
		private void OnSpoonHoverCollisions(Collider2D col, SpriteDrag dragSprite){
			GameObject sprite = dragSprite.gameObject;
			m_isInBowl = true;
			m_spoonPhysicsCol.isTrigger = false;
			MixMananger.Instance.DoMix(false);
			float all = MixMananger.Instance.m_mixNumbs * MixMananger.Instance.m_mixSpeed;
			m_progress.GetComponent<Progress>().UpdateManualPercent(100f * MixMananger.Instance.mixCurrentCount / all);
		}

		/// <summary>
		/// Leaving the pan turns the spoon collider back into a trigger so it no longer pushes the
		/// food.
		/// </summary>
		private void OnSpoonHoverOutCollisions(Collider2D col, SpriteDrag dragSprite){
			GameObject sprite = dragSprite.gameObject;
			SortLayerManager sortLayerMng = sprite.GetComponent<SortLayerManager>();
			if( sortLayerMng ){
				sortLayerMng.SetSortLayer("Tool");
			}
			m_isInBowl = false;
			m_spoonPhysicsCol.isTrigger = true;
		}

		/// <summary>
		/// Stage numbers: 0 after the oil pour, 1 after the noodles, 2 and 3 from Next for meat and
		/// vegetables, and 4 after the third seasoning. Any other value does nothing.
		/// </summary>
		private void FinishAddIngredient(int step){
			switch(step){
			case 0:
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 1, 0, true);
				m_sieve.SetActive(true);
				m_bowl.SetActive(true);
				break;
			case 1:
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 1, 0, true);
				m_bowl.GetComponent<UIEffect>().disAppear(true);
				m_meatScrollView.SetActive(true);
				m_smoke0.gameObject.SetActive(true);
				// Resets the counter so the first meat choice shows Next.
				m_insertCount = 0;
				break;
			case 2:
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 1, 0, true);
				m_meatScrollView.SetActive(false);
				m_vegeScrollView.SetActive(true);
				// Switching to 1 sends later drops to the vegetable images and list, and makes the
				// next Next call stage 3.
				m_insertType = 1;
				m_insertCount = 0;
				break;
			case 3:
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 1, 0, true);
				m_vegeScrollView.SetActive(false);
				m_salt.SetActive(true);
				m_pepper.SetActive(true);
				m_soy.SetActive(true);
				m_smoke1.gameObject.SetActive(true);
				break;
			case 4:
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 1, 0, true);
				m_spoon.SetActive(true);
				m_smoke2.gameObject.SetActive(true);
				m_progress.SetActive(true);
				// The progress bar is reset and switched to manual mode, so only the spoon hover
				// handler moves it.
				m_progress.GetComponent<Progress>().Reset();
				m_progress.GetComponent<Progress>().type = Progress.ProgressType.Manual;
				m_progress.GetComponent<UIEffect>().show();
				// The mixer is configured before the spoon can reach the pan: three mix steps at
				// speed 200, acting on the pan's food root.
				MixMananger.Instance.Reset();
				MixMananger.Instance.m_mixStartIndex = 0;
				MixMananger.Instance.m_mixNumbs = 3;
				MixMananger.Instance.m_mixSpeed = 200;
				MixMananger.Instance.m_mixRotateSpeed = 1;
				MixMananger.Instance.m_mixture = m_pan.GetComponent<Container>().foodRoot;
				// When mixing ends, the spoon is retired and after a one-second pause the plate
				// appears, the pan moves to (1, 2) and tilts 30 degrees, the stove leaves, and the
				// frying music stops.
				MixMananger.Instance.onMixFinishEvent = () => {
					Debug.Log("========mix finished =======");
					m_bubblePan.transform.DOKill();
					m_spoon.GetComponent<SpriteDrag>().enabled = false;
					m_spoon.GetComponent<UIEffect>().disAppear();
					Sequence seq = DOTween.Sequence();
					seq.AppendInterval(1.0f);
					seq.AppendCallback(()=>{
						m_progress.GetComponent<UIEffect>().disAppear();
						m_plate.SetActive(true);
						m_pan.transform.DOMove(new Vector3(1, 2), 0.5f).SetDelay(0.5f);
						m_pan.transform.DOLocalRotate(new Vector3(0, 0, 30), 0.5f).SetDelay(0.5f);
						m_stove.GetComponent<UIEffect>().disAppear();
						m_bubblePan.GetComponent<SpriteRenderer>().DOFade(0, 1);
						AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_frying_food);
					});
				};

				// Each mix step points the noodle sprite at the fried image for that step, for
				// example flavor 2 at step 1 uses "noodles/noodle/fry/2/1.png". Step 1 also fades
				// out the soy and pepper layers.
				MixMananger.Instance.onMixCallbackEvent = (stepIndex)=>{
					if( stepIndex == 1 ){
						m_soyPan.GetComponent<SpriteRenderer>().DOFade(0, 1);
						m_pepperPan.GetComponent<SpriteRenderer>().DOFade(0, 0.8f);
					}
					m_noodlePan.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "noodles/noodle/fry/" + m_flavorIndex + "/" + stepIndex + ".png";
				};
				break;
			default:
				break;
			}
		}
	}
}
