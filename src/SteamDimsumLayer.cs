/*
 * Runs the steaming step. It shows the TimeFrame dial with the fire loop playing, and once the
 * dial is wound, OnTimeFrameOK runs a timed sequence of about 14 s. After 2 s the first smoke
 * starts and the cover shakes. The second and third smoke start at 1 s intervals, and 10 s later
 * the music stops and the step advances.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
namespace JALVETRO
{
	public class SteamDimsumLayer : BaseLayer
	{
		public GameObject m_steamer;
		public GameObject m_steamerCover;
		public GameObject m_steve;

		public Particle2DSystem m_smoke0;
		public Particle2DSystem m_smoke1;
		public Particle2DSystem m_smoke2;

		public TimeFrame m_timeFrame;
		int[] m_flavorsIndex;
		protected override void Start()
		{
			base.Start();

			m_timeFrame.onFrameOK = OnTimeFrameOK;
			m_timeFrame.ShowFrame();
			AudioManager.Instance.PlayMusic(SoundConifgs.Sound_fire_loop, 1.0f, true, false, true);
		}
		protected override void OnStart()
		{
			base.OnStart();
			GuideManager.Instance.LoadTexute(AppConfigs.RootPath + "dimsum/3/line", null);
		}
		void Update()
		{

		}

		void OnTimeFrameOK()
		{
			Sequence seq = DOTween.Sequence();
			seq.AppendInterval(2.0f);
			seq.AppendCallback(() => {
				m_smoke0.gameObject.SetActive(true);
				m_steamerCover.transform.DOShakePosition(1.0f, 0.04f, 5, 90, false, true).SetLoops(-1);
			});
			seq.AppendInterval(1f);
			seq.AppendCallback(() => {
				m_smoke1.gameObject.SetActive(true);
			});
			seq.AppendInterval(1f);
			seq.AppendCallback(() => {
				m_smoke2.gameObject.SetActive(true);
			});
			seq.AppendInterval(10f);
			seq.AppendCallback(() => {
				AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_fire_loop);
				// The shake loops forever, so it must be killed before leaving the step.
				m_steamerCover.transform.DOKill();
				OnNextStep(1, -1);
			});
		}
	}
}
