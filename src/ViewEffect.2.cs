using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
namespace JALVETRO
{
    /// <summary>
    /// Panel variant: drops in from 9 units above its current spot with a half-opacity mask fade,
    /// and shrinks away to be destroyed.
    /// </summary>
    public class ViewEffect : UIEffect
    {
        public Image mask;
        /// <summary>
        /// Hides the base Awake, so the field values set here replace the inspector ones before
        /// positions are computed.
        /// </summary>
        void Awake()
        {
            autoShow = false;
            disAppearAffterEffect = false;

            appearDirection = AppearDirection.Up;
            targetType = TargetType.CURRENT;
            appearOffset = 9;
            tweenTime = 0.8f;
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
            // Moves in local space to targetPos, which the base computed from world positions.
            effectTarget.DOLocalMove(targetPos, tweenTime).SetEase(Ease.OutBack).OnComplete(() =>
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
                disAppearEnd();
                // Always destroys the object, ignoring disAppearAffterEffect and
                // destoryAffterDisappear.
                Destroy(gameObject);
            });
        }
    }
}
