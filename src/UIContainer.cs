/*
 * Sets the art of a UI container (back on this object, front on m_front) and of its food images
 * through DynamicAsset urls. It also keeps the drag food Image's starting alpha.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALVETRO {
	public class UIContainer : MonoBehaviour {
		public GameObject m_front;
		public GameObject m_food;
		public GameObject m_dragFood;

		private float m_dragItemAlpha = 1;

		/// <summary>
		/// Returns 1 until Start has copied the drag food Image's alpha.
		/// </summary>
		public float ItemAlpha{
			get{
				return m_dragItemAlpha;
			}
		}

		private void Start(){
			m_dragItemAlpha = m_dragFood.GetComponent<Image>().color.a;
		}

		private void Update(){
		}

		public void UpdateContainer(string back, string front){
			(transform).GetComponent<DynamicAsset> ().url = back;
			(m_front).GetComponent<DynamicAsset> ().url = front;
		}

		/// <summary>
		/// Both the resting food and its drag copy show the same image.
		/// </summary>
		public void UpdateFood(string foodPath){
			m_food.GetComponent<DynamicAsset> ().url = foodPath;
			m_dragFood.GetComponent<DynamicAsset> ().url = foodPath;
		}
	
	}
}
