/*
 * Holds the noodle machine's button and noodle display. machineEnable gates presses by toggling
 * the button's SpriteTouchEvent, and OnButtonClick disables the machine, calls the owner's
 * onButtonClick, then reveals and grows the noodle node.
 */
using UnityEngine;
using JALVETRO;
using DG.Tweening;

namespace JALVETRO
{
    public class NoodleMachine : MonoBehaviour
    {
        public GameObject m_button;
        public GameObject m_noodleNode;
        public GameObject m_noodle;       
        public System.Action onButtonClick; 

        private bool m_machineEnable = true;
        private Vector3 m_noodleOrigPos;
        private Vector3 m_noodleOrigScale;

        public bool machineEnable
        {
            get
            {
                return m_machineEnable;
            }
            set
            {
                m_machineEnable = value;
                // Disabling the SpriteTouchEvent is what blocks presses; OnButtonClick itself does
                // not check the flag.
                m_button.GetComponent<SpriteTouchEvent>().enabled = m_machineEnable;
            }
        }
        // Use this for initialization
        void Start()
        {
            m_noodleOrigPos = m_noodle.transform.localPosition;
            m_noodleOrigScale = m_noodle.transform.localScale;
            m_noodleNode.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void OnButtonClick()
        {
            // Turned off before the handler runs, so further presses stay blocked unless something
            // enables the machine again.
            machineEnable = false;
            if (onButtonClick != null)
            {
                onButtonClick.Invoke();
            }
            m_noodleNode.SetActive(true);
            // Grows the node to unit scale over 0.5 s after a 0.5 s delay.
            m_noodleNode.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.5f);
        }

        public void Reset()
        {
            m_noodle.transform.localPosition = m_noodleOrigPos;
            m_noodle.transform.localScale = m_noodleOrigScale;
            m_noodle.GetComponent<SpriteRenderer>().sortingOrder = 11;
        }
    }
}
