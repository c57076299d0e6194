/*
 * Stores an alpha value and a rub count for a sprite, activates its object on request, and writes
 * the alpha to the SpriteRenderer only when SetAlpha is called.
 */
using UnityEngine;

namespace JALVETRO
{
public class SpriteFade : MonoBehaviour {

    private float m_SpriteAlpha = 1;
    private float m_rubedCount = 0;
    private SpriteRenderer render;
    public float spriteAlpha
    {
        get { return m_SpriteAlpha; }
        set
        {
            m_SpriteAlpha = value;
        }
    }
    public float rubedCount
    {
        get { return m_rubedCount; }
        set
        {
            m_rubedCount = value;
        }
    }
    // Use this for initialization
    void Start () {
        render = transform.GetComponent<SpriteRenderer>();
	}

    public void ShowSprite()
    {
        if (!transform.gameObject.activeSelf)
        {
            transform.gameObject.SetActive(true);
        }
        
    }

    public void SetAlpha() {
        // Looks the renderer up again if called before Start. Only alpha is replaced, so setting
        // spriteAlpha alone changes nothing on screen.
        if (!render)
        {
            render = transform.GetComponent<SpriteRenderer>();
        }
        render.color = new Color(render.color.r, render.color.g, render.color.b, m_SpriteAlpha);
    }
}
}
