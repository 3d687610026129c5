/*
 * Publish/subscribe hub keyed by event type. Subscribe wraps an action in a handle listed under
 * typeof(T). DispatchEvent calls every handle in that list, and Unsubscribe removes a handle by
 * the instance that Subscribe returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cydalor.Core.Event
{
	public class EventDispatcher
    {
        private Dictionary<Type, List<BaseEventHandle>> eventHandlers = new Dictionary<Type, List<BaseEventHandle>>();

        public EventDispatcher()
        {
        }

        /// <summary>
        /// Dispatch event to every handle subscribed to its type
        /// </summary>
        public void DispatchEvent<T>(T evt) where T : Event
        {
            // The type used is the compile-time T, so an event dispatched through a base-typed
            // variable reaches only that base type's subscribers.
            Type type = typeof(T);

            if (eventHandlers.ContainsKey(type))
            {
                // Iterating a copy lets handlers subscribe or unsubscribe during dispatch without
                // breaking the loop.
                var evts = eventHandlers[type].ToArray();
                foreach (var e in evts)
                {
                    e.Dispatch(evt);
                }
            }
        }

        /// <summary>
        /// Subscribe event by return a handle instance
        /// </summary>
        public EventHandle<T> Subscribe<T>(Action<T> eventAction) where T : Event
        {
            EventHandle<T> eventHandle = new EventHandle<T>();
            eventHandle.eventAction = eventAction;
            Type type = typeof(T);
            if (!eventHandlers.ContainsKey(type))
            {
                eventHandlers.Add(type, new List<BaseEventHandle>());
            }
            var evts = eventHandlers[type];
            evts.Add(eventHandle);

            return eventHandle;
        }

        /// <summary>
        /// Unsubscribe with specific event handle instance
        /// </summary>
        public void Unsubscribe<T>(EventHandle<T> handle) where T : Event
        {
            Type type = typeof(T);
            if (eventHandlers.ContainsKey(type))
            {
                // Removal is by reference, and an unknown handle is ignored.
                eventHandlers[type].Remove(handle);
            }
        }
    }
}
