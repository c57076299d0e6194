/*
 * Runs the decoration step: the player picks a category in the type scroll view, then an item in
 * the decoration or pen scroll view, and then touches the scrip to drop stickers, paint with a
 * pen, or erase. Selection callbacks set m_curType, m_curUtil, m_curIndex and the m_canTouchDec
 * gate. The touch handlers subscribed in OnStart read that state to decide what each touch does.
 * ShowDecorateUI runs only after preloading finishes and wires up the selection callbacks.
 * Btn_Next captures the scrip area and moves on after half a second, and OnEnd removes the touch
 * handlers again.
 */
using DG.Tweening;
using UnityEngine;

namespace JALVETRO
{
	public class DecorateScripLayer : BaseLayer
	{

		public GameObject m_typeScrollView;
		public GameObject m_decorateionScrollView;
		public GameObject m_penScrollView;
		public GameObject m_banner;
		public GameObject m_starParticle;
		public Scrip m_scrip;
		/// <summary>
		/// Root of the colliders counted as paintable; while erasing, the rubbing sound plays only
		/// while the finger is over it.
		/// </summary>
		public GameObject m_painCol;
		/// <summary>
		/// Root of the colliders where a tapped sticker sticks; ContainWorldPos uses it by default.
		/// </summary>
		public GameObject m_shapCol;
		public ScreenCaptureRect m_capture;
		/// <summary>
		/// Descriptor of the last item picked in either scroll view; touch handlers read its
		/// typeName, typePath and beginIndex.
		/// </summary>
		private DecorationUtil m_curUtil;
		private GameObject m_curDec;
		/// <summary>
		/// Type name from the last type button, or "brush" once a pen is picked; only the "eraser"
		/// value changes touch handling.
		/// </summary>
		private string m_curType;
		/// <summary>
		/// Index of the picked item within its category; -1 means nothing is picked.
		/// </summary>
		private int m_curIndex = -1;
		/// <summary>
		/// Gate checked first by every touch handler; while false, touches do nothing.
		/// </summary>
		private bool m_canTouchDec;
		private int m_step;
		/// <summary>
		/// Pen item currently raised by 0.5 units; it is lowered by the same amount when another
		/// pen or a type button is chosen.
		/// </summary>
		private GameObject m_curPen;
		/// <summary>
		/// One-shot guide flags: index 0 marks the sticker tap guide and index 1 the pen move
		/// guide; both reset paths replace the array so the guides show again.
		/// </summary>
		private bool[] m_guidesShow = new bool[6];

		/// <summary>
		/// Pen colours indexed by the pen item index, so pen indices must stay within 0–7.
		/// </summary>
		private Color[] m_colors = new Color[]{

			new Color(85/255f, 54/255f, 54/255f,1),
			new Color(240/255f, 0, 0,1),
			new Color(252/255f, 149/255f, 28/255f,1),
			new Color(243/255f, 218/255f, 48/255f,1),
			new Color(60/255f, 230/255f, 52/255f,1),
			new Color(14/255f, 116/255f, 218/255f,1),
			new Color(181/255f, 0, 246/255f,1),
			new Color(1, 113/255f, 250/255f,1)
		};

		protected override void Start()
		{
			base.Start();
		}

		protected void Update()
		{
			
		}

		protected override void PreloadFinished(){
			base.PreloadFinished ();

			ShowDecorateUI ();

		}
			
