/*
 * Animates a paper scroll unrolling and rolling back up using DOTween. Start records the left
 * roller's authored local position, hides the right roller, the middle and the host's own Image or
 * SpriteRenderer, and parks the left roller to one side. OpenPapper brings the left roller back
 * spinning, then pulls the right roller and m_content apart and fades the content children.
 * ClosePapper drives them the other way. While the rollers move, a looping sequence with id "flip"
 * mirrors their horizontal scale every 0.5 s; the "flip", "open" and "close" ids are what
 * OnDestroy and the callbacks use to kill tweens.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

namespace JALVETRO {
	public class ScrollPapper : MonoBehaviour {
		public GameObject m_left;
		public GameObject m_right;
		public GameObject m_middle;
		public GameObject m_content;
		public Transform m_root;

		/// <summary>
		/// Authored local position of the left roller, read before Start moves it; OpenPapper
		/// tweens back to it, and its x sets the right roller's and the content's offsets.
		/// </summary>
		private Vector3 m_leftPos;

		/// <summary>
		/// Multiplier for the hard-coded offsets (5 and 21); Start raises it to 100 when the object
		/// has a RectTransform.
		/// </summary>
		private float m_scale = 1;

		private bool m_isUGUI = false;


		private void Start(){
			if (GetComponent<RectTransform> ()) {
				m_isUGUI = true;
				m_scale = 100f;
			}
			m_leftPos = m_left.transform.localPosition;
			m_right.SetActive (false);
			if (gameObject.GetComponent<Image> ()) {
				gameObject.GetComponent<Image> ().enabled = false;
			}
			if (gameObject.GetComponent<SpriteRenderer> ()) {
				gameObject.GetComponent<SpriteRenderer> ().enabled = false;
			}
			// With m_scale 100 this parks the left roller at local x 500, or x 5 without a
			// RectTransform, with y and z reset to 0.
			m_left.transform.localPosition = new Vector3(5*m_scale, 0);
			m_middle.SetActive (false);
		}

		private void Update(){
			// Each frame, every content child other than "All" whose world x has reached 0 gets
			// its "Dec" child shown; such children must have a "Dec" child, and nothing here hides
			// it again.
			foreach (Transform tran in m_content.transform) {
				if (tran.name == "All") {
				} else {
					if (tran.position.x >= 0) {
						tran.Find ("Dec").gameObject.SetActive (true);
					}
				}
			}
		}

		private void OnDestroy(){
			DOTween.Kill ("flip", false);
			DOTween.Kill ("open", false);
			DOTween.Kill ("close", false);
		}


		public void OpenPapper(){
			if (gameObject.GetComponent<Image> ()) {
				gameObject.GetComponent<Image> ().enabled = true;
			}
			if (gameObject.GetComponent<SpriteRenderer> ()) {
				gameObject.GetComponent<SpriteRenderer> ().enabled = true;
			}
			m_middle.SetActive (true);
			Sequence sequence = DOTween.Sequence ();
			sequence.Append (m_left.transform.DOLocalMove (m_leftPos, 3f));
			// Joined to the 3 s move, so the two full turns finish after 2 s and the roller then
			// glides the last second without spinning.
			sequence.Join (m_left.transform.DORotate (new Vector3 (0, 0, 720), 2f,  RotateMode.LocalAxisAdd));
			// Starts a separate infinite loop; it keeps running after this sequence moves on until
			// the end callback kills "flip".
			sequence.AppendCallback (() => {
				m_right.SetActive (true);

				Sequence seq = DOTween.Sequence ();
				seq.AppendInterval (0.5f);
				seq.AppendCallback (()=>{
					m_left.transform.localScale = new Vector3(-m_left.transform.localScale.x, m_left.transform.localScale.y, 1);
					// Right takes the negated new x of left, so the two stay mirrored: left 1
					// becomes -1 and right becomes 1, then left goes back to 1 and right to -1.
					m_right.transform.localScale = new Vector3(-m_left.transform.localScale.x, m_left.transform.localScale.y, 1);
				});
				seq.AppendInterval (0.5f);
				seq.AppendCallback (()=>{
					m_left.transform.localScale = new Vector3(-m_left.transform.localScale.x, m_left.transform.localScale.y, 1);
					m_right.transform.localScale = new Vector3(-m_left.transform.localScale.x, m_left.transform.localScale.y, 1);
				});
				seq.SetLoops(-1);
				seq.SetId("flip");
			});
			sequence.Append (m_right.transform.DOLocalMoveX (-m_leftPos.x, 1f));
			// Relative move: with m_leftPos.x = -3 the right roller goes to x 3 while the content
			// shifts by +6 from where it is.
			sequence.Join (m_content.transform.DOLocalMoveX (-m_leftPos.x * 2, 1f).SetRelative(true));
			sequence.AppendInterval (0.3f);
			sequence.AppendCallback (()=>{
			});

			sequence.Append (m_content.transform.DOLocalMoveX(0, 6f));

			// Stops the flip loop, then fades the "All" child in after 0.5 s and every other child
			// out; each content child needs an Image.
			sequence.AppendCallback (()=>{
				DOTween.Kill("flip",false);
				foreach (Transform tran in m_content.transform) {
					if (tran.name == "All") {
						tran.GetComponent<Image> ().DOFade (1, 2f).SetDelay (0.5f);
					} else {
						tran.GetComponent<Image> ().DOFade (0, 1f);
					}
				}

			});

			sequence.SetId("open");
		}

		public void ClosePapper(){
			Sequence sequenceFilp;
			sequenceFilp = DOTween.Sequence ();
			sequenceFilp.AppendInterval (0.5f);
			sequenceFilp.AppendCallback (()=>{
				m_left.transform.localScale = new Vector3(-m_left.transform.localScale.x, m_left.transform.localScale.y, 1);
				m_right.transform.localScale = new Vector3(-m_left.transform.localScale.x, m_left.transform.localScale.y, 1);
			});
			sequenceFilp.AppendInterval (0.5f);
			sequenceFilp.AppendCallback (()=>{
				m_left.transform.localScale = new Vector3(-m_left.transform.localScale.x, m_left.transform.localScale.y, 1);
				m_right.transform.localScale = new Vector3(-m_left.transform.localScale.x, m_left.transform.localScale.y, 1);
			});
			sequenceFilp.SetLoops(-1);
			sequenceFilp.SetId("flip");

			// Makes every content Image opaque white again, undoing the fades left by OpenPapper.
			foreach (Transform tran in m_content.transform) {
				if (tran.GetComponent<Image>()) {
					tran.GetComponent<Image> ().color = new Color (1, 1, 1, 1);
				}
			}

			Sequence seq = DOTween.Sequence ();
			
			// Absolute target: with m_scale 100 and m_leftPos.x = -3 the content slides to x
			// -2094.
			seq.Append (m_content.transform.DOLocalMoveX(-21 * m_scale - 2 * m_leftPos.x , 1.5f));
			seq.Append (m_right.transform.DOLocalMoveX(2f * m_leftPos.x, 1f).SetRelative(true));
			seq.Join (m_content.transform.DOLocalMoveX(-21 * m_scale , 1f));
			seq.AppendCallback (()=>{
				DOTween.Kill("flip",false);
			});
			// Runs on its own, not inside the "close" sequence, starting after 2 s; killing
			// "close" does not stop it.
			m_root.DOLocalMoveX(-m_leftPos.x, 2f).SetDelay(2);

			seq.SetId("close");
		}

		private IEnumerator PlaySound() {
			while (true) {

				yield return new WaitForSeconds(1);
			}
		}


	}
}
