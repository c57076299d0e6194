/*
 * Runs the boiling step: the player confirms the stove timer, drags a plate of dumplings onto the
 * pot once the water boils, waits out a timed cook, then scoops the dumplings one at a time into a
 * bowl with a spoon. Control moves through chained callbacks. The timer frame's OK starts the
 * heat-up sequence, which enables plate dragging. The plate's drop starts a pour whose finish
 * calls DoCook, and DoCook's end reveals the spoon and bowl. The spoon drag, hover callbacks and
 * Check share m_isInBowl and m_isSpoon, and SpoonDumping counts scoops in m_spoonAddCount until
 * the fourth scoop moves to the next step.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JALVETRO
{
    public class CookDumplingLayer : BaseLayer
    {
        public GameObject m_pot;
        public GameObject m_bowl;
        public GameObject m_bowlWater;
        public GameObject m_bowlWaterFront;
        public GameObject m_stove;
        /// <summary>
        /// Dumpling sprites that start on the plate, fall into the pot during the pour, and are
        /// scooped one by one into the bowl; Check skips any already parented to m_bowl.
        /// </summary>
        public List<GameObject> m_rolls;

        public GameObject m_plate;

        public GameObject m_spoon;
        /// <summary>
        /// Spoon collider whose trigger flag is off while the spoon hovers the collision area, and
        /// back on when it leaves or once a scoop has been emptied.
        /// </summary>
        public Collider2D m_spoonPhysicsCol;
        /// <summary>
        /// Its BoxCollider2D bounds must contain the spoon's trigger point before Check can pick
        /// any roll.
        /// </summary>
        public GameObject m_spoonBound;

        public Particle2DSystem m_smoke0;
        public Particle2DSystem m_smoke1;
        public Particle2DSystem m_smoke2;
        public Particle2DSystem m_bubble;
        public GameObject m_progress;

        public StoveButtonFrame m_timeFrame;
        int m_flavorIndex = 0;
        int[] m_flavorsIndex;
        /// <summary>
        /// Set by the hover callbacks; decides whether a released spoon is sent straight back or
        /// first tries to scoop.
        /// </summary>
        bool m_isInBowl;
        /// <summary>
        /// Completed scoops; it sets the bowl water alpha and ends the step at 4.
        /// </summary>
        int m_spoonAddCount = 0;
        /// <summary>
        /// True from the start of SpoonDumping until its sequence ends, so drag-end ignores any
        /// release in between.
        /// </summary>
        bool m_isSpoon;

        protected override void Start()
        {
            base.Start();

            m_flavorIndex = GameDatas.Instance.m_flavorIndex;
            m_plate.transform.SetParent(this.transform);
            m_plate.GetComponent<SpriteRenderer>().sortingLayerName = "MakeBack";
            foreach (var item in m_rolls)
            {
                item.GetComponent<SpriteRenderer>().enabled = true;
                // The roll image is chosen by flavor: index 0 gives dumpling/dumpling/3/1.png
                // under the root path.
                item.GetComponent<DynamicAsset>().url = AppConfigs.RootPath +
                                                        "dumpling/dumpling/3/" + (m_flavorIndex + 1) + ".png";

                // Parenting to the plate makes the rolls move with it while it is dragged; the
                // pour later unparents them.
                item.transform.SetParent(m_plate.transform);
                item.GetComponent<SpriteRenderer>().sortingOrder = 10;
                item.transform.localScale = Vector3.one * 0.6f;
                var sm = item.GetComponent<SortLayerManager>();
                if (sm)
                {
                    sm.SetSortLayer("MakeBack");
                }
            }

            m_plate.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_plate.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
            m_plate.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
            // Plate dragging stays off until OnTimeFrameOK's sequence reaches the boil.
            m_plate.GetComponent<SpriteDrag>().enabled = false;

            m_spoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnSpoonDragBegin;
            m_spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnSpoonDragEnd;
            m_spoon.GetComponent<CollisionSpriteTool>().m_onHoverCollisions = OnSpoonHoverCollisions;
            m_spoon.GetComponent<CollisionSpriteTool>().m_onHoverOutCollisions = OnSpoonHoverOutCollisions;

            // The timer frame's OK is the entry point of the whole step.
            m_timeFrame.onFrameOK = OnTimeFrameOK;
            m_timeFrame.gameObject.SetActive(true);
            m_timeFrame.ShowFrame(true);
            m_progress.SetActive(true);
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        private void Update()
        {
        }

        /// <summary>
        /// Starts the fire and stages the heat-up: smoke0 at 2 s and smoke1 at 5 s. At 6 s the
        /// water starts shaking, the boiling sound and bubbles start, a guide points from the plate
        /// to the pot, and the plate becomes draggable.
        /// </summary>
        void OnTimeFrameOK()
        {
            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_fire_loop, 1f, true);
            m_stove.GetComponent<Stove>().TurnOn(true);

            var seq = DOTween.Sequence();
            seq.AppendInterval(2f);
            seq.AppendCallback(() =>
            {
                m_smoke0.gameObject.SetActive(true);
            });
            seq.AppendInterval(3f);
            seq.AppendCallback(() =>
            {
                m_smoke1.gameObject.SetActive(true);
            });
            seq.AppendInterval(1f);
            seq.AppendCallback(() =>
            {
                // SetLoops(-1) repeats the shake without end.
                m_pot.transform.Find("Water").DOShakePosition(0.3f, 0.03f, 40).SetLoops(-1);
                AudioManager.Instance.PlayMusic(SoundConifgs.Sound_water_boiling, 1f, true);
                m_bubble.gameObject.SetActive(true);
                GuideManager.Instance.ShowGuideMove(m_plate.transform.position, m_pot.transform.position);
                m_plate.GetComponent<SpriteDrag>().enabled = true;
            });
        }

        /// <summary>
        /// Runs the 15-second cook. The progress bar fills to 100 over 15 s while the sequence
        /// waits 2 s and then 13 s, so the finish callback fires as the bar completes.
        /// </summary>
        void DoCook()
        {
            m_progress.SetActive(true);
            m_progress.GetComponent<Progress>().Reset();
            m_progress.GetComponent<Progress>().type = Progress.ProgressType.Normal;
            m_progress.GetComponent<UIEffect>().show();
            m_progress.GetComponent<Progress>().UpdatePercent(100, 15f);

            var seq = DOTween.Sequence();
            seq.AppendInterval(2f);
            seq.AppendCallback(() =>
            {
                m_smoke2.gameObject.SetActive(true);
                foreach (var item in m_rolls)
                {
                    var flour = item.transform.Find("Flour");
                    if (flour)
                    {
                        // Fades each roll's Flour child over 3 s; rolls without one are skipped.
                        flour.GetComponent<SpriteRenderer>().DOFade(0f, 3f);
                    }
                }
            });
            seq.AppendInterval(13f);
            seq.AppendCallback(() =>
            {
                // Hides the bar and reveals the spoon and bowl, then switches off the stove and
                // both looping sounds before playing the completion sounds.
                m_progress.GetComponent<UIEffect>().disAppear(true);
                m_spoon.SetActive(true);
                m_bowl.SetActive(true);
                m_stove.GetComponent<Stove>().TurnOn(false);
                AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_water_boiling);
                AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_fire_loop);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ding, 1f, 0f, true);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_well_done, 1f, 0.3f, true);
            });
        }

        void OnDragBegin(SpriteDrag dragSprite)
        {
            var go = dragSprite.gameObject;
            var sm = go.GetComponent<SortLayerManager>();
            if (sm)
            {
                sm.SetSortLayer("Tool");
            }
        }

        void OnDragEnd(SpriteDrag dragSprite)
        {
        }

        /// <summary>
        /// Runs when the dragged plate triggers its collision target: it clears the guide, puts the
        /// plate and rolls back on the MakeBack layer, and starts the pour.
        /// </summary>
        void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
        {
            var go = dragSprite.gameObject;

            GuideManager.Instance.RemoveAllGuides();
            m_plate.GetComponent<SpriteRenderer>().sortingLayerName = "MakeBack";
            foreach (var item in m_rolls)
            {
                var sm = item.GetComponent<SortLayerManager>();
                if (sm)
                {
                    sm.SetSortLayer("MakeBack");
                }
            }

            // While pouring, the rolls get dynamic bodies and are reparented to the layer, so they
            // fall free of the plate under physics; three splash sounds play with 0, 0.3 and 0.5 s
            // delays.
            go.GetComponent<PourIngredient>().onPouring = () =>
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_fall_water, 1f);

                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_fall_water, 1f, 0.3f);

                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_fall_water, 1f, 0.5f);
                foreach (var item in m_rolls)
                {
                    item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                    item.transform.SetParent(this.transform);
                }
            };
            // The end of the pour starts the cook.
            go.GetComponent<PourIngredient>().onPourFinish = () => { DoCook(); };
            go.GetComponent<PourIngredient>().DoPourIngredient();
        }

        public void OnSpoonDragBegin(SpriteDrag dragSprite)
        {
            var go = dragSprite.gameObject;
            var sm = go.GetComponent<SortLayerManager>();
            if (sm)
            {
                sm.SetSortLayer("Tool");
            }
        }

        /// <summary>
        /// A release during a scoop animation is ignored. Outside the hover area the spoon snaps
        /// back; inside it, the spoon snaps back only if Check finds no roll to scoop.
        /// </summary>
        public void OnSpoonDragEnd(SpriteDrag dragSprite)
        {
            var go = dragSprite.gameObject;

            if (m_isSpoon)
            {
                return;
            }

            if (!m_isInBowl)
            {
                dragSprite.BackPosition();
            }
            else
            {
                if (!Check())
                {
                    dragSprite.BackPosition();
                }
            }
        }

        /// <summary>
        /// While hovering, the spoon drops to the MakeBack layer and its physics collider becomes a
        /// solid, non-trigger collider.
        /// </summary>
        void OnSpoonHoverCollisions(Collider2D col, SpriteDrag dragSprite)
        {
            var go = dragSprite.gameObject;
            var sm = go.GetComponent<SortLayerManager>();
            if (sm)
            {
                sm.SetSortLayer("MakeBack");
            }

            m_isInBowl = true;
            m_spoonPhysicsCol.isTrigger = false;
        }

        /// <summary>
        /// Leaving the area restores the Tool layer and trigger mode, then runs Check, so a roll
        /// near the trigger point at that moment is scooped without waiting for release.
        /// </summary>
        void OnSpoonHoverOutCollisions(Collider2D col, SpriteDrag dragSprite)
        {
            var go = dragSprite.gameObject;
            var sm = go.GetComponent<SortLayerManager>();
            if (sm)
            {
                sm.SetSortLayer("Tool");
            }

            m_isInBowl = false;
            m_spoonPhysicsCol.isTrigger = true;
            Check();
        }

        /// <summary>
        /// Finds the roll nearest the spoon's trigger point by squared distance, starting from a
        /// 0.9 limit, so only rolls closer than about 0.95 units qualify. An offset of (0.6, 0.6)
        /// gives 0.72 and is taken; (0.7, 0.7) gives 0.98 and is not. On a hit it starts
        /// SpoonDumping and returns true.
        /// </summary>
        bool Check()
        {
            Vector3 pos = m_spoon.GetComponent<SpriteDrag>().triggerPos.transform.position;
            GameObject close = null;
            float gap = 0.9f;
            foreach (var item in m_rolls)
            {
                // Inactive rolls and rolls already in the bowl are never candidates, so no roll is
                // scooped twice.
                if (!item.activeSelf)
                {
                    continue;
                }

                if (item.transform.parent == m_bowl.transform)
                {
                    continue;
                }

                // This bounds test depends only on the trigger point, not on the roll, so when the
                // point is outside m_spoonBound no roll is chosen.
                if (m_spoonBound.GetComponent<BoxCollider2D>().bounds.Contains(pos))
                {
                    Vector2 distance = item.transform.position - pos;
                    float gap1 = Mathf.Pow(distance.x, 2) + Mathf.Pow(distance.y, 2);
                    if (gap1 < gap)
                    {
                        close = item;
                        gap = gap1;
                    }
                }
            }

            if (close != null)
            {
                SpoonDumping(close);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Animates one scoop from the pot to the bowl. Spoon dragging is off and m_isSpoon is set
        /// throughout, and the roll is held static on the spoon until it is dropped into the bowl.
        /// </summary>
        void SpoonDumping(GameObject go)
        {
            go.transform.SetParent(m_spoon.transform);
            m_spoon.GetComponent<SpriteDrag>().enabled = false;
            m_isSpoon = true;
            var sortManager = m_spoon.GetComponent<SortLayerManager>();
            if (sortManager)
            {
                sortManager.SetSortLayer("MakeBack");
            }

            go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;

            Vector3 triggerPos = m_spoon.GetComponent<SpriteDrag>().triggerPos.transform.position;

            var seq = DOTween.Sequence();
            // Snaps the roll to the trigger point and tilts the spoon. The spoon is then carried
            // to 0.3 right of and 2.2 above the bowl and tipped to 60 degrees.
            seq.Append(go.transform.DOMove(triggerPos, 0.5f));
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_sauce, 1f);
            });
            seq.Append(m_spoon.transform.DORotate(new Vector3(0f, 0f, -10f), 0.5f));
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() =>
            {
                if (sortManager)
                {
                    sortManager.SetSortLayer("Tool");
                }
            });
            seq.Append(m_spoon.transform.DOMove(m_bowl.transform.position + new Vector3(0.3f, 2.2f), 0.5f));
            seq.Append(m_spoon.transform.DORotate(new Vector3(0f, 0f, 60f), 0.5f));
            seq.AppendCallback(() =>
            {
                m_spoonPhysicsCol.isTrigger = true;
                // The roll is placed at local (0, 2) in the bowl and made dynamic so it falls in.
                go.transform.SetParent(m_bowl.transform);
                go.transform.localPosition = new Vector3(0, 2);
                go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                // Bowl water alpha steps up with each scoop: 0.25 for the first, then 0.5 and
                // 0.75, and 1 for the fourth.
                m_bowlWater.GetComponent<SpriteRenderer>().DOFade((m_spoonAddCount + 1) * 0.25f, 0.5f);
                m_bowlWaterFront.SetActive(true);
            });
            seq.Append(go.transform.DOScale(Vector3.one * 0.8f, 0.5f));
            seq.AppendCallback(() => { go.GetComponent<SpriteRenderer>().sortingLayerName = "Default"; });
            seq.AppendInterval(0.5f);
            seq.Append(m_spoon.transform.DORotate(Vector3.zero, 0.5f));
            seq.Append(m_spoon.transform.DOMoveY(1.8f, 0.5f));
            seq.AppendCallback(() =>
            {
                // Once the spoon is back at y 1.8, the roll is frozen static where it landed.
                go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;

                m_spoonAddCount++;
                // The fourth scoop ends the step; earlier scoops re-enable dragging for the next
                // one.
                if (m_spoonAddCount == 4)
                {
                    m_spoon.GetComponent<UIEffect>().disAppear(true);
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_smells_so_good, 1f);
                    AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_water_boiling);
                    OnNextStep(2f, -1);
                }
                else
                {
                    m_spoon.GetComponent<SpriteDrag>().enabled = true;
                }

                // Cleared last, so drag-end stays ignored until the whole sequence finishes.
                m_isSpoon = false;
            });
        }
    }
}
