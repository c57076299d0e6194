/*
 * Keeps a single full-screen overlay on the root Canvas, either an opaque black blocker or a
 * loading image, instantiated from a prefab on first use and tracked statically. The show methods
 * create or reuse it and fire the caller's callback when their tween ends. The remove methods
 * destroy it and clear the reference, so the next show builds a new one. DOKill before a new tween
 * stops an older fade without completing it, so that fade's callback never runs.
 */
namespace JALVETRO
{
    using DG.Tweening;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class BlockLayer : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake and cleared only by the Remove methods; while it is non-null, Show and
        /// ShowLoading reuse this instance instead of instantiating another prefab.
        /// </summary>
        private static BlockLayer m_instance;
        public Image img;
        public Sprite loadingSprite;
        public Image loading;

        private void start()
        {
        }

        private void Awake()
        {
            m_instance = this;
        }

        /// <summary>
        /// With isFade, the reference stays set during the 0.5 s fade, and a Show with isFade in
        /// that window kills the fade, so the destroy never runs. Without isFade, Destroy waits for
        /// frame end but the reference is cleared at once.
        /// </summary>
        public static void Remove(bool isFade = false)
        {
            if (m_instance)
            {
                if (isFade)
                {
                    m_instance.img.DOKill(false);
                    m_instance.img.DOFade(0f, 0.5f).OnComplete(delegate {
                        if (m_instance)
                        {
                            UnityEngine.Object.Destroy(m_instance.gameObject);
                        }
                        m_instance = null;
                    });
                }
                else
                {
                    UnityEngine.Object.Destroy(m_instance.gameObject);
                    m_instance = null;
                }
            }
        }

        /// <summary>
        /// Waits 0.3 s, then fades the block image over 0.4 s before destroying the overlay; the
        /// loading image itself is not faded.
        /// </summary>
        public static void RemoveLoading()
        {
            if (m_instance)
            {
                m_instance.img.DOKill(false);
                m_instance.img.DOFade(0f, 0.4f).SetDelay<Tweener>(0.3f).OnComplete(delegate {
                    if (m_instance)
                    {
                        UnityEngine.Object.Destroy(m_instance.gameObject);
                    }
                    m_instance = null;
                });
            }
        }

        /// <summary>
        /// When an overlay already exists and isFade is false, nothing changes and callBack is
        /// never called.
        /// </summary>
        public static void Show(bool isFade = false, Action callBack = null)
        {
            float duration = 0.3f;
            if (m_instance == null)
            {
                BlockLayer layer = UnityEngine.Object.Instantiate<BlockLayer>(Resources.Load<BlockLayer>(AppConfigs.RootPath + "Prefab/BlockLayer"));
                // Parents under the root Canvas with worldPositionStays false, so the prefab keeps
                // its local position and scale relative to the Canvas.
                layer.transform.SetParent(GameObject.Find("/Canvas").transform, false);
                layer.img.DOKill(false);
                layer.img.color = Color.black;
                layer.loading.gameObject.SetActive(false);
                layer.img.enabled = true;
                if (isFade)
                {
                    // Color.black already has alpha 1, so fading towards 1.1 makes no visible
                    // change and mainly delays callBack by 0.3 s.
                    layer.img.DOFade(1.1f, duration).OnComplete(delegate {
                        if (callBack != null)
                        {
                            callBack();
                        }
                    });
                }
                else if (callBack != null)
                {
                    callBack();
                }
            }
            else if (isFade)
            {
                m_instance.img.DOKill(false);
                m_instance.img.color = Color.black;
                m_instance.loading.gameObject.SetActive(false);
                m_instance.img.enabled = true;
                m_instance.img.DOFade(1.1f, duration).OnComplete(delegate {
                    if (callBack != null)
                    {
                        callBack();
                    }
                });
            }
        }

        /// <summary>
        /// Unlike Show, an existing overlay is always re-faded whatever isFade says, so callBack
        /// then arrives after 0.4 s.
        /// </summary>
        public static void ShowLoading(bool isFade = false, Action callBack = null)
        {
            if (m_instance == null)
            {
                BlockLayer layer = UnityEngine.Object.Instantiate<BlockLayer>(Resources.Load<BlockLayer>(AppConfigs.RootPath + "Prefab/BlockLayer"));
                layer.transform.SetParent(GameObject.Find("/Canvas").transform, false);
                layer.loading.color = Color.white;
                layer.loading.sprite = m_instance.loadingSprite;
                layer.loading.gameObject.SetActive(true);
                layer.img.enabled = false;
                if (isFade)
                {
                    layer.loading.DOFade(1f, 0.4f).OnComplete(delegate {
                        if (callBack != null)
                        {
                            callBack();
                        }
                    });
                }
                else if (callBack != null)
                {
                    callBack();
                }
            }
            else
            {
                m_instance.loading.gameObject.SetActive(true);
                m_instance.img.enabled = false;
                m_instance.loading.DOKill(false);
                m_instance.loading.color = Color.white;
                m_instance.loading.DOFade(1f, 0.4f).OnComplete(delegate {
                    if (callBack != null)
                    {
                        callBack();
                    }
                });
            }
        }
    }
}
