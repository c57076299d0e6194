/*
 * Shows a rewarded ad from a throwaway object that removes itself when done. Start saves the music
 * volume and asks the plugin for a rewarded ad, or a cross-promotion when no reward is ready. The
 * reward callback passes the item, amount and skip flag to OnReward, then restores the volume and
 * destroys the object. If the plugin shows nothing, the object is removed without a reward. In the
 * editor a reward is reported at once.
 */
using System;
using UnityEngine;

namespace JALVETRO
{
    public class RewardAds : MonoBehaviour
    {
        public event Action<string, int , bool> OnReward;
        public event Action<AdType> OnFailed;
        
        private float m_volume = 1;
        // Use this for initialization
        void Start()
        {
            m_volume = AudioManager.Instance.bgMusicVolume;
            showAds();
        }

        private void showAds()
        {
            if (Application.platform == RuntimePlatform.OSXEditor
                || Application.platform == RuntimePlatform.WindowsEditor)
            {
                // In editor runs a fixed, unskipped reward of one "itemName" stands in for the ad.
                OnAdsRewardHandler("itemName",1,false);
                removeAdsView();
                return;
            }
            
            bool adsShowed = PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady(delegate (string name, int amount, bool skip)
                {
                    OnAdsRewardHandler(name, amount, skip);
                });

          // A false result means nothing was shown, so no callback will come and the helper
          // removes itself now.
          if (adsShowed)
            {

            }
            else
                removeAdsView();
        }

        void OnEnable()
        {
            PluginManager.Instance.OnAdsShowHandler += this.OnAdsShowHander;
            PluginManager.Instance.OnAdsFailedHandler += this.OnAdsFailedHandler;
        }

        void OnDisable()
        {
            PluginManager.Instance.OnAdsShowHandler -= this.OnAdsShowHander;
            PluginManager.Instance.OnAdsFailedHandler -= this.OnAdsFailedHandler;
        }


        void OnAdsRewardHandler(string itemName, int amount, bool isSkipped)
        {
            if (OnReward != null)
            {
                OnReward(itemName, amount, isSkipped);
            }
            removeAdsView();
        }

        void OnAdsShowHander(AdType adType)
        {
            AudioManager.Instance.bgMusicVolume = 0;

        }

        /// <summary>
        /// Listeners hear about failures of any ad type, but the helper removes itself only for
        /// rewarded-ad failures.
        /// </summary>
        void OnAdsFailedHandler(AdType adType)
        {
            if (OnFailed != null)
            {
                OnFailed(adType);
            }
            if (adType == AdType.AdTypeRewardedAds)
            {
                removeAdsView();
            }           
        }

        private void removeAdsView()
		{
			// Music returns to the volume it had when the helper started.
			AudioManager.Instance.bgMusicVolume = m_volume;
			Destroy(this.gameObject);
		}
    }
}
