/*
 * Runs a page made of step layers in m_nextStepLayer, keeping one active at a time and tracking
 * the current and previous step indices. Start seeds both indices from m_stepIndex, sets up the
 * home button, then preloads assets and shows the current layer once every request has reported.
 * FinishByStep plays a finish effect, waits, and moves to the next layer, replacing the scene with
 * m_nextScene past the last one. GoBack swaps back to the previous layer, and Update turns Escape
 * into a confirmation dialog for leaving the page or quitting.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

namespace JALVETRO{
	public class BasePageManager : MonoBehaviour
	{
		public string m_nextScene;
		public GameObject[] m_nextStepLayer;
		/// <summary>
		/// Index of the step to show first. FinishByStep adjusts it before NextPage advances it.
		/// </summary>
		public int m_stepIndex ;
		protected int m_preStepIndex = 0;
		protected int m_curStepIndex = 0;
		public const string EVENT_FINISH = "event_finish";
		public const string EVENT_BACK = "event_back";
		public GameObject m_gameUI ;
		public GameObject m_gameLayer;
		public bool m_showHomeBtn = true;
		protected int m_preLoadCount;

		string searchPath = string.Empty;

		protected List<string> m_preLoadPath = new List<string> ();
		// Use this for initialization
		protected virtual void Start(){

			searchPath = AppConfigs.RootPath;
			AudioManager.Instance.searchPath = AppConfigs.RootPath;

			 
			m_preStepIndex = m_stepIndex;
			m_curStepIndex = m_stepIndex;
			// Without the home button, the more-game button is repositioned instead after a short
			// wait.
			if (m_showHomeBtn) {
				if (m_gameUI) {
					m_gameUI.GetComponent<GameUIManager> ().ShowButton ("Btn_Home", true);
					m_gameUI.GetComponent<GameUIManager> ().ShowButton ("MoreGameButton", true);
				}
			} else {
				StartCoroutine (SetShopPos ());
			}
		
			if(m_preLoadPath.Count == 0){
				ShowPage();
			} else {
				foreach (var item in m_preLoadPath) {
					string path = item;
					path = searchPath +path;
					StartCoroutine(LoadAsset(path));
				}
			}
			Transform canvas = GameObject.Find ("/Canvas").transform;
			if (canvas) {
				// Gives GuideManager a Native2DLayerScaler tied to the scene canvas, adding the
				// component only if it is absent.
				if (GuideManager.Instance.GetComponent<Native2DLayerScaler>() == null) {
					GuideManager.Instance.gameObject.AddComponent <Native2DLayerScaler>();
				}
				GuideManager.Instance.GetComponent<Native2DLayerScaler> ().referenceCanvas = GameObject.Find ("/Canvas").GetComponent<CanvasScaler> ();
			}
		}
		System.Collections.IEnumerator LoadAsset(string url){
			ResManager.Instance.LoadAsset (new ResManager.Asset (url, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets), 
				(ResManager.Asset asset) => {
					m_preLoadCount ++;
					if(m_preLoadCount == m_preLoadPath.Count){
						ShowPage();
					}
				}, (ResManager.Asset asset) => {
					m_preLoadCount ++;
					if(m_preLoadCount == m_preLoadPath.Count){
						ShowPage();
					}
					Debug.LogError("=============failed=="+asset.url);
				});
			yield return true;
		}

		void ShowPage(){
			// Out-of-range or negative indices show nothing.
			if (m_curStepIndex < m_nextStepLayer.Length && m_curStepIndex >= 0) {
				m_nextStepLayer [m_curStepIndex].SetActive (true);
			}
		}

		IEnumerator SetShopPos(){
			yield return new WaitForSeconds (0.1f);
			GameObject moregame = GameObject.Find ("/MoreGameButton");
			if (moregame) {
				Vector3 backPos = m_gameUI.GetComponent<GameUIManager> ().GetButton ("Btn_Shop").transform.position;
				// Places the more-game button 0.1 world units below the shop button while keeping
				// its own x.
				backPos.y = backPos.y - 0.1f;
				backPos.x = moregame.transform.position.x;
				moregame.transform.position = backPos;
			}
		}

		protected virtual void OnEnable(){
			if (m_gameUI == null) {
				Transform canvas = GameObject.Find ("/Canvas").transform;
				m_gameUI = canvas.Find ("GameUILayer").gameObject;

			}

			if (m_gameLayer == null) {
				m_gameLayer= GameObject.Find ("/GameLayer");
			}

			// Routes game UI clicks to OnGameUIClick, which subclasses override.
			m_gameUI.GetComponent<GameUIManager>().onClick+=OnGameUIClick;

		}

		protected virtual void OnDisable(){
		}

		protected virtual void OnGameUIClick(GameObject go){
			string name = go.name;
			if (name == "Btn_Next") {
				m_gameUI.GetComponent<GameUIManager> ().ShowButton ("Btn_Next", false);
			}
		}

		public virtual void GoBack(){
			// When the previous step is 0 or less, going back does nothing.
			if (m_preStepIndex <1) {
				return;
			}
			Debug.LogWarning ("==============GoBack=== " + m_preStepIndex);
			// 记录前一步
			int curIndex = m_preStepIndex;
			// Example: with previous 2 and current 3, this shows layer 2, hides layer 3 and leaves
			// previous 3 and current 2, so a second GoBack returns to layer 3.
			m_nextStepLayer [m_preStepIndex].SetActive (true);
			m_nextStepLayer [m_curStepIndex].SetActive (false);
			// 返回到之前的
			m_stepIndex = curIndex;
			m_preStepIndex = m_curStepIndex;
			// 当前为前一步
			m_curStepIndex = curIndex;

		}

		public virtual void FinishByStep (float delay = 0, int step = -1) {
			Debug.LogWarning ("==============FinishByStep==="+gameObject.name+"==="+step);
			if (step >= 0) {
				// NextPage adds one, so passing step 4 sets 3 here and layer 4 is shown.
				m_stepIndex = step - 1;
			}
			StartCoroutine (NextPage (delay));
		}

		IEnumerator NextPage(float dt){

			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_magic_effect);
			Transform trans = m_gameLayer.transform.Find ("FinishParticle");
			GameObject prefab ;
			// Reuses the FinishParticle child left by an earlier call, and otherwise instantiates
			// the Finish prefab under the game layer.
			if (trans) {
				prefab = trans.gameObject;
			} else {
				prefab = (GameObject)UnityEngine.Object.Instantiate (Resources.Load (AppConfigs.RootPath + "Prefab/Finish") as GameObject);
				prefab.transform.SetParent (m_gameLayer.transform);
				prefab.name = "FinishParticle";
			}
			prefab.GetComponent<Particle2DSystem> ().sortingLayerName = "UI";

			prefab.GetComponent<Particle2DSystem> ().Play ();
			yield return new WaitForSeconds (dt);
			m_stepIndex++;

			Debug.LogWarning ("==============m_stepIndex=== " + m_stepIndex);
			// Past the last layer the scene changes instead, and the current layer is still hidden
			// below.
			if (m_stepIndex < m_nextStepLayer.Length) {
				m_nextStepLayer [m_stepIndex].SetActive (true);
			} else if (m_stepIndex >= m_nextStepLayer.Length) {
				MySceneManager.Instance.ReplaceScene (m_nextScene);
			} 
			if (m_curStepIndex >= 0 && m_nextStepLayer [m_curStepIndex]) {
				m_nextStepLayer [m_curStepIndex].SetActive (false);
			}
			// After moving from 1 to 2, previous is 1 and current is 2, which GoBack relies on.
			m_preStepIndex = m_curStepIndex;
			m_curStepIndex = m_stepIndex;

	
		}

		protected virtual void displayPreLoadTextures(){

		}

		protected virtual void OnDestroy(){
		}

		protected virtual void Update(){
			// Escape is ignored while Loading.current is set.
			if (Loading.current == null) {
				if (Input.GetKeyDown (KeyCode.Escape)) {
					if (m_showHomeBtn) {
						if (m_gameUI != null) {
							// Pressing Escape with a dialog open closes it instead of opening
							// another.
							if (ConfirmPopUpController.Instance.curDialog == null) {
								var dialog = ConfirmPopUpController.Instance.CreateAlert ();
								// m_btnHomeMap chooses whether confirming returns to ChooseScene
								// or HomeScene.
								if (m_gameUI.GetComponent<GameUIManager> ().m_btnHomeMap) {
									dialog.UpdateTexte ("Are you sure you want to go back to the selection page? ");
								} else {
									dialog.UpdateTexte ("Are you sure you want to go back to the home page？");
								}
								dialog.UpdateSize (new Vector2 (500, 500));
								dialog.OnCallBack += (bool obj) => {
									if (obj) {
										if (m_gameUI.GetComponent<GameUIManager> ().m_btnHomeMap) {
											MySceneManager.Instance.ReplaceScene ("ChooseScene", 0);
										} else {
											MySceneManager.Instance.ReplaceScene ("HomeScene", 0);
										}

									} else {

									}
								};
							} else {
								ConfirmPopUpController.Instance.curDialog.Disapear ();
							}
						}
					} else {
						// Without the home button, confirming quits the application.
						if (ConfirmPopUpController.Instance.curDialog == null) {
							var dialog = ConfirmPopUpController.Instance.CreateAlert ();
							dialog.UpdateTexte ("Are you sure you want to quit this game?");
							dialog.UpdateSize (new Vector2 (500, 500));
							dialog.OnCallBack += (bool obj) => {
								if (obj) {
									Application.Quit ();

								} else {

								}
							};
						} else {
							ConfirmPopUpController.Instance.curDialog.Disapear ();
						}
					}

				}
			}


		}

	}
}
