/*
 * Builds a strip of decoration icons for one type key from DecorationConfig inside a ScrollRect's
 * grid content, and handles taps on them as a selection. OnEnable asks ResManager for every icon
 * sprite, plus its highlight variant when a suffix is set. LoadItem runs from Start when
 * m_autoLoad is set, or can be called from outside. It destroys the old children, creates one item
 * per entry named and tagged with its index, and sizes the content to fit. OnClick lets an
 * attached RewardManager consume the tap first. It then updates the highlight and runs an optional
 * move or zoom tween, and reports the index and entry through onItemSelected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALVETRO
{
    public class TypeScrollViewController : MonoBehaviour
    {
        public GameObject m_content;
        public string m_decType;
        public GameObject m_itemPrefab;
        public bool m_autoLoad;
        public string m_pathPre = "decoration/icon/";
        /// <summary>
        /// This suffix is appended to the icon name to get the highlighted sprite. An empty value
        /// turns off both highlight loading and highlight toggling.
        /// </summary>
        public string m_hightLight = string.Empty;
        public float m_scale = 1.0f;
        public enum ItemAnimationType
        {
            None,   //无动画
            Up, //往上
            Zoom    //放大
        }
        public ItemAnimationType m_animationType;

        GameObject m_curItem;
        /// <summary>
        /// Index of the selected entry, -1 until the first selection. Only a selection writes it,
        /// so deselecting or UnSelected leaves the old value in place.
        /// </summary>
        int m_curIndex = -1;
        int m_cellCount;
        /// <summary>
        /// Both flags are copied from the ScrollRect in Start. allowScroll only toggles the axes
        /// that were enabled at that moment, so an axis that was off is never switched on.
        /// </summary>
        bool m_horizontal;
        bool m_vertical;

        public bool m_allowFade;
        public bool m_allowScroll = true;
        /// <summary>
        /// While false, OnClick returns at once and taps change nothing.
        /// </summary>
        bool m_bItemEnable = true;
        public delegate void VoideDelegate(int index, DecorationTypeUtil unit);
        public VoideDelegate onItemSelected;

        List<DecorationTypeUtil> m_decList = new List<DecorationTypeUtil>();
        List<GameObject> m_itemsList = new List<GameObject>();
        /// <summary>
        /// Local y baseline for the Up animation. LoadItem sets it to minus half the cell height.
        /// </summary>
        float m_posY;


        public GameObject curItem
        {
            get
            {
                return m_curItem;
            }
        }

        // Use this for initialization
        void Start()
        {
            Debug.Log("=====m_allowScroll=====" + m_allowScroll);
            // Reads the ScrollRect on this same GameObject.
            m_horizontal = GetComponent<ScrollRect>().horizontal;
            m_vertical = GetComponent<ScrollRect>().vertical;
            if (m_autoLoad)
            {
                LoadItem();
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        protected  virtual void OnEnable()
        {
            // Runs on every enable, so the sprites are requested again each time the view is
            // re-enabled.
            PreloadAsset();
        }

        /// <summary>
        /// 是否允许滑动
        /// </summary>
        public bool allowScroll
        {
            set
            {
                m_allowScroll = value;
                if (m_horizontal)
                {
                    gameObject.GetComponent<ScrollRect>().horizontal = m_allowScroll;
                }
                if (m_vertical)
                {
                    gameObject.GetComponent<ScrollRect>().vertical = m_allowScroll;
                }
            }
        }

        /// <summary>
        /// 是否允许响应item点击事件
        /// </summary>
        /// <param name="enable"></param>
        public void SetItemClickedEnable(bool enable = true)
        {
            m_bItemEnable = enable;
        }

        /// <summary>
        /// 预加载素材
        /// </summary>
        public void PreloadAsset()
        {
            Dictionary<string, List<DecorationTypeUtil>> decDic = DecorationConfig.Instance.DecorationTypes;
            // The Dictionary indexer throws KeyNotFoundException when m_decType is not a key of
            // DecorationTypes.
            int cellCount = decDic[m_decType].Count;
            List<DecorationTypeUtil> decList = decDic[m_decType];
            for (int i = 0; i < cellCount; i++) {
                DecorationTypeUtil u = decList[i];
                //图片路径
                string imagePath = AppConfigs.RootPath + m_pathPre + u.iconName + ".png";
                LoadAsset(imagePath);

                if (!string.IsNullOrEmpty(m_hightLight))
                {
                    string imagePath_h = AppConfigs.RootPath + m_pathPre + u.iconName + m_hightLight + ".png";
                    LoadAsset(imagePath_h);
                }
            }
        }

        void LoadAsset(string url) {
            // Only a load request: the success callback is empty, and a failure is logged with its
            // url.
            ResManager.Instance.LoadAsset(new ResManager.Asset(url, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets),
                asset =>
                {
                },
                asset =>
                {
                    Debug.LogError("============="+"failed=="+asset.url);
                });
        }

        public void LoadItem()
        {
            Dictionary<string, List<DecorationTypeUtil>> decDic = DecorationConfig.Instance.DecorationTypes;
            // m_decList now refers to the config's own list, not a copy.
            m_decList = decDic[m_decType];
            m_cellCount = m_decList.Count;
            //删除content下的child
            for (int i = 0; i < m_content.transform.childCount; i++)
            {
                GameObject item = m_content.transform.GetChild(i).gameObject;
                // Destroy is deferred to the end of the frame, so childCount stays the same during
                // this loop and every old child is reached.
                Destroy(item);
            }
            m_itemsList.Clear();
            for (int i = 0; i < m_cellCount; i++)
            {
                DecorationTypeUtil u = m_decList[i];
                GameObject item = Instantiate(m_itemPrefab);
                BaseObject bo = item.AddComponent<BaseObject>();
                // The tag and the name both hold the list index. OnClick parses the name back and
                // passes the tag to RewardManager.
                bo.tag = i;
                item.name = i.ToString();
                item.transform.SetParent(m_content.transform, false);
                item.transform.localScale = Vector3.one * m_scale;
                ItemCell cell = item.GetComponent<ItemCell>();
                cell.m_Btn.SetActive(false);

                m_itemsList.Add(item);
                //图片路径
                string imagePath = AppConfigs.RootPath + m_pathPre + u.iconName + ".png";

                //背景图片
                Image img = cell.m_Bg.GetComponent<Image>();;
                ResManager.Instance.LoadAsset(new ResManager.Asset(imagePath, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets), 
                    asset =>
                    {
                        // Runs only after ResManager reports success, and no failure callback is
                        // given here. The url is handed to the DynamicAsset on the background.
                        cell.m_Bg.GetComponent<DynamicAsset>().url = imagePath;
                        StartCoroutine(UpdateNativeSize(cell.m_Bg.GetComponent<Image>()));
                     
                    },
                    null);
                //高亮图片
                if (!string.IsNullOrEmpty(m_hightLight))
                {
                    string imagePath_h = AppConfigs.RootPath + m_pathPre + u.iconName + m_hightLight + ".png";
                    ResManager.Instance.LoadAsset(new ResManager.Asset(imagePath_h, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets), 
                        asset =>
                        {
                            cell.m_Bg_h.GetComponent<DynamicAsset>().url = imagePath_h;
                            StartCoroutine(UpdateNativeSize(cell.m_Bg_h.GetComponent<Image>()));
                           
                        },
                        null);
                }
                //item点击
                PointerClickListener.Get(item).onClick = OnClick;
            }

            GridLayoutGroup glTemp = m_content.GetComponent<GridLayoutGroup>();
            // Width is count*(cellWidth+spacingX) + spacingX + left padding. For example, 5 cells
            // 100 wide with spacing 10 and padding 20 give 5*110+10+20 = 580.
            float widthTemp = m_cellCount * (glTemp.cellSize.x + glTemp.spacing.x) + glTemp.spacing.x + glTemp.padding.left;
            // The height is derived from the cell width, not the cell height.
            float heightTemp = 1.2f*glTemp.cellSize.x ;
            glTemp.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, widthTemp);
            glTemp.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, heightTemp);

            //获得选中物体y的世界坐标
            m_posY = -glTemp.cellSize.y / 2;

            RewardManager rm = gameObject.GetComponent<RewardManager>();
            if (rm != null)
            { 
                rm.m_utils = m_itemsList;
                rm.m_lockKey = m_decType;
                // All of these fields are filled before AddLock, which is called right after them.
                rm.m_beginIndex = 2;
                rm.m_endIndex = 2;
                rm.AddLock();
            }
        }

        /// <summary>
        /// Waits for two end-of-frame points before resizing. A coroutine started in frame N
        /// resizes at the end of frame N+1, so SetNativeSize uses whatever sprite the Image holds
        /// by then.
        /// </summary>
        IEnumerator UpdateNativeSize(Image image)
        {
            yield return new UnityEngine.WaitForEndOfFrame();
            yield return new UnityEngine.WaitForEndOfFrame();
            image.GetComponent<Image>().SetNativeSize();
        }

        public void UnSelected()
        {
            // Only the highlight and the reference are dropped. Position or scale tweens from
            // OnClick are not undone, and m_curIndex keeps its value.
            if (m_curItem)
            {
                m_curItem.GetComponent<ItemCell>().SetItemHighlight(false);
                m_curItem = null;
            }
        }

        /// <summary>
        /// item点击
        /// </summary>
        /// <param name="go"></param>
        void OnClick(GameObject go)
        {
            if (!m_bItemEnable)
            {
                return;
            }

            Debug.Log("======OnClickCallback");
            RewardManager rm = gameObject.GetComponent<RewardManager>();
            if (rm != null)
            {
                // A true result means RewardManager has consumed the tap, and no selection change
                // follows.
                bool flag = rm.Requeset(go, go.GetComponent<BaseObject>().tag);
                Debug.Log("======request==="+flag);
                if (flag)
                {
                    return;
                }   
            }

            //索引
            string name = go.name;
            // Parses the index name set in LoadItem. A name that is not an integer makes
            // Int32.Parse throw FormatException.
            int curId = Int32.Parse(name);
           
            ItemCell cell = go.GetComponent<ItemCell>();
            if (m_allowFade) {
                // With fade allowed, tapping the selected item again reports index -1 with the
                // first entry and clears the selection, so the next tap selects it again.
                if (go == m_curItem) {
                    if (onItemSelected != null) {
                        onItemSelected(-1, m_decList[0]);
                    }
                    if (!string.IsNullOrEmpty(m_hightLight))
                    {
                        cell.SetItemHighlight(false);
                    }
                    // m_curIndex is left at the old index here.
                    m_curItem = null;
                } else {
                    if (!string.IsNullOrEmpty(m_hightLight))
                    {
                        cell.SetItemHighlight(true);
                        if (m_curItem != null)
                        {
                            m_curItem.GetComponent<ItemCell>().SetItemHighlight(false);
                        }
                        
                    }
                    m_curItem = go;
                    m_curIndex = curId;
                    // m_decList[m_curIndex] relies on the item name matching its position in the
                    // list that LoadItem built.
                    if (onItemSelected != null)   onItemSelected(m_curIndex, m_decList[m_curIndex]);
                }
            } else {
                // Without fade, tapping the selected item again does nothing. UnSelected is the
                // only way to clear the selection.
                if (go == m_curItem)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(m_hightLight))
                {
                    cell.SetItemHighlight(true);
                    if (m_curItem != null)
                    {
                        m_curItem.GetComponent<ItemCell>().SetItemHighlight(false);
                    }
                    
                }
                // Up moves the old item back to m_posY and lifts the new one 20 units above it,
                // over 0.3s. For example, a cell height of 100 gives m_posY -50, so the selected
                // item goes to y -30.
                if (m_animationType == ItemAnimationType.Up)
                {
                    if (m_curItem != null)
                    {
                        Vector3 posA = m_curItem.transform.localPosition;
                        posA.y = m_posY;
                        m_curItem.transform.DOLocalMove(posA, 0.3f);
                    }
                    Vector3 posB = go.transform.localPosition;
                    posB.y = m_posY + 20;
                    go.transform.DOLocalMove(posB, 0.3f);
                }
                else if (m_animationType == ItemAnimationType.Zoom)
                {
                    if (m_curItem != null)
                    {
                        // These scales are absolute: the old item goes to 1 and the new one to 1.1
                        // over 0.3s, whatever m_scale was.
                        m_curItem.transform.DOScale(1.0f, 0.3f);
                    }
                    go.transform.DOScale(1.1f, 0.3f);
                }
                m_curItem = go;
                m_curIndex = curId;

                Debug.Log("======onItemSelected"+ onItemSelected);
                if (onItemSelected != null)
                {
                    Debug.Log("======onItemSelected" + onItemSelected);
                    onItemSelected(m_curIndex, m_decList[m_curIndex]);
                }
            }
        }
    }

}
