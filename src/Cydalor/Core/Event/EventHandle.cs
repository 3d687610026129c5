/*
 * A handle stores a typed action, and Dispatch downcasts the event and invokes it.
 */
using System;
using UnityEngine;

namespace Cydalor.Core.Event
{
    public abstract class BaseEventHandle
    {
        public abstract void Dispatch(Event evt);
    }

    public class EventHandle<T> : BaseEventHandle where T : Event
    {
        public Action<T> eventAction;

        public override void Dispatch(Event evt)
        {
            eventAction.Invoke(evt as T);
        }
    }
}
