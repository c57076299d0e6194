/*
 * Runs the dough-cutting step: the player drags a knife onto the dough three times, and each drop
 * plays a cut stroke and tells Dough to split off the next piece. m_cutCount, advanced once per
 * drop, selects the cut line from Dough.GetCutLinePos. A guide line marks the next cut until the
 * third cut hides the knife and moves on. Start also sets the dough's flavor from the shared game
 * data and requests wrapper and stuffing images for that flavor.
 */
using DG.Tweening;
using UnityEngine;

namespace JALVETRO
{
    public class CutDoughLayer : BaseLayer
    {
        public GameObject m_board;
        public GameObject m_dough;
        public GameObject m_knife;

        private int m_flavorIndex = 0;
        private int m_cutCount = 0;

        protected override void Start()
        {
            base.Start();

            m_flavorIndex = GameDatas.Instance.m_flavorIndex;

            m_dough.GetComponent<Dough>().UpdateFlavor(m_flavorIndex);
            m_knife.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_knife.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;

            m_knife.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
			
            // The first guide appears only once the knife has finished showing.
            m_knife.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                Vector3 line = m_dough.GetComponent<Dough>().GetCutLinePos(1);
                GuideManager.Instance.ShowGuideDisplay(AppConfigs.RootPath + "dumpling/tool/line", line,
                    true);
            };
            // Three wrapper paths and ten stuffing paths are requested. The two stuffing paths
            // number i differently, so flavor 0 with i = 0 gives dumpling/stuffing/1.png and
            // dumpling/stuffing/0/1.png.
            for (int i = 0; i < 3; i++)
            {
                LoadAssetURL("dumpling/dough/wrapper/" + (i + 1) + "/" + (m_flavorIndex + 1) +
                             ".png");
            }

            for (int i = 0; i < 5; i++)
            {
                LoadAssetURL("dumpling/stuffing/" + (i + 1) + ".png");
                LoadAssetURL("dumpling/stuffing/" + i + "/" + (m_flavorIndex + 1) + ".png");
            }
        }

        private void Update()
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            GuideManager.Instance.LoadTexute(AppConfigs.RootPath + "dumpling/tool/line");
        }

        void OnDragBegin(SpriteDrag dragSprite)
        {
            var go = dragSprite.gameObject;
            var sm = go.GetComponent<SortLayerManager>();
            if (sm)
            {
                sm.SetSortLayer("Tool");
            }

            // Tilts the knife to -60 degrees as soon as it is picked up.
            m_knife.transform.DOLocalRotate(new Vector3(0f, 0f, -60f), 0.5f);
        }

        void OnDragEnd(SpriteDrag dragSprite)
        {
        }

        /// <summary>
        /// Each drop counts as one cut and selects the line for that count.
        /// </summary>
        void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
        {
            var go = dragSprite.gameObject;

            m_cutCount++;
            Vector3 line = m_dough.GetComponent<Dough>().GetCutLinePos(m_cutCount) + new Vector3(0.5f, 0f);
            // Subtracting the trigger point's local offset moves the knife so that this point, not
            // the pivot, heads for the line shifted 0.5 right.
            Vector3 pos = dragSprite.triggerPos.localPosition;
            GuideManager.Instance.RemoveAllGuides();

            var seq = DOTween.Sequence();
            seq.Append(m_knife.transform.DOMove(line - pos, 0.5f));
            seq.Join(m_knife.transform.DOLocalRotate(new Vector3(0f, 0f, -60f), 0.5f));
            // The stroke moves 0.1 right and 1 down while turning upright; the dough splits only
            // when it ends.
            seq.Append(m_knife.transform.DOMove(line + new Vector3(0.1f, -1f) - pos, 0.5f));
            seq.Join(m_knife.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.5f));
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_cut_food, 1f);
                m_dough.GetComponent<Dough>().CutDough(m_cutCount);
            });
            seq.AppendInterval(0.5f);
            // Returns the knife to world (0.2, -0.1) at -60 degrees.
            seq.Append(m_knife.transform.DOMove(new Vector3(0.2f, -0.1f), 0.5f));
            seq.Join(m_knife.transform.DOLocalRotate(new Vector3(0f, 0f, -60f), 0.5f));
            seq.AppendCallback(() =>
            {
                // The third cut finishes the step; otherwise the next line is guided and dragging
                // is turned back on.
                if (m_cutCount == 3)
                {
                    m_knife.GetComponent<UIEffect>().disAppear(true);
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good_job, 0.3f);
                    OnNextStep(1f);
                }
                else
                {
                    Vector3 line1 = m_dough.GetComponent<Dough>().GetCutLinePos(m_cutCount + 1);
                    GuideManager.Instance.ShowGuideDisplay(AppConfigs.RootPath + "dumpling/tool/line",
                        line1, true);
                    dragSprite.enabled = true;
                    dragSprite.canDrag = true;
                }
            });
        }
    }
}
