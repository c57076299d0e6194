/*
 * Switches a stirring tool between idle and working looks as a drag hovers it over colliders and
 * off them. Hover events from CollisionSpriteTool drive StartWork and StopWork. BaseObject.flag on
 * the same object records the state, 0 idle and 1 working, so repeated enter or exit events do
 * nothing. The electric type animates a separate stick object, while the normal type swaps its own
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALVETRO
{
	public class Agitator : MonoBehaviour
	{
		public AgitatorType m_type ;
		public string m_originalPath;
		public GameObject m_stick;
		public string m_stickPath = AppConfigs.RootPath + "tool/agitator/agitator2_";
		public int m_stickBegin = 3;
		public int m_stickEnd = 5;
		public string m_inContainerPath;
		public string m_sortingLayerName = "Default";
		public enum AgitatorType
		{
			eNormal,
			eElectric
		}

		// Use this for initialization
		void Start ()
		{
			CollisionSpriteTool collisinCpt = this.gameObject.GetComponent<CollisionSpriteTool> ();
			collisinCpt.m_onHoverCollisions += OnHoverCollision;
			collisinCpt.m_onHoverOutCollisions += OnHoverOutCollision;

			// When no original image is configured, a default idle frame is picked by agitator
			// type, and StopWork later restores this path.
			if (m_originalPath == string.Empty) {
				if(m_type == AgitatorType.eElectric){
					m_originalPath = AppConfigs.RootPath + "tool/agitator/agitator2_2.png";
				}else{
					m_originalPath = AppConfigs.RootPath + "tool/agitator/agitator1_1.png";
				}


			}
		}

		// Update is called once per frame
		void Update ()
		{

		}

		public void StopStickAnimation(){
			StopWork ();
			BaseObject baseObj = this.gameObject.GetComponent<BaseObject> ();
			baseObj.flag = 0;
		}

		public void OnHoverCollision(Collider2D col, SpriteDrag drag){
			BaseObject baseObj = this.gameObject.GetComponent<BaseObject> ();

			if(baseObj.flag == 0){
				StartWork ();
				baseObj.flag = 1;
			}
		}

		public void OnHoverOutCollision(Collider2D col, SpriteDrag drag){
			BaseObject baseObj = this.gameObject.GetComponent<BaseObject> ();
			if(baseObj.flag == 1){
				baseObj.flag = 0;
				StopWork ();
			}
		}

		private void StartWork(){
			if (m_type == AgitatorType.eElectric) {
				AnimationHelp help = m_stick.GetComponent<AnimationHelp> ();
				// With the defaults this lists agitator2_3.png, agitator2_4.png and
				// agitator2_5.png. The final true selects .png names, and whether the frames
				// repeat comes from the stick's own AnimationHelp m_loop.
				help.SetAnimationList (m_stickPath, m_stickBegin, m_stickEnd, true); 
				help.PlayAnimation ();
			} else {
				this.gameObject.GetComponent<DynamicAsset> ().url = m_inContainerPath; 
			}
		}

		public void StopWork(){
			Debug.LogError("============stop work===m_type="+ m_type);
			if (m_type == AgitatorType.eElectric) {
				Debug.LogError ("============stop work==");
				AnimationHelp help = m_stick.GetComponent<AnimationHelp> ();
				help.StopAnimation ();
				m_stick.GetComponent<DynamicAsset> ().url = m_originalPath; 
			} else {
				this.gameObject.GetComponent<DynamicAsset> ().url = m_originalPath; 
			}
			BaseObject baseObj = this.gameObject.GetComponent<BaseObject> ();
			baseObj.flag = 0;
		}
	}
}
