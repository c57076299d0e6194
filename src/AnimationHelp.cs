/*
 * Plays a frame sequence on a sprite by setting the DynamicAsset url of each frame in turn from a
 * coroutine. The frame list is set from a path and an index range or from a string array.
 * PlayAnimation then restarts from frame 0 and StopAnimation halts it. Frames advance every
 * m_duration seconds, and the first frame appears only after one delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace JALVETRO{

public class AnimationHelp : MonoBehaviour {
	public enum ResourceType
	{
		Resources,
		StreamingAssets
	}

	public delegate void VoidDelegate();
	public ResourceType m_resourceType = ResourceType.StreamingAssets;
	
	public float m_duration = 0.3f;

	public string[] m_animationPath;
	
	
	public bool m_returnFirst;
	public bool m_loop;
	public VoidDelegate finishCallback ;
	public VoidDelegate loopFinishCallback ;
	

	private List<string> m_animationList = new List<string>();
	private Texture2D m_texuteOrig;
	
	private int m_count;

	private bool m_isStart;
	
	// Use this for initialization
	void Start () {
		if(m_animationPath !=null && m_animationPath.Length>0){
			SetAnimationList(m_animationPath);
		}
		if(this.gameObject.GetComponent<SpriteRenderer>().sprite){

			m_texuteOrig = this.gameObject.GetComponent<SpriteRenderer>().sprite.texture;
		}
		// updateImage skips its ticks until this is set, so frames never run before the original
		// texture is captured.
		m_isStart = true;
		
	}



	// Update is called once per frame
	void Update () {

	}
	
	void Awake()
	{
	}

		public void SetAnimationList(string path, int beginIndex, int endIndex, bool isPng = true){
			m_animationList.Clear ();
			// Counts up when begin is not above end and down otherwise: path a_ with 5 and 3 gives
			// a_5, a_4, a_3. When begin equals end, both loops run and that single frame is listed
			// twice.
			for (int i = beginIndex; i <= endIndex; i++) {
				m_animationList.Add (path + i + (isPng?".png":".jpg"));
			}
			for (int i = beginIndex; i >= endIndex; i--) {
				m_animationList.Add (path + i + (isPng?".png":".jpg"));
			}
		}

		public void SetAnimationList(string[] list){
			m_animationList.Clear ();
			for (int i = 0; i < list.Length; i++) {
				m_animationList.Add (list[i]);
			}
		}

	public void SetDatas(string[] list, ResourceType type = ResourceType.StreamingAssets,float dt = 0.3f, bool returnOrig = false, bool loop = false)
		{
			m_animationList.Clear ();
			for (int i = 0; i < list.Length; i++) {
				m_animationList.Add (list[i]);
			}
			m_resourceType = type;
			m_duration =  dt;
			m_returnFirst = returnOrig;
			m_loop = loop;
		}

	public void PlayAnimation( )
	{
		m_count = 0;
		// The coroutine is started by name so that StopAnimation can stop it with the same string.
		StartCoroutine ("updateImage");

	}
	
	public void StopAnimation () {
		StopCoroutine ("updateImage");
	}
	
	IEnumerator updateImage ()
	{
		while (true) {
			yield return new WaitForSeconds(m_duration);	
			if(m_isStart){

				// A non-looping run ends one delay after the last frame is shown. When looping,
				// loopFinishCallback fires and the count starts again at frame 0.
				if(m_count == (m_animationList.Count)){
					if(!m_loop){
						if(m_returnFirst){
							// Rebuilds a centred sprite from the texture saved in Start, at 100
							// pixels per unit.
							this.gameObject.GetComponent<SpriteRenderer> ().sprite = Sprite.Create (m_texuteOrig, new Rect (0, 0, m_texuteOrig.width, m_texuteOrig.height), Vector2.one * .5f, 100);
							
						}
						StopCoroutine("updateImage");
						if(finishCallback!=null){
							finishCallback();
						}
						yield break;
					}else{
						if(loopFinishCallback!=null){
							loopFinishCallback();
						}
						m_count = 0;
					}

				}

				this.gameObject.GetComponent<DynamicAsset>().url = m_animationList [m_count%m_animationList.Count];
				m_count ++;			
			}
            
		}
	}
}
}
