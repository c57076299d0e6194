/*
 * Drives an oven panel with two dials, one for temperature and one for time, that the player winds
 * by dragging a finger across them. ShowFrame tweens the panel to the world origin and, once it
 * arrives, subscribes the touch handlers. Each move event over a dial's colliders turns its needle
 * 3 degrees further toward its target. Lifting the finger checks whether both dials have reached
 * their targets. If so, it unsubscribes, tweens the panel back to where Start found it, and then
 * raises onFrameOK. Start must run before ShowFrame(false), because the hide tween returns to the
 * position and scale captured there.
 */
using UnityEngine;
using System.Linq;
using System;
using DG.Tweening;

namespace JALVETRO
{
    public class OvenFrame2 : MonoBehaviour
    {

        public delegate void VoidDelegate();

        public GameObject m_temp;
        public GameObject m_time;
        public GameObject m_tempPoint;
        public GameObject m_timePoint;

        /// <summary>
        /// Starting needle angles in degrees about z; Start applies them, and during winding the
        /// needle is drawn at this angle minus the matching count.
        /// </summary>
        public float m_tempRotate;
        public float m_timeRotate;
        /// <summary>
        /// Angle each needle must reach; a dial is finished once start angle minus count is at or
        /// below it, so with a start of 0 and the default -180 it takes 60 qualifying move events
        /// of 3 degrees.
        /// </summary>
        public float m_tempTargetRotate = -180;
        public float m_timeTargetRotate = -180;

        public VoidDelegate onFrameOK;

        /// <summary>
        /// Held as Vector2, so the z of the captured local position is dropped and the hide tween
        /// brings the panel back at z 0.
        /// </summary>
        private Vector2 m_framePos;
        private Vector2 m_frameScale;

        private Collider2D[] m_tempColliders;
        private Collider2D[] m_timeColliders;

        /// <summary>
        /// Degrees wound so far on each dial; they only grow and nothing in this class resets them,
        /// so a finished dial stays finished.
        /// </summary>
        private int m_tempCount;
        private int m_timeCount;

        /// <summary>
        /// Set once the matching dial reaches its target; FinishRound needs both.
        /// </summary>
        private bool m_tempReady;
        private bool m_timeReady;
        /// <summary>
        /// Set while a show or hide sequence runs; ShowFrame drops any call made meanwhile, along
        /// with its action.
        /// </summary>
        private bool m_frameIsAnimate;

        // Use this for initialization
        void Start()
        {
            m_tempPoint.transform.localEulerAngles = new Vector3(0, 0, m_tempRotate);
            m_timePoint.transform.localEulerAngles = new Vector3(0, 0, m_timeRotate);

            // Saved so ShowFrame(false) can tween the panel back to its resting place and size.
            m_framePos = gameObject.transform.localPosition;
            m_frameScale = gameObject.transform.localScale;
            // GetComponentsInChildren includes colliders on the dial object itself as well as its
            // descendants; a touch must fall inside one of them to wind that dial.
            m_tempColliders = m_temp.GetComponentsInChildren<Collider2D>();
            m_timeColliders = m_time.GetComponentsInChildren<Collider2D>();

        }

        // Update is called once per frame
        void Update()
        {
            
        }

        void OnDestroy()
        {
            // The touch manager outlives the scene, so a frame left before its round ends lets go here.
            SetFrameTouchEnable(false);
        }

        void OnTouchMoved(TouchEventArgs args)
        {
            // Every qualifying move event adds this many degrees, however far the finger
            // travelled.
            int deltaRota = 3;
            
            // A finished dial is skipped entirely, so further touches on it play no sound and
            // don't move the needle.
            if (m_tempRotate - m_tempCount > m_tempTargetRotate)
            {
                foreach( Collider2D collider in m_tempColliders)
                {
                    if (collider.bounds.Contains(args.touchedPos))
                    {
                        m_tempCount += deltaRota;
                        // Finishing the dial stops the wind-up loop; the needle is still redrawn
                        // onto the target and the timer dial is checked on the same event.
                        if (m_tempRotate - m_tempCount <= m_tempTargetRotate)
                        {
                            m_tempReady = true;

                            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_clock_wind_up);
                            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good, 1f, 0.3f, true);
                            GuideManager.Instance.RemoveGuideArrow(0, GuideManager.Direction.right);
                            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ding);
                        }
                        else
                        {
                            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_clock_wind_up, 1f, true);
                        }
                        // The needle can pass the target when the distance isn't a multiple of 3:
                        // from 10 toward -180, a count of 189 gives -179, then 192 gives -182,
                        // which is where it is drawn.
                        m_tempPoint.transform.localRotation = Quaternion.Euler(0, 0, m_tempRotate - m_tempCount);
                        
