/*
 * Builds a scrollable grid of cup items for one decoration type and reports which cup the player
 * picks. LoadItem reads the type's entry from DecorationConfig and replaces the content's children
 * with one wrapper per cup, each holding a prefab instance. It then sizes the GridLayoutGroup
 * content for the scroll direction and hands the item list to an optional RewardManager on the
 * same object. Each cup's click comes back through OnClick, where m_bItemEnable or the
 * RewardManager can stop it before onCupClick is raised.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JALVETRO;
namespace JALVETRO
{
    public class CupScrollView : ScrollViewController
    {
        /// <summary>
        /// Raised with the clicked item and its index, only after the enable flag and any
        /// RewardManager request let the click through.
        /// </summary>
        public event System.Action<GameObject, int> onCupClick;
        // Use this for initialization
        protected override void Start()
        {
            base.Start();
        }

        // Update is called once per frame
        void Update()
        {

        }

        public override void LoadItem()
        {
            Debug.Log("========loadItem==="+ m_decType);
            Dictionary<string, DecorationUtil> dicts = DecorationConfig.Instance.Decorations;
            // The indexer throws KeyNotFoundException if m_decType has no entry in the
            // configuration.
            DecorationUtil util = dicts[m_decType];
            m_decUtil = util;
            Debug.Log("===========x,y,z ==" + util.beginIndex + "," + util.totalCount + "," + util.freeCount);
            m_cellCount = util.totalCount;
            //清除旧的cell
            for (int index = 0; index < m_content.transform.childCount; index++)
            {
                GameObject child = m_content.transform.GetChild(index).gameObject;
                // Destroy is deferred to the end of the frame, so childCount does not shrink
                // during this loop and every old child is visited.
                Destroy(child);
            }
            m_itemsList.Clear();
            for (int index = 0; index < m_cellCount; index++)
            {
                GameObject go = new GameObject("item" + index);
                go.transform.SetParent(m_content.transform, false);
                go.AddComponent<RectTransform>();
                GameObject item = GameObject.Instantiate(m_itemPrefab);

                // The tag is the cup's position in the list; OnClick reads it back as the index
                // passed to onCupClick.
                item.GetComponent<BaseObject>().tag = index;
                item.transform.SetParent(go.transform, false);
                UICup cup = item.GetComponent<UICup>();
                cup.transform.localScale = Vector3.one*m_scale;
                m_itemsList.Add(item);
                cup.m_cupIndex = index;
                cup.onCupClick += OnClick;
            }
            GridLayoutGroup glp = m_content.GetComponent<GridLayoutGroup>();
            if (gameObject.GetComponent<ScrollRect>().vertical)
            {
                m_content.transform.localPosition = new Vector2(m_content.transform.localPosition.x, 0);
                // The row count is (count + per-line - 1) / per-line; with integer operands this
                // rounds up, so 10 cups at 4 per row give 13 / 4 = 3 rows.
                float height = (m_cellCount + m_col_row - 1) / m_col_row * (glp.cellSize.y + glp.spacing.y) + glp.spacing.x + glp.padding.top;
                float width = 1.2f * ((glp.cellSize.x + glp.spacing.x) * m_col_row);
                glp.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
                glp.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            }
            else if (gameObject.GetComponent<ScrollRect>().horizontal)
            {
                float width = (m_cellCount + m_col_row - 1) / m_col_row * (glp.cellSize.x + glp.spacing.x) + glp.spacing.x + glp.padding.left;
                float height = 1.2f * ((glp.cellSize.y + glp.spacing.y) * m_col_row);
                glp.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
                glp.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
                m_content.transform.localPosition = new Vector2(0, m_content.transform.localPosition.y);
            }
            RewardManager r = gameObject.GetComponent<RewardManager>();
            if (r != null)
            {
                // The list is handed over only after every item is created, so it is complete when
                // AddLock runs.
                r.m_utils = m_itemsList;
                r.m_lockKey = m_decType;
                r.AddLock();
            }
        }

        void OnClick(GameObject go)
        {
            ScrollRect scroll = gameObject.GetComponent<ScrollRect>();
            Debug.Log("======OnClickCallback====m_bItemEnable=="+ m_bItemEnable);
            if (!m_bItemEnable)
            {
                return;
            }


            RewardManager r = gameObject.GetComponent<RewardManager>();
            if (r != null)
            {
                // A true result consumes the click: the current item and index stay unchanged and
                // onCupClick is not raised.
                bool b = r.Requeset(go.gameObject, go.GetComponent<BaseObject>().tag);
                Debug.Log("======request===" + b);
                if (b)
                {
                    return;
                }
            }
            int index = go.GetComponent<BaseObject>().tag;
            m_curItem = go;
            m_curIndex = index;
            if (onCupClick != null)
            {
                onCupClick(go, m_curIndex);
            }
        }


    }
}
