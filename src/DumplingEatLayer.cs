/*
 * Runs the eating step: the player drags a spoon into a bowl of food pieces, and each scoop plays
 * an eating animation until four pieces are gone. Start sets each food sprite from the chosen
 * flavor, hooks the spoon's drag and hover callbacks, and keeps dragging off until the spoon's
 * show effect ends. Hovering over the bowl sets m_isInBowl, and releasing or hovering out calls
 * Check, which picks the nearest active food and hands it to DoEat. DoEat disables dragging during
 * its tween sequence and counts eats in m_eatCount. After four eats the eat-again and next buttons
 * appear, and ResetFood starts another round.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace JALVETRO
{
	public class DumplingEatLayer : BaseLayer
	{
		public List<GameObject> m_foods;
		public GameObject m_bowl;
		public GameObject m_spoon;
		public Collider2D m_spoonPhysicsCol;
		public GameObject m_spoonBound;
		public GameObject m_recipy;
		public GameObject m_tapEat;

		int m_eatCount;
		bool m_isInBowl;

		protected override void Start()
		{
			base.Start();
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_cant_wait_try, 1, 0.5f);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_claps);
			m_bowl.transform.SetParent(transform);
			foreach (var go in m_foods)
			{
				go.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dumpling/dumpling/3/" + (GameDatas.Instance.m_flavorIndex + 1) + ".png";
			}
			m_spoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
			m_spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
			m_spoon.GetComponent<CollisionSpriteTool>().m_onHoverCollisions = OnHoverCollisions;
			m_spoon.GetComponent<CollisionSpriteTool>().m_onHoverOutCollisions = OnHoverOutCollisions;
			m_spoon.GetComponent<SpriteDrag>().enabled = false;
			// Dragging is enabled only here, after the spoon's show effect ends, so the spoon
			// can't be moved while the recipe and tap hint are still hidden.
			m_spoon.GetComponent<UIEffect>().OnShowEnd += () => {
				m_recipy.SetActive(true);
				m_recipy.GetComponent<RecipeLayer>().UpdateRecipe(GameDatas.Instance.m_packageIndex);
				m_spoon.GetComponent<SpriteDrag>().enabled = true;
				m_tapEat.SetActive(true);
			};
		}

		void Update()
		{
		}

		/// <summary>
		/// Subscribes to game UI clicks here and unsubscribes in OnEnd, so the handler is attached
		/// only while the layer is running.
		/// </summary>
		protected override void OnStart()
		{
			if(m_gameUI)m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
			m_eatCount = 0;
		}

		protected override void OnEnd()
		{
			if(m_gameUI)m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
			m_tapEat.GetComponent<UIEffect>().Restart();
		}

		public void OnDragBegin(SpriteDrag dragSprite)
		{
			GameObject go = dragSprite.gameObject;
			SortLayerManager sortLayerManager = go.GetComponent<SortLayerManager>();
			if(sortLayerManager)sortLayerManager.SetSortLayer("Tool");
		}
		
		/// <summary>
		/// The spoon returns to its start if it is released outside the bowl, or inside it with no
		/// food close enough to scoop.
		/// </summary>
		public void OnDragEnd(SpriteDrag dragSprite)
		{
			GameObject go = dragSprite.gameObject;
			if (!m_isInBowl)
			{
				dragSprite.BackPosition();
			}
			else
			{
				if (!Check())
				{
					dragSprite.BackPosition();
				}
			}
		}
		
		/// <summary>
		/// While over the bowl the spoon collider is made solid, so it collides with the food
		/// bodies; outside the bowl it goes back to being a trigger.
		/// </summary>
		void OnHoverCollisions(Collider2D col, SpriteDrag dragSprite)
		{
			GameObject go = dragSprite.gameObject;
			SortLayerManager sortLayerManager = go.GetComponent<SortLayerManager>();
			if(sortLayerManager)sortLayerManager.SetSortLayer("Default");
			m_isInBowl = true;
			m_spoonPhysicsCol.isTrigger = false;
		}

		void OnHoverOutCollisions(Collider2D col, SpriteDrag dragSprite)
		{
			GameObject go = dragSprite.gameObject;
			SortLayerManager sortLayerManager = go.GetComponent<SortLayerManager>();
			if(sortLayerManager)sortLayerManager.SetSortLayer("Tool");
			m_isInBowl = false;
			m_spoonPhysicsCol.isTrigger = true;
			// Leaving the bowl also tries a scoop, so lifting the spoon out over a piece eats it
			// without a release.
			Check();
		}
		
		/// <summary>
		/// Finds the active food nearest the spoon's trigger point by squared x/y distance and eats
		/// it, returning whether one was taken. The bound test uses only the trigger point, so if
		/// that point is outside the spoon bound, no food is picked.
		/// </summary>
		bool Check()
		{
			Vector3 position = m_spoon.GetComponent<SpriteDrag>().triggerPos.transform.position;
			GameObject minFood = null;
			// A squared-distance threshold: a food offset by (0.6, 0.6) gives 0.72 and can be
			// picked, while (0.7, 0.7) gives 0.98 and cannot.
			float minDis = 0.9f;
			foreach (var go in m_foods)
			{
				if(!go.activeSelf)continue;
				if (m_spoonBound.GetComponent<BoxCollider2D>().bounds.Contains(position))
				{
					Vector3 deltaPoint = go.transform.position - position;
					float dis = Mathf.Pow(deltaPoint.x, 2) + Mathf.Pow(deltaPoint.y, 2);
					if (dis < minDis)
					{
						minFood = go;
						minDis = dis;
					}
				}
			}
			if (minFood != null)
			{
				DoEat(minFood);
				return true;
			}
			return false;
		}

		void DoEat(GameObject go)
		{
			// Parenting the food to the spoon makes it follow the spoon's tweens, and a Static
			// body stops physics from pulling it away.
			go.transform.SetParent(m_spoon.transform);
			m_spoon.GetComponent<SpriteDrag>().enabled = false;
			SortLayerManager sortLayerManager = m_spoon.GetComponent<SortLayerManager>();
			if(sortLayerManager)sortLayerManager.SetSortLayer("Tool");
			go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
			Vector3 triggerPos = m_spoon.GetComponent<SpriteDrag>().triggerPos.transform.position;
			Sequence seq = DOTween.Sequence();
			seq.Append(go.transform.DOMove(triggerPos, 0.5F));
			seq.AppendCallback(()=>{
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_spoon_icecream);
			});
			seq.Append(m_spoon.transform.DORotate(new Vector3(0, 0, -30), 0.5F));
			seq.AppendInterval(0.5F);
			seq.Append(m_spoon.transform.DOMove(new Vector3(0, 2), 0.5F));
			seq.AppendCallback(() => {
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_Eat_cream);
				// The tap hint slides off only on the first scoop, and only if it is still
				// showing.
				if (m_eatCount == 0 && m_tapEat.activeSelf)
				{
					m_tapEat.transform.DOLocalMoveX(-9, 1F).OnComplete(()=>{
						m_tapEat.SetActive(false);
					});
				}
				GameObject particle;
				// The particle object is created once as a named child and then found and reused
				// on later scoops.
				Transform tr = transform.Find("eat_particle");
				if (tr != null)
				{
					particle = tr.gameObject;
				}
				else
				{
					particle = Instantiate((Resources.Load(AppConfigs.RootPath + "Prefab/Bit")) as GameObject);
					particle.name = "eat_particle";
					particle.transform.SetParent(transform, false);
				}
				particle.transform.position = go.transform.position;
				particle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
				particle.GetComponent<Particle2DSystem>().Play();
			});
			seq.AppendInterval(0.3F);
			seq.AppendCallback(() => {
				// The eaten piece is hidden and put back under the bowl, so ResetFood can reuse
				// it.
				go.SetActive(false);
				go.transform.SetParent(m_bowl.transform);
			});
			seq.Append(m_spoon.transform.DORotate(Vector3.zero, 0.5F));
			seq.AppendCallback(() => {
				m_eatCount++;
				// The fourth eat ends the round with the buttons. On any other count dragging is
				// turned back on, because DoEat turned it off.
				if (m_eatCount == 4)
				{
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_burp, 1, 0.3f);
					m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain");
					m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next");
				}
				else
				{
					m_spoon.GetComponent<SpriteDrag>().enabled = true;
				}
			});
		}

		/// <summary>
		/// Puts every food piece back at the bowl as a dynamic body, so the pieces settle again
		/// under physics, and resets the count for four more eats.
		/// </summary>
		void ResetFood()
		{
			foreach (var go in m_foods)
			{
				go.gameObject.SetActive(true);
				go.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
				go.transform.position = m_bowl.transform.position;
				go.gameObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
			}
			m_spoon.GetComponent<SpriteDrag>().enabled = true;
			m_eatCount = 0;
		}

		#region OnGameUIClick

		protected override void OnGameUIClick(GameObject go)
		{
			string name = go.name;
			switch (name)
			{
				case "Btn_Next":
				{
					// Touch callbacks are cleared before the scene changes. The scene change waits
					// until the recipe has shown and then disappeared.
					TouchManager.Instance.onFirstTouchBegan = null;
					TouchManager.Instance.onFirstTouchEnded = null;
					m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain", false);
					m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back", false);
					m_recipy.GetComponent<UIEffect>().show();
					m_recipy.GetComponent<RecipeLayer>().onRecipyDisappear = () => {
						MySceneManager.Instance.ReplaceScene("ChooseScene");
					};
				}
				break;
				
				case "Btn_Back":
				{
					m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain", false);
					m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back", false);
					m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next");
					m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset");
					GoBack();
				}
				break;
				
				case "Btn_EatAgain":
				{
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
					m_gameUI.ShowButton("Btn_EatAgain", false);
					ResetFood();
				}
				break;
			}
		}
		#endregion
	}
}
