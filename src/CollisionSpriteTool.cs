/*
 * Turns hover reports from a SpriteDrag on the same object into tool actions. Start subscribes to
 * the drag's events, names the hover callbacks and fills colliders from collidersContainer. Each
 * hover call must first pass IsToolEnable, then keeps only the touched colliders whose GameObject
 * matches one in colliders. A match runs OnToolHover, which either ends dragging and raises
 * DragActionTriggerEvent or, while isMove is set, reports each enabled match. The isHovered flag
 * makes the out callback run once per change from hovered to clear, and SetLocked and SetUnlocked
 * switch the drag component off and on together with the lock flag.
 */
using UnityEngine;
using System.Collections;

namespace JALVETRO
{
public class CollisionSpriteTool : MonoBehaviour
{
    public delegate void DragActionTrigger(SpriteDrag go, CollisionSpriteTool tool);
    public delegate bool ToolEnableCheckHandler(CollisionSpriteTool tool);
    public event ToolEnableCheckHandler toolEnableCheckHandler;
    public Collider2D[] colliders;
    public Transform collidersContainer;
    public delegate void VoidDelegate(Collider2D col,SpriteDrag drag);
    
	public bool isMove = false;//是否拖动

	/// <summary>
	/// Optional extra target that only counts when its GameObject is also among colliders, because
	/// the special match goes through inColliders.
	/// </summary>
	public Collider2D specialColliderOut;
    public VoidDelegate m_onHoverCollisions;
    public VoidDelegate m_onHoverOutCollisions;
    public DragActionTrigger DragActionTriggerEvent;
    private bool isHovered = false;
    protected SpriteDrag m_spriteDrag;
    protected bool m_isToolLocked = false;

    private bool m_toolFinished = false;

    public bool toolFinished
    {
        get
        {
            return m_toolFinished;
        }
        set
        {
            m_toolFinished = value;
        }
    }
    void Start()
    {
        m_spriteDrag = GetComponent<SpriteDrag>();
        if (m_spriteDrag)
        {
            m_spriteDrag.DragValidCheckEvent += SpriteDragValidCheck;
            m_spriteDrag.OnBeginDragAction += OnSpriteDragToolBegin;
            m_spriteDrag.OnEndDragAction += OnSpriteDragToolEnd;
            m_spriteDrag.OnDragAction += OnSpriteDragTool;
            m_spriteDrag.OnTweenBackAction += OnSpriteDragToolTweenOver;
            // These strings must equal the names of the hover methods below; the compiler does not
            // check them, so renaming either side silently breaks the link.
            m_spriteDrag.sendHoverEvent = true;
            m_spriteDrag.onHoverMethodName = "doOnToolHover";
            m_spriteDrag.onHoverOutMethodName = "doOnToolHoverOut";
        }
        // Runs even when there is no SpriteDrag, so colliders is never null after Start.
        updateContainer();
    }

    /// <summary>
    /// Always returns true to the drag's validity check.
    /// </summary>
    protected bool SpriteDragValidCheck() {
        return true;
    }
    public void updateContainer() {
        // GetComponentsInChildren also returns the container's own Collider2D and by default skips
        // inactive children. Start calls this, so colliders set in the inspector are replaced, and
        // with no container the list becomes empty and no hover can match.
        if (collidersContainer != null) {
            colliders = collidersContainer.GetComponentsInChildren<Collider2D>();
        }
        else {
            colliders = new Collider2D[0];
        }
    }
    protected void doOnToolHover(Collider2D[] hoverObjs)
    {
        // When the check fails, neither the hover path nor the out path runs, so isHovered keeps
        // its last value.
        if (!IsToolEnable()) {
            return;
        }
        Collider2D[] hColliders = filterColliders(hoverObjs);
        if (hColliders.Length > 0)
        {
            isHovered = true;
            OnToolHover(hColliders);
        }
        else {
            // An empty match goes through doOnToolHoverOut, which only acts if an earlier call had
            // a match.
            doOnToolHoverOut();
        }

        // The special path runs after the normal one on every call. A match raises
        // m_onHoverCollisions with specialColliderOut while that collider is enabled. No match
        // raises m_onHoverOutCollisions on each such call, not only when a match ends.
        if (specialColliderOut !=null) {
          Collider2D[] secols =  filterSpecialColliders(hoverObjs);
            if (secols.Length > 0)
            {
                if (specialColliderOut.enabled)
                {
                    Debug.Log("========filterSpecialColliders =======1");
                    if (m_onHoverCollisions != null)
                    {
                        Debug.Log("========filterSpecialColliders =======2");
                        m_onHoverCollisions(specialColliderOut, m_spriteDrag);
                    }
                }
            }
            else
            {
                if (m_onHoverOutCollisions != null)
                {
                    m_onHoverOutCollisions(specialColliderOut, m_spriteDrag);
                }
            }
        }
    }

