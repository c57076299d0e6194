/*
 * Plays a squash-and-stretch press effect on the transform each time DoClick is called.
 */
namespace JALVETRO
{
    using DG.Tweening;
    using UnityEngine;

    public class ClickAnimation : MonoBehaviour
    {
        private void Start()
        {
        }

        public void DoClick()
        {
            // Killing running tweens makes rapid clicks restart the bounce; Y squashes to 0.9, X
            // stretches to 1.1 at 0.1 s, and all return to one by 0.25 s.
            base.transform.DOKill(false);
            base.transform.DOScaleY(0.9f, 0.1f);
            base.transform.DOScaleX(1.1f, 0.06f).SetDelay<Tweener>(0.1f);
            base.transform.DOScale(Vector3.one, 0.1f).SetDelay<Tweener>(0.15f);
        }

        private void Update()
        {
        }
    }
}
