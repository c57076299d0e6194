/*
 * Runs the kneading step. The dough image comes from the chosen flavor, and the dough takes
 * touches only after the board's show effect ends. Each press squashes the dough in a loop. Each
 * release stops the loop, advances the dough image, and on the fourth release moves to the next
 * step.
 */
using UnityEngine;
using DG.Tweening;

namespace JALVETRO
{
	public class KneadDoughLayer : BaseLayer
	{
		public GameObject m_board;
		public GameObject m_dough;
		int m_flavorIndex;
		int m_touchCount;
        
		protected override void Start()
		{
			base.Start();
			m_flavorIndex = GameDatas.Instance.m_flavorIndex;
			m_dough.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dumpling/dough/dough/" + (m_flavorIndex + 1).ToString() + ".png";
			m_dough.GetComponent<SpriteTouchEvent>().enabled = false;
			m_board.GetComponent<UIEffect>().OnShowEnd += () => {
				GuideManager.Instance.ShowGuideMove(m_dough.transform.position, m_dough.transform.position + new Vector3(0, 1));
				m_dough.GetComponent<SpriteTouchEvent>().enabled = true;
			};
			LoadAssetURL("dumpling/dough/cut/" + (m_flavorIndex + 1).ToString() + ".png");
			for (int i = 0; i < 4; ++i)
			{
				LoadAssetURL("dumpling/dough/cut/" + (m_flavorIndex + 1).ToString() + "_" + i + ".png");
			}
		}

		void Update()
		{
		}
        
		public void OnDouchTouchDown()
		{
			// Alternates squash and stretch forever, with loops set to -1. The "dough" id lets the
			// release handler kill this sequence.
			Sequence seq = DOTween.Sequence();
			seq.Append(m_dough.transform.DOScale(new Vector3(1, 0.9f, 1), 0.3f));
			seq.Append(m_dough.transform.DOScale(new Vector3(0.9f, 1, 1), 0.3f));
			seq.SetLoops(-1);
			seq.SetId("dough");
			// Random.Range(0, 100) returns 0 to 99, so values 51 to 99 pick the first sound, about
			// 49% of the time.
			AudioManager.Instance.PlaySoundEffect(Random.Range(0, 100) > 50 ? SoundConifgs.Sound_spring : SoundConifgs.Sound_spring2);
		}
		
		public void OnDouchTouchUp()
		{
			DOTween.Kill("dough", true);
			m_touchCount++;
			AudioManager.Instance.PlaySoundEffect(Random.Range(0, 100) > 50 ? SoundConifgs.Sound_spring : SoundConifgs.Sound_spring2);
			// The image follows the release count: flavor index 0 after the first release loads
			// bar/1/1.png.
			m_dough.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dumpling/dough/bar/" + (m_flavorIndex + 1) + "/" + m_touchCount + ".png";
			if (m_touchCount == 4)
			{
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_nice, 0.5f);
				m_dough.transform.DOScale(Vector3.one * 0.6f, 0.3f);
				m_dough.GetComponent<SpriteTouchEvent>().enabled = false;
				GuideManager.Instance.RemoveAllGuides();
				OnNextStep(1);
			}
			else
			{
				m_dough.transform.DOScale(Vector3.one, 0.3f);
			}
		}
	}
}
