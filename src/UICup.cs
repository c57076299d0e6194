/*
 * Builds image paths for a cup's body and lid pieces from a numeric index, hands them to
 * DynamicAsset components, and reports taps on the cup through onCupClick. Each path is m_cupPath,
 * then the index plus one, then a suffix, then .png. With index 2, for example, the back body uses
 * m_cupPath + "3" + m_cupBackSuf + ".png". A piece is filled only while its slot is still empty,
 * so a later index change doesn't replace paths already set.
 */
using UnityEngine;
using System;
using DG.Tweening;

namespace JALVETRO
{
    public class UICup : MonoBehaviour
    {
        public GameObject m_body;
        public GameObject m_bodyFront;

        public string m_cupPath;

        public string m_cupFrontSuf;
        public string m_cupBackSuf;

        public GameObject m_lidBack;
        public GameObject m_lidFront;
        public string m_lidPath;
        public string m_lidFrontSuf;
        public string m_lidBackSuf;

        /// <summary>
        /// Starts at -1, meaning no cup; Start builds paths only if a non-negative index was set
        /// beforehand.
        /// </summary>
        public int m_cupIndex = -1;
        

        public event Action<GameObject> onCupClick;

        // Use this for initialization
        void Start()
        {
            if (m_cupIndex >= 0)
            {
                UpdateCup();
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void UpdateCup(int index)
        {
            // Negative indices and the current index are ignored, so repeating a call does no
            // work.
            if(index<0)
            {
                return;
            }
            if(m_cupIndex == index)
            {
                return;
            }
            m_cupIndex = index;
            
            UpdateCup();
        }

        private void UpdateCup()
        {
            // The back body is filled only if it has neither a sprite nor a url; it loads through
            // ResManager from StreamingAssets, and only the load callback sets the url and resizes
            // any BoxCollider2D to the sprite size.
            if (m_body && m_body.GetComponent<SpriteRenderer>().sprite == null && string.IsNullOrEmpty(m_body.GetComponent<DynamicAsset>().url))
            {
                
                ResManager.Instance.LoadAsset(new ResManager.Asset(m_cupPath + (m_cupIndex + 1) + m_cupBackSuf+ ".png", ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets, false), (asset) =>
                {
                    m_body.GetComponent<DynamicAsset>().url = m_cupPath + (m_cupIndex + 1) + m_cupBackSuf + ".png";

                    if (m_body.GetComponent<BoxCollider2D>() != null)
                    {
                        m_body.GetComponent<BoxCollider2D>().size = m_body.GetComponent<SpriteRenderer>().size;
                    }
                });
            }

            // Unlike the back body, the front body gets its url set directly without a load.
            if (m_bodyFront && m_bodyFront.GetComponent<SpriteRenderer>().sprite == null && string.IsNullOrEmpty(m_bodyFront.GetComponent<DynamicAsset>().url))
            {
                m_bodyFront.GetComponent<DynamicAsset>().url = m_cupPath + (m_cupIndex + 1) + m_cupFrontSuf + ".png";
            }


            // Lids are checked only for an empty url, not for an existing sprite, and their paths
            // are built from m_cupPath.
            if (m_lidBack && string.IsNullOrEmpty(m_lidBack.GetComponent<DynamicAsset>().url))
            {
                m_lidBack.GetComponent<DynamicAsset>().url = m_cupPath + (m_cupIndex+1) + m_lidBackSuf + ".png";
            }
            if (m_lidFront && string.IsNullOrEmpty(m_lidFront.GetComponent<DynamicAsset>().url))
            {
                m_lidFront.GetComponent<DynamicAsset>().url = m_cupPath + (m_cupIndex + 1) + m_lidFrontSuf + ".png";

            }

        }

        public void OnCupClick()
        {
            // The BaseObject tag is read only for the log line; listeners receive the cup's
            // GameObject.
            int child = this.gameObject.GetComponent<BaseObject>().tag;
            Debug.Log("=================on cup click ====="+ child);
            if (onCupClick != null)
            {
                onCupClick(gameObject);
            }
        }

        /// <summary>
        /// Either lid piece may be missing; whichever ones are present are shown or hidden
        /// together.
        /// </summary>
        public void CoverLid(bool cover = true)
        {
            if(m_lidBack)
            {
                m_lidBack.SetActive(cover);
            }
            if(m_lidFront)
            {
                m_lidFront.SetActive(cover);
            }
            
        }
    }
}
