/*
 * Moves an ingredient to a target, tilts it, pours, tilts back and optionally slides away, all as
 * one DOTween sequence. Callbacks in the sequence mark the start and end of pouring. Example with
 * pourTime 3 in Normal mode: a 0.2 s delay, a 1 s move and a 0.5 s tilt reach onPouring at 1.7 s.
 * onPourFinish follows at 4.7 s, the tilt back ends at 5.2 s, and the slide away ends, with the
 * object destroyed, at 6.2 s.
 */
using UnityEngine;
using DG.Tweening;

namespace JALVETRO
{
    public class PourIngredient : MonoBehaviour
    {

        public GameObject target;
        public GameObject triggle;
        public PourAnimationType animationType;
        public Vector3 targetOffset = Vector3.zero;
        public float rotateAngle = 90;
        public float pourTime = 3;
        public float tweenTimeDisappear = 1;
        public bool disAppearAffterEffect = true;
        public bool destoryAffterDisppear = true;

        public enum PourAnimationType
        {
            Normal,
            Jump,
            Circle
        }

        /// <summary>
        /// Static, so one flag is shared by every instance: it is true from the start of any pour
        /// until that pour's finish callback.
        /// </summary>
        public static bool isPouring = false;

        public delegate void VoidDelegate();
        public VoidDelegate onPouring;
        public VoidDelegate onPourFinish;

        void Start()
        {
            if (triggle == null)
            {
                // Falls back to this object when no separate trigger object is assigned.
                triggle = gameObject;
            }
        }

        void Update()
        {

        }

        public void DoPourIngredient()
        {
            isPouring = true;
            Sequence seq = DOTween.Sequence();
            if (animationType == PourAnimationType.Circle)
            {
                // Append returns the sequence itself, so SetDelay delays the whole sequence by 0.2
                // s, not just this move. Circle mode moves locally to -targetOffset.x; the other
                // modes move in world space to the target's position plus targetOffset.
                seq.Append(this.gameObject.transform.DOLocalMove(new Vector3(-targetOffset.x, 0, 0), 0.5f, false)).SetDelay(0.2f);
            }
            else
            {
                seq.Append(this.gameObject.transform.DOMove(target.transform.position + targetOffset, 1, false)).SetDelay(0.2f);
            }
            // Rotates to an absolute z angle. The tilt back near the end uses LocalAxisAdd,
            // subtracting rotateAngle from whatever angle this leaves.
            seq.Append(this.gameObject.transform.DORotate(new Vector3(0, 0, rotateAngle), 0.5f));
            seq.AppendCallback(() =>
            {
                if (onPouring != null)
                {
                    onPouring();
                }
            });

            if (animationType == PourAnimationType.Normal)
            {
                seq.AppendInterval(pourTime);
            }
            else if (animationType == PourAnimationType.Jump)
            {
				Vector3 endPos = target.transform.position + targetOffset;
				// Four hops of height 1 that end on the same point the object moved to, so it
				// bounces in place for pourTime.
				seq.Append(this.gameObject.transform.DOJump(endPos, 1, 4, pourTime, false));
            }
            else if(animationType == PourAnimationType.Circle)
            {
				// Two local jumps of pourTime/2 each go from -x to +x and back, with opposite jump
				// heights (targetOffset.y, then -targetOffset.y), tracing a loop.
				seq.Append(this.gameObject.transform.DOLocalJump(new Vector3(targetOffset.x, 0, 0), targetOffset.y, 1, pourTime * 0.5f, false));
				seq.Append(this.gameObject.transform.DOLocalJump(new Vector3(-targetOffset.x, 0, 0), -targetOffset.y, 1, pourTime * 0.5f, false));
            }


            seq.AppendCallback(() =>
            {
                isPouring = false;
                if (onPourFinish != null)
                {
                    onPourFinish();
                }
            });


            seq.Append(this.gameObject.transform.DORotate(new Vector3(0, 0, -rotateAngle), 0.5f, RotateMode.LocalAxisAdd));

            if (disAppearAffterEffect)
            {
                // Moves to the fixed world point (10, 0, 0), not to an offset from the current
                // position.
                seq.Append(this.gameObject.transform.DOMove(new Vector3(10, 0, 0), tweenTimeDisappear, false));
            }

            seq.AppendCallback(() =>
            {
                if (destoryAffterDisppear)
                {
                    Destroy(this.gameObject.gameObject);
                }
            });
        }
    }
}
