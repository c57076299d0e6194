/*
 * Runs the filling and rolling step for a spring roll. Meat is dragged in from one scroll view,
 * then vegetables from a second, then a sauce bottle is tilted over the pancake to paint sauce
 * with a render-texture painter. m_insertType holds the current stage and each Next click advances
 * it, hiding the current scroll view and revealing the next. After the sauce stage, touch moves
 * drive the rolling: every tenth move swaps the pancake sprites and the painter mask. On the
 * fourth roll the filling area is captured and control passes to the base layer's OnNextStep.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALVETRO
{
    public class AddInsertsLayer : BaseLayer
    {
        public GameObject m_board;
        public GameObject m_pancake;
        public GameObject m_pancakeFront;
        public GameObject m_insertFood;
        public GameObject m_meat;
        public GameObject m_vegetable;

        public RenderTexturePainter m_saucePainter;


        public GameObject m_meatScrollView;

        public GameObject m_vegetableScrollView;

        public GameObject m_sauceScrollView;

        public ScreenCaptureRect m_capture;

        public GameObject m_startRoundParticle;
        public Material m_foodMat;
        /// <summary>
        /// Separate copies of m_foodMat, made in Start, so the meat and vegetable containers each
        /// get their own material when masks are applied on the first roll.
        /// </summary>
        private Material m_meatMat;
        private Material m_vegeMat;

        /// <summary>
        /// Runs 0, 1, 2 through the meat, vegetable and sauce stages; the Next click after the
        /// sauce stage sets it to 3, and from then on Reset only clears the sauce canvas.
        /// </summary>
        private int m_insertType;//0 肉 1 往菜里塞东西



        /// <summary>
        /// Ensures Next and Reset are shown once per food stage, on its first added item; it is
        /// cleared again when Next is clicked.
        /// </summary>
        private bool m_nextButtonShowed;

        /// <summary>
        /// Counts every first-finger move event; m_rollCount goes up once per ten of them, so 40
        /// moves give roll 4.
        /// </summary>
        private int m_moveCount;
        private int m_rollCount;

        protected override void Start()
        {
            base.Start();
            // Instantiate on a Material creates a new Material, so changes to these copies leave
            // the shared m_foodMat untouched.
            m_meatMat = Instantiate(m_foodMat);
            m_vegeMat = Instantiate(m_foodMat);

            // Both food lists share one drop handler, which uses m_insertType to choose the
            // container that receives the food.
            m_meatScrollView.GetComponent<ContainerDragScrollView>().onDragActionTriggerEvent += this.OnItemDragActionTrigger;

            m_vegetableScrollView.GetComponent<ContainerDragScrollView>().onDragActionTriggerEvent += this.OnItemDragActionTrigger;

            // The sauce list reports hovering, leaving and drag end separately; together they
            // drive the tilt-then-pour state kept in each bottle's BaseObject.flag.
            m_sauceScrollView.GetComponent<DragItemScrollViewController>().m_onHoverCollisions += this.OnHoverCollisions;
            m_sauceScrollView.GetComponent<DragItemScrollViewController>().m_onHoverOutCollisions += this.OnHoverOutCollisions;
            m_sauceScrollView.GetComponent<DragItemScrollViewController>().m_onDragEnd += OnDragEnd;

            // Touch stays off during setup; OnStart switches it back on and subscribes the move
            // handler.
            TouchManager.Instance.enabled = false;

            m_meatScrollView.SetActive(true);

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight);
        }

        private void Update()
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            m_gameUI.onClick += this.OnGameUIClick;
            TouchManager.Instance.enabled = true;
            TouchManager.Instance.onFirstTouchMoved += OnScreenTouchMove;
            //preload
            for (int i = 0; i < 12; i++)
            {
                // Queues twelve sauce and twelve vegetable images, and meat images only for the
                // first eight indices. Files are numbered from 1, matching the tag + 1 used when
                // items are added.
                m_preLoadPath.Add("1springrolls/rolling/sauce/" + (i + 1) + ".png");
                m_preLoadPath.Add("1springrolls/rolling/vege/" + (i + 1) + ".png");
                if (i < 8)
                {
                    m_preLoadPath.Add("1springrolls/rolling/meat/" + (i + 1) + ".png");
                }
            }
            for (int i = 0; i < 5; i++)
            {
                // Mask images 0 to 4 are loaded up front so GetAsset can fetch them synchronously
                // later: mask 0 for the sauce stage and 1 to 4 for the rolls. Only a failure is
                // reported.
                string path = AppConfigs.RootPath + "1springrolls/rolling/mask/" + i + ".png";
                ResManager.Instance.LoadAsset(new ResManager.Asset(path, ResManager.AssetType.Texture2D, ResManager.AssetPath.StreamingAssets, false),
                    delegate(ResManager.Asset asset)
                    {
                    }
                    , delegate(ResManager.Asset asset)
                    {
                        Debug.LogError("=============failed==" + asset.url);
                    }
                    );
            }
        }

        protected override void OnEnd()
        {
            base.OnEnd();
            // Removes both handlers added in OnStart so the shared managers stop calling into this
            // layer after it ends.
            m_gameUI.onClick -= this.OnGameUIClick;
            TouchManager.Instance.onFirstTouchMoved -= OnScreenTouchMove;
        }

        private void OnItemDragActionTrigger(GameObject go, Collider2D col)
        {
            // The tag is the zero-based cell index set by ContainerDragScrollView.LoadItem, so tag
            // 2 loads meat/3.png or vege/3.png.
            int type = go.GetComponent<BaseObject>().tag;
            GameObject newFood = null;
            if (m_insertType == 0)
            {
                newFood = m_meat.GetComponent<Container>().AddFood(AppConfigs.RootPath + "1springrolls/rolling/meat/" + (type + 1) + ".png", null, false);
            }
            else if (m_insertType == 1)
            {
                newFood = m_vegetable.GetComponent<Container>().AddFood(AppConfigs.RootPath + "1springrolls/rolling/vege/" + (type + 1) + ".png", null, false);
            }

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice());

            // The food appears where the icon was dropped, then slides over 0.5 s to a random
            // local offset. Random.value is in [0,1], so x lands in [-0.5, 0.5] and y in [-0.2,
            // 0.2].
            newFood.transform.position = go.transform.position;
            newFood.transform.DOLocalMove(new Vector3(Random.value - 0.5f, Random.value * 0.4f - 0.2f), 0.5f);

            Sequence seq_food = DOTween.Sequence();
            // The 0.4 s wait starts the squash just before the slide ends. The food squashes to
            // 1.1 x 0.9, then bounces back to full size.
            seq_food.AppendInterval(0.4f);
            seq_food.Append(newFood.transform.DOScale(new Vector3(1.1f, 0.9f), 0.5f));
            seq_food.Append(newFood.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce));

            if (!m_nextButtonShowed)
            {
                m_nextButtonShowed = true;
                m_gameUI.ShowButton("Btn_Next");
                m_gameUI.ShowButton("Btn_Reset");
            }
        }

        private void OnHoverCollisions(GameObject go)
        {
            // flag 0 is idle, -1 is tilting and 1 is ready to pour. Setting -1 at once keeps
            // repeated hover calls during the 0.3 s tilt from loading the sauce again.
            if (go.GetComponent<BaseObject>().flag == 0)
            {
                go.GetComponent<BaseObject>().flag = -1;
                ResManager.Instance.LoadAsset(new ResManager.Asset
                    (AppConfigs.RootPath + "1springrolls/rolling/sauce/" + (go.GetComponent<BaseObject>().tag + 1) + ".png",
                        ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets, false),
                    delegate(ResManager.Asset asset) {
						
                        // The painter uses the whole sauce sprite texture as its brush.
                        m_saucePainter.penTex = asset.sprite.texture;
                    }
                    , null);

                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next");
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset");
                go.transform.DOLocalRotate(new Vector3(0, 0, 80), 0.3f).OnComplete(()=>{
					
                    // The bottle only starts pouring after its 80 degree tilt has finished.
                    go.GetComponent<BaseObject>().flag = 1;
                });
            }
            else if (go.GetComponent<BaseObject>().flag == 1)
            {
                AudioManager.Instance.PlayMusic(SoundConifgs.Sound_pouring_sauce, 1, true, false);

                // The bottle's trigger point is converted to screen pixels, the space Drawing is
                // called with.
                Vector3 triggerPlace = Camera.main.WorldToScreenPoint(go.GetComponent<UGUIDrag>().triggerPos.transform.position);

				// The brush is loaded asynchronously, so pouring does nothing until the texture
				// has arrived.
				if (m_saucePainter.penTex) {
					m_saucePainter.Drawing (triggerPlace);
				}
            }
        }

        private void OnHoverOutCollisions(GameObject go)
        {
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_pouring_sauce);
            // Leaving the pancake stops the pouring sound and ends painting, but keeps the flag so
            // the bottle can pour again on its next hover.
            m_saucePainter.EndDraw();
        }

        private void OnDragEnd(GameObject go)
        {
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_pouring_sauce);
            m_saucePainter.EndDraw();

            // After release, the next hover runs the tilt-and-load branch again.
            go.GetComponent<BaseObject>().flag = 0;
        }

        private void OnScreenTouchMove(TouchEventArgs args)
        {
            m_moveCount++;
            // One roll per ten move events, so the 10th, 20th, 30th and 40th moves give rolls 1 to
            // 4.
            if (m_moveCount % 10 == 0)
            {
                GuideManager.Instance.RemoveAllGuides();
                m_rollCount++;
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_magic_effect);
                m_startRoundParticle.SetActive(true);
                m_startRoundParticle.GetComponent<Particle2DSystem>().Play();

                // The mask file number equals the roll number, so rolls 1 to 4 use the masks
                // preloaded in OnStart.
                string path = AppConfigs.RootPath + "1springrolls/rolling/mask/" + m_rollCount + ".png";
                m_saucePainter.maskTexture = ResManager.Instance.GetAsset(path, ResManager.AssetPath.StreamingAssets).texture;
                // Only the first roll raises the filling, applies the per-container materials as
                // masks and shrinks the sauce painter to 0.8.
                if (m_rollCount == 1)
                {
                    m_insertFood.transform.localPosition = new Vector3(0, 0.13f);
                    m_meat.GetComponent<Container>().AddSpritMaskAll(m_meatMat);
                    m_vegetable.GetComponent<Container>().AddSpritMaskAll(m_vegeMat);
                    m_saucePainter.transform.localScale = Vector3.one * 0.8f;
                }
                // Back and front sprites are swapped together; roll 2 loads rolling2_0.png and
                // rolling2_1.png.
                m_pancake.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "1springrolls/rolling/rolling" + m_rollCount + "_0.png";
                m_pancakeFront.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "1springrolls/rolling/rolling" + m_rollCount + "_1.png";
                // Touch is switched off at roll 4, so no further rolls are counted.
                if (m_rollCount == 4)
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_yummy, 1, 0.3f);
                    TouchManager.Instance.enabled = false;
                    // The capture rectangle is 3 world units wide and 1.2 high, centred on the
                    // filling.
                    m_capture.SetLefTopPosition(m_insertFood.transform.position + new Vector3(-1.5f, 0.6f));
                    m_capture.SetRightBottomPosition(m_insertFood.transform.position + new Vector3(1.5f, -0.6f));
                    m_capture.Capture(true);
                    OnNextStep(2.0f, -1);
                }
            }
            
        }

        private void OnScreenTouchEnd(TouchEventArgs args)
        {
            
        }

        /// <summary>
        /// Each branch handles the stage being left, and m_insertType is incremented only
        /// afterwards.
        /// </summary>
        protected override void OnGameUIClick(GameObject go)
        {
            if (go.name == "Btn_Next")
            {
                m_gameUI.ShowButton("Btn_Next", false);
                m_gameUI.ShowButton("Btn_Reset", false);
                m_nextButtonShowed = false;
                if (m_insertType == 0)
                {
                    m_meatScrollView.GetComponent<ContainerDragScrollView>().scrollEnable = false;
                    // Freezes the list and turns viewport clipping back on before the list is
                    // dismissed; the vegetable list is then revealed.
                    m_meatScrollView.GetComponent<ScrollRect>().viewport.GetComponent<Mask>().enabled = true;
                    m_meatScrollView.GetComponent<UIEffect>().disAppear(true);
                    m_vegetableScrollView.SetActive(true);

                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight);
                }
                else if (m_insertType == 1)
                {
                    m_vegetableScrollView.GetComponent<ContainerDragScrollView>().scrollEnable = false;
                    m_vegetableScrollView.GetComponent<ScrollRect>().viewport.GetComponent<Mask>().enabled = true;
                    m_vegetableScrollView.GetComponent<UIEffect>().disAppear(true);

                    // Mask 0 is set on the painter before the sauce list appears, so the first
                    // pour already uses it.
                    string path = AppConfigs.RootPath + "1springrolls/rolling/mask/0.png";
					m_saucePainter.maskTexture = ResManager.Instance.GetAsset(path, ResManager.AssetPath.StreamingAssets).texture;

                    m_sauceScrollView.SetActive(true);
                }
                else
                {
                    m_sauceScrollView.GetComponent<DragItemScrollViewController>().scrollEnable = false;
                    m_sauceScrollView.GetComponent<UIEffect>().disAppear(true);
                    m_sauceScrollView.GetComponent<ScrollRect>().viewport.GetComponent<Mask>().enabled = true;
                    // Shows a swipe hint from just below and left of the pancake to its centre,
                    // and re-enables touch so moves begin counting rolls.
                    GuideManager.Instance.ShowGuideMove(m_pancake.transform.position + new Vector3(-0.5f, -1f), m_pancake.transform.position, true);
                    TouchManager.Instance.enabled = true;
                }
                m_insertType++;
                
            }
            else if (go.name == "Btn_Reset")
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_reset);
                Reset();
            }
        }

        /// <summary>
        /// Undoes only the current stage's additions: the meat or vegetable container, or the
        /// painted sauce from stage 2 onward.
        /// </summary>
        private void Reset()
        {
            if (m_insertType == 0)
            {
                m_meat.GetComponent<Container>().ResetFood();
            }
            else if (m_insertType == 1)
            {
                m_vegetable.GetComponent<Container>().ResetFood();
            }
            else
            {
                m_saucePainter.ResetCanvas();
            }


        }

    }

}
