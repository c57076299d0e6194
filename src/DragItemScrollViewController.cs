/*
 * Builds a row or column of draggable decoration items inside a ScrollRect on the same GameObject,
 * using the DecorationConfig entry named by m_decType. OnEnable preloads each item sprite.
 * LoadItem, which Start calls when m_autoLoad is set, rebuilds the items, sizes the content and
 * plays an intro slide that locks scrolling until it ends. Each item's UGUIDrag and DragTool
 * events come back to the protected handlers here. Those handlers forward to the public delegates
 * and event, and consult an optional RewardManager on the same object. m_isMove chooses between
 * forwarding drop collisions and forwarding hover enter/exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using System;

namespace JALVETRO {
    public class DragItemScrollViewController : MonoBehaviour {
        public GameObject m_actionTarget;
        public GameObject m_prefab;
        public Vector2 m_cellSize = Vector2.zero;
        public Vector2 m_spacing = Vector2.zero;
        public int m_cellCount;
        public GameObject m_content;
        public string m_decType;
        public string m_pathPre;
        public string m_pathSuf;
        /// <summary>
        /// When true, only hover enter/exit is forwarded. When false, only drop collisions reach
        /// onDragActionTriggerEvent.
        /// </summary>
        public bool m_isMove;
        public bool m_autoLoad;
        public VoidDelegate m_onHoverCollisions;
        public VoidDelegate m_onHoverOutCollisions;

        public VoidDelegate m_onDragBegin;
        public VoidDelegate m_onDragEnd;
        public float scale = 1.0f;
        protected bool m_scrollEnable = true;
        public System.Action onFinishShow;
        private GameObject m_curItem;
        protected List<GameObject> m_itemsList = new List<GameObject>();
       
        /// <summary>
        /// Toggles the ScrollRect on this GameObject and every UGUIDrag under m_content together,
        /// so items cannot be dragged while the list is locked. This needs a ScrollRect on the same
        /// object.
        /// </summary>
        public virtual bool scrollEnable {
            get {
                return m_scrollEnable;
            }
            set {
                m_scrollEnable = value;
                ScrollRect scroll = this.gameObject.GetComponent<ScrollRect>();
                scroll.enabled = value;
                foreach (Transform child in m_content.transform) {
                    GameObject go = child.gameObject;
                    UGUIDrag drag = go.GetComponent<UGUIDrag>();
                    if (drag) {
                        drag.enabled = value;
                    }
                }
            }
        }
        public delegate void DragActionTrigger(GameObject go, Collider2D col);
        public delegate void VoidDelegate(GameObject go);
        public event DragActionTrigger onDragActionTriggerEvent;
        void Start() {
            if (m_autoLoad) {
                LoadItem();
            }
        }
        void Update() {
          
        }
        /// <summary>
        /// Unity calls OnEnable before Start, so these sprite requests are issued before LoadItem
        /// runs. m_decType must be a key in DecorationConfig, or the dictionary indexer throws.
        /// </summary>
        protected virtual void OnEnable() {
            Dictionary<string, DecorationUtil> getDecUtilDic = DecorationConfig.Instance.Decorations;
            DecorationUtil getDecUtil = getDecUtilDic[m_decType];

            for (int i = 0; i < getDecUtil.totalCount; i++) {
                string iamgePath = AppConfigs.RootPath + m_pathPre + (getDecUtil.beginIndex + i) + m_pathSuf + ".png";
                StartCoroutine(LoadAsset(iamgePath));
            }
        }
        /// <summary>
        /// Issues a single sprite load and yields once. A success does nothing here, and a failure
        /// logs the URL.
        /// </summary>
        IEnumerator LoadAsset(string url) {
            ResManager.Instance.LoadAsset(new ResManager.Asset(url, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets, false), delegate (ResManager.Asset asset) {

            }, delegate (ResManager.Asset asset) {
                Debug.LogError("=============failed==" + asset.url);
            });
            yield return true;
        }
        /// <summary>
        /// Rebuilds the whole list. Each call destroys the current children and creates one item
        /// per totalCount of the m_decType entry, so repeated calls do not stack items.
        /// </summary>
        public virtual void LoadItem() {
            Dictionary<string, DecorationUtil> getDecUtilDic = DecorationConfig.Instance.Decorations;
            Debug.Log("=======m_decType==== ==" + m_decType);
            DecorationUtil getDecUtil = getDecUtilDic[m_decType];
            Debug.Log("===========x,y,z ==" + getDecUtil.beginIndex + "," + getDecUtil.totalCount + "," + getDecUtil.freeCount);
            m_cellCount = getDecUtil.totalCount;
            // Destroy takes effect at the end of the frame. m_itemsList is cleared below, so it
            // holds only the items created in this call.
            for (int i = 0; i < m_content.transform.childCount; i++) {
                GameObject go = m_content.transform.GetChild(i).gameObject;
                GameObject.Destroy(go);
            }
            m_itemsList.Clear();
            for (int i = 0; i < m_cellCount; i++) {
                Vector2 pos = Vector2.zero;
                // For a horizontal list with cell (100,100) and spacing (10,10), item 0 sits at
                // (110,-60) and item 1 at (210,-60), one cell width apart. A vertical list steps y
                // by the cell height instead.
                if (this.gameObject.GetComponent<ScrollRect>().horizontal) {
                    pos = new Vector2(m_spacing.x + (m_cellSize.x * (i + 1)), -m_spacing.y - m_cellSize.y / 2);
                } else {
                    pos = new Vector2(m_spacing.x + m_cellSize.x / 2, -m_spacing.y - (m_cellSize.y * (i + 1)));
                }
                GameObject item = GameObject.Instantiate(m_prefab);
                item.name = "Image" + i;
                m_itemsList.Add(item);
                item.transform.SetParent(m_content.transform, false);
                item.transform.localScale = new Vector3(scale, scale, scale);
                // The BaseObject tag stores the item's index. OnDragBegin passes it to
                // RewardManager.
                item.GetComponent<BaseObject>().tag = i;
                // With beginIndex 1 and totalCount 8, the files are numbered 1 to 8 between
                // m_pathPre and m_pathSuf, the same paths OnEnable preloads.
                string imagePath = AppConfigs.RootPath + m_pathPre + (getDecUtil.beginIndex + i) + m_pathSuf + ".png";
                RectTransform rect = item.GetComponent<RectTransform>();
                rect.anchorMin = new Vector2(0, 1);
                rect.anchorMax = new Vector2(0, 1);
                // This is set as localPosition, relative to the content's pivot, after the anchors
                // are moved to the top-left corner.
                rect.localPosition = pos;
                ResManager.Instance.LoadAsset(new ResManager.Asset(imagePath,
                ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets, false), delegate (ResManager.Asset asset) {
                    // This runs only when the sprite load succeeds. The item records its URL, and
                    // its Image is resized to native size a couple of frames later.
                    item.GetComponent<DynamicAsset>().url = imagePath;
                    StartCoroutine(UpdateNativeSize(item.GetComponent<UnityEngine.UI.Image>()));
                }, null);

                UGUIDrag drag = item.GetComponent<UGUIDrag>();
                drag.releaseAutoBack = true;
                drag.sendHoverEvent = true;
                drag.releaseAutoBack = true;
                // A layer mask of 1 selects only layer 0.
                drag.rayCastMask = 1;
                drag.backEffect = UGUIDrag.DragBackEffect.TweenPosition;
                drag.backDuring = 0.5f;
                drag.tweenEase = Ease.Linear;         
                DragTool dragTool = item.GetComponent<DragTool>();
               
                // DragTool looks for colliders under m_actionTarget. Its trigger and hover
                // callbacks are routed to this controller's handlers.
                dragTool.collidersContainer = m_actionTarget.transform;
                dragTool.isMove = m_isMove;
                dragTool.DragActionTriggerEvent += OnDragAction;
                dragTool.m_onHoverCollisions += OnHoverCollisions;
                dragTool.m_onHoverOutCollisions += OnHoverOutCollisions;
                item.GetComponent<UGUIDrag>().OnBeginDragAction += OnDragBegin;
                item.GetComponent<UGUIDrag>().OnEndDragAction += OnDragEnd;

            }
            //content size, for ScrollView
            float width = (m_cellSize.x + m_spacing.x) * m_cellCount;
            // With 8 cells, a cell width of 100 and a spacing of 10, a horizontal list gives width
            // 880 and height 120. A vertical list swaps the roles, making width one cell plus two
            // spacings.
            float height = m_spacing.y * 2 + m_cellSize.y;
            if (!this.gameObject.GetComponent<ScrollRect>().horizontal) {
                width = m_spacing.x * 2 + m_cellSize.x;
                height = (m_cellSize.y + m_spacing.y) * m_cellCount;
            }
            m_content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            m_content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);            
            Vector2 mainScreenSize = UnityHelp.GetMainCameraSize();
            // Scrolling and item dragging stay off during the intro slide. The OnComplete callback
            // turns them back on after both 3-second moves, about 6 seconds in total.
            scrollEnable = false;
            Sequence seq = DOTween.Sequence();
            // These are world-space moves. With width 880 the first target x is -7.04, and the
            // second is minus half the camera size from UnityHelp. The y and z values are the ones
            // captured when the sequence is built.
            seq.Append(m_content.transform.DOMove(new Vector3(-width * 0.8f * 0.01f, m_content.transform.position.y, m_content.transform.position.z),3));
            seq.Append(m_content.transform.DOMove(new Vector3(-mainScreenSize.x / 2, m_content.transform.position.y, m_content.transform.position.z),3));
            seq.Play()
                .OnComplete(() => {
                    if (onFinishShow != null) {
                        onFinishShow();
                    }
                    scrollEnable = true;
                });
            // When a RewardManager is present, it gets the fresh item list and m_decType as its
            // key before AddLock is called.
            RewardManager rewardManager = this.gameObject.GetComponent<RewardManager>();
            if (rewardManager != null) {
                rewardManager.m_utils = m_itemsList;
                rewardManager.m_lockKey = m_decType;
                rewardManager.AddLock();
            }   

        }
        /// <summary>
        /// Replays the same two moves without locking scrolling first, then enables scrolling and
        /// calls onFinishShow. The width here always uses the horizontal formula, even for a
        /// vertical list.
        /// </summary>
        public void ShowAnimation() {
            Vector2 mainScreenSize = UnityHelp.GetMainCameraSize();
            float width = (m_cellSize.x + m_spacing.x) * m_cellCount;
            Sequence seq = DOTween.Sequence();
            seq.Append(m_content.transform.DOMove(new Vector3(-width * 0.8f * 0.01f, m_content.transform.position.y, m_content.transform.position.z), 3));
            seq.Append(m_content.transform.DOMove(new Vector3(-mainScreenSize.x / 2, m_content.transform.position.y, m_content.transform.position.z), 3));
            seq.Play()
                .OnComplete(() => {
                    if (onFinishShow != null) {
                        onFinishShow();
                    }
                    scrollEnable = true;
                });
        }
        /// <summary>
        /// Waits for two frame ends before sizing the Image to its sprite's native size.
        /// </summary>
        IEnumerator UpdateNativeSize(UnityEngine.UI.Image image) {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            UnityEngine.UI.Image im = image.GetComponent<UnityEngine.UI.Image>();
            im.SetNativeSize();
        }
        public List<GameObject> GetItemList() {
            return m_itemsList;
        }
        /// <summary>
        /// Indexes past the last item log a warning and return null. A negative index still reaches
        /// the list indexer, which throws.
        /// </summary>
        public GameObject GetItem(int index) {
            if (index > m_itemsList.Count - 1) {
                Debug.LogWarning("out of range of list");
                return null;
            }
            return m_itemsList[index];
        }
        /// <summary>
        /// When RewardManager.Requeset returns true for the item and its index tag, the drag is
        /// cancelled: the item is made undraggable, sent back to its position, and kept as a
        /// raycast target.
        /// </summary>
        protected virtual void OnDragBegin(UGUIDrag drag, PointerEventData data) {
            if (m_onDragBegin != null) {
                m_onDragBegin(drag.gameObject);
            }
            RewardManager  rewardManager= this.gameObject.GetComponent<RewardManager>();
            if (rewardManager != null) {
              bool requestFulfilled =  rewardManager.Requeset(drag.gameObject,drag.GetComponent<BaseObject>().tag);
                Debug.Log("======request 1===" + requestFulfilled);
                if (requestFulfilled) {
                    drag.canDrag = false;
                    drag.BackPosition();
                    drag.gameObject.GetComponent<UnityEngine.UI.Graphic>().raycastTarget = true;
                    return;
                }
            }           
        }
        /// <summary>
        /// Dragging is always re-enabled here, so an item blocked in OnDragBegin can be tried again
        /// on the next drag.
        /// </summary>
        protected virtual void OnDragEnd(UGUIDrag drag, PointerEventData data) {
            if (m_onDragEnd != null) {
                m_onDragEnd(drag.gameObject);
            }
            drag.canDrag = true;
        }
        /// <summary>
        /// A collision from DragTool reaches subscribers only in non-move mode. It carries the
        /// dragged item and the collider it hit.
        /// </summary>
        protected virtual void OnDragAction(UGUIDrag drag, DragTool tool, Collider2D col) {
            Debug.Log("======OnDragAction 1===");
            if (m_isMove) {
                return;
            }
            if (onDragActionTriggerEvent != null) {
                onDragActionTriggerEvent(drag.gameObject, col);
            }          
        }
        /// <summary>
        /// These two hover handlers are the mirror of OnDragAction and pass events on only when
        /// m_isMove is true.
        /// </summary>
        protected virtual void OnHoverCollisions(GameObject go) {
             if (!m_isMove) {
                return;
            }
            if (m_onHoverCollisions != null) {
                m_onHoverCollisions(go);
            }
        }
        protected virtual void OnHoverOutCollisions(GameObject go) {
            if (!m_isMove) {
                return;
            }
            if (m_onHoverOutCollisions != null) {
                m_onHoverOutCollisions(go);
            }
        }
    }
}
