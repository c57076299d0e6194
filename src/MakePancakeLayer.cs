/*
 * Runs a pancake-making step as two tool stages driven by drag triggers and touch moves. The spoon
 * carries batter from the bowl to the stove, which starts a zoom into the pan behind a white
 * overlay. The stick is then dropped on the batter, and each touch move turns it one degree while
 * a painter draws onto the batter texture. Each tool keeps its stage in its BaseObject.flag, and
 * the stick's turn count is kept in m_stickAngle. After two full turns, the stick handler shows
 * stars, fades in the finished pancake and calls OnNextStep(2).
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JALVETRO
{
    public class MakePancakeLayer : BaseLayer
    {
        public GameObject m_bg;
        public GameObject m_bgTemp;
        public GameObject m_whiteTrans;
        public GameObject m_stove;
        public GameObject m_bowl;
        public GameObject m_batter;
        public GameObject m_batterCircle;
        public GameObject m_pancake;
        /// <summary>
        /// The source texture for this painter is assigned in the load callback in Start.
        /// OnTouchMoving gives it screen-space points taken from the stick's trigger children.
        /// </summary>
        public RenderTexturePainter m_batterPainter;

        public GameObject m_spoon;
        public GameObject m_stick;
        public GameObject m_smoke;

        /// <summary>
        /// These values are cast to int and compared with BaseObject.tag, so a tag of 0 means the
        /// spoon and a tag of 1 means the stick.
        /// </summary>
        private enum ToolTag
        {
            eSpoon,
            eStick
        }

        private Transform m_stickTriggerCenterTrans; //中间打蛋
        private Transform m_stickTriggerMiddleTrans; //中间和外环中间
        private Transform m_stickTriggerOutTrans; //外环

        protected override void Start()
        {
            base.Start();

            // Both tools share the same begin, end and trigger handlers, and OnDragActionTrigger
            // tells them apart by BaseObject.tag.
            m_spoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
            // This line assigns with = rather than +=, so it replaces any trigger handler already
            // set on the tool.
            m_spoon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;

            m_stick.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_stick.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
            m_stick.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;

            m_spoon.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                GuideManager.Instance.ShowGuideMove(m_spoon.transform.position, m_bowl.transform.position);

            };

            ResManager.Instance.LoadAsset(new ResManager.Asset(AppConfigs.RootPath + "1springrolls/batter/peel1.png", ResManager.AssetType.Sprite,
                ResManager.AssetPath.StreamingAssets), asset =>
                {
                    m_batterPainter.sourceTexture = asset.sprite.texture;
                });

            // These lookups match child names exactly, and OnTouchMoving uses the results without
            // checking them.
            m_stickTriggerCenterTrans = m_stick.transform.Find("Triggle");
            m_stickTriggerOutTrans = m_stick.transform.Find("Triggle3");
            m_stickTriggerMiddleTrans = m_stick.transform.Find("Triggle2");

            // These handlers stay subscribed after the step ends, except onFirstTouchMoved, which
            // is removed at the 720 mark; OnDestroy removes both.
            TouchManager.Instance.enabled = true;
            TouchManager.Instance.onFirstTouchMoved += OnTouchMoving;
            TouchManager.Instance.onFirstTouchEnded += OnTouchEnd;

            // Preloads the two arrow textures under the same paths that ShowGuideDisplay uses once
            // the pan zoom finishes.
            GuideManager.Instance.LoadTexute(AppConfigs.RootPath + "tool/stove/up");
            GuideManager.Instance.LoadTexute(AppConfigs.RootPath + "tool/stove/down");
        }

        private void Update()
        {

        }

        private void OnDestroy()
        {
            TouchManager.Instance.onFirstTouchMoved -= OnTouchMoving;
            TouchManager.Instance.onFirstTouchEnded -= OnTouchEnd;
        }

        /// <summary>
        /// Moves the dragged tool to the "Tool" sort layer so it draws above the scene, and does
        /// nothing if the tool has no SortLayerManager.
        /// </summary>
        public void OnDragBegin(SpriteDrag dragSprite)
        {
            GameObject go = dragSprite.gameObject;

            var sortLayerMgr = go.GetComponent<SortLayerManager>();

            if (sortLayerMgr)
            {
                sortLayerMgr.SetSortLayer("Tool");
            }

        }

        public void OnDragEnd(SpriteDrag dragSprite)
        {
        }

        /// <summary>
        /// Uses flag as a stage marker. A value of 0 waits for the first target, 1 waits for the
        /// next target, and -1 means an animation is running, which matches no branch so further
        /// triggers are ignored.
        /// </summary>
        private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
        {
            GameObject obj = dragSprite.gameObject;

            var baseObj = obj.GetComponent<BaseObject>();

            switch (baseObj.tag)
            {
                case (int)ToolTag.eSpoon:
                    if (baseObj.flag == 0)
                    {
                        // Setting the flag to -1 before the tween starts stops repeated collisions
                        // during the 1.7-second scoop from starting a second sequence.
                        baseObj.flag = -1;
                        dragSprite.enabled = false;
                        GuideManager.Instance.RemoveAllGuides();
                        var seq = DOTween.Sequence();
                        seq.Append(obj.transform.DOMove(m_bowl.transform.position + new Vector3(0.8f, 1.2f), 0.5f));
                        seq.Append(obj.transform.DORotate(new Vector3(0, 0, 10), 0.5f));
                        seq.AppendCallback(() =>
                        {
                            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_spoon_icecream);

                            obj.GetComponent<Container>().AddFood(AppConfigs.RootPath + "1springrolls/tools/spoon_batter.png");

                        });
                        seq.Append(obj.transform.DORotate(new Vector3(0, 0, -5), 0.5f));
                        seq.Append(m_spoon.transform.DORotate(new Vector3(0, 0, 0), 0.2f));
                        seq.AppendCallback(() =>
                        {
                            baseObj.flag = 1;

                            obj.GetComponent<SortLayerManager>().SetSortLayer("Tool");

                            // Swaps the collider container to the stove, so the spoon's next
                            // trigger comes from the pan instead of the bowl.
                            obj.GetComponent<CollisionSpriteTool>().collidersContainer = m_stove.transform;
                            obj.GetComponent<CollisionSpriteTool>().updateContainer();
                            dragSprite.enabled = true;
                            GuideManager.Instance.ShowGuideMove(obj.transform.position, m_stove.transform.position);

                        });
                    }
                    else if (baseObj.flag == 1)
                    {

                        // Dragging stays off for the rest of the step, and this branch never
                        // resets flag.
                        dragSprite.enabled = false;
                        GuideManager.Instance.RemoveAllGuides();
                        Sequence seq = DOTween.Sequence();
                        seq.Append(obj.transform.DOMove(m_stove.transform.position + new Vector3(1, 2.6f), 0.5f));
                        seq.Append(obj.transform.DORotate(new Vector3(0, 0, 30), 0.5f));

                        seq.AppendCallback(() =>
                        {
                            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_sauce);

                            obj.GetComponent<Container>().PourFood(true, 2.5f);
                            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_smells_so_good, 1, 0.3f);
                        });
                        // The batter fades in over 2 seconds, after 1 second of moving and
                        // tilting. Together with the 0.5-second wait and the 0.5-second turn back,
                        // the next callback fires 4 seconds in.
                        seq.Append(m_batter.GetComponent<SpriteRenderer>().DOFade(1, 2));
                        seq.AppendInterval(0.5f);
                        seq.Append(m_spoon.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
                        seq.AppendCallback(() =>
                        {
                            AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob());

                            obj.GetComponent<UIEffect>().disAppear(true);
                            m_bowl.GetComponent<UIEffect>().disAppear(true);

                            m_whiteTrans.SetActive(true);
                            // The overlay waits 2 seconds and then fades in over 1 second, so it
                            // turns fully opaque just as the 3-second zoom joined below ends.
                            m_whiteTrans.GetComponent<Image>().DOFade(1, 1).SetDelay(2);


                        });

                        // Join runs each later tween alongside this one, so the background, stove
                        // and batter all move and scale together over the same 3 seconds.
                        seq.Append(m_bg.transform.DOMoveY(3, 3));
                        seq.Join(m_bg.transform.DOScale(Vector3.one * 1.5f, 3));

                        seq.Join(m_stove.transform.DOMoveY(-2, 3));
                        seq.Join(m_stove.transform.DOScale(new Vector3(1.8f, 2), 3));


                        seq.Join(m_batter.transform.DOScale(Vector3.one * 1.5f, 3));
                        seq.Join(m_batter.transform.DOMoveY(0.5f, 3));

                        // Runs while the screen is white. It resets the stove and background
                        // transforms and swaps the stove art before fading the overlay out over 1
                        // second. The batter keeps its 1.5 scale, which is the scale OnTouchMoving
                        // grows it from.
                        seq.AppendCallback(() =>
                        {
                            m_whiteTrans.GetComponent<Image>().DOFade(0, 1).OnComplete(() =>
                            {
                                m_whiteTrans.SetActive(false);
                            });
                            m_stove.transform.localScale = Vector3.one;
                            m_stove.transform.localPosition = new Vector3(0, -1);
                            m_batter.transform.localPosition = new Vector3(0, -0.18f);

                            m_stove.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "1springrolls/tools/baking_pan1.png";
                            m_bgTemp.SetActive(true);
                            m_bg.transform.position = Vector3.zero;
                            m_bg.transform.localScale = Vector3.one;
                            m_stick.SetActive(true);
                            GuideManager.Instance.ShowGuideDisplay(AppConfigs.RootPath + "tool/stove/up", m_batter.transform.position + new Vector3(-1, 1));
                            GuideManager.Instance.ShowGuideDisplay(AppConfigs.RootPath + "tool/stove/down", m_batter.transform.position + new Vector3(1, -1));
                        });
                    }

                    break;
                case (int)ToolTag.eStick:
                    if (baseObj.flag == 0)
                    {
                        baseObj.flag = -1;

                        // The stick snaps onto the batter. Flag 1 is set only once the move
                        // completes, and that flag is what lets OnTouchMoving start turning it.
                        obj.transform.DOMove(m_batter.transform.position, 0.5f).OnComplete(() =>
                        {
                            dragSprite.enabled = false;
                            baseObj.flag = 1;
                            m_stick.transform.Find("Batter").gameObject.SetActive(true);
                        });
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Counts touch-move events, one degree per event, and does not track the finger's real
        /// angle.
        /// </summary>
        private float m_stickAngle;

        public void OnTouchMoving(TouchEventArgs args)
        {
            var stickObj = m_stick.GetComponent<BaseObject>();
            if (stickObj.flag == 1)
            {
                // The post-increment hands out the old value, so the first move gives 0, 360
                // arrives on the 361st move and 720 on the 721st.
                float angle = m_stickAngle++;

                m_stick.transform.localEulerAngles = new Vector3(0, 0, -angle);

                var mainCamera = Camera.main;

                // The alpha falls by 0.002 per degree, so it is 0.28 at 360 and reaches 0 at 500.
                m_batter.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1 - angle * 0.002f);

                // The call runs on every move, and the loop is stopped when the finger lifts and
                // again at 720.
                AudioManager.Instance.PlayMusic(SoundConifgs.Sound_knife, 1, true, false, true);

                Vector3 center;
                Vector3 middle;

                // In the first lap, the batter grows from 1.5 to about 2.22 at 359, and painting
                // follows the center and middle triggers. After that, painting uses the middle and
                // outer triggers and spreads the pattern outward.
                if (angle < 360)
                {
                    m_batter.transform.localScale = Vector3.one * (1.5f + angle * 0.002f);
                    center = mainCamera.WorldToScreenPoint(m_stickTriggerCenterTrans.position);
                    middle = mainCamera.WorldToScreenPoint(m_stickTriggerMiddleTrans.position);
                }
                else
                {
                    center = mainCamera.WorldToScreenPoint(m_stickTriggerMiddleTrans.position);
                    middle = mainCamera.WorldToScreenPoint(m_stickTriggerOutTrans.position);
                }

                // Exact float equality holds because the counter starts at 0 and only ever adds 1,
                // and floats store these whole numbers exactly.
                if (angle == 360)
                {
                    m_batterCircle.GetComponent<SpriteRenderer>().DOFade(1, 2);

                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_talented);
                }
                else if (angle == 720)
                {
                    // After this unsubscription no further moves arrive, so the counter stops at
                    // 721. The painting at the end of this call still runs.
                    TouchManager.Instance.onFirstTouchMoved -= OnTouchMoving;

                    GuideManager.Instance.RemoveAllGuides();
                    m_stick.GetComponent<UIEffect>().disAppear(true);

                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob());
                    AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_knife);

                    AudioManager.Instance.PlayMusic(SoundConifgs.Sound_fire_loop2, 1, true, false, true);


                    // Spawns the star effect under this layer at the pancake's position, on the
                    // "UI" sorting layer so it draws above the sprites.
                    GameObject starPrefab = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Star") as GameObject);
                    starPrefab.name = "StarParticle";
                    starPrefab.transform.SetParent(this.transform, false);
                    starPrefab.transform.position = m_pancake.transform.position;
                    starPrefab.GetComponent<Particle2DSystem>().sortingLayerName = "UI";

                    starPrefab.GetComponent<Particle2DSystem>().Play();


                    // The steps run on a timeline. Smoke appears at 1 second, the circle fades out
                    // by 3 seconds, and the pancake fades in from 4 to 7 seconds, when the fire
                    // loop stops and the next step starts.
                    var seq2 = DOTween.Sequence();
                    seq2.AppendInterval(1);
                    seq2.AppendCallback(() =>
                    {
                        m_smoke.SetActive(true);
                    });
                    seq2.Append(m_batterCircle.GetComponent<SpriteRenderer>().DOFade(0, 2));
                    seq2.AppendInterval(1);

                    seq2.Append(m_pancake.GetComponent<SpriteRenderer>().DOFade(1, 3));

                    seq2.AppendCallback(() =>
                    {
                        AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_fire_loop2);

                        OnNextStep(2);
                    });

                }

                // Paints both trigger points on every move, then EndDraw closes the stroke.
                m_batterPainter.Drawing(center);
                m_batterPainter.Drawing(middle);

                m_batterPainter.EndDraw();
            }
        }

        /// <summary>
        /// This handler stays subscribed until OnDestroy, so lifting the finger always silences the
        /// stirring sound, even mid-lap.
        /// </summary>
        private void OnTouchEnd(TouchEventArgs args)
        {
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_knife);
        }

    }

}
