/*
 * Keeps one persistent manager that sets the frame rate and multitouch at startup and tracks
 * full-screen ads. It counts open interstitial and rewarded ads through plugin show and remove
 * events. While any ad is counted, a tap after a short frame-based wait force-closes it. When the
 * app comes back to the foreground, an interstitial is offered once the active scene reaches the
 * plugin's banner scene index, unless ads were removed by purchase.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace JALVETRO
{
    public class MyGlobalManager : MonoBehaviour
    {
        private static MyGlobalManager m_instance;
        public static MyGlobalManager Instance
        {
            get
            {
                // AddComponent runs the new component's Awake at once, which stores it in
                // m_instance, names it and marks it DontDestroyOnLoad.
                if (m_instance == null)
                {
                    var go = new GameObject("[GlobalManager]");
                    return go.AddComponent<MyGlobalManager>();
                }
                return m_instance;
            }
        }

        public int frameRate = 60;
        public bool multiTouchEnabled = false;
        public UnityEvent onAppResume;

        private int _ads = 0;
        private float _canClickTime = 0;


        void Awake()
        {
            // A second manager, for example one placed in a later scene, destroys itself so the
            // first stays the only instance.
            if (m_instance)
            {
                Destroy(gameObject);
            }
            else
            {
                name = "[GlobalManager]";
                m_instance = this;
                DontDestroyOnLoad(gameObject);
                Application.targetFrameRate = frameRate;
                Input.multiTouchEnabled = multiTouchEnabled;
            }
        }
        void Start()
        {
            PluginManager.Instance.OnAdsWillRemoveHandler += OnAdsRemoveHandler;
            PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;
        }

        void OnApplicationWillEnterForeground()
        {
            if (onAppResume != null)
            {
                onAppResume.Invoke();
            }

            // buildIndex > showBannerSceneIdx - 1 means buildIndex >= showBannerSceneIdx; with an
            // index of 2, scenes 0 and 1 never show the ad.
            if (!PluginManager.Instance.IsAdRemovedByIAP)
            {
                if (SceneManager.GetActiveScene().buildIndex > PluginManager.Instance.showBannerSceneIdx - 1
                    && !PluginManager.Instance.isIap&& !PluginManager.Instance.CheckScreenAdIsShowed())
                {
                    Debug.Log("OnApplicationWillEnterForeground: will show interstitial.");
                    BlockLayer.Show(true, () => {
                      // If ShowAd returns false, no remove event will arrive, so time scale and
                      // the block layer are reset here.
                      if (!PluginManager.Instance.adsPlugin.ShowAd(2722))
                      {
                        Time.timeScale = 1;
                        BlockLayer.Remove(false);
                      }
                    });
                    // Returning here skips RemoveNativeBlack, which then runs from
                    // OnAdsRemoveHandler when the ad closes.
                    return;
                }
            }
            RemoveNativeBlack();
        }

        private void OnAdsShowHandler(AdType type)
        {
            if (type == AdType.AdTypeInterstitialAds || type == AdType.AdTypeRewardedAds)
            {
                // _ads counts open full-screen ads. _canClickTime starts a wait before a tap can
                // close one.
                _ads ++;
                _canClickTime = 3;
                print("Ads>>"+_ads);
            }
        }

        public void ShowInterstitialAds()
        {
            if (!PluginManager.Instance.IsAdRemovedByIAP)
            {
                if (SceneManager.GetActiveScene ().buildIndex > PluginManager.Instance.showBannerSceneIdx - 1
                    && !PluginManager.Instance.isIap&& !PluginManager.Instance.CheckScreenAdIsShowed())
                {
                  BlockLayer.Show(true, () => {
                    if (!PluginManager.Instance.adsPlugin.ShowAd (2722)){
                      Time.timeScale = 1;
                      BlockLayer.Remove (false);
                    }});
                }
            }
        }

        private void OnAdsRemoveHandler(AdType type)
        {
            if (type == AdType.AdTypeInterstitialAds || type == AdType.AdTypeRewardedAds)
            {
                // Undoes OnAdsShowHandler for the same two ad types, then unpauses the game and
                // clears the block layer.
                _ads--;
                print("Ads>>"+_ads);
                Time.timeScale = 1;
                BlockLayer.Remove(false);
                RemoveNativeBlack();
            }
        }

        void Update()
        {
            // Drops by 0.01 per frame, not per second: from 3 the tap becomes possible after 300
            // frames, about 5 seconds at the default 60 fps.
            _canClickTime -= 0.01f;
            if (_canClickTime < 0 && _ads > 0)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    print ("Ads>> click");

                    // Clearing the reward action before the collapse message means the forced
                    // close grants nothing. _ads is set to 0 rather than decremented, so all
                    // tracked ads count as closed.
                    PluginManager.Instance.OnInterstitialRewardAction = null;
                    PluginManager.Instance.SendMessage ("OnAdsCollapsed","{\"ad_type\":\"2722\"}");
                    _ads = 0;
                    Time.timeScale = 1;
                    AudioListener.pause = false;
                }
            }
        }

        public void SendEnterGame()
        {
        }

        public void RemoveNativeBlack()
        {
        }
    }
}
