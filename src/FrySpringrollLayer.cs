/*
 * Runs a frying step: zooming in on the stove, then after the switch is pressed, zooming out,
 * showing the pan and heating the oil, and letting the player drag rolls from the right plate into
 * the pan. Each roll's BaseObject.flag drives its state: 0 means ready to fry, -1 means busy in an
 * animation, and 1 means fried and waiting to be moved to the left plate. FryFood.onFryBad routes
 * back to DoFryBad, which burns the roll and resets it onto the right plate with flag 0. Once
 * three rolls reach the left plate, the other props disappear and OnNextStep is called.
 */
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;

namespace JALVETRO
{
	public class FrySpringrollLayer : BaseLayer
	{
		public Stove m_stove;
		public GameObject m_pan;
		public GameObject m_panOil;
		public GameObject m_panOilBubble;
		public GameObject m_plateLeft;
		public GameObject m_plateRight;
		public List<GameObject> m_rolls;

		/// <summary>
		/// Number of rolls placed on the left plate so far. It picks each roll's stacking slot
		/// there, and the step ends when it reaches 3.
		/// </summary>
		private int m_fryCount;

		protected override void Start()
		{
			base.Start();

			// The stove reports its switch through this callback, but the switch is only enabled
			// after the zoom-in sequence below finishes.
			m_stove.onSwitchCallback = OnStoveSwitchCallback;

			Sequence seq = DOTween.Sequence();
			seq.AppendInterval(1.0f);
			seq.Append(transform.DOScale(Vector3.one * 1.4f, 2.0f));
			seq.Join(transform.DOMoveY(3.0f, 2.0f));
			seq.AppendCallback(() =>
			{
				GuideManager.Instance.ShowGuideTouch (m_stove.m_switch.transform.position, true, 0.0f);
				m_stove.SwitchEnable = true;
			});

			foreach (GameObject it in m_rolls)
			{
				// Each roll is wired to drag, trigger and burn events, so one set of handlers
				// serves every roll in m_rolls.
				it.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent += OnDragActionTrigger;
				it.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
				it.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
				it.GetComponent<FryFood>().onFryBad = DoFryBad;
			}

			// The drag guide appears only once the right plate's show effect ends, and HeatOil is
			// what activates that plate.
			m_plateRight.GetComponent<UIEffect>().OnShowEnd += ()=>
				GuideManager.Instance.ShowGuideMove(m_plateRight.transform.position, m_pan.transform.position, true, 0.0f);
		}

		void Update()
		{
			
		}

		void OnStoveSwitchCallback(bool on)
		{
			// Switching the stove removes the touch guide shown in Start, then reverses the zoom
			// to scale 1 and y 0.
			GuideManager.Instance.RemoveAllGuides ();

			Sequence seq = DOTween.Sequence();
			seq.AppendInterval(1.0f);
			seq.Append(transform.DOScale(Vector3.one, 2.0f));
			seq.Join(transform.DOMoveY(0.0f, 2.0f));
			seq.AppendCallback(() =>
				{
					m_pan.SetActive(true);
					HeatOil();
				});
		}

		/// <summary>
		/// Fades in the oil over 2 s and, after a 0.5 s pause, the bubbles over 0.5 s, then shows
		/// the right plate, which triggers the drag guide.
		/// </summary>
		void HeatOil ()
		{
			Sequence seq = DOTween.Sequence();
			seq.Append (m_panOil.GetComponent<SpriteRenderer> ().DOFade (1, 2.0f));
			seq.AppendInterval (0.5f);
			seq.Append(m_panOilBubble.GetComponent<SpriteRenderer>().DOFade(1, 0.5f));
			seq.AppendCallback (() =>
				{
					m_plateRight.SetActive(true);
				});
		}

		public void OnDragBegin(SpriteDrag dragSprite)
		{
			var go = dragSprite.gameObject;
			var sortLayer = go.GetComponent<SortLayerManager> ();
			if (sortLayer)
			{
				sortLayer.SetSortLayer ("Tool");
			}
			var baseObj = go.GetComponent<BaseObject>();
			// A fried roll being picked up has its bubbles hidden and its burn stopped; OnDragEnd
			// restarts both if the roll is dropped anywhere but the left plate.
			if (baseObj.flag == 1)
			{
				var bubble = go.transform.Find ("Bubble");
				bubble.gameObject.SetActive (false);
				go.GetComponent<FryFood> ().StopFryBad ();
			}
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_drag_corn, 1.0f);
		}

		public void OnDragEnd (SpriteDrag dragSprite)
		{
			var go = dragSprite.gameObject;
			var baseObj = go.GetComponent<BaseObject>();
			// The flag is still 1 here only if the drop did not land on the left plate, because
			// that trigger sets the flag to -1.
			if (baseObj.flag == 1)
			{
				var bubble = go.transform.Find ("Bubble");
				bubble.gameObject.SetActive (true);
				go.GetComponent<FryFood> ().DoFryBad ();
				AudioManager.Instance.PlayMusic(SoundConifgs.Sound_fry_food, 1, true, false, true);
			}
		}

