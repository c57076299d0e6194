/*
 * Dispenser whose juice sprite wobbles constantly and drains while the handle is held. Start
 * builds two endless tweens under per-instance GUID ids that OnDestroy kills. Handle and
 * new-button touches are forwarded through delegates. DoStartAddJuice starts draining, music and
 * the pour particle, and OnHandleUp stops them. UpdateFlavor swaps the images and marks the
 * particle to be rebuilt with the new flavor texture on the next pour.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
namespace JALVETRO
{

	public class JuiceMachine : MonoBehaviour {
		public GameObject m_juice;
		public GameObject m_handleButton;
		public GameObject m_newButton;
		public GameObject m_Tag;
		public GameObject m_particle;
		public string m_pathPre;
		public string m_particlePathPre = "milkshake";
		GameObject m_curParticle;
		/// <summary>
		/// Set by UpdateFlavor. Before the first pour, UpdateFlavor must be called with a new
		/// index, because the non-rebuild branch uses m_curParticle directly.
		/// </summary>
		bool m_newParticle;
		public delegate void VoidDelegate(GameObject go);
		public VoidDelegate OnJuiceHandleDown;
		public VoidDelegate OnJuiceHandleUp;
		public VoidDelegate OnJuiceNewClick;
		/// <summary>
		/// Units dropped every 0.1 s tick. At 0.01 that is 0.1 units per second, so going from full
		/// (y 0) to empty (y -2.2) takes about 22 s of holding.
		/// </summary>
		public float m_drainV=0.01f;

		bool m_machineEnable = true;
		Vector3 m_tagPosition;
		string m_juiceSeqId,m_juiceSeqId2;
		/// <summary>
		/// Starts at -1, so the first UpdateFlavor with any index of 0 or more is applied.
		/// </summary>
		int m_flavorIndex=-1;

		public int flavorIndex {
			get {
				return m_flavorIndex;
			}
			set {
				m_flavorIndex = value;
			}
		}

		void Start () {
			m_tagPosition = m_Tag.transform.localPosition;
			// Unique ids let OnDestroy kill only this instance's loops.
			m_juiceSeqId = System.Guid.NewGuid ().ToString ();
			m_juiceSeqId2 = System.Guid.NewGuid ().ToString ();
			Sequence seq1 = DOTween.Sequence ();
			// The 0.3 to 0.5 s interval is drawn once when the sequence is built. Each loop
			// mirrors the juice by flipping its x scale.
			seq1.AppendInterval (0.3f + Random.value * 0.2f);
			seq1.AppendCallback (delegate {
				var scale= m_juice.transform.localScale;
				scale.x = -scale.x;
				m_juice.transform.localScale = scale;
				});
			seq1.SetLoops (-1);
			seq1.SetId (m_juiceSeqId);

			Sequence seq2 = DOTween.Sequence ();
			// Stretches Y to 1.2 over 1 to 1.5 s, then back to 1 over 1 s, forever.
			seq2.Append (m_juice.transform.DOScaleY (1.2f, 1 + Random.value * 0.5f));
			seq2.Append (m_juice.transform.DOScaleY (1, 1));
			seq2.SetLoops (-1);
			seq2.SetId (m_juiceSeqId2);
		}

		void OnDestroy()
		{
				DOTween.Kill (m_juiceSeqId);
				DOTween.Kill (m_juiceSeqId2);
		}
		// Update is called once per frame
		void Update () {

		}

		public void UpdateFlavor(int index) {
			// A repeated index returns early and keeps the current particle.
			if (m_flavorIndex == index) {
				return;
			}
			m_newParticle = true;
			m_flavorIndex = index;
			// Paths are 1-based: index 2 loads m_pathPre + "flavor3.png" and "juice3.png".
			m_Tag.GetComponent<DynamicAsset> ().url = m_pathPre + "flavor" + (index + 1) + ".png";
			m_juice.GetComponent<DynamicAsset> ().url = m_pathPre + "juice" + (index + 1) + ".png";
			
		}

		/// <summary>
		/// When enabled, the new button and the machine's own sprite are hidden and the handle is
		/// unlocked. When disabled, the reverse happens.
		/// </summary>
		public void SetMachineEnable(bool enable = true) {
			m_machineEnable = enable;
			if (m_machineEnable) {
				m_newButton.SetActive (false);
				this.gameObject.GetComponent<SpriteRenderer> ().enabled = false;
				m_handleButton.GetComponent<SpriteTouchEvent> ().enabled = true;
			} else {
				m_newButton.SetActive (true);
				this.gameObject.GetComponent<SpriteRenderer> ().enabled = true;
				m_handleButton.GetComponent<SpriteTouchEvent> ().enabled = false;
			}
		}

		public void SetHandleEnable(bool enable = true) {
			m_handleButton.GetComponent<SpriteTouchEvent> ().enabled = enable;
		}

		/// <summary>
		/// The tag is lifted 10 units above its stored start and put on the MakeFront layer. An
		/// animated close sets the layer back to Default only after the 1 s move, so the tag stays
		/// in front while sliding.
		/// </summary>
		public void OpenMachine(bool open = true,bool animation = true) {
			if (open) {
				if (animation) {
					m_Tag.GetComponent<SpriteRenderer> ().sortingLayerName = "MakeFront";
					m_Tag.transform.DOLocalMove (m_tagPosition + new Vector3 (0, 10, 0), 1);
				} else {
					m_Tag.transform.localPosition = m_tagPosition + new Vector3 (0, 10, 0);
					m_Tag.GetComponent<SpriteRenderer> ().sortingLayerName = "MakeFront";
				}
			} else {
				if (animation) {
					Sequence seq = DOTween.Sequence ();
					seq.Append (m_Tag.transform.DOLocalMove (m_tagPosition, 1));
					seq.AppendCallback (delegate {
						m_Tag.GetComponent<SpriteRenderer> ().sortingLayerName = "Default";
					});

				} else {
					m_Tag.transform.localPosition = m_tagPosition;
					m_Tag.GetComponent<SpriteRenderer> ().sortingLayerName = "Default";
				}
			}
		}

		/// <summary>
		/// Empty sits at y -2.2 and full at 0. AddJuice tweens back to 0 over dt.
		/// </summary>
		public void setJuiceEmpty(bool empty=true) {
			if (empty) {
				m_juice.transform.localPosition = new Vector3 (0, -2.2f, 0);
			} else {
				m_juice.transform.localPosition = new Vector3 (0, 0, 0);
			}

		}

		public void AddJuice(float dt = 3) {
			m_juice.transform.DOLocalMove(new Vector3(0,0,0), dt);	
		}

		public void DoStartAddJuice()
		{
			// Started by name so that StopCoroutine("DoDrainJuice") in OnHandleUp can stop it.
			StartCoroutine ("DoDrainJuice");
			AudioManager.Instance.PlayMusic (SoundConifgs.Sound_pouring_soda, 1, true);
			 if (m_newParticle) {
				if (m_curParticle) {
					Destroy (m_curParticle);
				}
				// A new instance of the PourJuice prefab gets a texture named m_particlePathPre
				// plus the 1-based flavor, such as "milkshake1" for index 0. It copies the
				// template's parent, position and sorting order.
				m_curParticle = (GameObject)Instantiate (Resources.Load (AppConfigs.RootPath + "Prefab/PourJuice") as GameObject);
				m_curParticle.GetComponent<Particle2DSystem> ().configValues.texture = (Texture)Resources.Load (AppConfigs.RootPath + "Texture/" + m_particlePathPre + (m_flavorIndex+1)) as Texture;
				m_curParticle.transform.SetParent (m_particle.transform.parent, false);
				m_curParticle.SetActive (true);
				m_curParticle.transform.position = m_particle.transform.position;
				m_curParticle.GetComponent<Particle2DSystem> ().sortingOrder = m_particle.GetComponent<Particle2DSystem> ().sortingOrder;
				m_curParticle.GetComponent<Particle2DSystem> ().playOnAwake = true;
				m_curParticle.GetComponent<Particle2DSystem> ().Play ();
			} else {
				m_curParticle.SetActive (true);
				m_curParticle.GetComponent<Particle2DSystem> ().playOnAwake = true;
				m_curParticle.GetComponent<Particle2DSystem> ().Play ();
			}

			m_newParticle = false;
		}

		public void OnHandleDown()
		{
			Debug.Log("=========OnHandleDown======");
			if (OnJuiceHandleDown != null) {
				OnJuiceHandleDown(this.gameObject);
			}
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_press_keyboard,1,0);
			// The handle dips 0.1 while pressed. OnHandleUp raises it by the same amount, so down
			// and up must pair.
			m_handleButton.transform.localPosition +=new Vector3(0,-0.1f,0);
		}

		public void OnHandleUp()
		{
			Debug.Log("=========OnHandleUp======");
			if (OnJuiceHandleUp != null) {
				OnJuiceHandleUp(this.gameObject);
			}
			m_handleButton.transform.localPosition +=new Vector3(0,0.1f,0);
			StopCoroutine ("DoDrainJuice");
			if (m_curParticle) {
				m_curParticle.GetComponent<Particle2DSystem> ().Stop (false);
			}
			AudioManager.Instance.StopMusicByPath (SoundConifgs.Sound_pouring_soda);
		}

		public void OnNewButtonClick()
		{
			Debug.Log("=========OnNewButtonClick======");
			if (OnJuiceNewClick != null) {
				OnJuiceNewClick(this.gameObject);
			}		
		}

		/// <summary>
		/// Runs until stopped, with no lower bound on the juice position.
		/// </summary>
		public IEnumerator DoDrainJuice() {
			while (true) {
				m_juice.transform.localPosition += new Vector3 (0, -m_drainV);
				yield return new WaitForSeconds (0.1f);
			}
		}




	}
}
