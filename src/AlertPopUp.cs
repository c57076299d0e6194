/*
 * A message popup placed under a scene's Canvas: CreateAlert instantiates it, Show fills its text,
 * and its close button dismisses it once through the view effect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace JALVETRO{
public class AlertPopUp : SoundView
{
	public Text txtInfo;
	private ViewEffect m_viewEffect;
	// Use this for initialization
	void Start ()
	{
			EventTriggerListener.Get(transform.Find("Content/ButtonClose").gameObject).OnDown += (GameObject go, PointerEventData eventData)=>{
				OnClickClose();
			};
			m_viewEffect = this.GetComponent<ViewEffect>();
			m_viewEffect.delayShow(0.1f);
	}

		public void Show(string info){
			txtInfo.text = info;
		}

		public void OnClickClose(){
			// Disabling the component turns later close presses into no-ops, so onClose runs only
			// once.
			if(this.enabled){
				onClose ();
				this.enabled = false;
				m_viewEffect.delayDisAppear (0);
			}

		}

		public static AlertPopUp CreateAlert(){
			RectTransform prefab = (RectTransform)Resources.Load<RectTransform> ("AlertPopUp");
			if (prefab) {
				int count = SceneManager.sceneCount;
				// Searches the scene at the last index first, then falls back to any object named
				// Canvas.
				Scene sc = SceneManager.GetSceneAt (count - 1);
				GameObject go = null;
				foreach (var item in sc.GetRootGameObjects()) {
					if (item.name == "Canvas") {
						go = item;
						break;
					}
				}
				if (go == null) {
					go = GameObject.Find ("Canvas");
				}
				RectTransform obj = (RectTransform)GameObject.Instantiate (prefab);
				obj.SetParent (go.transform);
				obj.localScale = Vector3.one;
				obj.localPosition = Vector3.zero;
				return obj.GetComponent<AlertPopUp> ();
			}
			// Returns null when the prefab is missing from Resources.
			return null;
		}
}
}
