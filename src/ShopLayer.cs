/*
 * Full shop popup whose six buttons share one click handler that picks the action from each
 * button's BaseObject tag and calls the matching ShopPopUpController method. Tags 0 to 2 buy the
 * full, food and decoration packs, 3 buys the ads pack, 4 restores purchases and 5 closes; tags 3
 * and 4 differ from MiniShopLayer, where they open the shop and play a video.
 */
using UnityEngine;
namespace JALVETRO
{
    public class ShopLayer : ShopPopUpController
    {

        public GameObject m_fullPack;
        public GameObject m_decPack;
        public GameObject m_foodPack;
        public GameObject m_adsPack;
        public GameObject m_restorePack;

        public GameObject m_close;

        /// <summary>
        /// Cleared only by the close button, after which every tap is ignored.
        /// </summary>
        public bool m_btnEnable = true;


        protected override void Start()
        {
            base.Start();
            EventTriggerListener.Get(m_fullPack).OnClick += OnClickCallback;
            EventTriggerListener.Get(m_decPack).OnClick += OnClickCallback;
            EventTriggerListener.Get(m_foodPack).OnClick += OnClickCallback;
            EventTriggerListener.Get(m_adsPack).OnClick += OnClickCallback;
            EventTriggerListener.Get(m_restorePack).OnClick += OnClickCallback;
            EventTriggerListener.Get(m_close).OnClick += OnClickCallback;
        }

        // Update is called once per frame
        void Update()
        {

        }

        private void OnClickCallback(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (!m_btnEnable)
            {
                return;
            }
            // Each accepted tap plays the button's ClickAnimation first, so every button needs
            // both ClickAnimation and BaseObject components.
            go.GetComponent<ClickAnimation>().DoClick();
            int tag = (int)go.GetComponent<BaseObject>().tag;
            Debug.Log("====on shop button click  " + tag);
            // Unknown tags only animate and log.
            if (tag == 5)
            {
                m_btnEnable = false;
                OnClickClose();
            }
            else if (tag == 4)
            {
                OnClickShopRestore();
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
            else if (tag == 3)
            {
                OnClickShopBuyAds();
            }
        }
    }
}
