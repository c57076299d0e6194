/*
 * Declares an empty subclass of EventTriggerListener that inherits all of its behavior unchanged.
 */
using UnityEngine;

namespace JALVETRO
{
    public class DynamicEventTriggerListener : EventTriggerListener
    {

    }
}
