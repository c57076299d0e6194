/*
 * Drives the dough rolling and cutting step. The rolling pin is dragged over the dough, and each
 * hover event counts as movement. Every 100 events advances the dough image one stage. After six
 * stages the pin goes away and the cutter appears, along with six guide marks. Dropping the cutter
 * on an uncut spot plays a cut animation and marks that spot. After six cuts, OnNextStep moves on.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALVETRO
{
    public class RollCookieDoughLayer : BaseLayer
    {
        public GameObject m_board;
        public GameObject m_wrapper;

        public GameObject m_tool;
        public GameObject m_cutTool;

        /// <summary>
        /// Read from GameDatas in Start and used, plus one, in every roll and cut image path.
        /// </summary>
        private int m_flavorIndex;

        /// <summary>
        /// Hover events counted toward the next roll stage. It is reset only after each 100.
        /// </summary>
        private int m_moveCount;
        /// <summary>
        /// Roll stages finished, from 0 to 6. Image (m_rollCount + 1) is shown, so stages load
        /// images 2 to 7.
        /// </summary>
        private int m_rollCount;
        /// <summary>
        /// True while the looping squash tween and the rolling sound are playing.
        /// </summary>
        private bool m_isRoll;

        /// <summary>
        /// Uncut target under the cutter at present, or null.
        /// </summary>
        private GameObject m_curCol;
        private int m_cutCount;

        protected override void Start()
        {
            base.Start();

            m_flavorIndex = GameDatas.Instance.m_flavorIndex;
            m_board.transform.SetParent(this.transform);

            m_tool.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_tool.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
            // These collision callbacks are assigned with "=", so they replace any handler already
            // set on the tool.
            m_tool.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent =OnDragActionTrigger;
            m_tool.GetComponent<CollisionSpriteTool>().m_onHoverCollisions = OnHoverCollisions;
            m_tool.GetComponent<CollisionSpriteTool>().m_onHoverOutCollisions = OnHoverOutCollisions;

            m_cutTool.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginCutter;
            m_cutTool.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndCutter;
            m_cutTool.GetComponent<CollisionSpriteTool>().m_onHoverCollisions = OnHoverCutterCollisions;
            m_cutTool.GetComponent<CollisionSpriteTool>().m_onHoverOutCollisions = OnHoverOutCutterCollisions;

            // The pin can only be dragged after its show effect ends and the guide from pin to
            // board appears.
            m_tool.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                GuideManager.Instance.ShowGuideMove(m_tool.transform.position, m_board.transform.position, true);
                m_tool.GetComponent<SpriteDrag>().enabled = true;
            };

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_rolling_pin_fall);

            m_wrapper.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/dough/roll/" + (m_flavorIndex + 1) + "/1.png";
        }

        void Update()
        {
        }

        protected override void OnStart()
        {
            base.OnStart();

            GuideManager.Instance.LoadTexute(AppConfigs.RootPath+"cookie/tool/line0");

            for (int i = 0; i < 7; i++)
            {
                m_preLoadPath.Add("cookie/dough/roll/" + (m_flavorIndex + 1) + "/" + (i + 1) + ".png");
            }
            m_preLoadPath.Add("cookie/dough/cut/" + (m_flavorIndex + 1) + ".png");
        }

        void OnDragBegin(SpriteDrag dragSprite)
        {
            GameObject go = dragSprite.gameObject;
            var sortLayer = go.GetComponent<SortLayerManager>();

            if (sortLayer)
            {
                sortLayer.SetSortLayer("Tool");
            }
        }

        void OnDragEnd(SpriteDrag dragSprite)
        {
            m_isRoll = false;
            // Kills the tween with id "dough", stopping the looping squash, when the pin is
            // released.
            DOTween.Kill("dough");
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_rolling_pin);
        }

        void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
        {

        }

        void OnHoverCollisions(Collider2D col, SpriteDrag dragSprite)
        {
            GameObject go = dragSprite.gameObject;

            // Counting goes on across hover-outs, so progress is kept when the pin leaves and
            // comes back.
            m_moveCount++;

            if (m_moveCount == 1)
            {
                GuideManager.Instance.RemoveAllGuides();
            }

            // Starts one looping squash tween and one looping sound, and restarts them after each
            // stop.
            if (!m_isRoll)
            {
                m_isRoll = true;
                Sequence dyTween = DOTween.Sequence();
                dyTween.Append(m_wrapper.transform.DOScale(new Vector3(1, 0.9f, 1), 0.3f));
                dyTween.Append(m_wrapper.transform.DOScale(new Vector3(0.9f, 1, 1), 0.3f));
                // A loop count of -1 repeats the squash forever, until it is killed by its "dough"
                // id.
                dyTween.SetLoops(-1);
                dyTween.SetId("dough");

                
                AudioManager.Instance.PlayMusic(SoundConifgs.Sound_rolling_pin,1,true);
            }

            // For example, after 100 events the stage is 1 and image 2 loads. After 600 events the
            // stage reaches 6 and rolling ends.
            if (m_moveCount % 100 == 0)
            {
                m_moveCount = 0;
                m_rollCount++;

                m_wrapper.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/dough/roll/" + (m_flavorIndex + 1) + "/" + (m_rollCount + 1) + ".png";

                if (m_rollCount == 6)
                {
                    m_rollCount = 0;
                    m_isRoll = false;
                    DOTween.Kill("dough");
                    m_wrapper.transform.DOScale(Vector3.one, 0.2f);
                    AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_rolling_pin);

                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ding);



                    // The pin is disabled and hidden so it cannot keep rolling once the cutter is
                    // shown.
                    dragSprite.enabled = false;
                    dragSprite.gameObject.GetComponent<UIEffect>().disAppear(true);

                    m_cutTool.SetActive(true);

                    string url = AppConfigs.RootPath + "cookie/tool/line0";
                    Vector3 pos = m_wrapper.transform.position;
                    for (int i = 0; i < 6; i++)
                    {
                        // Places the six cut guides in a 3×2 grid around the dough. The x offsets
                        // are -1.9, -0.2 and 1.5, and the y offsets are 0.9 and -0.9. For example,
                        // i=4 gives (-0.2, -0.9).
                        Vector3 tmp = new Vector3(-1.9f+1.7f* (i % 3), 0.9f - 1.8f * (i / 3));
                        GuideManager.Instance.ShowGuideDisplay(url, pos + tmp, false, 0, new Vector2(), new Vector3());
                    }
                }
            }
        }

        void OnHoverOutCollisions(Collider2D col, SpriteDrag dragSprite)
        {
            GameObject go = dragSprite.gameObject;
            m_isRoll = false;
            DOTween.Kill("dough");
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_rolling_pin);

        }

        void OnDragBeginCutter(SpriteDrag dragSprite)
        {
            GameObject go = dragSprite.gameObject;
            var sortLayer = go.GetComponent<SortLayerManager>();

            if (sortLayer)
            {
                sortLayer.SetSortLayer("Tool");
            }
        }

        void OnDragEndCutter(SpriteDrag dragSprite)
        {
            GameObject go = dragSprite.gameObject;
            // A cut only happens when the cutter is released over a valid target. Otherwise it
            // simply returns.
            if (m_curCol)
            {
                dragSprite.enabled = false;

                dragSprite.canDrag = false;

                // The cut image loads at once but stays invisible until the target fades to
                // opaque.
                m_curCol.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/dough/cut/" + (m_flavorIndex + 1) + ".png";
                Sequence dyTween = DOTween.Sequence();
                dyTween.Append(go.transform.DOMove(m_curCol.transform.position,0.5f));
                dyTween.Append(go.transform.DOScale(Vector3.one * 0.95f, 0.3f));
                dyTween.AppendCallback(() => {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_cutter);
                });
                dyTween.Append(m_curCol.GetComponent<SpriteRenderer>().DOFade(1, 0.3f));
                dyTween.AppendCallback(() => {

                    // Disabling the target's collider and making it opaque stops the same spot
                    // from being cut again.
                    m_curCol.GetComponent<CircleCollider2D>().enabled = false;
                    GuideManager.Instance.RemoveGuideDisplay(m_curCol.GetComponent<BaseObject>().tag);
                });
                dyTween.AppendInterval(0.3f);

                dyTween.Append(go.transform.DOScale(Vector3.one, 0.3f));
                dyTween.AppendCallback(()=> {
                    m_curCol = null;
                    dragSprite.BackPosition();
                    m_cutCount++;
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.AuHa_Good());

                    // Uses an exact match against 6, the number of guide marks placed.
                    if (m_cutCount == 6)
                    {
                        OnNextStep(1,-1);
                    }
                });
            }
            else
            {
                dragSprite.BackPosition();
            }
        }

        void OnHoverCutterCollisions(Collider2D col, SpriteDrag dragSprite)
        {
            // Only fully transparent targets count as uncut. Spots already cut have been faded to
            // alpha 1 and are ignored.
            if (col.gameObject.GetComponent<SpriteRenderer>().color.a == 0)
            {
                m_curCol = col.gameObject;
            }
            
        }

        void OnHoverOutCutterCollisions(Collider2D col, SpriteDrag dragSprite)
        {
            m_curCol = null;
        }
    }

}
