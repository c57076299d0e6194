/*
 * Runs a freezing step: it loads a mold image picked by the shape index, fills the mold with water
 * layer images, and reacts to the freezer's door and freeze-state callbacks by moving guides, the
 * progress bar and the mold. Closing the door enables the switch. FreezeStart swaps water for ice
 * and starts the bar. FreezeOk opens a short window to press the switch again. FreezeStop ends the
 * step. FreezeBad hides everything, and the freezer's disappear-end handler refills the mold and
 * resets the freezer so the player can retry.
 */
using UnityEngine;
using DG.Tweening;
using JALVETRO;

namespace JALVETRO
{
	public class FreezeWaterLayer : BaseLayer {

		public GameObject m_freezer;
		public GameObject m_model;
		public GameObject m_progress;

		int m_flavorIndex;
		int m_modelIndex;

		/// <summary>
		/// Number of water and ice layer images, which is 4 by default and 5 for shape index 5.
		/// Paths are 1-based, so index 0 loads "tool/module/mold/1.png" and water1 to water4.
		/// </summary>
		int waterTotal = 4;
		// Use this for initialization
		protected override void Start () {
			base.Start ();
			m_modelIndex = GameDatas.Instance.m_shapeIndex;
			m_model.GetComponent<DynamicAsset> ().url = "tool/module/mold/" + (m_modelIndex + 1) + ".png";
			if (m_modelIndex == 5) {
				waterTotal = 5;
			}
			for (int i = 0; i < waterTotal; i++) {
				m_model.GetComponent<Container> ().AddFood ("tool/module/" + (m_modelIndex + 1) + "/water" + (i + 1) + ".png");
			}

			Freezer freezer = m_freezer.GetComponent<Freezer> ();
			freezer.OpenDoor(true);
			// The freezer raises this only from its animated OpenDoor. Closing the door points the
			// guide at the switch and unlocks it, and opening does nothing here.
			freezer.onDoorState = delegate(bool open) {
				if(open) {
				}
				else
				{
					GuideManager.Instance.RemoveAllGuides();
					GuideManager.Instance.ShowGuideTouch(freezer.m_switch.transform.position,true,0);
					freezer.SetSwitchEnable (true);
				}	
			};



			m_freezer.GetComponent<UIEffect> ().OnShowEnd += delegate() {
				GuideManager.Instance.ShowGuideTouch(m_freezer.transform.position+new Vector3(0,2,0),true,0);
			};

			// Retry path after FreezeBad: the mold is refilled with water and the freezer is
			// reset. The door is opened without animation, so no onDoorState fires, and door touch
			// is enabled again before both objects are shown.
			m_freezer.GetComponent<UIEffect> ().OnDisAppearEnd += delegate() {
				Container container = m_model.GetComponent<Container> ();
				container.Reset ();
				for (int i = 0; i < waterTotal; i++) {
					m_model.GetComponent<Container> ().AddFood ("tool/module/" + (m_modelIndex + 1) + "/water" + (i + 1) + ".png");
				}
				m_freezer.GetComponent<Freezer> ().Reset ();
				m_freezer.GetComponent<Freezer> ().OpenDoor (true,false);
				m_freezer.GetComponent<Freezer> ().SetDoorEnable ();
				

				m_freezer.GetComponent<UIEffect> ().show ();
				m_model.GetComponent<UIEffect> ().show ();
			};


			m_progress.GetComponent<UIEffect> ().OnDisAppearEnd += delegate() {
				m_progress.GetComponent<Progress>().Reset();
			};

			freezer.onFreezeState = delegate(Freezer.FreezeState state) {
				if(state == Freezer.FreezeState.FreezeStart) {
					GuideManager.Instance.RemoveAllGuides();
					m_progress.SetActive (true);
					m_progress.GetComponent<UIEffect> ().show ();
					Progress progressComp = m_progress.GetComponent<Progress>();
					// Moves the bar to 70 over m_freezeDuration (7 s by default), the same time as
					// the glass fade in DoFreeze. FreezeOk then runs it to 100 over OK plus Bad
					// time (9 s by default).
					progressComp.UpdatePercent (70, freezer.m_freezeDuration);

					Container container = m_model.GetComponent<Container> ();
					container.PourFood (true, 5);

					// One ice image is added for each water layer, using the same 1-based
					// numbering.
					for (int i = 0; i < waterTotal; i++) {
						m_model.GetComponent<Container> ().AddFood ("tool/module/" + (m_modelIndex + 1) + "/ice" + (i + 1) + ".png",null,true,4f);
					}
				}
				else if(state == Freezer.FreezeState.FreezeOk) {
					Progress progressComp = m_progress.GetComponent<Progress>();
					progressComp.UpdatePercent (100, freezer.m_freezeBadDuration + freezer.m_freezeOKDuration);
					freezer.DoFreezeBad ();

					GuideManager.Instance.RemoveAllGuides();
					GuideManager.Instance.ShowGuideTouch(freezer.m_switch.transform.position,true,0);
					freezer.SetSwitchEnable (true);

					// The switch stays usable only for m_freezeOKDuration (4 s by default).
					// Pressing later is impossible, so DoFreezeBad's timer reaches FreezeBad.
					Sequence seq3 = DOTween.Sequence ();
					seq3.PrependInterval (freezer.m_freezeOKDuration);
					seq3.AppendCallback (delegate {
						freezer.SetSwitchEnable (false);
						GuideManager.Instance.RemoveAllGuides();
						});
				}
				else if(state == Freezer.FreezeState.FreezeStop) {
					Debug.Log ("=============FreezeStop======");
					GuideManager.Instance.RemoveAllGuides();
					AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_well_done,1,0);
					Progress progressComp = m_progress.GetComponent<Progress>();
					progressComp.StopUpdate ();
					freezer.StopFreeze ();

					// Timeline: wait 0.5 s, hide the bar and open the door with animation, wait 1
					// s, then move the mold to (0,-3.2) while scaling it to 1 over 0.5 s, then go
					// to the next step.
					Sequence seq1 = DOTween.Sequence ();
					seq1.PrependInterval (0.5f);
					seq1.AppendCallback (delegate {
						m_progress.GetComponent<UIEffect> ().disAppear (true);
						m_freezer.GetComponent<Freezer> ().OpenDoor (true,true);
					});
					seq1.AppendInterval (1f);
					seq1.Append(m_model.transform.DOLocalMove (new Vector3 (0f, -3.2f, 0f), 0.5f));
					seq1.Join (m_model.transform.DOScale (new Vector3 (1f, 1f, 1f), 0.5f));
					
					seq1.AppendCallback (delegate {
						m_progress.GetComponent<UIEffect> ().disAppear (true);
						OnNextStep (0.5f);	
					});
				}
				else if(state == Freezer.FreezeState.FreezeBad) {
					// Each disappear-end handler registered above then resets its own part.
					m_freezer.GetComponent<UIEffect> ().disAppear (true);
					m_model.GetComponent<UIEffect> ().disAppear (true);
					m_progress.GetComponent<UIEffect> ().disAppear (true);

				}
				
			};

		}
		
		// Update is called once per frame
		void Update () {

		}
	}
}
