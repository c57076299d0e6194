using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace JALVETRO
{
	/// <summary>
	/// A bowl, pot, board, spoon or plate that holds food. Each food is a SpriteDynamic under
	/// foodRoot (inside foodMask), drawn on m_sortingLayerName above the container and above the food
	/// added before it. A front (the rim drawn over the food) stays above every food.
	/// </summary>
	public class Container : MonoBehaviour
	{
		public string m_sortingLayerName = "Default";

		[SerializeField]
		private GameObject m_foodMask;
		[SerializeField]
		private GameObject m_foodRoot;
		private List<SpriteRenderer> m_fronts = new List<SpriteRenderer>();

		public GameObject foodMask
		{
			get
			{
				Init();
				return m_foodMask;
			}
		}

		public GameObject foodRoot
		{
			get
			{
				Init();
				return m_foodRoot;
			}
		}

		/// <summary>
		/// Built on first use, so a container that is not active yet can already take food.
		/// </summary>
		private void Init()
		{
			if (m_foodMask == null)
			{
				m_foodMask = new GameObject("FoodMask");
				m_foodMask.transform.SetParent(transform, false);
			}
			if (m_foodRoot == null)
			{
				m_foodRoot = new GameObject("FoodRoot");
				m_foodRoot.transform.SetParent(m_foodMask.transform, false);
			}
		}

		/// <summary>
		/// Adds the picture at path at offset from the container's centre; with animate it fades in
		/// over duration.
		/// </summary>
		public GameObject AddFood(string path, Material mat = null, bool animate = true, float duration = 1, Vector2 offset = default(Vector2))
		{
			GameObject food = NewFood(mat, animate, duration, offset);
			food.GetComponent<DynamicAsset>().url = path;
			return food;
		}

		/// <summary>
		/// Adds a texture (a capture, at 100 pixels a unit) at the container's centre.
		/// </summary>
		public GameObject AddFood(Texture2D texture, Material mat, bool animate, float duration)
		{
			GameObject food = NewFood(mat, animate, duration, Vector2.zero);
			food.GetComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100);
			return food;
		}

		private GameObject NewFood(Material mat, bool animate, float duration, Vector2 offset)
		{
			Transform root = foodRoot.transform;
			GameObject food = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/SpriteDynamic")) as GameObject;
			food.transform.SetParent(root, false);
			food.transform.localPosition = offset;
			SpriteRenderer sprite = food.GetComponent<SpriteRenderer>();
			if (mat != null)
			{
				sprite.material = mat;
			}
			sprite.sortingLayerName = m_sortingLayerName;
			sprite.sortingOrder = BaseOrder() + root.childCount;
			foreach (SpriteRenderer front in m_fronts)
			{
				if (front != null && front.sortingOrder <= sprite.sortingOrder)
				{
					front.sortingOrder = sprite.sortingOrder + 1;
				}
			}
			if (animate)
			{
				Color color = sprite.color;
				color.a = 0;
				sprite.color = color;
				sprite.DOFade(1, duration);
			}
			return food;
		}

		private int BaseOrder()
		{
			SpriteRenderer sprite = GetComponent<SpriteRenderer>();
			return sprite != null ? sprite.sortingOrder : 0;
		}

		/// <summary>
		/// Adds a picture named name over the food, at offset from the container's centre.
		/// </summary>
		public void AddFront(string path, string name, Vector2 offset)
		{
			GameObject front = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/SpriteDynamic")) as GameObject;
			front.name = name;
			front.transform.SetParent(transform, false);
			front.transform.localPosition = offset;
			SpriteRenderer sprite = front.GetComponent<SpriteRenderer>();
			sprite.sortingLayerName = m_sortingLayerName;
			sprite.sortingOrder = BaseOrder() + foodRoot.transform.childCount + 1;
			m_fronts.Add(sprite);
			front.GetComponent<DynamicAsset>().url = path;
		}

		/// <summary>
		/// Empties the container: every food fades out over duration (or goes at once) and is
		/// destroyed.
		/// </summary>
		public void PourFood(bool animate, float duration)
		{
			List<GameObject> foods = new List<GameObject>();
			foreach (Transform food in foodRoot.transform)
			{
				foods.Add(food.gameObject);
			}
			foreach (GameObject food in foods)
			{
				Pour(food, animate, duration);
			}
		}

		/// <summary>
		/// Pours out only the food added last.
		/// </summary>
		public void PourFoodLastLayer(float duration)
		{
			Transform root = foodRoot.transform;
			if (root.childCount > 0)
			{
				Pour(root.GetChild(root.childCount - 1).gameObject, true, duration);
			}
		}

		private void Pour(GameObject food, bool animate, float duration)
		{
			if (animate)
			{
				SpriteRenderer sprite = food.GetComponent<SpriteRenderer>();
				sprite.DOKill();
				sprite.DOFade(0, duration).OnComplete(() =>
				{
					Destroy(food);
				});
			}
			else
			{
				RemoveFood(food);
			}
		}

		private void RemoveFood(GameObject food)
		{
			// Taken out of the root at once, so the root holds only the food that stays.
			food.transform.SetParent(null);
			Destroy(food);
		}

		/// <summary>
		/// Removes every food at once.
		/// </summary>
		public void ResetFood()
		{
			Transform root = foodRoot.transform;
			while (root.childCount > 0)
			{
				RemoveFood(root.GetChild(0).gameObject);
			}
		}

		/// <summary>
		/// Removes every food and puts the food root back, unmoved and unscaled, at the container's
		/// centre. The fronts stay.
		/// </summary>
		public void Reset()
		{
			ResetFood();
			Transform root = foodRoot.transform;
			root.DOKill();
			root.localPosition = Vector3.zero;
			root.localRotation = Quaternion.identity;
			root.localScale = Vector3.one;
		}

		/// <summary>
		/// Draws go (and its children) with the mask material, so only what lies inside the mask
		/// shows.
		/// </summary>
		public void AddSpritMask(GameObject go, Material mat)
		{
			foreach (SpriteRenderer sprite in go.GetComponentsInChildren<SpriteRenderer>(true))
			{
				sprite.material = mat;
			}
		}

		/// <summary>
		/// Draws every food with the mask material.
		/// </summary>
		public void AddSpritMaskAll(Material mat)
		{
			AddSpritMask(foodRoot, mat);
		}
	}
}
