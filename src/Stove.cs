/*
 * Turns a stove on and off from a switch tap. OnSwitchClick flips the state only while
 * SwitchEnable is set, then clears it, so the owner must re-enable the switch before a later tap
 * takes effect. Turning on shows the flame, rotates the switch and starts an endless pulsing
 * tween. Turning off rotates the switch back, stops that pulse and hides the flame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace JALVETRO
{
    public class Stove : MonoBehaviour
    {

        public delegate void SwitchEvent(bool on);

        public GameObject m_switch;
        public GameObject m_fire;

        private bool m_switchEnable;

        /// <summary>
        /// Current state; only OnSwitchClick changes it, so a direct TurnOn call leaves it as it
        /// was.
        /// </summary>
        private bool m_isOn;

        public SwitchEvent onSwitchCallback;

        public bool SwitchEnable
        {
            get
            {
                return m_switchEnable;
            }
            set
            {
                m_switchEnable = value;
            }
        }


        // Use this for initialization
        void Start()
        {
            m_fire.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {

        }


        public void OnSwitchClick()
        {
 
            Debug.Log("===================");
            if (!m_switchEnable)
            {             
                return;
            }


            Debug.Log("=========OnSwitchClick==========");

            m_isOn = !m_isOn;
            
            // Cleared before the callback, so the listener sees the switch locked and can
            // re-enable it.
            m_switchEnable = false;

            TurnOn(m_isOn);

            if (onSwitchCallback != null)
            {
                onSwitchCallback(m_isOn);

            }



        }


        public void TurnOn(bool on)
        {
            if(on)
            {
                m_fire.SetActive(true);
                m_switch.transform.DOLocalRotate(new Vector3(0, 0, -90), 0.3f);
                // Started by name so the string form of StopCoroutine can stop it while it is
                // still in its initial wait.
                StartCoroutine("PlayFireAnimation");
            }
            else
            {
                m_switch.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.3f);
                StopCoroutine("PlayFireAnimation");
                // Kills the looping pulse by its id, then resets the scale it may have left
                // mid-pulse.
                DOTween.Kill("fire");
                m_fire.transform.localScale = new Vector3(1, 1, 1);
                m_fire.SetActive(false);
            }
        }

        IEnumerator PlayFireAnimation()
        {
            // Together with the prepended 0.3 second interval, the pulse starts 0.6 seconds after
            // switching on.
            yield return new WaitForSeconds(0.3f);
            Sequence seq = DOTween.Sequence();
            seq.Append(m_fire.transform.DOScale(1.1f, 2));
            seq.Join(m_fire.GetComponent<SpriteRenderer>().DOFade(0.9f, 2).SetEase(Ease.Linear));
            seq.Append(m_fire.transform.DOScale(1f, 2));
            seq.Join(m_fire.GetComponent<SpriteRenderer>().DOFade(1f, 2).SetEase(Ease.Linear));
            seq.PrependInterval(0.3f);
            // Each cycle grows to 1.1 while fading to 0.9 alpha over 2 seconds, then returns over
            // 2 seconds; -1 loops without end.
            seq.Play().SetLoops(-1).SetId("fire");
        }


    }
}
