/*
 * Trigger tool variant that, for each enabled matched collider, can stop the UGUI drag and pass
 * that collider to DragActionTriggerEvent before the base hover callback runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALVETRO
{
public class DragTool : CollisionTriggerTool
{
    public delegate void DragActionTrigger(UGUIDrag go, DragTool tool, Collider2D col = null);

    public DragActionTrigger DragActionTriggerEvent;
	public bool isMove = false;//是否拖动
    protected override void Start()
    {
        base.Start();
    }

    protected override void OnToolHover(Collider2D[] hoverObjs)
    {
        bool isEmpty = false;
        foreach (Collider2D col in hoverObjs)
        {
            // Unlike the sprite tool there is no break, so with isMove false the event fires once
            // per enabled collider. The dragged object needs a Graphic, or the raycastTarget line
            // throws.
            if (col.enabled)
            {
                isEmpty = true;
				if (!isMove) {
					m_drag.canDrag = false;
					m_drag.enabled = false;
					m_drag.gameObject.GetComponent<Graphic> ().raycastTarget = true;
					if (DragActionTriggerEvent != null) {
						DragActionTriggerEvent (m_drag, this, col);
					}
				}
                
            }
        }
        if (isEmpty)
        {
            base.OnToolHover(hoverObjs);
        }
    }
  
}
}
