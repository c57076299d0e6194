/*
 * Drives a UI progress bar by moving m_bar away from its starting local position by a share of its
 * RectTransform width, in one of three modes chosen by m_type. Normal mode runs a coroutine that
 * raises the percent one step per tick and tweens the bar. BadTime and Manual modes take a target
 * percent and a duration and tween there through UpdateBadPercent, adding an "ok" marker the first
 * time m_okPercent is reached. UpdateManualPercent instead places the bar directly and adds a star
 * under m_check for each section threshold passed. Reset runs from Awake after the start position
 * is captured and clears both callbacks, so callers must assign callbacks after any Reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALVETRO 
{
	public class Progress : MonoBehaviour 
	{
		public GameObject m_bar;
		/// <summary>
		/// Set once the ok marker sequence has been queued, so later BadTime or Manual updates only
		/// tween the bar; Reset clears it.
		/// </summary>
		private  bool m_ok;
		public  GameObject m_check;
		public  GameObject m_checkOriginal;
		[SerializeField] protected ProgressType m_type;
		/// <summary>
		/// Setting Normal shows the placeholder stars built by Reset; other values leave them as
		/// they are.
		/// </summary>
		public ProgressType type
		{ 
			get{ return m_type;}
			set{
				m_type = value;
				if(m_type == ProgressType.Normal){
					 checkOriginal.ForEach(
						delegate(GameObject obj) {  
							obj.SetActive(true);
						}
					);
				}
			}
		}
		[SerializeField] public Texture2D m_checkOriginalTexture;
		public Texture2D m_checkTexture;
		/// <summary>
		/// Thresholds are checked in array order through m_curSection, so they must rise; with the
		/// defaults, each of 25, 50 and 75 adds one star.
		/// </summary>
		public int[] 	m_sectionPercent = new int[] { 25, 50, 75 };
		public VoidDelegateInt onProgressSectionCallback;
		public VoidDelegate onProgressFinishCallback;
		private int 	m_percent;  
		/// <summary>
		/// Index of the next threshold not yet reached, which is also the number of stars placed so
		/// far.
		/// </summary>
		private int 	m_curSection;  
		private Vector3 m_defautPos;
		private List<GameObject> checkOriginal = new List<GameObject>(); 

		private int		m_delt = 1;
		/// <summary>
		/// Percent at which UpdateBadPercent splits its tween and shows the ok marker.
		/// </summary>
		public int 		m_okPercent;
		public Texture2D m_okTexture;


		/// <summary>
		/// Seconds per step in Normal mode, or the length of the whole tween in the other modes;
		/// zero makes UpdateBadPercent snap the bar.
		/// </summary>
		private float m_duration = .1f;     

		void Start () 
		{  	
			if(m_type == ProgressType.Normal || m_type == ProgressType.Manual){
				checkOriginal.ForEach(
						delegate(GameObject obj) {  
							obj.SetActive(true);
						}
					);
			}
		}
	
		void Update () {

		} 		
	
		void Awake () 
		{
			// Must be captured before Reset, which moves the bar back here; every bar position is
			// this point plus an offset.
			m_defautPos = m_bar.transform.localPosition;			
			Reset();		
		} 

		/// <summary>
		/// The tween lasts m_duration minus 0.02 seconds, so it ends before the next tick; e.g. dt
		/// 5 gives m_duration 0.05, 100 ticks of 1%, each tween 0.03 seconds.
		/// </summary>
		IEnumerator UpdatePercent()
		{		 
			while(true){
				m_percent += m_delt;
				// Offset is width times percent over 100; a width of 400 at 30% puts the bar 120
				// units right of its start.
				Vector3 pos = new Vector3(1f * m_bar.GetComponent<RectTransform>().rect.width * m_percent / 100, 0);
				pos += m_defautPos;
				Sequence seq = DOTween.Sequence();
				seq.Append(m_bar.transform.DOLocalMove(pos, m_duration - 0.02f));
				if(m_curSection < m_sectionPercent.Length){
					seq.AppendCallback(delegate() {
						// Runs after the tween ends, before the next tick changes m_percent; with
						// a step of 1 it matches only when m_percent equals the threshold.
						if(m_sectionPercent[m_curSection] >= m_percent && m_sectionPercent[m_curSection] < (m_percent + m_delt)){
							m_curSection++;
							AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_magic_effect);
							GameObject go = new GameObject("star" + m_curSection);
							go.AddComponent<Image>();
							Image image = go.GetComponent<Image>();
							if(m_checkTexture){
								image.sprite = Sprite.Create(m_checkTexture,new Rect(0,0,m_checkTexture.width,m_checkTexture.height),Vector2.one*0.5f);
								image.GetComponent<RectTransform>().sizeDelta = new Vector2(m_checkTexture.width,m_checkTexture.height);
							}
							go.transform.SetParent(m_check.transform, false);
							// Star x is measured from the centre: width times (threshold/100 minus
							// 0.5), so 25% of a 400-wide bar gives -100.
							Vector3 v = new Vector3(m_bar.GetComponent<RectTransform>().rect.width *(-0.5f + m_sectionPercent[m_curSection-1] * 0.01f),0);
							go.transform.localPosition = v;
							if(onProgressSectionCallback != null) onProgressSectionCallback(m_curSection);
						}
					});
				}
				if(m_percent >= 100) { 
					StopCoroutine("UpdatePercent");
					if(onProgressFinishCallback != null) onProgressFinishCallback();
				}
				yield return new WaitForSeconds(m_duration); 
			}
		}

		/// <summary>
		/// Values above 100 become 100 unless the bar is already at 100, in which case the call
		/// does nothing; a call at exactly 100 fires the finish callback before the bar moves.
		/// </summary>
		public void UpdateManualPercent(float percent)
		{
			Debug.Log("=========="+"UpdateManualPercent"+"==========="+percent);
			if(percent >100){
				if(m_percent >= 100){
					return;
				}else{
					percent = 100;
				}
			}
			if(percent == 100){
				if(onProgressFinishCallback != null) onProgressFinishCallback();
			}
			Debug.Log("=========="+"percent"+"===="+percent);
			Vector3 pos = new Vector3(m_bar.GetComponent<RectTransform>().rect.width * percent / 100, 0);
			pos += m_defautPos;
			// The fraction is truncated, so 59.9 counts as 59 for the section checks.
			m_percent = (int)percent;
			m_bar.transform.localPosition = pos;
			if(m_curSection < m_sectionPercent.Length){
				// Every section reached is marked; jumping from 10 to 60 marks the stars for 25 and 50.
				while(m_curSection < m_sectionPercent.Length && m_sectionPercent[m_curSection] <= m_percent){
					m_curSection++;
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_magic_effect);
					GameObject go = new GameObject("star" + m_curSection);
					go.AddComponent<Image>();
					Image image = go.GetComponent<Image>();
					if(m_checkTexture){
						image.sprite = Sprite.Create(m_checkTexture,new Rect(0,0,m_checkTexture.width,m_checkTexture.height),Vector2.one*0.5f);
						image.GetComponent<RectTransform>().sizeDelta = new Vector2(m_checkTexture.width,m_checkTexture.height);
					}
					go.transform.SetParent(m_check.transform, false);
					Vector3 v = new Vector3(m_bar.GetComponent<RectTransform>().rect.width *(-0.5f + m_sectionPercent[m_curSection-1] * 0.01f),0);
					go.transform.localPosition = v;
					if(onProgressSectionCallback != null) onProgressSectionCallback(m_curSection);
				}
			}else if( m_curSection > m_sectionPercent.Length){
				if(onProgressFinishCallback != null) onProgressFinishCallback();
			}
		}

		/// <summary>
		/// Chooses one of three paths: zero duration snaps the bar, a target below m_okPercent
		/// tweens linearly, and the first target at or above it runs a two-leg sequence split at
		/// the ok point.
		/// </summary>
		void UpdateBadPercent()
		{
			Debug.Log("========="+"UpdateBadPercent"+"========"+m_bar.GetComponent<RectTransform>().rect.width);
			Vector3 pos = new Vector3(m_bar.GetComponent<RectTransform>().rect.width * m_percent / 100, 0);
			Debug.Log("=========="+"pos "+"======="+pos);
			pos += m_defautPos;
			Debug.Log("=========="+"pos "+"======="+pos);
			if(m_duration == 0){
				m_bar.transform.localPosition = pos;
			}else if(m_percent < m_okPercent){
				m_bar.transform.DOLocalMove(pos, m_duration).SetEase(Ease.Linear).SetId("barmove0");
			}else{
				
				Sequence seq = DOTween.Sequence();
				if(!m_ok){
					m_ok = true;
					// The duration is split in proportion to percent: m_duration 2, m_okPercent 60
					// and m_percent 80 give 1.5 seconds to the ok point and 2*20/80 = 0.5 seconds
					// after it.
					float okDuration = m_duration * (1f*m_okPercent/m_percent);
					Vector3 posOk = new Vector3(m_bar.GetComponent<RectTransform>().rect.width * m_okPercent / 100, 0);
					posOk += m_defautPos;
					seq.SetId("seqbarmove");
					Debug.Log("=========="+"posOK "+"======="+posOk);
					Debug.Log("=========="+"okDuration "+"======="+okDuration);
					Debug.Log("=========="+"m_duration "+"======="+m_duration);
					seq.Append(m_bar.transform.DOLocalMove(posOk,okDuration).SetEase(Ease.Linear).SetId("barmove2"));
					seq.AppendCallback(delegate() {
						Texture2D okTexture = m_okTexture;
						if(okTexture){
							GameObject okGo = new GameObject("ok");
							okGo.AddComponent<Image>();
							Image image = okGo.GetComponent<Image>();
							image.sprite = Sprite.Create(okTexture,new Rect(0,0,okTexture.width,okTexture.height),Vector2.one*0.5f);
							image.GetComponent<RectTransform>().sizeDelta = new Vector2(okTexture.width,okTexture.height);
							okGo.transform.SetParent(m_check.transform, false);
							// Runs after the first leg, so the marker appears at the ok point,
							// then grows to 1.2 scale and settles back to 1.
							okGo.transform.position = m_bar.transform.position;
							Sequence seq1 = DOTween.Sequence();
							seq1.Append(okGo.transform.DOScale(new Vector3(1.2f, 1.2f,1.2f),0.2f));
							seq1.Append(okGo.transform.DOScale(new Vector3(1, 1,1),0.1f));
							
						}
					});					
					// When the target equals the ok point there is no second leg.
					if(m_percent != m_okPercent)					
						seq.Append(m_bar.transform.DOLocalMove(pos,m_duration*(m_percent - m_okPercent)/m_percent).SetEase(Ease.Linear).SetId("barmove3"));
				}else{
					Debug.Log("=========="+"m_duration "+"======="+m_duration);
					m_bar.transform.DOLocalMove(pos, m_duration).SetEase(Ease.Linear).SetId("barmove1");
				}
			}
		}

		/// <summary>
		/// Normal ignores percent and plays 0 to 100 over dt seconds; BadTime and Manual both store
		/// percent and dt and tween through UpdateBadPercent.
		/// </summary>
		public void UpdatePercent(int percent, float dt=0)
		{
			Debug.Log("========="+"m_type"+"========"+m_type);
			if(m_type == ProgressType.Normal){
				m_delt = 1;
				// With m_delt 1 this is dt divided by 100; dt 5 gives 0.05 seconds per step.
				m_duration = (1f*dt)/(100/m_delt);
				StartCoroutine("UpdatePercent");
			}else if(m_type == ProgressType.BadTime){				
				m_percent = percent;
				m_duration = dt;
				UpdateBadPercent();
			}else if(m_type == ProgressType.Manual){				
				m_percent = percent;
				m_duration = dt;
				UpdateBadPercent();
			}
	
	
		}
		
		/// <summary>
		/// Pauses by the ids given in UpdateBadPercent as well as every tween on the bar transform.
		/// </summary>
		public void StopUpdate()
		{
			Debug.Log("========="+"StopUpdate"+"========");
			if(m_type == ProgressType.Normal){
				StopCoroutine("UpdatePercent");
			}else if(m_type == ProgressType.BadTime || m_type == ProgressType.Manual){
				m_bar.transform.DOPause();
				DOTween.Pause("seqbarmove");
				DOTween.Pause("barmove0");
				DOTween.Pause("barmove1");
				DOTween.Pause("barmove2");	
				DOTween.Pause("barmove3");
			}
		}

		public void Reset()
		{
			Debug.LogWarning("========="+"Reset"+"========"+m_defautPos);
			m_bar.transform.localPosition = m_defautPos;
			foreach(Transform trans in  m_check.transform){
				// Destroy takes effect at the end of the frame, so the children stay in place
				// while this loop walks them.
				Destroy(trans.gameObject);
			}
			onProgressSectionCallback = null;
			onProgressFinishCallback = null;
			m_percent = 0;
			m_curSection = 0;
			m_ok = false;
			if(m_type == ProgressType.Manual || m_type == ProgressType.Normal){
				// The placeholders are built only once, because checkOriginal survives Reset; they
				// sit under m_checkOriginal, so the loop above does not remove them.
				if(m_checkOriginalTexture && checkOriginal.Count == 0){
					for(int i = 0; i<m_sectionPercent.Length; i++){
						GameObject go = new GameObject("star_origin"+i);
						go.AddComponent<Image>();
						Image image = go.GetComponent<Image>();
						image.sprite = Sprite.Create(m_checkOriginalTexture,new Rect(0,0,m_checkOriginalTexture.width,m_checkOriginalTexture.height),Vector2.one*0.5f);
						image.GetComponent<RectTransform>().sizeDelta = new Vector2(m_checkOriginalTexture.width,m_checkOriginalTexture.height);
						Vector3 v = new Vector3(m_bar.GetComponent<RectTransform>().rect.width *(-0.5f + m_sectionPercent[i] * 0.01f),0);
						go.transform.SetParent(m_checkOriginal.transform, false);
						go.transform.localPosition = v;
						go.SetActive(false);
						// Each new placeholder moves to the first sibling slot, so it draws behind
						// the other children.
						go.transform.SetSiblingIndex(0);
						checkOriginal.Add(go);
						
					}
				}
			}
			
		}

		/// <summary>
		/// Receives m_curSection after its increment, so the first section reached passes 1.
		/// </summary>
		public delegate void VoidDelegateInt(int section);
		public delegate void VoidDelegate();
		public enum ProgressType
		{		
			Normal,	
			BadTime,
			Manual = 2
		}

	}
}