                        // One increment per event even if several colliders of the dial contain
                        // the touch point; the time dial is still checked afterwards, so a touch
                        // inside both dials winds both.
                        break;
                    }
                }
            }

            if (m_timeRotate - m_timeCount > m_timeTargetRotate)
            {
                foreach (Collider2D collider in m_timeColliders)
                {
                    if (collider.bounds.Contains(args.touchedPos))
                    {
                        m_timeCount += deltaRota;
                        // As for the temperature dial, the wind-up loop plays only while the dial
                        // is short of its target, and the needle is redrawn either way.
                        if (m_timeRotate - m_timeCount <= m_timeTargetRotate)
                        {
                            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_clock_wind_up);
                            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great, 1f, 0.3f, true);
                            GuideManager.Instance.RemoveGuideArrow(1, GuideManager.Direction.right);
                            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ding);

                            m_timeReady = true;
                        }
                        else
                        {
                            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_clock_wind_up, 1f, true);
                        }
                        m_timePoint.transform.localRotation = Quaternion.Euler(0, 0, m_timeRotate - m_timeCount);
                        
                        break;
                    }
                }
            }
        }

        public void OnTouchEnd(TouchEventArgs args)
        {
            // Lifting the finger silences the wind-up loop whether or not the round finishes.
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_clock_wind_up);

            // The dials can be finished in separate strokes; the check runs only on lift, so
            // finishing mid-drag waits for the finger to come up.
            FinishRound();
        }


        public void SetFrameTouchEnable(bool enable)
        {
            if(enable)
            { 
                // Enabling also switches the touch manager on; disabling only removes the handlers
                // and leaves the manager enabled.
                TouchManager.Instance.enabled = enable;
                // A delegate += adds a second copy if it runs twice, so each enable should be
                // matched by one disable before the next.
                TouchManager.Instance.onFirstTouchMoved += OnTouchMoved;
                TouchManager.Instance.onFirstTouchEnded += OnTouchEnd;
            }
            else
            {
                TouchManager.Instance.onFirstTouchMoved -= OnTouchMoved;
                TouchManager.Instance.onFirstTouchEnded -= OnTouchEnd;
            }
        }

        /// <summary>
        /// is show the frame
        /// </summary>
        public void ShowFrame(bool show = true,Action action = null)
        {
            if (m_frameIsAnimate)
            {
                return;
            }

            SpriteRenderer backRender = gameObject.GetComponent<SpriteRenderer>();

            Debug.Log("=========showFrame========" + 0);

            if (show)
            {
                m_frameIsAnimate = true;

                // The panel, both dials and every direct child of each dial move to the front
                // sorting layer before the tween; each direct child needs a SpriteRenderer, or
                // GetComponent returns null and the assignment throws.
                backRender.sortingLayerName = "MakeFront";
                m_temp.GetComponent<SpriteRenderer>().sortingLayerName = "MakeFront";
                m_time.GetComponent<SpriteRenderer>().sortingLayerName = "MakeFront";

                foreach (Transform child in m_temp.transform)
                {
                    child.GetComponent<SpriteRenderer>().sortingLayerName = "MakeFront";
                }
                foreach (Transform child in m_time.transform)
                {
                    child.GetComponent<SpriteRenderer>().sortingLayerName = "MakeFront";
                }

                 
                Sequence sq = DOTween.Sequence();
                backRender.enabled = true;
                // DOMove targets the world position, while the hide tween restores a local
                // position; all five joined tweens last 1 second.
                sq.Append(gameObject.transform.DOMove(new Vector3(0, 0, 0), 1));
                sq.Join(gameObject.transform.DOScale(new Vector3(1, 1, 1), 1));
                sq.Join(gameObject.transform.DOLocalRotate(Vector3.zero, 1));
                sq.Join(m_temp.transform.DOLocalRotate(Vector3.zero, 1));
                sq.Join(m_time.transform.DOLocalRotate(Vector3.zero, 1));
                // Runs after the tweens: places a guide arrow one unit above each dial, then turns
                // on touch input, so the dials cannot be wound while the panel is still moving.
                sq.AppendCallback(() => {

                    GuideManager.Instance.ShowGuideArrow(m_temp.transform.position + new Vector3(0, 1, 0), GuideManager.Direction.right);
                    GuideManager.Instance.ShowGuideArrow(m_time.transform.position + new Vector3(0, 1, 0), GuideManager.Direction.right);

                    SetFrameTouchEnable(true);
                    m_frameIsAnimate = false;

                    if (action != null)
                    {
           
                        action();
                    }
                });
                // Inserts a 1 second wait before the tweens, so the callback runs about 2 seconds
                // after the call.
                sq.PrependInterval(1);
            }
            else
            {
                m_frameIsAnimate = true;

                Sequence sq = DOTween.Sequence();
                sq.Append(gameObject.transform.DOLocalMove(m_framePos, 1));
                sq.Join(gameObject.transform.DOScale(m_frameScale, 1));
                // Hiding turns the panel to -90 and both dials to 90 rather than back to any saved
                // rotation.
                sq.Join(gameObject.transform.DOLocalRotate(new Vector3(0, 0, -90), 1));
                sq.Join(m_temp.transform.DOLocalRotate(new Vector3(0, 0, 90), 1));
                sq.Join(m_time.transform.DOLocalRotate(new Vector3(0, 0, 90), 1));
                sq.AppendCallback(() =>
                {
                    // Layers revert and the back sprite is hidden only after the tween ends, so
                    // the panel stays in front while it travels.
                    backRender.sortingLayerName = "MakeBack";

                    m_temp.GetComponent<SpriteRenderer>().sortingLayerName = "MakeBack";
                    m_time.GetComponent<SpriteRenderer>().sortingLayerName = "MakeBack";
                    foreach (Transform child in m_temp.transform)
                    {
                        child.GetComponent<SpriteRenderer>().sortingLayerName = "MakeBack";
                    }
                    foreach (Transform child in m_time.transform)
                    {
                        child.GetComponent<SpriteRenderer>().sortingLayerName = "MakeBack";
                    }
                    backRender.enabled = false;
                    m_frameIsAnimate = false;

                    if (action != null)
                    {
                      
                        action();
                    }
                });
            }

           
        }

       
        /// <summary>
        /// dynamic adjust for finish baking animation
        /// </summary>
        /// <param name="dt"></param>
        public void DoBakeAnimation(float dt)
        {
            Sequence sq = DOTween.Sequence();
            // SetRelative adds the angle to the needle's current rotation; with a start of 0 and a
            // target of -180 it turns +180 over dt seconds, taking a needle wound to -180 back to
            // 0.
            sq.Append(m_timePoint.transform.DOLocalRotate(new Vector3(0,0, m_timeRotate - m_timeTargetRotate), dt).SetRelative());
        }

        private void FinishRound()
        {
            // Called on every lift; does nothing until both dials are finished.
            if(m_tempReady && m_timeReady)
            {
                // Unsubscribing first stops later touches from rewinding the dials or re-running
                // this while the panel hides.
                SetFrameTouchEnable(false);
                AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_clock_wind_up);

                // onFrameOK fires from the hide callback, about 1 second after the lift, once the
                // panel has returned.
                ShowFrame(false,()=> {
                    if (onFrameOK != null)
                    {
                        onFrameOK();
                    }

                });
            }
        }


    }
}
