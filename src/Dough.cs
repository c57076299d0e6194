/*
 * Holds the pieces of a dough sheet and plays the split-off animation for each cut. Pieces are cut
 * from the end of m_dough backward, so cut number n uses m_dough[count - n], and GetCutLinePos
 * uses the same index for that cut's line. m_doughCount is captured in Awake, so the list must be
 * filled by then; m_back is moved to each cut position.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace JALVETRO
{
    public class Dough : MonoBehaviour
    {
        public List<GameObject> m_dough;
        int m_doughCount;
        public GameObject m_back;
        /// <summary>
        /// -1 ensures the first UpdateFlavor call assigns the images.
        /// </summary>
        int m_flavor = -1;

        private void Start()
        {
        }

        private void Awake()
        {
            m_doughCount = m_dough.Count;
        }

        private void Update()
        {
        }


        /// <summary>
        /// Repeated calls with the same flavor do nothing. Otherwise piece i gets
        /// cut/{flavor+1}_{i}.png (flavor 1, piece 2 gives cut/2_2.png) and m_back gets cut/2.png.
        /// </summary>
        public void UpdateFlavor(int flavor)
        {
            if (flavor != m_flavor)
            {
                m_flavor = flavor;
                int index = 0;
                foreach (var item in m_dough)
                {
                    item.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dumpling/dough/cut/" + (m_flavor + 1) + "_" + (index++) + ".png";
                }

                m_back.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dumpling/dough/cut/" + (m_flavor + 1) + ".png";
            }
        }

        /// <summary>
        /// Counts above count-1 are ignored. With four pieces, cuts 1, 2 and 3 take m_dough[3], [2]
        /// and [1]. Each piece shifts, spins a full turn while rising to local y 1.3, then shows
        /// the whole-flavor image. The last cut also hides m_back and sends m_dough[0] off the same
        /// way.
        /// </summary>
        public void CutDough(int cutCount)
        {
            if (cutCount > m_doughCount - 1)
            {
                return;
            }

            var dough = m_dough[m_doughCount - cutCount];
            var seq = DOTween.Sequence();
            seq.Append(dough.transform.DOLocalMove(new Vector3(0.1f, -0.5f), 0.5f).SetRelative());
            seq.Append(dough.transform.DOLocalRotate(new Vector3(0f, 0f, 360f), 0.5f).SetRelative());
            seq.Join(dough.transform.DOLocalMoveY(1.3f, 0.5f));
            seq.AppendCallback(() =>
            {
                dough.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dumpling/dough/cut/" + (m_flavor + 1) + ".png";
            });
            m_back.SetActive(true);
            // Placed immediately, at the piece's edge before it moves.
            m_back.transform.position = GetCutLinePos(cutCount);
            if (cutCount == m_doughCount - 1)
            {
                GameObject doughLeft = m_dough[0];
                seq.AppendCallback(() => { m_back.SetActive(false); });
                seq.Append(doughLeft.transform.DOLocalRotate(new Vector3(0f, 0f, 360f), 0.5f).SetRelative());
                seq.Join(doughLeft.transform.DOLocalMoveY(1.3f, 0.5f));
                seq.AppendCallback(() =>
                {
                    doughLeft.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dumpling/dough/cut/" + (m_flavor + 1) + ".png";
                });
            }
        }

        /// <summary>
        /// Returns the left edge of this cut's piece at its centre height, or zero for counts past
        /// count-1.
        /// </summary>
        public Vector3 GetCutLinePos(int cutCount)
        {
            if (cutCount > m_doughCount - 1)
            {
                return Vector3.zero;
            }

            var dough = m_dough[m_doughCount - cutCount];

            return dough.transform.position +
                   new Vector3(-dough.GetComponent<SpriteRenderer>().bounds.size.x / 2f, 0f);
        }

        /// <summary>
        /// Returns null for indexes past the end.
        /// </summary>
        public GameObject GetDough(int index)
        {
            if (index > m_doughCount - 1)
            {
                return null;
            }

            return m_dough[index];
        }
    }
}
