/*
 * Simulates bites across several stacked RenderTexturePainter layers. DoEat draws at one screen
 * point on every active, initialised painter and on a PaintCompleteChecker, then returns the
 * checker's progress times 100. Brush size grows with painter index, so later layers are bitten
 * slightly wider.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALVETRO
{
    public class EatUnit : UnityEngine.MonoBehaviour
    {

        public List<RenderTexturePainter> m_painterList;
        public PaintCompleteChecker m_painterChecker;

        public float m_penScale = 1;

        void Start()
        {
        }

        void Update()
        {
        }

        public void SetCheckerDefault()
        {
            RenderTexturePainter tmp = m_painterChecker.gameObject.GetComponent<RenderTexturePainter>();
            if (tmp)
            {
                // Checker brush is its x scale * (m_penScale + (count - 1) * 0.2); with three
                // painters, m_penScale 1 and scale 1 this gives 1.4.
                m_painterChecker.SetDataByTexture((Texture2D)tmp.sourceTexture, tmp.penTex,
                                              m_painterChecker.transform.localScale.x * (m_penScale + (m_painterList.Count - 1) * 0.2f), 10);
            }
        }

        public void SetCheckerTexture(Texture2D txt)
        {
            m_painterChecker.SetDataByTexture(txt, m_painterList[0].penTex,
                                          m_painterChecker.transform.localScale.x * (m_penScale + (m_painterList.Count - 1) * 0.2f), 10);
        }

        public void RestCanvas()
        {
            foreach (RenderTexturePainter r in m_painterList)
            {
                r.ResetCanvas();
            }
            m_painterChecker.Reset();
        }

        public float DoEat(Vector3 worldPos)
        {
            Camera cam = Camera.main;
            Vector3 screenPos = cam.WorldToScreenPoint(worldPos);

            int index = 0;
            foreach (RenderTexturePainter r in m_painterList)
            {
                if (r.gameObject.activeSelf && r.isInited)
                {
                    // The brush is divided by the painter's x scale to keep a steady screen size.
                    // index counts skipped painters too, so the third painter uses m_penScale +
                    // 0.12.
                    r.ClickDraw(screenPos, null, null, 1 / r.transform.localScale.x * (m_penScale + index * 0.06f));
                }
                index++;
            }

            m_painterChecker.ClickDraw(screenPos, null, false);

            return m_painterChecker.Progress * 100;
        }
    }
}
