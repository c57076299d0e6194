using UnityEngine;

namespace JALVETRO{
	/// <summary>
	/// General marker component. Agitator uses flag as its stirring state, 1 when working and 0
	/// when idle.
	/// </summary>
	public class BaseObject : MonoBehaviour {

		public int tag ;
		// 当前使用用途的tag
		public int flag ;

		public string type = string.Empty;
		// Use this for initialization
		void Start () {
	
		}
	
		// Update is called once per frame
		void Update () {
	
		}
	}
}
