/*
 * Yes/no dialog that reports the user's answer through OnCallBack and then plays its closing
 * effect. Start plays the popup sound, sends the "event_popup" message and wires both buttons; YES
 * raises true, NO and Disapear raise false, and each then calls Close, which blocks further taps
 * and starts UIEffect.disAppear. The static CreateAlert builds a new dialog under the root Canvas
 * on every call, while ConfirmPopUpController keeps one shared copy. Callers set text and size
 * after creation.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
namespace JALVETRO
{
    public class PopupLayer : MonoBehaviour
    {
        public RectTransform bg;
        public RectTransform root;

        public Text txtInfo;
        public Image btnYES;
        public Image btnNo;

        /// <summary>
        /// Starts true and is never set back, so the buttons report an answer at most once per
        /// dialog.
        /// </summary>
        bool btnClickEnable = true;

        /// <summary>
        /// Subscribers get true for YES and false for NO or Disapear; it is raised before the
        /// closing effect starts.
        /// </summary>
        public event System.Action<bool> OnCallBack;

        // Use this for initialization
        void Start()
        {
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_popup, 1.0f, 0.5f, true);
            Messenger.DispatchEvent("event_popup");
            EventTriggerListener.Get(btnYES.gameObject).OnClick += OnClickYES;
            EventTriggerListener.Get(btnNo.gameObject).OnClick += OnClickNO;
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void UpdateTexte(string info)
        {
            // Null or empty text leaves the prefab's own text in place.
            if (!string.IsNullOrEmpty(info))
            {
                txtInfo.text = info;
            }
        }

        public void UpdateSize(Vector2 size)
        {
            bg.sizeDelta = size;
            // The text box takes 60 percent of the background, e.g. 500 by 500 gives a 300 by 300
            // text area.
            txtInfo.rectTransform.sizeDelta = size * 0.6f;
        }

        public void Disapear()
        {
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button, 1.0f, 0.0f, true);
            // Unlike the buttons, this path does not check btnClickEnable.
            if (OnCallBack != null)
            {
                OnCallBack(false);
            }
            Close();
        }

        public void OnClickYES(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Cleared by Close, so taps during the closing effect are ignored.
            if (btnClickEnable)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button, 1.0f, 0.0f, true);
                if (OnCallBack != null)
                {
                    OnCallBack(true);
                }
                Close();
            }
        }

        public void OnClickNO(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (btnClickEnable)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button, 1.0f, 0.0f, true);
                if (OnCallBack != null)
                {
                    OnCallBack(false);
                }
                Close();
            }
        }

        private void Close()
        {
            btnClickEnable = false;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_popup, 1.0f, 0.5f,true);
            // Needs a UIEffect component on the same object; its disAppear carries out the
            // closing.
            gameObject.GetComponent<UIEffect>().disAppear();
        }

        /// <summary>
        /// Returns null when the prefab cannot be loaded; a root object named "Canvas" must exist.
        /// Scale and position are reset after parenting, placing the dialog at the Canvas origin at
        /// its own size.
        /// </summary>
        public static PopupLayer CreateAlert()
        {
            RectTransform popObj = Resources.Load<RectTransform>(AppConfigs.RootPath + "Prefab/PopupLayer");
            if (popObj)
            {
                RectTransform layer = Instantiate(popObj) as RectTransform;
                layer.SetParent(GameObject.Find("/Canvas").transform, false);
                layer.localScale = Vector3.one;
                layer.localPosition = Vector3.zero;
                return layer.GetComponent<PopupLayer>();
            }
            return null;
        }


    }
}
