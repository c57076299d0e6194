/*
 * Runs the decoration step: the player picks a type, then an item, then taps the drink to drop a
 * copy of that item onto it. OnStart and OnEnd show and hide the panels and attach or detach the
 * touch and button handlers as a pair. OnTypeButtonClick fills the item list and clears the
 * current choice. OnDecorationItemClick stores the chosen DecorationUtil and index, which
 * OnFirtTouchBegin reads to build a sprite path and place a new sprite. ContainWorldPos decides
 * whether a tap landed on the food shape, and a miss produces a falling sprite that is destroyed.
 * Next captures the screen and advances; Reset removes every placed decoration and the spoon.
 */
using UnityEngine;
using System.Linq;
using DG.Tweening;

namespace JALVETRO
{
    public class DecorateBaseLayer : BaseLayer
    {
        public GameObject m_typeScrollView;
        public GameObject m_decorateionScrollView;
        public GameObject m_banner;
        public GameObject m_food;
        public GameObject m_foodShapCol;
        public GameObject m_spoon;
        public Transform m_decorations;
        public ScreenCaptureRect m_capture;


        /// <summary>
        /// The item chosen in the list; OnFirtTouchBegin and the spoon branch read its typePath,
        /// beginIndex and typeName to build asset paths.
        /// </summary>
        private DecorationUtil m_curUtil;
        /// <summary>
        /// Index of the chosen item within its type, or -1 after a type switch. It is added to
        /// beginIndex to form the file number, so beginIndex 3 with index 2 gives ".../5.png".
        /// </summary>
        private int m_curIndex = -1;
        /// <summary>
        /// One flag per hint, so each touch guide shows only once until Reset. Slots 0, 1 and 2
        /// belong to candy, sprinkle and fruit.
        /// </summary>
        private bool[] m_guidesShow = new bool[6];
        /// <summary>
        /// Gate for tap placement. It is true only while a candy, sprinkle or fruit item is
        /// selected and the layer is active.
        /// </summary>
        private bool m_canTouchDec;

