/*
 * Sets up the home page: the home button flag is cleared before the base setup, then it shows an
 * interstitial ad, routes UI clicks to an empty handler, and starts the home voice and music. It
 * also pops the food graphic in from zero scale before revealing the home UI layer, enters the
 * home module and clears the module-back flag.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
namespace JALVETRO
{
	public class HomeSceneController : BasePageManager
	{
		public GameObject m_logo;
		public GameObject m_foods;
		
		protected override void Start ()
		{
			m_showHomeBtn = false;
			base.Start();

			MyGlobalManager.Instance.ShowInterstitialAds ();
			
			
			m_gameUI.GetComponent<GameUIManager>().onClick = OnUIButtonClick;

			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_home_them,1.0f,0f);

			m_foods.transform.localScale = Vector3.zero;

			Sequence seq = DOTween.Sequence ();

			// Two 0.5 s waits add up to 1 s. The foods then grow from the zero scale set above to
			// full size in 0.3 s with an overshoot. After another 1 s, about 2.3 s in, the home UI
			// layer appears.
			seq.AppendInterval (0.5f);
			seq.AppendInterval (0.5f);
			seq.Append (m_foods.transform.DOScale (Vector3.one , 0.3f).SetEase (Ease.OutBack));
			seq.AppendInterval (1f);
			seq.AppendCallback (() => {
				m_gameUI.GetComponent<GameUIManager>().ShowUILayer (GameUIManager.GameUIType.HomeUI);
				
				
			});

			ModuleManager.Instance.EnterModule ( "food1.0_home" , false );
			AudioManager.Instance.PlayBgMusic(SoundConifgs.Bgm_home, true,true);

			GameDatas.Instance.m_moduleBack = false;
			MyGlobalManager.Instance.SendEnterGame ();
		}
		
		private void OnUIButtonClick(GameObject go)
		{		
		}
	}
}
