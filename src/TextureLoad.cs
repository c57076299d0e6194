/*
 * Keeps a counter that Add raises and Remove lowers by one, with no bounds.
 */
using UnityEngine;


namespace JALVETRO{
	public class TextureLoad:MonoBehaviour
	{
		private int m_count;
		void Start () {
		
		}

		void Update () {

		}

		public int count{
			get{return m_count;}
		}

		public void Add(){
			m_count++;
		}

		public void Remove(){
			m_count--;
		}
	}
}
