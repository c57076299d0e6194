/*
 * Runs the syrup-dipping step: six cookie copies are laid out on a plate, and each is dragged into
 * the bowl, where a scripted dipping animation fades in its syrup. m_curCookie makes dips happen
 * one at a time, and each finished cookie is marked with BaseObject.flag = -1 so it cannot be
 * dipped again. After the sixth dip the layer moves to the next step. FortuneCookie only holds
 * references to a cookie's parts.
 */
using DG.Tweening;
using UnityEngine;

namespace JALVETRO
{
    public class DipSyrupLayer : BaseLayer
    {
		public GameObject m_bowl;
		public GameObject m_plate;
		public GameObject m_cookiePrefab;
		private GameObject m_curCookie;
		private int m_flavorIndex;
		private int m_sauceIndex;
		private int m_finishCount;

		/// <summary>
		/// Flavour and sauce picks come from GameDatas. The prefab is configured before it is
		/// copied, so every copy gets the cake image, a transparent syrup and a hidden scrip.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			m_flavorIndex = GameDatas.Instance.m_flavorIndex;
			m_sauceIndex = GameDatas.Instance.m_sauceIndex;
			// Asset files are numbered from 1: flavour index 0 loads "cookie/cake/1.png".
			m_cookiePrefab.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/cake/"+ (m_flavorIndex + 1) +".png";
			GameObject syrup = m_cookiePrefab.GetComponent<FortuneCookie>().m_syrup;
			syrup.GetComponent<DynamicAsset> ().url = AppConfigs.RootPath + "cookie/cake/syrup/"+(m_sauceIndex+1)+".png";
			// Syrup starts fully transparent and fades to opaque during the dip.
			syrup.GetComponent<SpriteRenderer> ().color = new Color(1, 1, 1, 0);
			m_cookiePrefab.GetComponent<FortuneCookie> ().m_scrip.SetActive(false);
			for (int i = 0; i < 6; i++)
			{
                GameObject dipItem = Instantiate(m_cookiePrefab) as GameObject;
                dipItem.name = "Cookie" + i;
                dipItem.transform.SetParent(m_plate.transform);
                dipItem.transform.localScale = Vector3.one * 0.25f;
                // A 3×2 grid: column i%3 gives x = -0.91, 0, 0.91 and row i/3 gives y = 0.4,
                // -0.22; e.g. i=4 is at (0, -0.22).
                dipItem.transform.localPosition = new Vector3(-0.91f + 0.91f * (i % 3),0.4f -0.62f*(i / 3));
                dipItem.GetComponent<SortLayerManager>().m_sortingLayerName = "MakeBack";
                dipItem.GetComponent<SortLayerManager>().SetSortLayer("MakeBack");
                // Bowl colliders are what trigger the dip when a cookie is dropped on them.
                dipItem.GetComponent<CollisionSpriteTool>().collidersContainer = m_bowl.transform;
                dipItem.GetComponent<CollisionSpriteTool>().updateContainer();

                // The trigger callback is assigned rather than added, so it replaces any earlier
                // handler on that tool.
                dipItem.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
                dipItem.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
                dipItem.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
                // A cookie that snaps back drops to the plate's sorting layer again.
                dipItem.GetComponent<SpriteDrag>().OnTweenBackAction += (drag) =>
                {
                    drag.GetComponent<SortLayerManager>().SetSortLayer("MakeBack");
                };
            }
			// The drag guide waits until the plate's show effect ends.
			m_plate.GetComponent<UIEffect> ().OnShowEnd += delegate {
				GuideManager.Instance.ShowGuideMove (m_plate.transform.position, m_bowl.transform.position, true, 0);
			};
			m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath + "cookie/syrup/wet/"+ (m_sauceIndex+1) +".png", null, false, 3, new Vector2(0, 0));
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_tool_slide);
		}
			
		void Update()
		{
		}
		protected override void OnStart()
		{
			base.OnStart ();
			string url = "cookie/syrup/wet/"+ (m_sauceIndex+1) +".png";
			m_preLoadPath.Add(url);

       }

		/// <summary>
		/// Drawing the dragged cookie on the Tool layer keeps it above the plate and the bowl.
		/// </summary>
		public void OnDragBegin(SpriteDrag go)
		{
			go.GetComponent<SortLayerManager>().SetSortLayer("Tool");
			go.transform.DOScale(Vector3.one * 0.8f, 0.3f);
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_drag_corn);
		}

		public void OnDragEnd(SpriteDrag go)
		{
		}

		/// <summary>
		/// Rejects the drop if another cookie is mid-dip or this one is already done. Otherwise it
		/// lifts and tilts the cookie, lowers it, and fades in its syrup over 2 s. Four 0.6 s
		/// wobbles each play a liquid sound, then the cookie goes back after 1 s. The dip takes
		/// about 5.4 s in all.
		/// </summary>
		private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
		{
			BaseObject baseObj = dragSprite.gameObject.GetComponent<BaseObject>();
			if (m_curCookie || baseObj.flag == -1) 
			{
				dragSprite.BackPosition();
				return;
			}
			GuideManager.Instance.RemoveAllGuides ();
			m_curCookie = dragSprite.gameObject;
			dragSprite.gameObject.GetComponent<SortLayerManager>().SetSortLayer("Make");
			// A new particle object is made for each dip, textured from the chosen sauce and
			// parented to the layer once the cookie is lowered.
			GameObject particle = GameObject.Instantiate (Resources.Load(AppConfigs.RootPath + "Prefab/Dip2")as GameObject);
			particle.name = "particle";
			particle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
			particle.GetComponent<Particle2DSystem>().configValues.texture = Resources.Load(AppConfigs.RootPath + "Texture/cookie/dip"+ (m_sauceIndex+1)) as Texture2D;
			Vector3 DestPos = m_bowl.transform.position + new Vector3(0, 1.0f, 0);
			Sequence s = DOTween.Sequence();
			s.Append(m_curCookie.transform.DOMove(DestPos + new Vector3(0.8f,2.0f,0), 0.5f));
			s.Join(m_curCookie.transform.DORotate(new Vector3(0, 0, -50), 0.5f));
			s.Append(m_curCookie.transform.DOMove(DestPos + new Vector3(0.5f, 0.6f, 0), 0.5f));
            s.AppendCallback(delegate {
                dragSprite.gameObject.GetComponent<FortuneCookie>().m_syrup.GetComponent<SpriteRenderer>().DOFade(1, 2);
                particle.transform.SetParent(transform, false);
                particle.transform.position = m_bowl.transform.position;
                particle.GetComponent<Particle2DSystem>().Play();
            });
			s.Append(m_curCookie.transform.DOMove(DestPos + new Vector3(0.6f, 0.7f, 0), 0.3f));
			s.Append(m_curCookie.transform.DOMove(DestPos + new Vector3(0.7f, 0.6f, 0), 0.3f));
			s.AppendCallback (delegate {
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_liquid_hit);
				particle.GetComponent<Particle2DSystem> ().Play ();
			});
			s.Append(m_curCookie.transform.DOMove(DestPos + new Vector3(0.6f, 0.7f, 0), 0.3f));
			s.Append(m_curCookie.transform.DOMove(DestPos + new Vector3(0.7f, 0.6f, 0), 0.3f));
			s.AppendCallback (delegate {
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_liquid_hit);
			});
			s.Append(m_curCookie.transform.DOMove(DestPos + new Vector3(0.6f, 0.7f, 0), 0.3f));
			s.Append(m_curCookie.transform.DOMove(DestPos + new Vector3(0.7f, 0.6f, 0), 0.3f));
			s.AppendCallback (delegate {
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_liquid_hit);
				particle.GetComponent<Particle2DSystem> ().Play ();
			});
			s.Append(m_curCookie.transform.DOMove(DestPos + new Vector3(0.6f, 0.7f, 0), 0.3f));
			s.Append(m_curCookie.transform.DOMove(DestPos + new Vector3(0.7f, 0.6f, 0), 0.3f));
			s.AppendCallback (delegate {
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_liquid_hit);
				particle.GetComponent<Particle2DSystem> ().Play ();
			});
			s.AppendInterval(1);
			s.AppendCallback(delegate {
				dragSprite.BackPosition();
			});
			s.AppendInterval(1f);
			// The lock and done flag are cleared only at the end, so drops during the whole
			// animation bounce back.
			s.AppendCallback(delegate {
                m_finishCount++;
                m_curCookie = null;
                baseObj.flag = -1;
				// Six matches the number of cookies created in Start.
				if(m_finishCount == 6)
				{
					OnNextStep(1, -1);
				}
			});
		}
   }

   /// <summary>
   /// Holds references to a cookie's parts; DipSyrupLayer uses m_syrup and m_scrip.
   /// </summary>
   public class FortuneCookie : MonoBehaviour
   {
		public GameObject m_cookie;
		public GameObject m_syrup;
		public GameObject m_scrip;
		public GameObject m_decoration;
		public Material m_maskMat;
		private void Start()
		{
		}
		private void Update()
		{
		}
   }
}
