/*
 * Runs the cookie baking step. Start fills the pan with six raw cookies, keeps the pan from being
 * dragged, and hooks three callbacks on Oven2: door state, frame finished and bake finished. The
 * step runs in this order: the oven opens, the player drags the pan in, the door closes, the frame
 * runs, and then the bake starts. Baking swaps in the baked cookie art, lifts the pan out and
 * calls OnNextStep. m_baked is the only state that separates before baking from after it.
 */
using UnityEngine;
using DG.Tweening;
using JALVETRO;

namespace JALVETRO{
public class BakeCookieLayer :BaseLayer{
	public GameObject m_oven;
	public GameObject m_pan;
	public GameObject m_progress;
	private int m_flavorIndex;
	/// <summary>
	/// Set once baking finishes, so that the door opening at the end of the bake does not offer the
	/// pan drag again.
	/// </summary>
	private bool m_baked = false;

	protected override void Start ()
	{
		base.Start ();
		m_flavorIndex = GameDatas.Instance.m_flavorIndex;
		m_pan.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTriggerEvent;
		// Dragging stays off until OnDoorState reports the door open.
		m_pan.GetComponent<SpriteDrag>().enabled = false;

		for(int i=0;i<6;i++){
			// Lays out a 3x2 grid: i%3 picks x as -0.9, 0 or 0.9, and i/3 picks y as 0.4 or -0.25.
			// For example, i=4 gives (0, -0.25).
			Vector3 pos = new Vector3(-0.9f + 0.9f *(i%3),0.4f-0.65f * (i/3));
			m_pan.GetComponent<Container>().AddFood(AppConfigs.RootPath+"cookie/dough/bake/"+(m_flavorIndex+1)+"/cookie1.png",null,false,0,pos);
		}

		m_oven.GetComponent<UIEffect>().OnShowEnd+=()=>{
			GuideManager.Instance.ShowGuideTouch(m_oven.transform.position,true,0);
			m_oven.GetComponent<Oven2>().SetOvenTouchEnable(true);
		};

		m_oven.GetComponent<Oven2>().onDoorState=OnDoorState;
		m_oven.GetComponent<Oven2>().onFrameOK=OnStartBack;

		AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_bake_food_30minutes,0.5f,0,true);
	}

	void Update(){
	}

	protected override void  OnStart ()
	{
		base.OnStart ();
		m_preLoadPath.Add("tool/oven2/oven.png");
		m_preLoadPath.Add("tool/oven2/oven_door.png");
		m_preLoadPath.Add("tool/oven2/oven_btn_1.png");
		m_preLoadPath.Add("tool/oven2/oven_btn_2.png");
		m_preLoadPath.Add("tool/oven2/oven3.png");
		m_preLoadPath.Add("tool/oven2/oven_btn.png");

		m_preLoadPath.Add("cookie/dough/bake/"+(m_flavorIndex+1)+"/cookie1.png");
		m_preLoadPath.Add("cookie/dough/bake/"+(m_flavorIndex+1)+"/cookie2.png");
	}

	public void OnDragActionTriggerEvent(SpriteDrag go, CollisionSpriteTool tool){
		GuideManager.Instance.RemoveAllGuides();
		GuideManager.Instance.ShowGuideTouch(m_oven.transform.position,true,0);
		m_pan.GetComponent<SpriteDrag>().enabled = false;

		Sequence seq = DOTween.Sequence();
		// Slides the pan to 0.5 left of and 1 below the oven over 0.5 s. Only after that does it
		// move the pan to the "MakeBack" layer behind the oven and let the oven take touches
		// again, so the door can be closed.
		seq.Append(go.transform.DOMove(m_oven.transform.position + new Vector3(-0.5f,-1f,0),0.5f));
		seq.AppendCallback(()=>{
			m_pan.GetComponent<SortLayerManager>().SetSortLayer("MakeBack");
			m_oven.GetComponent<Oven2>().SetOvenTouchEnable(true);
		});
	}

	private void OnDoorState(bool open){
		Debug.Log("============oppen=="+open);
		// Closing the door clears guides and starts the oven frame, which leads to OnStartBack
		// through onFrameOK.
		if(!open){
			GuideManager.Instance.RemoveAllGuides();
			m_oven.GetComponent<Oven2>().ShowFrame(true);
		}else{
			if(!m_baked){
				GuideManager.Instance.ShowGuideMove(m_pan.transform.position,m_oven.transform.position,true,0);
				m_pan.GetComponent<SpriteDrag>().enabled = true;
			}
		}
	}

	private void OnStartBack(){
		m_progress.SetActive(true);
		m_progress.GetComponent<Progress>().Reset();
		m_progress.GetComponent<Progress>().type = Progress.ProgressType.Normal;
		m_progress.GetComponent<UIEffect>().show();
		// Shows the progress bar and asks it to go to 100, passing 10 as the second argument.
		m_progress.GetComponent<Progress>().UpdatePercent(100,10);

		m_oven.GetComponent<Oven2>().DoBake(12);
		// The bake-finished handler opens the door, hides the progress bar and marks the bake done
		// before the pan animation starts.
		m_oven.GetComponent<Oven2>().onBakeOK=()=>{
			m_oven.GetComponent<Oven2>().OpenDoor(true);
			m_progress.GetComponent<UIEffect>().disAppear(true);

			m_baked = true;

			Sequence seq = DOTween.Sequence();
			seq.AppendInterval(0.8f);
			seq.AppendCallback(()=>{
				m_pan.GetComponent<SortLayerManager>().SetSortLayer("Tool");
			});
			seq.Append(m_pan.transform.DOLocalJump(new Vector3(0,2,0),4,1,2));
			seq.Join(m_pan.transform.DOScale(new Vector3(1,1,1),2));
			// PrependInterval puts 2 s in front of everything else, so the layer change happens at
			// 2.8 s. The 2 s jump and scale then end at 4.8 s, and only then is OnNextStep called.
			seq.PrependInterval(2);
			seq.AppendCallback(()=>{
				OnNextStep(1,-1);
			});
		};

		// The baked cookies are added on the "MakeBack" layer, so they render behind the oven like
		// the pan does while inside.
		m_pan.GetComponent<Container>().m_sortingLayerName = "MakeBack";
		for(int i=0;i<6;i++){
			Vector3 pos = new Vector3(-0.9f + 0.9f *(i%3),0.4f-0.65f * (i/3));
			m_pan.GetComponent<Container>().AddFood(AppConfigs.RootPath+"cookie/dough/bake/"+(m_flavorIndex+1)+"/cookie2.png",null,true,7,pos);
		}
	}
}
}
