/*
 * Routes UI pointer clicks on a GameObject to the onClick delegate, which receives that
 * GameObject. Get attaches the listener on first use and returns the same one afterwards, so
 * callers set onClick on it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace JALVETRO
{
    public class PointerClickListener : MonoBehaviour, IPointerClickHandler
    {
        public delegate void VoidDelegate(GameObject go);
        public VoidDelegate onClick;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        static public PointerClickListener Get(GameObject go)
        {
            PointerClickListener listener = go.GetComponent<PointerClickListener>();
            if (listener == null)
            {
                listener = go.AddComponent<PointerClickListener>();
            }
            return listener;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // With no handler assigned, clicks are ignored.
            if (onClick != null)
            {
                onClick(gameObject);
            }
        }
    }
}
