/*
 * Starts in-app purchases and restores through PluginManager and turns confirmed product IDs into
 * unlocks. Each Buy method sends the platform-specific ID from AppConfigs to the store on a
 * device. In the editor it instead fakes success by passing that ID straight to the restore
 * handler and then closing. Results arrive through PluginManager events, which are hooked only
 * while this component is enabled. CheckIapId maps an ID to UnlockManager flags and a Messenger
 * broadcast that LockIcon instances listen for.
 */
using UnityEngine;

namespace JALVETRO
{
    public class PurchaseController : SoundView
    {
		public void BuyDecoration()
        {
			Debug.LogError ("======BuyDecoration===");
			Debug.LogError ("======platform==="+Application.platform);
			if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
				// The editor path goes through OnRestoreQuerySuccess, so no unlock sound plays,
				// unlike a real purchase.
				string[] s = { AppConfigs.Iapid_decoration };
				OnRestoreQuerySuccess (s);
				OnClickClose ();
			} else {
				// No result comes back here; OnPurchaseSuccess handles the outcome when the plugin
				// raises OnPurchaseSuccessEvent.
				PluginManager.Instance.PurchaseById (AppConfigs.Iapid_decoration, SkuType.Managed);
			}
        }
        public void BuyAds()
        {
			if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
				string[] s = { AppConfigs.Iapid_ads };
				OnRestoreQuerySuccess (s);
				OnClickClose ();
			} else {
				PluginManager.Instance.PurchaseById(AppConfigs.Iapid_ads, SkuType.Managed);
			}
        }

        public void BuyFoods()
        {
			Debug.LogError ("======BuyFoods===");
			Debug.LogError ("======platform==="+Application.platform);
			if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
				Debug.LogError ("======Iapid_food==="+AppConfigs.Iapid_food);
					string[] s = { AppConfigs.Iapid_food };
					OnRestoreQuerySuccess (s);
					OnClickClose ();
			} else {
					PluginManager.Instance.PurchaseById (AppConfigs.Iapid_food, SkuType.Managed);
			}
        }

        public void BuyAll()
        {
			if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
				string[] s = { AppConfigs.Iapid_unlockall };
				OnRestoreQuerySuccess (s);
				OnClickClose ();
			} else {
				PluginManager.Instance.PurchaseById (AppConfigs.Iapid_unlockall, SkuType.Managed);
			}
        }


        /// <summary>
        /// Restored IDs come back through OnRestoreQuerySuccessEvent and are applied one by one.
        /// </summary>
        public void Restore()
        {
            PluginManager.Instance.RestoreAllPurchases();
        }


        /// <summary>
        /// These subscriptions mirror OnDisable exactly, so a purchase that completes while this
        /// object is disabled is not seen by this controller.
        /// </summary>
        void OnEnable()
        {
            PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
            PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
            PluginManager.Instance.OnRestoreSuccessEvent += OnRestoreSuccess;
            PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;
            PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;
        }

        void OnDisable()
        {
            PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
            PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
            PluginManager.Instance.OnRestoreSuccessEvent -= OnRestoreSuccess;
            PluginManager.Instance.OnStartIapEvent -= OnProductRequestBegin;
            PluginManager.Instance.OnEndIapEvent -= OnProductRequestEnd;
        }


        /// <summary>
        /// Unlocks first, then closes the panel, then plays the sound.
        /// </summary>
        void OnPurchaseSuccess(string iapId)
        {
            CheckIapId(iapId);
            OnClickClose();
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_Unlock,1f,0.2f);
        }

        void OnPurchaseFailed(string iapId)
        {
            
        }

        void OnPurchaseCancelled(string iapId)
        {
           
        }

        void OnRestoreFailed(string iapId)
        {

        }


        /// <summary>
        /// Applies each ID in array order. A null or empty array does nothing, and CheckIapId
        /// ignores unknown IDs.
        /// </summary>
        void OnRestoreQuerySuccess(string[] iapIds)
        {

			Debug.LogError ("======OnRestoreQuerySuccess==="+iapIds);
			Debug.LogError ("======OnRestoreQuerySuccess==="+(iapIds != null && iapIds.Length > 0 ? iapIds[0] : ""));
            if (iapIds != null && iapIds.Length > 0)
            {
                for (int i = 0; i < iapIds.Length; i++)
                {
                    string id = iapIds[i];
                    CheckIapId(id);
                }
            }

            else
            {
            }
        }



        void OnRestoreSuccess(string iapId)
        {
            
        }




        void OnRestoreCancelled(string iapId)
        {
            
        }

        void OnNoRestore()
        {
            
        }

        void OnProductRequestBegin()
        {
            
        }

        void OnProductRequestEnd()
        {

        }

        void OnProductsNotReady()
        {
            
        }

 
        /// <summary>
        /// Each comparison reads an AppConfigs property, which on a device queries the platform
        /// code again. Unlock-all and no-ads both set IsAdRemovedByIAP. The broadcast values 1 and
        /// 2 are what LockIcon compares with its unlockContent, while its unlock-all handler
        /// ignores the 0. An ID matching none of the four products changes nothing.
        /// </summary>
        void CheckIapId(string iapId)
        {
			Debug.LogError ("======CheckIapId==="+iapId);
            if (iapId == AppConfigs.Iapid_decoration)
            {
                UnlockManager.instance.setDecorationUnlocked(true);
                Messenger.DispatchEvent("event_unlock_decoration", 1);
            }

            else if (iapId == AppConfigs.Iapid_food)
            {
                UnlockManager.instance.setFoodUnlocked(true);
                Messenger.DispatchEvent("event_unlock_food", 2);
            }
            else if (iapId == AppConfigs.Iapid_unlockall)
            {
                PluginManager.Instance.IsAdRemovedByIAP = true;
                UnlockManager.instance.setAllUnlocked(true);
                Messenger.DispatchEvent("event_unlock_all", 0);
            }

            else if (iapId == AppConfigs.Iapid_ads)
            {
                PluginManager.Instance.IsAdRemovedByIAP = true;
                UnlockManager.instance.setAdsUnlocked(true);
                Messenger.DispatchEvent("event_unlock_ads", 0);
            }

        }

        /// <summary>
        /// Empty here; the Buy methods and OnPurchaseSuccess call it, so a derived panel can close
        /// itself.
        /// </summary>
        protected virtual void OnClickClose()
        {
            
        }




    }
}
