/*
 * Lets the player drag paper scrips from a plate onto six fortune cookies, one at a time. Start
 * builds the cookies from a prefab tinted by the saved flavor and sauce and scatters decorative
 * scrip icons on the plate. Each drop flies the scrip to the next cookie, shows that cookie's
 * scrip, and snaps the draggable scrip back to the plate. m_finishCount picks both the target slot
 * and the cookie, and the sixth drop advances to the next step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace JALVETRO
{
    public class PositionScripLayer : BaseLayer
    {
        public GameObject m_plate;
        public GameObject m_cookiePlate;
        public GameObject m_cookiePrefab;
        public GameObject m_scrip;

        /// <summary>
        /// When true, the next drag start gives the draggable scrip a new random icon; each drop
        /// sets it true again.
        /// </summary>
        private bool m_isNew = true;

        private List<GameObject> m_cookies;
        private int m_flavorIndex;
        private int m_sauceIndex;
        /// <summary>
        /// Number of cookies that already hold a scrip; it indexes m_cookies and the grid slot for
        /// the next drop.
        /// </summary>
        private int m_finishCount = 0;

        protected override  void Start()
        {
            base.Start();

            m_flavorIndex = GameDatas.Instance.m_flavorIndex;
            m_sauceIndex = GameDatas.Instance.m_sauceIndex;

            m_cookies = new List<GameObject>();
            // File names are 1-based, so flavor index 0 loads ".../cake/1.png".
            m_cookiePrefab.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/cake/" + (m_flavorIndex + 1) + ".png";
            GameObject syrup = m_cookiePrefab.GetComponent<FortuneCookie>().m_syrup;
            syrup.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/cake/syrup/" + (m_sauceIndex + 1) + ".png";
            // Hiding the scrip on the prefab means every clone starts without one; drops turn them
            // on individually.
            m_cookiePrefab.GetComponent<FortuneCookie>().m_scrip.SetActive(false);
            for (int i = 0; i < 6; i++)
            {
                GameObject cookie = Instantiate(m_cookiePrefab);
                cookie.name = "Cookie" + i;
                cookie.transform.SetParent(m_cookiePlate.transform);
                cookie.transform.localScale = Vector3.one * 0.4f;
                // Two columns and three rows: x is -0.5 or 0.7 and y is 1.2, 0 or -1.2. For
                // example, i = 3 gives (0.7, 0).
                cookie.transform.localPosition = new Vector3(-0.5f + 1.2f * (i % 2), 1.2f - 1.2f * (i / 2));
                cookie.GetComponent<SpriteDrag>().enabled = false;
				
                cookie.GetComponent<FortuneCookie>().m_syrup.GetComponent<SpriteRenderer>().color = new Color (1, 1, 1, 1f);
                m_cookies.Add(cookie);
            }

			
            m_scrip.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = this.OnDragActionTrigger;
            m_scrip.GetComponent<SpriteDrag>().OnBeginDragAction += this.OnDragBegin;
            m_scrip.GetComponent<SpriteDrag>().OnEndDragAction += this.OnDragEnd;
            m_scrip.GetComponent<SpriteDrag>().OnTweenBackAction += (SpriteDrag drag) =>
            {
                drag.GetComponent<SortLayerManager>().SetSortLayer("Default");
            };

            // Fills the plate with 40 scattered icons cycling through images 0 to 9. Each has a
            // random offset in [-1, 1] on both axes and a random tilt between -50 and 50 degrees.
            for (int i = 0; i < 40; i ++)
            {
                GameObject foodItem = m_plate.GetComponent<Container>().AddFood(AppConfigs.RootPath + "cookie/dec/icon_scrip/" + i % 10 + ".png", null, false, 0, new Vector2(UnityEngine.Random.value *2 - 1, UnityEngine.Random.value * 2 - 1));
                foodItem.transform.localEulerAngles = new Vector3 (0, 0, UnityEngine.Random.value * 100 - 50);
            }
            m_plate.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                GuideManager.Instance.ShowGuideMove(m_plate.transform.position, m_cookiePlate.transform.position);
            };

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 1f, 0f);
        }

        void Update()
        {

        }
		
        /// <summary>
        /// Raises the scrip above other sprites and shrinks it to 0.8 over 0.3 seconds. On the
        /// first drag after a drop, it picks an icon with Random.Range(0, 9), which yields 0 to 8.
        /// </summary>
        public void OnDragBegin( SpriteDrag go)
        {	
            go.GetComponent<SortLayerManager>().SetSortLayer("Tool");
			go.transform.DOScale(Vector3.one * 0.8f, 0.3f);
            if(m_isNew)
            {
                m_isNew = false;
                m_scrip.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/dec/icon_scrip/" + UnityEngine.Random.Range(0,9) + ".png";
            }
        }
		
        public void OnDragEnd( SpriteDrag go)
        {
			
        }

        /// <summary>
        /// Flies the scrip to the next cookie's slot over 0.5 seconds with one full spin. It uses
        /// the same column/row formula as Start, offset from the cookie plate's position. Only
        /// after the tween does it count the cookie and reset the scrip.
        /// </summary>
        private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
        {
            GameObject obj = dragSprite.gameObject;
            GuideManager.Instance.RemoveAllGuides();

            m_isNew = true;

            Vector3 targetPos = m_cookiePlate.transform.position + new Vector3(-0.5f + 1.2f * (m_finishCount % 2), 1.2f - 1.2f * (m_finishCount / 2));
            Sequence seq = DOTween.Sequence();
            seq.Append(obj.transform.DOMove(targetPos, 0.5f));
            seq.Join(obj.transform.DORotate(new Vector3(0,0,360), 0.5f, RotateMode.LocalAxisAdd));
            seq.AppendCallback(()=>{

                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_plastic_bag, 1f, 0f);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.AuHa_Good(), 1f, 0f);

                m_cookies[m_finishCount].GetComponent<FortuneCookie>().m_scrip.SetActive(true);
                m_finishCount++;

                obj.GetComponent<SortLayerManager>().SetSortLayer("Default");
                obj.transform.position = m_plate.transform.position;

                // Six cookies complete the layer; otherwise dragging is turned back on for the
                // next scrip.
                if(m_finishCount == 6)
                {
                    OnNextStep(1.0f);
                }
                else
                {
                    dragSprite.enabled = true;
                    dragSprite.canDrag = true;
                }
            });
        }
    }
}
