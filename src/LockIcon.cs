/*
 * Puts a lock overlay on an item and, when asked, starts the unlock flow chosen by unlockType. On
 * Start it asks UnlockManager whether the item, identified by content, type, time and id, is still
 * locked. Items that are already unlocked are destroyed outright; locked items flagged isLocked
 * get an overlay image. A successful mini-shop, video or interstitial unlock ends in SetUnlocked,
 * which saves the state, removes the overlay and raises UnlockedAction. While enabled, the icon
 * also listens on Messenger for purchase broadcasts, so icons already on screen unlock as soon as
 * a matching pack is bought.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

namespace JALVETRO
{
    public class LockIcon : MonoBehaviour
    {
        [Header("Unlock Settting")]
        public String id;
        /// <summary>
        /// Overlay sprite. When it is null, SetLocked creates no overlay.
        /// </summary>
        public Sprite lockSprite;

        public UnlockManager.UnLockType unlockType;
        public UnlockManager.UnLockTime unlockTime;
        /// <summary>
        /// Compared as an int with the values broadcast on unlock events (1 for decorations, 2 for
        /// food), so its enum value must match what the purchase code dispatches.
        /// </summary>
        public UnlockManager.UnlockContent unlockContent;

        /// <summary>
        /// Raised on every SetUnlocked call, with this icon as the argument.
        /// </summary>
        public event Action<LockIcon> UnlockedAction;
        /// <summary>
        /// Local position of the overlay relative to this icon.
        /// </summary>
        public Vector2 lockImgPos;



        protected GameObject m_lockImg;

        /// <summary>
        /// Requeset acts, and Start adds an overlay, only when this is true; SetUnlocked clears it.
        /// </summary>
        public bool isLocked = false;

        public float lockImgScale = 1;

        public int unlockCoins = 200;


        public GameObject lockImg
        {
            get { return m_lockImg; }
            set { m_lockImg = value; }
        }

        /// <summary>
        /// Listeners are added on enable and removed on disable, so an inactive icon ignores
        /// purchase broadcasts sent while it is disabled.
        /// </summary>
        void OnEnable()
        {
            Messenger.AddListener<int>("event_unlock_decoration", UnlockDecoration);
            Messenger.AddListener<int>("event_unlock_food", UnlockFood);
            Messenger.AddListener<int>("event_unlock_all", UnlockAll);
        }

        void OnDisable()
        {
            Messenger.RemoveListener<int>("event_unlock_decoration", UnlockDecoration);
            Messenger.RemoveListener<int>("event_unlock_food", UnlockFood);
            Messenger.RemoveListener<int>("event_unlock_all", UnlockAll);
        }


        /// <summary>
        /// Destroys the whole item, not just the lock, when UnlockManager reports it unlocked. If
        /// the item is locked but isLocked is false, no overlay appears and Requeset does nothing.
        /// </summary>
        void Start()
        {
            if (UnlockManager.instance.Islocked(unlockContent, unlockType, unlockTime, id))
            {
                if (isLocked)
                {
                    SetLocked();
                }
            }
            
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Returns true once an unlock path has started for a locked icon, not when the unlock
        /// succeeds; success arrives later through callbacks. Returns false when isLocked is false
        /// or unlockType matches no branch.
        /// </summary>
        public bool Requeset()
        {
            if (isLocked)
            {
                if ( unlockType == UnlockManager.UnLockType.UnLockCoin)
                {
                    clickUnlockByCoin();
                    return true;
                }
                else if (unlockType == UnlockManager.UnLockType.UnLockVideo)
                {
                    unlockByVideo();
                    return true;
                }
                else if (unlockType == UnlockManager.UnLockType.UnLockInterstitial)
                {
                    unlockByInterstitial();
                    return true;
                }
                else if (unlockType == UnlockManager.UnLockType.UnLockIap)
                {
                    unlockByIap();
                    return true;
                }
                else if(unlockType == UnlockManager.UnLockType.UnLockMiniShop)
                {
                    MiniShopPop();
                    return true;
                }
            }
            return false;
        }

        void MiniShopPop()
        {
            // Loaded through the RootPath prefix; if the prefab is missing, nothing happens.
            RectTransform panel = Resources.Load<RectTransform>(AppConfigs.RootPath + "Prefab/MiniShopLayer");
            if (panel)
            {
                // Looks for a root object named Canvas in the most recently loaded scene and falls
                // back to a global GameObject.Find, so an additively loaded scene gets the shop on
                // its own canvas.
                int sceneCount = SceneManager.sceneCount;
                Scene sceneleve = SceneManager.GetSceneAt(sceneCount - 1);
                GameObject canvas = null;
                foreach (GameObject obj in sceneleve.GetRootGameObjects())
                {
                    if (obj.name == "Canvas")
                    {
                        canvas = obj;
                        break;
                    }
                }
                if (canvas == null)
                {
                    canvas = GameObject.Find("Canvas");
                }
                Transform miniShop = Instantiate(panel);
                miniShop.SetParent(canvas.transform, false);
                MiniShopLayer miniLayer = miniShop.GetComponent<MiniShopLayer>();
                // The shop calls back through unlockAction; IsDec is true only for decoration
                // content.
                miniLayer.unlockAction += unlockCallBack;
                miniLayer.IsDec = (unlockContent == UnlockManager.UnlockContent.UnlockDecoration) ? true : false;
            }
        }

        /// <summary>
        /// The success argument is not checked: any callback from the mini shop spawns the Good
        /// prefab, plays a sound and unlocks the item.
        /// </summary>
        void unlockCallBack(bool success)
        {
            GameObject goodObj = Instantiate(Resources.Load<GameObject>(AppConfigs.RootPath + "Prefab/Good"));
            goodObj.transform.SetParent(GameObject.Find("/GameLayer").transform, false);
            // Position is set in world space after parenting, so the effect appears over this icon
            // whatever transform GameLayer has.
            goodObj.transform.position = transform.position;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bling);

            SetUnlocked();
        }

        void clickUnlockByCoin()
        {
            
        }


        void unlockByCoin()
        {
          
        }

        void showCoinsNotEnough(int coins)
        {
            
        }


        
        //播放广告解锁
        void unlockByVideo()
        {
            Debug.Log("unlock by video---------->");
            // Without a network, shows the connection alert and stops before any ad prefab is
            // loaded.
            if (!PluginManager.netAvailable)
            {
                PluginManager.Instance.internalSDk.popAlertDialog(AppConfigs.Net_NotAvailable2);
                return;
            }
            RectTransform panel = Resources.Load<RectTransform>(AppConfigs.RootPath + "Prefab/RewardAds");
            if (panel)
            {
                Transform reward = Instantiate(panel);
                RewardAds r = reward.GetComponent<RewardAds>();
                r.OnReward += OnAdsRewardHandler;
                // The panel goes under the root object named Canvas; the unlock happens only when
                // RewardAds raises OnReward.
                reward.SetParent(GameObject.Find("/Canvas").transform, false);
            }
        }
        //播放插屏广告解锁
        void unlockByInterstitial()
        {
            Debug.Log("unlock by Interstitial---------->");

            // In the editor the ad is skipped: the item unlocks at once and this whole object is
            // destroyed, whereas the device path keeps it.
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_Unlock, 1f, 0.1f);
                unlockCallBack(true);
                Destroy(gameObject);
                return;
            }

            if (!PluginManager.netAvailable)
            {
                PluginManager.Instance.internalSDk.popAlertDialog(AppConfigs.Net_NotAvailable2);
                return;
            }
            RectTransform panel = Resources.Load<RectTransform>(AppConfigs.RootPath + "Prefab/InterstitialAds");
            if (panel)
            {
                Transform reward = Instantiate(panel);
                InterstitialAds r = reward.GetComponent<InterstitialAds>();
                // Both outcomes are wired: a reward unlocks the item, and a failure may show the
                // connection alert.
                r.OnReward += OnAdsRewardHandler;
                r.OnFailed += OnAdsFailedHandler;
                reward.SetParent(GameObject.Find("/Canvas").transform, false);
            }
        }
        //iap购买
        void unlockByIap()
        {
            Debug.Log("unlock by iap---------->");
           
        }


        /// <summary>
        /// itemName and amount are ignored, and a skipped ad leaves the item locked.
        /// </summary>
        void OnAdsRewardHandler(string itemName, int amount, bool isSkipped)
        {

            if (!isSkipped) {
                SetUnlocked();
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_Unlock);
            }
        }


        void OnAdsFailedHandler(AdType adType)
        {
            // Only an interstitial failure shows the alert; other ad types fail silently here.
            if(adType == AdType.AdTypeInterstitialAds)
            {
                PluginManager.Instance.internalSDk.popAlertDialog(AppConfigs.Net_NotAvailable2);
            }


        }

        /// <summary>
        /// Example: buying decorations dispatches 1, so only icons whose unlockContent casts to 1
        /// unlock. UnlockFood applies the same comparison to the food broadcast's 2.
        /// </summary>
        public void UnlockDecoration(int type)
        {
            Debug.Log("==========UnlockDecoration====="+ type);
            Debug.Log("==========unlockType=====" + unlockType);
            if (type == (int)unlockContent)
            {
                SetUnlocked();
            }
        }

        public void UnlockFood(int type)
        {
            if (type == (int)unlockContent)
            {
                SetUnlocked();
            }
        }

        /// <summary>
        /// Unlocks every listening icon regardless of the value or its content, including icons
        /// that are already unlocked.
        /// </summary>
        public void UnlockAll(int type)
        {
            SetUnlocked();
        }


        /// <summary>
        /// There is no guard on isLocked, so each call saves the unlock again and raises
        /// UnlockedAction again. The save uses type, time and id but not unlockContent.
        /// </summary>
        public void SetUnlocked()
        {
            
            UnlockManager.instance.SaveToolUnlock(unlockType, unlockTime, id);

            if (lockImg)
            {
                Destroy(lockImg.gameObject);
                lockImg = null;
            }
            isLocked = false;

            if(UnlockedAction != null)
            {
                UnlockedAction(this);
            }
            
        }

        public void SetLocked()
        {
            // Does nothing if an overlay already exists or no sprite is set, so repeated calls add
            // at most one overlay.
            if (lockImg == null && lockSprite != null)
            {

                GameObject obj = new GameObject("lockImg");
                lockImg = obj;

                // Needs a parent. A RectTransform parent means a UI hierarchy, so a UI Image is
                // used; otherwise a SpriteRenderer on the UI sorting layer and layer is used.
                if (transform.parent.GetComponent<RectTransform>() != null)
                {
                    var img = obj.AddComponent<Image>();
                    // The overlay does not block raycasts, so taps reach the item underneath it.
                    img.raycastTarget = false;
                    img.sprite = lockSprite;
                    img.rectTransform.SetParent(transform, false);
                    img.transform.localPosition = lockImgPos;
                    img.transform.localScale = Vector3.one * lockImgScale;
                    // SetNativeSize sizes the rect to the sprite, and lockImgScale, applied
                    // through localScale, scales it further.
                    img.SetNativeSize();
                }
                else
                {
                    var spr = obj.AddComponent<SpriteRenderer>();
                    spr.sprite = lockSprite;
                    spr.transform.SetParent(transform, false);
                    spr.transform.localPosition = lockImgPos;
                    spr.transform.localScale = Vector3.one * lockImgScale;
                    spr.sortingLayerName = "UI";
                    obj.layer = LayerMask.NameToLayer("UI");
                }

            }
        }




    }
}
