/*
 * Runs the eating step. When a dragged food triggers its CollisionSpriteTool, OnDragActionTrigger
 * tilts it over the sauce cup, dips it twice and fades in its sauce overlay. It then swings the
 * food to a fixed point and plays five bite coroutines with a shared particle effect. m_isEating
 * lets only one food be eaten at a time, and m_eatCount counts finished foods. At three, the "eat
 * again" and "next" buttons appear. Start wires the handlers onto every food; OnStart and OnEnd
 * subscribe and unsubscribe the GameUIManager click handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace JALVETRO {
	public class SpringRollEatLayer : BaseLayer {
		public List<EatUnit> m_foods;
		public GameObject m_sauceCup;
		public GameObject m_plate;
		public GameObject m_recipy;
		public GameObject m_tapEat;
		public ScreenCaptureRect m_capture;

		/// <summary>
		/// Finished foods; reset by OnStart and ResetFood, and the buttons are shown only when it
		/// reaches exactly 3.
		/// </summary>
		private int m_eatCount;

		/// <summary>
		/// True from the start of an eat animation until its final callback; while set, newly
		/// dropped foods are sent back.
		/// </summary>
		private bool m_isEating;

		public SpringRollEatLayer(){
		}

		protected override void Start () {
			base.Start ();

			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_cant_wait_try, 1f, 0.5f, true);
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_claps, 1f);

			int index = GameDatas.Instance.m_sauceIndex;
			// The sauce index is 0-based and the file names 1-based: index 2 loads
			// ".../sauce/3.png".
			m_sauceCup.GetComponent<Container> ().AddFood (AppConfigs.RootPath + "decoration/sauce/" + (index + 1) + ".png");

			foreach (EatUnit e in m_foods) {
				e.transform.Find ("Sauce").GetComponent<DynamicAsset> ().url = AppConfigs.RootPath + "decoration/food_sauce/" + (GameDatas.Instance.m_sauceIndex + 1) + ".png";
				e.gameObject.GetComponent<CollisionSpriteTool> ().DragActionTriggerEvent += OnDragActionTrigger;
				e.gameObject.GetComponent<SpriteDrag> ().OnBeginDragAction += OnDragBegin;
				e.gameObject.GetComponent<SpriteDrag> ().OnEndDragAction += OnDragEnd;
				e.SetCheckerDefault ();
			}
			// After a 1 s delay, the recipe is filled in for the current package and the tap
			// prompt is shown.
			Sequence seq = DOTween.Sequence ();
			seq.AppendInterval (1);
			seq.AppendCallback (()=>{
				m_recipy.GetComponent<RecipeLayer>().UpdateRecipe(GameDatas.Instance.m_packageIndex);
				m_tapEat.SetActive(true);
			});
		}
		
		void Update () {

		}
		
		protected override void OnStart(){
			if (m_gameUI) {
				m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
			}
			m_eatCount = 0;
			m_recipy.SetActive (true);
		}
		
		protected override void OnEnd(){
			if (m_gameUI) {
				m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
			}
			m_tapEat.GetComponent<UIEffect> ().Restart ();
		}

		public void OnDragBegin(SpriteDrag dragSprite) {
			GameObject go = dragSprite.gameObject;
			SortLayerManager sortManager = go.GetComponent<SortLayerManager> ();
			if (sortManager) {
				// Lifts the dragged food onto the "Tool" sorting layer; nothing in this class puts
				// it back.
				sortManager.SetSortLayer ("Tool");
			}
		}

		public void OnDragEnd(SpriteDrag dragSprite) {
			GameObject go = dragSprite.gameObject;
		}


		/// <summary>
		/// Returns every food to its drag start, makes its sauce overlay active but fully
		/// transparent, resets its canvas and makes it draggable again.
		/// </summary>
		private void ResetFood(){
			foreach (EatUnit e in m_foods) {
				e.gameObject.GetComponent<SpriteDrag>().BackPosition ();
				e.transform.Find ("Sauce").GetComponent<SpriteRenderer> ().color = new Color (1, 1, 1, 0);
				e.transform.Find ("Sauce").gameObject.SetActive(true);
				e.RestCanvas ();
				e.gameObject.SetActive (true);
				e.gameObject.GetComponent<SpriteDrag> ().enabled = true;
				e.gameObject.GetComponent<SpriteDrag> ().canDrag = true;
			}
			m_eatCount = 0;
		}

		private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool) {
			if (m_isEating) {
				dragSprite.BackPosition ();
				return;
			}
			GameObject go = dragSprite.gameObject;
			m_isEating = true;
			// Dip point above and to the right of the sauce cup, in world space.
			Vector3 endPos = m_sauceCup.transform.position + new Vector3 (1f, 1.8f);
			Sequence seq = DOTween.Sequence ();
			seq.Append (go.transform.DOLocalRotate (new Vector3 (0, 0, 60), 0.5f));
			seq.Join (go.transform.DOMove (endPos, 0.5f));
			// Played twice, giving two short dips down and to the left.
			seq.Append (go.transform.DOMove (endPos + new Vector3(-0.2f, -0.2f), 0.5f).SetLoops(2));
			seq.AppendCallback (()=>{AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_spoon_icecream,1f,0f,true);});
			seq.Join (go.transform.Find("Sauce").GetComponent<SpriteRenderer>().DOFade(1, 1.5f));
			// World position where every food is eaten, whatever its starting place.
			seq.Append (go.transform.DOMove (new Vector3 (0, 1.2f), 0.5f));
			seq.Join (go.transform.DOLocalRotate (new Vector3 (0, 0, -90), 0.5f));
			seq.AppendCallback (()=>{
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_Eat_cream,1f,0f,true);
				// Only the first food sends the tap prompt away, and only if it is still showing.
				if (m_eatCount == 0 && m_tapEat.activeSelf) {
					m_tapEat.transform.DOLocalMoveX(-9, 1 ).OnComplete (() => { m_tapEat.SetActive (false); });
				}
				go.transform.Find("Sauce").gameObject.SetActive(false);
				// Five bites staggered by 0.5 s (at 0, 0.5, 1, 1.5 and 2 s), all within the 2.5 s
				// interval before the food is hidden.
				StartCoroutine (DoEat (go, 0));
				StartCoroutine (DoEat (go, 1));
				StartCoroutine (DoEat (go, 2));
				StartCoroutine (DoEat (go, 3));
				StartCoroutine (DoEat (go, 4));
			});
			seq.AppendInterval(2.5f);
			seq.AppendCallback (()=>{
				go.SetActive (false);
				m_isEating = false;
				++m_eatCount;
				if (m_eatCount == 3) {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_burp,1f,0.3f,true);
					m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain",true);
					m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next",true);
				}
			});
		}

		IEnumerator DoEat(GameObject go, int count){
			yield return new WaitForSeconds (count*0.5f);
			// Each bite sits 0.5 lower: bite 0 is 1 unit above the food, bite 4 is 1 unit below.
			Vector3 pos = go.transform.position + new Vector3 (0.1f, 1 - count * 0.5f);
			go.GetComponent<EatUnit> ().DoEat (pos);
			// One particle object is shared by all bites; the first bite loads it from Resources
			// and parents it here, and later bites find it by name.
			Transform trans = this.transform.Find ("eat_particle");
			GameObject particle_eat;
			if (trans != null) {
				particle_eat = trans.gameObject;
			} else {
				particle_eat = GameObject.Instantiate (Resources.Load (AppConfigs.RootPath + "Prefab/Bit") as GameObject);
				particle_eat.name = "eat_particle";
				particle_eat.transform.SetParent (this.transform, false);
			}
			particle_eat.transform.position = pos;
			particle_eat.GetComponent<Particle2DSystem> ().sortingLayerName = "UI";
			particle_eat.GetComponent<Particle2DSystem> ().Play ();
		}

		protected override void OnGameUIClick(GameObject go){
			string name = go.name;
			// Leaving clears the touch callbacks, hides the extra buttons and plays the recipe
			// effect; the scene switch to ChooseScene waits for the recipe's disappear callback.
			if (name == "Btn_Next") {
				TouchManager.Instance.onFirstTouchBegan = null;
				TouchManager.Instance.onFirstTouchEnded = null;
				
				m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain",false);
				m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back",false);

				m_recipy.GetComponent<UIEffect>().show();
				m_recipy.GetComponent<RecipeLayer>().onRecipyDisappear = ()=>{MySceneManager.Instance.ReplaceScene("ChooseScene", 0, false);};
			}
			else if (name == "Btn_Back") {
				m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain",false);
				m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back",false);

				m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next",true);
				m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset",true);

				GoBack();
			}
			else if (name == "Btn_EatAgain") {
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
				m_gameUI.ShowButton("Btn_EatAgain",false);
				// Food reset also zeroes m_eatCount, so the three-food count starts over.
				ResetFood();
				m_isEating = false;
			}
		}



	}
}