    protected void doOnToolHover(GameObject go) {
        
    }

    //碰撞触发
    protected virtual void OnToolHover(Collider2D[] hoverObjs) {
        bool isEmpty = false;
        // Disabled colliders are skipped in both modes. While isMove is true nothing is disabled
        // and m_onHoverCollisions runs once per enabled matched collider, so two enabled targets
        // touched in one frame give two calls.
        foreach (Collider2D col in hoverObjs)
        {
            if (col.enabled)
            {
				// Stops further dragging of this sprite. DragActionTriggerEvent runs once for the
				// drop, however many enabled colliders it touches in the same frame.
				if (!isMove) {
					isEmpty = true;
					m_spriteDrag.canDrag = false;
					m_spriteDrag.enabled = false;
					if (DragActionTriggerEvent != null) {
						DragActionTriggerEvent (m_spriteDrag,this);
					}
					break;
				} else {
					if (m_onHoverCollisions != null) {
						m_onHoverCollisions(col, m_spriteDrag);
					}
				}
            }
            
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
        if (colliders != null && colliders.Length > 0 && m_onHoverOutCollisions != null)
        {
            // Passes null as the collider, so subscribers must accept a null first argument.
            m_onHoverOutCollisions(null, m_spriteDrag);
        }
    }

    protected virtual void OnSpriteDragToolBegin(SpriteDrag drag)
    {

    }
    protected virtual void OnSpriteDragToolEnd(SpriteDrag drag)
    {

    }

    protected virtual void OnSpriteDragTool(SpriteDrag drag)
    {

    }

    protected virtual void OnSpriteDragToolTweenOver(SpriteDrag drag)
    {
    }
   
    private void Unlocked(LockIcon lockIcon)
    {
        SetUnlocked();
    }
    public virtual bool Islocked()
    {
        return m_isToolLocked;
    }
    /// <summary>
    /// With several subscribers, the multicast call returns only the last handler's result; with
    /// none, the tool counts as enabled.
    /// </summary>
    public virtual bool IsToolEnable() {
        if (toolEnableCheckHandler != null) {
            return toolEnableCheckHandler(this);
        }
        return true;
    }
    /// <summary>
    /// IsToolEnable does not consult Islocked here, so any lock check during hover has to come from
    /// a toolEnableCheckHandler.
    /// </summary>
    public void SetLocked()
    {
        m_isToolLocked = true;
        if (m_spriteDrag)
        {
            m_spriteDrag.enabled = false;
        }
    }
    public void SetUnlocked()
    {
        m_isToolLocked = false;
        if (m_spriteDrag)
        {
            m_spriteDrag.enabled = true;
        }
    }
    /// <summary>
    /// Matches by GameObject, not by collider instance, so any collider on a listed object counts.
    /// With special set, the matched object must also be specialColliderOut's. For example, with
    /// colliders {A, B} and special on B, touching B returns true and touching A returns false; if
    /// B is not in colliders, nothing ever matches.
    /// </summary>
    private bool inColliders(Collider2D _col,bool special = false)
    {
        if (colliders != null)
        {
            foreach (Collider2D _c in colliders)
            {
                if (_c.gameObject == _col.gameObject)
                {
                    if (!special)
                    {
                        return true;
                    }
                    else {
                        if (specialColliderOut != null && specialColliderOut.gameObject == _c.gameObject)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Keeps the hover order and any duplicates. An empty input yields an empty array, while a null
    /// input throws in the foreach.
    /// </summary>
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
    protected Collider2D[] filterSpecialColliders(Collider2D[] hoverObjs)
    {
        System.Collections.ArrayList cols = new System.Collections.ArrayList();
        foreach (Collider2D col in hoverObjs)
        {
            if (specialColliderOut != null&& inColliders(col, true))
                cols.Add(col);
        }
        return (Collider2D[])cols.ToArray(typeof(Collider2D));
    }
}
}