		/// <summary>
		/// Subscribes the UI and touch handlers and queues three preload paths; the two scroll
		/// views queue their own assets.
		/// </summary>
		protected override void OnStart()
		{
			if (m_gameUI)
			{
				m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
			}

			TouchManager.Instance.enabled = true;
			TouchManager.Instance.onFirstTouchBegan += OnFirtTouchBegin;
			TouchManager.Instance.onFirstTouchMoved += OnFirtTouchMove;
			TouchManager.Instance.onFirstTouchEnded += OnFirtTouchEnd;

			m_preLoadPath.Add ("cookie/dec/scrip/0.png");
			m_preLoadPath.Add ("cookie/tool/plat0.png");
			m_preLoadPath.Add ("cookie/tool/plat.png");

			m_typeScrollView.GetComponent<TypeScrollViewController> ().PreloadAsset (); 
			m_decorateionScrollView.GetComponent<ScrollViewController> ().PreloadAsset (); 
		
		}
		/// <summary>
		/// Undoes the OnStart subscriptions and hides every decoration panel.
		/// </summary>
		protected override void OnEnd()
		{
			TouchManager.Instance.onFirstTouchBegan -= OnFirtTouchBegin;
			TouchManager.Instance.onFirstTouchMoved -= OnFirtTouchMove;
			TouchManager.Instance.onFirstTouchEnded -= OnFirtTouchEnd;

			if (m_gameUI)
			{
				m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
			}

			m_typeScrollView.SetActive (false);
			m_banner.gameObject.SetActive (false);
			m_decorateionScrollView.gameObject.SetActive (false);
			m_penScrollView.gameObject.SetActive (false);
		}

		/// <summary>
		/// Shows the panels, locks scrolling of the type list, and routes both item lists to
		/// OnDecorationItemClick, which tells them apart by typeName.
		/// </summary>
		private void ShowDecorateUI(){
			m_typeScrollView.SetActive (true);
			m_banner.gameObject.SetActive (true);
			m_decorateionScrollView.gameObject.SetActive (true);
			m_penScrollView.gameObject.SetActive (true);
			m_typeScrollView.GetComponent<UIEffect> ().show ();
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_bar_in, 0.5f, 0, true);
			// m_curIndex stays -1 until an item is picked, and a type change sets it back to -1,
			// so placement waits for a pick.
			if (m_curIndex >= 0)
				m_canTouchDec = true;

			m_typeScrollView.GetComponent<TypeScrollViewController> ().allowScroll = false;
			m_typeScrollView.GetComponent<TypeScrollViewController> ().onItemSelected = OnTypeButtonClick;
			m_decorateionScrollView.GetComponent<ScrollViewController> ().onItemSelected = OnDecorationItemClick;
			m_penScrollView.GetComponent<ScrollViewController> ().onItemSelected = OnDecorationItemClick;

		}

