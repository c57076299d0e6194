/*
 * Drives a machine with a button and a wrapper sprite. A click disables the button and forwards to
 * onButtonClick. Reset puts the wrapper back at its starting position, scale and sorting order.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALVETRO
{
	public class WrapperMachine : MonoBehaviour
	{
		public GameObject m_button;
		public GameObject m_wrapper;

		public Material m_maskMat;
		public System.Action onButtonClick;
		Vector3 m_wrapperOrigPos;
		Vector3 m_wrapperOrigScale;

		bool m_machineEnable = true;
		/// <summary>
		/// Setting this also toggles the button's touch handling, so the button stays dead until it
		/// is set to true.
		/// </summary>
		public bool machineEnable
		{
			get
			{
				return m_machineEnable;
			}
			set
			{
				m_machineEnable = value;
				m_button.GetComponent<SpriteTouchEvent>().enabled = m_machineEnable;
			}
		}

		void Start()
		{
			m_wrapperOrigPos = m_wrapper.transform.localPosition;
			m_wrapperOrigScale = m_wrapper.transform.localScale;
			// Each machine gets its own copy of the mask material, so changes do not reach the
			// shared asset; OnDestroy destroys the copy.
			m_maskMat = Material.Instantiate(m_maskMat);
		}
		void Update()
		{

		}
		void OnDestroy()
		{
			Destroy(m_maskMat);
		}
		public void OnButtonClick()
		{
			machineEnable = false;
			if(onButtonClick != null)
				onButtonClick();
		}
		public void Reset()
		{
			m_wrapper.transform.localPosition = m_wrapperOrigPos;
			m_wrapper.transform.localScale = m_wrapperOrigScale;
			
			m_wrapper.GetComponent<SpriteRenderer>().sortingOrder = 2;
		}
	}
}
