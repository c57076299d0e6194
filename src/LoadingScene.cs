/*
 * Fades a CanvasGroup overlay in, loads nextScene asynchronously, then fades the overlay out and
 * destroys it; the object survives the scene switch. ShowLoading, LoadScene and RemoveLoading are
 * coroutines the caller starts, and with isAutoLoad each one starts the next. Meanwhile Start
 * cycles the dot children of points. Update logs load progress, or while idle with nextScene set,
 * destroys the object when PluginManager.Instance.isIap is true.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;

namespace JALVETRO
{
	public class LoadingScene : MonoBehaviour
	{
		public CanvasGroup group;
		public float delay = 0;
		public string nextScene;
		public float tweenTime = 0.5f;
		private AsyncOperation m_ao;
		public bool IsShowLoading=true;

		public bool isAutoLoad;


		public event System.Action OnLoadStart;	     // Event triggered when loading start.
		public event System.Action OnLoading;       // Event triggered when loading scene.
		public event System.Action OnLoadEnd;        // Event triggered when on loaded.
		public event System.Action OnRemoved;        // Event triggered when removed.

		public AsyncOperation asyncOperation {
			get { return m_ao; }
		}

		void Awake() {
			DontDestroyOnLoad(gameObject);

		}

		public Transform points;

		void Start(){
			StartCoroutine (showPoints ());
		}

		/// <summary>
		/// Starts at 4 so the first tick hides all dots. A cycle is hide-all then show children 0
		/// to 3: five ticks of 0.1 s, or 0.5 s. points needs at least four children.
		/// </summary>
		int childIndex=4;



		private IEnumerator showPoints(){


			while (true) {

				if(childIndex>3){
					
					foreach(Transform child in points){
						child.gameObject.SetActive (false);
					}

					childIndex = 0;
				}else{
					points.GetChild (childIndex).gameObject.SetActive (true);
					childIndex++;
				}

				yield return new WaitForSeconds (0.1f);
			}

		}

		// includes LoadScene, and RemoveLoading.
		public IEnumerator ShowLoading() {
			
			// With IsShowLoading false the group stays at alpha 0 and only the delay is waited.
			group.alpha = 0;

			yield return new WaitForSeconds(delay);

			if(IsShowLoading)
			yield return group.DOFade(1, tweenTime).WaitForCompletion();

			if (OnLoadStart != null) {
				OnLoadStart ();
			}



			if (isAutoLoad) {
				StartCoroutine(LoadScene());
			}

		}

		public IEnumerator LoadScene() {

		
			if (OnLoading != null) {
				OnLoading ();
			}				

			// 等待进入下一场景完成
			m_ao = SceneManager.LoadSceneAsync(nextScene);
			while (!m_ao.isDone)
			{
				yield return 0;
			}
			// Clearing it switches Update from logging progress to the isIap check.
			m_ao = null;

			Resources.UnloadUnusedAssets ();

			// Activate OnLoadEnd event when loading scene is done.
			if (OnLoadEnd != null) {
				OnLoadEnd();
			}				

			if (isAutoLoad) {
				StartCoroutine (RemoveLoading ());
			}


		}

		public IEnumerator RemoveLoading() {

			// The fade starts after 0.2 s and lasts tweenTime, 0.7 s in all with the default 0.5.
			yield return group.DOFade(0, tweenTime).SetDelay(0.2f).WaitForCompletion();

			doRemoveLoading ();
		}

		public void doRemoveLoading(){
			
			// OnRemoved still fires after this, because Unity destroys the object at the end of
			// the frame.
			Destroy (gameObject);

			// Activate OnRemoved event when removing done.
			if (OnRemoved != null) {
				OnRemoved ();
			}			
		}

		void Update() {
			if (m_ao != null) {
				print("Loading scene ..." + m_ao.progress);  // Loading progress.
			} else {
				if (!string.IsNullOrEmpty(nextScene) && PluginManager.Instance.isIap) {
					Destroy(gameObject);
				}
			}
		}
	}



}
