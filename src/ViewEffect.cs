/*
 * Provides base components that move UI elements on and off screen with DOTween. Effect holds the
 * delays and end events, and listens for a Messenger event while enabled. DisAppearUI dispatches
 * that event, and each receiver with showDisAppearEffect set runs its disappear after its own
 * delay. UIEffect computes two positions once in Awake. The target is the current place or a
 * screen anchor plus a scaled offset, and the appear point is shifted from it by appearOffset.
 * Start then tweens from the appear point to the target, or just places the element. UnityHelp
 * reports the main orthographic camera's world size.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace JALVETRO
{
    public class Effect : MonoBehaviour
    {
        public Transform effectTarget;
        public bool autoShow = true;
        /// <summary>
        /// When false, the global disappear event is ignored.
        /// </summary>
        public bool showDisAppearEffect = true;

        public float delay = 0;
        public float disappearDelay = 0;

        /// <summary>
        /// Raised through showEnd and disAppearEnd after a subclass's tween completes.
        /// </summary>
        public event Action OnShowEnd;
        public event Action OnDisAppearEnd;

        public const string EVENT_UI_DISAPPEAR_EFFECT = "event_ui_disappear_effect";

        protected virtual void OnEnable()
        {
            // Registered on enable and removed on disable, so a disabled effect does not react to
            // DisAppearUI.
            Messenger.AddListener(EVENT_UI_DISAPPEAR_EFFECT, OnDisAppear);
        }
        protected virtual void OnDisable()
        {
            Messenger.RemoveListener(EVENT_UI_DISAPPEAR_EFFECT, OnDisAppear);
        }

        public static void DisAppearUI()
        {
            Messenger.DispatchEvent(EVENT_UI_DISAPPEAR_EFFECT);
        }
        void OnDisAppear()
        {
            if (!showDisAppearEffect)
            {
                return;
            }
            delayDisAppear(disappearDelay);
        }
        // Use this for initialization
        protected virtual void Start()
        {
        }

        /// <summary>
        /// 默认展示效果
        /// </summary>
        public virtual void show()
        {

        }
        /// <summary>
        /// 延迟展示
        /// </summary>
        /// <param name="time"></param>
        public void delayShow(float time)
        {
            // A delay of 0.01s or less runs show within this same call. For example, 0.005 shows
            // now, while 0.5 waits in a coroutine.
            if (time > 0.01)
            {
                StartCoroutine(doDelayShow(time));
            }
            else
            {
                show();
            }
        }

        /// <summary>
        /// If the GameObject is deactivated before the wait ends, Unity stops the coroutine and
        /// show never runs.
        /// </summary>
        IEnumerator doDelayShow(float time)
        {
            yield return new WaitForSeconds(time);
            show();
        }

        public virtual void disAppear()
        {

        }
        /// <summary>
        /// 延迟消失
        /// </summary>
        /// <param name="time"></param>
        public void delayDisAppear(float time)
        {
            // Uses the same 0.01s threshold as delayShow.
            if (time > 0.01)
            {
                StartCoroutine(doDelayDisAppear(time));
            }
            else
            {
                disAppear();
            }
        }

        IEnumerator doDelayDisAppear(float time)
        {
            yield return new WaitForSeconds(time);
            disAppear();
        }
        protected void showEnd()
        {
            if (OnShowEnd != null)
            {
                OnShowEnd();
            }
        }
        protected void disAppearEnd()
        {
            if (OnDisAppearEnd != null) {
                OnDisAppearEnd();
            }
        }

    }

    public class UIEffect : Effect
    {

        public enum AppearDirection
        {
            None,
            Left,
            Right,
            Center,
            Up,
            down
        }

        public enum DisAppearType
        {
            None,
            AppearPoint,
            OppositeAppearPoint,
        }

        public AppearDirection appearDirection;
        public bool showScreen = true;
        public DisAppearType disAppearType = DisAppearType.AppearPoint;
        public enum TargetType
        {
            None,
            CURRENT,
            CENTER,
            TOP,
            BOTTOM,
            LEFT,
            RIGHT,
            TOP_LEFT,
            TOP_RIGHT,
            BOTTOM_LEFT,
            BOTTOM_RIGHT
        }
        public TargetType targetType;
        public Vector2 targetOffset = Vector2.zero;
        /// <summary>
        /// Distance in world units between the target and the appear point along appearDirection.
        /// </summary>
        public float appearOffset = 1;

        /// <summary>
        /// Applied only when showMoveBackEffect is set. The plain show path uses DOTween's default
        /// ease.
        /// </summary>
        public Ease easeShow = Ease.InBack;
        public Ease easeDisappear;

        public float tweenTime = 1;
        public float tweenTimeDisappear = 1;

        public bool showMoveBackEffect;

        private Vector3 m_targetPos;
        public Vector3 targetPos
        {
            get
            {
                return m_targetPos;
            }
        }
        private Vector3 m_appearPos;
        public Vector3 appearPos
        {
            get
            {
                return m_appearPos;
            }
        }

        public bool disAppearAffterEffect = true;
        public bool destoryAffterDisappear;

        /// <summary>
        /// Makes Awake compute the positions only once, so after that the positions stay fixed even
        /// if the screen or the parent changes.
        /// </summary>
        bool inited;
        protected virtual void Awake()
        {
            if (inited)
            {
                return;
            }
            if (effectTarget == null)
            {
                effectTarget = transform;
            }
            // The target is computed first because the appear point is derived from it.
            m_targetPos = getTargetPosition();
            m_appearPos = getAppearPosition(m_targetPos);
            inited = true;
        }
        protected override void Start()
        {
            if (autoShow)
            {
                // With autoShow, the element jumps to the appear point and then tweens to the
                // target after the delay. Otherwise it is placed without a tween: at the target
                // when showScreen is set, or at the appear point when it is not.
                effectTarget.position = m_appearPos;
                delayShow(delay);
            }
            else
            {
                if (showScreen)
                {

                    effectTarget.position = m_targetPos;
                }
                else
                {

                    effectTarget.position = m_appearPos;
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        /// <summary>
        /// 获得出现的位置
        /// </summary>
        /// <param name="targetPos"></param>
        /// <returns></returns>
        private Vector3 getAppearPosition(Vector3 targetPos)
        {
            // Example: for a target of (2,1,0) and an offset of 3, Left gives (-1,1,0) and Up
            // gives (2,4,0). Center sets x and y to world 0, and None leaves the target unchanged.
            Vector3 posA = targetPos;
            switch (appearDirection)
            {
                case AppearDirection.Left:
                    posA.x = targetPos.x - appearOffset;
                    break;

                case AppearDirection.Right:
                    posA.x = targetPos.x + appearOffset;
                    break;

                case AppearDirection.Center:
                    posA.x = 0;
                    posA.y = 0;
                    break;

                case AppearDirection.Up:
                    posA.y = targetPos.y + appearOffset;
                    break;

                case AppearDirection.down:
                    posA.y = targetPos.y - appearOffset;
                    break;
            }
            return posA;
        }

        private Vector3 getTargetPosition()
        {
            // None keeps the current position.
            Vector3 targetPos = effectTarget.position;
            switch (targetType)
            {
                case TargetType.CURRENT:
                    targetPos = effectTarget.position;
                    break;

                case TargetType.CENTER:
                    targetPos = Native2dScreenUtil.GetScreenCenter();
                    break;

                case TargetType.TOP:
                    targetPos = Native2dScreenUtil.GetScreenTopCenter();
                    break;

                case TargetType.BOTTOM:
                    targetPos = Native2dScreenUtil.GetScreenBottomCenter();
                    break;

                case TargetType.LEFT:
                    targetPos = Native2dScreenUtil.GetScreenMiddleLeft();
                    break;

                case TargetType.RIGHT:
                    targetPos = Native2dScreenUtil.GetScreenMiddleRight();
                    break;

                case TargetType.TOP_LEFT:
                    targetPos = Native2dScreenUtil.GetScreenTopLeft();
                    break;

                case TargetType.TOP_RIGHT:
                    targetPos = Native2dScreenUtil.GetScreenTopRight();
                    break;

                case TargetType.BOTTOM_LEFT:
                    targetPos = Native2dScreenUtil.GetScreenBottomLeft();
                    break;

                case TargetType.BOTTOM_RIGHT:
                    targetPos = Native2dScreenUtil.GetScreenBottomRight();
                    break;
            }
            // The offset is scaled by the parent's x scale only. For example, an offset of (10,0)
            // under a parent scaled 0.01 adds 0.1 to x. z is then reset to the target's own z, so
            // a screen anchor does not change its depth.
            float s = 1;
            if (transform.parent)
            {
                s = transform.parent.localScale.x;
            }
            targetPos.x += targetOffset.x * s;
            targetPos.y += targetOffset.y * s;
            targetPos.z = effectTarget.position.z;
            return targetPos;
        }

        /// <summary>
        /// Repeats Start's placement using the positions cached in Awake, so the effect can be
        /// played again.
        /// </summary>
        public void Restart()
        {
            if (autoShow)
            {
                effectTarget.position = m_appearPos;
                delayShow(delay);
            }
            else
            {
                if (showScreen)
                {

                    effectTarget.position = m_targetPos;
                }
                else
                {

                    effectTarget.position = m_appearPos;
                }
            }
        }
        public override void show()
        {
            Debug.Log("===================show 1");
            if (showMoveBackEffect)
            {
                // Moves to the target with easeShow, overshoots by 10% of the travel over 0.2s,
                // then returns over 0.1s. For example, from an appear point of (0,5) to a target
                // of (0,0), it overshoots to (0,-0.5).
                Vector3 posA = m_targetPos;
                Vector3 delta = m_targetPos - m_appearPos;
                posA = m_targetPos + new Vector3(delta.x * 0.1f, delta.y * 0.1f);
                var s = DOTween.Sequence();
                s.Append(effectTarget.DOMove(m_targetPos, tweenTime).SetEase(easeShow));
                s.Append(effectTarget.DOMove(posA, 0.2f));
                s.Append(effectTarget.DOMove(m_targetPos, 0.1f));
                s.Play().OnComplete(() =>
                {
                    showEnd();
                });
            }
            else
            {
                effectTarget.DOMove(m_targetPos, tweenTime).OnComplete(() =>
                  {
                      showEnd();
                  });
            }
        }

        public override void disAppear()
        {
            // The virtual entry point always animates; disAppear(false) snaps into place without a
            // tween.
            disAppear(true);
        }

        public void disAppear(bool animation = true)
        {
            // Computed from the positions cached in Awake, not from where the element is now.
            Vector3 disAppearPos = getDisAppearPosition(m_appearPos, m_targetPos);

            
            if (animation)
            {
                effectTarget.DOMove(disAppearPos,  tweenTimeDisappear).SetEase(easeDisappear).OnComplete(() =>
                {
                    disAppearEnd();
                    // Deactivating this object also runs OnDisable, which removes the Messenger
                    // listener. Destroy happens only when destoryAffterDisappear is also set.
                    if (disAppearAffterEffect)
                    {
                        effectTarget.gameObject.SetActive(false);

                        gameObject.SetActive(false);
                        if (destoryAffterDisappear)
                        {
                            Destroy(gameObject);
                        }
                    }
                });

            }
            else
            {
                // Snaps to the end point at once, then applies the same deactivate and destroy
                // rules as the animated path.
                effectTarget.transform.position = disAppearPos;
                if (disAppearAffterEffect)
                {

                    effectTarget.gameObject.SetActive(false);
                    gameObject.SetActive(false);
                    if (destoryAffterDisappear)
                    {
                        Destroy(gameObject);
                    }
                }
            }

        }

        private Vector3 getDisAppearPosition(Vector3 appearPos, Vector3 targetPos)
        {
            // None keeps the current position, so the tween only supplies a duration before the
            // completion steps run.
            Vector3 disAppearPos = effectTarget.position;
            switch (disAppearType)
            {
                case DisAppearType.AppearPoint:
                    disAppearPos = appearPos;
                    break;

                case DisAppearType.OppositeAppearPoint:
                    // Mirrors the appear point through the target. For example, an appear point of
                    // (0,5) and a target of (0,0) give (0,-5).
                    Vector3 delta = targetPos - appearPos;
                    disAppearPos = (targetPos + delta);
                    break;
            }
            return disAppearPos;
        }
    }

    public class UnityHelp
    {

        /// <summary>
        /// 获得3D 2D正交相机的Size,以米为单位
        /// 坑：正交相机WorldSize 扩大一倍 = 场景中单位世界坐标 扩大一倍
        /// </summary>
        public static Vector2 GetMainCameraSize()
        {
            Camera mainCamera = Camera.main;
            // orthographicSize is half the view height in world units, so it is only meaningful
            // for an orthographic main camera.
            float halfOrtho = mainCamera.orthographicSize; // 获得正交相机的Size,以米为单位
            float whRatio = Screen.width * 1.0F / Screen.height; // 屏幕宽高比
            // Example: a size of 5 on a 1920x1080 screen gives a height of 10 and a width of about
            // 17.78.
            float h = halfOrtho * 2;
            float w = h * whRatio;
            return new Vector2(w, h);
        }

    }

}
