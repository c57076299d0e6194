/*
 * Sits on an item inside a ScrollRect or PageView and shares one pointer gesture between dragging
 * the item through UGUIDrag and scrolling the parent. Start hooks DragValidCheck into UGUIDrag, so
 * an item drag starts only when the motion crosses the parent's scroll axis. Begin, drag and end
 * events are forwarded to the parent while the item is not being dragged. m_isDown ties one begin
 * to one end. m_isDragTool stays true from an item drag's start until its return tween ends, and
 * while it is true this graphic rejects raycasts.
 */
using JALVETRO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALVETRO {
    public class UGUIDragScroll : MonoBehaviour,IPointerClickHandler, IDragHandler, IEndDragHandler, IBeginDragHandler,ICanvasRaycastFilter{
        protected UGUIDrag m_drag;
        protected PageView m_pageView;
        protected ScrollRect m_scrollView;
        /// <summary>
        /// Set when an item drag begins and cleared when its return tween ends or when OnDrag sees
        /// the item is not dragging. IsRaycastLocationValid reads it.
        /// </summary>
        protected bool m_isDragTool;
        /// <summary>
        /// Becomes true in OnBeginDrag and false in OnEndDrag or SetDragEnable(false). OnDrag
        /// forwards nothing while it is false.
        /// </summary>
        protected bool m_isDown=false;

        /// <summary>
        /// The parents are looked up once here. Setting dragOnPointerDown to false means pressing
        /// alone does not start an item drag.
        /// </summary>
        protected virtual void Start() {
            m_pageView = GetComponentInParent<PageView>();
            m_drag = GetComponent<UGUIDrag>();
            m_scrollView = GetComponentInParent<ScrollRect>();
            if (m_drag) {
                m_drag.DragValidCheckEvent += DragValidCheck;
                m_drag.OnBeginDragAction += OnDragToolBegin;
                m_drag.OnEndDragAction += OnDragToolEnd;
                m_drag.OnDragAction += OnDragTool;
                m_drag.OnTweenOverAction += OnDragToolTweenOver;
                m_drag.dragOnPointerDown = false;
            }
        }
        /// <summary>
        /// Returns true when the item may be dragged. That happens if there is no scroll parent, if
        /// the parent scrolls both ways, or if the motion crosses the parent's single axis.
        /// </summary>
        protected bool DragValidCheck(PointerEventData eventData) {
            float tolerance = 10f;
            if (m_scrollView) {
                if (m_scrollView.horizontal && m_scrollView.vertical) {
                    return true;
                }else if (m_scrollView.horizontal) {
                    // The angle equals 180 minus the motion angle, measured from press to current
                    // position. Pressing at (0,0), a drag to (0,50) gives 90 and a drag to (50,0)
                    // gives ±180. So 30 to 150 means mostly upward, and -30 to -150 means mostly
                    // downward. Both also need more than 10 of vertical delta in this frame.
                    float angleX = -Mathf.Atan2(eventData.pressPosition.y - eventData.position.y, eventData.pressPosition.x - eventData.position.x) * 180 / Mathf.PI;
                    if(eventData.delta.y > tolerance && angleX > 30 && angleX < 150) {
                        return true;
                    }else if(eventData.delta.y < -tolerance && angleX < -30 && angleX > -150) {
                        return true;
                    }else if (eventData.delta.x == 0) {
                        if (eventData.delta.magnitude > tolerance) {
                            return true;
                        }
                    }
                }else if (m_scrollView.vertical) {
                    float angleX = -Mathf.Atan2(eventData.pressPosition.y - eventData.position.y, eventData.pressPosition.x - eventData.position.x) * 180 / Mathf.PI;
                    // For a vertical scroll, angles past ±120 mean mostly rightward and -60 to 60
                    // mean mostly leftward. Each also needs more than 10 of horizontal delta in
                    // this frame.
                    if (eventData.delta.x > tolerance && (angleX > 120 || angleX < -120)) {
                        return true;
                    } else if (eventData.delta.x < -tolerance && angleX > -60 && angleX < 60) {
                        return true;
                    } else if (eventData.delta.y == 0) {
                        if (eventData.delta.magnitude > tolerance) {
                            return true;
                        }
                    }
                }
            }

            // The page view check runs only when the scroll check did not already return true.
            if (m_pageView) {
                if (m_pageView.horizontal && m_pageView.vertical) {
                    return true;
                } else if (m_pageView.horizontal) {
                    float angleX = -Mathf.Atan2(eventData.pressPosition.y - eventData.position.y, eventData.pressPosition.x - eventData.position.x) * 180 / Mathf.PI;
                    if (eventData.delta.y > tolerance && angleX > 30 && angleX < 150) {
                        return true;
                    } else if (eventData.delta.y < -tolerance && angleX < -30 && angleX > -150) {
                        return true;
                    } else if (eventData.delta.x == 0) {
                        if (eventData.delta.magnitude > tolerance) {
                            return true;
                        }
                    }
                } else if (m_pageView.vertical) {
                    float angleX = -Mathf.Atan2(eventData.pressPosition.y - eventData.position.y, eventData.pressPosition.x - eventData.position.x) * 180 / Mathf.PI;
                    if (eventData.delta.x > tolerance && (angleX > 120 || angleX < -120)) {
                        return true;
                    } else if (eventData.delta.x < -tolerance && angleX > -60 && angleX < 60) {
                        return true;
                    } else if (eventData.delta.y == 0) {
                        if (eventData.delta.magnitude > tolerance) {
                            return true;
                        }
                    }
                }
            }
            if(!m_scrollView && !m_pageView) {
                return true;
            }
            return false;
        }
        public virtual void ResetStatus() {

        }
        public virtual void InitStatus() {

        }
        public virtual void OnLevelDone() {

        }
        protected virtual void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData) {
            m_isDragTool = true;
       
        }
        protected virtual void OnDragTool(UGUIDrag drag, PointerEventData eventData) {
         
        }
        /// <summary>
        /// A page view snaps back to its current page so an item drag does not leave it between
        /// pages.
        /// </summary>
        protected virtual void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData) {
            m_isDragTool = true; 
            if (m_pageView) {
                m_pageView.GotoPage(m_pageView.currentPage, true);
            }
            if (m_scrollView) {
            }
        }
        protected virtual void OnDragToolTweenOver(UGUIDrag drag) {
            m_isDragTool = false; 
        }
        /// <summary>
        /// With a still press, or a tiny move (delta under 1.1 and under 12 from the press point),
        /// the click is ignored while the item is being dragged. Otherwise the parents get an
        /// end-drag.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) {
            if (!eventData.dragging || (eventData.delta.magnitude < 1.1f && Vector2.Distance(eventData.pressPosition,eventData.position)<12)) {
                if (m_drag && m_drag.isDragging) {
                    return ;
                }
            }
            if (m_pageView) {
                m_pageView.OnEndDrag(eventData);
            }
            if (m_scrollView) {
                m_scrollView.OnEndDrag(eventData);
            }
        }
        /// <summary>
        /// With no UGUIDrag, every move goes to the parents. With one, moves go to the parents only
        /// while the item is not dragging, and m_isDragTool then follows UGUIDrag's state.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) {
            if(m_isDown == false) {
                return ;
            }
            m_isDragTool = false;
            if (!m_drag) {
                if (m_pageView) {
                    m_pageView.OnDrag(eventData);
                }
                if (m_scrollView) {
                    m_scrollView.OnDrag(eventData);
                }
                return;
            }
            if(!m_drag.isDragging && m_pageView) {
                m_pageView.OnDrag(eventData);
            }
            if (!m_drag.isDragging && m_scrollView) {
                m_scrollView.OnDrag(eventData);
            }
            m_isDragTool = m_drag.isDragging;
        }
        /// <summary>
        /// The m_isDown guard forwards only the first begin until OnEndDrag resets it.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) {
            if(m_isDown == true) {
                return;
            }
            m_isDown = true;
            if (m_pageView) {
                m_pageView.OnBeginDrag(eventData);
            }
            if (m_scrollView) {
                m_scrollView.OnBeginDrag(eventData);
            }  
        }
        /// <summary>
        /// After an item drag the page view snaps back instead of handling the release as a swipe.
        /// The scroll view always gets the end.
        /// </summary>
        public virtual void OnEndDrag(PointerEventData eventData) {
            if (m_pageView) {
                if(m_isDragTool)
                    m_pageView.GotoPage(m_pageView.currentPage,true);
                else
                    m_pageView.OnEndDrag(eventData);
            }
            if (m_scrollView) {
                m_scrollView.OnEndDrag(eventData);
            }
            m_isDown = false;
        }
        public virtual void SetTouchEnable(bool value) {
            // This needs a Graphic on the same GameObject.
            GetComponent<Graphic>().raycastTarget = value;
        }
        public bool GetTouchEnable() {
            return GetComponent<Graphic>().raycastTarget;
        }
        /// <summary>
        /// Disabling also clears m_isDown, so the rest of the current gesture is not forwarded
        /// until a new begin.
        /// </summary>
        public virtual void SetDragEnable(bool value) {
            if (!value) {
                if (m_drag)
                    m_drag.canDrag = false;
                m_isDown = false;
            } else {
                if (m_drag)
                    m_drag.canDrag = true;
            }
        }

        /// <summary>
        /// While an item drag or its return tween is in progress, this graphic is skipped by UI
        /// raycasts.
        /// </summary>
        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) {
            return !m_isDragTool;
        }
    }
}
