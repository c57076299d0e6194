/*
 * Shared shop logic for ShopLayer and MiniShopLayer, built on PurchaseController. Start runs the
 * base setup and then onOpen; each buy entry checks UnlockManager flags, shows an "already
 * purchased" alert through the SDK when the pack is owned, and otherwise starts the inherited
 * purchase call. Closing runs the base close, then onClose and the UIEffect closing animation.
 * ShowShop builds a new ShopLayer prefab under any given parent.
 */
using UnityEngine;
namespace JALVETRO
{
    public class ShopPopUpController : PurchaseController
    {
        bool m_clickEnable = true;

        protected override void Start()
        {
            base.Start();
            // MiniShopLayer also calls onOpen again when a video unlock fails for lack of network.
            onOpen();
            
        }


        void OnDestroy()
        {

        }

        void update()
        {
        }

        /// <summary>
        /// Show the shop.
        /// </summary>
        /// <param name="parent">Parent.</param>
        public static void ShowShop(Transform parent)
        {
            // The prefab path starts at AppConfigs.RootPath; parenting with worldPositionStays
            // false keeps its layout relative to the new parent.
            GameObject go = GameObject.Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/ShopLayer") as GameObject) as GameObject;
            go.transform.SetParent(parent, false);
        }

        // Buys the decoration.
        public void OnClickShopBuyDecoration()
        {


            // Owning the full pack counts as owning the decoration pack, so either flag blocks a
            // second purchase.
            if (UnlockManager.instance.isAllUnlocked || UnlockManager.instance.isDecorationUnlocked)
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased this package!");
                return;
            }
            BuyDecoration();
        }

        // Buys the food.
        public void OnClickShopBuyFood()
        {

            if (UnlockManager.instance.isAllUnlocked || UnlockManager.instance.isFoodUnlocked)
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased this package!");
                return;
            }
            BuyFoods();
        }

        // Buys the ads.
        public void OnClickShopBuyAds()
        {
            if (UnlockManager.instance.isAllUnlocked || UnlockManager.instance.isAdsUnlocked)
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased this package!");
                return;
            }
            BuyAds();
        }


        // Buys the game.
        public void OnClickShopBuyAll()
        {
            if (UnlockManager.instance.isAllUnlocked)
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased this package!");
                return;
            }
            // Also blocked when the ads, food and decoration packs are all owned separately.
            if (UnlockManager.instance.isAdsUnlocked && UnlockManager.instance.isFoodUnlocked && UnlockManager.instance.isDecorationUnlocked)
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased the other four packages!");
                return;
            }
            BuyAll();
        }

        // Restore this instance.
        public void OnClickShopRestore()
        {
            Restore();
        }

        protected override void OnClickClose()
        {
            // base.OnClickClose runs before onClose and the closing effect.
            base.OnClickClose();
            if (m_clickEnable)
            {
                doClose();
            }
        }

        private void doClose()
        {
            onClose();
            Debug.Log("====on shop do Close  ");
            // Needs a UIEffect component on the same object.
            gameObject.GetComponent<UIEffect>().disAppear();
        }
    }
}
