using System;
using UnityEngine;
using System.Collections.Generic;

namespace JALVETRO
{
    /// <summary>
    /// 弹出层管理
    /// </summary>
    public class PopUpManager
    {
        /// <summary>
        /// Plain C# singleton, not a component: it is created on first access and never destroyed.
        /// </summary>
        private static PopUpManager m_instance = null;

        /// <summary>
        /// Open popup views in the order they were added; duplicates are allowed.
        /// </summary>
        private List<Transform> viewList = new List<Transform>();

        private PopUpManager()
        {
        }

        public static PopUpManager Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new PopUpManager();
                }
                return m_instance;
            }
        }

        public event Action<Transform> OnRemoved;
        public event Action<Transform> OnAdded;

        public void removeAll()
        {
            // Clears the list without raising OnRemoved for the views it drops.
            this.viewList.Clear();
        }

        public void removeView(Transform view)
        {
            // The loop only locates the view. The break right after Remove is required, because
            // continuing a foreach over a changed List throws. Only the first match is removed,
            // and OnRemoved fires only if the view was in the list.
            foreach (Transform item in this.viewList)
            {
                if (item == view)
                {
                    this.viewList.Remove(view);
                    if (OnRemoved != null)
                    {
                        OnRemoved(view);
                    }
                    break;
                }
            }
        }

        public void addView(Transform view)
        {
            this.viewList.Add(view);
            if (OnAdded != null)
            {
                OnAdded(view);
            }
        }

        public int getViewCount()
        {
            return this.viewList.Count;
        }
    }
}
