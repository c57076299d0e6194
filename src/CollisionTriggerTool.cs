/*
 * Does the same hover filtering as the sprite tool, but for a UGUIDrag on the same object and with
 * no enable check or special collider. Start names the hover callbacks and fills colliders from
 * collidersContainer. Each hover keeps the touched colliders whose GameObject is listed. A match
 * raises m_onHoverCollisions, and the first empty result after a match raises
 * m_onHoverOutCollisions, both with this tool's GameObject.
 */
using UnityEngine;
using System.Collections;

namespace JALVETRO
{
public class CollisionTriggerTool : MonoBehaviour {

    [SerializeField]
    public delegate void VoidDelegate(GameObject obj);

	[Space]
	[Header("Collision Trigger Tool")]
	public Collider2D[] colliders;
    public Transform collidersContainer;
	public bool UpdateColsStartDrag = false; 
    public VoidDelegate m_onHoverCollisions;
    public VoidDelegate m_onHoverOutCollisions;
	
    private bool isHovered = false;
    protected UGUIDrag m_drag;

    /// <summary>
    /// Virtual so subclasses can extend it; an override must call base.Start, or the hover method
    /// names and the collider list are never set up.
    /// </summary>
    protected virtual void Start()
    {
        m_drag = GetComponent<UGUIDrag>();
        if (m_drag)
        {
            m_drag.sendHoverEvent = true;
            // Must match the hover method names below character for character, since they are
            // plain strings.
            m_drag.onHoverMethodName = "doOnToolHover";
            m_drag.onHoverOutMethodName = "doOnToolHoverOut";
        }

        updateContainer();
    }
    public void updateContainer() {
        if (collidersContainer != null) {
            colliders = collidersContainer.GetComponentsInChildren<Collider2D>();
        }
        else {
            colliders = new Collider2D[0];
        }
    }
    protected void doOnToolHover(GameObject go) {
       
    }
	protected void doOnToolHover(Collider2D[] hoverObjs)
    {
		Collider2D[] hColliders = filterColliders (hoverObjs);
        if (hColliders.Length > 0)
        {
            isHovered = true;
            OnToolHover (hColliders);
        }
        else {
            // Only fires the out callback when the previous call matched, so repeated empty hovers
            // report once.
            doOnToolHoverOut();
        }
    }

    //碰撞触发
    protected virtual void OnToolHover(Collider2D[] hoverObjs) {
		// Fires with this tool's own GameObject, not the collider it touched, when a target matched
		// and a subscriber exists.
		if (colliders != null && colliders.Length > 0 && m_onHoverCollisions != null)
        {
            m_onHoverCollisions(this.gameObject);
        }
    }
    protected void doOnToolHoverOut()
    {
        if (isHovered)
        {
            isHovered = false;
            OnToolHoverOut();
        }
    }

    //碰撞移除
    protected virtual void OnToolHoverOut()
    {
        if (m_onHoverOutCollisions != null)
        {
            m_onHoverOutCollisions(this.gameObject);
        }
    }

    /// <summary>
    /// Compares GameObjects, so a collider counts when any listed collider sits on the same object.
    /// </summary>
    private bool inColliders(Collider2D _col)
    {
        if (colliders != null)
        {
            foreach (Collider2D _c in colliders)
            {
                if (_c.gameObject == _col.gameObject)
                    return true;
            }
        }
        return false;
    }

    protected Collider2D[] filterColliders(Collider2D[] hoverObjs)
    {
        System.Collections.ArrayList cols = new System.Collections.ArrayList();
        foreach (Collider2D col in hoverObjs)
        {
            if (inColliders(col))
                cols.Add(col);
        }
        return (Collider2D[])cols.ToArray(typeof(Collider2D));
    }

	/// <summary>
	/// Drops every entry that shares the given collider's GameObject, so several colliders on one
	/// object all go at once; a later updateContainer rebuilds the full list.
	/// </summary>
	public void removeCollider(Collider2D collider){

		System.Collections.ArrayList cols = new System.Collections.ArrayList();
		foreach(Collider2D col in colliders)
		{
			if(col.gameObject != collider.gameObject)
				cols.Add(col);
		}
		colliders = (Collider2D[]) cols.ToArray(typeof(Collider2D));
	}
}
}
