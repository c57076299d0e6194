/*
 * Runs the cookie eating screen. Start loads the cookie image into the EatUnit painter, and one
 * second later it fills the recipe, allows bites and shows the tap hint. Each touch takes a bite
 * at the touch point and plays a reused crumb particle. When the eaten share first reaches 80, it
 * pops up one of four random notes and shows the Next and Eat Again buttons. Eat Again resets the
 * cookie and the threshold. Next clears the touch handlers and goes back to the choose scene once
 * the recipe closes. Touch and UI handlers are added in OnStart and removed in OnEnd.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using JALVETRO;

namespace JALVETRO{
public class CookieEatLayer :BaseLayer{
	public GameObject m_food;
	public List<GameObject> m_scripList;
	private GameObject m_scrip;
	public GameObject m_recipy;
	public GameObject m_tapEat;
	private int m_eatCount = 0;
	public Text m_text;
	/// <summary>
	/// Latches after the 80 threshold so the win sound, note and buttons fire once per round.
	/// </summary>
	private bool m_burp = false;


    private float m_scripScale = 1;
    /// <summary>
    /// True only after a note finishes growing, so a bite made during its 0.6 s grow does not
    /// shrink it.
    /// </summary>
    private bool m_scripShowed;
    private bool m_foodShow = false;

	protected override void Start ()
	{	
		base.Start ();
		AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_cant_wait_try,1,0.5f,true);
		AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_claps,1,0,true);

		string path = AppConfigs.RootPath+"cookie/cake/0.png";
		ResManager.Instance.LoadAsset(new ResManager.Asset(path,ResManager.AssetType.Sprite,ResManager.AssetPath.StreamingAssets,false),(asset)=>{
			// The painter gets its source texture before Init, and the same texture is given to
			// EatUnit as its checker texture.
			RenderTexturePainter texPainter=m_food.GetComponent<EatUnit>().m_painterList[0];
			texPainter.sourceTexture = asset.sprite.texture;
			texPainter.Init();
			m_food.GetComponent<EatUnit>().SetCheckerTexture(asset.sprite.texture);

		});

		// Keeps the first note's own scale, because that note is restored to it while the others
		// go back to 1.
		m_scripScale = m_scripList[0].transform.localScale.x;
		m_recipy.SetActive(true);
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(1);
        seq.AppendCallback(()=>{
            m_recipy.GetComponent<RecipeLayer>().UpdateRecipe(GameDatas.Instance.m_packageIndex);
            // Until this callback runs, OnFirtTouchBegin returns at once and touches are ignored.
            m_foodShow = true;
            m_tapEat.SetActive(true);
        });
        
	}

	void Update(){
	}

	protected override void  OnStart ()
	{
		ResManager.Instance.DisposeAll();

		m_preLoadPath.Add("cookie/tool/plate.png");

		if (m_gameUI) {
			m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
		}
		TouchManager.Instance.enabled = true;
		TouchManager.Instance.onFirstTouchBegan += OnFirtTouchBegin;
		m_eatCount = 0;
		m_eatCount = 0;
	}

	protected override void OnEnd(){
		if(m_gameUI){
			m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
		}
		TouchManager.Instance.onFirstTouchBegan -= OnFirtTouchBegin;
		// On leaving, the hint effect restarts and the eaten canvas is reset.
		m_tapEat.GetComponent<UIEffect>().Restart();
		m_food.gameObject.GetComponent<EatUnit>().RestCanvas();
	}

	private void ResetFood(){
		m_food.gameObject.SetActive(true);
		m_food.gameObject.GetComponent<EatUnit>().RestCanvas();
		m_eatCount = 0;
	}

    private static System.Action jj;

    private void OnFirtTouchBegin(TouchEventArgs args) {

        if(!m_foodShow){
            return;
        }
		// The same touch point sets both the bite position and the particle position.
		Vector3 pos = (Vector3)(args.touchedPos);

		Debug.Log("======DoEat====");
		AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_Eat_cream,1,0,true);



		// On the first bite, the tap hint slides to x=-9 over 1 s and then hides.
		if(m_eatCount==0 && m_tapEat.activeSelf){
			m_tapEat.transform.DOLocalMoveX(-9,1,false).OnComplete(()=>{
				m_tapEat.SetActive(false);
			});
		}

        if(m_scripShowed){
            m_scripShowed = false;
            m_scrip.transform.DOScaleX(0,0.6f);
        }


		float per = m_food.GetComponent<EatUnit>().DoEat(pos);

		GameObject gangParticle = null;
		// The particle is looked up by name under this layer and created only the first time, so
		// bites reuse one object.
		Transform particleTrans = transform.Find("eat_particle");
		if(particleTrans!=null){
			gangParticle = particleTrans.gameObject;
		}else{
			gangParticle = GameObject.Instantiate(Resources.Load(AppConfigs.RootPath+"Prefab/Bit")as GameObject)as GameObject;
			gangParticle.name = "eat_particle";
			gangParticle.transform.SetParent(this.transform,false);
		}
		
		gangParticle.transform.position = pos;
		gangParticle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
		gangParticle.GetComponent<Particle2DSystem>().Play();

		m_eatCount++;




		if(per>=80 && !m_burp){

			if(!m_burp){
				// The integer Random.Range leaves out its upper bound, so i is 0 to 3 and
				// m_scripList needs at least four entries.
				int i =Random.Range(0,4);
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_level_win,1,0,true);

				// Hides the earlier note if a different one is picked this round.
				if(m_scrip!=m_scripList[i] && m_scrip!=null){
					m_scrip.SetActive(false);
				}

				m_scrip = m_scripList[i];
				m_scrip.SetActive(true);

				if(i==0){
                    // The note starts at zero width and grows sideways to full size.
                    m_scrip.transform.localScale = new Vector3(0,m_scripScale,m_scripScale);
                    m_scrip.transform.DOScale(m_scripScale,0.6f).OnComplete(()=>{
                        m_scripShowed = true;
                    });
                    
                }else{
					m_scrip.transform.localScale = new Vector3(0,1,1);
                    m_scrip.transform.DOScale(new Vector3(1,1,1),0.6f).OnComplete(()=>{
                        m_scripShowed = true;
                    });;
				}
                
			}

			m_burp = true;
			m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next",true);
			m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain",true);
		}
	}

	protected override void OnGameUIClick(GameObject go){
		string name = go.name;
		if(name == "Btn_Next") {
			// Assigning null drops every subscriber to these touch events, not only this layer's.
			TouchManager.Instance.onFirstTouchBegan = null;
			TouchManager.Instance.onFirstTouchEnded = null;

			m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain",false);
			m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back",false);
			m_recipy.GetComponent<UIEffect>().show();
			// The scene change waits until the recipe has disappeared.
			m_recipy.GetComponent<RecipeLayer>().onRecipyDisappear = ()=>{
				MySceneManager.Instance.ReplaceScene ("ChooseScene",0,false);
			};
		} else if(name == "Btn_Back") {
			m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain",false);
			m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back",false);
			m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next",true);
			m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset",true);
			GoBack();
		} else if(name == "Btn_EatAgain") {
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button,1,0,true);
			m_gameUI.ShowButton("Btn_EatAgain",false);
			// Resets the cookie and clears the latch so the 80 threshold can fire again. m_scrip
			// is already set at this point, because the button only appears after a note has been
			// shown.
			ResetFood();
			m_eatCount = 0;
			m_burp = false;

            m_scripShowed = false;
            m_scrip.transform.DOScaleX(0,0.2f);
		}
	}
}
}