		/// <summary>
		/// Burns a roll. It plays smoke and shows the dry3 image over two 2 s fades while dragging
		/// is disabled, then hides the roll and restores its raw images. After 2 s more it returns
		/// the roll to the right plate with flag 0, colliding with the pan again.
		/// </summary>
		void DoFryBad (GameObject go)
		{
			Debug.Log ("=====================DoFryBad=====");
			GuideManager.Instance.RemoveAllGuides ();
			BaseObject baseObj = go.GetComponent<BaseObject>();
			Transform transUp = go.transform.Find ("Up");
			Transform transBubble = go.transform.Find ("Bubble");
			var particle = null as GameObject;
			// The smoke child is created once per roll and named "particle" so later burns find
			// and reuse it.
			if (go.transform.Find ("particle")) 
			{
				particle = go.transform.Find ("particle").gameObject;
			} 
			else 
			{
				particle = GameObject.Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Smoke2")) as GameObject;
				particle.transform.SetParent(go.transform, false);
				particle.name = "particle";
			}
			particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
			particle.transform.localPosition = Vector3.zero;
			Sequence seq = DOTween.Sequence();
			seq.AppendCallback (() =>
				{
					Debug.Log ("=====================fry bad=====");
					transUp.GetComponent<DynamicAsset> ().url = AppConfigs.RootPath + "1springrolls/fry/dry3.png";
					transUp.GetComponent<SpriteRenderer> ().color = new Color (1, 1, 1, 0.5f);
					go.GetComponent<SpriteDrag> ().enabled = false;
					go.GetComponent<SpriteDrag> ().canDrag = false;
					go.transform.DOKill (false);
					go.transform.DOShakePosition (2, new Vector2 (0.05f, 0.05f), 5, 1, false, true).SetLoops (-1);
					particle.GetComponent<Particle2DSystem>().Play();
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_small_explosion, 1.0f);
				});
			seq.Append (transUp.GetComponent<SpriteRenderer> ().DOFade (1, 2));
			seq.Append (transUp.GetComponent<SpriteRenderer> ().DOFade (0, 2));
			seq.Join (go.GetComponent<SpriteRenderer> ().DOFade (0, 2));
			seq.AppendCallback (() =>
				{
					go.SetActive (false);
					go.GetComponent<DynamicAsset> ().url = AppConfigs.RootPath + "1springrolls/rolling/rolling4_0.png";
					transUp.GetComponent<DynamicAsset> ().url = AppConfigs.RootPath + "1springrolls/rolling/rolling4_1.png";
					go.GetComponent<SpriteRenderer>().color = Color.white;
					transUp.GetComponent<SpriteRenderer>().color = Color.white;
				});
			seq.AppendInterval (2);
			seq.AppendCallback (() =>
				{
					// Kills every tween with the id "bubble", not only this roll's bubble loop.
					DOTween.Kill("bubble", false);
					baseObj.flag = 0;
					transBubble.GetComponent<SpriteRenderer>().color = new Color (1, 1, 1, 0);
					Debug.Log("=====================set Default=====");
					go.transform.DOKill (false);
					// The y offset places the roll back on the right plate by its tag: tag 0 gives
					// 0.8, tag 1 gives 0.2, tag 2 gives -0.4.
					go.transform.position = m_plateRight.transform.position + new Vector3(0, 0.8f-0.6f*baseObj.tag);;
					go.GetComponent<SortLayerManager>().SetSortLayer ("Default");
					go.SetActive (true);
					go.GetComponent<CollisionSpriteTool> ().collidersContainer = m_pan.transform;
					go.GetComponent<CollisionSpriteTool>().updateContainer ();
					go.GetComponent<SpriteDrag> ().enabled = true;
					go.GetComponent<SpriteDrag> ().canDrag = true;
				});
		}

		void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
		{
			var go = dragSprite.gameObject;
			BaseObject baseObj = go.GetComponent<BaseObject>();
			int tag = baseObj.tag;
			if (baseObj.flag == 0)
			{
				// Marking the roll -1 first keeps further triggers from restarting the fry while
				// it animates.
				baseObj.flag = -1;
				var sortLayer = go.GetComponent<SortLayerManager> ();
				if (sortLayer)
				{
					sortLayer.SetSortLayer ("Make");
				}
				m_plateLeft.SetActive (true);
				Transform transUp = go.transform.Find ("Up");
				Transform transBubble = go.transform.Find ("Bubble");
				// The frying spot is spaced by tag around the oil: tag 0 sits 1 unit above it, tag
				// 1 on it, tag 2 1 unit below.
				Vector3 pos = new Vector3 (0, 1 - tag, 0) + m_panOil.transform.position;
				Sequence seq = DOTween.Sequence();
				seq.Append (go.transform.DOMove (pos, 0.5f, false));
				seq.AppendCallback (() =>
					{
						AudioManager.Instance.PlayMusic(SoundConifgs.Sound_fry_food, 1.0f, true, false, true);
						go.transform.DOShakePosition (2, new Vector2 (0.05f, 0.05f), 5, 1, false, true).SetLoops (-1);
						Sequence seqBubble = DOTween.Sequence ();
						seqBubble.AppendInterval (0.3f);
						seqBubble.AppendCallback (() =>
							{
								// Flipping the bubble's x scale every 0.3 s in an endless loop
								// makes the bubbles flicker. The loop's id "bubble" lets later
								// code kill it.
								transBubble.SetLocalScaleX (-1);
							});
						seqBubble.AppendInterval (0.3f);
						seqBubble.AppendCallback (() =>
							{
								transBubble.SetLocalScaleX (1);
							});
						seqBubble.SetLoops (-1);
						seqBubble.SetId ("bubble");
						transBubble.GetComponent<SpriteRenderer> ().DOFade (1, 0.5f);
					});
				seq.AppendInterval (1);
				seq.AppendCallback (() =>
					{
						transUp.GetComponent<DynamicAsset> ().url = AppConfigs.RootPath + "1springrolls/fry/dry1.png";
						transUp.GetComponent<SpriteRenderer> ().color = new Color (1, 1, 1, 0.5f);
					});
				// Each stage sets the overlay to a new image at half alpha and fades it to full
				// over 2 s, then copies it to the roll's base image. The roll goes from dry1 to
				// dry2.
				seq.Append (transUp.GetComponent<SpriteRenderer> ().DOFade (1, 2));
				seq.AppendCallback (()=>
					{
						go.GetComponent<DynamicAsset> ().url = AppConfigs.RootPath + "1springrolls/fry/dry1.png";
						transUp.GetComponent<DynamicAsset> ().url = AppConfigs.RootPath + "1springrolls/fry/dry2.png";
						transUp.GetComponent<SpriteRenderer> ().color = new Color (1, 1, 1, 0.5f);
					});
				seq.Append (transUp.GetComponent<SpriteRenderer> ().DOFade (1, 2));
				seq.AppendCallback (() =>
					{
						go.GetComponent<DynamicAsset> ().url = AppConfigs.RootPath + "1springrolls/fry/dry2.png";
						// From here the roll collides with the left plate instead of the pan, so
						// its next trigger is the drop that places it on the plate.
						go.GetComponent<CollisionSpriteTool> ().collidersContainer = m_plateLeft.transform;
						go.GetComponent<CollisionSpriteTool>().updateContainer ();
						GuideManager.Instance.ShowGuideMove (go.transform.position, m_plateLeft.transform.position, true, 0.0f);
						baseObj.flag = 1;
						dragSprite.enabled = true;
						dragSprite.canDrag = true;
						go.transform.DOKill (false);
						go.transform.position = pos;
						go.transform.DOShakePosition (2, new Vector2 (0.1f, 0.1f), 5, 1, false, true).SetLoops (-1);
						Debug.Log("=====================fry OK=====");
						// Starting FryFood.DoFryBad right away means a roll left in the pan can
						// still end up in this layer's DoFryBad and be reset.
						go.GetComponent<FryFood> ().DoFryBad ();
					});
			}
			else if (baseObj.flag == 1)
			{
				GuideManager.Instance.RemoveAllGuides ();
				baseObj.flag = -1;
				go.GetComponent<SortLayerManager>().SetSortLayer("Default");
				// Stacks plated rolls by count: the first goes to y -0.4, the second to 0.2 and
				// the third to 0.8 relative to the left plate.
				go.transform.position = m_plateLeft.transform.position + new Vector3(0, 0.8f - 0.6f * (2 - m_fryCount));
				go.transform.parent = m_plateLeft.transform;
				m_fryCount++;
				// Random.Range with ints returns 0 to 99, so 59 of 100 values play AuHa and the
				// rest play Vo_delicious.
				if (Random.Range (0, 100) > 40) 
				{
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.AuHa(), 1.0f);
				} 
				else 
				{
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_delicious, 1.0f);
				}
				DOTween.Kill ("bubble", false);
				if (m_fryCount == 3) 
				{
					m_plateRight.GetComponent<UIEffect>().disAppear(true);
					m_stove.GetComponent<UIEffect> ().disAppear (true);
					m_pan.GetComponent<UIEffect> ().disAppear (true);
					m_plateRight.GetComponent<UIEffect> ().disAppear (true);
					// Both tweens wait 1 s for the disappear effects. The scale tween's completion
					// moves the game on to the next step.
					m_plateLeft.transform.DOMove (Vector3.zero, 1).SetDelay (1);
					m_plateLeft.transform.DOScale (Vector3.one * 1.4f, 1).SetDelay (1).OnComplete (() =>
						{
							OnNextStep(1, -1);
						});
					AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_fry_food);
				}
			}
		}
	}
}
