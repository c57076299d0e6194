/*
 * Resets a drawing canvas by clearing the painter, destroying every sticker child and restoring
 * the background image saved in Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALVETRO {
    public class Scrip : MonoBehaviour
    {
        public GameObject m_bg;
        public GameObject m_stickers;
        public RenderTexturePainter m_painter;

        private string m_bgPath;

        void Start()
        {
            // Saves the starting background URL so Reset can restore it after the background is
            // changed.
            m_bgPath = m_bg.GetComponent<DynamicAsset>().url;
        }

        void Update()
        {
        }

        public void Reset()
        {
            m_painter.ResetCanvas();
            foreach (Transform item in m_stickers.transform)
            {
                Destroy(item.gameObject);
            }
            m_bg.GetComponent<DynamicAsset>().url = m_bgPath;

        }
    }

}
