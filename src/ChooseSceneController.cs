/*
 * Runs the dish menu. OnEnable queues images for preload and hides the choice buttons, and Start
 * shows them again. Start also resets per-dish selections and starts the theme music. If the
 * player has come back from a dish, Start also shows an interstitial ad and saves a completion
 * count. A coroutine shows the scroll view, pans the content across and back, and only then tags
 * each choice with its list index and attaches the click handler. OnClick saves that index as the
 * package index, turns off every choice, and loads the matching dish scene with its music.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;

namespace JALVETRO{
	public class ChooseSceneController : BasePageManager {
		public GameObject m_scrollView;	
		public GameObject m_content;
		public List<GameObject> m_chooseList;
		private GameObject m_particle;

		protected override void Start ()
		{	
			base.Start ();
			// m_moduleBack is set true in OnClick, so this runs only when the player returns here
			// after picking a dish.
			if(GameDatas.Instance.m_moduleBack){
                MyGlobalManager.Instance.ShowInterstitialAds();
            }
      
			// Setting -1 clears the flavour and straw picks from the previous dish, so the next
			// dish starts without a selection.
			GameDatas.Instance.m_flavorIndex=-1;
			GameDatas.Instance.m_strawIndex = -1;
			GameDatas.Instance.ClearCaptureDic();

            foreach(GameObject go in m_chooseList){
                go.SetActive(true);
            }
			StartCoroutine ("ShowScrollViewBg");
			AudioManager.Instance.PlayBgMusic(SoundConifgs.Bgm_home,true,true);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_choose_foods_yummy,1,0,true);

			ModuleManager.Instance.EnterModule("food1.0_select",false);

			// The win particle is created once, held at y=10, and moved to the clicked choice in
			// OnClick.
			m_particle = GameObject.Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Win")as GameObject) as GameObject;
			m_particle.transform.SetParent(m_gameLayer.transform,false);
			m_particle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
			m_particle.GetComponent<Particle2DSystem>().sortingOrder =1;
			m_particle.transform.position = new Vector3(0,10,0);

			if(GameDatas.Instance.m_moduleBack){
				// This runs in Start, before the coroutine reads the count after its 0.1 s wait,
				// so the rate check sees the updated value.
				UnlockManager.instance.SaveLvCompleteCount();
			}
		}


        protected override void OnEnable() {
            base.OnEnable();


			m_preLoadPath.Add("choose/dim_sum.png");
			m_preLoadPath.Add("choose/fortune_cookies.png");
			m_preLoadPath.Add("choose/fried_noodles.png");
			m_preLoadPath.Add("choose/noodle0.png");
			m_preLoadPath.Add("choose/noodle1.png");
			m_preLoadPath.Add("choose/noodle2.png");
			m_preLoadPath.Add("choose/noodle3.png");
			m_preLoadPath.Add("choose/spring_rolls.png");
			m_preLoadPath.Add("choose/sweet_dumplings.png");
			m_preLoadPath.Add("choose/tag_cookie.png");
			m_preLoadPath.Add("choose/tag_dimsum.png");
			m_preLoadPath.Add("choose/tag_dumpling.png");
			m_preLoadPath.Add("choose/tag_noodles.png");
			m_preLoadPath.Add("choose/tag_springroll.png");
			m_preLoadPath.Add("tool/agitator/agitator2_2.png");
			m_preLoadPath.Add("tool/agitator/agitator1_1.png");

            // j+2 adds agitator2_2 through agitator2_5.
            for (int j = 0;j<4;j++){
              m_preLoadPath.Add("tool/agitator/agitator2_"+(j+2)+".png");
            }

            // The choices are hidden here and turned back on in Start.
            foreach(GameObject go in m_chooseList){
                go.SetActive(false);
            }
        }
		

		IEnumerator ShowScrollViewBg(){
			yield return new WaitForSeconds(0.1f);
			m_scrollView.SetActive(true);

			RectTransform rectTrans = m_content.GetComponent<RectTransform>();
			Sequence seq = DOTween.Sequence();
			seq.PrependInterval(0.3f);

			var canvasSize = GameObject.Find("/Canvas").GetComponent<RectTransform>().sizeDelta;
			var m_contentSize = m_content.GetComponent<RectTransform>().sizeDelta;

			// Pans the content to canvas width minus content width over 4 s, then back to 0 in 0.3
			// s. For example, a 1024-wide canvas and 3000-wide content give x = -1976.
			seq.Append(rectTrans.DOLocalMoveX(canvasSize.x-m_contentSize.x,4));
			seq.Append(rectTrans.DOLocalMoveX(0,0.3f));
			// Clicks are wired only after the pan ends, so taps during the animation do nothing. t
			// numbers the choices 0, 1, 2... in list order, and these are the switch cases in
			// OnClick.
			seq.AppendCallback(()=>{
				int t = 0;

				foreach(GameObject go in m_chooseList){
			  		go.AddComponent<BaseObject>().tag = t++;
			  		PointerClickListener.Get(go).onClick+=OnClick;
			  	}
			});

			if(GameDatas.Instance.m_moduleBack){
				var lvCount = UnlockManager.instance.GetLvCompleteCount();
				// Shows the rate prompt on every even count above zero, such as 2 or 4, unless
				// rating has already been used.
				if(lvCount>0 && lvCount%2==0 && !UnlockManager.instance.GetRateused()){
					RateUsPopUp.CreateAlert();
				}
			}
		}


		void OnClick(GameObject go) {
			GameDatas.Instance.m_moduleBack = true;

			Sequence clickSeq = DOTween.Sequence();
			clickSeq.Append(go.transform.DOScale(1.2f,0.3f));			
			clickSeq.Append(go.transform.DOScale(1,0.5f));			

			BaseObject bo = go.GetComponent<BaseObject>();
			int tag = bo.tag;
			Debug.LogError("======="+tag);
			GameDatas.Instance.m_packageIndex = tag;

			// Every choice is disabled, so a second tap cannot start another scene change during
			// the 2 s transition.
			foreach(GameObject g in m_chooseList){
                PointerClickListener.Get(g).enabled = false;
            }

			m_particle.GetComponent<Particle2DSystem>().Play();
			m_particle.GetComponent<Particle2DSystem>().transform.position = go.transform.position + new Vector3(0,1,0);

			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_sparkle_pop_bonus,1,0,true);

			// Tags 0 to 4 each have their own voice line and scene. Any other tag loads nothing
			// but still gets music below.
			switch (tag) {
			case 0:
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_choose0,1,0.5f,true);
				MySceneManager.Instance.ReplaceScene ("SpringRollScene",2.0f,false);
				break;
			case 1:
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_choose1,1,0.5f,true);
				MySceneManager.Instance.ReplaceScene ("DimSumScene",2.0f,false);
				break;
			case 2:
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_choose2,1,0.5f,true);
				MySceneManager.Instance.ReplaceScene ("DumplingScene",2.0f,false);
				break;
			case 3:
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_choose3,0.5f,0,true);
				MySceneManager.Instance.ReplaceScene ("NoodleScene",2.0f,false);
				break;
			case 4:
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_choose4,0.5f,0,true);
				MySceneManager.Instance.ReplaceScene ("CookieScene",2.0f,false);
				break;		
			}
			if(tag%2==0){//0 2 4 对应bgm1
				AudioManager.Instance.PlayBgMusic(SoundConifgs.Bgm_make,true,true);
			}else{
				AudioManager.Instance.PlayBgMusic(SoundConifgs.Bgm_make2,true,true);
			}
			

		}
	}
}
