using UnityEngine;

namespace JALVETRO
{
    /// <summary>
    /// Touch event handler.
    /// </summary>
    public delegate void TouchEventHandler(TouchEventArgs args);
}
