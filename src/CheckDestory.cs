/*
 * Destroys its GameObject as soon as its position, converted by UnityHelper.GetWorldPos, leaves a
 * rectangle that is fixed once in Start.
 */
namespace JALVETRO
{
    using System;
    using UnityEngine;

    public class CheckDestory : MonoBehaviour
    {
        public GameObject m_checkTransform;
        private Bounds m_checkRect;

        private void Start()
        {
            if (m_checkTransform.GetComponent<BoxCollider2D>())
            {
                this.m_checkRect = m_checkTransform.GetComponent<BoxCollider2D>().bounds;
            }
            else
            {
                // Without a collider, the screen size divided by 100 becomes the box, centered on
                // the origin: 1920x1080 pixels gives 19.2 by 10.8 with min at (-9.6, -5.4).
                this.m_checkRect.size = new Vector2(Camera.main.pixelWidth / 100f, Camera.main.pixelHeight / 100f);
                this.m_checkRect.min = new Vector2(-Camera.main.pixelWidth / 200f, -Camera.main.pixelHeight / 200f);
            }
        }

        private void Update()
        {
            if (!this.m_checkRect.Contains(UnityHelper.GetWorldPos(base.transform.position)))
            {
                UnityEngine.Debug.Log("=======Destroy====");
                UnityEngine.Object.Destroy(base.gameObject);
            }
        }
    }
}
