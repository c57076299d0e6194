/*
 * A scroll view whose cells each hold a draggable food icon. LoadItem builds one cell per
 * configured decoration, wires each icon's drag, drop and hover events into the base controller,
 * sizes the content and plays an intro slide. Scrolling and dragging stay frozen until that slide
 * ends. scrollEnable switches the ScrollRect and every icon's UGUIDrag together. An optional
 * RewardManager can veto a drag, and icons return to their cells with their alpha restored after a
 * drop or a drag end.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

namespace JALVETRO
{
    public class ContainerDragScrollView : DragItemScrollViewController
    {
        /// <summary>
        /// The getter returns only the stored flag. The setter also switches the ScrollRect and the
        /// UGUIDrag on each item's m_dragFood, skipping icons without one.
        /// </summary>
        public bool scrollEnable
        {
            get
            {
                return m_scrollEnable;
            }
            set
            {
                m_scrollEnable = value;
                ScrollRect scroll = gameObject.GetComponent<ScrollRect>();
                scroll.enabled = value;
                foreach (GameObject go in m_itemsList)
                {
                    UIContainer uiContainer = go.GetComponent<UIContainer>();
                    UGUIDrag drag = uiContainer.m_dragFood.GetComponent<UGUIDrag>();
                    if (drag)
                    {
                        drag.enabled = value;
                    }
                }

            }
        }

        public override void LoadItem()
        {
            Dictionary<string, DecorationUtil> decorationLocal = DecorationConfig.Instance.Decorations;
            Debug.Log("=======m_decType==== ==" + m_decType);
            // A Dictionary indexer throws KeyNotFoundException if m_decType is not configured.
            // totalCount sets the number of cells and beginIndex offsets the image numbers.
            DecorationUtil util = decorationLocal[m_decType];
            Debug.Log("===========x,y,z ==" + util.beginIndex + "," + util.totalCount + "," + util.freeCount);

            m_cellCount = util.totalCount;

            //init the list, chear all
            for (int i = 0; i < m_content.transform.childCount; i++)
            {
                // Destroy is deferred to the end of the frame, so childCount stays fixed during
                // the loop and every old child is visited.
                GameObject item = m_content.transform.GetChild(i).gameObject;
                Destroy(item);
            }
            m_itemsList.Clear();

            for (int i = 0; i < m_cellCount; i++)
            {
                Vector2 pos = Vector2.zero;
                if (gameObject.GetComponent<ScrollRect>().horizontal)
                {
                    // Horizontal lists step x by one cell per item and centre y half a cell below
                    // the top spacing. With spacing (10,10) and cell (100,100), item 0 sits at
                    // (110,-60); vertical lists swap the roles.
                    pos = new Vector2(m_spacing.x + m_cellSize.x * (i + 1), -m_spacing.y - m_cellSize.y / 2);
                }
                else
                {
                    pos = new Vector2(m_spacing.x + m_cellSize.x / 2, -m_spacing.y - m_cellSize.y * (i + 1));
                }

                GameObject item = Instantiate(m_prefab);
                item.name = "Container" + i;
                m_itemsList.Add(item);
                item.transform.SetParent(m_content.transform, false);
                item.transform.localScale = new Vector3(scale, scale, scale);
                // The same index is written to the cell and to its drag icon; the drag handlers
                // read the icon's tag to index m_itemsList, so the two must match.
                item.GetComponent<BaseObject>().tag = i;

                // Image numbers start at beginIndex; with beginIndex 5, cell 0 loads m_pathPre +
                // "5" + m_pathSuf + ".png".
                string url = AppConfigs.RootPath + m_pathPre + (util.beginIndex + i) + m_pathSuf + ".png";

                RectTransform rect = item.GetComponent<RectTransform>();
                rect.anchorMin = new Vector2(0f, 1f);
                rect.anchorMax = new Vector2(0f, 1f);
                rect.localPosition = pos;

                UIContainer uiContainer = item.GetComponent<UIContainer>();
                uiContainer.UpdateFood(url);
                uiContainer.m_dragFood.AddComponent<BaseObject>().tag = i;
                UGUIDrag drag = uiContainer.m_dragFood.GetComponent<UGUIDrag>();
                drag.OnBeginDragAction += this.OnDragBegin;
                drag.OnEndDragAction += this.OnDragEnd;
                DragTool dragTool = uiContainer.m_dragFood.GetComponent<DragTool>();
                dragTool.collidersContainer = m_actionTarget.transform;
                dragTool.isMove = m_isMove;
                dragTool.DragActionTriggerEvent += this.OnDragAction;
                dragTool.m_onHoverCollisions += this.OnHoverCollisions;
                dragTool.m_onHoverOutCollisions += this.OnHoverOutCollisions;
            }

            // Horizontal content is count * (cell + spacing) wide and one cell plus two spacings
            // high; vertical content swaps this, so it can scroll over every cell.
            float width = m_cellCount * (m_cellSize.x + m_spacing.x);
            float height = m_spacing.y * 2 + m_cellSize.y;
            if (!gameObject.GetComponent<ScrollRect>().horizontal)
            {
                width = m_spacing.x * 2 + m_cellSize.x;
                height = (m_cellSize.y + m_spacing.y) * m_cellCount;
            }

            m_content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            m_content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

            Vector2 size = UnityHelp.GetMainCameraSize();

            // Freezes scrolling and dragging during the intro; the sequence's completion turns
            // them back on after onFinishShow.
            scrollEnable = false;

            Sequence seqCon = DOTween.Sequence();
            // Slides the content in world x to -width * 0.8 * 0.01 over 3 s, then to minus half
            // the camera width over another 3 s; width 1100 gives -8.8 first.
            seqCon.Append(m_content.transform.DOMove(new Vector3(-width * 0.8f * 0.01f,
                    m_content.transform.position.y,
                    m_content.transform.position.z), 3));
            seqCon.Append(m_content.transform.DOMove(new Vector3(-size.x / 2,
                    m_content.transform.position.y,
                    m_content.transform.position.z), 3));
            seqCon.Play().OnComplete(() =>
                {
                    if (onFinishShow != null)
                    {
                        onFinishShow();
                    }
                    scrollEnable = true;
                });

            RewardManager tmp = gameObject.GetComponent<RewardManager>();
            if (tmp != null)
            {
                // The reward manager gets the live item list and this list's key before adding
                // locks to the cells.
                tmp.m_utils = m_itemsList;
                tmp.m_lockKey = m_decType;
                tmp.AddLock();
            }

        }

        protected override void OnDragBegin(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData data)
        {
            if (m_onDragBegin != null)
            {
                m_onDragBegin(drag.gameObject);
            }

            RewardManager manager = gameObject.GetComponent<RewardManager>();
            if (manager != null)
            {
                int index = drag.GetComponent<BaseObject>().tag;

                // When Requeset returns true, the drag is cancelled: the icon cannot be dragged,
                // goes back to its cell and accepts raycasts again. Otherwise it turns opaque
                // white while dragged.
                bool result = manager.Requeset(m_itemsList[index], index);
                Debug.Log("======request 1===" + result);
                if (result)
                {
                    drag.canDrag = false;
                    drag.BackPosition();
                    drag.gameObject.GetComponent<UnityEngine.UI.Graphic>().raycastTarget = true;

                    return;
                }
            }

            drag.GetComponent<UnityEngine.UI.Image>().color = Color.white;
        }

        protected override void OnDragEnd(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData data)
        {
            base.OnDragEnd(drag, data);
            // Alpha is restored from the UIContainer at the icon's index, so drag colour changes
            // don't stick.
            drag.GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, m_itemsList[drag.GetComponent<BaseObject>().tag].GetComponent<UIContainer>().ItemAlpha);
        }

        protected override void OnDragAction(UGUIDrag drag, DragTool tool, Collider2D col)
        {
            base.OnDragAction(drag, tool, col);
            drag.GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, m_itemsList[drag.GetComponent<BaseObject>().tag].GetComponent<UIContainer>().ItemAlpha);
            // After a successful drop the icon returns to its cell and is hit-testable again, so
            // the same item can be dropped repeatedly.
            drag.BackPosition();
            drag.gameObject.GetComponent<UnityEngine.UI.Graphic>().raycastTarget = true;
        }
    }
}
