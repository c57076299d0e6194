/*
 * Toggles an item's background, highlight and lock objects. Each setter null-checks its object, so
 * a cell without one of them skips that part.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALVETRO
{
    public class ItemCell : MonoBehaviour
    {
        public GameObject m_Bg;
        public GameObject m_Bg_h;
        public GameObject m_Btn;
        public GameObject m_Lock;

        // Use this for initialization
        void Start()
        {
            // Cells start unhighlighted, whatever state the highlight object had in the scene.
            SetItemHighlight(false);
        }

        public void HideBg(bool hide = true)
        {
            if(m_Bg != null)
            {
                // Inverted: hide set to true deactivates the background.
                m_Bg.SetActive(!hide);
            }
        }

        public void SetItemHighlight(bool hightlight = true)
        {
            if (m_Bg_h != null)
            {
                m_Bg_h.SetActive(hightlight);
            }
        }

        public void SetItemLocked(bool locked = true)
        {
            if (m_Lock != null)
            {
                m_Lock.SetActive(locked);
            }
        }

        public void OnLoadAssert()
        {
            Debug.Log("+++++++++++++++++++++++++++++++");
        }
    }

}
