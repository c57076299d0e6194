/*
 * Persistent singleton that loads and unloads scenes. PushScene loads a scene additively over the
 * current ones. ReplaceScene swaps the scene outright, either directly or through a transition
 * scene. replaceSceneNoAds goes through a LoadingScene prefab. Each delayed variant is a coroutine
 * that waits and then runs the same steps as the immediate path.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JALVETRO
{
	public class MySceneManager : MonoBehaviour
	{
		/// <summary>
		/// Event name dispatched by doReplaceScene just before the loading screen is created.
		/// </summary>
		public const string EVENT_REPLACE_SCENE = "event_replace_scene";

		public const string HomeScene = "HomeScene";
		public const string ChooseScene = "ChooseScene";
		public const string StoryScene = "StoryScene";
		public const string LoadingPage = "LoadingPage";
		
        public const string SpringRollMakeScene = "SpringRollScene";
        public const string DimsumMakeScene = "DimSumScene";
        public const string DumplingMakeScene = "DumplingScene";
        public const string NoodleMakeScene = "NoodleScene";
        public const string FortuneCookieMakeScene = "CookieScene";
        public const string MakeJuiceScene = "MakeJuiceScene";

		private static MySceneManager m_instance = null;
		public static MySceneManager Instance
		{
			get
			{
				// The new component's Awake, run during AddComponent, sets m_instance and keeps
				// the object across scene loads.
				if (m_instance == null)
				{
					GameObject go = new GameObject("[MySceneManager]");
					return go.AddComponent<MySceneManager>();
				}
				return m_instance;
			}
		}

		void Awake()
		{
			if (m_instance != null)
			{
				Destroy(this.gameObject);
			}
			else
			{
				m_instance = this;
				DontDestroyOnLoad(gameObject);
			}
		}



		/// <summary>
		/// Unload the scene.
		/// </summary>
		/// <param name="nextScene">Next scene name.</param>
		public void UnloadScene(string nextScene)
		{
			// Unloads the scene with the given name; despite the parameter name, it targets a
			// scene already loaded, for example one added by PushScene.
			SceneManager.UnloadSceneAsync(nextScene);
		}

		/// <summary>
		/// Pushs the scene.
		/// </summary>
		/// <param name="nextScene">Next scene name.</param>
		/// <param name="delay">Delay time.</param>
		public void PushScene(string nextScene, float delay = 0)
		{
			// Any delay of zero or less loads at once; a positive delay defers the same additive
			// load to a coroutine.
			if (delay > 0)
			{
				StartCoroutine(delayPushScene(nextScene, delay));
			}
			else
			{
				SceneManager.LoadSceneAsync(nextScene, LoadSceneMode.Additive);
			}
		}

		private IEnumerator delayPushScene(string nextScene, float delay)
		{
			yield return new WaitForSeconds(delay);
			SceneManager.LoadSceneAsync(nextScene, LoadSceneMode.Additive);
		}

		public void ReplaceScene(string nextScene, float delay = 0, bool transition = false)
		{
			// Guides are cleared right away even when the load itself is delayed.
			GuideManager.Instance.RemoveAllGuides();
			if (delay > 0)
			{
				// Arguments are (string, float, bool), which selects the overload at 346, not the
				// showLoading one at 376.
				StartCoroutine(delayReplaceScene(nextScene, delay, transition));
			}
			else
			{
				AudioManager.Instance.StopAll(false);
				if (transition)
				{
					// The target scene is stored in a static field before TransitionScene loads,
					// since the transition scene reads it to continue to the real destination.
					TransitionSceneManager.m_nextScene = nextScene;
					SceneManager.LoadSceneAsync("TransitionScene", LoadSceneMode.Single);
				}
				else
				{
					SceneManager.LoadSceneAsync(nextScene, LoadSceneMode.Single);
                    if (!string.IsNullOrEmpty(nextScene))
                    {
                        // Only direct loads update the analytics "level" property, lowercased:
                        // "HomeScene" becomes "homescene". Transition loads leave it unchanged.
                        PluginManager.Instance.analyticsPlugin.SetUserProperty("level", nextScene.ToLower());
                    }

                }
            }
		}

		private IEnumerator delayReplaceScene(string nextScene, float delay, bool transition = true)
		{
			yield return new WaitForSeconds(delay);
            AudioManager.Instance.StopAll(false);
            if (transition) {
                TransitionSceneManager.m_nextScene = nextScene;
                SceneManager.LoadSceneAsync("TransitionScene", LoadSceneMode.Single);
			}
			else {
				SceneManager.LoadSceneAsync(nextScene, LoadSceneMode.Single);
                if (!string.IsNullOrEmpty(nextScene))
                {
                    PluginManager.Instance.analyticsPlugin.SetUserProperty("level", nextScene.ToLower());
                }
            }
		}

		public void replaceSceneNoAds(string nextScene, bool showLoading = true, float delay = 0)
		{
			Effect.DisAppearUI();
			if (delay > 0)
			{
				// Arguments are (string, bool, float), which selects the overload at 376 that ends
				// in doReplaceScene.
				StartCoroutine(delayReplaceScene(nextScene, showLoading, delay));
			}
			else
			{
				doReplaceScene(nextScene, showLoading);
			}
		}

		private IEnumerator delayReplaceScene(string nextScene, bool showLoading, float delay)
		{
			yield return new WaitForSeconds(delay);
			doReplaceScene(nextScene, showLoading);
		}

		private void doReplaceScene(string nextScene, bool showLoading)
		{
			Messenger.DispatchEvent(EVENT_REPLACE_SCENE);
			// The LoadingScene prefab is loaded from Resources; it takes over the scene change,
			// waiting 0.5 seconds and loading nextScene by itself.
			GameObject loaderObj = Instantiate(Resources.Load<GameObject>("LoadingScene")) as GameObject;
			LoadingScene loading = loaderObj.GetComponent<LoadingScene>();
			loading.delay = 0.5f;
			loading.isAutoLoad = true;
			loading.IsShowLoading = showLoading;
			loading.nextScene = nextScene;
			// The coroutine runs on the loader's own component, so it is tied to the loader's
			// lifetime, not this manager's.
			loading.StartCoroutine(loading.ShowLoading());
			loading.OnRemoved += delegate { 
				// The scene event is sent only once the loading screen has been removed.
				EventHelper.sendEventByScene (nextScene);
			};
		}
	}
}
