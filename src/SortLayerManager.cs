using UnityEngine;

namespace JALVETRO
{
	/// <summary>
	/// Moves every renderer under this object to one sorting layer, or raises their orders
	/// together, so a sprite and its children keep drawing as one.
	/// </summary>
	public class SortLayerManager : MonoBehaviour
	{
		public string m_sortingLayerName = "Default";

		public void SetSortLayer(string layerName)
		{
			m_sortingLayerName = layerName;
			foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			{
				r.sortingLayerName = layerName;
			}
		}

		public void AddSortLayerIndex(int index)
		{
			foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			{
				r.sortingOrder += index;
			}
		}
	}
}
