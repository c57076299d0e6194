/*
 * Specializes UIEffect for a popup view. Awake fixes the settings: no automatic show, the view
 * starts in place, and the appear point is 9 units above it. An optional mask image starts
 * transparent. show fades the mask to half alpha while the target moves to targetPos with an
 * overshooting ease. disAppear fades the mask out, shrinks the target to zero and then destroys
 * this object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
namespace JALVETRO
{
    public class ViewEffect : UIEffect
    {
        public Image mask;
        /// <summary>
        /// The field values set here replace the inspector ones before the base computes the
        /// positions.
        /// </summary>
        protected override void Awake()
        {
            autoShow = false;
            disAppearAffterEffect = false;

            appearDirection = AppearDirection.Up;
            targetType = TargetType.CURRENT;
            appearOffset = 9;
            tweenTime = 0.8f;
            base.Awake();
        }
        protected override void Start()
        {
            base.Start();
            if (mask != null)
            {
                Color originalColor = mask.color;
                originalColor.a = 0;
                mask.color = originalColor;
            }
        }
        public override void show()
        {

            if (mask != null)
            {
                mask.DOFade(0.5f, 0.25f);
            }
            effectTarget.DOMove(targetPos, tweenTime).SetEase(Ease.OutBack).OnComplete(() =>
            {
                showEnd();
            });
        }

        public override void disAppear()
        {
            if (mask != null)
            {
                mask.DOFade(0f, 0.25f);
            }
            effectTarget.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
            {
                // The end event fires before Destroy, so its listeners run while the object still
                // exists.
                disAppearEnd();
                Destroy(gameObject);
            });
        }
    }
}
