/*
 * Rate prompt with three buttons whose close button starts hidden. Rate Us saves the rated flag
 * through UnlockManager, asks the SDK to open rating and closes; Why opens the shared confirmation
 * dialog with a message and closes at once, and only a yes answer there saves the flag and opens
 * rating. btnClickEnable keeps a second tap from starting either flow while one is under way.
 * CreateAlert builds a new instance from the RateusLayer prefab under the root Canvas.
 */
using UnityEngine;
using UnityEngine.UI;
namespace JALVETRO
{
    public class RateUsPopUp : MonoBehaviour
    {

        public Image bg;
        public Image btnRateus;
        public Image btnWhy;
        public Image btnClose;
        public Image root;

        /// <summary>
        /// Guards Rate Us and Why; Close clears it, and the Why dialog's callback sets it back.
        /// </summary>
        bool btnClickEnable = true;
        // Use this for initialization

        protected void Start()
        {
            // Hidden at start, so the popup is left through Rate Us or Why unless other code shows
            // this button.
            btnClose.gameObject.SetActive(false);
            EventTriggerListener.Get(btnWhy.gameObject).OnClick += OnClickWhy;
            EventTriggerListener.Get(btnRateus.gameObject).OnClick += OnClickRateUs;
            EventTriggerListener.Get(btnClose.gameObject).OnClick += OnClickClose;
        }

        /// <summary>
        /// Skips the click guard and the popup sound that Close plays.
        /// </summary>
        public void OnClickClose(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            gameObject.GetComponent<UIEffect>().disAppear();
        }

        public void OnClickRateUs(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (!btnClickEnable)
            {
                return;
            }
            btnClickEnable = false;
            // A disabled component still closes but neither saves the flag nor opens rating.
            if (this.enabled)
            {
                UnlockManager.instance.SaveRateused();
                PluginManager.Instance.internalSDk.rateUs();
            }
            btnClickEnable = true;
            Close();
        }

        public void OnClickWhy(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (!btnClickEnable)
            {
                return;
            }
            btnClickEnable = false;

            // If a confirmation is already open, the same dialog comes back and this handler is
            // added beside any earlier one.
            PopupLayer alert = ConfirmPopUpController.Instance.CreateAlert();
            alert.UpdateTexte("Your suggestion and comments will be taken into consideration for our next app.");
            alert.UpdateSize(new Vector2(500, 500));
            alert.OnCallBack += (obj) =>
            {
                Debug.Log("====================confirm=========");
                if (obj)
                {
                    UnlockManager.instance.SaveRateused();
                    PluginManager.Instance.internalSDk.rateUs();
                }
                else
                {

                }
                btnClickEnable = true;
            };
            // This popup starts closing straight away; the dialog's answer arrives later through
            // the lambda above.
            Close();
        }

        private void Close()
        {
            btnClickEnable = false;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_popup, 1.0f, 0.5f, true);
            gameObject.GetComponent<UIEffect>().disAppear();
        }

        /// <summary>
        /// Same build steps as PopupLayer.CreateAlert but with the RateusLayer prefab; null when it
        /// cannot be loaded.
        /// </summary>
        public static RateUsPopUp CreateAlert()
        {
            RectTransform popObj = Resources.Load<RectTransform>(AppConfigs.RootPath + "Prefab/RateusLayer");
            if (popObj)
            {
                RectTransform layer = Instantiate(popObj) as RectTransform;
                layer.SetParent(GameObject.Find("/Canvas").transform, false);
                layer.localScale = Vector3.one;
                layer.localPosition = Vector3.zero;
                return layer.GetComponent<RateUsPopUp>();
            }
            return null;
        }
    }
}
