/*
 * Turns presses of mouse button 0 over this object's 2D collider into down, up and click
 * notifications. Each is raised as a serialized UnityEvent that carries the GameObject, and down
 * and up also go through plain delegates. Update polls input every frame. A press counts only when
 * the collider is enabled, no object tagged Dialog exists, the pointer is not over UI (unless
 * checkOnUGUI is false), and ContainCol finds the collider under the pointer. The down state set
 * on a press lets the later release raise up, and raise click too when the release is still over
 * the collider.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace JALVETRO
{
    public class SpriteTouchEvent : MonoBehaviour
    {
        [Serializable]
        public class GameObjectEvent : UnityEvent<GameObject>
        {

        }
        public LayerMask layerMask;
        /// <summary>
        /// Cached by UpdateCol. Call UpdateCol again after adding or replacing the Collider2D,
        /// because Update does nothing while this is null.
        /// </summary>
        private Collider2D m_col;
        [SerializeField]
        protected GameObjectEvent m_onClick = new GameObjectEvent();
        [SerializeField]
        protected GameObjectEvent m_onDown = new GameObjectEvent();
        [SerializeField]
        protected GameObjectEvent m_onUp = new GameObjectEvent();

        public UnityEvent<GameObject> onClick
        {
            get
            {
                return this.m_onClick;
            }
        }
        public UnityEvent<GameObject> onDown
        {
            get
            {
                return this.m_onDown;
            }
        }
        public UnityEvent<GameObject> onUp
        {
            get
            {
                return this.m_onUp;
            }
        }

        public delegate void VoidDelegate(GameObject go);

        bool m_isDown = false;
        /// <summary>
        /// Holds the realtime timestamp of the press, not a delta; the release subtracts it from
        /// the current time.
        /// </summary>
        float m_touchTimeDelta;

        public VoidDelegate onDownCallback;
        public VoidDelegate onUpCallback;

        public bool checkOnUGUI = true;

        void Start()
        {
            UpdateCol();
        }
        public void UpdateCol()
        {
            m_col = GetComponent<Collider2D>();
        }

        void Update()
        {
            if (m_col == null || !m_col.enabled)
            {
                return;
            }

            if (GameObject.FindGameObjectsWithTag("Dialog").Length > 0) {
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                if (!checkOnUGUI || (!InputUtil.CheckMouseOnUI()))
                {
                    if (ContainCol())
                    {
                        m_isDown = true;
                        m_touchTimeDelta = Time.realtimeSinceStartup;
                        m_onDown.Invoke(gameObject);
                        if (onDownCallback != null)
                        {
                            onDownCallback(gameObject);
                        }
                    }
                }
            }

            if (m_isDown && Input.GetMouseButtonUp(0))
            {
                // Example: a press at 10.0s and a release at 10.4s over the collider raises click,
                // while a release at 10.6s raises only up.
                if (ContainCol() && Time.realtimeSinceStartup - m_touchTimeDelta < 0.5f)
                {
                    m_onClick.Invoke(gameObject);
                }
                // Up is raised on every release that follows a press, even when the pointer has
                // left the collider.
                m_isDown = false;
                m_onUp.Invoke(gameObject);
                if (onUpCallback != null)
                {
                    onUpCallback(gameObject);
                }
            }
        }

        bool ContainCol()
        {
            bool result = false;
            // Uses Camera.main and filters by layerMask, so a collider whose layer is not in the
            // mask is never found.
            Collider2D[] cols = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), layerMask);
            if (cols != null && cols.Length > 0)
            {
                for (int i = 0; i < cols.Length; i++)
                {
                    if (cols[i] == m_col)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
    }
}
