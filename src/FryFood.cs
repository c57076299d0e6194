/*
 * Times how long food stays frying: DoFryBad starts a four-second coroutine that raises onFryBad
 * with this object unless StopFryBad stops it first.
 */
using UnityEngine;
using System.Collections;

namespace JALVETRO
{
    public class FryFood : UnityEngine.MonoBehaviour
    {

        public GameObject m_food;
        public GameObject m_bubble;

        public System.Action<GameObject> onFryBad;

        private IEnumerator coroutine;

        void Start()
        {
        }

        void Update()
        {
        }

        public void DoFryBad()
        {
            // Only the latest coroutine is kept, so StopFryBad stops the most recently started
            // one.
            coroutine = DoFry();
            StartCoroutine(coroutine);
            Debug.Log("====================DoFry=====");
        }

        public void StopFryBad()
        {
            Debug.Log("====================StopFryBad=====");
            StopCoroutine(coroutine);
        }

        IEnumerator DoFry()
        {
            yield return new WaitForSeconds(4);
            if (onFryBad != null)
            {
                onFryBad(gameObject);
            }
        }
    }
}