        protected override void Start()
        {
            base.Start();
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_time_decorate);
            m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next",true);
            m_typeScrollView.GetComponent<TypeScrollViewController>().allowScroll = false;
            m_typeScrollView.GetComponent<TypeScrollViewController>().onItemSelected = OnTypeButtonClick;
            m_decorateionScrollView.GetComponent<ScrollViewController>().onItemSelected = OnDecorationItemClick;
            // ContainWorldPos hit-tests taps against colliders in this object's hierarchy, so a
            // polygon collider is added when none exists.
            if(m_foodShapCol.GetComponent<PolygonCollider2D>() == null)
            {
                m_foodShapCol.AddComponent<PolygonCollider2D>();
            }
            m_food.GetComponent<Drink>().UpdateCup(GameDatas.Instance.m_cupIndex);
        }
        protected void Update()
        {
        }
        /// <summary>
        /// Shows the panels and subscribes the handlers; OnEnd undoes the same subscriptions, so
        /// each call here needs a matching OnEnd.
        /// </summary>
        protected override void OnStart()
        {
            if (m_gameUI)
            {
                m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
            }
            m_typeScrollView.SetActive(true);
            m_banner.gameObject.SetActive(true);
            m_decorateionScrollView.SetActive(true);
            m_food.SetActive(true);
            m_typeScrollView.GetComponent<UIEffect>().show();
            m_decorations.gameObject.SetActive(true);
           
            TouchManager.Instance.enabled = true;
            TouchManager.Instance.onFirstTouchBegan += OnFirtTouchBegin;
           
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bar_in, 1f, 0.5f, true);
            if(m_food.GetComponent<Drink>().m_top)
            {
                m_food.GetComponent<Drink>().m_top.SetActive(true);
            }
            if(m_food.GetComponent<Drink>().m_juice)
            {
                m_food.GetComponent<Drink>().m_juice.SetActive(true);
            }
            // A negative spoon index means no spoon was chosen, so the spoon is made non-draggable
            // and moved back to the default sorting layer and order.
            if(GameDatas.Instance.m_spoonIndex < 0)
            {
                m_spoon.GetComponent<SpriteDrag>().enabled = false;
                m_spoon.GetComponent<SpriteRenderer>().sortingOrder = 0;
                m_spoon.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
            }
            m_food.GetComponent<Drink>().m_juice.SetActive(true);
            // On re-entry, tap placement resumes whenever an item index is still stored.
            if (m_curIndex>=0)
            {
                m_canTouchDec = true;
            }
        }
        /// <summary>
        /// Mirrors OnStart: it unsubscribes the same handlers and hides the decoration root and
        /// panels.
        /// </summary>
        protected override void OnEnd()
        {
            TouchManager.Instance.onFirstTouchBegan -= OnFirtTouchBegin;
            if (m_gameUI)
            {
                m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
            }
            m_decorations.gameObject.SetActive(false);
            m_typeScrollView.SetActive(false);
            m_banner.gameObject.SetActive(false);
            m_decorateionScrollView.gameObject.SetActive(false);
            if(m_food.GetComponent<Drink>().m_top)
            {
                m_food.GetComponent<Drink>().m_top.SetActive(false);
            }
            if (m_food.GetComponent<Drink>().m_juice)
            {
                m_food.GetComponent<Drink>().m_juice.SetActive(false);
            }
        }

        /// <summary>
        /// Each tap creates one sprite from the current item. A hit on the food keeps it under
        /// m_decorations. A miss leaves it under this layer, and it falls 15 units over 2 seconds
        /// before being destroyed.
        /// </summary>
        private void OnFirtTouchBegin(TouchEventArgs args)
        {
            Vector3 targetPos = args.touchedPos;
            if(!m_canTouchDec)
            {
                return;
            }
            // The file number is beginIndex + m_curIndex, so the item's place in the list maps
            // straight onto a numbered image in the type's folder.
            string path = "decoration/" + m_curUtil.typePath + "/" + (m_curUtil.beginIndex + m_curIndex) + ".png";
            Debug.Log("==========path===" + path);
            GameObject objTemp = Instantiate(Resources.Load(AppConfigs.RootPath+ "Prefab/SpriteDynamic")) as GameObject;
            objTemp.name = m_curUtil.typeName;
            objTemp.GetComponent<DynamicAsset>().url = path;
            // The tap position has already been copied into targetPos.
            if (ContainWorldPos(targetPos))
            {
                GuideManager.Instance.RemoveAllGuides();
                objTemp.transform.SetParent(m_decorations.transform,false);
                objTemp.GetComponent<SpriteRenderer>().sortingOrder = 10;
                // Sprinkle items add extra pieces around the tap. Indexes 5–7, 9 and 10 add two
                // each, named with "_1" and "_2" suffixes; every other index adds none.
                if (m_curUtil.typeName == "sprinkle")
                {
                    int count = 0;
                    if(m_curIndex >= 5 && m_curIndex <= 7 || m_curIndex == 9 || m_curIndex == 10)
                    {
                        count = 2;
                    }
                    for(int i=0;i< count;i++)
                    {
                        string path2 = "decoration/" + m_curUtil.typePath + "/" + (m_curUtil.beginIndex + m_curIndex) + "_" + (i+1) + ".png";
                        GameObject objTemp2 = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/SpriteDynamic")) as GameObject;
                        objTemp2.name = m_curUtil.typeName;
                        objTemp2.transform.SetParent(m_decorations.transform, false);
                        // Random.Range with ints excludes the max, so r is 1–9. For piece i=0 the
                        // x offset is -0.28 to -0.12, and for i=1 it is 0.22 to 0.38. The y offset
                        // runs from -0.25 to 0.15.
                        objTemp2.transform.position = targetPos + new Vector3(i*0.5f-0.3f + UnityEngine.Random.Range(1, 10) * 0.02f, -0.3f + UnityEngine.Random.Range(1, 10) * 0.05f, 0);
                        // Range(1, 20) yields 1–19, giving a tilt between -18 and 18 degrees.
                        objTemp2.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -20+ Random.Range(1, 20)*2));
                        objTemp2.GetComponent<DynamicAsset>().url = path2;
                        objTemp2.GetComponent<SpriteRenderer>().sortingOrder = 10;
                    }
                }
                else
                {
                    // Non-sprinkle items sort at 12, above sprinkles at 10.
                    objTemp.GetComponent<SpriteRenderer>().sortingOrder = 12;
                }
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset",true);
            }
            else
            {
                // On a miss the sprite goes on the UI sorting layer under this layer rather than
                // on the drink.
                objTemp.transform.SetParent(transform, false);
                objTemp.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
                Sequence seq1 = DOTween.Sequence();
                seq1.Append(objTemp.transform.DOLocalMove(targetPos+new Vector3(0,-15,0), 2));
                seq1.AppendCallback(() => {
                    Destroy(objTemp);
                });
            }
            objTemp.transform.position = targetPos;
            // Both hit and miss sprites get the same random tilt of -18 to 18 degrees.
            objTemp.transform.localRotation = Quaternion.Euler(new Vector3(0, 0,-20 + Random.Range(1, 20) * 2));
            
        }
        /// <summary>
        /// Dispatches on the clicked button's name; names other than Btn_Next and Btn_Reset are
        /// ignored.
        /// </summary>
        private void OnGameUIClick(GameObject go)
        {
            Debug.Log("============="+go.name);
            if (go.name == "Btn_Next")
            {
                GuideManager.Instance.RemoveAllGuides();
                m_decorateionScrollView.SetActive(false);
                m_typeScrollView.SetActive(false);
                m_banner.SetActive(false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back",true);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", false);
                // Placement is switched off before the capture so no tap adds a decoration after
                // the image is taken.
                m_canTouchDec = false;
                m_capture.Capture(true);
                OnNextStep(0.5f, -1);
            }
            else if(go.name == "Btn_Reset")
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_reset);
                // A fresh array lets every touch guide show again after a reset.
                m_guidesShow = new bool[6];
                // Only children of m_decorations are removed; misses parented to this layer
                // destroy themselves through their tween.
                foreach (Transform child in m_decorations)
                {
                    DestroyObject(child.gameObject);
                }
                // Clearing the sprite lets the next spoon choice replay its show effect, and the
                // -1 index is what OnStart checks for "no spoon".
                if (m_spoon!=null)
                {
                    m_spoon.GetComponent<SpriteRenderer>().sprite = null;
                    m_spoon.GetComponent<UIEffect>().Restart();
                    GameDatas.Instance.m_spoonIndex = -1;
                }
                GuideManager.Instance.RemoveAllGuides();
            }
            
        }
        /// <summary>
        /// Switching type reloads the item list for unit.typeName. It also clears the selection, so
        /// a tap can't place an item from the previous type.
        /// </summary>
        private void OnTypeButtonClick(int index, DecorationTypeUtil unit)
        {
            
            Debug.Log("==========OnTypeButtonClick==="+ index);
            m_decorateionScrollView.SetActive(true);
            m_banner.SetActive(true);
            m_banner.GetComponent<UIEffect>().show();
            m_decorateionScrollView.GetComponent<UIEffect>().show();
            ScrollViewController sv = m_decorateionScrollView.GetComponent<ScrollViewController>();
            sv.m_decType = unit.typeName;
            sv.LoadItem();
            m_canTouchDec = false;
            m_curIndex = -1;
        }
        /// <summary>
        /// Candy, sprinkle and fruit turn on tap placement and return at once; Reset appears only
        /// after the first placement. Spoon sets the spoon sprite directly. Both spoon and any
        /// other type fall through, showing Reset and turning tap placement off.
        /// </summary>
        private void OnDecorationItemClick(int index, DecorationUtil util)
        {
            Debug.Log("==========OnDecorationItemClick===" + index);
            m_curUtil = util;
            m_curIndex = index;
            string curType = util.typeName;
            Debug.Log("==========curType===" + curType);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice());
            if (curType == "candy" || curType == "sprinkle" || curType == "fruit")
            {
                m_canTouchDec = true;
                if (curType == "candy" )
                {
                    if(!m_guidesShow[0])
                    {
                        m_guidesShow[0] = true;
                        GuideManager.Instance.ShowGuideTouch(new Vector3(0,0,0),true);
                    }
                }
                else if (curType == "sprinkle")
                {
                    if(!m_guidesShow[1])
                    {
                        m_guidesShow[1] = true;
                        GuideManager.Instance.ShowGuideTouch(new Vector3(0, 0, 0), true);
                    }
                }
                else if (curType == "fruit")
                {
                    if (!m_guidesShow[2])
                    {
                        m_guidesShow[2] = true;
                        GuideManager.Instance.ShowGuideTouch(new Vector3(0, 0, 0), true);
                    }
                }
                return;
            }
            else if (curType == "spoon" )
            {
                if (m_spoon == null)
                {
                    return;
                }
                string path = "decoration/" + m_curUtil.typePath + "/" + (m_curUtil.beginIndex + m_curIndex) + ".png";
                m_spoon.GetComponent<DynamicAsset>().url = path;
                // The show effect runs only the first time a spoon appears, while the renderer
                // still has no sprite.
                if (m_spoon.GetComponent<SpriteRenderer>().sprite == null)
                {
                    m_spoon.GetComponent<UIEffect>().show();
                }
                // The stored index survives into OnStart, which uses it to decide whether the
                // spoon stays draggable.
                GameDatas.Instance.m_spoonIndex = index;
            }
            m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", true);
            m_canTouchDec = false;
        }
        /// <summary>
        /// A zero-direction, zero-distance RaycastAll acts as a point query at pos on all layers
        /// (mask -1). It returns true if any collider hit is m_foodShapCol or one of its
        /// descendants.
        /// </summary>
        public bool ContainWorldPos(Vector3 pos)
        {
            int m_layerMask = -1;
            RaycastHit2D[] hit2Ds = Physics2D.RaycastAll(pos, Vector2.zero, 0, m_layerMask);
            if (hit2Ds != null && hit2Ds.Length > 0)
            {
                foreach (var item in hit2Ds)
                {
                    if(Contain(m_foodShapCol,item.collider.gameObject))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Depth-first search for col in go's transform hierarchy, go included.
        /// </summary>
        bool Contain(GameObject go,GameObject col)
        {
            if(go == col)
            {
                return true;
            }
            foreach (Transform item in go.transform)
            {
                if(Contain(item.gameObject,col))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
