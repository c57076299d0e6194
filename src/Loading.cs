/*
 * Shows a loading overlay that persists across scenes. When given a target scene, it passes
 * through an intermediate "LoadingPage" scene before loading that target. The static current holds
 * the single live instance: Instance and Create instantiate the Loading2 prefab only when none
 * exists, and Awake destroys any extra copy. Start plays the intro sounds and waits delay, then
 * raises OnLoadStart and starts LoadNextScene if nextScene is set. The loading coroutines never
 * remove the overlay; Remove fades it out, clears current and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

namespace JALVETRO
{

    public class Loading : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and reset to null in RemoveAnim; Instance and Create test it to decide
        /// whether to build a new overlay.
        /// </summary>
        public static Loading current;
        public Canvas canvas;
        public Image block;
        public GameObject content;
        /// <summary>
        /// Seconds Start waits before showing the studio animation and raising OnLoadStart; set by
        /// Create.
        /// </summary>
        public float delay;
        /// <summary>
        /// Extra wait in LoadNextScene before OnLoading, applied only when above 0.
        /// </summary>
        public float nextDelay;
        public string nextScene;
        public bool isLaunchLoading = false;

        private AsyncOperation m_ao;
        private Image m_canvasBlock;
        public float tweenTime = 0.1f;
        public GameObject studioAnim;
        public Image bgImage;


        /// <summary>
        /// Name of the scene that was active when LoadNextScene began, read before the switch to
        /// "LoadingPage".
        /// </summary>
        public static string prevSceneName = string.Empty;
        public event System.Action<Loading> OnLoadStart;     // Event triggered when loading start.
        public event System.Action<Loading> OnLoading;       // Event triggered when loading scene.
        public event System.Action<Loading> OnLoadEnd;       // Event triggered when on loaded.
        public event System.Action<Loading> OnRemoved;        // Event triggered when removed.



        public static Loading Instance
        {
            get
            {
                if (current == null)
                {
                    // Returns the new object's component; current is not assigned here but by that
                    // object's Awake.
                    GameObject loadingObject = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Loading2")) as GameObject;
                    loadingObject.name = "[Loading]";
                    return loadingObject.GetComponent<Loading>();
                }
                else
                {
                    return current;
                }
            }
        }

        void Awake()
        {
            // A second copy removes itself, e.g. one placed in a scene while an earlier overlay
            // survives, so only one overlay exists.
            if (current != null)
            {
                Destroy(gameObject);
                return;
            }
            current = this;
            current = this;

            // Stays true for the overlay's whole life; it is cleared only at the end of
            // RemoveAnim.
            InputUtil.isOnUI = true;



            Vector3 pos = transform.position;
            // E.g. camera z -10 and near plane 0.3 give z -109.7; Start then overrides this with
            // camera z + near + 1, here -8.7.
            pos.z = Camera.main.transform.position.z + Camera.main.nearClipPlane - 100;
            transform.position = pos;


            // Keeps the overlay alive through both scene loads in LoadNextScene.
            DontDestroyOnLoad(gameObject);
            Debug.Log("===========Awake==========0");


        }
        // Launch loading scene when Loading awake.

        IEnumerator Start()
        {
            Debug.Log("===========Start==========0");
            // Camera.main changes with each scene, so LoadNextScene rebinds the canvas again after
            // every load.
            canvas.worldCamera = Camera.main;

            transform.position = new Vector3(0, 0, Camera.main.nearClipPlane + 1 + Camera.main.transform.position.z);

            // The block starts transparent; RemoveAnim fades it to opaque to hide the content
            // swap.
            block.color = new Color(0, 0, 0, 0);

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_loading_1, 1, 0.5f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_loading_2, 1, 1f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_loading_3, 1, 1.5f);

            // The decoration music starts 2 seconds in, regardless of delay.
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(2);
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlayMusic(SoundConifgs.Sound_loading_decoration, 1, true);
            });

            yield return new WaitForSeconds(delay);//加载动画时间

            studioAnim.SetActive(true);

            if (studioAnim)
            {
                studioAnim.GetComponent<Bones2D.Armature>().animIndex = 1;
            }


            Debug.Log("==============1");

            if (bgImage != null)
            {
                bgImage.DOFade(1, 0.3f);

            }

            // Raised after the delay wait, so handlers subscribed right after Create or Instance
            // returns still receive it.
            if (OnLoadStart != null)
            {
                OnLoadStart(this);
            }

            if (!string.IsNullOrEmpty(nextScene))
            {
                StartCoroutine(LoadNextScene());
            }
        }


        /// <summary>
        /// Removes the overlay when no target scene is set; otherwise starts the load.
        /// </summary>
        void CheckAdShow()
        {
            if (string.IsNullOrEmpty(nextScene))
            {
                Remove();
            }
            else
            {
                StartCoroutine(LoadNextScene());
            }
        }

        // Coroutine start loading scene.
        IEnumerator LoadNextScene()
        {

            prevSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            Messenger.Cleanup();
            // "LoadingPage" is loaded first as a holding scene; each async load is polled once per
            // frame until isDone.
            m_ao = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("LoadingPage");
            while (!m_ao.isDone)
            {
                yield return 0;
            }
            canvas.worldCamera = Camera.main;


            yield return new WaitForEndOfFrame();

            if (studioAnim)
            {
                studioAnim.GetComponent<Bones2D.Armature>().animIndex = 1;
            }

            if (studioAnim)
            {

                studioAnim.SetActive(true);
                Debug.Log("==============2");
                // Unloading unused assets and the fixed 3-second wait are both skipped when
                // studioAnim is null.
                Resources.UnloadUnusedAssets();
                yield return new WaitForSeconds(3f);
            }



            if (nextDelay > 0)
            {//退出加载的最后一个动画
                yield return new WaitForSeconds(nextDelay);
            }



            // OnLoading fires just before the switch to nextScene, after the 3 s and nextDelay
            // waits.
            if (OnLoading != null)
            {
                OnLoading(this);
            }


            // 等待进入下一场景完成
            m_ao = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(nextScene);
            while (!m_ao.isDone)
            {
                yield return 0;
            }




            canvas.worldCamera = Camera.main;
            // The overlay is moved in front of the new scene's camera: its near plane plus 1 along
            // z.
            transform.position = new Vector3(0, 0, Camera.main.nearClipPlane + 1 + Camera.main.transform.position.z);

            yield return new WaitForEndOfFrame();


            m_ao = null;
            // Activate OnLoadEnd event when loading scene is done.


            if (OnLoadEnd != null)
            {
                OnLoadEnd(this);
            }

        }



        /// <summary>
        /// The overlay and its events stay live until RemoveAnim finishes.
        /// </summary>
        public void Remove()
        {
            Debug.Log("=============Remove========0");
            StartCoroutine(RemoveAnim());
        }


        // Coroutine animation fade out current, then remove.
        IEnumerator RemoveAnim()
        {
            Debug.Log("=============RemoveAnim========0");



            // Fades to opaque over tweenTime, destroys content while covered, then fades back;
            // with the default 0.1 the swap takes 0.2 s.
            yield return block.DOFade(1, tweenTime).WaitForCompletion();

            Destroy(content);

            yield return block.DOFade(0, tweenTime).WaitForCompletion();


            // Cleared before OnRemoved, so a handler calling Instance or Create gets a fresh
            // overlay instead of this one.
            current = null;

            // Activate OnRemoved event when removing done.
            if (OnRemoved != null)
            {
                OnRemoved(this);
            }

            // Unity defers Destroy to the end of the frame, so the lines after it still run.
            Destroy(gameObject);

            InputUtil.isOnUI = false;

            if (m_canvasBlock)
            {
                Destroy(m_canvasBlock.gameObject);
            }
        }

        /// <summary>
        /// Builds a transparent 2048 × 2048 Image under the object tagged "Canvas"; a UI Image is a
        /// raycast target by default, so it catches input beneath it. RemoveAnim destroys it
        /// through m_canvasBlock.
        /// </summary>
        void AddCanvasBlock()
        {
            Debug.Log("=============AddCanvasBlock========0");
            GameObject obj = new GameObject("___block");
            m_canvasBlock = obj.AddComponent<Image>();
            m_canvasBlock.color = new Color(0, 0, 0, 0);
            m_canvasBlock.rectTransform.sizeDelta = new Vector2(2048, 2048);
            obj.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
        }



        /// <summary>
        /// Like Instance, but a new overlay loads nextScene after delay; a live overlay is
        /// returned unchanged.
        /// </summary>
        public static Loading Create(string nextScene, float delay = 0)
        {
            Debug.Log("=====================0");
            if (current == null)
            {
                Debug.Log("=====================1");
                GameObject loadingObject = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Loading2")) as GameObject;
                loadingObject.name = "[Loading]";
                Loading loading = loadingObject.GetComponent<Loading>();
                // These fields are set before the new object's Start runs, so Start sees nextScene
                // and delay.
                loading.nextScene = nextScene;
                loading.delay = delay;
                return loading;
            }
            else
            {
                return current;
            }
        }


    }


}
