/*
 * Runs the cookie decorating step. Start picks the cookie and syrup images from the saved flavor
 * and sauce indices, then shows the type list, the decoration list and the banner. Picking a type
 * reloads the decoration list and turns placing off. Picking a candy, sprinkle or fruit item turns
 * placing on and shows a touch guide once; any other item shows Next and Reset instead. Each first
 * touch then spawns a sprite that stays on the cookie if a 2D raycast hits the food collider tree,
 * and otherwise drifts away and is destroyed. Handlers hooked in OnStart are unhooked in OnEnd.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
namespace JALVETRO
{
    /// <summary>
    /// Decorate cookie layer.装饰饼干的层
    /// </summary>
    public class DecorateCookieLayer : BaseLayer
    {
        public GameObject m_bg; //进入的背景
        public GameObject m_typeScrollView; //发生类型的 scrollview
        public GameObject m_decorateionScrollView; //装饰的 scrollview
        public GameObject m_banner;  //广告栏
        /// <summary>
        /// Root of the food hit area. Contain also matches any of its descendants, so child
        /// colliders count as on the food.
        /// </summary>
        public GameObject m_foodShapCol; //食物碰撞盒  
        public GameObject m_plate; //盘子

        public FortuneCookie m_cookie; 
        /// <summary>
        /// Parent of every decoration placed on the food, taken from m_cookie in Start. Reset
        /// destroys its children, and OnEnd hides it.
        /// </summary>
        Transform m_decorations; 
        public ScreenCaptureRect m_capture;
        private int m_flavorIndex;
        private int m_sauceIndex;
        private DecorationUtil m_curUtil; //前装饰的数据单位
        /// <summary>
        /// -1 means no decoration item is selected. The value is added to m_curUtil.beginIndex to
        /// build the image file number.
        /// </summary>
        private int m_curIndex = -1; //当前在列表里面的 index
        private bool m_canTouchDec; //是否可以点击装饰
        /// <summary>
        /// Slots 0, 1 and 2 mark the candy, sprinkle and fruit guides as already shown. Reset
        /// replaces the array, so the guides can show again.
        /// </summary>
        private bool[] m_guidesShow = new bool[6]; //是否已经显示过指引
        private int m_step;
       
            
        protected override void Start()
        {
            base.Start();
            m_flavorIndex = GameDatas.Instance.m_flavorIndex;
            m_sauceIndex = GameDatas.Instance.m_sauceIndex;

            // The saved indices count from 0 and the image files from 1, so flavor index 0 loads
            // "cookie/cake/1.png".
            m_cookie.m_cookie.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/cake/" + (m_flavorIndex + 1) + ".png"; //应该去加的图片
            m_cookie.m_syrup.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/cake/syrup/" + (m_sauceIndex + 1) + ".png"; //应该去加的图片

            // This must come before ShowDecorateUI, which activates m_decorations.
            m_decorations = m_cookie.m_decoration.transform;
            ShowDecorateUI();
        }

        protected void Update()
        {
        }
        /// <summary>
        /// Start的时候显示
        /// </summary>
        protected override void OnStart()
        {
            if (m_gameUI) {
                // Subscribed here and removed in OnEnd, so each pair must stay balanced to avoid
                // double handling.
                m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
				
            }
            // Touch input is enabled so that OnFirtTouchBegin receives placement taps.
            TouchManager.Instance.enabled = true;
            TouchManager.Instance.onFirstTouchBegan += OnFirtTouchBegin;
            m_typeScrollView.GetComponent<TypeScrollViewController>().PreloadAsset();
            m_decorateionScrollView.GetComponent<ScrollViewController>().PreloadAsset();
        }
        protected override void OnEnd()
        {
            TouchManager.Instance.onFirstTouchBegan -= OnFirtTouchBegin;
            if (m_gameUI) {
                m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
            }

            // Hides the placed decorations and the decorating UI when the layer ends.
            m_decorations.gameObject.SetActive(false);
            m_typeScrollView.SetActive(false);
            m_banner.gameObject.SetActive(false);
            m_decorateionScrollView.gameObject.SetActive(false);
        }
        /// <summary>
        /// 显示装饰用的 UI
        /// </summary>
        private void ShowDecorateUI() {
            m_typeScrollView.SetActive(true);
            m_banner.gameObject.SetActive(true);
            m_decorateionScrollView.gameObject.SetActive(true);
            m_typeScrollView.GetComponent<UIEffect>().show();
            m_decorations.gameObject.SetActive(true);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bar_in, 0.5f, 0, true);

            // m_curIndex starts at -1, so on first display placing stays off until an item is
            // clicked.
            if (m_curIndex >= 0) //初始化默认是不能点击装饰的，需要选择之后或者是 当获取上次保存数据的时候可以点击
            {
                m_canTouchDec = true;
            }
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_time_decorate, 1f, 0, true);
            // The type list cannot be scrolled. Both callbacks are assigned rather than added,
            // which replaces any earlier handler.
            m_typeScrollView.GetComponent<TypeScrollViewController>().allowScroll = false;
            m_typeScrollView.GetComponent<TypeScrollViewController>().onItemSelected = OnTypeButtonClick;
            m_decorateionScrollView.GetComponent<ScrollViewController>().onItemSelected = OnDecorationItemClick;

           
        }

        private void OnFirtTouchBegin(TouchEventArgs args) {
            Vector3 touchPos = (Vector3)args.touchedPos;
            // m_canTouchDec only becomes true after an item click, which has already set m_curUtil
            // and m_curIndex for the path below.
            if (!m_canTouchDec) {
                return;
            }

            // For example, typePath "candy" with beginIndex 5 and item index 2 gives
            // ".../cookie/dec/candy/7.png".
            string path = AppConfigs.RootPath + "cookie/dec/" + m_curUtil.typePath + "/" + (m_curUtil.beginIndex + m_curIndex)+".png";
            Debug.Log("==========path==="+path);
            GameObject go = GameObject.Instantiate(Resources.Load(AppConfigs.RootPath+ "Prefab/SpriteDynamic") as GameObject);
                go.GetComponent<DynamicAsset>().url = path; //应该去加的图片

            go.transform.localScale = Vector3.one * 0.4f;

          
            // The hit test uses the raw touch position. The sprite's world position is set after
            // this branch, whichever parent it gets.
            if (ContainWorldPos(touchPos))
            {
                //当能够放到食物碰撞盒上的时候
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", true);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", true);
                GuideManager.Instance.RemoveAllGuides();
                go.transform.SetParent(m_decorations.transform,false);
                // Sprinkles draw at order 10 and every other type at 12, so candy and fruit sit
                // above sprinkles.
                go.GetComponent<SpriteRenderer>().sortingOrder = 10;
                go.GetComponent<SpriteRenderer>().sortingLayerName = "Make";
                if ( m_curUtil.typeName == "sprinkle")
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_shake_sprinkles,1,0,true);
                } else
                {
                    go.GetComponent<SpriteRenderer>().sortingOrder = 12;
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button, 1, 0, true);
                }
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", true);
            }
            else {
                //不在食物上的时候
                go.transform.SetParent(this.transform, false);
                go.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
                Sequence seq = DOTween.Sequence();
                seq.Append(go.transform.DOLocalMove(touchPos + new Vector3(0, -15f, 0), 2f));
                seq.AppendCallback(() => {
                    Object.Destroy(go);
                });
            }

            go.transform.position = touchPos;
            // Random.Range with ints returns 1 to 19, so the tilt is an even angle from -18 to 18
            // degrees around z.
            go.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -20+Random.Range(1,20)*2));
        }

        protected override void OnGameUIClick(GameObject go)
        {
            if (go.name == "Btn_Next")
            {
                GuideManager.Instance.RemoveAllGuides();
                // Hides the decorating UI and both buttons so they are left out of the capture.
                m_decorateionScrollView.SetActive(false);
                m_typeScrollView.SetActive(false);
                m_banner.SetActive(false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next",false);
                var seq = DOTween.Sequence();

                // OnNextStep runs 0.5 seconds later. Capture below is called right away in the
                // same click.
                seq.AppendInterval(0.5f);
                seq.AppendCallback(() =>
                {
                    OnNextStep(1,-1); //这里是下一步
                });
                // The capture rectangle is a 3.2-unit square centered on the cookie.
                m_capture.SetLefTopPosition(m_cookie.transform.position+new Vector3(-1.6f,1.6f,0));
                m_capture.SetRightBottomPosition(m_cookie.transform.position + new Vector3(1.6f, -1.6f, 0));
                m_capture.Capture(true);
            }
            else if (go.name == "Btn_Reset") {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_reset,1,0,true);
                GuideManager.Instance.RemoveAllGuides();
                // A fresh array lets each touch guide appear again after a reset.
                m_guidesShow = new bool[6];   
                foreach (Transform child in m_decorations)
                {
                    GameObject.DestroyObject(child.gameObject);
                }
                // After a reset the player must pick an item again before placing anything.
                m_canTouchDec = false;
            }
           
        }

        /// <summary>
        /// 点击装饰类型
        /// </summary>
        /// <param name="index"></param>
        /// <param name="unit"></param>
        private void OnTypeButtonClick(int index, DecorationTypeUtil unit)
        {
            Debug.Log("==========OnTypeButtonClick==="+index);
            m_decorateionScrollView.SetActive(true);
            m_banner.SetActive(true);
            m_banner.GetComponent<UIEffect>().show();
            m_decorateionScrollView.GetComponent<UIEffect>().show();
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button,1,0,true);
            var script= m_decorateionScrollView.GetComponent<ScrollViewController>();
            // The decoration list is reloaded for the chosen type's name.
            script.m_decType = unit.typeName;
            script.LoadItem();
            // Changing type clears the current item selection, so the next tap places nothing
            // until an item is picked.
            m_canTouchDec = false;
            m_curIndex = -1;
        }
        private void OnDecorationItemClick(int index, DecorationUtil util) {
            Debug.Log("==========OnDecorationItemClick==="+index);
            m_curUtil = util;
            m_curIndex = index;
            string decType = util.typeName;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button, 1, 0, true);
            // Plays the item click sound and also a praise voice at lower volume.
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice(), 0.3f, 0, true);

            // Only these three types are placed by tapping. Each one shows its guide the first
            // time it is picked.
            if (decType == "candy" || decType == "sprinkle" || decType == "fruit")
            {
                m_canTouchDec = true; //当选择了 甜点的时候才能够装饰
                if (decType == "candy")
                {
                    if (!m_guidesShow[0])
                    {
                        m_guidesShow[0] = true;
                        // The guide points half a unit below the cookie's center.
                        GuideManager.Instance.ShowGuideTouch(m_cookie.transform.position + new Vector3(0, -0.5f, 0), true, 0);
                    }
                }
                else if (decType == "sprinkle")
                {
                    if (!m_guidesShow[1])
                    {
                        m_guidesShow[1] = true;
                        GuideManager.Instance.ShowGuideTouch(m_cookie.transform.position + new Vector3(0, -0.5f, 0), true, 0);
                    }
                }
                else if (decType == "fruit")
                {
                    if (!m_guidesShow[2])
                    {
                        m_guidesShow[2] = true;
                        GuideManager.Instance.ShowGuideTouch(m_cookie.transform.position + new Vector3(0, -0.5f, 0), true, 0);
                    }
                }
                
            }
            else {
                //当选择了配件的时候显示按钮
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", true);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next",true);
                m_canTouchDec = false;
            }
        }
        /// <summary>
        /// 判断放置的装饰图片是否在 食物上
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public bool ContainWorldPos(Vector3 pos)
        {
            // A zero direction with distance 0 returns every collider that overlaps the point, on
            // all layers (mask ~0).
            RaycastHit2D[] hits = Physics2D.RaycastAll(pos, Vector2.zero, 0, ~0);
            if (hits != null && hits.Length > 0)
            {
                foreach (RaycastHit2D hit in hits)
                {
                    // The point is on the food if any overlapping collider belongs to the food
                    // root or one of its descendants.
                    if (Contain(m_foodShapCol, hit.collider.gameObject))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        private bool Contain(GameObject go, GameObject col)
        {
            // A depth-first search down go's hierarchy. It returns true at the first object
            // identical to col.
            if (go == col)
            {
                return true;
            }
            foreach (Transform child in go.transform)
            {
                if (Contain(child.gameObject, col))
                    return true;
            }
            return false;
        }
    }

}
