/*
 * Shows an interstitial ad from a throwaway object that removes itself when done. Start saves the
 * current music volume and asks the plugin for the ad. The plugin's show event mutes the music.
 * When the ad's callback arrives, the result goes to OnReward listeners, the volume is restored
 * and the object is destroyed. In the editor no ad is requested: a skipped reward is reported at
 * once and the object is removed.
 */
using System;
using UnityEngine;

namespace JALVETRO
{
    public class InterstitialAds : MonoBehaviour
    {
        /// <summary>
        /// Always raised with an empty item name and an amount of 1; only the third argument,
        /// isSkipped, varies.
        /// </summary>
        public event Action<string, int, bool> OnReward;
        public event Action<AdType> OnFailed;
        private bool m_adsShowed = false;
        private float m_volume = 1;
        // Use this for initialization
        void Start()
        {
            // Taken before any ad can mute the music, so removeAdsView can restore the level the
            // player had.
            m_volume = AudioManager.Instance.bgMusicVolume;
            showAds();
        }

        private void showAds()
        {
            if (Application.platform == RuntimePlatform.OSXEditor
                || Application.platform == RuntimePlatform.WindowsEditor)
            {
                // Editor runs report the ad as skipped, so listeners follow the no-reward path
                // without a real ad.
                OnAdsRewardHandler(true);
                removeAdsView();
                return;
            }

            m_adsShowed = false;
            PluginManager.Instance.ShowInterstitialRewardAd(delegate (bool show)
            {
                // The callback's flag is inverted: show == false reaches listeners as isSkipped ==
                // true.
                OnAdsRewardHandler(!show);
            });
        }

        void OnEnable()
        {
            // Paired with the unsubscribe in OnDisable, which Destroy triggers, so the plugin
            // drops this handler when the object goes away.
            PluginManager.Instance.OnAdsShowHandler += this.OnAdsShowHander;
        }

        void OnDisable()
        {
            PluginManager.Instance.OnAdsShowHandler -= this.OnAdsShowHander;
        }


        void OnAdsRewardHandler(bool isSkipped)
        {
            if (OnReward != null)
            {
                OnReward(string.Empty, 1, isSkipped);
            }
            removeAdsView();
        }

        void OnAdsShowHander(AdType adType)
        {
            // Music is muted while the ad is up. removeAdsView sets it back to m_volume, the volume
            // taken at Start.
            AudioManager.Instance.bgMusicVolume = 0;
            m_adsShowed = true;
        }

        void OnAdsFailedHandler(AdType adType)
        {
            if (adType == AdType.AdTypeInterstitialAds)
            {
                if (OnFailed != null)
                {
                    OnFailed(adType);
                }
                removeAdsView();
            }
        }

        void removeAdsView(AdType adType)
        {
            if (adType == AdType.AdTypeInterstitialAds)
            {
                removeAdsView();
            }
        }

        private void removeAdsView()
        {
			AudioManager.Instance.bgMusicVolume = m_volume;
            Destroy(this.gameObject);
        }
    }
}
