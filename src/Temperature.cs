/*
 * Turns a dial pointer with DOTween and optionally reports when the turn ends.
 */
using UnityEngine;
using DG.Tweening;
namespace JALVETRO
{
    public class Temperature : MonoBehaviour
    {
        public GameObject m_pointNode;
        public GameObject m_point;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// 指针旋转到某个角度
        /// </summary>
        public void PointTo(float rotate, float dt,System.Action onFinsh = null)
        {
             // rotate is an absolute local Z angle, not an offset; InSine starts slow and speeds
             // up, and onFinsh runs on completion.
             m_pointNode.transform.DOLocalRotate(new Vector3(0, 0, rotate), dt).SetEase(Ease.InSine)
             .OnComplete(()=>
            {
                 if (onFinsh != null)
                 {
                     onFinsh.Invoke();
                 }
             })
            ;
        }
    }
}