		/// <summary>
		/// Touch position is in world space; the painter takes screen coordinates, so eraser and
		/// pen convert first. The eraser branch returns before m_curUtil is read, because choosing
		/// the eraser enables touch without an item pick.
		/// </summary>
		private void OnFirtTouchBegin(TouchEventArgs args)
		{
			Vector3 wardpos = (Vector3)args.touchedPos;
			if (!m_canTouchDec)
				return;
			if (m_curType == "eraser") {
				Camera cam = Camera.main;
				Vector3 pos = cam.WorldToScreenPoint (wardpos);
				m_scrip.m_painter.Drawing (pos);
				AudioManager.Instance.PlayMusic (SoundConifgs.Sound_rubbing, 1, true, false);
				return;
			}

			if (m_curUtil.typeName == "brush") {
				Camera cam = Camera.main;
				Vector3 pos = cam.WorldToScreenPoint (wardpos);
				m_scrip.m_painter.Drawing (pos);
				m_starParticle.SetActive (true);
				m_starParticle.transform.position = wardpos;
				m_starParticle.GetComponent<Particle2DSystem> ().Play ();
				return;
			}
			// For example typePath "sticker", beginIndex 10 and m_curIndex 3 give
			// ".../cookie/dec/sticker/13.png".
			string url = AppConfigs.RootPath + "cookie/dec/" + m_curUtil.typePath +"/"+ (m_curUtil.beginIndex+m_curIndex)+".png";
			GameObject item = GameObject.Instantiate (Resources.Load(AppConfigs.RootPath + "Prefab/SpriteDynamic")as GameObject);
			item.GetComponent<DynamicAsset> ().url = url;
			item.transform.localScale = Vector3.one*0.4f;
			// A hit anywhere under m_shapCol sticks the item to the scrip, shows Next and clears
			// guides; a miss lets it fall away.
			if (ContainWorldPos (wardpos)) {
				if (m_curUtil.typeName == "sticker") {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_paper_drop, 1, 0, true);
				} else {
					AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_click_button);
				}
				m_gameUI.GetComponent<GameUIManager> ().ShowButton ("Btn_Next", true);
				GuideManager.Instance.RemoveAllGuides ();
				item.transform.SetParent (m_scrip.m_stickers.transform, false);
				// The final sorting is layer "Make" at order 12.
				item.GetComponent<SpriteRenderer>().sortingOrder = 10;
				item.GetComponent<SpriteRenderer> ().sortingLayerName = "Make";
				item.GetComponent<SpriteRenderer>().sortingOrder = 12;
			} else {
				// The missed item sits on the UI layer, tweens its local position 15 units below
				// the touch over 2 seconds, then is destroyed.
				item.transform.SetParent (transform, false);
				item.GetComponent<SpriteRenderer> ().sortingLayerName = "UI";
				float duration = 2;
				Sequence s = DOTween.Sequence ();
				s.Append (item.transform.DOLocalMove (wardpos + new Vector3 (0, -15, 0), duration));
				s.AppendCallback (delegate() {
					Destroy (item);
				});
			}

			// Set after parenting in both branches so the world position matches the touch.
			// Random.Range(1,20) on ints gives 1–19, so the tilt is -18° to 18° in 2° steps.
			item.transform.position = wardpos;
			item.transform.localRotation = Quaternion.Euler(new Vector3(0,0,-20+UnityEngine.Random.Range(1,20)*2));
		}
		/// <summary>
		/// Moves only matter for eraser and pen; a sticker is placed once on touch begin.
		/// </summary>
		private void OnFirtTouchMove(TouchEventArgs args)
		{
			if (!m_canTouchDec)
				return;
			Vector3 wardpos = (Vector3)args.touchedPos;
			Camera cam = Camera.main;
			Vector3 pos = cam.WorldToScreenPoint (wardpos);
			if (m_curType == "eraser") {
				m_scrip.m_painter.Drawing (pos);
				if (ContainWorldPos ((Vector3)args.touchedPos,m_painCol)) {
					AudioManager.Instance.PlayMusic (SoundConifgs.Sound_rubbing, 1, true, false);
				} else {
					AudioManager.Instance.StopMusicByPath (SoundConifgs.Sound_rubbing);
				}
				return;
			}
			if (m_curUtil.typeName == "brush") {
				m_scrip.m_painter.Drawing (pos);
				m_starParticle.transform.position = wardpos;
				return;
			}
		}
		/// <summary>
		/// The rubbing sound is stopped before the gate check, so it ends even if touch was
		/// disabled mid-drag.
		/// </summary>
		private void OnFirtTouchEnd(TouchEventArgs args)
		{
			AudioManager.Instance.StopMusicByPath (SoundConifgs.Sound_rubbing);
			if (!m_canTouchDec)
				return;
			if (m_curType == "eraser") {
				m_scrip.m_painter.EndDraw ();
				AudioManager.Instance.StopMusicByPath (SoundConifgs.Sound_rubbing);
				return;
			}

			if (m_curUtil.typeName == "brush") {
				m_scrip.m_painter.EndDraw ();
				m_starParticle.GetComponent<Particle2DSystem> ().Stop (false);
				// Next appears after the first finished pen stroke.
				m_gameUI.GetComponent<GameUIManager> ().ShowButton ("Btn_Next", true);
				return;
			}
		}

		/// <summary>
		/// Next hides the UI and grabs the scrip area right away, while the step change waits 0.5
		/// s.
		/// </summary>
		protected override void OnGameUIClick(GameObject go)
		{
			if (go.name == "Btn_Next") {

				GuideManager.Instance.RemoveAllGuides ();
				m_decorateionScrollView.SetActive (false);
				m_typeScrollView.SetActive (false);
				m_banner.SetActive (false);
				m_penScrollView.gameObject.SetActive (false);
				m_gameUI.GetComponent<GameUIManager> ().ShowButton ("Btn_Reset", false);
				m_gameUI.GetComponent<GameUIManager> ().ShowButton ("Btn_Next", false);
				Sequence s = DOTween.Sequence ();
				s.AppendInterval (0.5f);
				s.AppendCallback (delegate() {
					OnNextStep (1, -1);
				});

				// Bounds plus 0.2 per axis, 0.1 on each side: a 4×3 sprite gives a 4.2×3.2 rect,
				// with its left-top corner at the centre plus (-2.1, 1.6).
				Vector2 size = m_scrip.GetComponent<SpriteRenderer>().bounds.size + new Vector3(0.2f,0.2f);
				m_capture.SetLefTopPosition(m_scrip.transform.position + new Vector3(-size.x/2, size.y/2, 0));
				m_capture.SetRightBottomPosition(m_scrip.transform.position + new Vector3(size.x/2, -size.y/2, 0));
				m_capture.Capture (true);

			}else if (go.name == "Btn_Reset") {
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_reset, 1, 0, true);
				GuideManager.Instance.RemoveAllGuides ();
				m_guidesShow = new bool[6];
				m_scrip.Reset ();
			}
		}

		/// <summary>
		/// Any type button lowers a raised pen. "reset" asks for confirmation and "eraser" enables
		/// touch at once. Other types load their items and keep touch off until an item is picked.
		/// </summary>
		private void OnTypeButtonClick(int index,DecorationTypeUtil unit){
			Debug.Log ("==========OnTypeButtonClick==="+index);
			Debug.LogError ("==========OnTypeButtonClick==="+unit.typeName);
			if (m_curPen) {
				m_curPen.transform.DOMoveY(-0.5f,0.5f).SetRelative(true);
				m_curPen = null;
			}
			m_curDec = m_typeScrollView.GetComponent<TypeScrollViewController> ().curItem;
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_click_button, 1, 0, true);
			AudioManager.Instance.StopMusicByPath (SoundConifgs.Sound_rubbing);
			m_curType = unit.typeName;
			if (unit.typeName == "reset") {
				m_curDec = null;
				m_canTouchDec = false;
				m_decorateionScrollView.SetActive (false);
				m_banner.SetActive (false);
				PopupLayer layer = ConfirmPopUpController.Instance.CreateAlert ();
				layer.UpdateTexte ("Are you sure you want to delete it？");
				layer.UpdateSize (new Vector2 (500, 500));
				// Cancelling also unselects the type button; only confirming clears the scrip and
				// the guide flags.
				layer.OnCallBack += (ok)=>
				{
					if(ok)
					{
						AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_plastic_bag, 1, 0, true);
						GuideManager.Instance.RemoveAllGuides ();
						m_guidesShow = new bool[6];
						m_scrip.m_painter.isErase = false;
						m_scrip.Reset();
						m_decorateionScrollView.SetActive (false);
						m_banner.SetActive (false);
					}
					m_typeScrollView.GetComponent<TypeScrollViewController> ().UnSelected ();

				};
				return;
			}

			if (unit.typeName == "eraser") {
				
				m_scrip.m_painter.isErase = true;
				// Eraser brush scale 0.5, against 0.2 for pens.
				m_scrip.m_painter.brushScale = 0.5f;
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_reset, 1, 0, true);
				GuideManager.Instance.RemoveAllGuides ();
				m_decorateionScrollView.SetActive (false);
				m_banner.SetActive (false);
				GuideManager.Instance.ShowGuideMove (m_scrip.transform.position, m_scrip.transform.position + new Vector3(0.5f,-0.5f,0), true, 0);
				m_canTouchDec = true;
				return;
			}
			m_decorateionScrollView.SetActive (true);
			m_banner.SetActive (true);
			m_banner.GetComponent<UIEffect> ().show ();
			m_decorateionScrollView.GetComponent<UIEffect> ().show ();
			ScrollViewController sv = m_decorateionScrollView.GetComponent<ScrollViewController> ();
			sv.m_decType = unit.typeName;
			sv.LoadItem ();
			m_canTouchDec = false;
			// Clears the old pick so a stale index is never used to build a sticker path.
			m_curIndex = -1;

		}

		/// <summary>
		/// Sticker and pen picks enable touch and return without showing Next. A scrip pick swaps
		/// the background, and every other type shows Next with touch off.
		/// </summary>
		private void OnDecorationItemClick(int index,DecorationUtil util){
			Debug.Log ("==========OnDecorationItemClick==="+index);
			m_curUtil = util;
			m_curIndex = index;
			string typeName = util.typeName;
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_click_button, 1, 0, true);
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.GreateChoice (), 0.3f, 0, true);
			if (typeName == "sticker" || typeName == "brush") {
				m_canTouchDec = true;
				if (typeName == "sticker") {
					if (!m_guidesShow [0]) {
						m_guidesShow [0] = true;
						GuideManager.Instance.ShowGuideTouch (m_scrip.transform.position + new Vector3 (0, -0.5f, 0), true);
					}
				} else if (typeName == "brush") {
					// Setting "brush" here takes the touch handlers out of eraser mode even though
					// no type button was pressed.
					m_curType = typeName;
					if (!m_guidesShow [1]) {
						m_guidesShow [1] = true;
						GuideManager.Instance.ShowGuideMove (m_scrip.transform.position, m_scrip.transform.position + new Vector3 (0.5f, -0.5f, 0), true);
					}

					if (m_curPen) {
						m_curPen.transform.DOMoveY(-0.5f,0.5f).SetRelative(true);
					}
					AudioManager.Instance.StopMusicByPath (SoundConifgs.Sound_rubbing);
					// A pen pick clears the type selection and hides the item list, leaving only
					// the pen row.
					m_typeScrollView.GetComponent<TypeScrollViewController> ().UnSelected ();
					m_curDec = null;
					m_scrip.m_painter.isErase = false;
					m_scrip.m_painter.brushScale = 0.2f;
					m_curPen = m_penScrollView.GetComponent<ScrollViewController> ().curItem;
					m_curPen.transform.DOMoveY(0.5f,0.5f).SetRelative(true);
					m_decorateionScrollView.SetActive (false);
					m_banner.SetActive (false);
					// The same colour goes to the painter and to both ends of the star particle,
					// so the sparkle matches the stroke.
					m_scrip.m_painter.penColor = m_colors [index];
					m_starParticle.GetComponent<Particle2DSystem> ().configValues.startColor = m_colors [index];
					m_starParticle.GetComponent<Particle2DSystem> ().configValues.endColor = m_colors [index];
				}
				return;
			}else if (typeName == "scrip") {
				// The background file is the item index itself, e.g. index 2 loads
				// "cookie/dec/scrip/2.png".
				m_scrip.m_bg.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/dec/scrip/"+ index +".png";
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_plastic_bag, 1, 0, true);
			}

			m_gameUI.GetComponent<GameUIManager> ().ShowButton ("Btn_Next", true);
			m_canTouchDec = false;
		}

		public bool ContainWorldPos(Vector3 pos){
			return ContainWorldPos (pos, m_shapCol);
		}

		/// <summary>
		/// A zero-length cast on every layer (~0) returns all colliders at the point; the point
		/// counts if any hit object is shapCol or one of its descendants.
		/// </summary>
		public bool ContainWorldPos(Vector3 pos,GameObject shapCol){
			LayerMask layer = ~0;
			RaycastHit2D[] hits = Physics2D.RaycastAll((Vector2)pos,Vector2.zero,0f,layer);
			if (hits != null && hits.Length > 0) {
				foreach (RaycastHit2D hit in hits) {
					if (Contain(shapCol,hit.collider.gameObject))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Depth-first search of go's hierarchy for col, go included.
		/// </summary>
		private bool Contain(GameObject go,GameObject col){
			if (go == col)
				return true;
			foreach (Transform child in go.transform) {
				if (Contain (child.gameObject, col)) {
					return true;
				}
			}
			return false;
		}
	}

}
