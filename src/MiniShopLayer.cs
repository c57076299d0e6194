/*
 * Small shop popup that sends all six buttons to one click handler, which picks an action from
 * each button's BaseObject tag and forwards purchases to the inherited ShopPopUpController
 * methods. Start hides the food pack when m_isDec is true and the decoration pack otherwise, so
 * the flag must be set before Start runs. Tag 3 opens the full shop beside this one and closes,
 * tag 4 unlocks through a rewarded video, and unlockAction reports a granted unlock to subscribers
 * before the popup destroys itself.
 */
using UnityEngine;
namespace JALVETRO
{
    public class MiniShopLayer : ShopPopUpController
    {

        public GameObject m_fullPack;
        public GameObject m_decPack;
        public GameObject m_foodPack;
        public GameObject m_shopPack;
        public GameObject m_getFreePack;

        public GameObject m_close;

        /// <summary>
        /// Read only in Start; setting IsDec afterwards stores the value but does not re-hide
        /// either pack.
        /// </summary>
        public bool m_isDec = true;
        /// <summary>
        /// Cleared only by the close button, so taps during the closing effect do nothing.
        /// </summary>
        public bool m_btnEnable = true;

        /// <summary>
        /// Raised with true when the video unlock is granted; this class never raises it with
        /// false.
        /// </summary>
        public event System.Action<bool> unlockAction;

        // Use this for initialization
        protected override void Start()
        {
            base.Start();
            EventTriggerListener.Get(m_fullPack).OnClick += OnClickCallback;
            EventTriggerListener.Get(m_decPack).OnClick += OnClickCallback;
            EventTriggerListener.Get(m_foodPack).OnClick += OnClickCallback;
            EventTriggerListener.Get(m_shopPack).OnClick += OnClickCallback;
            EventTriggerListener.Get(m_getFreePack).OnClick += OnClickCallback;
            EventTriggerListener.Get(m_close).OnClick += OnClickCallback;

            // Only one of the food and decoration packs stays visible; the full, shop, free and
            // close buttons are left as the prefab has them.
            if (m_isDec)
            {
                m_foodPack.SetActive(false);
            }
            else
            {
                m_decPack.SetActive(false);
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void DisableEvent()
        {

        }

        public bool IsDec
        {
            get { return m_isDec; }
            set
            {
                m_isDec = value;
                Debug.Log("============m_isDec======" + m_isDec);
            }
        }

        private void OnClickCallback(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            Debug.Log("============OnClickCallback======");
            if (!m_btnEnable)
            {
                return;
            }
            go.GetComponent<ClickAnimation>().DoClick();
            // Tags map to actions: 0 full pack, 1 food, 2 decoration, 3 full shop, 4 video unlock,
            // 5 close; any other value only plays the click animation and logs.
            int tag = (int)go.GetComponent<BaseObject>().tag;
            Debug.Log("============tag======" + tag);
            if (tag == 5)
            {
                m_btnEnable = false;
                OnClickClose();
            }
            else if (tag == 4)
            {
                OnClikWatchVideo();
            }
            else if (tag == 3)
            {
                // The new shop goes under this popup's parent, so it is a sibling rather than a
                // child and is not removed with this popup.
                GameObject go1 = GameObject.Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/ShopLayer") as GameObject) as GameObject;
                go1.transform.SetParent(this.transform.parent, false);
                OnClickClose();
            }
            else if (tag == 0)
            {
                OnClickShopBuyAll();
            }
            else if (tag == 1)
            {
                OnClickShopBuyFood();
            }
            else if (tag == 2)
            {
                OnClickShopBuyDecoration();
            }
        }


        private void OnClikWatchVideo()
        {

            // In the Unity editor the video is skipped and the unlock is granted at once, so the
            // flow can be tried without ads.
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_Unlock, 1.0f, 0.1f, true);
                {
                    if (unlockAction != null)
                    {
                        unlockAction(true);
                    }
                    Destroy(gameObject);
                    return;
                }
            }

            // Without a network the user is told, onOpen is called again and the popup stays open;
            // no video layer is made.
            if (!PluginManager.netAvailable)
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Unlocking requires an internet connection yet it seems like you are not connected to the internet. Please check your settings or try again later.");
                onOpen();
                return;
            }
            // If the RewardAds prefab cannot be loaded nothing further happens; a root object
            // named "Canvas" is needed for parenting.
            RectTransform layerPrefab = Resources.Load<RectTransform>(AppConfigs.RootPath + "Prefab/RewardAds");
            if (layerPrefab)
            {
                Transform layer = Instantiate(layerPrefab) as RectTransform;
                RewardAds rewardAds = layer.GetComponent<RewardAds>();
                // OnReward is subscribed before the layer is placed under the Canvas.
                rewardAds.OnReward += OnReward;
                layer.SetParent(GameObject.Find("/Canvas").transform, false);
            }

        }

        private void OnReward(string itemName, int amount, bool isSkipped)
        {
            // Music volume is set back to 1 on every outcome, skipped or not.
            AudioManager.Instance.bgMusicVolume = 1;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_Unlock, 1.0f, 0.1f, true);
            // A skipped video grants nothing, yet the popup is still destroyed below.
            if (isSkipped == false)
            {
                if (unlockAction != null)
                {
                    unlockAction(true);
                }
            }
            Destroy(gameObject);
        }
    }

}
