/*
 * Keeps one persistent controller that hands out a single shared confirmation dialog. Instance
 * builds a host object on first use; AddComponent runs Awake at once, which records the instance
 * and keeps it across scene loads, while any later copy destroys itself. CreateAlert reuses the
 * open dialog until that dialog raises its callback, so callers asking in the meantime all get the
 * same PopupLayer.
 */
using UnityEngine;

namespace JALVETRO
{
    public class ConfirmPopUpController : MonoBehaviour
    {
        public PopupLayer curDialog;

        private static ConfirmPopUpController m_instance;

        public static ConfirmPopUpController Instance
        {
            get
            {
                // A new GameObject is built and its component returned; its Awake has already
                // stored it in m_instance, so the next call takes the cached branch.
                if (m_instance == null)
                {
                    GameObject go = new GameObject("[ConfirmPopUpController]");
                    return go.AddComponent<ConfirmPopUpController>();
                }
                return m_instance;
            }
        }

        void Awake()
        {
            if (m_instance != null)
            {
                Destroy(gameObject);
                return;
            }
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Returns null when the PopupLayer prefab cannot be loaded; a root object named "Canvas"
        /// must exist for the parenting step.
        /// </summary>
        public PopupLayer CreateAlert()
        {
            if (curDialog == null)
            {
                RectTransform popObj = Resources.Load<RectTransform>(AppConfigs.RootPath + "Prefab/PopupLayer");
                if (popObj)
                {
                    RectTransform layer = Instantiate(popObj) as RectTransform;
                    layer.SetParent(GameObject.Find("/Canvas").transform, false);
                    layer.localScale = Vector3.one;
                    layer.localPosition = Vector3.zero;

                    curDialog = layer.GetComponent<PopupLayer>();

                    // Clearing curDialog on any answer, including PopupLayer.Disapear, lets the
                    // next call build a fresh dialog.
                    curDialog.OnCallBack += (obj) =>
                    {
                        Debug.Log("==============CreateAlert======confirm=========");
                        curDialog = null;                 
                    };
                }
            }
            return curDialog;
        }
    }
}
